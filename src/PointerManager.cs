using UnityEngine;

public class PointerManager : MonoBehaviour
{
	public static PointerManager ins;
	GameObject lastClickedObject, draggingObject;

	public Ray pointerRay;

	// Use this for initialization
	void Awake()
	{
		ins = this;
	}

	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		Camera cam = HQ.camController.cam;

		Vector3 mousePos = Input.mousePosition;
		float xScale = 1f, yScale = 1f;
		if (cam.targetTexture != null)
		{
			// mods if for cameras rendering to render texture
			// scales mouse pos so it's at the right position for the cameras view
			xScale = (float)Screen.width / (float)cam.targetTexture.width;
			yScale = (float)Screen.height / (float)cam.targetTexture.height;
			mousePos = new Vector3(mousePos.x / xScale, mousePos.y / yScale, mousePos.z);
		}

		Vector3 rayPos = cam.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, 1f));
		Vector3 rayEndPos = cam.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, 1000f));
		Vector3 ray = rayEndPos - rayPos;
		Debug.DrawRay(rayPos, ray, Color.green, Time.deltaTime);

		pointerRay = new Ray(rayPos, ray.normalized);

		if (draggingObject == null) // no current dragging
		{
			RaycastHit hit;
			Physics.Raycast(pointerRay, out hit, 1000f, 1 << LayerMask.NameToLayer("Pointer") | 1 << LayerMask.NameToLayer("Pointer_UI"), QueryTriggerInteraction.Collide);
			if (hit.collider != null) // when it's pointing to a collider THIS frame
			{
				if (Input.GetMouseButton(0) && hit.collider.gameObject == lastClickedObject) // start dragging
				{
					draggingObject = lastClickedObject;
				}

				hit.collider.gameObject.SendMessage("PointerHover", SendMessageOptions.DontRequireReceiver);

				if (Input.GetMouseButtonDown(0)) // click
				{
					lastClickedObject = hit.collider.gameObject;
					hit.collider.gameObject.SendMessage("PointerClick", SendMessageOptions.DontRequireReceiver);
					HQ.sound.OneShot(SoundMom.ins.selectJoint, 0.9f);
				}
				if (Input.GetMouseButtonUp(0)) // release
				{
					hit.collider.gameObject.SendMessage("PointerRelease", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		if (draggingObject) // dragging
		{
			if (Input.GetMouseButton(0)) // when still holding mouse
			{
				draggingObject.SendMessage("PointerDrag", SendMessageOptions.DontRequireReceiver);
			}
			else // done dragging
			{
				draggingObject.SendMessage("PointerRelease", SendMessageOptions.DontRequireReceiver);
				draggingObject = null;
			}
		}
	}

	public Vector3 GetPointAtPlane(Vector3 planeBase)
	{
		// Where the pointer's ray meets the plane of constant z through planeBase.
		return ins.pointerRay.origin + ins.pointerRay.direction * ((planeBase.z - ins.pointerRay.origin.z) / ins.pointerRay.direction.z);
	}
}
