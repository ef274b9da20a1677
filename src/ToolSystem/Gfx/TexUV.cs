using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace ToolSystem.Gfx
{
    /// <summary>
    /// The UV lists of a layout and the textures they cut from. A UV list is csv text, a line an
    /// image: name,texture,x,y,width,height with the rect in UV units (0 to 1) of the texture.
    /// </summary>
    public class TexUVFilePack : ScriptableObject
    {
        [SerializeField]
        TextAsset[] m_uvFiles;

        [SerializeField]
        Texture2D[] m_textures;

        public TexUVListManager CreateUvManager()
        {
            var manager = new TexUVListManager();
            if (m_uvFiles != null)
                foreach (var file in m_uvFiles) if (file != null) manager.Add(file.text);
            return manager;
        }

        internal Texture2D FindTexture(string name)
        {
            return m_textures == null ? null : System.Array.Find(m_textures, t => t != null && t.name == name);
        }
    }

    /// <summary>The images of UV lists by name.</summary>
    public class TexUVListManager
    {
        internal class UV
        {
            public string Name;
            public string Texture;
            public Rect Rect;
        }

        readonly Dictionary<string, UV> m_uvs = new Dictionary<string, UV>();

        internal void Add(string csv)
        {
            foreach (var line in csv.Split('\n'))
            {
                var f = line.Trim().Split(',');
                if (f.Length < 6 || f[0].StartsWith("#")) continue;
                float[] r = new float[4];
                bool ok = true;
                for (int i = 0; i < 4; i++) ok &= float.TryParse(f[2 + i], NumberStyles.Float, CultureInfo.InvariantCulture, out r[i]);
                if (ok) m_uvs[f[0].Trim()] = new UV { Name = f[0].Trim(), Texture = f[1].Trim(), Rect = new Rect(r[0], r[1], r[2], r[3]) };
            }
        }

        internal UV Find(string name)
        {
            UV uv;
            return m_uvs.TryGetValue(name, out uv) ? uv : null;
        }
    }

    /// <summary>An Image whose sprite the layout runtime cuts from a texture by the UV name.</summary>
    public class ImageEx : Image
    {
        [SerializeField]
        string m_uvName;

        internal string UVName { get { return m_uvName; } }
    }

    /// <summary>A RawImage whose texture and uvRect the layout runtime sets by the UV name.</summary>
    public class RawImageEx : RawImage
    {
        [SerializeField]
        string m_uvName;

        internal string UVName { get { return m_uvName; } }
    }

    /// <summary>The layout tool's scroll view.</summary>
    public class ScrollRectEx : ScrollRect
    {
    }
}
