/*
 * Eases one resolution label toward the targetPos and targetAlpha that ResolutionSlider sets each
 * frame. Each step is ten times the remaining gap plus a constant 7 units per second, and the
 * label snaps to the target when a step would overshoot. For example, a gap of 1 at 0.02 s per
 * frame moves 0.34. Alpha stays unchanged for the first 0.2 s, and Awake starts the label fully
 * transparent.
 */
using UnityEngine;

using UnityEngine.UI;

public class ResolutionSliderText : MonoBehaviour {
    private float canAlphaTimer = 0.2f; 

    public RectTransform rectT;
    public Text text;

    public Vector2 targetPos;
    public float targetAlpha;

	void Awake () {
        rectT = transform as RectTransform;
        text = GetComponent<Text>();
        text.color = new Color(
            text.color.r,
            text.color.g,
            text.color.b,
            0f);
    }

    private void Update() {
        if (rectT.anchoredPosition != targetPos) {
            Vector2 difference = (targetPos - rectT.anchoredPosition);
            Vector2 adjustment = (difference * 10 + difference.normalized * 7) * Time.deltaTime;
            if (adjustment.magnitude > difference.magnitude) {
                rectT.anchoredPosition = targetPos;
            } else {
                rectT.anchoredPosition += adjustment;
            }
        }

        if (text.color.a != targetAlpha && canAlphaTimer <= 0) {
            float difference = targetAlpha - text.color.a;
            float adjustment = (difference * 10 + Mathf.Sign(difference) * 7) * Time.deltaTime;
            if (Mathf.Abs(adjustment) > Mathf.Abs(difference)) {
                text.color = new Color(
                text.color.r,
                text.color.g,
                text.color.b,
                targetAlpha);
            } else {
                text.color = new Color(
                text.color.r,
                text.color.g,
                text.color.b,
                text.color.a + adjustment);
            }
        }

        if (canAlphaTimer > 0) {
            canAlphaTimer -= Time.deltaTime;
        }
    }
}
