using UnityEngine;

/// <summary>
/// Marks a world effect object (see ManagerEffects.GenWorldEffect).
/// </summary>
public class Effect : MonoBehaviour
{
}
