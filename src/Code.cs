/*
 * Holds one raw macro string with its id and runs it through the owning Twine's interpreter when
 * activated.
 */
using UnityEngine;

[System.Serializable]
public struct Code
{
    public int id;
    public string code_raw;
    Twine twine;

    public Code(int id, string code, Twine twine)
    {
        this.id = id;
        this.twine = twine;
        this.code_raw = code;
    }

    public string Activate()
    {
        return twine.InterpretRawCode(code_raw);
    }
}
