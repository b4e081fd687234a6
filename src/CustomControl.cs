/*
 * A rebindable control: a name with two key bindings, or a divider heading. It reports whether
 * either key is held and stores itself in PlayerPrefs under keys built from its name.
 */
using UnityEngine;

[System.Serializable]
public class CustomControl
{
    public enum ControlTypes
    {
        Setting,
        Divider
    }

    public string controlName;
    public ControlTypes type;
    public InputClass firstInput;
    public InputClass secondInput;

    /// <summary>
    /// An unnamed Setting with two empty inputs.
    /// </summary>
    public CustomControl() : this(string.Empty, new InputClass(), new InputClass())
    {
    }

    /// <summary>
    /// A divider heading.
    /// </summary>
    public CustomControl(string name) : this(name, new InputClass(), new InputClass())
    {
        // Chains to the full constructor, which sets Setting, then changes the type to Divider.
        type = ControlTypes.Divider;
    }

    public CustomControl(string name, InputClass first, InputClass second)
    {
        controlName = name;
        type = ControlTypes.Setting;
        firstInput = first;
        secondInput = second;
    }

    public bool IsHeld()
    {
        return IsInputHeld(firstInput) || IsInputHeld(secondInput);
    }

    bool IsInputHeld(InputClass input)
    {
        // A null input, or one bound to KeyCode.None, never counts as held.
        return input != null && input.keyCode != KeyCode.None && Input.GetKey(input.keyCode);
    }

    /// <summary>
    /// Copies other's values into this control's own input objects.
    /// </summary>
    public void CopyControlToThis(CustomControl other)
    {
        controlName = other.controlName;
        type = other.type;
        // New input objects are created, so later edits to this control do not reach other's
        // inputs.
        firstInput = new InputClass();
        firstInput.CopyInputToThis(other.firstInput);
        secondInput = new InputClass();
        secondInput.CopyInputToThis(other.secondInput);
    }

    // === SAVING

    string SaveKey(string part)
    {
        // The name goes into every key, e.g. "Jump" gives "Control_Jump_FirstKey", so two controls
        // with the same name share storage.
        return "Control_" + controlName + "_" + part;
    }

    /// <summary>
    /// Returns false when nothing is saved for controlName.
    /// </summary>
    public bool LoadFromPlayerPrefs()
    {
        // Only the Type key decides whether anything is saved; missing input keys fall back to
        // "None" and KeyCode.None.
        if (!PlayerPrefs.HasKey(SaveKey("Type"))) return false;

        type = (ControlTypes)PlayerPrefs.GetInt(SaveKey("Type"));
        firstInput = new InputClass(
            PlayerPrefs.GetString(SaveKey("FirstName"), "None"),
            (KeyCode)PlayerPrefs.GetInt(SaveKey("FirstKey"), (int)KeyCode.None));
        secondInput = new InputClass(
            PlayerPrefs.GetString(SaveKey("SecondName"), "None"),
            (KeyCode)PlayerPrefs.GetInt(SaveKey("SecondKey"), (int)KeyCode.None));
        return true;
    }

    public void SetToPlayerPrefs()
    {
        // Writes all five keys that LoadFromPlayerPrefs reads back.
        PlayerPrefs.SetInt(SaveKey("Type"), (int)type);
        PlayerPrefs.SetString(SaveKey("FirstName"), firstInput.inputName);
        PlayerPrefs.SetInt(SaveKey("FirstKey"), (int)firstInput.keyCode);
        PlayerPrefs.SetString(SaveKey("SecondName"), secondInput.inputName);
        PlayerPrefs.SetInt(SaveKey("SecondKey"), (int)secondInput.keyCode);
    }
}
