// Stand-in for UnityEngine.GameObject: name, active state, tag, layer, components and Find.
using System;
using System.Collections.Generic;
using System.Linq;
using StubHost;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, where a new object gets a plain Transform, each object here is built with a
    /// RectTransform as its first component. transform returns it, and AddComponent gives it back
    /// when asked for either transform type. Objects not made for a loaded view are registered with
    /// the engine as roots as soon as they are constructed.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        /// <summary>Part of a loaded view (a prefab): never active, receives no messages.</summary>
        internal bool isAsset;
        /// <summary>Kept across scene loads (DontDestroyOnLoad).</summary>
        internal bool keep;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            var rt = new RectTransform();
            rt.gameObjectValue = this;
            components.Add(rt);
            if (!asset) Engine.AddRoot(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public int layer { get; set; }
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
            var c = Engine.NewComponent(type, this);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        internal Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null && !(component is Object o && !Alive(o)); }
        internal T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => Engine.Descendants(this, includeInactive).SelectMany(g => g.components).FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Engine.Descendants(this, includeInactive).SelectMany(g => g.components).Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        /// <summary>The first T on this object or above it, among active objects.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components) if (c is T found && !c.destroyed) return found;
            return default;
        }

        /// <summary>An active object by name, or by path "a/b/c" (a leading '/' means a root).</summary>
        public static GameObject Find(string name) => Engine.Find(name);
    }
}
