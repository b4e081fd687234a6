using UnityEngine;
using System.Collections;

public static class AllInputs
{
    /// <summary>
    /// "Space", "R", "UpArrow"... -> an input for that KeyCode.
    /// </summary>
    public static InputClass GetInputByName(string name)
    {
        return new InputClass(name, (KeyCode)System.Enum.Parse(typeof(KeyCode), name));
    }

    /// <summary>
    /// Waits for the next keyboard key to go down and puts it in a new HQ.waitForInput, so callers
    /// holding the old one see the change. Mouse buttons are left to the callers (a click cancels).
    /// </summary>
    public static IEnumerator WaitForInput()
    {
        KeyCode[] keys = (KeyCode[])System.Enum.GetValues(typeof(KeyCode));
        while (true) {
            yield return null;

            for (int i = 0; i < keys.Length; i++) {
                KeyCode key = keys[i];
                if (key == KeyCode.None || (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6)) continue;

                if (Input.GetKeyDown(key)) {
                    HQ.waitForInput = new InputClass(key.ToString(), key);
                    yield break;
                }
            }
        }
    }
}
