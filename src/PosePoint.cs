/*
 * A handle that turns its parent about the z axis when dragged. PointerClick stores the signed
 * angle between the parent's forward and the pointer's direction from the parent. Each PointerDrag
 * aims the parent at the pointer, then adds that angle back, so the parent keeps its grip offset
 * instead of snapping.
 */
using UnityEngine;

public class PosePoint : MonoBehaviour
{
	[Header("Settings")]
	public float rotationOffset;

	[Header("Parts")]
	Camera facingCamera;
	Collider coll;
	SpriteRenderer srend;

	[Header("Graphics")]
	public Sprite[] circleBank;
	public Color normalColour, usableColour, hoveredColour;

	bool usable;

	// Use this for initialization
	void Awake()
	{
		facingCamera = FindObjectOfType<CameraController>().uiCam;
		coll = GetComponent<Collider>();
		srend = GetComponentInChildren<SpriteRenderer>();

		// The integer Random.Range excludes its upper bound, so any index can be picked, and
		// circleBank must not be empty.
		srend.sprite = circleBank[UnityEngine.Random.Range(0, circleBank.Length)];
	}

	void Start()
	{

	}

	void Update()
	{
		transform.rotation = HQ.EaseQuaternion(transform.rotation, facingCamera.transform.rotation, 10f, 1f);

		Color c;
		if (usable)
		{
			c = usableColour;
		}
		else c = normalColour;

		if (srend.color != c)
			srend.color = c;
	}

	public void PointerHover()
	{
	}

	public void PointerClick()
	{
		Vector3 spinPoint = PointerManager.ins.GetPointAtPlane(transform.parent.position);
		Vector3 fromCentre = spinPoint - transform.parent.position;
		fromCentre.z = 0f;

		rotationOffset = HQ.SignedAngleBetween(transform.parent.forward, fromCentre.normalized, Vector3.forward);

		Debug.DrawRay(transform.parent.position, transform.parent.forward * 5f, Color.blue, 5f);
		Debug.DrawRay(transform.parent.position, fromCentre, Color.magenta, 5f);
	}

	public void PointerRelease()
	{

	}

	public void PointerDrag()
	{
		Vector3 spinPoint = PointerManager.ins.GetPointAtPlane(transform.parent.position);
		spinPoint.z = 0f;
		// Blends the look target toward the point (0,0,-1) in step with its distance from the
		// parent, reaching it at 4 units or more; at 2 units the blend is halfway.
		spinPoint = LerpVector3(spinPoint, -Vector3.forward, Mathf.Lerp(0f, 1f, Mathf.Clamp01(((spinPoint - transform.parent.position) / 4f).magnitude)));
		transform.parent.LookAt(spinPoint, -Vector3.forward);

		transform.parent.rotation = Quaternion.AngleAxis(rotationOffset, -Vector3.forward) * transform.parent.rotation;
	}

	Vector3 LerpVector3(Vector3 a, Vector3 b, float t)
	{
		return new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));
	}

	public void SetUsability(bool value)
	{
		// With the collider off, the pointer raycast cannot hit this point, so it gets no click or
		// drag.
		coll.enabled = value;
		usable = value;
	}
}
