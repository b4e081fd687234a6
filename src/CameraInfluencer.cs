/*
 * Keeps its own GameObject in a CameraController's followTargets at position aimForIndex while
 * active, and removes it while inactive. The check runs every Update, so whatever another script
 * changes in the list is corrected on the next frame.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ControlTypeTargets))]
public class CameraInfluencer : MonoBehaviour {

	[System.NonSerialized]
	public ControlTypeTargets targetsControl;

	[Header ("Settings")]
	public CameraController camControllerOverride;
	public bool active = true;
	public int aimForIndex = 1;

	/// <summary>
	/// Without an override, it takes HQ.camController, so a MainCamera-tagged CameraController must
	/// already have run Awake.
	/// </summary>
	void Awake() {
		if (tag == "MainCamera") {
			HQ.camInfluencer = this;
		}

		targetsControl = GetComponent<ControlTypeTargets> ();
		if (camControllerOverride == null) {
			camControllerOverride = HQ.camController;
		}
	}

	void Update () {
		if (active) {
			// A negative index is clamped to 0.
			if (aimForIndex < 0) {
				aimForIndex = 0;
			}
			if (!camControllerOverride.followTargets.Contains (gameObject)) {
				// If aimForIndex is past the end of the list, the object is appended.
				if (camControllerOverride.followTargets.Count <= aimForIndex) {
					camControllerOverride.followTargets.Add (gameObject);
				}
				else {
					camControllerOverride.followTargets.Insert (aimForIndex, gameObject);
				}
			}
			else {
				int cc = camControllerOverride.followTargets.IndexOf (gameObject);
				// When the index is out of range, the object is moved to the end unless it is
				// already last.
				if (camControllerOverride.followTargets.Count <= aimForIndex && cc != camControllerOverride.followTargets.Count - 1) {
					camControllerOverride.followTargets.Remove (gameObject);
					camControllerOverride.followTargets.Add (gameObject);
				}
				else if (camControllerOverride.followTargets.Count > aimForIndex && cc != aimForIndex) {
					camControllerOverride.followTargets.Remove (gameObject);
					camControllerOverride.followTargets.Insert (Mathf.Max(aimForIndex, 0), gameObject);
				}
			}
		}
		else {
			if (camControllerOverride.followTargets.Contains (gameObject)) {
				camControllerOverride.followTargets.Remove (gameObject);
			}
		}
	}
}
