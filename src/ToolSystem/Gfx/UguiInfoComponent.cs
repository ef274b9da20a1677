using System;
using UnityEngine;

namespace ToolSystem.Gfx
{
    /// <summary>
    /// A layout view's data on its object: its timeline (frame count and labelled frames). View is the
    /// view built from it; its sub-views are the views on the objects below it.
    /// </summary>
    public class UguiInfoComponent : MonoBehaviour
    {
        /// <summary>A named frame of the timeline; a label's part runs to the frame before the next label.</summary>
        [Serializable]
        public class Label
        {
            public string name;
            public int frame;
        }

        [SerializeField]
        int m_frameCount;

        [SerializeField]
        Label[] m_labels;

        ViewBase m_view;

        public ViewBase View
        {
            get { return m_view ?? (m_view = CreateView()); }
        }

        public RectTransform RectTrans
        {
            get { return transform as RectTransform; }
        }

        /// <summary>The kind of view is in the object's name, "id (Kind)", as the layout tool names them.</summary>
        protected virtual ViewBase CreateView()
        {
            return name.EndsWith("(ImageView)") ? new ImageView(this) : new AbsoluteLayout(this);
        }

        /// <summary>The first and last frame of a label's part; false when there is no such label.</summary>
        internal bool FindLabel(string label, out int start, out int end)
        {
            start = end = 0;
            int index = m_labels == null ? -1 : Array.FindIndex(m_labels, l => l.name == label);
            if (index < 0) return false;
            start = m_labels[index].frame;
            end = Mathf.Max(start, (index + 1 < m_labels.Length ? m_labels[index + 1].frame : m_frameCount) - 1);
            return true;
        }
    }

    /// <summary>The data of an image view (ImageView); m_frames are the sprites its timeline shows, one a frame.</summary>
    public class UguiInfoImageComponent : UguiInfoComponent
    {
        [SerializeField]
        Sprite[] m_frames;

        internal Sprite FrameSprite(int frame)
        {
            return m_frames != null && frame >= 0 && frame < m_frames.Length ? m_frames[frame] : null;
        }

        protected override ViewBase CreateView()
        {
            return new ImageView(this);
        }
    }
}
