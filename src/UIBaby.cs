/*
 * Eases a RectTransform's anchored position toward targetAnchoredPos every frame and sets
 * movingToTarget when the position changed since the previous frame. FinishedMoving checks up to
 * five times, 0.01 s apart, that the target is reached before clearing the flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIBaby : MonoBehaviour
{
	public RectTransform rectT;
	Vector2 oldAnchoredPos;

	[Header("Movement Settings")]
	public Vector2 targetAnchoredPos;
	public bool movingToTarget;
	public float easeMultiplier = 4f,
		easeLinear = 2f;

	IEnumerator stoppedMovingCheck;

	void Awake()
	{
		rectT = transform as RectTransform;
	}

	void Update()
	{
		if (rectT.anchoredPosition != targetAnchoredPos)
		{
			rectT.anchoredPosition = HQ.EaseVector2(rectT.anchoredPosition, targetAnchoredPos, easeMultiplier, easeLinear);
		}

		// Compares with last frame rather than the target, so the flag also turns true when other
		// code moves the rect.
		if (rectT.anchoredPosition == oldAnchoredPos)
		{
			movingToTarget = false;
		}
		else movingToTarget = true;
		oldAnchoredPos = rectT.anchoredPosition;
	}

	IEnumerator FinishedMoving()
	{
		bool stillMoving = false;
		for (int i = 0; i < 5f; i++)
		{
			if (targetAnchoredPos != rectT.anchoredPosition)
			{
				stillMoving = true;
				break;
			}
			yield return new WaitForSeconds(0.01f);
		}
		if (!stillMoving)
			movingToTarget = false;
	}
}
