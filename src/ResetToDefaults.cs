/*
 * Resets the controls to defaults each time it is enabled, then disables itself until re-enabled.
 */
using UnityEngine;

public class ResetToDefaults : MonoBehaviour {
    public StartupControls startupController;
	
    private void Update() {
        if (enabled) {
            startupController.ResetControlsToDefault();
            enabled = false;
        }
    }
}
