/*
 * At play start it clears the shared static list of editor camera nodes and removes itself.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class CameraNodeDisplayer : MonoBehaviour {

	public static List<CameraNode> editorCameraNodes = new List<CameraNode> (); //This has to be statically declared
	bool searchedForNodes;

	void Start () {
		if (Application.isPlaying) {
			editorCameraNodes.Clear ();
			Destroy (this);
		}
	}
}
