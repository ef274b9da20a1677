using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ToolSystem.Gfx
{
    /// <summary>
    /// The root of a layout made by the layout tool: builds its view tree (Layout), pastes the
    /// textures its images use, and runs its animations while IsUpdate, TimeScale times as fast.
    /// </summary>
    public class LayoutUGUIRuntime : MonoBehaviour
    {
        /// <summary>A texture the layout uses, by the name the UV lists give it.</summary>
        public class TextureSet
        {
            public string Name;
            public Texture2D Texture;
        }

        [SerializeField]
        bool m_isUpdate = true;

        [SerializeField]
        float m_timeScale = 1f;

        TexUVListManager[] m_uvManagers = new TexUVListManager[0];
        UguiLayout m_layout;

        public bool IsUpdate { get { return m_isUpdate; } set { m_isUpdate = value; } }
        public float TimeScale { get { return m_timeScale; } set { m_timeScale = value; } }

        /// <summary>True once the view tree is built.</summary>
        public bool IsReady { get { return m_layout != null; } }

        public UguiLayout Layout
        {
            get { Build(); return m_layout; }
        }

        void Awake()
        {
            Build();
        }

        void Build()
        {
            if (m_layout == null) m_layout = new UguiLayout(this);
        }

        /// <summary>Builds the view tree and keeps the UV lists that PasteTexture cuts images by.</summary>
        public void Initialize(TexUVListManager[] uvManagers)
        {
            m_uvManagers = uvManagers ?? new TexUVListManager[0];
            Build();
        }

        /// <summary>The textures of the packs that the layout's images name through the UV lists.</summary>
        public TextureSet[] CollectUseTextureSet(TexUVFilePack[] packs)
        {
            var sets = new List<TextureSet>();
            foreach (var uv in UsedUVs())
            {
                if (sets.Exists(s => s.Name == uv.Texture)) continue;
                var texture = packs.Where(p => p != null).Select(p => p.FindTexture(uv.Texture)).FirstOrDefault(t => t != null);
                if (texture != null) sets.Add(new TextureSet { Name = uv.Texture, Texture = texture });
            }
            return sets.ToArray();
        }

        /// <summary>Gives each image its part of its texture: a sprite for ImageEx, texture and uvRect for RawImageEx.</summary>
        public void PasteTexture(TextureSet[] sets)
        {
            foreach (var image in GetComponentsInChildren<ImageEx>(true))
            {
                var uv = FindUV(image.UVName);
                var set = uv == null ? null : sets.FirstOrDefault(s => s.Name == uv.Texture);
                if (set == null) continue;
                var t = set.Texture;
                image.sprite = Sprite.Create(t, new Rect(uv.Rect.x * t.width, uv.Rect.y * t.height, uv.Rect.width * t.width, uv.Rect.height * t.height), new Vector2(0.5f, 0.5f));
                image.sprite.name = uv.Name;
            }
            foreach (var image in GetComponentsInChildren<RawImageEx>(true))
            {
                var uv = FindUV(image.UVName);
                var set = uv == null ? null : sets.FirstOrDefault(s => s.Name == uv.Texture);
                if (set == null) continue;
                image.texture = set.Texture;
                image.uvRect = uv.Rect;
            }
        }

        /// <summary>Shows or hides every object directly below the runtime's.</summary>
        public void SetActiveChildren(bool active)
        {
            for (int i = 0; i < transform.childCount; i++) transform.GetChild(i).gameObject.SetActive(active);
        }

        TexUVListManager.UV FindUV(string name)
        {
            return string.IsNullOrEmpty(name) ? null : m_uvManagers.Select(m => m.Find(name)).FirstOrDefault(uv => uv != null);
        }

        IEnumerable<TexUVListManager.UV> UsedUVs()
        {
            var names = GetComponentsInChildren<ImageEx>(true).Select(i => i.UVName)
                .Concat(GetComponentsInChildren<RawImageEx>(true).Select(i => i.UVName));
            return names.Select(FindUV).Where(uv => uv != null);
        }
    }

    /// <summary>A runtime's view tree; Root is the view of the runtime's own object.</summary>
    public class UguiLayout
    {
        internal UguiLayout(LayoutUGUIRuntime runtime)
        {
            var info = runtime.GetComponent<UguiInfoComponent>() ?? runtime.gameObject.AddComponent<UguiInfoComponent>();
            Root = info.View as AbsoluteLayout;
        }

        public AbsoluteLayout Root { get; private set; }

        public void StartAllAnimGoStop(string label)
        {
            Root.StartAllAnimGoStop(label);
        }

        public void StartAllAnimGoStop(string fromLabel, string toLabel)
        {
            Root.StartAllAnimGoStop(fromLabel, toLabel);
        }

        public bool IsPlayingAll()
        {
            return Root.IsPlayingAll();
        }
    }

    /// <summary>Shows one layout prefab at a time below this object, textures pasted and running.</summary>
    public class LayoutUGUIViewer : MonoBehaviour
    {
        GameObject m_current;

        /// <summary>True from Initialize until the new layout is shown (still true after a load that failed).</summary>
        public bool IsBusy { get; private set; }

        public void Initialize(GameObject prefab, TexUVFilePack[] packs)
        {
            if (m_current != null) Destroy(m_current);
            m_current = Instantiate(prefab, transform, false);
            IsBusy = true;
            var runtime = m_current.GetComponent<LayoutUGUIRuntime>();
            runtime.Initialize(packs.Select(p => p.CreateUvManager()).ToArray());
            runtime.PasteTexture(runtime.CollectUseTextureSet(packs));
            runtime.IsUpdate = true;
            IsBusy = false;
        }
    }
}
