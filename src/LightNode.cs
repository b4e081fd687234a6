/*
 * Changes a light's colour and intensity over time along an easing curve, and can also send the
 * light toward this node's pose. When applyMyPosAndRot is set, Activate first writes this
 * transform into the light's ControlTypeTargets and can replace its move and rotation easing
 * values. It then starts a coroutine that eases colour and intensity from their values at that
 * moment and sets the exact targets at the end. Ticking activateManually triggers one activation
 * from Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LightNode : MonoBehaviour
{
    public bool activateManually;

    [Header("Light")]
    public Light lightObject;

    [Header("New Light Settings")]
    public Color newLightColour;
    public float newIntensity;
    [Space(10)]
    public float changeDuration;
    public HQ.MathEasing.types easeType;

    [Header("Movement Settings")]
    public bool applyMyPosAndRot;
    [Space(10)]
    public bool changeMoveEasing = true;
    public float easeMultiplierMove = 5;
    public float easeLinearMove = 1;
    [Space(10)]
    public bool changeRotEasing = true;
    public float easeMultiplierRot = 5;
    public float easeLinearRot = 1;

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
        if (applyMyPosAndRot)
        {
            ControlTypeTargets ctt = lightObject.GetComponent<ControlTypeTargets>();
            if (ctt != null)
            {
                ctt.targetPosition = transform.position;
                ctt.targetForwardDirection = transform.forward;
                ctt.targetUpDirection = transform.up;

                if (changeMoveEasing)
                {
                    ctt.easeMultiplierMove = easeMultiplierMove;
                    ctt.easeLinearMove = easeLinearMove;
                }
                if (changeRotEasing)
                {
                    ctt.easeMultiplierRot = easeMultiplierRot;
                    ctt.easeLinearRot = easeLinearRot;
                }
            }
            else
            {
                // Only an error is logged here; the colour and intensity change below still
                // starts.
                Debug.LogError("No Control Type Targets on light " + lightObject.name);
            }
        }

        StartCoroutine(Activate_IEnum());
    }

    System.Collections.IEnumerator Activate_IEnum()
    {
        Color originalColour = lightObject.color;
        float originalIntensity = lightObject.intensity;

        float timer = 0;
        // With a changeDuration of zero or less the loop is skipped and the final values are set
        // at once.
        while (timer < changeDuration)
        {
            lightObject.intensity = HQ.MathEasing.CalculateEase(easeType, originalIntensity, newIntensity, timer, changeDuration);
            // The three-argument Color has alpha 1 during the tween, while the final assignment
            // uses newLightColour's own alpha.
            lightObject.color = new Color(
                HQ.MathEasing.CalculateEase(easeType, originalColour.r, newLightColour.r, timer, changeDuration),
                HQ.MathEasing.CalculateEase(easeType, originalColour.g, newLightColour.g, timer, changeDuration),
                HQ.MathEasing.CalculateEase(easeType, originalColour.b, newLightColour.b, timer, changeDuration));

            yield return null;
            timer += Time.deltaTime;
        }

        lightObject.intensity = newIntensity;
        lightObject.color = newLightColour;
    }
}
