/*
 * Registers this component as HQ.loading in Awake so the managers can find the preload containers
 * it references.
 */
using UnityEngine;

public class Loading : MonoBehaviour
{
    public GameObject preloadsObject;
    public GameObject preloadsEffectObjects;

    void Awake()
    {
        HQ.loading = this;
    }
}
