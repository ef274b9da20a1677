/*
 * Fills one row of a lesson list with a content's title, medals, stage labels and high-score
 * badge, and routes a tap on the row to the next screen. SetInfoUpdateContents fills a row from a
 * lesson's own list. The SetInfo coroutine fills a numbered row from medal history and, for a
 * grouped variation entry, picks the best history among its variants. Both end by wiring the
 * button to NextContents, which stores the content in PlayData and then either loads the portal
 * scene or hands a variation group back through the caller's callback. SetInfo raises a resize
 * flag after yielding one frame, and Update then resizes the panel to fit the title.
 */
using System.Collections;
using System.Linq;
using Project.Common;
using static Project.Common.WebApiManager;
using UnityEngine;
using UnityEngine.UI;

public class StudyHomeLessonListContent : MonoBehaviour {
    [SerializeField]
    private Text         _title;
    [SerializeField]
    private Text         _subTitle;
    [SerializeField]
    private Text         _number;
    [SerializeField]
    private Image[]      _medals;
    [SerializeField]
    private Image[]      _lptImages;
    [SerializeField]
    private Text[]       _lptTexts;
    [SerializeField]
    private Image        _highScorelptImage;
    [SerializeField]
    private Text         _highScorelptText;
    [SerializeField]
    private Text         _highScoreText;
    [SerializeField]
    private Image        _highScoreImage;
    [SerializeField]
    private GameObject   _new;
    [SerializeField]
    private GameObject   _count;
    [SerializeField]
    private GameObject   _medalGroup;
    [SerializeField]
    private GameObject   _lptGroup;
    [SerializeField]
    private GameObject   _cover;
    [SerializeField]
    private GameObject   _continuation;
    [SerializeField]
    private Button       _btn;
    [SerializeField]
    private Sprite[]     _medaleSprites;
    [SerializeField]
    private Sprite[]     _highScoreMedalSprites;
    [SerializeField]
    private Sprite       _checkMarkOff;
    [SerializeField]
    private Sprite       _checkMarkOn;
    /// <summary>
    /// Panel height and title height the layout was built for; Update adds any extra title height
    /// on top of the panel height.
    /// </summary>
    private readonly float _basePanelSize         = 144f;
    private readonly float _baseTextSize          = 46f;
    private readonly int   _highScoreLptFontSize  = 12;
    private readonly int   _highScoreFontSize     = 16;
    /// <summary>
    /// Title Y positions: the first is used for every row SetInfo fills, the second for an AI talk
    /// row that has history.
    /// </summary>
    private readonly float _existingContentTitlePosY = -22f;
    private readonly float _aiTalkTitlePosY   = -46f;
    /// <summary>
    /// Content ID from the last SetInfo or SetInfoUpdateContents call, read back through
    /// GetContentsId.
    /// </summary>
    private int            contentsId;
    /// <summary>
    /// Raised at the end of SetInfo, after its one-frame yield, and cleared by Update once the
    /// panel is resized.
    /// </summary>
    private bool           _isResize              = false;

    /// <summary>
    /// Resizes once each time the flag is raised: panel height becomes the base panel height plus
    /// how far the title's height exceeds the base text size. For example, a title 92 high gives
    /// 144 + (92 - 46) = 190, and a title shorter than 46 shrinks the panel below 144.
    /// </summary>
    private void Update() {
        if (_isResize) {
            RectTransform baseTF  = _title.transform as RectTransform;
            RectTransform panelTF = transform as RectTransform;
            var tSize             = baseTF.sizeDelta;
            var pSize             = panelTF.sizeDelta;
            var sizeDis           = (tSize.y - _baseTextSize);
            pSize.y               = _basePanelSize + sizeDis;
            panelTF.sizeDelta     = pSize;
            _isResize             = false;
        }
    }

    /// <summary>
    /// レッスンリストからのデータ
    /// </summary>
    /// <param name="data"></param>
    /// <param name="id"></param>
    public void SetInfoUpdateContents(
        OrganizationLessonListResponse.ContentList data,
        int                                        id,
        OrganizationLessonListResponse.LessonList  list,
        System.Action<string, System.Collections
            .Generic.List<OrganizationLessonListResponse.
                VariationContentList>, System.Collections.Generic.List<OrganizationLessonListResponse.
                                                                           MedalHistoryList>>
            onClick) {
        // Unlike SetInfo, this fills the sub-title from the lesson, shows the new mark, and leaves
        // the number, history badges and size untouched; the id argument is not read.
        contentsId = data.contentID;
        _title.text    = data.title;
        _subTitle.text = list.title;

        _new.SetActive(true);
        // Each medal slot takes the content's medal value at the same index, or 0 when medals is
        // null or shorter than the slot count, and that value picks the sprite.
        for (int i = 0; i < _medals.Length; i++) {
            int medalNum = 0;
            if (data.medals is not null && data.medals.Count > i) {
                medalNum = data.medals[i];
            }

            //バッチ表示変更
            _medals[i].sprite = i < _medaleSprites.Length ? _medaleSprites[medalNum] : _medaleSprites[0];
        }

        // An AI talk row is covered when the remaining and extra ticket counts are both 0; every
        // other case is uncovered. SetInfo applies the same rule at its end.
        if (data.contentCase == (int)OrganizationLessonListResponse.ContentCase.AITALK) {
            _cover.SetActive(PlayData.Instance.remainingTicket == 0 && PlayData.Instance.exTicket == 0);
        } else {
            _cover.SetActive(false);
        }

        // The cover is checked when the row is tapped, not here, so a tap does nothing while the
        // cover is shown. The lesson is stored in PlayData before moving on. Each call adds
        // another listener without removing earlier ones.
        _btn.onClick.AddListener(() => {
                                     if (_cover.activeSelf) return;
                                     PlayData.Instance.isOrganizationLessonLists = list;
                                     NextContents(data, list.medalHistoryList, onClick);
                                 });
    }

    /// <summary>
    /// Coroutine that fills the row, yields one frame, then raises the resize flag, so it must run
    /// through StartCoroutine for the flag to be set. medalhist is iterated for every case and must
    /// not be null. isNext shows the continuation mark; isClear is not read.
    /// </summary>
    public IEnumerator SetInfo(
        OrganizationLessonListResponse.ContentList                 data,
        System.Collections.Generic.List<OrganizationLessonListResponse.MedalHistoryList> medalhist,
        int                                                        id,
        System.Action<string, System.Collections
            .Generic.List<OrganizationLessonListResponse.
                VariationContentList>, System.Collections.Generic.List<OrganizationLessonListResponse.
                                                                           MedalHistoryList>>
            onClick,
        bool isNext,
        bool isClear) {
        contentsId     = data.contentID;
        // D2 pads to two digits, so content number 7 shows as 07.
        _number.text   = data.contentNo.ToString("D2");
        _title.text    = data.title;
        _new.SetActive(false);
        _continuation.SetActive(isNext);

        //もし＊や?じゃなくだったらタイトルの位置を下に置く
        if (!_new.activeInHierarchy) {
            _title.gameObject.transform.localPosition = new Vector3(_title.gameObject.transform.localPosition.x, _existingContentTitlePosY, _title.gameObject.transform.localPosition.z);
        }

        //クリア済みのコンテンツの場合
        foreach (OrganizationLessonListResponse.MedalHistoryList viewInfo in medalhist) {
            if (viewInfo.contentID == data.contentID) {
                //AIトークならメダル獲得数とハイスコアを表示しない
                if (data.contentCase == (int)OrganizationLessonListResponse.ContentCase.    AITALK) {
                    _count.gameObject.SetActive(false);
                    _medalGroup.gameObject.SetActive(false);
                    _highScoreText.gameObject.SetActive(false);
                    _highScoreImage.gameObject.SetActive(false);
                    _title.gameObject.transform.localPosition = new Vector3(_title.gameObject.transform.localPosition.x, _aiTalkTitlePosY, _title.gameObject.transform.localPosition.z);
                    break;
                }

                // HigtScore indexes the high-score sprites directly, so it must lie within that
                // array.
                _highScoreImage.sprite = _highScoreMedalSprites[viewInfo.HigtScore];
                //バッチ表示変更
                for (int j = 0; j < _lptImages.Length; j++) {
                    _lptImages[j].gameObject.SetActive(false);
                }

                // With no stage history, the stage group and the high-score stage badge are hidden
                // and the high-score text keeps its larger font.
                if (viewInfo.historyLPT.Count() == 0) {
                    _lptGroup.SetActive(false);
                    _highScorelptImage.gameObject.SetActive(false);
                    _highScoreText.fontSize = _highScoreFontSize;
                }

                // Medal slots follow data.medals here, so it must not be longer than the medal,
                // stage image or stage text arrays. A medal of 0 keeps its slot's stage label
                // hidden, and for other content cases only the sprites change.
                for (int x = 0; x < data.medals.Count(); x++) {
                    _medals[x].sprite = _medaleSprites[data.medals[x]];
                    if (data.medals[x] == 0) {
                        continue;
                    }

                    if (data.contentCase == (int)OrganizationLessonListResponse.
                        ContentCase.              LIGHTNING ||
                        data.contentCase == (int)OrganizationLessonListResponse.
                        ContentCase.              SENTENCESCRAMBLE) {
                        _highScoreText.fontSize = _highScoreLptFontSize;

                        _lptImages[x].gameObject.SetActive(true);
                        // The stage label at index x reads historyLPT at the same index, so the
                        // history needs an entry at every index where the medal is nonzero.
                        _lptTexts[x].text = GetLPTText(viewInfo.historyLPT[x]);

                        _highScorelptImage.gameObject.SetActive(true);
                        _highScorelptText.text = GetLPTText(viewInfo.HigtScoreLPT);
                    }
                }
                break;
            }
        }

        //メダルハイスコア更新
        //単体コンテンツはそのままだから、可変コンテンツのみ更新
        if (data.contentID == 0 && data.contentCase == (int)OrganizationLessonListResponse.ContentCase.VARIATION) {
            var variationList = new System.Collections.Generic.List<
                OrganizationLessonListResponse.VariationContentList>();
            // Keeps the first variant of each content ID, in list order, so repeated IDs do not
            // count twice.
            for (int i = 0; i < data.variationContentLists.Count; i++) {
                //同一のコンテンツでなければ
                if (!variationList.Any(x => x.contentID == data.variationContentLists[i].contentID)) {
                    variationList.Add(data.variationContentLists[i]);
                }
            }

            //同じ可変の中で最も良いメダルの色のIDを探す

            if (variationList.Count == 1) {
                //同一IDのログだけなのでそのまま表示
                foreach (var viewInfo in medalhist) {
                    // With exactly one distinct variant, each history entry with that ID redraws
                    // the badge, medals and stage labels from that entry.
                    if (variationList[0].contentID == viewInfo.contentID) {
                        _highScoreImage.sprite = _highScoreMedalSprites[viewInfo.HigtScore];
                        //バッチ表示変更
                        for (int j = 0; j < _lptImages.Length; j++) {
                            _lptImages[j].gameObject.SetActive(false);
                        }

                        // Medals come from the variant and stage labels from the history entry at
                        // the same index; a medal of 0 leaves its label hidden.
                        for (int x = 0; x < variationList[0].medals.Count();x++) {
                            _medals[x].sprite = _medaleSprites[variationList[0].medals[x]];
                            if (variationList[0].medals[x] == 0) {
                                continue;
                            }

                            _lptImages[x].gameObject.SetActive(true);
                            _lptTexts[x].text = GetLPTText(viewInfo.historyLPT[x]);
                        }

                        // A nonzero best stage shows the high-score stage badge with the smaller
                        // font; otherwise that badge keeps whatever state it already had.
                        if (viewInfo.HigtScoreLPT != 0) {
                            _highScoreText.fontSize = _highScoreLptFontSize;
                            _highScorelptImage.gameObject.SetActive(true);
                            _highScorelptText.text = GetLPTText(viewInfo.HigtScoreLPT);
                        }
                    }
                }
            } else {
                // With zero or several distinct variants, one best history is picked for the
                // group: 4 is the starting score to beat, and ID 0 marks that nothing has been
                // chosen.
                int viewContentId     = 0;
                int viewHigtScore     = 4;
                int viewHigtScoreLPT  = 0;

                // Only histories whose ID starts with "621" and that belong to this group's variants
                // are compared.
                var viewHistories = medalhist.Where(x => x.contentID.ToString().StartsWith("621") &&
                                                         variationList.Any(v => v.contentID == x.contentID)).ToList();

                // Ranking rules: a nonzero score lower than the current one wins; on an equal
                // score, a higher stage wins; on equal score and stage, the lower content ID wins.
                // Example with A (score 2, stage 1), B (score 2, stage 3) and C (score 1, stage 0)
                // in that order: A is taken, B replaces it on stage, C replaces B on score, so C
                // is shown.
                foreach (var viewHistory in viewHistories) {
                    if (viewHistory.HigtScore                                                                   < viewHigtScore &&
                        viewHistory.HigtScore                                                                   != 0) {
                        viewHigtScore = viewHistory.HigtScore;
                        viewHigtScoreLPT = viewHistory.HigtScoreLPT;
                        viewContentId = viewHistory.contentID;
                    }
                    else if (viewHistory.HigtScore                        == viewHigtScore) {
                        //一番上のLPTの数より大きければ更新
                        if (viewHistory.HigtScoreLPT > viewHigtScoreLPT) {
                            viewHigtScore = viewHistory.HigtScore;
                            viewHigtScoreLPT = viewHistory.HigtScoreLPT;
                            viewContentId = viewHistory.contentID;
                        }
                        else if (viewHistory.HigtScoreLPT == viewHigtScoreLPT &&
                                 viewHistory.contentID < viewContentId) {
                            viewHigtScore = viewHistory.HigtScore;
                            viewHigtScoreLPT = viewHistory.HigtScoreLPT;
                            viewContentId = viewHistory.contentID;
                        }
                    }
                }

                // A chosen history sets the badge from its score and, when its stage is nonzero,
                // also shows the stage badge with the smaller font.
                if (viewContentId != 0) {
                    //アイコン反映
                    _highScoreImage.sprite = _highScoreMedalSprites[viewHigtScore];

                    if (viewHigtScoreLPT != 0) {
                        _highScoreText.fontSize = _highScoreLptFontSize;
                        _highScorelptImage.gameObject.SetActive(true);
                        _highScorelptText.text = GetLPTText(viewHigtScoreLPT);
                    } else {
                        _highScorelptImage.gameObject.SetActive(false);
                    }

                    // viewContentId comes from a history of this group's variants, so viewIndex
                    // is found.
                    int viewIndex = variationList.
                                    FindIndex(x => x.contentID == viewContentId);

                    // Finds the first history with the chosen ID; its stage list fills the labels
                    // below.
                    int viewMedalIndex = medalhist.
                                         FindIndex(x => x.contentID == viewContentId);
                    //バッチ表示変更
                    for (int j = 0; j < _lptImages.Length; j++) {
                        _lptImages[j].gameObject.SetActive(false);
                    }
                    // Same medal and label fill as the single-variant case, with medals taken from
                    // the chosen variant.
                    for (int x = 0; x < variationList[viewIndex].medals.Count(); x++) {
                        _medals[x].sprite = _medaleSprites[variationList[viewIndex].medals[x]];
                        if (variationList[viewIndex].medals[x] == 0) {
                            continue;
                        }

                        _lptImages[x].gameObject.SetActive(true);
                        _lptTexts[x].text = GetLPTText(medalhist[viewMedalIndex].historyLPT[x]);
                    }


                } else {
                    // Nothing was chosen, so the badge and medal sprites reset to index 0 and all
                    // stage badges and labels are hidden. This loop runs over the stage-image
                    // count, so the medal array must be at least that long.
                    _highScoreImage.sprite = _highScoreMedalSprites[0];
                    _highScorelptImage.gameObject.SetActive(false);
                    for (int j = 0; j < _lptImages.Length; j++) {
                        _lptImages[j].gameObject.SetActive(false);
                        _medals[j].sprite = _medaleSprites[0];
                    }
                }
            }
        }

        if (data.contentCase == (int)OrganizationLessonListResponse.ContentCase.AITALK) {
            _cover.SetActive(PlayData.Instance.remainingTicket == 0 && PlayData.Instance.exTicket == 0);
        } else {
            _cover.SetActive(false);
        }

        // Passes the whole history list on; unlike SetInfoUpdateContents, it does not store a
        // lesson in PlayData.
        _btn.onClick.AddListener(() => {
                                     if (_cover.activeSelf) return;
                                     NextContents(data, medalhist, onClick);
                                 });
        // Waiting one frame before raising the flag makes Update read the title size on a later
        // frame.
        yield return null;
        _isResize = true;
    }

    /// <summary>
    /// 続きがあるかどうか返す
    /// </summary>
    /// <returns></returns>
    public bool IsNext() {
        // Reports the continuation mark set from isNext in SetInfo; SetInfoUpdateContents does not
        // change it.
        return _continuation.activeSelf;
    }

    public int GetContentsId {
        get => contentsId;
    }

    public float GetHeight() {
        // Current panel height, which reflects the resize only after Update has run.
        return (transform as RectTransform).sizeDelta.y;
    }

    private void NextContents(OrganizationLessonListResponse.ContentList data,
        System.Collections.Generic.List<OrganizationLessonListResponse.MedalHistoryList> medalList ,
        System.Action<string, System.Collections
        .Generic.List<OrganizationLessonListResponse.
            VariationContentList>, System.Collections.Generic.List<OrganizationLessonListResponse.
                                                                       MedalHistoryList>>
            onClick)
    {
        // Stores the content as the game to play first, then branches on the case PlayData derives
        // from it. Each listed case loads the portal scene with a loading transition, except a
        // variation with content ID 0, which passes its title, variants and the medal list to
        // onClick if one was given. A case that is not listed does nothing.
        PlayData.Instance.SetPlayGameInfoSolvitra(data);
        switch (PlayData.Instance.PlayGameInfo.isOrgCase) {
            case OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
                SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading);
                break;
            case OrganizationLessonListResponse.ContentCase.PRACTICE:
                SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading);
                break;
            case OrganizationLessonListResponse.ContentCase.VARIATION:
                if (data.contentID == 0) { onClick?.Invoke(data.title, data.variationContentLists, medalList); }
                else { SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading); }
                break;
            case OrganizationLessonListResponse.ContentCase.LIGHTNING:
                SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading);
                break;
            case OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE:
                SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading);
                break;
            case OrganizationLessonListResponse.ContentCase.AITALK:
                SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading);
                break;
        }
    }

    private string GetLPTText(int lpt) {
        // Stage values 1 to 3 map to a label; any other value, 0 included, gives an empty label.
        switch ( lpt ) {
            case 1:
                return "LEARN";
            case 2:
                return "PRACTICE";
            case 3:
                return "TRY";
            default:
                return "";
        }
    }
}
