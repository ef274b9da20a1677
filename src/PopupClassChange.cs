/*
 * Fills a popup with one selectable entry per affiliation and calls the given action with an
 * entry's id when that entry is clicked. A single affiliation gets a dedicated bottom element and
 * a zero-height middle area. Otherwise prefab instances go into a plain vertical list, or into a
 * scroll view once there are more than nine, and the middle area is sized to fit. The entry
 * matching the current affiliation is tinted.
 */
using System;
using System.Collections.Generic;
using Project.Common;
using static Project.Common.WebApiManager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// クラス変更ポップアップコントローラー
/// </summary>
public class PopupClassChange : Solvitra_PopupController
{
    [SerializeField] private GameObject m_classPrefab;
    [SerializeField] private GameObject m_scrollViewObject;
    [SerializeField] private GameObject m_verticalLayoutGroupObject;
    [SerializeField] private Transform m_scrollContent;
    [SerializeField] private Transform m_verticalLayoutGroup;
    [SerializeField] private RectTransform m_bodyMiddle;

    [SerializeField] private GameObject m_bottom_obj;
    [SerializeField] private GameObject m_bottom_classOnlyObj;
    
    /// <summary>
    /// Height per entry; together with contentMaxNum the middle area grows to at most 9 × 120 =
    /// 1080.
    /// </summary>
    private int contentSize = 120;
    private int contentMaxNum = 9;

    public void PopupDataRepair(List<AccountLoginResponse.AffiliationData> list, UnityAction<int> buttonAction)
    {
        if (list.Count == 1)
        {
            m_bottom_obj.SetActive(false);
            m_bottom_classOnlyObj.SetActive(true);
            SetMiddleSize(m_bodyMiddle,0);
            setText(m_bottom_classOnlyObj, list[0].affiliationName);
            SetBGColor(m_bottom_classOnlyObj, list[0].id);
            SetButtonAction(m_bottom_classOnlyObj, list[0].id, buttonAction);
        }
        else
        {
            bool isScroll = (list.Count > contentMaxNum);
            m_scrollViewObject.SetActive(isScroll);
            m_verticalLayoutGroupObject.SetActive(!isScroll);

            // Example: 4 entries give 4 × 120 = 480, while 12 entries exceed 9 and scroll, so the
            // height stays 1080. An empty list also takes this branch and gets height 0 with no
            // entries.
            SetMiddleSize(m_bodyMiddle,contentSize * (isScroll? contentMaxNum : list.Count));

            for (int i = 0; i < list.Count; i++)
            {
                GameObject addObj = Instantiate(m_classPrefab);
                // Passing false keeps the prefab's local layout values instead of preserving its
                // world position under the new parent.
                addObj.transform.SetParent(isScroll ? m_scrollContent : m_verticalLayoutGroup, false);
                setText(addObj, list[i].affiliationName);
                SetBGColor(addObj, list[i].id);
                SetButtonAction(addObj, list[i].id, buttonAction);
            }
        }
        
    }

    private static void SetMiddleSize(RectTransform middle, int size)
    {
        Vector2 size1 = middle.sizeDelta;
        size1.y = size;
        middle.sizeDelta = size1;
    }

    private static void setText(GameObject obj,string affiliationName)
    {
        obj.transform.Find("class_name").GetComponent<Text>().text = affiliationName;
    }

    private static void SetBGColor(GameObject obj,int affiliationId)
    {
        Image img = obj.transform.Find("bg").GetComponent<Image>();
        // Entries other than the current affiliation keep the prefab's background color; the tint
        // used depends on IsSolvitraFlag.
        if (affiliationId == PlayData.Instance.CurrentAffiliationID)
        {
            Color color;
            if (ColorUtility.TryParseHtmlString(PlayData.Instance.IsSolvitraFlag ? "#E3EAF7" : "#F9F4CF", out color))
            {
                img.color = color;
            }
        }
    }

    void SetButtonAction(GameObject obj,int affiliationId, UnityAction<int> buttonAction)
    {
        obj.transform.Find("bg").GetComponent<Button>().onClick.AddListener(() =>
        {
            buttonAction.Invoke(affiliationId);
        });
    } 
}
