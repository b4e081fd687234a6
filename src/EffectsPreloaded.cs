/*
 * Registers this component as HQ.Preloads.Effects in Awake, making its effect objects, text
 * effects and tween parent reachable from other code.
 */
using UnityEngine;

public class EffectsPreloaded : MonoBehaviour
{
    public GameObject[] effects;
    public TextMesh[] textEffects;

    public GameObject tweenEffectParent;

    void Awake()
    {
        HQ.Preloads.Effects = this;
    }
}
