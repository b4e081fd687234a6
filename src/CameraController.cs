/*
 * Eases a camera rig toward a weighted follow point, a target zoom and a target roll, and layers
 * random shake and two-phase smack offsets on top. LateUpdate first recomputes targetPosition from
 * followTargets, then steps the shake timer, then runs MoveUpdate, ZoomUpdate and RollUpdate in
 * that order. Each update removes last frame's shake and smack offsets before changing them and
 * adds them back after, so the offsets never build up in the base position, zoom or roll.
 * ShakeCamera and SmackCamera only set magnitudes, which the update methods then decay or play out
 * frame by frame. targetPosition, targetForwardDirection, targetUpDirection and the move easing
 * values are inherited from ControlTypeTargets.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraController : ControlTypeTargets {

	public Camera cam, uiCam;

	[Header ("General Settings")]
	public bool ignoreZAxis;

	[Header ("Movement Settings")]
	[Space (10f)]
	public bool snapMovement;
	[SerializeField]
	private Vector2 moveShake = Vector2.zero;
	private Vector3 moveShakeOffset;
	[SerializeField]
	private Vector2 moveSmack = Vector2.zero;
	private Vector2 moveSmackOffset;
	bool moveSmackRecovering;
	[Space (10f)]
	public float easeMultiplierZoom = 5f;
	public float easeLinearZoom = 2f;

	[Header ("Zoom Settings")]
	public bool snapZoom;
	public float targetZoom;
	[SerializeField]
	[Space(10f)]
	private float zoomShake;
	float zoomShakeOffset;
	[SerializeField]
	private float zoomSmack;
	float zoomSmackOffset;
	bool zoomSmackRecovering;
	float originalEaseMultiplierZoom, originalEaseLinearZoom;

	[Header ("Roll Settings")]
	public bool snapRoll;
	public float targetRoll;
	[Space(10f)]
	public float easeMultiplierRoll = 5f;
	public float easeLinearRoll = 2f;
	[SerializeField]
	[Space(10f)]
	private float rollShake;
	float rollShakeOffset;
	[SerializeField]
	private float rollSmack;
	float rollSmackOffset;
	bool rollSmackRecovering;
	float originalEaseMultiplierRoll, originalEaseLinearRoll;

	[Header ("Follow Settings")]
	public bool following;
	public List<GameObject> followTargets = new List<GameObject>();
	[Tooltip ("Otherwise always follows followTargets[0]")]
	public bool averageBetweenTargets = true;
	public HQ.MathEasing.types weightEasingType = HQ.MathEasing.types.ExpoEaseIn;
	[Tooltip ("All are at WEIGHT 1, bonus weight by easetype starting at [0], bonus is 0 by [LAST]")]
	[Range (0, 60)]
	public float bonusWeight;
	float originalBonusWeight;
	[Tooltip ("Only add bonus weight to [0], don't have fall off into other Elements.")]
	public bool onlyOnElement0;
	public Vector3 followOffset;
	float weightAccuracy = 1000f;

	[Header ("Shake Settings")]
	public float shakeFrequency = .01f;
	public float multiplierShakeRecover = 5f;
	public float linearShakeRecovery = .1f;
	[Space (10f)]
	public float tempMultiplierShakeRecover = -1f;
	public float tempLinearShakeRecover = -1f;
	float shakeTimer;
	bool shakeThisFrame;

	[Header ("Smack Settings")]
	public float smackHitMultiplier = 6f;
	public float smackRecoveryMultiplier = 2f;

	/// <summary>
	/// Registers this rig as HQ.camController when it is tagged MainCamera. It overwrites cam with
	/// the first child Camera. It stores the inspector easing and bonus weight so the Reset methods
	/// can restore them. It seeds the targets from the current transform so nothing jumps on the
	/// first frame.
	/// </summary>
	public override void Awake() {
		base.Awake ();

		if (tag == "MainCamera") {
			HQ.camController = this;
		}

		cam = GetComponentInChildren<Camera>();
		originalEaseMultiplierZoom = easeMultiplierZoom;
		originalEaseLinearZoom = easeLinearZoom;
		originalEaseMultiplierRoll = easeMultiplierRoll;
		originalEaseLinearRoll = easeLinearRoll;
		originalBonusWeight = bonusWeight;

		targetPosition = transform.position;
		targetForwardDirection = transform.forward;
		targetUpDirection = transform.up;
		// targetZoom is in orthographic size units or in field-of-view degrees, depending on the
		// camera's projection.
		if (cam.orthographic) {
			targetZoom = cam.orthographicSize;
		}
		else {
			targetZoom = cam.fieldOfView;
		}
	}

	void LateUpdate () {
		if (following) {
			// Following needs at least one entry in followTargets, because index 0 is read here
			// even when averaging is on.
			targetPosition = followTargets [0].transform.position;

			if (averageBetweenTargets) {
				Vector3 averagedPos = Vector3.zero;
				float totalWeight = 0;
				// Every target weighs 1 plus its bonus. With onlyOnElement0 set, bonusWeight 3 and
				// two targets, the weights are 4 and 1, so the point is (4*p0 + p1) / 5.
				for (int t = 0; t < followTargets.Count; t++) {
					float bonusWeightActual = 0f;
					if (onlyOnElement0 && t == 0) {
						bonusWeightActual = bonusWeight;
					}
					else if (onlyOnElement0 && t != 0) {
						bonusWeightActual = 0f;
					}
					else if (!onlyOnElement0) {
						// Without onlyOnElement0, bonusWeight is scaled by the ease curve's value
						// at index t out of followTargets.Count.
						bonusWeightActual = bonusWeight * HQ.MathEasing.CalculateEase (weightEasingType, 1f, 0f, t, followTargets.Count);
					}
					// The bonus is rounded to three decimals, and both sums are scaled by
					// weightAccuracy, which cancels in the division below.
					float extraWeight = Mathf.Round(bonusWeightActual * weightAccuracy) / weightAccuracy;
					totalWeight += 1f + extraWeight;
					averagedPos += followTargets [t].transform.position * weightAccuracy + followTargets [t].transform.position * extraWeight * weightAccuracy;
				}
				targetPosition = averagedPos / (totalWeight * weightAccuracy);
			}

			if (following) {
				// followOffset is rotated by the rig, so it acts in the rig's local space.
				targetPosition += transform.rotation * followOffset;
				if (ignoreZAxis) {
					targetPosition.z = 0f;
					// This also clears followOffset.z for good, not just for this frame.
					followOffset.z = 0f;
				}
			}
		}

		// A new shake offset is picked only when the timer runs out, and the previous offset holds
		// in between. Adding shakeFrequency keeps the cadence. With a timer of 0.005, a frequency
		// of 0.01 and a frame of 0.02 s, the timer lands at -0.005, so the next frame shakes too.
		if (shakeTimer > 0f) {
			shakeTimer -= Time.deltaTime;
		}
		if (shakeTimer <= 0f) {
			shakeTimer += shakeFrequency;
			shakeThisFrame = true;
		}
		else {
			shakeThisFrame = false;
		}

		MoveUpdate ();
		ZoomUpdate ();
		RollUpdate ();

		// Once every shake magnitude is exactly zero, the temporary recovery rates go back to -1,
		// so later shakes use the default rates.
		if (moveShake == Vector2.zero && zoomShake == 0 && rollShake == 0) {
			tempMultiplierShakeRecover = -1f;
			tempLinearShakeRecover = -1f;
		}
	}

	/// <summary>
	/// Sets only fieldOfView; orthographicSize still eases toward the new targetZoom.
	/// </summary>
	public void SetZoomInstantly(float fieldOfView) {
		cam.fieldOfView = fieldOfView;
		targetZoom = fieldOfView;
	}

	public override void ResetAllEasing() {
		base.ResetAllEasing ();
		ResetZoomEasing ();
		ResetRollEasing ();
	}

	public void ResetZoomEasing() {
		easeMultiplierZoom = originalEaseMultiplierZoom;
		easeLinearZoom = originalEaseLinearZoom;
	}

	public void ResetRollEasing() {
		easeMultiplierRoll = originalEaseMultiplierRoll;
		easeLinearRoll = originalEaseLinearRoll;
	}

	public void ResetAllFollowSettings() {
		ResetBonusWeight ();
	}

	public void ResetBonusWeight() {
		bonusWeight = originalBonusWeight;
	}

	/// <summary>
	/// A recovery rate of -1 means the default multiplierShakeRecover or linearShakeRecovery is
	/// used.
	/// </summary>
	public void ShakeCamera(Vector2 shakeMove, float shakeZoom, float shakeRoll) {
		ShakeCamera (shakeMove, shakeZoom, shakeRoll, -1, -1, ShakeTypes.Add);
	}

	public void ShakeCamera(Vector2 shakeMove, float shakeZoom, float shakeRoll, ShakeTypes shakeType) {
		ShakeCamera (shakeMove, shakeZoom, shakeRoll, -1, -1, shakeType);
	}

	/// <summary>
	/// Add stacks onto the magnitudes still decaying, and Replace overwrites them. The temporary
	/// rates are overwritten on every call, so a later call without rates brings back the defaults.
	/// </summary>
	public void ShakeCamera(Vector2 shakeMove, float shakeZoom, float shakeRoll, float tempRecoveryMultiplier, float tempRecoveryLinear, ShakeTypes shakeType) {
		if (shakeType == ShakeTypes.Add) {
			moveShake += shakeMove;
			zoomShake += shakeZoom;
			rollShake += shakeRoll;
		} else if (shakeType == ShakeTypes.Replace) {
			moveShake = shakeMove;
			zoomShake = shakeZoom;
			rollShake = shakeRoll;
		}

		tempMultiplierShakeRecover = tempRecoveryMultiplier;
		tempLinearShakeRecover = tempRecoveryLinear;
	}

	/// <summary>
	/// A zero component leaves that axis's current smack running. A non-zero one restarts its hit
	/// phase from the current offset.
	/// </summary>
	public void SmackCamera(Vector2 smackMove, float smackZoom, float smackRoll) {
		if (smackMove != Vector2.zero) {
			moveSmackRecovering = false;
			moveSmack = smackMove;
		}
		if (smackZoom != 0) {
			zoomSmackRecovering = false;
			zoomSmack = smackZoom;
		}
		if (smackRoll != 0) {
			rollSmackRecovering = false;
			rollSmack = smackRoll;
		}
	}

	void MoveUpdate() {
		// Take off last frame's shake offset before picking a new one.
		transform.position -= moveShakeOffset;
		if (moveShake != Vector2.zero) {
			if (shakeThisFrame) {
				// Each axis gets a random sign and a size between 40% and 100% of the magnitude,
				// so moveShake.x of 1 gives ±0.4 to ±1. The rig and camera rotations keep the
				// offset in the view plane.
				moveShakeOffset = transform.rotation * cam.transform.localRotation * new Vector3 ((Random.Range (0f, 1f) < .5f ? 1 : -1) * Random.Range (moveShake.x * .4f, moveShake.x), (Random.Range (0f, 1f) < .5f ? 1 : -1) * Random.Range (moveShake.y * .4f, moveShake.y), 0);
			}
			moveShake = HQ.EaseVector2 (moveShake, Vector2.zero, tempMultiplierShakeRecover != -1 ? tempMultiplierShakeRecover : multiplierShakeRecover, tempLinearShakeRecover != -1 ? tempLinearShakeRecover : linearShakeRecovery);
		}
		transform.position += moveShakeOffset;

		// Smack runs in two phases. It eases toward moveSmack at smackHitMultiplier times the move
		// easing, and switches to recovery only when the offset equals moveSmack exactly. It then
		// eases back to zero at smackRecoveryMultiplier times the move easing. With the defaults
		// of 6 and 2, the hit is eased three times faster than the recovery.
		if (moveSmack != Vector2.zero) {
			transform.position -= (Vector3)moveSmackOffset;
			if (!moveSmackRecovering) {
				if (moveSmackOffset != moveSmack) {
					moveSmackOffset = HQ.EaseVector2 (moveSmackOffset, moveSmack, easeMultiplierMove * smackHitMultiplier, easeLinearMove * smackHitMultiplier);
				}
				else {
					moveSmackRecovering = true;
				}
			}
			else if (moveSmackRecovering) {
				if (moveSmackOffset != Vector2.zero) {
					moveSmackOffset = HQ.EaseVector2 (moveSmackOffset, Vector2.zero, easeMultiplierMove * smackRecoveryMultiplier, easeLinearMove * smackRecoveryMultiplier);
				}
				else {
					moveSmackRecovering = false;
					moveSmack = Vector2.zero;
				}
			}
			transform.position += (Vector3)moveSmackOffset;
		}

	}

	void ZoomUpdate() {
		// Both projection values are eased toward the same targetZoom (set to it with snapZoom), so
		// the rig works whichever projection the camera uses. The easing runs on the value without
		// this frame's shake and smack offsets, which stay on top.
		float zoomOffsets = zoomShakeOffset + zoomSmackOffset;
		cam.orthographicSize = (snapZoom ? targetZoom : HQ.EaseFloat(cam.orthographicSize - zoomOffsets, targetZoom, easeMultiplierZoom, easeLinearZoom)) + zoomOffsets;
		cam.fieldOfView = (snapZoom ? targetZoom : HQ.EaseFloat(cam.fieldOfView - zoomOffsets, targetZoom, easeMultiplierZoom, easeLinearZoom)) + zoomOffsets;
		cam.orthographicSize -= zoomShakeOffset;
		cam.fieldOfView -= zoomShakeOffset;
		if (zoomShake != 0) {
			if (shakeThisFrame) {
				zoomShakeOffset = (Random.Range (0f, 1f) < .5f ? 1 : -1) * Random.Range (zoomShake * .4f, zoomShake);
			}
			zoomShake = HQ.EaseFloat (zoomShake, 0f, tempMultiplierShakeRecover != -1 ? tempMultiplierShakeRecover : multiplierShakeRecover, tempLinearShakeRecover != -1 ? tempLinearShakeRecover : linearShakeRecovery);
		}
		cam.orthographicSize += zoomShakeOffset;
		cam.fieldOfView += zoomShakeOffset;

		if (zoomSmack != 0) {
			cam.orthographicSize -= zoomSmackOffset;
			cam.fieldOfView -= zoomSmackOffset;
			if (!zoomSmackRecovering) {
				if (zoomSmackOffset != zoomSmack) {
					zoomSmackOffset = HQ.EaseFloat (zoomSmackOffset, zoomSmack, easeMultiplierZoom * smackHitMultiplier, easeLinearZoom * smackHitMultiplier);
				}
				else {
					zoomSmackRecovering = true;
				}
			}
			else if (zoomSmackRecovering) {
				if (zoomSmackOffset != 0) {
					zoomSmackOffset = HQ.EaseFloat (zoomSmackOffset, 0f, easeMultiplierZoom * smackRecoveryMultiplier, easeLinearZoom * smackRecoveryMultiplier);
				}
				else {
					zoomSmackRecovering = false;
					zoomSmack = 0f;
				}
			}
			cam.orthographicSize += zoomSmackOffset;
			cam.fieldOfView += zoomSmackOffset;
		}

		// uiCam must be assigned, because it mirrors the final field of view every frame.
		uiCam.fieldOfView = cam.fieldOfView;
	}

	void RollUpdate() {
		// Signed angle from the camera's current up to the rig's up rotated by targetRoll around
		// the rig's forward axis, with the shake and smack offsets taken off the current roll.
		float rollOffsets = rollShakeOffset + rollSmackOffset;
		float rollDiff = HQ.SignedAngleBetween (cam.transform.up, Quaternion.AngleAxis (targetRoll, transform.forward) * transform.up, transform.forward) + rollOffsets;
		// Differences that round to zero at four decimals count as done.
		if (Mathf.Round(rollDiff * 10000) / 10000 != 0) {
			// The step is proportional plus constant. A 10° difference with a multiplier of 5, a
			// linear rate of 2 and a 0.02 s frame gives (50 + 2) * 0.02 = 1.04°.
			float easedValue = (rollDiff * easeMultiplierRoll + Mathf.Sign (rollDiff) * easeLinearRoll) * Time.deltaTime;
			// Snaps straight to targetRoll (the offsets kept on top) when snapRoll is set or when
			// the step would overshoot.
			if (snapRoll || Mathf.Abs (easedValue) > Mathf.Abs (rollDiff)) {
				cam.transform.localRotation = Quaternion.Euler (cam.transform.localRotation.eulerAngles.x, cam.transform.localRotation.eulerAngles.y, targetRoll + rollOffsets);
			}
			else {
				cam.transform.localRotation = Quaternion.Euler (cam.transform.localRotation.eulerAngles.x, cam.transform.localRotation.eulerAngles.y, cam.transform.localRotation.eulerAngles.z + easedValue);
			}
		}

		// The roll shake and smack offsets are peeled off and re-applied on the z Euler angle, in
		// the same way as for position and zoom.
		cam.transform.localRotation = Quaternion.Euler (cam.transform.localRotation.eulerAngles.x, cam.transform.localRotation.eulerAngles.y, cam.transform.localRotation.eulerAngles.z - rollShakeOffset);
		if (rollShake != 0f) {
			if (shakeThisFrame) {
				rollShakeOffset = (Random.Range (0f, 1f) < .5f ? 1 : -1) * Random.Range (rollShake * .4f, rollShake);
			}
			rollShake = HQ.EaseFloat (rollShake, 0f, tempMultiplierShakeRecover != -1 ? tempMultiplierShakeRecover : multiplierShakeRecover, tempLinearShakeRecover != -1 ? tempLinearShakeRecover : linearShakeRecovery);
		}
		cam.transform.localRotation = Quaternion.Euler (cam.transform.localRotation.eulerAngles.x, cam.transform.localRotation.eulerAngles.y, cam.transform.localRotation.eulerAngles.z + rollShakeOffset);

		if (rollSmack != 0f) {
			cam.transform.localRotation = Quaternion.Euler (cam.transform.localRotation.eulerAngles.x, cam.transform.localRotation.eulerAngles.y, cam.transform.localRotation.eulerAngles.z - rollSmackOffset);
			if (!rollSmackRecovering) {
				if (rollSmackOffset != rollSmack) {
					rollSmackOffset = HQ.EaseFloat (rollSmackOffset, rollSmack, easeMultiplierRoll * smackHitMultiplier, easeLinearRoll * smackHitMultiplier);
				}
				else {
					rollSmackRecovering = true;
				}
			}
			else if (rollSmackRecovering) {
				if (rollSmackOffset != 0f) {
					rollSmackOffset = HQ.EaseFloat (rollSmackOffset, 0f, easeMultiplierRoll * smackRecoveryMultiplier, easeLinearRoll * smackRecoveryMultiplier);
				}
				else {
					rollSmackRecovering = false;
					rollSmack = 0f;
				}
			}
			cam.transform.localRotation = Quaternion.Euler (cam.transform.localRotation.eulerAngles.x, cam.transform.localRotation.eulerAngles.y, cam.transform.localRotation.eulerAngles.z + rollSmackOffset);
		}
	}

	public enum ShakeTypes {
		Add,
		Replace
	}

}
