using UnityEngine;
using System.Collections;

/// <summary>
/// A screen fade. ManagerEffects sets the fade up on the inactive template and then copies it; each
/// active copy waits delay_pre, eases its graphic's HSV between startingHSV and the graphic's own
/// HSV over duration, waits delay_post and removes itself.
/// </summary>
public class FadeScript : MonoBehaviour
{
    public enum Type
    {
        FadeIn,
        FadeOut
    }

    public Type type;
    public float duration;
    public HQ.MathEasing.types easeType;
    public HSVMaterial startingHSV = new HSVMaterial(0, 1, 1);
    public float delay_pre;
    public float delay_post;

    public void SetHSV(Type type, float duration, HQ.MathEasing.types easeType, HSVMaterial startingHSV)
    {
        this.type = type;
        this.duration = duration;
        this.easeType = easeType;
        this.startingHSV = startingHSV;
    }

    IEnumerator Start()
    {
        SpriteRenderer graphic = GetComponentInChildren<SpriteRenderer>();
        HSVMaterial ownHSV = HSVMaterial.GetHSVMat(graphic.material);
        HSVMaterial from = (type == Type.FadeIn) ? startingHSV : ownHSV;
        HSVMaterial to = (type == Type.FadeIn) ? ownHSV : startingHSV;

        from.SetToMaterial(graphic.material);
        if (delay_pre > 0) {
            yield return new WaitForSeconds(delay_pre);
        }

        yield return HSVMaterial.EaseOnMaterial(graphic.material, from, to, duration, easeType);

        if (delay_post > 0) {
            yield return new WaitForSeconds(delay_post);
        }
        Destroy(gameObject);
    }
}
