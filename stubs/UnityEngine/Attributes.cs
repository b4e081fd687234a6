// Plain stand-ins for the engine's script attributes (inspector hints that change nothing here,
// SerializeField, which Instantiate honours, and RequireComponent, which AddComponent honours).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    /// <summary>
    /// The header text is dropped here, while the engine's HeaderAttribute keeps it in a header
    /// field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    /// <summary>
    /// Min and max are discarded, unlike the engine's RangeAttribute, which keeps them as fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }


    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Application.LoadLevel(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { Application.LoadLevel(sceneBuildIndex); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return AsyncOperation.ForScene(sceneName); }
    }
}

namespace UnityEngine
{
    /// <summary>A scene load that waits for allowSceneActivation; the scene comes in at the start of the
    /// next frame after it is allowed, and the operation is done once it has.</summary>
    public class AsyncOperation : YieldInstruction
    {
        string scene;
        bool allow = true, requested;
        int requestedFrame;

        public bool allowSceneActivation { get { return allow; } set { allow = value; Poll(); } }
        /// <summary>
        /// Reads 0.9 until done and then 1, while the engine's progress climbs from 0 toward 0.9 as
        /// the scene loads.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0.9f; } }
        public bool isDone { get { Poll(); return requested && EngineLoop.FrameCount > requestedFrame; } }

        internal static AsyncOperation ForScene(string name)
        {
            var op = new AsyncOperation { scene = name };
            EngineLoop.asyncLoads.Add(op);
            return op;
        }

        internal void Poll()
        {
            if (requested || !allow) return;
            requested = true;
            requestedFrame = EngineLoop.FrameCount;
            EngineLoop.asyncLoads.Remove(this);
            EngineLoop.RequestScene(scene);
        }
    }
}
