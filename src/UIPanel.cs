/*
 * Sizes and places a panel as fractions of the screen. Each Update works out a target size from
 * size, optionally capped in pixels. It takes a target position from the selected entry of
 * positionIncrements_scnPrc. While playing it eases toward both; in the editor, where
 * ExecuteInEditMode also runs Update, it sets them at once.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIPanel : MonoBehaviour
{
	protected Canvas canvas;
	public RectTransform rectT;

	[Header("Panel Settings")]
	public bool ignoreScreenAspect;
	public bool useCapSize;
	[Space(10)]
	public int currentPosition;
	public Vector2[] positionIncrements_scnPrc;
	Vector2 targetPosition;

	public Vector2 size = new Vector2(0.5f, 0.5f);
	public Vector2 capSize_pxls = new Vector2(500f, 500f);

	[Header("Movement Settings")]
	public float easeMultiplier = 6f;
	public float easeLinear = 2f;

	protected virtual void Awake()
	{
		rectT = transform as RectTransform;
		canvas = GetComponentInParent<Canvas>();
	}

	protected virtual void Update()
	{
		// The cap height follows the cap width and both aspects, so a capped panel keeps the
		// uncapped shape; e.g. size 0.5x0.5 on 1920x1080 with width 500 gives 281.25, the same
		// 0.5625 ratio as 960x540.
		capSize_pxls.y = capSize_pxls.x * (size.y / size.x) * ((float)Screen.height / (float)Screen.width);

		Vector2 targetSize = new Vector2(Screen.width * size.x, Screen.height * size.y);
		if (useCapSize)
		{
			targetSize = new Vector2(Mathf.Min(capSize_pxls.x, Screen.width * size.x), Mathf.Min(capSize_pxls.y, Screen.height * size.y));
		}

		if (Application.isPlaying) // during runtime
		{
			rectT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, HQ.EaseFloat(rectT.rect.width, targetSize.x, easeMultiplier, easeLinear));
			rectT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, HQ.EaseFloat(rectT.rect.height, targetSize.y, easeMultiplier, easeLinear));
		}
		else // in editor
		{
			rectT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (targetSize.x));
			rectT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (targetSize.y));
		}

		if (Application.isPlaying) // during runtime
		{
			// Adds half the current size to each screen fraction; an empty array means a 0,0
			// fraction, otherwise currentPosition must be a valid index.
			targetPosition = new Vector2(Screen.width * (positionIncrements_scnPrc.Length > 0 ? positionIncrements_scnPrc[currentPosition].x : 0f) + rectT.sizeDelta.x / 2f, Screen.height * (positionIncrements_scnPrc.Length > 0 ? positionIncrements_scnPrc[currentPosition].y : 0f) + rectT.sizeDelta.y / 2f);
			rectT.anchoredPosition = HQ.EaseVector2(rectT.anchoredPosition, targetPosition, easeMultiplier, easeLinear);
		}
		else // in editor
		{
			rectT.anchoredPosition = new Vector2(Screen.width * (positionIncrements_scnPrc.Length > 0 ? positionIncrements_scnPrc[currentPosition].x : 0f) + rectT.sizeDelta.x / 2f, Screen.height * (positionIncrements_scnPrc.Length > 0 ? positionIncrements_scnPrc[currentPosition].y : 0f) + rectT.sizeDelta.y / 2f);
		}
	}
}
