/*
 * Holds a local position value for other code to store or read; it has no behaviour of its own.
 */
using UnityEngine;

public class TweenEffectParent : MonoBehaviour
{
    public Vector3 originalLocalPosition;
}
