/*
 * Styles and fills the popup that lists teaching materials to be added. ShowMaterialName picks
 * sprites and text colours for the title bar and both buttons from
 * PlayData.Instance.IsSolvitraFlag. It then sizes the middle body panel from the list length and
 * spawns one prefab row per material. Up to eleven entries go into a fixed vertical layout that
 * grows per row, while more switch to a full-height scroll view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

/// <summary>
/// 教材リスト追加ポップアップのスクリプト
/// </summary>
public class PopupTeachingMaterialAdd : Solvitra_PopupController
{
    /// <summary>
    /// Each sprite array below is indexed 0 when IsSolvitraFlag is set and 1 otherwise, so each
    /// needs at least two entries.
    /// </summary>
    [SerializeField]
    private GameObject              m_addMaterialPrefab  = null;
    [SerializeField]
    private Image                   m_titlebarImage     = null;
    [SerializeField]
    private Sprite[]                m_titlebarSprite    = null;
    [SerializeField]
    private Image                   m_cancelButtonImage = null;
    [SerializeField]
    private Sprite[]                m_cancelButtonSprite  = null;
    [SerializeField]
    private Image                   m_okButtonImage     = null;
    [SerializeField]
    private Sprite[]                m_okButtonSprite    = null;
    [SerializeField]
    private GameObject              m_scrollViewObject  = null;
    [SerializeField]
    private GameObject              m_verticalLayoutGroupObject = null;
    [SerializeField]
    private Transform               m_scrollContent     = null;
    [SerializeField]
    private Transform               m_verticalLayoutGroup = null;
    [SerializeField]
    private RectTransform           m_bodyMiddle        = null;

    /// <summary>
    /// Row count above which the list switches to the scroll view; eleven rows in the fixed layout
    /// already reach bodyMaxSize.
    /// </summary>
    private int                     verticalLayoutMaxNum = 11;
    /// <summary>
    /// Body height for a single row; each further row adds contentSize.
    /// </summary>
    private int                     bodyMinSize = 229;
    private int                     bodyMaxSize = 789;
    /// <summary>
    /// Height added per extra row in the fixed layout.
    /// </summary>
    private int                     contentSize = 56;

    // 教材名を表示する
    public void ShowMaterialName(List<WebApiManager.MaterialQRInfoResponse.TeachingMaterialClass> list)
    {
        // 画像セット
        m_titlebarImage.sprite = m_titlebarSprite[(PlayData.Instance.IsSolvitraFlag ? 0 : 1)];
        Color titleColor;
        // Text colours follow the same flag as the sprites; if parsing failed, the label would
        // keep its current colour.
        if (ColorUtility.TryParseHtmlString(PlayData.Instance.IsSolvitraFlag ? "#F8F8F8" : "#493735", out titleColor))
        {
            m_titleText.color = titleColor;
        }
        m_cancelButtonImage.sprite = m_cancelButtonSprite[(PlayData.Instance.IsSolvitraFlag ? 0 : 1)];
        Color cancelTextColor;
        if (ColorUtility.TryParseHtmlString(PlayData.Instance.IsSolvitraFlag ? "#1952C0" : "#493735", out cancelTextColor))
        {
            m_cancelButtonName.color = cancelTextColor;
        }
        m_okButtonImage.sprite = m_okButtonSprite[(PlayData.Instance.IsSolvitraFlag ? 0 : 1)];
        Color okTextColor;
        if (ColorUtility.TryParseHtmlString(PlayData.Instance.IsSolvitraFlag ? "#F8F8F8" : "#493735", out okTextColor))
        {
            m_okButtonName.color = okTextColor;
        }

        // 教材名リスト作成
        if (list.Count > verticalLayoutMaxNum)
        {
            // 段数によってパネルの高さを調整
            Vector2 panelSize = m_bodyMiddle.sizeDelta;
            // Height is pinned at the maximum because the scroll view, not the panel, absorbs the
            // extra rows.
            panelSize.y = bodyMaxSize;
            m_bodyMiddle.sizeDelta = panelSize;

            // Only one of the two containers is visible at a time, matching the one the rows are
            // parented to.
            m_scrollViewObject.SetActive(true);
            m_verticalLayoutGroupObject.SetActive(false);

            foreach (var teaching in list)
            {
                GameObject go = Instantiate(m_addMaterialPrefab);
                // Passing false keeps the prefab's local position and scale under the layout
                // parent instead of preserving world placement.
                go.transform.SetParent(m_scrollContent, false);
                // Takes the first Text found in the row, so the prefab must contain one.
                go.GetComponentInChildren<Text>().text = teaching.teachingMaterialName;
            }
        }
        else
        {
            // 段数によってパネルの高さを調整
            Vector2 panelSize = m_bodyMiddle.sizeDelta;
            // For example, three materials give 229 + 56 × 2 = 341 and eleven give 789, while an
            // empty list gives 173.
            panelSize.y = bodyMinSize + (contentSize * (list.Count - 1));
            m_bodyMiddle.sizeDelta = panelSize;

            m_scrollViewObject.SetActive(false);
            m_verticalLayoutGroupObject.SetActive(true);

            foreach (var teaching in list)
            {
                GameObject go   = Instantiate(m_addMaterialPrefab);
                go.transform.SetParent(m_verticalLayoutGroup, false);
                go.GetComponentInChildren<Text>().text = teaching.teachingMaterialName;
            }
        }
    }
}
