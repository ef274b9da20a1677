/*
 * Enlarges the confirmation popup when the subtitle's preferred width exceeds its rect. The top
 * edge is set to 25, the bottom edge to -25, and the middle frame grows by 50 in height.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

public class Solvitra_PopupTeachingMaterialConfirm : Solvitra_PopupController
{
    [SerializeField]
    private RectTransform m_top;
    [SerializeField]
    private RectTransform m_framemiddle;
    [SerializeField]
    private RectTransform m_bottom;

    /// <summary>
    /// Needs to be called after the subtitle text is set, since the preferred width is measured
    /// from the current text. Top and bottom are assigned fixed values, while the middle height
    /// grows by 50 on every call that finds overflow.
    /// </summary>
    public void PopupExpansion()
    {
        var preferredWidth = LayoutUtility.GetPreferredWidth(m_subTitleText.rectTransform);
        var wid = m_subTitleText.rectTransform.rect.width;
        
        if (preferredWidth > wid)
        {
            var topRect = m_top.offsetMax;
            topRect.y = 25;
            m_top.offsetMax = topRect;

            var framemiddleRect = m_framemiddle.sizeDelta;
            framemiddleRect.y = framemiddleRect.y + 50;
            m_framemiddle.sizeDelta = framemiddleRect;

            var bottomRect = m_bottom.offsetMin;
            bottomRect.y = -25;
            m_bottom.offsetMin = bottomRect;
        }
    }
}
