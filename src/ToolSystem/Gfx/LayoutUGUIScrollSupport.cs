using UnityEngine;
using UnityEngine.UI;

namespace ToolSystem.Gfx
{
    /// <summary>
    /// Lays views out in a scroll view's content, one after another: AddViewV stacks them
    /// downwards, AddViewH to the right. The content is sized to what was added at each add, or
    /// once at EndAddView for the adds between BeginAddView and it.
    /// </summary>
    public class LayoutUGUIScrollSupport : MonoBehaviour
    {
        bool m_adding;
        float m_contentWidth;

        public float ContentHeight { get; set; }

        public ScrollRect ScrollRect
        {
            get { return GetComponentInChildren<ScrollRect>(true); }
        }

        public RectTransform ScrollContent
        {
            get { return ScrollRect.content; }
        }

        public void BeginAddView()
        {
            m_adding = true;
        }

        public void AddViewV(GameObject view, float width, float height)
        {
            Place(view, new Vector2(0f, -ContentHeight));
            ContentHeight += height;
            m_contentWidth = Mathf.Max(m_contentWidth, width);
            if (!m_adding) EndAddView();
        }

        public void AddViewH(GameObject view, float width, float height)
        {
            Place(view, new Vector2(m_contentWidth, 0f));
            m_contentWidth += width;
            ContentHeight = Mathf.Max(ContentHeight, height);
            if (!m_adding) EndAddView();
        }

        public void EndAddView()
        {
            m_adding = false;
            ScrollContent.sizeDelta = new Vector2(m_contentWidth, ContentHeight);
        }

        void Place(GameObject view, Vector2 position)
        {
            view.transform.SetParent(ScrollContent, false);
            ((RectTransform)view.transform).anchoredPosition = position;
        }
    }
}
