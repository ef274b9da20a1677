/*
 * Fills a scroll view with lesson group objects built from a list of content items, then drives
 * that view's scroll position frame by frame. SetInfo is the entry coroutine: it clears earlier
 * children, builds groups per content case through CreateContentGroup, which may cut a case into
 * slices at items carrying band text and inserts a heading clone above each such slice, then sizes
 * the view for the account type. Question numbers run on across groups through _number, and
 * _siblingIndex tracks where the next child goes. BackListContents and NextContents pick a group
 * position, ChangeVerticalPosition turns it into a normalized scroll target, and Update holds,
 * animates and labels the view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using Project.StudyHome;
using static Project.Common.WebApiManager;
using UnityEngine.Events;

public class SutdyHomeLessonListController : MonoBehaviour
{
    /// <summary>
    /// Template cloned once per group or slice; each clone receives its items and a starting
    /// question number.
    /// </summary>
    [SerializeField] StudyHomeLessonContentGroup _base;
    [SerializeField] StudyHomeVariationList _variationList;
    [SerializeField] Text _title;
    [SerializeField] Text _subTitle;
    /// <summary>
    /// Children of the scroll content that SetInfo keeps when it clears the list; index 0 is placed
    /// first and shown, index 1 is hidden.
    /// </summary>
    [SerializeField] Transform[] _titles;
    [SerializeField] Button _backBtn;
    [SerializeField] Button _nextBtn;
    [SerializeField] ScrollRect _scrollRect;
    [SerializeField] RectTransform _categoryReview;
    [SerializeField] Text _categoryTitle;
    [SerializeField] BoxCollider2D _baseCollider;
    [SerializeField] BoxCollider2D _reviewCollider;
    [SerializeField] BoxCollider2D _preCollider;
    [SerializeField] Image _reviewImage;
    [SerializeField] Text _reviewText;
    [SerializeField] Image _preImage;
    [SerializeField] Text _preText;
    [SerializeField] GameObject _cover;
    [SerializeField] GameObject _buttonArea;
    /// <summary>
    /// Template cloned for each band heading, and also shown or hidden as a whole by account type
    /// in SetInfo.
    /// </summary>
    [SerializeField] GameObject _targetTitle;
    private List<StudyHomeLessonContentGroup> _contentGroups = new List<StudyHomeLessonContentGroup>();
    private readonly float _moveTime = 0.15f;
    private readonly float ScrollY_General = -210;
    private readonly float ScrollH_General = 1124;
    private readonly float ScrollY_Organization = -190;
    private readonly float ScrollH_Organization = 1033;
    /// <summary>
    /// Filled by SplitContentList and emptied by CreateContentGroup after its slices are built;
    /// SplitContentList's tail check counts on it being empty on entry.
    /// </summary>
    private List<List<Project.Common.WebApiManager.OrganizationLessonListResponse.ContentList>> _splitList = new List<List<OrganizationLessonListResponse.ContentList>>();
    /// <summary>
    /// Heading colliders tested against _baseCollider every frame after Init; the back button
    /// empties it.
    /// </summary>
    private List<BoxCollider2D> _bandColliderList = new List<BoxCollider2D>();
    /// <summary>
    /// Passed to every group's SetInfo, so it must be assigned before SetInfo runs.
    /// </summary>
    private System.Action<string, List<Project.Common.WebApiManager.OrganizationLessonListResponse.VariationContentList>, List<Project.Common.WebApiManager.OrganizationLessonListResponse.MedalHistoryList>> _variationListOpen;
    public System.Action<string, List<Project.Common.WebApiManager.OrganizationLessonListResponse.VariationContentList>, List<Project.Common.WebApiManager.OrganizationLessonListResponse.MedalHistoryList>> VariationListOpenAction 
    {
        set
        {
            _variationListOpen = value;
        }
    }
    private System.Action _back;
    public System.Action BackAction
    {
        set
        {
            _back = value;
        }
    }
    /// <summary>
    /// Set at the end of SetInfo; while true, Update pins the list to the top and postpones any
    /// scroll animation.
    /// </summary>
    public bool Init = false;

    private int _number; //問題番号

    private RectTransform _scrollRectTransform;
    private Vector2 _scrollSize;
    private float _targetPosY; //移動後の座標
    private int _siblingIndex; //ヒエラルキー上の兄弟番号
    private bool _isMove = false;
    private bool _isReSize = false;
    /// <summary>
    /// Also counts down the one-second hold while Init is true, and is reset to 0 before a move
    /// starts.
    /// </summary>
    private float _timer; //移動経過時間
    /// <summary>
    /// Normalized scroll values the move animation lerps between; _targetVerticalPos is recomputed
    /// once the move ends.
    /// </summary>
    private float _startVerticalPos;
    private float _targetVerticalPos;
    private float _reviewVerticalPos;
    private bool _isCalc = false;
    private bool _isReviewOnly;
    private bool _isGeneral; //トライアルかどうか

    public bool IsMove
    {
        get 
        { 
            return _isMove; 
        } 
    }
    /// <summary>
    /// Runs in two modes: the post-build hold while Init is true, otherwise the scroll animation,
    /// one resize correction and the category title update.
    /// </summary>
    void Update()
    {
        if (Init)
        {
            // Forces the content's vertical size each frame so later normalized positions use its
            // current height.
            _scrollRect.content.GetComponent<ContentSizeFitter>().SetLayoutVertical();
            var sub = _scrollRectTransform.sizeDelta - _scrollSize;

            // _timer starts at 1 from SetInfo, so the list stays at the top for about one second
            // of frames before the layout is rebuilt.
            _timer -= Time.deltaTime;
            if (_timer < 0) 
            {
                Init = false;
                _timer = 0; 
                LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollRect.content.GetComponent<RectTransform>());
            }
            else 
            {
                _scrollRect.verticalNormalizedPosition = 1f; 
            }
        }
        else
        {
            if (_isMove)
            {
                // With a move time of 0.15 s, a frame where _timer is 0.075 gives a lerp halfway
                // between start and target; Mathf.Lerp clamps past 0.15.
                _timer += Time.deltaTime;
                var num = Mathf.Lerp(_startVerticalPos, _targetVerticalPos, _timer / _moveTime);
                _scrollRect.verticalNormalizedPosition = num;
                if (_timer >= _moveTime)
                {
                    _timer = 0.0f;
                    _isMove = false;
                    // The cover shown in ChangeVerticalPosition stays up for the whole animation.
                    _cover.SetActive(false);
                }
            }
            else if (_isReSize)
            {
                // Runs only after a move finishes, recomputing the target from _targetPosY with
                // the current content height and snapping to it.
                var s = (_scrollRect.transform as RectTransform).sizeDelta;
                // Example: content 3000 tall, view 1124, _targetPosY -938 gives 1 - 938 / 1876 =
                // 0.5.
                _scrollRect.verticalNormalizedPosition = 1f - Mathf.Abs(_targetPosY / (_scrollRect.content.sizeDelta.y - s.y));
                _targetVerticalPos = 1f - Mathf.Abs(_targetPosY / (_scrollRect.content.sizeDelta.y - s.y));
                _startVerticalPos = _scrollRect.verticalNormalizedPosition;
                _isReSize = false;
            }

            // No headings means no category title to track.
            if (_bandColliderList.Count == 0)
                return;

            // Every overlapping heading writes the title, so when several overlap the last one in
            // list order wins.
            foreach (var band in _bandColliderList)
            {
                if (_baseCollider.bounds.Intersects(band.bounds))
                {

                    _categoryTitle.text = band.GetComponentInChildren<Text>().text;
                }
            }
        }
    }

    public IEnumerator SetInfo(string title, string subTitle, List<Project.Common.WebApiManager.OrganizationLessonListResponse.ContentList> contentLists, List<Project.Common.WebApiManager.OrganizationLessonListResponse.MedalHistoryList> medalhist, bool isContinue)
    {
        // The view's size here is captured before SetInfo changes it further down.
        _scrollRectTransform = _scrollRect.transform as RectTransform;
        _scrollSize = _scrollRectTransform.sizeDelta;

        _title.text = title;
        _subTitle.text = subTitle;
        // General mode is the account type string matching the name of LoginAccountType.None; it
        // picks the scroll geometry and hides the header areas.
        _isGeneral = PlayData.Instance.IsLoginAccountType.Equals(PlayData.LoginAccountType.None.ToString());

        // Listeners are removed first so repeated SetInfo calls don't stack handlers; back runs
        // _back and then clears the heading colliders.
        _backBtn.onClick.RemoveAllListeners();
        _backBtn.onClick.AddListener(() =>
        {
            _back?.Invoke();
        });
        _backBtn.onClick.AddListener(() =>
        {
            _bandColliderList.Clear();
        });

        _nextBtn.onClick.RemoveAllListeners();
        _nextBtn.onClick.AddListener(() =>
        {
            NextContents();
        });

        _contentGroups.Clear();

        // Destroys every earlier child except the title transforms; Destroy takes effect at the
        // end of the frame, hence the yield before rebuilding.
        foreach (var trans in _scrollRect.content)
        {
            var obj = trans as Transform;
            if (!_titles.Any(x => x == obj))
                Destroy(obj.gameObject);
        }

        yield return null;

        // Title 0 holds sibling 0, so groups and headings are inserted from index 1 upward.
        _titles[0].transform.SetAsFirstSibling();
        _titles[0].gameObject.SetActive(true);
        _titles[1].gameObject.SetActive(false);
        _siblingIndex = 1;
        _number = 1;

        var cate = 0;
        var band = 0;
        // A group is built only when both contentID and contentCase differ from the item that last
        // triggered one; CreateContentGroup then gathers every item of that case. Items (1,A),
        // (2,A), (3,B) build A at the first item and B at the third.
        for (var i = 0; i < contentLists.Count; i++)
        {
            if (cate != contentLists[i].contentID && band != contentLists[i].contentCase)
            {
                yield return CreateContentGroup((OrganizationLessonListResponse.ContentCase)contentLists[i].contentCase, contentLists, medalhist);
                cate = contentLists[i].contentID;
                band = contentLists[i].contentCase;
            }
        }

        // CreateBandContent hides title 0 when a heading lands right below it; it is then moved to
        // the end, otherwise it joins the colliders with an empty category title.
        if (!_titles[0].gameObject.activeSelf)
        {
            _titles[0].transform.SetAsLastSibling();
        }
        else
        {
            _bandColliderList.Add(_titles[0].GetComponent<BoxCollider2D>());
            _categoryTitle.text = "";
        }

        var rect = _scrollRect.GetComponent<RectTransform>();
        if(rect != null)
        {
            var pos = rect.anchoredPosition;
            var size = rect.sizeDelta;

            // General uses y -210 and height 1124, organization accounts y -190 and height 1033.
            pos.y = _isGeneral ? ScrollY_General : ScrollY_Organization;
            size.y = _isGeneral ? ScrollH_General : ScrollH_Organization;
            rect.anchoredPosition = pos;
            rect.sizeDelta = size;
        }

        if (_isGeneral)
        {
            _titles[0].gameObject.SetActive(false);
            _buttonArea.SetActive(false);
            _targetTitle.SetActive(false);
        }
        else
        {
            _buttonArea.SetActive(true);
            _targetTitle.SetActive(true);
        }

        // Two frames let the layout settle before NextContents or BackListContents read group
        // positions.
        yield return null;
        yield return null;

        // BackListContents searches by the current play item's id, NextContents by 0; either sets
        // up a move that Update starts only after the Init hold ends.
        if (isContinue)
        {
            if (PlayData.Instance.isPageTopORG)
            {
                BackListContents();
            }
            else
            {
                NextContents();
            }
        }

        _scrollRect.verticalNormalizedPosition = 0;
        yield return null;
        yield return null;
        _isCalc = true;
        Init = true;
        // _isCalc is raised here alongside the start of the one-second hold.
        _timer = 1f;
    }

    private IEnumerator CreateContentGroup(OrganizationLessonListResponse.ContentCase contentCase, List<OrganizationLessonListResponse.ContentList> contentLists, List<OrganizationLessonListResponse.MedalHistoryList> medalhist)
    {
        // Keeps the source order of the items in this case; bandIndex positions below refer to
        // this filtered list.
        var sort = contentLists.Where(x => x.contentCase == (int)contentCase).ToList();
        if (sort.Count == 0)
        {
            yield break;
        }

        var bandIndex = sort.Select((p, i) => new { bandContents = p.bandContents, Index = i }).Where(x => !string.IsNullOrEmpty(x.bandContents)).Select(x => x.Index).ToList();

        if (bandIndex.Count != 0)
            Debug.Log(string.Format("コンテンツ : {0} 帯内容が入っているインデックス : {1}", contentCase, string.Join(",", bandIndex)));

        // Splitting happens with two or more band items, or one that is not first; a single band
        // at index 0 keeps one group whose heading CreateBandContent still adds.
        var isBand = false;
        if (bandIndex.Count > 1)
        {
            isBand = true;
        }
        else if (bandIndex.Count == 1 && bandIndex[0] > 0)
        {
            isBand = true;
        }

        if (isBand)
        {
            SplitContentList(contentCase, sort, bandIndex);
            foreach (var content in _splitList)
            {
                var createObj = Instantiate(_base, _scrollRect.content);
                createObj.transform.SetSiblingIndex(_siblingIndex);
                createObj.gameObject.SetActive(true);
                // _number is the first question number shown in this slice.
                yield return createObj.SetInfo(content, medalhist, _variationListOpen, _number);

                var num = 0;
                // Practice and roleplay count one number per distinct contentID, others one per
                // item; slice ids 5, 5, 6 add 2 for practice and 3 otherwise. The inner case check
                // always holds because the slice was filtered to this case.
                if (contentCase == OrganizationLessonListResponse.ContentCase.PRACTICE || contentCase == OrganizationLessonListResponse.ContentCase.ROLEPLAYING)
                {
                    var temp = new List<OrganizationLessonListResponse.ContentList>();
                    if(content[0].contentCase == (int)OrganizationLessonListResponse.ContentCase.PRACTICE || content[0].contentCase == (int)OrganizationLessonListResponse.ContentCase.ROLEPLAYING)
                    for (var i = 0; i < content.Count; i++)
                    {
                        if (!temp.Any(x => x.contentID == content[i].contentID))
                            temp.Add(content[i]);
                    }
                    num = temp.Count;
                    _number += num;
                }
                else
                {
                    _number += content.Count;
                }

                _contentGroups.Add(createObj);

                // Advanced after the group so CreateBandContent can place its heading at
                // _siblingIndex - 1, directly above that group.
                _siblingIndex++;

                yield return CreateBandContent(contentCase, content);
            }

            if(_splitList.Count > 0)
                _splitList.Clear();
        }
        else
        {
            // Unsplit case: the whole filtered list becomes one group, numbered the same way as
            // slices.
            var createObj = Instantiate(_base, _scrollRect.content);
            createObj.transform.SetSiblingIndex(_siblingIndex);
            createObj.gameObject.SetActive(true);
            yield return createObj.SetInfo(sort, medalhist, _variationListOpen, _number);
            var num = 0;
            if (contentCase == OrganizationLessonListResponse.ContentCase.PRACTICE || contentCase == OrganizationLessonListResponse.ContentCase.ROLEPLAYING)
            {
                var temp = new List<OrganizationLessonListResponse.ContentList>();
                if (sort[0].contentCase == (int)OrganizationLessonListResponse.ContentCase.PRACTICE || sort[0].contentCase == (int)OrganizationLessonListResponse.ContentCase.ROLEPLAYING)
                    for (var i = 0; i < sort.Count; i++)
                    {
                        if (!temp.Any(x => x.contentID == sort[i].contentID))
                            temp.Add(sort[i]);
                    }
                num = temp.Count;
                _number += num;
            }
            else
            {
                _number += sort.Count;
            }

            _contentGroups.Add(createObj);

            _siblingIndex++;

            yield return CreateBandContent(contentCase, sort);
        }
    }

    void BackListContents()
    {
        var pos = -1f;
        var groupID = 0;

        for (var i = 0; i < _contentGroups.Count; i++)
        {
            // The first group, in list order, whose GetNextPos result is not -1 is used; if none
            // gives one, the scroll stays put.
            pos = _contentGroups[i].GetNextPos(PlayData.Instance.PlayGameInfo.smallItem.id);
            if (pos != -1)
            {
                groupID = i;
                break;
            }
        }

        if (pos == -1)
            return;

        _isMove = true;

        ChangeVerticalPosition(_contentGroups[groupID].transform as RectTransform, pos);
    }


    void NextContents()
    {
        var pos = -1f;
        var groupID = 0;

        for (var i = 0; i < _contentGroups.Count; i++)
        {
            // Same search as BackListContents but with 0 as the argument, also run by the next
            // button.
            pos = _contentGroups[i].GetNextPos(0);
            if (pos != -1)
            {
                groupID = i;
                break;
            }
        }

        if (pos == -1)
            return;

        _isMove = true;

        ChangeVerticalPosition(_contentGroups[groupID].transform as RectTransform, pos);
    }

    void ChangeVerticalPosition(RectTransform rect, float pos)
    {
        _scrollRect.content.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        // Example: group at y -800 and pos 200 gives a target y of -1000 inside the content.
        _targetPosY = rect.anchoredPosition.y + (pos * -1f);
        // Always flagged, so after any animated move Update also applies one corrected position.
        _isReSize = true;

        // Both callers set _isMove first, so the cover is shown and the shared timer restarts from
        // 0.
        if (_isMove)
        {
            _cover.SetActive(true);
            _timer = 0;
        }

        var sub = _scrollRectTransform.sizeDelta;
        _targetVerticalPos = 1f - Mathf.Abs(_targetPosY / (_scrollRect.content.sizeDelta.y - sub.y));
        _startVerticalPos = _scrollRect.verticalNormalizedPosition;
    }

    /// <summary>
    /// Same normalized formula as ChangeVerticalPosition, applied to the review collider's anchored
    /// y.
    /// </summary>
    float GetReviewPos()
    {
        var rect = _reviewCollider.transform as RectTransform;
        var sub = (_scrollRect.transform as RectTransform).sizeDelta;
        var pos = rect.anchoredPosition.y;

        return 1f - Mathf.Abs(pos / (_scrollRect.content.sizeDelta.y - sub.y));
    }

    IEnumerator CreateBandContent(OrganizationLessonListResponse.ContentCase contentCase, List<OrganizationLessonListResponse.ContentList> contentLists)
    {
        // Slices without band text get no heading.
        if (!contentLists.Any(x => !string.IsNullOrEmpty(x.bandContents)))
            yield break;

        var bandContent = contentLists.FirstOrDefault(x => !string.IsNullOrEmpty(x.bandContents));

        var createObj = Instantiate(_targetTitle, _scrollRect.content);
        // The group just inserted sits at _siblingIndex - 1, so the heading takes that slot and
        // pushes the group one down.
        createObj.transform.SetSiblingIndex(_siblingIndex - 1);
        createObj.gameObject.SetActive(true);
        createObj.GetComponentInChildren<Text>().text = bandContent.bandContents;
        _bandColliderList.Add(createObj.GetComponent<BoxCollider2D>());

        // Index 1 means the heading is the first child after title 0, which is then hidden.
        if (createObj.transform.GetSiblingIndex() == 1 && _titles[0].gameObject.activeSelf)
        {
            _titles[0].gameObject.SetActive(false);
        }

        // Accounts for the extra child, keeping the next group after this heading's group.
        _siblingIndex++;
    }

    void SplitContentList(OrganizationLessonListResponse.ContentCase contentCase, List<OrganizationLessonListResponse.ContentList> contentList, List<int> bandIndex)
    {
        var i = 0;
        var count = 0;
        for (var j = 0; j < bandIndex.Count; j++)
        {
            // With the first band at 0, the opening slice runs up to the second band; [0,3] with 7
            // items gives slices 0–2, then 3–6 from the branch below.
            if (bandIndex[j] == 0 && bandIndex.Count > 1)
            {
                count = bandIndex[j + 1];
            }
            else if (bandIndex.Count == 1 || bandIndex[0] != 0)
            {
                // When the first band start is not 0, each slice ends before the next band start,
                // the first holding the items before it. The block below then adds the remaining
                // items. With [2] and 5 items, the slices are 0–1 and 2–4; with [2,5] and 8, 0–1,
                // 2–4 and 5–7.
                count = bandIndex[j] - i;
            }
            else
            {
                // Later bands in the starting-at-zero case each run to the next band, and the last
                // to the end of the list.
                if (j + 1 < bandIndex.Count)
                {
                    count = bandIndex[j + 1] - bandIndex[j];
                }
                else
                {
                    count = contentList.Count - bandIndex[j];
                }
            }

            var _list = contentList.GetRange(i, count);
            _splitList.Add(_list);
            i += count;
        }

        // Only a leading slice before a nonzero first band leaves the last band's items unread, so
        // they are appended here as one more slice.
        if (bandIndex[0] != 0 && _splitList.Count != bandIndex.Count + 1)
        {
            count = contentList.Count - bandIndex[bandIndex.Count - 1];

            var _list = contentList.GetRange(i, count);
            _splitList.Add(_list);
        }
    }
}
