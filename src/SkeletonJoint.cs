/*
 * When its joint breaks, moves this object under the nearest SkeletonParent and plays a light, mid
 * or heavy break sound, with cut-offs at 450 and 750. It also shakes the camera in proportion to
 * the force, e.g. 0.05 at a force of 1000.
 */
using UnityEngine;

public class SkeletonJoint : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{

	}

	void OnJointBreak(float breakForce)
	{
		SkeletonParent p = GetComponentInParent<SkeletonParent>();
		transform.parent = p.transform;
		if (breakForce < 450)
			HQ.sound.OneShot_Random(SoundMom.ins.boneBreakLight, 1f, transform);
		else if (breakForce < 750)
			HQ.sound.OneShot_Random(SoundMom.ins.boneBreakMid, 1f, transform);
		else HQ.sound.OneShot_Random(SoundMom.ins.boneBreakHeavy, 1f, transform);

		HQ.camController.ShakeCamera(Vector2.one * 0.00005f * breakForce, 0f, 0f);
	}
}
