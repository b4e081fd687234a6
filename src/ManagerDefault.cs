/*
 * On Awake, loads either the scene recorded in HQ.previousScene or firstScene. After that, each
 * frame handles Escape, measures unscaled frame time and runs a frame-count delay before saving.
 * The first quit is intercepted so the view can be blanked and the startup screen size restored
 * before the real quit.
 */
using UnityEngine;
using System.Collections;

public class ManagerDefault : MonoBehaviour 
{
	public string firstScene;				// The first scene to load
	public Rect screenPosition;				// The true position and size of the screen
	
	// Time and framerate stuff
	public float realDeltaTime;
	float oldRealTime;

	int quitStage = 0;

	void Awake()
	{
		HQ.managerDefault = this;
		DontDestroyOnLoad(gameObject);
		// A scene recorded by SceneNode is loaded in place of firstScene.
		if (HQ.previousScene != string.Empty) {
			Application.LoadLevel(HQ.previousScene);
		} else {
			Application.LoadLevel(firstScene);
		}
		RealTimerAwake();
	}

	void Update()
	{
		DefaultControls();
		RealTimerUpdate();

		// Delayed save to disk
		if (HQ.saveFrameCountDown > 0) {
			// PlayerPrefs.Save runs only on the frame the counter reaches zero; while it stays at
			// zero, nothing happens.
			HQ.saveFrameCountDown--;
			if (HQ.saveFrameCountDown == 0) {
				Debug.Log("SAVED TO COMPUTER");
				PlayerPrefs.Save();
			}
		}
	}

	
	void OnApplicationPause(bool state)
	{
		// If the game resumes, reset the real timer!
		// Otherwise we get a super duper frame which messes everything up
		if (!state) {
			oldRealTime = Time.realtimeSinceStartup;
		}
	}

	void DefaultControls()
	{
		// ESC exit
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
	}

	// === REAL TIMER

	public void RealTimerOldReset()
	{
		oldRealTime = Time.realtimeSinceStartup;
	}

	void RealTimerAwake()
	{
		RealTimerOldReset();
	}

	void RealTimerUpdate()
	{
		// Wall-clock seconds since the previous frame, unaffected by Time.timeScale.
		realDeltaTime = Time.realtimeSinceStartup - oldRealTime;
		RealTimerOldReset();
	}

    void OnApplicationQuit()
    {
		// quitStage 0 cancels this quit and starts QuitRes, which sets the stage to 1 before
		// quitting again, so the second quit goes through.
		if (quitStage == 0) {
			Application.CancelQuit();
			StartCoroutine(QuitRes());
		}
    }

	IEnumerator QuitRes()
    {
		// Culling nothing against a black background blanks the view while the screen size
		// changes.
		Camera.main.cullingMask = 0;
		Camera.main.backgroundColor = Color.black;
        yield return new WaitForEndOfFrame();
		HQ.ApplyStartupScreenSize();

		quitStage = 1;
        yield return new WaitForEndOfFrame();
		Application.Quit();
    }
}
