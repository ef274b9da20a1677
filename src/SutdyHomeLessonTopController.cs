/*
 * Builds and runs a lesson top screen. SetContent fills the title texts, creates one row per
 * lesson in lessonNo order, wires the back, continue and update buttons, and may open a lesson's
 * list straight away through gotoListAction. Update then drives two animations each frame: a timed
 * scroll started by the update button, with the cover shown while it runs, and a fade of the
 * update button that depends on whether the view has scrolled past the update title. Start must
 * run before Update, because it caches the scroll RectTransform and the button's CanvasGroup that
 * Update reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Project.Common;
using static Project.Common.WebApiManager;
using UnityEngine;
using UnityEngine.UI;

public class SutdyHomeLessonTopController : MonoBehaviour
{
    [SerializeField] private GameObject _cover;
    [SerializeField] private GameObject _lessonTopContent;
    [SerializeField] private Transform _root;
    [SerializeField] private Text[] _titles;
    [SerializeField] private ScrollRect _scrollRect;
    [SerializeField] private Button _backBtn;
    [SerializeField] private Button _nextContent;
    [SerializeField] private Button _updateBtn;
    [SerializeField] private GameObject _top;
    [SerializeField] private RectTransform _upDateTitle;
    [SerializeField] private StudyHomeLessonListContent _updateContent;

    /// <summary>
    /// Collects every content flagged newContents across the lessons passed to SetContent; Start
    /// clears it, and SetContent only appends to it.
    /// </summary>
    private List<OrganizationLessonListResponse.ContentList> _updateContentList = new List<OrganizationLessonListResponse.ContentList>();
    /// <summary>
    /// Seconds the update-button scroll takes; Update lerps verticalNormalizedPosition over this
    /// span.
    /// </summary>
    private readonly float _moveTime = 0.5f;
    
    private RectTransform _scrollRectTransform;
    private CanvasGroup _canvasGroup;
    /// <summary>
    /// True while the scroll animation runs; _timer counts elapsed seconds and goes back to zero
    /// when the scroll ends.
    /// </summary>
    private bool _isMove;
    private float _startVerticalPos;
    private float _targetVerticalPos;
    private float _timer;
    
    /// <summary>
    /// Fade state for the update button: each start sets one of _isFadeOut and _isFadeIn and clears
    /// the other, and both clear once _fadeTimer reaches _fadeTime.
    /// </summary>
    private bool _isFadeOut;
    private bool _isFadeIn;
    private float _startFade;
    private float _targetFade;
    private float _fadeTimer;
    private readonly float _fadeTime = 0.15f;
    
    private void Start()
    {
        _scrollRectTransform  = _scrollRect.transform as RectTransform;
        _updateContentList.Clear();
        _cover.SetActive(false);
        _canvasGroup = _updateBtn.GetComponent<CanvasGroup>();
    }

    private void Update()
    {
        if (_isMove)
        {
            _timer += Time.deltaTime;
            // Lerp clamps t, so the last frame lands exactly on the target even when _timer
            // overshoots _moveTime.
            _scrollRect.verticalNormalizedPosition = Mathf.Lerp(_startVerticalPos, _targetVerticalPos, _timer / _moveTime);
            if (_timer >= _moveTime)
            {
                _timer = 0;
                _isMove = false;
                _cover.SetActive(false);
            }
        }

        // Viewport height plus the content's upward offset gives how far down the view's bottom
        // edge reaches; once that passes the update title's depth, the button fades out and stops
        // taking input.
        if (_scrollRectTransform.sizeDelta.y + _scrollRect.content.anchoredPosition.y > Mathf.Abs(_upDateTitle.anchoredPosition.y))
        {
            // A new fade starts from the current alpha, so reversing direction halfway does not
            // make the button jump.
            if (!_isFadeOut || _isFadeIn)
            {
                _isFadeOut = true;
                _isFadeIn = false;
                _startFade = _canvasGroup.alpha;
                _targetFade = 0f;
                _fadeTimer = 0f;
            }

            _canvasGroup.interactable = false;
        }
        else
        {
            if (!_isFadeIn || _isFadeOut)
            {
                _isFadeOut = false;
                _isFadeIn = true;
                _startFade = _canvasGroup.alpha;
                _targetFade = 1f;
                _fadeTimer = 0f;
            }

            _canvasGroup.interactable = true;
        }
        
        // ボタンのフェードイン・フェードアウト
        if(_isFadeOut||_isFadeIn)
        {
            _fadeTimer += Time.deltaTime;
            // With _fadeTime at 0.15, a fade-out from alpha 1 reaches 0.5 after 0.075 seconds.
            _canvasGroup.alpha = Mathf.Lerp(_startFade, _targetFade, _fadeTimer / _fadeTime);
            if (_fadeTimer >= _fadeTime)
            {
                _fadeTimer = 0;
                _isFadeOut = false;
                _isFadeIn = false;
            }
        }
    }

    public void SetContent(OrganizationLessonListResponse response, Action backTop,
        Action<string, string, List<OrganizationLessonListResponse.ContentList>, List<OrganizationLessonListResponse.MedalHistoryList>,bool> gotoListAction,
        Action<string, List<OrganizationLessonListResponse.VariationContentList>, List<OrganizationLessonListResponse.MedalHistoryList>,bool> topVariation,
        bool isContinueTop)
    {
        bool exist;
        // Listeners are cleared first so that calling SetContent again does not stack handlers.
        _backBtn.onClick.RemoveAllListeners();
        _backBtn.onClick.AddListener(() =>
        {
            backTop?.Invoke();
        });

        _nextContent.onClick.RemoveAllListeners();
        _nextContent.onClick.AddListener(() =>
        {
            // Opens the first lesson whose contents hold the continuation content ID; the click
            // does nothing if none match.
            var lesson = response.lists.FirstOrDefault(x => x.contens.Any(y => y.contentID == PlayData.Instance.continuationContentsId));
            if (lesson == null)
                return;
            gotoListAction?.Invoke(lesson.title,"",lesson.contens,lesson.medalHistoryList, true);
        });

        // The continue button shows only when a continuation content ID greater than zero is set.
        _nextContent.gameObject.SetActive(PlayData.Instance.continuationContentsId > 0);
        
        _updateBtn.onClick.RemoveAllListeners();
        _updateBtn.onClick.AddListener(() =>
        {
            _isMove = true;
            _cover.SetActive(true);
            // Maps the title's offset plus a 60-unit margin to a normalized position where 1 is
            // the top. Example: title at y -1000, content 3000 tall, viewport 1000 tall: 1 -
            // 1060/2000 = 0.47, which scrolls 1060 units down.
            _targetVerticalPos = 1f - (Mathf.Abs(_upDateTitle.anchoredPosition.y) + 60f) / (_scrollRect.content.sizeDelta.y - _scrollRectTransform.sizeDelta.y);
            _startVerticalPos = _scrollRect.verticalNormalizedPosition;
        });

        _titles[0].text = PlayData.Instance.teachingMaterialName;
        _titles[1].text = response.unitTitle;

        // Rows are built in lessonNo order, while the continuation searches below index the
        // unsorted response.lists.
        var lists = response.lists.OrderBy(x => x.lessonNo).ToList();

        foreach (var data in lists)
        {
            var lesson = Instantiate(_lessonTopContent, _scrollRect.content)
                .GetComponent<StudyHomeLessonTopContent>();
            // D3 zero-pads the lesson number, so 7 shows as 007.
            lesson.SetInfo(data.title,"",data.lessonNo.ToString("D3"),data,
                data.contens,data.medalHistoryList,gotoListAction);
            lesson.gameObject.SetActive(true);
           
            var updateList = data.contens.Where(x => x.newContents).ToList();
            if (updateList.Count > 0)
            {
                _updateContentList.AddRange(updateList);
            }
        }
            
        exist = false;
        // Moved after the newly added lesson rows so it sits at the end of the scroll content.
        _upDateTitle.transform.SetAsLastSibling();
        _upDateTitle.gameObject.SetActive(exist);
        _updateBtn.gameObject.SetActive(exist);
        if (isContinueTop)
        {
            var lessonIndex = 0;
            // A pending continuation unit ID takes priority. The first lesson holding it as a
            // content ID, directly or in a variation list, is opened. The ID is then reset to
            // zero, and the play-info search is skipped.
            if (PlayData.Instance.continuationUnitId > 0)
            {
                for (lessonIndex = 0; lessonIndex < response.lists.Count; lessonIndex++)
                {
                    var list = response.lists[lessonIndex];
                    if(list.contens.Any(x=>x.contentID == PlayData.Instance.continuationUnitId))
                        break;
                    if (list.contens.Where(x => x.variationContentLists != null).Any(x=>x.variationContentLists.Any(y=>y.contentID == PlayData.Instance.continuationUnitId)))
                        break;
                }

                PlayData.Instance.continuationUnitId = 0;
                // If the loop ran to the end, no lesson matched and nothing opens.
                if (lessonIndex < response.lists.Count)
                    gotoListAction?.Invoke(response.lists[lessonIndex].title,"", response.lists[lessonIndex].contens,response.lists[lessonIndex].medalHistoryList, true);
                return;
            }
            
            // Looks for the lesson holding the last played item. Direct contents must match both
            // ID and case, but variation lists match on ID only.
            for (lessonIndex = 0; lessonIndex < response.lists.Count; lessonIndex++)
            {
                var list = response.lists[lessonIndex];
                if(list.contens.Any(x=>x.contentID ==PlayData.Instance.PlayGameInfo.smallItem.id && x.contentCase == (int)PlayData.Instance.PlayGameInfo.isOrgCase))
                    break;
                if (list.contens.Where(x => x.variationContentLists != null).Any(x=>x.variationContentLists.Any(y=>y.contentID == PlayData.Instance.PlayGameInfo.smallItem.id)))
                    break;
            }

            if (lessonIndex < response.lists.Count)
                gotoListAction?.Invoke(response.lists[lessonIndex].title,"", response.lists[lessonIndex].contens,response.lists[lessonIndex].medalHistoryList, true);
        }
    }
}
