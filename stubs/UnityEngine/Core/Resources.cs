// Stand-in for UnityEngine.Resources, TextAsset and ScriptableObject: views and data files under src/Resources.
using System;
using System.Collections.Generic;
using System.Linq;
using StubHost;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) => Views.Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Views.Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance) => Views.Load(path, systemTypeInstance);
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            // Nothing is freed here: the operation is only marked done by a posted call, whereas
            // Unity unloads assets that nothing references.
            Engine.Post(op.Complete);
            return op;
        }
        /// <summary>Scene objects (active or not) and loaded views.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.FindObjects(typeof(T), true).Concat(Views.LoadedAssets(typeof(T))).Cast<T>().ToArray();
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.CallMessage(o, "Awake");
            Engine.CallMessage(o, "OnEnable");
            return o;
        }
    }
}
