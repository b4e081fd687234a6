/*
 * Forwards a pointer release to the onReleased event; pointer hover and click do nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public class Button : MonoBehaviour
{
    public UnityEvent onReleased;

    private void Start()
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
        this.onReleased.Invoke();
    }
}
