/*
 * Fills the header row of one lesson with its title, sub-title and number. On tap, it stores the
 * lesson in PlayData and passes the lesson's texts, contents and medal history to the caller's
 * callback.
 */
using System;
using System.Collections.Generic;
using Project.Common;
using static Project.Common.WebApiManager;
using UnityEngine;
using UnityEngine.UI;

public class StudyHomeLessonTopContent : MonoBehaviour {
    [SerializeField]
    private Text   _title;
    [SerializeField]
    private Text   _subTitle;
    [SerializeField]
    private Text   _number;
    [SerializeField]
    private Button _button;

    public void SetInfo(
        string                                                     title,
        string                                                     subTitle,
        string                                                     number,
        OrganizationLessonListResponse.LessonList                  list,
        System.Collections.Generic.List<OrganizationLessonListResponse.ContentList> contentData,
        System.Collections.Generic.List<OrganizationLessonListResponse.MedalHistoryList> medalHistory,
        Action<string                                              ,
                string, List<OrganizationLessonListResponse.ContentList>,
                System.Collections.Generic.List<
                    OrganizationLessonListResponse.MedalHistoryList>, bool>
            onClick) {
        _title.text       = title;
        _subTitle.text    = subTitle;
        _number.text      = number;

        // The closure keeps the arguments given here, so every tap reports them, with false as the
        // last argument. Each call adds another listener.
        _button.onClick.AddListener(() => {
                                        PlayData.Instance.isOrganizationLessonLists = list;
                                        onClick?.Invoke(title, subTitle, contentData, medalHistory, false);
                                    });
    }
}
