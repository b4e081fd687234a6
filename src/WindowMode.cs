/*
 * Drop-down picker for the window type. The first instance to Start becomes the static
 * originalWindowMode and applies the saved type. Clicking it clones itself once per WindowType
 * name into the static options list, and each clone slides below it. Clicking an option, or the
 * original again, applies a type, marks every entry unclickable and sends the options back up.
 * Each option destroys itself on arrival, and the original becomes clickable again once the list
 * is empty.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WindowMode : MonoBehaviour, IPointerClickHandler {
    private string[] windowTypeNames;
    public static WindowMode originalWindowMode = null;
    public static List<WindowMode> options = new List<WindowMode>();
    public GameObject resolutionSliderParent;

    public bool clickable = true;
    public bool droppedDown;
    public WindowType windowType;

    private string windowModeSaveID = "Options_WindowMode";
    private float speedMultiplier = 16;

    public Vector2 targetPosition;
    public RectTransform rectT;
    public Text text;
	
    private void Start() {
        rectT = transform as RectTransform;
        text = transform.FindChild("Text").GetComponent<Text>();
        windowTypeNames = System.Enum.GetNames(typeof(WindowType));

        if (originalWindowMode == null) {
            originalWindowMode = this;
            targetPosition = rectT.anchoredPosition;

            // A missing or out-of-range save gives -1. That applies FullScreen and then Maximized,
            // leaving Maximized stored and shown.
            int loadedWindowType = PlayerPrefs.GetInt(windowModeSaveID, -1);
            if (loadedWindowType >= windowTypeNames.Length) {
                loadedWindowType = -1;
            }
            if (loadedWindowType <= -1) {
                SetWindowMode(WindowType.FullScreen);
                SetWindowMode(WindowType.Maximized);
            } else {
                SetWindowMode((WindowType)loadedWindowType);
            }
        }
    }
    private void Update() {
        if (rectT.anchoredPosition != targetPosition) {
            Vector2 difference = (targetPosition - rectT.anchoredPosition);
            // Same eased approach as the resolution labels, with speedMultiplier setting the
            // proportional rate.
            Vector2 adjustment = (difference * speedMultiplier + difference.normalized * 3) * Time.deltaTime;
            if (adjustment.magnitude > difference.magnitude) {
                rectT.anchoredPosition = targetPosition;
            } else {
                rectT.anchoredPosition += adjustment;
            }
        } else {
            if (!clickable && this != originalWindowMode) {
                options.Remove(this);
                Destroy(gameObject);
            }
        }

        if (this == originalWindowMode && options.Count == 0) { //Main WindowMode reset upon completion.
            droppedDown = false;
            clickable = true;
        }
    }
	
    public void DropDown() {
        droppedDown = true;
        //generate options
        WindowMode newWM;
        for (int i = 0; i < windowTypeNames.Length; i++) {
            // A clone's Start leaves setup to the original because originalWindowMode is already
            // set.
            newWM = (Instantiate(gameObject, transform.position, gameObject.transform.rotation) as GameObject).GetComponent<WindowMode>();
            newWM.transform.SetParent(originalWindowMode.transform.parent, true);
            newWM.rectT.localScale = Vector3.one;
            
            newWM.text.text = windowTypeNames[i];
            newWM.windowType = (WindowType)System.Enum.Parse(typeof(WindowType), windowTypeNames[i], true);
            // Each option sits (height - 4) further down: a height of 30 puts them 26, 52 and 78
            // below.
            newWM.targetPosition = rectT.anchoredPosition + -Vector2.up * (rectT.rect.height - 4) * (i + 1);
            // Lower options move more slowly (16, 15, 14 and so on), so the list unfolds one after
            // another.
            newWM.speedMultiplier -= i;

            options.Add(newWM);
            // Options go first among siblings so they draw behind, and the original goes last so
            // it draws on top.
            newWM.rectT.SetAsFirstSibling();
        }

        rectT.SetAsLastSibling();
    }
    public void FinishedDropDown() {
        if (clickable) {
            // The loop below clears each option's clickable flag before calling FinishedDropDown
            // on it, so those calls only send the option back to the original's position.
            originalWindowMode.clickable = false;

            SetWindowMode(windowType);

            clickable = false;
            for (int i = 0; i < options.Count; i++) {
                options[i].clickable = false;
                options[i].FinishedDropDown();
            }
        }
        targetPosition = originalWindowMode.targetPosition;
    }

    public void SetWindowMode(WindowType newWindowType) {
        originalWindowMode.windowType = newWindowType;
        originalWindowMode.text.text = newWindowType.ToString();

        FindObjectOfType<ResolutionOptions>().windowType = newWindowType;

        PlayerPrefs.SetInt(windowModeSaveID, (int)newWindowType);

        // Only Windowed and FullScreen show the resolution slider; other types hide it.
        if (newWindowType == WindowType.Windowed || newWindowType == WindowType.FullScreen) {
            if (!resolutionSliderParent.activeSelf) {
                resolutionSliderParent.SetActive(true);
            }
        } else {
            if (resolutionSliderParent.activeSelf) {
                resolutionSliderParent.SetActive(false);
            }
        }
    }

    public void OnPointerClick(PointerEventData data) {
        if (clickable) {
            if (!droppedDown && this == originalWindowMode) {
                DropDown();
            } else {
                FinishedDropDown();
            }
        }
    }
}
