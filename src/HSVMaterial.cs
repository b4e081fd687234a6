using UnityEngine;
using System.Collections;

/// <summary>
/// The hue shift, saturation and value floats of an HSV shader material.
/// </summary>
[System.Serializable]
public class HSVMaterial
{
    public float hueShift;
    public float saturation;
    public float value;

    public HSVMaterial(float h, float s, float v)
    {
        hueShift = h;
        saturation = s;
        value = v;
    }

    /// <summary>
    /// Reads "_HueShift", "_Saturation" and "_Value"; a missing one reads as 0, 1 and 1.
    /// </summary>
    public static HSVMaterial GetHSVMat(Material m)
    {
        return new HSVMaterial(
            m.HasProperty("_HueShift") ? m.GetFloat("_HueShift") : 0f,
            m.HasProperty("_Saturation") ? m.GetFloat("_Saturation") : 1f,
            m.HasProperty("_Value") ? m.GetFloat("_Value") : 1f);
    }

    public static bool CompareHSVMat(HSVMaterial a, HSVMaterial b)
    {
        return a.hueShift == b.hueShift && a.saturation == b.saturation && a.value == b.value;
    }

    public void SetToMaterial(Material m)
    {
        m.SetFloat("_HueShift", hueShift);
        m.SetFloat("_Saturation", saturation);
        m.SetFloat("_Value", value);
    }

    /// <summary>
    /// Each of the three floats eased from start to end.
    /// </summary>
    public static HSVMaterial CalculateEase(HQ.MathEasing.types type, HSVMaterial start, HSVMaterial end, float time, float duration)
    {
        return new HSVMaterial(
            HQ.MathEasing.CalculateEase(type, start.hueShift, end.hueShift, time, duration),
            HQ.MathEasing.CalculateEase(type, start.saturation, end.saturation, time, duration),
            HQ.MathEasing.CalculateEase(type, start.value, end.value, time, duration));
    }

    /// <summary>
    /// Eases target's floats from start to end over duration, a step each frame, ending on end.
    /// </summary>
    public static IEnumerator EaseOnMaterial(Material target, HSVMaterial start, HSVMaterial end, float duration, HQ.MathEasing.types type)
    {
        float timer = 0;
        while (timer < duration) {
            CalculateEase(type, start, end, timer, duration).SetToMaterial(target);
            yield return null;
            timer += Time.deltaTime;
        }
        end.SetToMaterial(target);
    }
}
