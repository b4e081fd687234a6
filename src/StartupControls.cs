/*
 * Owns the static CustomControl array that the controls screen edits, and hands it to
 * ManagerControls when a game scene loads. Awake keeps only this instance and makes it persist.
 * Start fills the array from defaults and PlayerPrefs once per run, then optionally builds one
 * CustomControlUI row per control from a template. OnLevelWasLoaded passes the array to the
 * "Manager" object, saves each control and destroys this object.
 */
using UnityEngine;

public class StartupControls : StartupTransition {
    public static CustomControl[] customControls = null;

    public bool generateControlPieces = true;
    [Header("Generate Control Pieces")]
    public CustomControlUI customControlPiece;
    public float controlSpacingInPixels = 6;
    public float dividerSpacingInPixels = 4;
    private GameObject piecesParent;

    /// <summary>
    /// Static so that loading and hand-off happen only once per run, even when the startup scene is
    /// entered again.
    /// </summary>
    public static bool controlsLoadedAlready;
    public static bool controlsSetupAlready;

    public override void Awake() {
        StartupControls[] allSCs = FindObjectsOfType<StartupControls>();
        for (int i = 0; i < allSCs.Length; i++) {
            if (allSCs[i] != this) {
                Destroy(allSCs[i].gameObject);
            }
        }

        base.Awake();
        DontDestroyOnLoad(gameObject);
        HQ.ApplyStartupScreenSize();
    }

    private void Start() {
        if (!controlsLoadedAlready) {
            controlsLoadedAlready = true;

            //Setup and load controls
            SetControlsToDefault();

            //Load all from PlayerPrefs
            CustomControl loadControl = new CustomControl();
            bool gotFromPlayerPrefs;
            bool needToResetControls = false;
            // All or nothing: the first control with no save ends the loop by setting i past the
            // end. The whole array is then reset to defaults, which discards the controls already
            // loaded.
            for (int i = 0; i < customControls.Length; i++) {
                loadControl = new CustomControl();
                loadControl.controlName = customControls[i].controlName;

                gotFromPlayerPrefs = loadControl.LoadFromPlayerPrefs();
                if (gotFromPlayerPrefs) {
                    customControls[i].CopyControlToThis(loadControl);
                } else {
                    i = customControls.Length;
                    needToResetControls = true;
                }
            }

            if (needToResetControls) {
                SetControlsToDefault();
            }
        }

        if (generateControlPieces) {
            //Instantiate customControlPiece for all customControls.
            CustomControlUI newCCUI;
            float offset = 0;

            for (int i = 0; i < customControls.Length; i++) {
                newCCUI = (Instantiate(
                    customControlPiece.gameObject,
                    customControlPiece.transform.position,
                    customControlPiece.transform.rotation) as GameObject).GetComponent<CustomControlUI>();
                newCCUI.transform.SetParent(customControlPiece.transform.parent, false);
                // Rows stack downward by offset. With 20-pixel name text, a setting adds 26 and a
                // divider 24, so a setting followed by a divider puts the third row 50 below the
                // template.
                newCCUI.rectT.anchoredPosition = customControlPiece.rectT.anchoredPosition - Vector2.up * offset;

                newCCUI.name = "CustomControl" + i;
                newCCUI.SetCustomControl(customControls[i]);

                offset += newCCUI.controlNameDisplay.rectTransform.rect.height + (customControls[i].type == CustomControl.ControlTypes.Setting ? controlSpacingInPixels : dividerSpacingInPixels);
            }

            // The template is hidden after cloning so only the generated rows show.
            customControlPiece.gameObject.SetActive(false);
        }
    }

    private void OnLevelWasLoaded() {
        GameObject manager = GameObject.Find("Manager");
        // Runs only for a scene containing an object named "Manager", and only once per run.
        if (manager != null && !controlsSetupAlready) {
            ManagerControls managerController = manager.GetComponent<ManagerControls>();

            controlsSetupAlready = true;
            managerController.controls = customControls;
            managerController.SetupControlsForUse();

            for (int i = 0; i < managerController.controls.Length; i++) {
                managerController.controls[i].SetToPlayerPrefs();
            }

            Destroy(gameObject);
        }
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space)) {
            GotoNextScene();
        }
    }



    private void SetControlsToDefault() {
        // Each entry is a new CustomControl filled from the matching ManagerControls.defaults
        // entry, and the array length follows the defaults.
        customControls = new CustomControl[ManagerControls.defaults.Length];
        for (int i = 0; i < customControls.Length; i++) {
            customControls[i] = new CustomControl();
            customControls[i].CopyControlToThis(ManagerControls.defaults[i]);
        }
    }

    public void ResetControlsToDefault() {
        //Reset actual
        SetControlsToDefault();

        //Reset UI
        CustomControlUI[] allCCUIs = FindObjectsOfType<CustomControlUI>();
        for (int i = 0; i < allCCUIs.Length; i++) {
            allCCUIs[i].RefreshUI();
        }
    }
}
