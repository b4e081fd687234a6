/*
 * Tweens a set of named colour properties on one material from their current values to configured
 * targets over a fixed duration. Activate starts a coroutine that first reads each starting
 * colour, then each frame writes an eased value per channel, and finally snaps every property to
 * its exact target. Ticking activateManually in the Inspector triggers one run on the next Update
 * and then clears itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColourChanger : MonoBehaviour
{
    public bool activateManually;

    [Serializable]
    public struct MatColourChange
    {
        public string colourName;
        public Color newColour;
    }

    [Header("Material")]
    public Material targetMaterial;

    [Space(10)]
    public MatColourChange[] colourChanges;

    [Header("Colour Change")]
    public float changeDuration = 1.0f;
    public HQ.MathEasing.types easeType = HQ.MathEasing.types.ExpoEaseOut;

    void Start()
    {
        
    }

    void Update()
    {
        if (activateManually)
        {
            Activate();
            activateManually = false;
        }
    }

    public void Activate()
    {
        StartCoroutine(Activate_IEnum());
    }

    IEnumerator Activate_IEnum()
    {
        List<Color> originalColours = new List<Color>();
        for (int i = 0; i < colourChanges.Length; i++)
        {
            // Start colours are read once per run, so a run started while another is still going
            // begins from the partly changed values.
            originalColours.Add(targetMaterial.GetColor(colourChanges[i].colourName));
        }

        float timer = 0;
        // If changeDuration is zero or less the loop never runs and the final loop sets the
        // targets at once.
        while (timer < changeDuration)
        {
            for (int i = 0; i < colourChanges.Length; i++)
            {
                targetMaterial.SetColor(colourChanges[i].colourName, new Color(
                    HQ.MathEasing.CalculateEase(easeType, originalColours[i].r, colourChanges[i].newColour.r, timer, changeDuration),
                    HQ.MathEasing.CalculateEase(easeType, originalColours[i].g, colourChanges[i].newColour.g, timer, changeDuration),
                    HQ.MathEasing.CalculateEase(easeType, originalColours[i].b, colourChanges[i].newColour.b, timer, changeDuration),
                    HQ.MathEasing.CalculateEase(easeType, originalColours[i].a, colourChanges[i].newColour.a, timer, changeDuration)));
            }

            yield return null;
            // The timer advances after the yield, so the first frame applies the ease at time
            // zero; any overshoot on the last frame is covered by the exact assignment that
            // follows.
            timer += Time.deltaTime;
        }
        for (int i = 0; i < colourChanges.Length; i++)
        {
            targetMaterial.SetColor(colourChanges[i].colourName, colourChanges[i].newColour);
        }
    }
}
