// The engine stand-in's own host: what the engine's player loop does for the scripts. It keeps the
// live objects, wakes them (Awake on first activation), runs frames (Start, FixedUpdate and the
// physics step, Update, coroutines, LateUpdate, OnRenderImage, end of frame, deferred Destroy,
// then a requested scene load) and handles quitting. Not part of the engine's API: the example and the
// tests drive the game through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> timedDestroy = new List<KeyValuePair<float, Object>>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly List<AsyncOperation> asyncLoads = new List<AsyncOperation>();
        static int suspended;
        static string pendingScene;
        internal static bool quitRequested, quitCancelled;

        /// <summary>Receives every log line; the default writes it to the console.</summary>
        public static Action<LogType, string> LogHandler = (type, message) => Console.WriteLine((type == LogType.Log ? "" : type + ": ") + message);

        public static bool HasQuit { get; private set; }
        public static int FrameCount { get; private set; }
        public static IEnumerable<GameObject> Objects { get { return objects.Where(Object.IsAlive).ToArray(); } }

        public static void RegisterScene(string name, Action build)
        {
            if (!sceneBuilders.ContainsKey(name)) sceneOrder.Add(name);
            sceneBuilders[name] = build;
        }
        internal static int SceneIndex(string name) { return sceneOrder.IndexOf(name); }
        internal static string SceneName(int index) { return sceneOrder[index]; }
        internal static bool HasScene(string name) { return sceneBuilders.ContainsKey(name); }

        /// <summary>Asks for a scene; it is loaded at the end of the frame.</summary>
        internal static void RequestScene(string name)
        {
            if (!sceneBuilders.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
            pendingScene = name;
        }

        /// <summary>Loads a scene now, as the player does for the first scene.</summary>
        public static void LoadScene(string name)
        {
            RequestScene(name);
            LoadPendingScene();
        }

        /// <summary>Builds objects as a scene file would: Awake waits until the whole build is done.</summary>
        public static void Build(Action build)
        {
            var before = new HashSet<GameObject>(objects);
            using (Suspend()) build();
            foreach (var go in objects.ToArray()) if (!before.Contains(go) && go.transform.parent == null) Awaken(go);
        }

        /// <summary>Destroys every object and clears all engine state, for a fresh run.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) if (Object.IsAlive(go) && go.transform.parent == null) DestroyNow(go);
            objects.Clear(); pendingDestroy.Clear(); asyncLoads.Clear(); timedDestroy.Clear(); coroutines.Clear();
            sceneBuilders.Clear(); sceneOrder.Clear();
            pendingScene = null; quitRequested = quitCancelled = false; HasQuit = false; FrameCount = 0;
            Time.Reset(); Input.Reset(); Physics.Reset(); Screen.Reset(); Application.loadedLevelName = ""; AudioListener.volume = 1f;
            // A fixed seed makes each run after Reset repeat the same random numbers, where the
            // engine seeds its generator differently on each launch.
            Random.InitState(12345);
        }

        public static void RunFrames(int count) { for (int i = 0; i < count && !HasQuit; i++) Frame(); }
        /// <summary>
        /// Assumes 60 frames per second: 1.5 seconds gives CeilToInt(90) = 90 frames, and 0.01
        /// seconds still gives 1 frame.
        /// </summary>
        public static void RunSeconds(float seconds) { RunFrames(Mathf.CeilToInt(seconds * 60f)); }

        public static void Frame()
        {
            if (HasQuit) return;
            foreach (var op in asyncLoads.ToArray()) op.Poll();
            FrameCount++;
            Time.BeginFrame();
            Input.BeginFrame();
            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.BeginFixedStep();
                foreach (var mb in Behaviours()) if (mb.enabled) Invoke(mb, "FixedUpdate", null);
                Physics.Step();
                ResumeWaiting(co => co.waitingOn is WaitForFixedUpdate);
                Time.EndFixedStep();
            }
            RunStarts();
            foreach (var mb in Behaviours()) if (mb.enabled && mb.started) Invoke(mb, "Update", null);
            ResumeWaiting(co => co.waitingOn == null || co.waitingOn is WaitForSeconds && Time.time >= co.resumeAt
                || co.waitingOn is AsyncOperation op && op.isDone || co.waitingOn is CustomYieldInstruction cy && !cy.keepWaiting);
            foreach (var mb in Behaviours()) if (mb.enabled && mb.started) Invoke(mb, "LateUpdate", null);
            AudioSource.AdvanceAll(Time.unscaledDeltaTime);
            foreach (var cam in Object.FindObjectsOfType<Camera>()) if (cam.enabled) cam.Render();
            ResumeWaiting(co => co.waitingOn is WaitForEndOfFrame);
            if (quitRequested) FinishQuit();
            for (int i = timedDestroy.Count - 1; i >= 0; i--)
                if (timedDestroy[i].Key <= Time.time) { Object.Destroy(timedDestroy[i].Value); timedDestroy.RemoveAt(i); }
            // Queued destroys finish here, after rendering and WaitForEndOfFrame, while the engine
            // completes them after the Update loop and before rendering; the loop repeats so
            // anything queued while a batch is destroyed is handled in the same pass.
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            LoadPendingScene();
        }

        static void FinishQuit()
        {
            quitRequested = false;
            quitCancelled = false;
            foreach (var mb in Behaviours(true)) Invoke(mb, "OnApplicationQuit", null);
            if (quitCancelled) return;
            PlayerPrefs.Save();
            HasQuit = true;
            Debug.Log("Application quit");
        }

        static void RunStarts()
        {
            foreach (var mb in Behaviours())
                if (mb.enabled && !mb.started && Object.IsAlive(mb)) { mb.started = true; Invoke(mb, "Start", null); }
        }

        /// <summary>Live behaviours of active objects, in the order their objects were made.</summary>
        internal static List<MonoBehaviour> Behaviours(bool includeInactive = false)
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in objects.ToArray())
            {
                if (!Object.IsAlive(go) || go.destroyQueued || !includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb && Object.IsAlive(mb) && !mb.destroyQueued && mb.awoken) list.Add(mb);
            }
            return list;
        }

        // ---- loading scenes

        static void LoadPendingScene()
        {
            if (pendingScene == null) return;
            string name = pendingScene;
            pendingScene = null;
            foreach (var go in objects.ToArray())
                if (Object.IsAlive(go) && go.transform.parent == null && !go.keptOnLoad) DestroyNow(go);
            Application.loadedLevelName = name;
            Build(sceneBuilders[name]);
            // The index is the scene's position in RegisterScene order, where the engine passes
            // its build-settings index.
            int index = SceneIndex(name);
            foreach (var mb in Behaviours()) Invoke(mb, "OnLevelWasLoaded", new object[] { index });
        }

        // ---- waking and destroying

        internal sealed class SuspendScope : IDisposable { public void Dispose() { suspended--; } }
        internal static IDisposable Suspend() { suspended++; return new SuspendScope(); }

        /// <summary>Calls Awake on every behaviour under an active object that has not had it yet.</summary>
        internal static void Awaken(GameObject go)
        {
            if (suspended > 0 || !Object.IsAlive(go) || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.awoken && Object.IsAlive(mb)) { mb.awoken = true; Invoke(mb, "Awake", null); }
            foreach (var child in go.transform.children.ToArray()) Awaken(child.gameObject);
        }

        internal static void DestroyLater(Object obj, float t) { timedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj)); }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                go.transform.DetachFromParent();
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                // A Transform is silently kept here; the engine also refuses but logs an error
                // saying to destroy the game object instead.
                if (c is Transform) return;
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (!Object.IsAlive(c)) return;
            if (c is MonoBehaviour mb)
            {
                foreach (var co in mb.coroutines.ToArray()) Stop(co);
                // No OnDisable is sent first, though the engine sends it to an enabled behaviour
                // before OnDestroy.
                if (mb.awoken) Invoke(mb, "OnDestroy", null);
            }
            c.destroyed = true;
        }

        internal static void StopCoroutinesUnder(GameObject go)
        {
            foreach (var co in coroutines.ToArray())
                if (co.owner.gameObject == null || !co.owner.gameObject.activeInHierarchy) Stop(co);
        }

        // ---- messages

        /// <summary>Finds a message from the most derived class upward (any access) and calls it; a
        /// message that returns IEnumerator runs as a coroutine.</summary>
        internal static bool TryInvoke(MonoBehaviour mb, string name, object[] args, out object result)
        {
            result = null;
            int count = args == null ? 0 : args.Length;
            MethodInfo method = FindMethod(mb.GetType(), name, count);
            if (method == null && count > 0) { method = FindMethod(mb.GetType(), name, 0); args = null; }
            if (method == null) return false;
            try { result = method.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static bool Invoke(MonoBehaviour mb, string name, object[] args)
        {
            object result;
            if (!TryInvoke(mb, name, args, out result)) return false;
            if (result is IEnumerator routine && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
            return true;
        }

        /// <summary>Sends a message to every behaviour on an object (physics messages use this).</summary>
        public static void SendToObject(GameObject go, string name, params object[] args)
        {
            if (!Object.IsAlive(go)) return;
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb && Object.IsAlive(mb) && mb.awoken) Invoke(mb, name, args);
        }

        /// <summary>Whether the behaviour has the message, with these many arguments or none.</summary>
        internal static bool HasMessage(MonoBehaviour mb, string name, int count)
        {
            return FindMethod(mb.GetType(), name, count) != null || FindMethod(mb.GetType(), name, 0) != null;
        }

        static MethodInfo FindMethod(Type type, string name, int count)
        {
            var key = (type, name, count);
            if (methodCache.TryGetValue(key, out var cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == count && !m.IsGenericMethod);
            methodCache[key] = found;
            return found;
        }

        // ---- coroutines

        internal static void Step(Coroutine co)
        {
            if (co.finished) return;
            if (!co.owner.coroutines.Contains(co)) co.owner.coroutines.Add(co);
            if (!coroutines.Contains(co)) coroutines.Add(co);
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); moved = false; co.stack.Clear(); }
                if (co.finished) return;
                if (!moved) { if (co.stack.Count > 0) co.stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (current is Coroutine child && !child.finished) { co.waitingOn = child; return; }
                if (current is Coroutine) continue;
                co.waitingOn = current is YieldInstruction || current is CustomYieldInstruction ? current : null;
                co.resumeAt = current is WaitForSeconds w ? Time.time + w.seconds : 0f;
                co.issuedFrame = FrameCount;
                return;
            }
            Stop(co);
        }

        internal static void Stop(Coroutine co)
        {
            if (co.finished) return;
            co.finished = true;
            co.owner.coroutines.Remove(co);
            coroutines.Remove(co);
            foreach (var parent in coroutines.ToArray()) if (parent.waitingOn == co) Step(parent);
        }

        static void ResumeWaiting(Func<Coroutine, bool> ready)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.finished || co.waitingOn is Coroutine) continue;
                if (!Object.IsAlive(co.owner) || !co.owner.gameObject.activeInHierarchy) { Stop(co); continue; }
                bool endOfFrame = co.waitingOn is WaitForEndOfFrame;
                if (!endOfFrame && co.issuedFrame == FrameCount && !(co.waitingOn is WaitForFixedUpdate)) continue;
                if (ready(co)) Step(co);
            }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
}
