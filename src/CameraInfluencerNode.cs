/*
 * A camera node that, when activated, also sets or resets the controller's follow bonus weight. It
 * then activates a sibling plain TargetsNode aimed at the influencer's targets. In edit mode it
 * adds that sibling if it is missing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraInfluencerNode : CameraNode {

	TargetsNode targetsNode;

	[Header ("Override Influencer?")]
	public bool overrideInfluencer;
	public CameraInfluencer cameraInfluencer;

	[Header ("Influencer Settings")]
	public ChangeEasing changeBonusWeight;
	public int bonusWeight;

	protected override char prefix { get { return 'i'; } }

	protected override void Awake() {
		base.Awake ();

		if (!Application.isPlaying) {
			return;
		}

		// GetComponents also returns this node, because it is a TargetsNode subclass. The
		// exact-type check excludes it, and the last plain TargetsNode found wins.
		TargetsNode[] nodes = GetComponents<TargetsNode> ();
		for (int i = 0; i < nodes.Length; i++) {
			if (nodes [i] != this && nodes [i].GetType () == typeof(TargetsNode)) {
				targetsNode = nodes [i];
			}
		}
		if (cameraInfluencer == null) {
			cameraInfluencer = HQ.camInfluencer;
		}
		targetsNode.targetsController = cameraInfluencer.targetsControl;
	}

	protected override void LateUpdate () {
		base.LateUpdate ();

		if (!Application.isPlaying) {
			if (doActualMove) {
				doActualMove = false;
			}
			TargetsNode[] nodes = GetComponents<TargetsNode> ();
			// A single result can only be this node, so a plain TargetsNode is added.
			if (nodes.Length == 1) {
				gameObject.AddComponent<TargetsNode> ();
			}
			else {
				bool nodeExists = false;
				for (int i = 0; i < nodes.Length; i++) {
					if (nodes [i] != this && nodes [i].GetType () == typeof(TargetsNode)) {
						nodeExists = true;
						break;
					}
				}
				if (!nodeExists) {
					gameObject.AddComponent<TargetsNode> ();
				}
			}	
		}
	}

	/// <summary>
	/// The bonus weight is applied before the base activation moves the camera.
	/// </summary>
	public override void Activate() {
		InfluencerChange();
		base.Activate ();
		targetsNode.Activate ();
	}

	public override void Activate(bool instantly) {
		InfluencerChange();
		// doActualMove is true only during the base activation when activating instantly.
		if (instantly) {
			doActualMove = true;
		}
		base.Activate (instantly);
		if (instantly) {
			doActualMove = false;
		}
		targetsNode.Activate (instantly);
	}

	void InfluencerChange() {
		// The int bonusWeight is written into the controller's float field.
		if (changeBonusWeight == ChangeEasing.Change_To) {
			camController.bonusWeight = bonusWeight;
		}
		else if (changeBonusWeight == ChangeEasing.Reset_To_Original) {
			camController.ResetBonusWeight ();
		}
	}
}
