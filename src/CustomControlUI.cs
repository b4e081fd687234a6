/*
 * Shows one row of the controls screen for the CustomControl in StartupControls.customControls
 * whose controlName equals customControlName. Update looks the control up again whenever that name
 * differs from oldControlName, and RefreshUI writes the labels from it. WaitForInput starts a
 * coroutine that watches HQ.waitForInput and stores a newly captured input as the first or second
 * binding.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CustomControlUI : MonoBehaviour {
    private CustomControl customControl;
    [System.NonSerialized]
    public Text controlNameDisplay;
    [System.NonSerialized]
    public Text inputOneDisplay;
    [System.NonSerialized]
    public Text inputTwoDisplay;

    public RectTransform rectT;
    public string customControlName = string.Empty;
    private string oldControlName = string.Empty;

    [Header("Visual Settings")]
    public int dividerFontSize = 12;
    public float dividerUnindent = 15;
    /// <summary>
    /// Captured once, so the divider indent is measured from the unshifted x and repeated refreshes
    /// do not move the label further left.
    /// </summary>
    private float originalDisplayTextAnchoredPosX;

    private InputClass oldInputClass;

    private void Awake() {
        rectT = transform as RectTransform;
        controlNameDisplay = transform.FindChild("Text").GetComponent<Text>();
        inputOneDisplay = transform.FindChild("InputOne").FindChild("Text").GetComponent<Text>();
        inputTwoDisplay = transform.FindChild("InputTwo").FindChild("Text").GetComponent<Text>();

        originalDisplayTextAnchoredPosX = controlNameDisplay.rectTransform.anchoredPosition.x;
    }

    private void Update() {
        // The first name match wins. No match leaves customControl null, and RefreshUI then shows
        // the not-found text.
        if (customControlName != oldControlName) {
            bool foundControl = false;
            for (int i = 0; i < StartupControls.customControls.Length; i++) {
                if (customControlName == StartupControls.customControls[i].controlName) {
                    customControl = StartupControls.customControls[i];
                    foundControl = true;
                    break;
                }
            }
            if (!foundControl) {
                customControl = null;
            }
            RefreshUI();
        }
        oldControlName = customControlName;
    }

    public void WaitForInput(int inputNumber) {
        if (customControl != null) {
            StartCoroutine(WaitingForInput(inputNumber));
        }
    }

    public IEnumerator WaitingForInput(int inputNumber) {
        // Both start as fresh instances. The loop ends on a later change of
        // HQ.waitForInput.inputName or on a left click, which puts the stored label back.
        HQ.waitForInput = new InputClass();
        oldInputClass = new InputClass();
        StartCoroutine(AllInputs.WaitForInput());

        bool waiting = true;
        if (inputNumber == 1) {
            inputOneDisplay.text = "[ Press Any ]";
        } else if (inputNumber == 2) {
            inputTwoDisplay.text = "[ Press Any ]";
        }

        while (waiting) {
            yield return null;

            if (Input.GetMouseButtonDown(0)) {
                RefreshUI();
                waiting = false;
            }
            if (oldInputClass.inputName != HQ.waitForInput.inputName) {
                waiting = false;
                if (inputNumber == 1) {
                    customControl.firstInput = HQ.waitForInput;
                } else if (inputNumber == 2) {
                    customControl.secondInput = HQ.waitForInput;
                }
                RefreshUI();
            }

            // Compared with the previous frame's value, so any change between two frames counts as
            // the pressed input.
            oldInputClass = HQ.waitForInput;
        }
    }

    public void SetCustomControl(CustomControl customControl) {
        this.customControl = customControl;
        customControlName = customControl.controlName;
        RefreshUI();
    }
    public CustomControl GetCustomControl() {
        return customControl;
    }

    public void RefreshUI() {
        // The "@" makes the names differ, so after an outside call such as SetCustomControl or
        // StartupControls.ResetControlsToDefault the next Update looks the control up again by
        // name. When Update itself calls this, its next line overwrites the value.
        oldControlName = customControlName + "@";
        if (customControl != null) {
            if (customControl.type == CustomControl.ControlTypes.Setting) {
                controlNameDisplay.text = customControlName;
                inputOneDisplay.text = InputClass.RemoveNotUsedWords(customControl.firstInput.inputName);
                inputTwoDisplay.text = InputClass.RemoveNotUsedWords(customControl.secondInput.inputName);
            } else if (customControl.type == CustomControl.ControlTypes.Divider) {
                controlNameDisplay.text = customControlName;
                controlNameDisplay.fontSize = dividerFontSize;
                // For example, an original x of 40 with dividerUnindent 15 puts the divider label
                // at 25, and both input buttons are hidden.
                controlNameDisplay.rectTransform.anchoredPosition = new Vector2(originalDisplayTextAnchoredPosX - dividerUnindent, controlNameDisplay.rectTransform.anchoredPosition.y);
                inputOneDisplay.transform.parent.gameObject.SetActive(false);
                inputTwoDisplay.transform.parent.gameObject.SetActive(false);
            }
        } else {
            controlNameDisplay.text = "CONTROL NOT FOUND";
            inputOneDisplay.text = ":c";
            inputTwoDisplay.text = ":c";
        }
    }
}
