// Plain stand-in for the aspect-ratio utility: its Start coroutine fits the camera's view rect on
// its object to the wanted aspect ratio (bars at the sides or at the top and bottom).
using System.Collections;
using UnityEngine;

public class AspectUtility : MonoBehaviour
{
    public float _wantedAspectRatio = 16f / 9f;

    protected IEnumerator Start()
    {
        yield return null;
        Camera cam = GetComponent<Camera>();
        if (cam == null) yield break;
        float currentAspect = (float)Screen.width / Screen.height;
        if (currentAspect > _wantedAspectRatio) {
            float inset = 1f - _wantedAspectRatio / currentAspect;
            cam.rect = new Rect(inset / 2f, 0f, 1f - inset, 1f);
        } else {
            float inset = 1f - currentAspect / _wantedAspectRatio;
            cam.rect = new Rect(0f, inset / 2f, 1f, 1f - inset);
        }
    }
}
