/*
 * Holds the chosen resolution and window type, which each Awake resets to 800 x 600 windowed.
 */
using UnityEngine;

public class ResolutionOptions : MonoBehaviour {
    public Rect resolution;
    public WindowType windowType;

    private void Awake() {
        resolution = new Rect(0, 0, 800, 600);
        windowType = WindowType.Windowed;
    }
}
