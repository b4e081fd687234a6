/*
 * Every frame, sets the material's "_DitherTexture" offset from the object's position and Euler
 * rotation, so the pattern moves with it.
 */
using UnityEngine;

public class DitherOffsetter : MonoBehaviour {

	public Material targetMaterial;
	public float posOffsetPower = 1f;
	public float rotOffsetPower = 1f;

	void Start () {
		
	}

	void Update () {
		// Position (2, 3, 1) with zero rotation and powers of 1 gives an offset of (2, -2).
		targetMaterial.SetTextureOffset ("_DitherTexture", posOffsetPower * new Vector2(this.transform.position.x, -1 * this.transform.position.y + this.transform.position.z) + rotOffsetPower * new Vector2 (this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z + this.transform.rotation.eulerAngles.x));
	}
}
