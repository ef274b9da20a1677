/*
 * News popup: SetInfo adds one copy of the _base entry per news item to the list and sets the OK
 * button to Close. Clicking an entry hides the list and shows that item in _body; the OK button
 * then reads "戻る" and returns to the list, and only a press from the list view plays the close
 * animation and releases the popup.
 */
using System.Collections.Generic;
using Project.Common;
using UnityEngine;
using UnityEngine.UI;
public class Solvitra_NewsController : Solvitra_PopupController
{
    [SerializeField]
    StudyHomeMyPageNewsContent _base;
    [SerializeField]
    StudyHomeMyPageNewsContent _body;
    [SerializeField]
    ScrollRect _scrollRect;
    [SerializeField]
    ScrollRect _letterBodyScrollRect;
    [SerializeField]
    Text _buttonText;

    public void SetInfo(List<News> newsList)
    {
        SetOkNotClose();
        foreach (var news in newsList)
        {
            // Each call appends entries, and earlier ones stay in the list.
            var obj = Instantiate(_base, _scrollRect.content);
            obj.SetInfo(OnClick, news, false);
            obj.gameObject.SetActive(true);
        }
        _buttonText.text = "閉じる";
        OkAction = new UnityEngine.Events.UnityAction(Close);
    }

    void Close()
    {
        if (_letterBodyScrollRect.gameObject.activeSelf)
        {
            _scrollRect.gameObject.SetActive(true);
            _letterBodyScrollRect.gameObject.SetActive(false);
            _buttonText.text = "閉じる";
        }
        else
        {
            StartCoroutine(CloseWait());
        }
    }

    private System.Collections.IEnumerator CloseWait()
    {
        yield return StartCoroutine(CloseAnim());

        Release();
    }


    void OnClick(News data)
    {
        _scrollRect.gameObject.SetActive(false);
        _letterBodyScrollRect.gameObject.SetActive(true);
        _buttonText.text = "戻る";
        _body.SetInfo(_ =>
        {

        }, data, true);
    }
}
