/*
 * Releasing the pointer toggles the manager's wall view and then raises onRelease; hover and click
 * do nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public class SeeWall : MonoBehaviour
{
    public UnityEvent onRelease;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void PointerHover()
    {
    }

    public void PointerClick()
    {
    }

    public void PointerRelease()
    {
        SkeletonManager.ins.SeeWallToggle();
        onRelease.Invoke();
    }
}
