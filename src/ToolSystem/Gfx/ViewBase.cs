using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ToolSystem.Gfx
{
    /// <summary>
    /// One view of a layout, on an object with a UguiInfoComponent: its place (TransformData), colour,
    /// visibility and timeline animation. Animations are started by label or by frame, and either
    /// play once and hold their last frame (GoStop) or repeat (Loop).
    /// </summary>
    public class ViewBase
    {
        readonly UguiInfoComponent m_info;
        bool m_enabled = true;

        internal ViewBase(UguiInfoComponent info)
        {
            m_info = info;
            FrameAnimation = new FrameAnimation(this);
            TransformData = new TransformData(info.RectTrans);
        }

        public UguiInfoComponent UguiInfo { get { return m_info; } }
        public FrameAnimation FrameAnimation { get; private set; }
        public TransformData TransformData { get; private set; }

        /// <summary>The object's name without the " (Kind)" the layout tool adds.</summary>
        public string ID
        {
            get
            {
                string n = m_info.name;
                int cut = n.LastIndexOf(" (");
                return cut > 0 && n.EndsWith(")") ? n.Substring(0, cut) : n;
            }
        }

        public float X { get { return TransformData.X; } set { TransformData.X = value; } }
        public float MoveX { get { return TransformData.MoveX; } set { TransformData.MoveX = value; } }
        public float MoveY { get { return TransformData.MoveY; } set { TransformData.MoveY = value; } }
        public float ScaleX { get { return TransformData.ScaleX; } set { TransformData.ScaleX = value; } }

        /// <summary>How fast this view's animation runs (with its runtime's TimeScale); 0 pauses it.</summary>
        public float TimeScale { get; set; } = 1f;

        /// <summary>A sub-view by index.</summary>
        public ViewBase this[int index]
        {
            get { return Children()[index]; }
        }

        /// <summary>The colour of the view's graphics.</summary>
        public Color Col
        {
            get
            {
                var g = m_info.GetComponent<Graphic>();
                return g != null ? g.color : Color.white;
            }
            set
            {
                foreach (var g in m_info.GetComponents<Graphic>()) g.color = value;
            }
        }

        public void SetColor(Color color)
        {
            Col = color;
        }

        /// <summary>Shown or hidden; a hidden view hides the views below it, their graphics neither drawn nor hit.</summary>
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                m_enabled = value;
                foreach (var g in m_info.GetComponentsInChildren<Graphic>(true))
                {
                    var view = Owner(g.transform);
                    g.enabled = view == null || view.Visible;
                }
            }
        }

        internal bool Visible
        {
            get { return m_enabled && (Parent == null || Parent.Visible); }
        }

        internal ViewBase Parent
        {
            get { return m_info.transform.parent == null ? null : Owner(m_info.transform.parent); }
        }

        /// <summary>The view of the object or of the nearest object above it.</summary>
        internal static ViewBase Owner(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var info = t.GetComponent<UguiInfoComponent>();
                if (info != null) return info.View;
            }
            return null;
        }

        /// <summary>The views nearest below this one, in the order of their objects.</summary>
        internal List<ViewBase> Children()
        {
            var list = new List<ViewBase>();
            Collect(m_info.transform, list);
            return list;
        }

        static void Collect(Transform t, List<ViewBase> list)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                var child = t.GetChild(i);
                var info = child.GetComponent<UguiInfoComponent>();
                if (info != null) list.Add(info.View);
                else Collect(child, list);
            }
        }

        /// <summary>Plays a label's part once and holds its last frame.</summary>
        public void StartAnimGoStop(string label)
        {
            StartLabel(label, null, false);
        }

        /// <summary>Plays from one label to another once and holds the frame of the second.</summary>
        public void StartAnimGoStop(string fromLabel, string toLabel)
        {
            StartLabel(fromLabel, toLabel, false);
        }

        public void StartAnimLoop(string label)
        {
            StartLabel(label, null, true);
        }

        public void StartAnimLoop(string fromLabel, string toLabel)
        {
            StartLabel(fromLabel, toLabel, true);
        }

        public void StartAnimGoStopFrame(int startFrame, int endFrame)
        {
            FrameAnimation.Play(startFrame, endFrame, false);
        }

        public void StartAnimLoopFrame(int startFrame, int endFrame)
        {
            FrameAnimation.Play(startFrame, endFrame, true);
        }

        public void StartAnimIn()
        {
            StartAnimGoStop("go_in", "st_in");
        }

        public void StartAnimOut()
        {
            StartAnimGoStop("go_out", "st_out");
        }

        public void StopAnim()
        {
            FrameAnimation.Stop();
        }

        public bool IsPlaying()
        {
            return FrameAnimation.IsPlaying;
        }

        /// <summary>A label the view does not have stops it where it is.</summary>
        void StartLabel(string from, string to, bool loop)
        {
            int start, end, toStart, toEnd;
            if (!m_info.FindLabel(from, out start, out end))
            {
                FrameAnimation.Stop();
                return;
            }
            if (to != null && m_info.FindLabel(to, out toStart, out toEnd)) end = toStart;
            FrameAnimation.Play(start, end, loop);
        }

        /// <summary>Called when the shown frame changes.</summary>
        internal virtual void OnFrame(int frame)
        {
        }
    }

    /// <summary>A view that holds other views, placed freely; its sub-views are found by index.</summary>
    public class AbsoluteLayout : ViewBase
    {
        internal AbsoluteLayout(UguiInfoComponent info) : base(info)
        {
        }

        public int viewCount
        {
            get { return Children().Count; }
        }

        /// <summary>This view and every view below it.</summary>
        List<ViewBase> All()
        {
            var list = new List<ViewBase> { this };
            for (int i = 0; i < list.Count; i++) list.AddRange(list[i].Children());
            return list;
        }

        public void StartAllAnimGoStop(string label) { foreach (var v in All()) v.StartAnimGoStop(label); }
        public void StartAllAnimGoStop(string fromLabel, string toLabel) { foreach (var v in All()) v.StartAnimGoStop(fromLabel, toLabel); }
        public void StartAllAnimGoStopFrame(int startFrame, int endFrame) { foreach (var v in All()) v.StartAnimGoStopFrame(startFrame, endFrame); }
        public void StartAllAnimLoop(string fromLabel, string toLabel) { foreach (var v in All()) v.StartAnimLoop(fromLabel, toLabel); }
        public void StartAllAnimLoopFrame(int startFrame, int endFrame) { foreach (var v in All()) v.StartAnimLoopFrame(startFrame, endFrame); }
        public void StopAllAnim() { foreach (var v in All()) v.StopAnim(); }

        /// <summary>The Sibling forms start the views directly below this one.</summary>
        public void StartSiblingAnimGoStop(string label) { foreach (var v in Children()) v.StartAnimGoStop(label); }
        public void StartSiblingAnimGoStop(string fromLabel, string toLabel) { foreach (var v in Children()) v.StartAnimGoStop(fromLabel, toLabel); }
        public void StartSiblingAnimGoStopFrame(int startFrame, int endFrame) { foreach (var v in Children()) v.StartAnimGoStopFrame(startFrame, endFrame); }

        public bool IsPlayingAll()
        {
            return All().Exists(v => v.IsPlaying());
        }

        public bool IsPlayingAllNotLoop()
        {
            return All().Exists(v => v.IsPlaying() && !v.FrameAnimation.IsLoop);
        }
    }

    /// <summary>A view showing one image; its UguiInfoImageComponent may give a sprite for each frame.</summary>
    public class ImageView : ViewBase
    {
        internal ImageView(UguiInfoComponent info) : base(info)
        {
        }

        internal override void OnFrame(int frame)
        {
            var info = UguiInfo as UguiInfoImageComponent;
            var sprite = info == null ? null : info.FrameSprite(frame);
            var image = UguiInfo.GetComponent<Image>();
            if (sprite != null && image != null) image.sprite = sprite;
        }
    }

    /// <summary>
    /// A view's place: X, Y plus the Move offset, with the scale taken about the Center point.
    /// X and Y are what the RectTransform holds less the offset this adds, so moves made to the
    /// RectTransform directly are kept.
    /// </summary>
    public class TransformData
    {
        readonly RectTransform m_rect;
        float m_moveX, m_moveY, m_centerX, m_centerY;
        Vector2 m_offset;

        internal TransformData(RectTransform rect)
        {
            m_rect = rect;
        }

        public float X { get { return m_rect.anchoredPosition.x - m_offset.x; } set { m_rect.anchoredPosition = new Vector2(value, Y) + m_offset; } }
        public float Y { get { return m_rect.anchoredPosition.y - m_offset.y; } set { m_rect.anchoredPosition = new Vector2(X, value) + m_offset; } }
        public float MoveX { get { return m_moveX; } set { m_moveX = value; Apply(); } }
        public float MoveY { get { return m_moveY; } set { m_moveY = value; Apply(); } }
        public float CenterX { get { return m_centerX; } set { m_centerX = value; Apply(); } }
        public float CenterY { get { return m_centerY; } set { m_centerY = value; Apply(); } }

        internal float ScaleX
        {
            get { return m_rect.localScale.x; }
            set { m_rect.localScale = new Vector3(value, m_rect.localScale.y, m_rect.localScale.z); Apply(); }
        }

        void Apply()
        {
            var scale = m_rect.localScale;
            var offset = new Vector2(m_moveX + m_centerX * (1f - scale.x), m_moveY + m_centerY * (1f - scale.y));
            m_rect.anchoredPosition += offset - m_offset;
            m_offset = offset;
        }
    }

    /// <summary>
    /// A view's timeline, run at 30 frames a second by the SystemManager while its layout runtime
    /// updates. The end action runs once, when the current play ends (at once when none plays).
    /// </summary>
    public class FrameAnimation
    {
        const float FrameRate = 30f;
        static readonly List<FrameAnimation> s_running = new List<FrameAnimation>();

        readonly ViewBase m_view;
        int m_start, m_end;
        int m_frame = -1;
        float m_position;
        UnityAction m_endAction;

        internal FrameAnimation(ViewBase view)
        {
            m_view = view;
        }

        internal bool IsPlaying { get; private set; }
        internal bool IsLoop { get; private set; }

        public void SetAnimEndAction(UnityAction action)
        {
            m_endAction = action;
            Run();
        }

        internal void Play(int start, int end, bool loop)
        {
            m_start = start;
            m_end = Mathf.Max(start, end);
            m_position = 0f;
            IsLoop = loop;
            IsPlaying = loop || m_end > m_start;
            Show(start);
            Run();
        }

        internal void Stop()
        {
            IsPlaying = false;
        }

        void Run()
        {
            SystemManager.Create();
            if (!s_running.Contains(this)) s_running.Add(this);
        }

        void Show(int frame)
        {
            if (frame == m_frame) return;
            m_frame = frame;
            m_view.OnFrame(frame);
        }

        /// <summary>Moves every running timeline on by a frame's time; called once a frame.</summary>
        internal static void UpdateAll(float deltaTime)
        {
            foreach (var anim in s_running.ToArray())
            {
                if (anim.m_view.UguiInfo == null) { s_running.Remove(anim); continue; }
                try { anim.Update(deltaTime); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
        }

        void Update(float deltaTime)
        {
            if (IsPlaying)
            {
                LayoutUGUIRuntime runtime = null;
                for (var t = m_view.UguiInfo.transform; t != null && runtime == null; t = t.parent) runtime = t.GetComponent<LayoutUGUIRuntime>();
                if (runtime != null && !runtime.IsUpdate) return;
                m_position += deltaTime * FrameRate * m_view.TimeScale * (runtime != null ? runtime.TimeScale : 1f);
                int length = m_end - m_start;
                if (IsLoop) Show(m_start + (int)m_position % (length + 1));
                else if (m_position >= length) { Show(m_end); IsPlaying = false; }
                else Show(m_start + (int)m_position);
            }
            if (IsPlaying) return;
            s_running.Remove(this);
            var action = m_endAction;
            m_endAction = null;
            if (action != null) action();
        }
    }
}
