// Stand-in for the UnityEngine.UI layout components and RectOffset: settings are kept; sizes fit to a plain preferred-size estimate.
using System;
using System.Collections;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;
        public RectOffset(int left, int right, int top, int bottom) { m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom; }
        public int left { get => m_Left; set => m_Left = value; }
        public int right { get => m_Right; set => m_Right = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Children are not moved (nothing is drawn); a group only reports the size its children need.</summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset(0, 0, 0, 0);
        [SerializeField] protected TextAnchor m_ChildAlignment;

        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        public TextAnchor childAlignment { get => m_ChildAlignment; set => m_ChildAlignment = value; }

        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutVertical() { }

        /// <summary>The preferred size along an axis (0 horizontal, 1 vertical), padding included.</summary>
        internal abstract float Preferred(int axis);
        protected float Padding(int axis) => axis == 0 ? m_Padding.left + m_Padding.right : m_Padding.top + m_Padding.bottom;
        protected RectTransform[] Children() =>
            transform.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy).Select(t => (RectTransform)t).ToArray();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;
        [SerializeField] protected bool m_ChildScaleWidth;
        [SerializeField] protected bool m_ChildScaleHeight;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }
        public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set => m_ChildForceExpandWidth = value; }
        public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set => m_ChildForceExpandHeight = value; }
        public bool childControlWidth { get => m_ChildControlWidth; set => m_ChildControlWidth = value; }
        public bool childControlHeight { get => m_ChildControlHeight; set => m_ChildControlHeight = value; }
        public bool childScaleWidth { get => m_ChildScaleWidth; set => m_ChildScaleWidth = value; }
        public bool childScaleHeight { get => m_ChildScaleHeight; set => m_ChildScaleHeight = value; }

        protected abstract int MainAxis { get; }

        /// <summary>Along the main axis the children and spacing add up; across it the largest child counts.</summary>
        internal override float Preferred(int axis)
        {
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool scale = axis == 0 ? m_ChildScaleWidth : m_ChildScaleHeight;
            var sizes = Children().Select(c => (control ? LayoutUtility.GetPreferredSize(c, axis) : c.rect.size[axis]) * (scale ? (axis == 0 ? c.localScale.x : c.localScale.y) : 1f)).ToArray();
            float inner = axis == MainAxis ? sizes.Sum() + m_Spacing * Math.Max(0, sizes.Length - 1) : (sizes.Length > 0 ? sizes.Max() : 0f);
            return inner + Padding(axis);
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override int MainAxis => 0; }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override int MainAxis => 1; }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft }
        public enum Axis { Horizontal }
        public enum Constraint { Flexible, FixedColumnCount }

        [SerializeField] Corner m_StartCorner;
        [SerializeField] Axis m_StartAxis;
        [SerializeField] Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] Vector2 m_Spacing;
        [SerializeField] Constraint m_Constraint;
        [SerializeField] int m_ConstraintCount = 2;

        public Corner startCorner { get => m_StartCorner; set => m_StartCorner = value; }
        public Axis startAxis { get => m_StartAxis; set => m_StartAxis = value; }
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Math.Max(1, value); }

        /// <summary>Cells in the fixed number of columns; a flexible grid counts as one row.</summary>
        internal override float Preferred(int axis)
        {
            int n = Children().Length;
            // A fixed count of 2 with 5 children gives min(5, 2) = 2 columns and (5 + 1) / 2 = 3
            // rows; Unity's grid always counts constraintCount columns, even for fewer children,
            // and a flexible one prefers ceil(sqrt(n)) columns (3 for 5 children) where this stub
            // lays all n in one row.
            int along = m_Constraint == Constraint.Flexible ? (axis == 0 ? n : Math.Min(n, 1))
                : axis == 0 ? Math.Min(n, m_ConstraintCount) : (n + m_ConstraintCount - 1) / m_ConstraintCount;
            return along * m_CellSize[axis] + Math.Max(0, along - 1) * m_Spacing[axis] + Padding(axis);
        }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] float m_MinHeight = -1f;
        [SerializeField] float m_PreferredWidth = -1f;
        [SerializeField] float m_PreferredHeight = -1f;

        public float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
        public float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
        public float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
    }

    /// <summary>Sets the rect's size to its preferred (or minimum) size: when asked, on a rebuild, and at the end of each frame
    /// (after LateUpdate, Start or not), as Unity's canvas rebuild does, so a change is laid out before the next Update.</summary>
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        [SerializeField] FitMode m_HorizontalFit;
        [SerializeField] FitMode m_VerticalFit;

        public FitMode horizontalFit { get => m_HorizontalFit; set => m_HorizontalFit = value; }
        public FitMode verticalFit { get => m_VerticalFit; set => m_VerticalFit = value; }

        void Fit(int axis)
        {
            var mode = axis == 0 ? m_HorizontalFit : m_VerticalFit;
            if (mode == FitMode.Unconstrained) return;
            var rt = (RectTransform)transform;
            float size = mode == FitMode.MinSize ? LayoutUtility.GetMinSize(rt, axis) : LayoutUtility.GetPreferredSize(rt, axis);
            rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
        }
        public virtual void SetLayoutVertical() => Fit(1);
        internal void FitBoth() { Fit(0); Fit(1); }
        Coroutine fitting;
        protected override void OnEnable() { base.OnEnable(); fitting = StartCoroutine(FitAtFrameEnds()); }
        protected override void OnDisable() { if (fitting != null) StopCoroutine(fitting); fitting = null; base.OnDisable(); }
        IEnumerator FitAtFrameEnds()
        {
            for (var end = new WaitForEndOfFrame(); ; )
            {
                yield return end;
                FitBoth();
            }
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Fits every size fitter under the rect, innermost first.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            foreach (var f in layoutRoot.GetComponentsInChildren<ContentSizeFitter>().Reverse())
                if (f.enabled) f.FitBoth();
        }
    }

    public static class LayoutUtility
    {
        /// <summary>An enabled LayoutElement's own value wins; else the largest of the text and layout groups on the object (0 if none).</summary>
        internal static float GetPreferredSize(RectTransform rect, int axis)
        {
            foreach (var e in rect.GetComponents<LayoutElement>())
            {
                float v = axis == 0 ? e.preferredWidth : e.preferredHeight;
                // An enabled element's value is returned as it is; Unity returns the larger of the
                // minimum and preferred values, so a minHeight above preferredHeight gives the
                // minimum there but not here.
                if (e.enabled && v >= 0f) return v;
            }
            float size = 0f;
            foreach (var t in rect.GetComponents<Text>()) if (t.enabled) size = Math.Max(size, axis == 0 ? t.preferredWidth : t.preferredHeight);
            foreach (var g in rect.GetComponents<LayoutGroup>()) if (g.enabled) size = Math.Max(size, g.Preferred(axis));
            return size;
        }

        internal static float GetMinSize(RectTransform rect, int axis)
        {
            foreach (var e in rect.GetComponents<LayoutElement>())
                if (e.enabled && axis == 1 && e.minHeight >= 0f) return e.minHeight;
            // Text and layout groups give no minimum here and the width is always 0, while Unity's
            // minimum for a layout group includes its padding and its children's minimums.
            return 0f;
        }

        public static float GetPreferredWidth(RectTransform rect) => GetPreferredSize(rect, 0);
    }
}
