/// <summary>
/// Each name is also the name of the HSVSpriteBase coroutine that plays it.
/// </summary>
public enum TweenEffects
{
    Bob_Down_Up,
    Bob_Up_Down,
    Shake_Small,
    Shake_Medium
}
