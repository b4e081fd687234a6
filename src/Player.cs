using UnityEngine;

public class Player : MonoBehaviour
{
	// Use this for initialization
	void Awake()
	{
		HQ.player = this;
	}

	// Update is called once per frame
	void Update()
	{
		Vector2 moveInput = Vector2.zero;
		if (HQ.controls.p1Up.IsHeld()) moveInput += Vector2.up;
		if (HQ.controls.p1Down.IsHeld()) moveInput -= Vector2.up;
		if (HQ.controls.p1Left.IsHeld()) moveInput -= Vector2.right;
		if (HQ.controls.p1Right.IsHeld()) moveInput += Vector2.right;
	}
}
