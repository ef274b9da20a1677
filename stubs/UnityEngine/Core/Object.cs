// Stand-in for UnityEngine.Object: identity that reads as null once destroyed, Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using StubHost;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value ?? ""; }
        public HideFlags hideFlags { get; set; }
        /// <summary>A field-for-field copy with its own identity (Instantiate of a non-scene object).</summary>
        internal Object CloneShallow() { var c = (Object)MemberwiseClone(); c.id = ++nextId; return c; }

        internal static bool Alive(Object o) => (object)o != null && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null || (object)b == null) return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => id;
        public override string ToString() => Alive(this) ? $"{name} ({GetType().FullName})" : "null";

        /// <summary>Takes effect at the end of the frame (or after t seconds of scaled time).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!Alive(obj)) return;
            if (t > 0f) Engine.After(t, () => Destroy(obj));
            else Engine.QueueDestroy(obj);
        }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null || go.transform.root.gameObject.keep) return;
            go.transform.root.gameObject.keep = true;
            // Unlike Unity, which logs nothing here, this stub writes a line to the log the first
            // time a root is kept.
            Debug.Log($"[Player] {go.transform.root.name} kept across scenes (DontDestroyOnLoad)");
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Clone(original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var clone = (T)Engine.Clone(original, null, false);
            Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return clone;
        }
        public static Object Instantiate(Object original) => Engine.Clone(original, null, false);
        public static Object Instantiate(Object original, Transform parent) => Engine.Clone(original, parent, false);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.FindObjects(type, false).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T), false).Cast<T>().ToArray();
        /// <summary>An array of the requested type, as Unity gives it (so a cast to Text[] holds).</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = Engine.FindObjects(type, false).ToArray();
            var result = (Object[])Array.CreateInstance(type, found.Length);
            Array.Copy(found, result, found.Length);
            return result;
        }
    }

    [Flags]
    public enum HideFlags
    {
        /// <summary>
        /// Only two of Unity's flags are defined, with Unity's values; its other flags cannot be
        /// named in this stub.
        /// </summary>
        NotEditable = 8, HideAndDontSave = 61
    }
}
