/// <summary>
/// Names four screen modes; values are the defaults 0 to 3.
/// </summary>
public enum WindowType
{
    Windowed,
    FullScreen,
    WindowedMaximized,
    Maximized
}
