/*
 * Rebuilds the variation list screen. It sets the title and a back button that passes isTop to the
 * caller. It then destroys the old cards and waits a frame before creating one card per distinct
 * contentID. Each card gets its first matching medal history, or null when there is none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Project.Common;
using static Project.Common.WebApiManager;
using UnityEngine;
using UnityEngine.UI;

public class StudyHomeVariationList : MonoBehaviour
{
    [SerializeField]
    private Text _title;

    [SerializeField]
    private Button _backBtn;

    [SerializeField]
    private ScrollRect _scrollRect;

    [SerializeField]
    private StudyHomeVariationContents _baseContents;

    public IEnumerator SetInfo(string title, List<OrganizationLessonListResponse.VariationContentList> list, List<OrganizationLessonListResponse.MedalHistoryList> medalList, Action<bool> backAction, bool isTop = false)
    {
        _title.text = title;

        _backBtn.onClick.RemoveAllListeners();
        _backBtn.onClick.AddListener(() =>
        {
            backAction?.Invoke(isTop);
        });

        // Destroy takes effect at the end of the frame, which is why the yield below waits before
        // new cards are added.
        foreach (Transform t in _scrollRect.content)
        {
            Destroy(t.gameObject);
        }

        yield return null;

        var allContents = new List<OrganizationLessonListResponse.VariationContentList>();
        foreach (var data in list)
        {
            // Only the first entry per contentID is kept: ids A, B, A give two cards.
            if(!allContents.Any(x => x.contentID == data.contentID))
            {
                var obj = Instantiate(_baseContents, _scrollRect.content);
                obj.gameObject.SetActive(true);
                obj.SetInfo(data, medalList.Where(x => x.contentID == data.contentID).FirstOrDefault());
                allContents.Add(data);
            }
        }

    }

}
