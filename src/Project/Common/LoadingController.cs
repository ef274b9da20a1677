/*
 * Drives the mini loading icon. On Start it adds a 70%-opaque black filter stretched over
 * uGuiCanvas, brings the filter and then the icon to the front, and loops frames 0 to 23 on every
 * view of the icon's layout. Release, reached through FadeManager.ReleaseConnectObject, destroys
 * that filter and clears the icon's resource.
 */
using UnityEngine;
using ToolSystem.Gfx;

namespace Project.Common
{
    public class LoadingController : PrefabObjectBase
    {
        [SerializeField]
        private UguiInfoComponent m_icon;

        private GameObject m_blackFilter;
        void Start()
        {
            m_blackFilter = new GameObject();
            m_blackFilter.transform.SetParent(GameObject.Find("uGuiCanvas").transform, false);
            m_blackFilter.name = "LoadingBlackFilter";
            m_blackFilter.AddComponent<UnityEngine.UI.Image>().color = new Color(0, 0, 0, 0.7f);
            RectTransform rt = m_blackFilter.GetComponent<RectTransform>();
            rt.anchorMin = new Vector2(0, 0);
            rt.anchorMax = new Vector2(1, 1);
            rt.offsetMin = new Vector2(0, 0);
            rt.offsetMax = new Vector2(0, 0);
            m_blackFilter.transform.SetAsLastSibling();
            // Raised after the filter, so the icon is drawn over it when both share the canvas as
            // parent.
            transform.SetAsLastSibling();

            AbsoluteLayout absoluteLayout = m_icon.View as AbsoluteLayout;
            for (int i = 0; i < absoluteLayout.viewCount; ++i)
            {
                absoluteLayout[i].StartAnimLoopFrame(0, 23);
            }
        }

        public void Release()
        {
            if (m_blackFilter != null)
            {
                Destroy(m_blackFilter.gameObject);
                m_blackFilter = null;
            }

            ResourceAccessor.Clear("root_loading_mini_layout_root");
        }
    }
}
