using UnityEngine;

namespace ToolSystem.Gfx
{
    /// <summary>
    /// Shows a number on the digit views below its view, the last one the ones place: each place
    /// shows its digit as its frame. Places left of the number are hidden unless m_zeroFill.
    /// </summary>
    public class LayoutUGUINumber : MonoBehaviour
    {
        [SerializeField]
        int m_number;

        [SerializeField]
        bool m_zeroFill;

        public int Number
        {
            get { return m_number; }
        }

        public void SetNumber(int number)
        {
            m_number = number;
            var info = GetComponent<UguiInfoComponent>();
            var layout = info == null ? null : info.View as AbsoluteLayout;
            if (layout == null) return;
            int rest = System.Math.Abs(number);
            int count = layout.viewCount;
            for (int i = count - 1; i >= 0; i--)
            {
                var place = layout[i];
                place.enabled = m_zeroFill || rest > 0 || i == count - 1;
                place.StartAnimGoStopFrame(rest % 10, rest % 10);
                rest /= 10;
            }
        }
    }
}
