// Plain stand-ins for the engine's UI package (UnityEngine.UI Text, Slider, Canvas), its event
// system (UnityEngine.EventSystems) and UnityEngine.Events.UnityEvent, plus RectTransformUtility.
// Nothing is drawn; the host sends pointer events to an object by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    public static class RectTransformUtility
    {
        /// <summary>Projects the screen point through the camera (or takes it as a world point when there is
        /// none) onto the rectangle's plane and gives it in the rectangle's local space.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = screenPoint;
            if (cam != null)
            {
                float distance = Vector3.Dot(rect.position - cam.transform.position, cam.transform.forward);
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, distance));
            }
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            // Always true, unlike Unity, which gives false when the screen ray does not hit the
            // rectangle's plane.
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }


    public class Slider : Behaviour
    {
        [SerializeField] float m_Value, m_MinValue, m_MaxValue = 1f;
        public bool wholeNumbers;
        public Events.UnityEvent<float> onValueChanged = new Events.UnityEvent<float>();

        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action call) { listeners.Add(call); }
        public void RemoveListener(Action call) { listeners.Remove(call); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<Action<T0>> listeners = new List<Action<T0>>();
        public void AddListener(Action<T0> call) { listeners.Add(call); }
        public void RemoveListener(Action<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 arg) { foreach (var l in listeners.ToArray()) l(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { currentInputModule = eventSystem; }
        public EventSystem currentInputModule;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position;
        public InputButton button;
        public GameObject pointerPress;
    }

    public class EventSystem : Behaviour
    {
        public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }

        /// <summary>Host side: a left click on the object: pointer down, up and click, as the event system
        /// sends them to the object's handlers.</summary>
        public static bool Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy || current == null) return false;
            var data = new PointerEventData(current) { position = Input.mousePosition, pointerPress = target };
            // Only handlers on the target itself are called, unlike Unity's event system, which
            // sends each of these events to the nearest object up the parent chain that handles
            // it.
            foreach (var h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            foreach (var h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
            foreach (var h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
            return true;
        }
    }
}
