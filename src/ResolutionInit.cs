/*
 * Applies the window mode once per run. The first instance to reach Start sets HQ.resolutionSet,
 * takes ResolutionOptions from a "StartupOptions" object or adds a default one, and then calls
 * Screen.SetResolution. For the maximized mode it instead starts a coroutine that resizes the
 * foreground window through user32 calls, which exist only on Windows. Any later instance removes
 * itself.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;

public class ResolutionInit : MonoBehaviour
{
	
	/// <summary>
	/// Overwritten in Start by the found or added component.
	/// </summary>
	public ResolutionOptions options;				// Set in-editor
	
	// Windows access-ish
	private const uint SWP_SHOWWINDOW = 0x0040;
	private const int GWL_STYLE = -16;
	private const int WS_BORDER=1; 
	
	GameObject startupOptions;			// The options objects
	
	// Windows access
	[DllImport("user32.dll",EntryPoint="SetWindowLong")]
	private static extern System.IntPtr SetWindowLong(System.IntPtr hwnd, int _nIndex, int dwNewLong);
	
	[DllImport("user32.dll", EntryPoint="SetWindowPos")]
	private static extern bool SetWindowPos(System.IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
	
	[DllImport("user32.dll", EntryPoint="GetForegroundWindow")]
	private static extern System.IntPtr GetForegroundWindow();
	
	void Awake()
	{
		// Looked up in Awake so Start can choose where the options come from; null when no object
		// has that name.
		startupOptions = GameObject.Find("StartupOptions");
	}

	void Start ()
	{
		// Start the resolution setup
		if (!HQ.resolutionSet) {

			// The static flag is set before setup, so components that start later, including ones
			// in scenes loaded afterwards, skip setup.
			HQ.resolutionSet = true;

			// If there is an options object, use it
			if (startupOptions != null) {
				options = startupOptions.GetComponent<ResolutionOptions>();
			} else {
				// Create a basic object of it
				options = gameObject.AddComponent<ResolutionOptions>();
			}
		
			ResolutionSetup();
		} else {
			// Removes only this component, not its GameObject.
			Destroy(this);
		}
	}

	public void ResolutionSetup()
	{

		// The Rect's float sizes are truncated to ints; any window type not listed here changes
		// nothing.
		if (options.windowType == WindowType.Windowed) {
            Screen.SetResolution((int)options.resolution.width, (int)options.resolution.height, false);
		} else if (options.windowType == WindowType.FullScreen) {
            Screen.SetResolution((int)options.resolution.width, (int)options.resolution.height, true);
		} else if (options.windowType == WindowType.WindowedMaximized) {
			StartCoroutine(WindowsMaximized());
		}
	}

	public IEnumerator WindowsMaximized()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
        Rect screenPosition = new Rect (0, 0, 0, 0);
        // The window is sized to the full current display resolution, with its corner at 0, 0.
        screenPosition.width = (float)Screen.currentResolution.width;
        screenPosition.height = (float)Screen.currentResolution.height;
        // Each call asks GetForegroundWindow again, so the change goes to whichever window has
        // focus at that moment.
        SetWindowLong(GetForegroundWindow(), GWL_STYLE, WS_BORDER);
        bool WindowMoved = SetWindowPos(GetForegroundWindow(), 0, (int)screenPosition.x, (int)screenPosition.y, (int)screenPosition.width, (int)screenPosition.height, SWP_SHOWWINDOW);
        SetWindowLong(GetForegroundWindow(), GWL_STYLE, WS_BORDER);
        WindowMoved = SetWindowPos(GetForegroundWindow(), 0, (int)screenPosition.x, (int)screenPosition.y, (int)screenPosition.width, (int)screenPosition.height, SWP_SHOWWINDOW);

		yield return null;
	}
		
}
