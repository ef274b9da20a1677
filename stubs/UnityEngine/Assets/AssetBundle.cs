// Stand-in for UnityEngine.AssetBundle over a plain bundle format: a zip whose entries are the assets at their Unity asset paths
// ("Assets/.../name.ext"). An entry *.prefab is a view (the JSON of a src/Resources view), *.png/*.jpg/*.jpeg a texture (a sprite
// when asked for one), *.wav an audio clip, *.spriteatlas a sprite atlas (the names of its sprites, one a line, each taken from
// the bundle's image of that name), anything else a TextAsset. Names match as Unity's do: the full path or the file name,
// with or without its extension, ignoring case.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine.U2D;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();   // lower-case path -> bytes
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();    // each asset is made once

        AssetBundle() { }

        public static AssetBundle LoadFromMemory(byte[] binary) => Open(binary, "Memory");

        public static AssetBundle LoadFromFile(string path, uint crc = 0, ulong offset = 0)
        {
            if (!File.Exists(path)) { Debug.LogError($"Unable to open archive file: {path}"); return null; }
            return Open(File.ReadAllBytes(path).Skip((int)offset).ToArray(), path);
        }

        static AssetBundle Open(byte[] data, string source)
        {
            try
            {
                var bundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(source) };
                using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                    foreach (var e in zip.Entries.Where(e => !e.FullName.EndsWith("/")))
                    {
                        using var s = e.Open();
                        var m = new MemoryStream();
                        s.CopyTo(m);
                        bundle.entries[e.FullName.ToLowerInvariant()] = m.ToArray();
                    }
                loaded.Add(bundle);
                return bundle;
            }
            catch (InvalidDataException)
            {
                Debug.LogError($"Failed to decompress data for the AssetBundle '{source}'.");
                return null;
            }
        }

        public string[] GetAllAssetNames() => entries.Keys.ToArray();

        public bool Contains(string name) => Candidates(name).Any();

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        Object LoadAsset(string name, Type type) =>
            Candidates(name).Select(path => Load(path, type)).FirstOrDefault(a => a != null);

        public Object[] LoadAllAssets() => entries.Keys.Select(p => Load(p, typeof(Object))).Where(a => a != null).ToArray();

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var a in assets.Values) a.destroyed = true;
            loaded.Remove(this);
            destroyed = true;
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (var b in loaded.ToList()) b.Unload(unloadAllObjects);
        }

        IEnumerable<string> Candidates(string name)
        {
            string n = (name ?? "").ToLowerInvariant();
            return entries.Keys.Where(p => p == n || Path.GetFileName(p) == n || Path.GetFileNameWithoutExtension(p) == n)
                .OrderBy(p => p != n);
        }

        /// <summary>The asset at path if it is (or, for an image, can be made) of the asked type.</summary>
        Object Load(string path, Type type)
        {
            string ext = Path.GetExtension(path);
            bool image = ext == ".png" || ext == ".jpg" || ext == ".jpeg";
            Type made = ext == ".prefab" ? typeof(GameObject) : image ? (type == typeof(Sprite) ? typeof(Sprite) : typeof(Texture2D))
                : ext == ".wav" ? typeof(AudioClip) : ext == ".spriteatlas" ? typeof(SpriteAtlas) : typeof(TextAsset);
            bool component = typeof(Component).IsAssignableFrom(type) && made == typeof(GameObject);
            if (!type.IsAssignableFrom(made) && !component) return null;
            string key = path + "|" + made.Name;
            if (!assets.TryGetValue(key, out var asset) || !Alive(asset)) assets[key] = asset = Make(path, made);
            return component ? (asset as GameObject)?.GetComponent(type) : asset;
        }

        Object Make(string path, Type made)
        {
            byte[] data = entries[path];
            string name = Path.GetFileNameWithoutExtension(path);
            if (made == typeof(GameObject)) return StubHost.Views.BuildView(StubHost.Views.Parse(System.Text.Encoding.UTF8.GetString(data)), path);
            if (made == typeof(AudioClip)) return AudioData.Decode(data, name);
            if (made == typeof(SpriteAtlas))
            {
                var atlas = new SpriteAtlas { name = name };
                foreach (var line in System.Text.Encoding.UTF8.GetString(data).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
                    if (LoadAsset(line, typeof(Sprite)) is Sprite s) atlas.sprites.Add(s);
                return atlas;
            }
            if (made == typeof(TextAsset)) return new TextAsset(data) { name = name };
            var tex = new Texture2D(2, 2) { name = name };
            if (!tex.LoadImage(data)) return null;
            if (made == typeof(Texture2D)) return tex;
            var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
