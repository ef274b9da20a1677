// Stand-in for UnityEngine.UI.ScrollRect and Scrollbar: content placement from normalized positions and drags, onValueChanged when it moves.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>No inertia or elastic spring: the content stays where it is put; a drag keeps it inside the view unless Unrestricted.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport = null;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] ScrollbarVisibility m_HorizontalScrollbarVisibility;
        [SerializeField] ScrollbarVisibility m_VerticalScrollbarVisibility;
        /// <summary>
        /// The scrollbars are only kept: Unity's ScrollRect sets their size and value as the
        /// content moves, hides them under AutoHide and scrolls when they are dragged; nothing here
        /// touches them.
        /// </summary>
        [SerializeField] Scrollbar m_HorizontalScrollbar;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] float m_DecelerationRate = 0.135f;

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public RectTransform content { get => m_Content; set => m_Content = value; }
        public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public ScrollbarVisibility horizontalScrollbarVisibility { get => m_HorizontalScrollbarVisibility; set => m_HorizontalScrollbarVisibility = value; }
        public ScrollbarVisibility verticalScrollbarVisibility { get => m_VerticalScrollbarVisibility; set => m_VerticalScrollbarVisibility = value; }
        public Scrollbar horizontalScrollbar { get => m_HorizontalScrollbar; set => m_HorizontalScrollbar = value; }
        public Scrollbar verticalScrollbar { get => m_VerticalScrollbar; set => m_VerticalScrollbar = value; }
        /// <summary>Kept only: there is no inertia.</summary>
        public float decelerationRate { get => m_DecelerationRate; set => m_DecelerationRate = value; }

        RectTransform ViewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        // The content's rect and the view's rect in the view's space: min, max.
        Vector2 contentMin, contentMax, viewMin, viewMax, prevPosition, prevContentMin, prevContentMax, prevViewMin, prevViewMax;
        Vector2 cursorStart, contentStart;
        bool dragging;

        void UpdateBounds()
        {
            Rect v = ViewRect.rect;
            viewMin = v.min; viewMax = v.max;
            if (m_Content == null) { contentMin = viewMin; contentMax = viewMax; return; }
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            contentMin = new Vector2(float.MaxValue, float.MaxValue);
            contentMax = new Vector2(float.MinValue, float.MinValue);
            foreach (var c in corners)
            {
                Vector2 p = ViewRect.InverseTransformPoint(c);
                contentMin = new Vector2(Mathf.Min(contentMin.x, p.x), Mathf.Min(contentMin.y, p.y));
                contentMax = new Vector2(Mathf.Max(contentMax.x, p.x), Mathf.Max(contentMax.y, p.y));
            }
        }

        /// <summary>0 shows the content's bottom (left) edge, 1 its top (right) edge.</summary>
        float GetNormalized(int axis)
        {
            UpdateBounds();
            float hidden = (contentMax[axis] - contentMin[axis]) - (viewMax[axis] - viewMin[axis]);
            if (hidden <= 0f || Mathf.Approximately(hidden, 0f)) return viewMin[axis] > contentMin[axis] ? 1f : 0f;
            return (viewMin[axis] - contentMin[axis]) / hidden;
        }

        void SetNormalized(float value, int axis)
        {
            if (m_Content == null) return;
            UpdateBounds();
            float hidden = (contentMax[axis] - contentMin[axis]) - (viewMax[axis] - viewMin[axis]);
            Vector2 pos = m_Content.anchoredPosition;
            float target = pos[axis] + viewMin[axis] - value * hidden - contentMin[axis];
            if (Mathf.Abs(pos[axis] - target) > 0.01f) { pos[axis] = target; m_Content.anchoredPosition = pos; }
        }

        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }
        public Vector2 normalizedPosition
        {
            get => new Vector2(GetNormalized(0), GetNormalized(1));
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        Vector2 LocalCursor(PointerEventData e)
        {
            // The camera is null, which fits only a screen-space overlay canvas; Unity passes the
            // event's pressEventCamera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(ViewRect, e.position, null, out Vector2 local);
            return local;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            // Any mouse button starts a drag here; Unity's ScrollRect ignores drags with buttons
            // other than the left.
            if (!IsActive() || m_Content == null) return;
            cursorStart = LocalCursor(eventData);
            contentStart = m_Content.anchoredPosition;
            dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || !IsActive() || m_Content == null) return;
            Vector2 pos = contentStart + (LocalCursor(eventData) - cursorStart);
            Vector2 old = m_Content.anchoredPosition;
            if (!m_Horizontal) pos.x = old.x;
            if (!m_Vertical) pos.y = old.y;
            if (m_MovementType != MovementType.Unrestricted)
            {
                UpdateBounds();
                Vector2 delta = pos - old;
                for (int axis = 0; axis < 2; axis++)
                {
                    // The bounds are the content's own rect, so content shorter than the view is
                    // pushed to the view's bottom (left) edge; Unity first grows such bounds to
                    // the view's size about the content's pivot, so short content with a top pivot
                    // stays at the top.
                    float min = contentMin[axis] + delta[axis], max = contentMax[axis] + delta[axis];
                    float toMin = viewMin[axis] - min, toMax = viewMax[axis] - max;
                    if (toMin < -0.001f) pos[axis] += toMin;
                    else if (toMax > 0.001f) pos[axis] += toMax;
                }
            }
            m_Content.anchoredPosition = pos;
        }

        public virtual void OnEndDrag(PointerEventData eventData) => dragging = false;

        void Remember()
        {
            prevPosition = m_Content.anchoredPosition;
            prevContentMin = contentMin; prevContentMax = contentMax; prevViewMin = viewMin; prevViewMax = viewMax;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Content == null) return;
            UpdateBounds();
            Remember();
        }

        /// <summary>As in Unity: once a frame, onValueChanged gets the normalized position when the content or view moved.</summary>
        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            UpdateBounds();
            if (m_Content.anchoredPosition == prevPosition && contentMin == prevContentMin && contentMax == prevContentMax
                && viewMin == prevViewMin && viewMax == prevViewMax) return;
            onValueChanged.Invoke(normalizedPosition);
            Remember();
        }
    }

    /// <summary>Only shown or hidden by the code; nothing drags it.</summary>
    public class Scrollbar : Selectable { }
}
