/*
 * A scene camera used as a marker. In play mode it is disabled after its field of view is
 * recorded. Activate pushes its follow mode, zoom and zoom and roll easing into a
 * CameraController. Its targetsController is that same controller, so the base TargetsNode
 * activation drives the rig.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class CameraNode : TargetsNode {

	[System.NonSerialized]
	public Camera cam;

	[Header ("**Ignore TargetsController at top**")]
	public bool overrideCamera;
	public CameraController camController;
	public AdjustCamFollow adjustCameraFollow;

	float fieldOfView;
	[Header ("Zoom Settings")]
	public ChangeEasing changeZoomEasing;
	public float easeMultiplierZoom = 5f;
	public float easeLinearZoom = 2f;
	public bool doActualZoom = true;

	[Header ("Roll Settings")]
	public ChangeEasing changeRollEasing;
	public float easeMultiplierRoll = 5f;
	public float easeLinearRoll = 2f;
	
	public enum AdjustCamFollow {
		Do_Not_Change,
		Force_Following,
		Force_Notfollowing
	}

	protected virtual char prefix { get { return 'c'; } }

	/// <summary>
	/// Uses HQ.camController unless overrideCamera is set.
	/// </summary>
	protected virtual void Awake() {
		cam = GetComponent<Camera> ();

		if (!overrideCamera) {
			camController = HQ.camController;
		}
		targetsController = camController;

		//Editor Stuff
		if (!Application.isPlaying) {
			// In edit mode it only lowers the render depth. The field of view is captured in play
			// mode only.
			cam.depth = -2f;
		}
		else {
			fieldOfView = cam.fieldOfView;
			if (cam != null) {
				cam.enabled = false;
			}
		}
	}

	protected virtual void LateUpdate () {
	}

	public override void Activate() {
		base.Activate ();
	}

	public override void Activate(bool instantly) {
		base.Activate (instantly);

		if (adjustCameraFollow == AdjustCamFollow.Force_Following) {
			camController.following = true;
		}
		else if (adjustCameraFollow == AdjustCamFollow.Force_Notfollowing) {
			camController.following = false;
		}
		// Activating normally eases the rig's zoom toward this camera's field of view, and
		// activating instantly sets it at once.
		if (!instantly) {
			if (doActualZoom) {
				camController.targetZoom = fieldOfView;
			}
		}
		else {
			if (doActualZoom) {
				camController.SetZoomInstantly (fieldOfView);
			}
		}
		// Change_To copies this node's zoom easing rates, Reset_To_Original restores the
		// controller's originals, and any other value leaves them untouched.
		if (changeZoomEasing == ChangeEasing.Change_To) {
			camController.easeMultiplierZoom = easeMultiplierZoom;
			camController.easeLinearZoom = easeLinearZoom;
		}
		else if (changeZoomEasing == ChangeEasing.Reset_To_Original) {
			camController.ResetZoomEasing ();
		}
		if (changeRollEasing == ChangeEasing.Change_To) {
			camController.easeMultiplierRoll = easeMultiplierRoll;
			camController.easeLinearRoll = easeLinearRoll;
		}
		else if (changeRollEasing == ChangeEasing.Reset_To_Original) {
			camController.ResetRollEasing ();
		}
	}
}
