/*
 * Switches the study home between three panels: the lesson top, the lesson list and the variation
 * list. Each move fades out, waits for the fade, swaps which panels are active, fills the new one,
 * and then fades back in. Leaving the top panel hides the tabs through _tabActiveChange, and
 * returning shows them again. SetContent must run first: it hands the top controller callbacks
 * into this class and gives the list controller its back and open-variation actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Project.Common;
using static Project.Common.WebApiManager;
using UnityEngine;

public class SutdyHomeLessonController : MonoBehaviour
{
    [SerializeField]
    private SutdyHomeLessonTopController _sutdyHomeLessonTopController;

    [SerializeField]
    private SutdyHomeLessonListController _sutdyHomeLessonListController;

    [SerializeField]
    private StudyHomeVariationList _studyHomeVariationList;

    /// <summary>
    /// Set in SetContent and invoked null-safely; false hides the tabs and true shows them.
    /// </summary>
    private Action<bool> _tabActiveChange;

    public void SetContent(OrganizationLessonListResponse response, Action backTop, Action<bool> tabActiveChange, bool isContinueTop)
    {
        _tabActiveChange = tabActiveChange;

        _sutdyHomeLessonTopController.SetContent(response, backTop, CallLoadContents, CallLoadVariation, isContinueTop);

        _sutdyHomeLessonListController.BackAction = () => {
            StartCoroutine(BackTop());
        };

        // isTop stays false here, so backing out of a variation opened from the list returns to
        // the list.
        _sutdyHomeLessonListController.VariationListOpenAction = (title, list, medalList) => {
            StartCoroutine(LoadVariation(title, list, medalList));
        };
    }

    private void CallLoadContents(string title, string subtitle, List<OrganizationLessonListResponse.ContentList> list, List<OrganizationLessonListResponse.MedalHistoryList> medalhist, bool isContinue)
    {
        StartCoroutine(LoadContents(title, subtitle, list, medalhist, isContinue));
    }

    private void CallLoadVariation(string title, List<OrganizationLessonListResponse.VariationContentList> list, List<OrganizationLessonListResponse.MedalHistoryList> medalList, bool isTop = false)
    {
        StartCoroutine(LoadVariation(title, list, medalList, isTop));
    }

    /// <summary>
    /// Hides the top panel, fills the list, and waits until the list has finished initializing and
    /// moving, plus one more second.
    /// </summary>
    public IEnumerator LoadContents(string title, string subtitle, List<OrganizationLessonListResponse.ContentList> list, List<OrganizationLessonListResponse.MedalHistoryList> medalhist, bool isContinue)
    {

        FadeManager.FadeOut();
        while (FadeManager.IsFade())
        {
            yield return null;
        }

        _tabActiveChange?.Invoke(false);

        _sutdyHomeLessonTopController.gameObject.SetActive(false);
        _sutdyHomeLessonListController.gameObject.SetActive(true);

        yield return StartCoroutine(_sutdyHomeLessonListController.SetInfo(title, subtitle, list, medalhist, isContinue));

        while (_sutdyHomeLessonListController.Init || _sutdyHomeLessonListController.IsMove)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        // When isPageTopORG is set and the last played item was a variation, the list entry
        // holding that item's id is found. Its variation list is then reopened, and LoadVariation
        // does its own fade-in. The flag is cleared so this happens once.
        if (PlayData.Instance.isPageTopORG)
        {
            if (PlayData.Instance.PlayGameInfo.isOrgCase == OrganizationLessonListResponse.ContentCase.VARIATION)
            {
                var contents = list.FirstOrDefault(x => x.variationContentLists != null && x.variationContentLists.Any(y => y.contentID == PlayData.Instance.PlayGameInfo.smallItem.id));

                yield return StartCoroutine(LoadVariation(contents.title, contents.variationContentLists, medalhist));
            }
            else
            {
                FadeManager.FadeIn();
                while (FadeManager.IsFade())
                {
                    yield return null;
                }
            }

            PlayData.Instance.isPageTopORG = false;
        }
        else
        {
            FadeManager.FadeIn();
            while (FadeManager.IsFade())
            {
                yield return null;
            }
        }
    }

    public IEnumerator LoadVariation(string title, List<OrganizationLessonListResponse.VariationContentList> list, List<OrganizationLessonListResponse.MedalHistoryList> medalList, bool isTop = false)
    {
        FadeManager.FadeOut();
        while (FadeManager.IsFade())
        {
            yield return null;
        }

        // isTop chooses which panel to hide and is also passed to the list's back button, so
        // BackContents restores that same panel.
        if (isTop)
        {
            _tabActiveChange?.Invoke(false);
            _sutdyHomeLessonTopController.gameObject.SetActive(false);
        }
        else
        {
            _sutdyHomeLessonListController.gameObject.SetActive(false);
        }

        _studyHomeVariationList.gameObject.SetActive(true);

        yield return StartCoroutine(_studyHomeVariationList.SetInfo(title, list, medalList, (bool isBackTop) => {
            StartCoroutine(BackContents(isBackTop));
        }, isTop));

        // Fades in only after every card has been created.
        FadeManager.FadeIn();
        while (FadeManager.IsFade())
        {
            yield return null;
        }
    }

    /// <summary>
    /// Returns from the lesson list to the top panel and shows the tabs again.
    /// </summary>
    public IEnumerator BackTop()
    {

        FadeManager.FadeOut();
        while (FadeManager.IsFade())
        {
            yield return null;
        }

        _sutdyHomeLessonTopController.gameObject.SetActive(true);
        _sutdyHomeLessonListController.gameObject.SetActive(false);

        _tabActiveChange?.Invoke(true);

        FadeManager.FadeIn();
        while (FadeManager.IsFade())
        {
            yield return null;
        }
    }

    /// <summary>
    /// Reverses LoadVariation: it shows the top panel with its tabs or the lesson list, then hides
    /// the variation list.
    /// </summary>
    public IEnumerator BackContents(bool isTop)
    {
        FadeManager.FadeOut();
        while (FadeManager.IsFade())
        {
            yield return null;
        }

        if(isTop)
        {
            _sutdyHomeLessonTopController.gameObject.SetActive(true);
            _tabActiveChange?.Invoke(true);
        }
        else
        {
            _sutdyHomeLessonListController.gameObject.SetActive(true);
        }

        _studyHomeVariationList.gameObject.SetActive(false);

        FadeManager.FadeIn();
        while (FadeManager.IsFade())
        {
            yield return null;
        }

    }

}
