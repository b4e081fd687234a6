/*
 * Holds the game's named input controls and gives direct references to the ones gameplay reads.
 * Awake registers the manager as HQ.controls and then looks up each named control in the controls
 * array. That array starts out as the static defaults list, which mixes header entries with key
 * bindings.
 */
using UnityEngine;

public class ManagerControls : MonoBehaviour
{
    public CustomControl confirm;
    public CustomControl restart;

    public CustomControl p1Up;
    public CustomControl p1Down;
    public CustomControl p1Left;
    public CustomControl p1Right;

    /// <summary>
    /// Starts as the same array instance as the static defaults, not as a copy.
    /// </summary>
    public CustomControl[] controls = defaults;

    public static CustomControl[] defaults = new CustomControl[]
    {
        new CustomControl("GAME"),
        new CustomControl("Confirm", AllInputs.GetInputByName("Space"), new InputClass()),
        new CustomControl("Restart", AllInputs.GetInputByName("R"), new InputClass()),

        new CustomControl("PLAYER"),
        new CustomControl("Up", AllInputs.GetInputByName("UpArrow"), new InputClass()),
        new CustomControl("Down", AllInputs.GetInputByName("DownArrow"), new InputClass()),
        new CustomControl("Left", AllInputs.GetInputByName("LeftArrow"), new InputClass()),
        new CustomControl("Right", AllInputs.GetInputByName("RightArrow"), new InputClass()),
    };

    public void SetupControlsForUse()
    {
        confirm = GetControl("Confirm");
        restart = GetControl("Restart");
        p1Up = GetControl("Up");
        p1Down = GetControl("Down");
        p1Left = GetControl("Left");
        p1Right = GetControl("Right");
    }

    void Awake()
    {
        HQ.controls = this;

        SetupControlsForUse();
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Linear search by exact name that returns the first match, so a duplicate name hides any
    /// later entry. On a miss it logs an error and returns null, which leaves the matching field in
    /// SetupControlsForUse null.
    /// </summary>
    public CustomControl GetControl(string controlName)
    {
        for (int i = 0; i < controls.Length; i++)
        {
            if (controls[i].controlName == controlName)
            {
                return controls[i];
            }
        }
        Debug.LogError("Search for input: '" + controlName + "' failed");
        return null;
    }
}
