/*
 * Copies another AspectUtility's wanted aspect ratio, then runs the base start routine.
 */
using UnityEngine;

public class MimicAspectUtility : AspectUtility {

	public AspectUtility targetAspectUtility;

	public void Start() {
		_wantedAspectRatio = targetAspectUtility._wantedAspectRatio;
		StartCoroutine (base.Start ());
	}

	void Update () {
	}
}
