// Plain stand-in for the engine's UnityEngine.Object: null-equality of destroyed objects, deferred
// Destroy, Instantiate's cloning rules and the object finders. Written from the public scripting
// reference; not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal bool destroyQueued;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }

        /// <summary>
        /// Identity hash codes are not guaranteed to be unique, so two live objects can share an ID
        /// here, unlike Unity, whose instance IDs are unique.
        /// </summary>
        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// Uses the short type name, giving "Cube (GameObject)", where Unity prints the full name,
        /// "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !IsAlive(this); }
        public override int GetHashCode() { return GetInstanceID(); }

        internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = IsAlive(a), bAlive = IsAlive(b);
            if (!aAlive || !bAlive) return aAlive == bAlive;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return IsAlive(o); }

        // Destroy takes effect at the end of the frame; the object stays readable until then.
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj) || obj.destroyQueued) return;
            if (t > 0f) { EngineLoop.DestroyLater(obj, t); return; }
            obj.destroyQueued = true;
            EngineLoop.pendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in EngineLoop.objects.ToArray())
            {
                if (!IsAlive(go) || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (var c in go.components) if (IsAlive(c) && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        public static Object Instantiate(Object original) { return Clone(original, null, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, null, null, parent); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, position, rotation, parent); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, null, null, parent); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, position, rotation, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, position, rotation, parent); }

        static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Material m) return new Material(m);
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            // This is a shallow copy, so the clone shares arrays, lists and other reference fields
            // with the original and keeps its name. Unity instead copies the serialized data and
            // appends "(Clone)".
            if (sourceGo == null) return (Object)original.MemberwiseClone();

            var map = new Dictionary<Object, Object>();
            GameObject clone;
            using (EngineLoop.Suspend())
            {
                clone = CloneHierarchy(sourceGo, map);
                foreach (var pair in map.ToArray()) if (pair.Key is Component src) CopyFields(src, (Component)pair.Value, map);
            }
            clone.name = sourceGo.name + "(Clone)";
            Transform t = clone.transform;
            if (parent != null) t.SetParent(parent, false);
            // With a parent and no position, the clone keeps the source's world position. Unity's
            // default instead places it at the source's position relative to the new parent.
            if (position.HasValue) t.position = position.Value; else t.position = sourceGo.transform.position;
            if (rotation.HasValue) t.rotation = rotation.Value; else t.rotation = sourceGo.transform.rotation;
            if (parent == null && !position.HasValue) t.localScale = sourceGo.transform.localScale;
            EngineLoop.Awaken(clone);
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.activeSelfField = source.activeSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components)
            {
                if (!IsAlive(c) || c is Transform) continue;
                var copy = go.AddComponentInternal(c.GetType(), false);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children.ToArray())
            {
                var childClone = CloneHierarchy(child.gameObject, map);
                childClone.transform.SetParent(go.transform, false);
            }
            return go;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
            }
        }

        static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            Type type = value.GetType();
            // Values nested deeper than four levels are shared with the original rather than
            // copied, while Unity's serializer goes down to a depth of ten.
            if (type.IsPrimitive || type.IsEnum || value is string || depth > 4) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsValueType && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = Activator.CreateInstance(type);
                foreach (var f in SerializedFields(type)) f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }
    }
}
