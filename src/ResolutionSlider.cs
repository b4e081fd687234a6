/*
 * Lets the player pick one of Screen.resolutions with a slider and shows the choices as floating
 * labels around the handle. Start clones a hidden template label for each resolution and restores
 * the saved index. When the choice changes, Update pushes it into the scene's ResolutionOptions
 * and PlayerPrefs. Every frame it also sets each label's target position and alpha, which
 * ResolutionSliderText then eases toward.
 */
using UnityEngine;

using UnityEngine.UI;

public class ResolutionSlider : MonoBehaviour {
    private string resolutionSaveID = "Options_ResolutionSlider";

    private Slider slider;
    private RectTransform sliderRectT;

    [Header("Settings")]
    public float resolutionSeparation = 1;
    /// <summary>
    /// Set each Update from the pointer's vertical distance to the slider, and used to scale the
    /// neighbours' alpha and vertical spread.
    /// </summary>
    private float alphaOffset = 1;

    [Header("Parts (Manual)")]
    public RectTransform textXRightObject;
    public RectTransform textXLeftObject;

    public ResolutionSliderText originalResText;
    private Resolution[] resolutions;
    private ResolutionSliderText[] resTexts;

    private float textY;
    private float textXLeft;
    private float textXRight;

    /// <summary>
    /// Starts at -1 so the first Update sees a change and applies and saves the loaded index.
    /// </summary>
    private float oldValue = -1;

	// Use this for initialization
	private void Start () {
        slider = GetComponent<Slider>();
        sliderRectT = slider.transform as RectTransform;

        originalResText.targetPos = transform.position;
        // The template stays hidden. Removing the markers' Text leaves them as invisible anchors
        // whose x gives the left and right label columns.
        originalResText.gameObject.SetActive(false);
        Destroy(textXLeftObject.GetComponent<Text>());
        Destroy(textXRightObject.GetComponent<Text>());

        resolutions = Screen.resolutions;

        GenerateAllResSliderTexts();

        slider.maxValue = resolutions.Length - 1;

        // With no save the middle entry is used: 7 resolutions give maxValue 6 and index 3. A
        // saved index past the end falls back to the same middle entry.
        int loadedResolutionIndex = PlayerPrefs.GetInt(resolutionSaveID, Mathf.RoundToInt(slider.maxValue / 2.0f));
        if (loadedResolutionIndex > slider.maxValue) {
            loadedResolutionIndex = Mathf.RoundToInt(slider.maxValue / 2.0f);
        }
        slider.value = loadedResolutionIndex;
	}

    private void Update() {
        if (slider.value != oldValue) {
            Resolution res = resolutions[Mathf.RoundToInt(slider.value)];
            FindObjectOfType<ResolutionOptions>().resolution = new Rect(0, 0, res.width, res.height);

            PlayerPrefs.SetInt(resolutionSaveID, Mathf.RoundToInt(slider.value));
        }
        oldValue = slider.value;

        textY = originalResText.rectT.anchoredPosition.y;
        textXLeft = textXLeftObject.anchoredPosition.x;
        textXRight = textXRightObject.anchoredPosition.x;
        ArrangeAllResSliderTexts();

        //Handle alphaOffset
        Vector2 localizedMousePosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            sliderRectT,
            Input.mousePosition,
            Camera.main,
            out localizedMousePosition);

        // Clamped so the distance stays within the 0 to 80 range that is passed as the easing
        // duration below.
        if (localizedMousePosition.y < -80) {
            localizedMousePosition.y = -80;
        } else if (localizedMousePosition.y > 80) {
            localizedMousePosition.y = 80;
        }

        alphaOffset = HQ.MathEasing.ExpoEaseOut(1, 0, Mathf.Abs(localizedMousePosition.y), 80);
    }

    private void ActivateResSliderText(ResolutionSliderText resText, Vector2 startPosition) {
        resText.rectT.anchoredPosition = startPosition;
        resText.text.color = new Color(
            resText.text.color.r,
            resText.text.color.g,
            resText.text.color.b,
            0f);
        resText.gameObject.SetActive(true);
    }
    private void SetResText(int index, float targetAlpha, Vector2 targetPos) {
        resTexts[index].targetAlpha = targetAlpha;
        resTexts[index].targetPos = targetPos;
    }
    private void ArrangeAllResSliderTexts() {
        int currentResSettingIndex = Mathf.RoundToInt(slider.value);
        for (int j = 0; j < resTexts.Length; j++) {
            // Example with value 4: index 3 sits at 75% of the left x with alpha up to 0.75. Index
            // 2 sits at the left x, raised by 75% of the bonus height, with alpha up to 0.35.
            // Indices 0 and 1 are fully raised and transparent. Index 4 is centred at x 0, lowered
            // by the bonus, and opaque. Indices 5 and 6 mirror this on the right.
            if (j < currentResSettingIndex) {
                if (j == currentResSettingIndex - 1) {
                    SetResText(j, GetAdjustedAlpha(0.75f), new Vector2(textXLeft * 0.75f, textY));
                } else if (j == currentResSettingIndex - 2) {
                    SetResText(j, GetAdjustedAlpha(0.35f), new Vector2(textXLeft, textY + GetAdjustedBonusTextY() * 0.75f));
                } else {
                    SetResText(j, 0, new Vector2(textXLeft, textY + GetAdjustedBonusTextY()));
                }

            } else if (j == currentResSettingIndex) {
                SetResText(j, 1, new Vector2(0, textY - GetAdjustedBonusTextY()));

            } else if (j > currentResSettingIndex) {
                if (j == currentResSettingIndex + 1) {
                    SetResText(j, GetAdjustedAlpha(0.75f), new Vector2(textXRight * 0.75f, textY));
                } else if (j == currentResSettingIndex + 2) {
                    SetResText(j, GetAdjustedAlpha(0.35f), new Vector2(textXRight, textY + GetAdjustedBonusTextY() * 0.75f));
                } else {
                    SetResText(j, 0, new Vector2(textXRight, textY + GetAdjustedBonusTextY()));
                }

            }
        }
    }
    private void GenerateAllResSliderTexts() {
        resTexts = new ResolutionSliderText[resolutions.Length];
        for (int i = 0; i < resolutions.Length; i++) { // USE originalResText AS A TEMPLATE!!!
            ResolutionSliderText newText = (Instantiate(
                originalResText.gameObject,
                originalResText.transform.position,
                originalResText.transform.rotation) as GameObject).GetComponent<ResolutionSliderText>();

            newText.text.color = new Color(newText.text.color.r, newText.text.color.g, newText.text.color.b, 0);
            // Reparented under the slider's parent while keeping world position. Scale is reset
            // because this reparenting can change it.
            newText.transform.SetParent(transform.parent, true);
            newText.rectT.localScale = Vector3.one;

            newText.text.text = resolutions[i].width + " x " + resolutions[i].height;

            // Needed because the template was deactivated in Start, so its clones start inactive.
            newText.gameObject.SetActive(true);

            resTexts[i] = newText;
        }
    }

    private float GetAdjustedAlpha(float alphaInput) {
        // Passes alphaOffset as the easing time over a duration of 1, with 0 and the requested
        // alpha as the end values.
        return HQ.MathEasing.SineEaseInOut(0, alphaInput, alphaOffset, 1);
    }
    private float GetAdjustedBonusTextY() {
        return HQ.MathEasing.SineEaseInOut(0, originalResText.rectT.rect.height * resolutionSeparation, alphaOffset, 1);
    }
}
