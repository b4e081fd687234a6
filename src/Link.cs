/*
 * Represents one choice out of a passage: a display string, a target passage index and optional
 * Code actions. Activate records the parent passage as the previous one, runs each code in order,
 * counts a turn, then activates the target passage and returns that passage's output lines.
 */
using UnityEngine;

[System.Serializable]
public struct Link
{
    public int id;

    public string text;
    // <= the drivatives of text
    public string displayText;
    /// <summary>
    /// Index into twine.passages. ProcessRawLink sets -1 when no title matched and -2 for a
    /// previous() target.
    /// </summary>
    public int target_id;

    public Code[] codes;
    /// <summary>
    /// Passage is a struct, so this holds a copy of the passage as it was when the link was built;
    /// its list fields still refer to the same lists.
    /// </summary>
    public Passage parent_passage;
    public Twine twine;

    public Link(int id, string text, string displayText, int target_id, Passage parent_passage)
    {
        this.parent_passage = parent_passage;
        this.twine = parent_passage.twine;

        this.id = id;
        this.text = text;
        this.displayText = displayText;
        this.target_id = target_id;
        this.codes = new Code [0];
    }

    public Link(int id, string text, string displayText, int target_id, Code[] codes, Passage parent_passage)
    {
        this.parent_passage = parent_passage;
        this.twine = parent_passage.twine;

        this.id = id;
        this.text = text;
        this.displayText = displayText;
        this.target_id = target_id;
        this.codes = codes;
    }

    public string[] Activate()
    {
        twine.DebugMessage("<color=teal> > Activated Link! Changing Places </color>", Twine.DebugMessageType.Activate);
        twine.SetPreviousPassage(parent_passage.id);
        foreach (Code code in codes)
        {
            twine.DebugMessage("<color=teal>Running my link code </color>" + code.code_raw, Twine.DebugMessageType.ActivateCode);
            code.Activate();
        }
        twine.turns ++;
        // -2 is resolved through the twine's previous passage as it stands after the update made
        // at the top of this method.
        if(target_id == -2)
        {
            return twine.passages[twine.GetPreviousPassage().id].Activate(false);
        }
        return twine.passages[target_id].Activate(false);
    }
}
