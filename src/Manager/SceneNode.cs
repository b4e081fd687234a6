/*
 * When no object named "Manager" exists, stores the current scene name in HQ.previousScene and
 * loads the "loading" scene; ManagerDefault's Awake later reads that name to load this scene
 * again.
 */
using UnityEngine;

namespace Manager {
	////////////////////////////////////////////
	//	SCENE NODE							  //
	//////////////////////////////////////////
	// Set previous scene, and restores
	// last scene if manager not found (probably from web)
	////////////////////////////////////////////
	
	public class SceneNode : MonoBehaviour 
	{
		void Awake() 
		{
			if (GameObject.Find("Manager") == null) {
				HQ.previousScene = Application.loadedLevelName;
				Application.LoadLevel("loading");
			}
		}
		
		void Update()
		{
			
		}
	}
}
