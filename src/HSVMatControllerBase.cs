using UnityEngine;
using System.Collections;

/// <summary>
/// Eases a material's HSV floats over time; one shift runs at a time.
/// </summary>
public class HSVMatControllerBase : MonoBehaviour
{
    Coroutine shiftCoroutine;

    public void ShiftTargetMaterial(Material target, Material to, float time, HQ.MathEasing.types easeType, bool pingPong)
    {
        ShiftTargetMaterial(target, HSVMaterial.GetHSVMat(to), time, easeType, pingPong);
    }

    /// <summary>
    /// With pingPong the material then eases back to where it started, over the same time.
    /// </summary>
    public void ShiftTargetMaterial(Material target, HSVMaterial to, float time, HQ.MathEasing.types easeType, bool pingPong)
    {
        StopShiftMaterial();
        if (time <= 0 && !pingPong) {
            to.SetToMaterial(target);
            return;
        }
        shiftCoroutine = StartCoroutine(ShiftTargetMaterial_Enum(target, to, time, easeType, pingPong));
    }

    public void StopShiftMaterial()
    {
        if (shiftCoroutine != null) {
            StopCoroutine(shiftCoroutine);
            shiftCoroutine = null;
        }
    }

    IEnumerator ShiftTargetMaterial_Enum(Material target, HSVMaterial to, float time, HQ.MathEasing.types easeType, bool pingPong)
    {
        HSVMaterial from = HSVMaterial.GetHSVMat(target);

        yield return HSVMaterial.EaseOnMaterial(target, from, to, time, easeType);
        if (pingPong) {
            yield return HSVMaterial.EaseOnMaterial(target, to, from, time, easeType);
        }
        shiftCoroutine = null;
    }
}
