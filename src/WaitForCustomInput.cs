/*
 * Captures one new input into the InputClass given by SetCustomInput each time this component is
 * enabled, showing a prompt on a sibling "InputText" TextMesh if one exists. The first enabled
 * frame snapshots HQ.waitForInput and starts AllInputs.WaitForInput. A change of keyCode copies
 * the new input and a left click cancels. Either way the label then shows the bound name and the
 * component disables itself.
 */
using UnityEngine;

public class WaitForCustomInput : MonoBehaviour {
    private InputClass customInput;
    private bool waitingForInput;
    private InputClass oldInput;
    private TextMesh buttonText;

    private int frameCounter;

    public void SetCustomInput(InputClass input) {
        customInput = input;
    }

    private void Update() {
        if (enabled && frameCounter == 0) {
            oldInput = HQ.waitForInput;
            waitingForInput = true;
            StartCoroutine(AllInputs.WaitForInput());
            if (transform.parent.FindChild("InputText") != null) {
                buttonText = transform.parent.FindChild("InputText").GetComponent<TextMesh>();
            } else {
                buttonText = null;
            }
        }
        
        if (waitingForInput) {
            if (buttonText != null) {
                buttonText.text = "[ press any ]";
            }

            // Clicks in the enabling frame are ignored, so they do not cancel at once.
            if (frameCounter >= 1 && Input.GetMouseButtonDown(0)) {
                waitingForInput = false;
            }
            if (oldInput.keyCode != HQ.waitForInput.keyCode) {
                waitingForInput = false;
                customInput.CopyInputToThis(HQ.waitForInput);
                if (buttonText != null) {
                    buttonText.text = InputClass.RemoveNotUsedWords(HQ.waitForInput.inputName);
                }
            }
            frameCounter++;
        }
        if (!waitingForInput) {
            frameCounter = 0;
            if (buttonText != null) {
                buttonText.text = InputClass.RemoveNotUsedWords(customInput.inputName);
            }
            enabled = false;
        }
    }
}
