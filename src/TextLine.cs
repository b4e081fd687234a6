/*
 * Wraps one line of a passage's display text as a serializable value.
 */
using UnityEngine;

[System.Serializable]
public struct TextLine
{
    public string text;
    public TextLine(string text)
    {
        this.text = text;
    }
}
