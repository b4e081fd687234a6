using UnityEngine;

/// <summary>
/// Starts an effect's graphics in the chosen HSV: the chosen values go into the HSV floats of the
/// sprite materials under this object.
/// </summary>
public class HSVParticleColourController : MonoBehaviour
{
    public bool useStart_Hue;
    public float newStart_Hue;
    public bool useStart_Saturation;
    public float newStart_Saturation = 1;
    public bool useStart_Value;
    public float newStart_Value = 1;

    void Start()
    {
        SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < renderers.Length; i++) {
            Material m = renderers[i].material;
            if (useStart_Hue) m.SetFloat("_HueShift", newStart_Hue);
            if (useStart_Saturation) m.SetFloat("_Saturation", newStart_Saturation);
            if (useStart_Value) m.SetFloat("_Value", newStart_Value);
        }
    }
}
