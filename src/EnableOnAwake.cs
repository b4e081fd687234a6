/*
 * Activates every listed GameObject during this component's Awake.
 */
using UnityEngine;

public class EnableOnAwake : MonoBehaviour 
{
	public GameObject[] objectsToEnable;

	void Awake() 
	{
		for (int i = 0; i < objectsToEnable.Length; i++) {
			objectsToEnable[i].SetActive(true);
		}
	}

	void Start() 
	{
	}
}
