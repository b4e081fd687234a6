/*
 * Base for sprites whose child named "graphic" carries an HSV material. Awake records that child's
 * renderer and original material, and the ShiftHSVMat overloads stop any running shift before
 * handing the new target to the inherited ShiftTargetMaterial. RunTweenEffect wraps the graphic in
 * a spawned TweenEffectParent and starts RunTweenEffect_Enum, which runs a coroutine looked up by
 * the effect enum's name, so a TweenEffects value runs only if a coroutine of that exact name
 * exists here. Those coroutines take their target from newestEffectObject, set just before they
 * start. The nested SpriteParticleEffect spawns a named world effect at most once per delay
 * window, optionally tinted with the owner's original HSV values.
 */
using UnityEngine;
using System.Collections;

public abstract class HSVSpriteBase : HSVMatControllerBase
{
    [System.NonSerialized]
    public SpriteRenderer hsvgraphic;
    /// <summary>
    /// Set when an effect starts and cleared only when the effect's wrapper hands the "graphic"
    /// child back to its old parent.
    /// </summary>
    public bool runningTweenEffect = false;
    /// <summary>
    /// Hand-off slot between RunTweenEffect_Enum and the effect coroutine it starts by name, since
    /// those coroutines take only a time argument.
    /// </summary>
    GameObject newestEffectObject;

    public HSVMaterial originalHSVMat;
    Material originalFlickerMat;

    /// <summary>
    /// Needs a direct child named "graphic" with a SpriteRenderer; originalHSVMat is read from it
    /// here so later shifts and particle tints can refer back to the starting colours.
    /// </summary>
    public void Awake()
    {
        hsvgraphic = gameObject.transform.FindChild("graphic").GetComponent<SpriteRenderer>();
        originalHSVMat = HSVMaterial.GetHSVMat(hsvgraphic.material);
    }
    
    public void RunTweenEffect(TweenEffects effectType, float time, bool addToQueue)
    {
        runningTweenEffect = true;
        TweenEffectParent tweenEffectCreated = HQ.gen.GenPreCre("Misc", "TweenEffectParent", hsvgraphic.transform.position, transform).GetComponent<TweenEffectParent>();
        tweenEffectCreated.gameObject.SetActive(true);

        // The wrapper first takes the graphic's place under the graphic's old parent, and only
        // then is the graphic moved inside it. Reversing these steps would leave the wrapper
        // parented under its own child.
        tweenEffectCreated.transform.parent = hsvgraphic.transform.parent;
        hsvgraphic.transform.parent = tweenEffectCreated.transform;

        StartCoroutine(RunTweenEffect_Enum(tweenEffectCreated, effectType, time));
    }

    public IEnumerator RunTweenEffect_Enum(TweenEffectParent tweenEffectParent, TweenEffects effectType, float time)
    {
        // Remembers where the wrapper started so that the moves made by the effect can be undone
        // exactly once it ends.
        tweenEffectParent.originalLocalPosition = tweenEffectParent.transform.localPosition;

        newestEffectObject = tweenEffectParent.gameObject;
        // Waits until the named effect coroutine finishes before restoring and dismantling the
        // wrapper.
        yield return StartCoroutine(effectType.ToString(), time);

        tweenEffectParent.transform.localPosition = tweenEffectParent.originalLocalPosition;

        // Walks backwards because each reparent removes a child from this list, which would shift
        // the indices of the children still to visit.
        for (int i = tweenEffectParent.transform.childCount - 1; i >= 0; i--)
        {
            if (tweenEffectParent.transform.GetChild(i).name == "graphic")
                runningTweenEffect = false;

            tweenEffectParent.transform.GetChild(i).transform.parent = tweenEffectParent.transform.parent;
        }

        // Runs only after every child has been moved out, so destroying the wrapper does not take
        // the graphic with it.
        Destroy(tweenEffectParent.gameObject);
    }
    
    IEnumerator Bob_Down_Up(float time)
    {
        // Copied to a local right away because another effect started during the waits below would
        // overwrite newestEffectObject.
        GameObject effectObject = newestEffectObject;
        // Each half moves 0.18 units and ends 0.025 s before its wait does. With time 1, two 0.475
        // s moves fit into two 0.5 s waits and leave a net displacement of zero.
        iTween.MoveBy(effectObject, iTween.Hash("amount", Vector3.down * 0.18f, "time", time / 2 - 0.025f, "easetype", iTween.EaseType.easeInSine));
        yield return new WaitForSeconds(time / 2);
        iTween.MoveBy(effectObject, iTween.Hash("amount", Vector3.up * 0.18f, "time", time / 2 - 0.025f, "easetype", iTween.EaseType.easeOutSine));
        yield return new WaitForSeconds(time / 2);
    }
    IEnumerator Bob_Up_Down(float time)
    {
        GameObject effectObject = newestEffectObject;
        iTween.MoveBy(effectObject, iTween.Hash("amount", Vector3.up * 0.18f, "time", time / 2 - 0.025f, "easetype", iTween.EaseType.easeOutSine));
        yield return new WaitForSeconds(time / 2);
        iTween.MoveBy(effectObject, iTween.Hash("amount", Vector3.down * 0.18f, "time", time / 2 - 0.025f, "easetype", iTween.EaseType.easeOutSine));
        yield return new WaitForSeconds(time / 2);
    }

    IEnumerator Shake_Small(float time)
    {
        GameObject effectObject = newestEffectObject;
        // Local shake with amplitude (0.2, 0.2, 0); Shake_Medium uses (0.25, 0.25, 0). In both,
        // the tween ends 0.025 s before the wait does.
        iTween.ShakePosition(effectObject, iTween.Hash("amount", new Vector3(1, 1, 0) / 5, "time", time - 0.025f, "islocal", true));
        yield return new WaitForSeconds(time);
    }
    IEnumerator Shake_Medium(float time)
    {
        GameObject effectObject = newestEffectObject;
        iTween.ShakePosition(effectObject, iTween.Hash("amount", new Vector3(1, 1, 0) / 4, "time", time - 0.025f, "islocal", true));
        yield return new WaitForSeconds(time);
    }

    public void ShiftHSVMat(Material material, float time, HQ.MathEasing.types easeType, bool pingPong)
    {
        // Stops any shift still running so that it cannot keep writing to the material alongside
        // the new one.
        StopShiftMaterial();
        ShiftTargetMaterial(hsvgraphic.material, material, time, easeType, pingPong);
    }
   

    public void ShiftHSVMat(HSVMaterial hsvMaterial, float time, HQ.MathEasing.types easeType, bool pingPong)
    {
        StopShiftMaterial();
        ShiftTargetMaterial(hsvgraphic.material, hsvMaterial, time, easeType, pingPong);
    }   

    public class SpriteParticleEffect
    {
        string effectName;
        float delay;
        bool colorToObject;

        /// <summary>
        /// Gate that RunEffect closes and Delay reopens, so calls made within the delay window
        /// spawn nothing.
        /// </summary>
        bool canActivate;
        HSVSpriteBase myObject;

        public SpriteParticleEffect(string effectName, float delay, HSVSpriteBase myObject)
        {
            this.effectName = effectName;
            this.delay = delay;
            this.colorToObject = false;
            this.myObject = myObject;
            canActivate = true;
        }

        public SpriteParticleEffect(string effectName, float delay, bool colorToObject, HSVSpriteBase myObject)
        {
            this.effectName = effectName;
            this.delay = delay;
            this.colorToObject = colorToObject;
            this.myObject = myObject;
            canActivate = true;
        }

        public void RunEffect(Vector3 position)
        {

            // Only logs an error; execution carries on to the spawn below.
            if (myObject == null)
            {
                Debug.LogError("I have no OBJECT to call my own :C");
            }
            if (canActivate)
            {
                canActivate = false;
                Effect effect = HQ.effects.GenWorldEffect("ChopsquareEffects", effectName, position);
                // Forces the spawned particles' start hue, saturation and value to the owner's
                // original material values instead of the effect's own.
                if (colorToObject)
                {
                    HSVParticleColourController colourController = effect.GetComponent<HSVParticleColourController>();
                    colourController.useStart_Hue = true;
                    colourController.newStart_Hue = myObject.originalHSVMat.hueShift;

                    colourController.useStart_Saturation = true;
                    colourController.newStart_Saturation = myObject.originalHSVMat.saturation;

                    colourController.useStart_Value = true;
                    colourController.newStart_Value = myObject.originalHSVMat.value;
                }
                // Runs on the owner MonoBehaviour because this plain nested class cannot run
                // coroutines itself.
                myObject.StartCoroutine(Delay());
            }
        }
        IEnumerator Delay()
        {
            float timer = 0;
            // Counts frame time until the delay has passed. With a delay of 0 the loop never runs,
            // so canActivate is reset during the StartCoroutine call itself, before RunEffect
            // returns.
            while (timer < delay)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            canActivate = true;
        }
    }

}
