/*
 * Registers this component as HQ.Preloads.Game during Awake so other code can reach it.
 */
using UnityEngine;

public class GamePreloaded : MonoBehaviour
{
    void Awake()
    {
        HQ.Preloads.Game = this;
    }
}
