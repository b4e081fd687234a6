using UnityEngine;

[System.Serializable]
public class InputClass
{
    public string inputName;
    public KeyCode keyCode;

    /// <summary>
    /// No input.
    /// </summary>
    public InputClass()
    {
        inputName = "None";
        keyCode = KeyCode.None;
    }

    public InputClass(string inputName, KeyCode keyCode)
    {
        this.inputName = inputName;
        this.keyCode = keyCode;
    }

    public void CopyInputToThis(InputClass other)
    {
        inputName = other.inputName;
        keyCode = other.keyCode;
    }

    /// <summary>
    /// The input name as the controls UI shows it, e.g. "UpArrow" -> "Up", "Alpha1" -> "1".
    /// </summary>
    public static string RemoveNotUsedWords(string name)
    {
        if (name == "None") return "-";
        if (name.StartsWith("Alpha")) return name.Substring("Alpha".Length);
        if (name.StartsWith("Keypad")) return "Num " + name.Substring("Keypad".Length);
        return name.Replace("Arrow", "");
    }
}
