/*
 * Shows the news list, one row per item given to SetNews, plus a detail entry opened by tapping a
 * row. InMove builds the rows from _newsList before the entrance animation, and GameObjDestroy
 * removes them. The back button first returns from the detail to the list, and only from the list
 * calls the given back action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

public class StudyHomeMyPageNewsView : StudyHomeMyPageViewBase
{

    [SerializeField]
    private StudyHomeMyPageNewsContent _baseContent = default;
    [SerializeField]
    private ScrollRect _scrollView = default;
    [SerializeField]
    private StudyHomeMyPageNewsContent _body = default;
    [SerializeField]
    private GameObject _newText = default;
    [SerializeField]
    private GameObject _noNewText = default;

    private List<News> _newsList = new List<News>();

    public override void SetBackEvent(System.Action backAction, bool isEnabled = true)
    {
        _backButton.onClick.RemoveAllListeners();
        _backButton.onClick.AddListener(() =>
        {
            // お知らせ画面からマイページに戻れるように
            if (!_body.gameObject.activeSelf)
            {
                backAction?.Invoke();
                return;
            }
            BackNewsList();
        });

        // Only the Button component is disabled, so the button object stays visible.
        _backButton.enabled = isEnabled;

        // Each SetBackEvent call starts from the list view.
        _body.gameObject.SetActive(false);
    }

    /// <summary>
    /// お知らせ情報を外部から受け取る
    /// </summary>
    public void SetNews(List<Project.Common.News> newsList)
    {
        _newsList = newsList;
    }

    /// <summary>
    /// お知らせ内容を作成する
    /// </summary>
    /// <returns></returns>
    public override IEnumerator InMove()
    {
        // Rows are created on every InMove call; GameObjDestroy clears them between calls.
        foreach (var data in _newsList)
        {
            var content = Instantiate(_baseContent, _scrollView.content);
            content.SetInfo(OpenNews, data);
            content.gameObject.SetActive(true);
        }
        // Exactly one of the two texts shows: the second one for an empty list.
        _newText.SetActive(_newsList.Count != 0);
        _noNewText.SetActive(_newsList.Count == 0);
        yield return StartCoroutine(base.InMove());
    }

    public override IEnumerator OutMove()
    {
        yield return StartCoroutine(base.OutMove());
    }

    public override void GameObjDestroy()
    {
        // お知らせ情報内容オブジェクトの破棄
        foreach (Transform child in _scrollView.content)
        {
            // Only children with a Button on their own object are destroyed.
            if (child.GetComponent<Button>() != null)
            {
                Destroy(child.gameObject);
            }
        }

        base.GameObjDestroy();
    }

    /// <summary>
    /// ボタンの無効設定
    /// </summary>
    protected override void SetEnabel(bool isEnable)
    {
        foreach (Transform child in _scrollView.content)
        {
            var buttonComponent = child.GetComponent<Button>();
            if (buttonComponent != null)
            {
                buttonComponent.enabled = isEnable;
            }
        }
    }

    private void OpenNews(News data)
    {
        // No click handler; isBodyResize true makes the detail entry size its body on its next
        // Update.
        _body.SetInfo(null, data, false, true);

        _scrollView.gameObject.SetActive(false);
        _body.gameObject.SetActive(true);
    }

    private void BackNewsList()
    {
        _scrollView.gameObject.SetActive(true);
        _body.gameObject.SetActive(false);
    }
}
