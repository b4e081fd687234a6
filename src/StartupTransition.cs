/*
 * Base class for startup-menu screens: it slides the main canvas in on Awake and out before
 * loading the previous or next scene. The static goForward remembers the last direction, so a new
 * screen enters from the right after going forward and from the left after going back.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class StartupTransition : MonoBehaviour {

    private bool transitioning;
    public static bool goForward = true;

    [Header("Transition")]
    public string nextScene;
    public string prevScene;
    public bool doTransitionIn = true;
    public bool doTransitionOut = true;

    [Header("Parts(Manual)")]
    public Canvas mainCanvas;
    public Camera mainCamera;
    private float cameraOrthoWidth;

    public virtual void Awake() {
        if (doTransitionIn) {
            // Width of the camera view in world units: orthographic size 5 at aspect 1.6 gives 16.
            // The canvas starts one full view off-screen.
            cameraOrthoWidth = 2 * mainCamera.orthographicSize * mainCamera.aspect;
            mainCanvas.transform.position += (goForward ? Vector3.right : Vector3.left) * cameraOrthoWidth;

            StartCoroutine(TransitionIn());
        }
    }
    private IEnumerator TransitionIn() {
        yield return new WaitForSeconds(0.05f);

        iTween.MoveBy(mainCanvas.gameObject, iTween.Hash(
            "amount", (goForward ? Vector3.left : Vector3.right) * cameraOrthoWidth,
            "time", 0.4f,
            "easetype", iTween.EaseType.easeOutExpo));
    }

    public void GotoPrevScene() {
        if (!transitioning) {
            goForward = false;
            StartCoroutine(GotoScene_IEnum(prevScene));
        }
    }
    public void GotoNextScene() {
        if (!transitioning) {
            goForward = true;
            StartCoroutine(GotoScene_IEnum(nextScene));
        }
    }
    private IEnumerator GotoScene_IEnum(string scene) {
        // Blocks further GotoPrevScene or GotoNextScene calls while this one runs.
        transitioning = true;
        // Removing the EventSystem stops UI input during the slide-out.
        Destroy(FindObjectOfType<EventSystem>().gameObject);

        if (doTransitionOut) {
            iTween.MoveBy(mainCanvas.gameObject, iTween.Hash(
                "amount", (goForward ? Vector3.left : Vector3.right) * cameraOrthoWidth,
                "time", 0.4f,
                "easetype", iTween.EaseType.easeInExpo));

            // Matches the 0.4 s tween, so the scene changes after the canvas has left.
            yield return new WaitForSeconds(0.4f);
        }
        Application.LoadLevel(scene);
    }
}
