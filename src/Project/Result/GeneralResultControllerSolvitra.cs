/*
 * Builds the result screen shown after a lesson item. Start reads the finished play from PlayData,
 * picks which page to show (talk log, grammar, vocabulary or summary), fills the medal,
 * evaluation, achievement rate and answer counts, and wires the buttons. Most widgets come in
 * pairs: a static copy and an animated copy, written with the same values. CallAPI then fades out,
 * fills the recommendation list and fades back in. Close or Next runs ChangePage, which swaps the
 * feature page for the summary page and plays its animation. From the summary page the buttons
 * lead to the next lesson, a retry or the study home scene, and NextLesson, ChangeScene and
 * ChangeTopScene first call CheckContents to rewrite the shared PlayGameInfo.smallItem.id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Project.Common;
using UnityEngine;
using UnityEngine.UI;
using ContentList = Project.Common.WebApiManager.OrganizationLessonListResponse.ContentList;
using VariationContentList = Project.Common.WebApiManager.OrganizationLessonListResponse.VariationContentList;
using Project.Result;

namespace Project.Result
{
    public class GeneralResultControllerSolvitra : MonoBehaviour
    {
        /// <summary>
        /// Pages are indexed by the PageType value cast to int: 0 Talk, 1 Grammar, 2 Vocabulary, 3
        /// Result. The array order in the inspector must match that enum, because Start and
        /// ChangePage pick pages only by that cast.
        /// </summary>
        [SerializeField] private GameObject[] _pageObjs;
        [SerializeField] private Animation _animation;
        [SerializeField] private Text _title;
        [SerializeField] private Button _closeBtn;
        [SerializeField] private Button _nextBtn;
        [SerializeField] private Button _nextLessonBtn;
        [SerializeField] private Button _lessonListBtn;
        [SerializeField] private Button _retryBtn;
        [SerializeField] private Image _panel;
        [SerializeField] private Image _panel2;
        [SerializeField] private Image _medal;
        [SerializeField] private Image _animMedal;
        [SerializeField] private Text _achievementRate;
        [SerializeField] private Text _animAchievementRate;
        [SerializeField] private Image _evaluation;
        [SerializeField] private Image _animEvaluation;
        [SerializeField] private Text _evaluationText;
        [SerializeField] private Text _animEvaluationText;
        [SerializeField] private Text _answerText;
        [SerializeField] private Text _animAnswerText;
        [SerializeField] private Text _answerTotalText;
        [SerializeField] private Text _animAnswerTotalText;
        [SerializeField] private RectTransform _answerAfterTextRect;
        [SerializeField] private RectTransform _animAnswerAfterTextRect;
        [SerializeField] private GameObject _evaluationConentBG;
        /// <summary>
        /// Entries are shown only for ROLEPLAYING, PRACTICE and VARIATION plays and hidden for
        /// every other case in Start.
        /// </summary>
        [SerializeField] private TalkEvaluationContent[] _talkEvaluationContents;
        [SerializeField] private Transform _recommendationRoot;
        [SerializeField] private RecommendationContent _recommendationContent;
        [SerializeField] private Text _recommendationText;
        [SerializeField] private Image _clearFillter;

        /// <summary>
        /// Indexed by the IconType value cast to int, so this array's order must follow the
        /// IconType declaration.
        /// </summary>
        [SerializeField] private Sprite[] _iconSprites;
        /// <summary>
        /// Indexes used by SetEvaluation: 4 for the best result, 2 and 1 for the middle grades, 0
        /// for the retry message and 3 for the no-attempt message.
        /// </summary>
        [SerializeField] private Sprite[] _evaluationSprites;
        /// <summary>
        /// Indexed by MedalType cast to int: 0 None, 1 Bronze, 2 Silver, 3 Gold.
        /// </summary>
        [SerializeField] private Sprite[] _medalSprites;
        [SerializeField] private GameObject _completeObj;
        [SerializeField] private GameObject _animCompleteObj;
        
        /// <summary>
        /// Cached in Start before SetEvaluation runs, because SetEvaluation reads medal and
        /// talkEval from this copy and not from PlayData.
        /// </summary>
        private StudyEnd _studyEnd;
        /// <summary>
        /// Start replaces this from the play case, and ChangePage sets it to Result once the
        /// summary page is shown. A second ChangePage call then goes to the top scene.
        /// </summary>
        private PageType _nowPageType = PageType.Result;
        private List<RecommendationContent> _recommendationContentList = new List<RecommendationContent>();
        private List<ContentList> _recommendationList = new List<ContentList>();
        /// <summary>
        /// True when the finished item is the last lesson entry or a VARIATION play. After
        /// ChangePage it shows the lesson list button in place of the next lesson button.
        /// </summary>
        bool _isLastContents =false;
        private SolvitraAITalkMainController m_aiController;
        // 基準位置
        readonly Vector3 _medalCenterPos= new Vector3(176,-100,0); 
        readonly Vector3 _medalTalkPos= new Vector3(176,-32,0);  
        readonly Vector3 _medalContentPos = new Vector3(176,-96,0);
        /// <summary>
        /// Applied in Start only when the talk evaluation block is visible, to place the
        /// recommendation caption and list below that block.
        /// </summary>
        readonly Vector3 _recommendTextPos = new Vector3(32,-1012,0);
        readonly Vector3 _recommendContentPos = new Vector3(0,-1028,0);
        
        /// <summary>
        /// Members are used as indexes into _iconSprites by GetIcon and CallAPI, so reordering them
        /// changes which icon each recommendation shows.
        /// </summary>
        private enum IconType
        {
            Grammar,
            Vocabulary,
            Practice,
            Variation,
            AITalk,
        }

        /// <summary>
        /// The numeric value of each member is the index of its page in _pageObjs; Result must stay
        /// at 3 to match the hard-coded _pageObjs[3] in ChangePage.
        /// </summary>
        private enum PageType
        {
            Talk,
            Grammar,
            Vocabulary,
            Result,
        }
        
        private enum TalkEvaluation
        {
            Pronunciation,
            Impression,
            Fluent
        }

        /// <summary>
        /// Cast to int to index _medalSprites, so None through Gold map to 0 through 3.
        /// </summary>
        private enum MedalType
        {
            None,
            Bronze,
            Silver,
            Gold,
        }

        /// <summary>
        /// The order matters here: StudyEnd and _isLastContents are read first, the page and
        /// widgets are set from the play case, and SetEvaluation runs before SetAnswerRate. Both
        /// methods move the same text objects, so the order decides the final positions. Button
        /// listeners are registered only once, and CallAPI is started last.
        /// </summary>
        private void Start()
        {
            // マルチタッチを禁止する
            Input.multiTouchEnabled = false;

            _studyEnd = PlayData.Instance.StudyEnd;
            // Worked out once here; IsNextOrListButton calls Last() on the lesson list, which
            // throws InvalidOperationException if no entry has lpt 0 or 1.
            _isLastContents = IsNextOrListButton();
           
            //AudioSourceを追加
            AudioSource source = gameObject.AddComponent<AudioSource>();

            // For the three talk-practice cases a scenario is loaded by the play id as a string,
            // for example id 42 loads "42". The manager instance is not kept after the block.
            WebApiManager.OrganizationLessonListResponse.ContentCase playCase =
                PlayData.Instance.PlayGameInfo.isOrgCase;
            switch (playCase)
            {
                case WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
                case WebApiManager.OrganizationLessonListResponse.ContentCase.PRACTICE:
                case WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION:
                    {
                        SolvitraScenarioManager mSolvitraScenarioManager = new SolvitraScenarioManager();
                        int playGameId = PlayData.Instance.PlayGameId;
                        mSolvitraScenarioManager.LoadScenario(playGameId.ToString());
                        break;
                    }
                default:
                    break;
            }
            
            // PlayCaseによって、タイトルを変更
            _title.text =
                (PlayData.Instance.PlayGameInfo.isOrgCase) switch
                {
                    WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING => "振り返り",
                    WebApiManager.OrganizationLessonListResponse.ContentCase.PRACTICE => "振り返り",
                    WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION => "振り返り",
                    WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK => "振り返り",
                    WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE => "結果",
                    WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING => "結果",
                    _ => "結果"
                };

            // Maps the play case to a page: AITALK, ROLEPLAYING, PRACTICE and VARIATION use the
            // talk page, SENTENCESCRAMBLE uses grammar and LIGHTNING uses vocabulary. Any other
            // case goes straight to the summary page.
            _nowPageType = PlayData.Instance.PlayGameInfo.isOrgCase switch
            {
                WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK => PageType.Talk,
                WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE => PageType.Grammar,
                WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING => PageType.Vocabulary,
                WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING => PageType.Talk,
                WebApiManager.OrganizationLessonListResponse.ContentCase.PRACTICE => PageType.Talk,
                WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION => PageType.Talk,
                _ => PageType.Result
            };

            // 機能ごとに専用のページ
            for (int i = 0; i < _pageObjs.Length; i++)
            {
                // Exactly one page is active afterwards. For example, LIGHTNING gives Vocabulary
                // (2), so only _pageObjs[2] stays on.
                _pageObjs[i].SetActive(_nowPageType == (PageType) i);
            }
            
            // ログリストをセット
            if (_nowPageType == PageType.Talk)
            {
                // The log control is looked up under page 0, the talk page. If none exists the
                // talk log is simply not filled.
                SolvitraLogControl _log = _pageObjs[0].gameObject.GetComponentInChildren<SolvitraLogControl>();
                if (_log != null)
                {
                    _log.SetLogList(PlayData.Instance.m_talkLogList);
                }
            }
          
            // 会話評価
            bool isTalkEval = PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING
                              || PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.PRACTICE 
                              || PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION;
            
            // isTalkEval covers only ROLEPLAYING, PRACTICE and VARIATION, so AITALK shows the talk
            // page but not these evaluation entries.
            for (int i = 0; i < _talkEvaluationContents.Length; i++)
            {
                _talkEvaluationContents[i].gameObject.SetActive (isTalkEval);
            }
            
            //会話|練習系以外はこっちに入る
            if(!isTalkEval)
            {
                // With the evaluation background hidden, the top padding of the recommendation
                // container's layout group is set to 0 so the list moves up into the freed space.
                _evaluationConentBG.SetActive(false);
                _recommendationRoot.transform.parent.gameObject.GetComponent<VerticalLayoutGroup>().padding.top = 0;
            }
            else
            {
                (_recommendationText.transform as RectTransform).anchoredPosition =
                _recommendTextPos;
                (_recommendationRoot.gameObject.transform as RectTransform).anchoredPosition =
                    _recommendContentPos;
            }

            //達成度
            bool isAITalk = PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK;
            // Both branches pick index 3 (MedalType.Gold). SetEvaluation later replaces the sprite
            // for every medal or talkEval value it recognises.
            _medal.sprite = isAITalk ? _medalSprites[3] : _medalSprites[3];
            _animMedal.sprite = isAITalk ? _medalSprites[3] : _medalSprites[3];
            // AITALK starts at "100" and every other case starts blank; SetEvaluation or
            // SetAnswerRate writes the real figure afterwards.
            _achievementRate.text = isAITalk ? "100" : "";
            _animAchievementRate.text = isAITalk ? "100" : "";
            
            //AITalkかどうか
            if (isAITalk)
            {
                // For AITALK a completion marker replaces the numeric rate, so the rate texts are
                // hidden even though SetEvaluation still writes into them.
                _completeObj.SetActive(true);
                _animCompleteObj.SetActive(true);
                _achievementRate.gameObject.SetActive(false);
                _animAchievementRate.gameObject.SetActive(false);
            }

            //総合評価
            SetEvaluation();

            //正答率
            bool isShowAnswer =  PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE 
                                 || PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING;
            // The correct-answer count is visible only for SENTENCESCRAMBLE and LIGHTNING.
            _answerText.gameObject.SetActive(isShowAnswer);
            _animAnswerText.gameObject.SetActive(isShowAnswer);
            
            // The counts and the rate are filled only when IsSolvitraFlag is set; otherwise the
            // answer texts stay visible with whatever text they already hold.
            if (PlayData.Instance.IsSolvitraFlag && isShowAnswer)
            {
                SetAnswerRate();
            }

            // 各ボタンのイベントを登録
            _nextBtn.gameObject.SetActive(_nowPageType != PageType.Result);
            // Feature pages show only Next; when the play starts on the summary page, Next lesson,
            // Retry and Lesson list are shown at once.
            _nextLessonBtn.gameObject.SetActive(_nowPageType == PageType.Result);
            _retryBtn.gameObject.SetActive(_nowPageType == PageType.Result);
            _lessonListBtn.gameObject.SetActive(_nowPageType == PageType.Result);

            // Close and Next share ChangePage. On the summary page ChangePage goes straight to
            // ChangeTopScene, so Close acts as a return to the study home.
            _closeBtn.onClick.AddListener(() => { StartCoroutine(ChangePage()); });
            _nextBtn.onClick.AddListener(() => { StartCoroutine(ChangePage()); });
            _nextLessonBtn.onClick.AddListener(() =>
            {
                StartCoroutine(NextLesson());
            });
            _retryBtn.onClick.AddListener(() =>
            {
                    StartCoroutine(Retry());
            });
            // Unlike the other buttons, this one calls the method directly without a coroutine.
            _lessonListBtn.onClick.AddListener(ChangeTopScene);
           
            // 下部のボタン　ON　OFF
            _closeBtn.enabled = _nowPageType != PageType.Result;
            // The enabled flags gate clicks separately from the active flags set above; ChangePage
            // turns them off while its animation runs and then back on.
            _nextBtn.enabled = _nowPageType != PageType.Result;
            _nextLessonBtn.enabled = _nowPageType == PageType.Result;
            _retryBtn.enabled = _nowPageType == PageType.Result;
            _lessonListBtn.enabled = _nowPageType == PageType.Result;
            
            // Started last so the fade and the recommendation list run after all widgets above are
            // set.
            StartCoroutine(CallAPI());
        }

        /// <summary>
        /// Waits for the fade-out to finish, rebuilds the recommendation entries, shows or hides
        /// their container, and then waits for the fade-in. Each wait polls FadeManager.IsFade once
        /// per frame.
        /// </summary>
        private IEnumerator CallAPI()
        {
            // 画面を暗くして、読み込みが終わったらボタンを押せるようにする
            FadeManager.FadeOut();
            while (FadeManager.IsFade())
            {
                yield return null;
            }

            _recommendationList.Clear();
          

            // One entry is instantiated under _recommendationRoot for each item. The foreach
            // variable is a fresh copy per pass, so each click handler starts RecommendationLesson
            // with its own item.
            foreach (ContentList data in _recommendationList)
            {
                RecommendationContent content = Instantiate(_recommendationContent, _recommendationRoot);
                content.gameObject.SetActive(true);
                content.SetInfo(_iconSprites[(int) GetIcon(data.contentCase)], GetTitle(data.contentCase), data.title,
                    (() => { StartCoroutine(RecommendationLesson(data, 0)); }));
            }

            // The container (the root's parent) is hidden when the list is empty, so an empty
            // heading never shows.
            _recommendationRoot.parent.gameObject.SetActive(_recommendationList.Count > 0);
            // 画面を明るくして、ボタンを押せるようにする
            FadeManager.FadeIn();
            while (FadeManager.IsFade())
            {
                yield return null;
            }
        }

        /// <summary>
        /// Moves from a feature page to the summary page and plays the result animation. When it is
        /// already on the summary page it leaves for the study home scene instead.
        /// </summary>
        private IEnumerator ChangePage()
        {
            if (_nowPageType == PageType.Talk)
            {
                // Live2Dモデルを破棄して、ダウンロードしたファイルも削除する
                ModelManager.AllUnLoadLive2DModel();
                Debug.Log("Live2Dモデル破棄完了");
            }

            // Clicks are blocked while the transition and animation run, so a second press cannot
            // start another ChangePage.
            _closeBtn.enabled = false;
            _nextBtn.enabled = false;
            _nextLessonBtn.enabled = false;
            _retryBtn.enabled = false;

            // ページ情報から判断して、一つ前のシーンに戻る
            if (_nowPageType == PageType.Result)
            {
                ChangeTopScene();
                yield break;
            }

            // 機能ごとに専用のページ
            _pageObjs[(int)_nowPageType].SetActive(false);
            _pageObjs[3].SetActive(true);
            _animation.Play();
            
            // ページ情報を更新
            _nowPageType = PageType.Result;
            // From here _nowPageType is Result, so Next is hidden and a later Close press takes
            // the branch above to the top scene.
            _title.text = "結果";
            _nextBtn.gameObject.SetActive(_nowPageType != PageType.Result);
            // Exactly one of Next lesson and Lesson list is shown, chosen by _isLastContents from
            // Start.
            _nextLessonBtn.gameObject.SetActive(!_isLastContents);
            _retryBtn.gameObject.SetActive(_nowPageType == PageType.Result);
            _lessonListBtn.gameObject.SetActive(_isLastContents);
            
            // アニメーションが終わるまで待つ
            yield return new WaitWhile(() => _animation.isPlaying);

            // The clear filter is hidden only after the animation has stopped playing.
            _clearFillter.gameObject.SetActive(false);

            // The enabled flags follow the same _isLastContents split as the visibility above.
            _closeBtn.enabled = true;
            _nextLessonBtn.enabled = !_isLastContents;
            _retryBtn.enabled = true;
            _lessonListBtn.enabled = _isLastContents;
            
            //音声ファイル削除
            AzureSpeechServiceManager.DeleteAITalkFiles();
        }

        /// <summary>
        /// Waits one frame, then reloads the portal scene for the same item through ChangeScene.
        /// </summary>
        private IEnumerator Retry()
        {
            yield return null;
            ChangeScene();
        }

        /// <summary>
        /// Finds the current item in the lesson list and starts the entry after it. When there is
        /// none, it returns to the study home scene.
        /// </summary>
        private IEnumerator NextLesson()
        {
            yield return null;
            // Runs first so that an extension content id is mapped back to its base contentID; the
            // lookup below only matches contentID values.
            CheckContents();

            // 次のコンテンツの位置を取得
            int index = PlayData.Instance.isOrganizationLessonLists.contens
                .Select((p, i) => new
                {
                    ID = p.contentID,
                    Index = i
                })
                .Where(p => p.ID == PlayData.Instance.PlayGameInfo.smallItem.id)
                .Last().Index + 1;
            
            // With current id 30 in the example, the index is 3 and Count is 3, so this test fails
            // and ChangeTopScene runs.
            if (PlayData.Instance.isOrganizationLessonLists.contens.Count > index)
            {
                // The next entry becomes the play info before the scene loads, so the portal scene
                // reads the new item from PlayData.
                PlayData.Instance.SetPlayGameInfoSolvitra(
                    PlayData.Instance.isOrganizationLessonLists.contens[index]);

                // Every listed case loads the portal scene; only VARIATION does extra work. Any
                // other contentCase sets the play info but loads no scene.
                switch (PlayData.Instance.isOrganizationLessonLists.contens[index].contentCase)
                {
                    case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING:
                        SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading);
                        break;
                    case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE:
                        SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading);
                        break;
                    case (int) WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
                    case (int) WebApiManager.OrganizationLessonListResponse.ContentCase.PRACTICE:
                        SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading);
                        break;
                    case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION:
                        // For a VARIATION entry, the first variation item, when non-null,
                        // overrides the play info set just above.
                        if (PlayData.Instance.isOrganizationLessonLists.contens[index].variationContentLists[0] != null)
                        {
                            PlayData.Instance.SetPlayGameInfoSolvitraVariation(PlayData.Instance.isOrganizationLessonLists.contens[index].variationContentLists[0]);
                        }
                        SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading);
                        break;
                    case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK:
                        SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading);
                        break;
                    default:
                        break;
                }
                
                yield break;
            }

              ChangeTopScene();
        }

        /// <summary>
        /// Waits one frame, sets the chosen recommendation as the current play and opens the portal
        /// scene. It does not call CheckContents, and the index argument is not read.
        /// </summary>
        private IEnumerator RecommendationLesson(ContentList data, int index)
        {
            yield return null;

            PlayData.Instance.SetPlayGameInfoSolvitra(data);
            SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading);
        }

        /// <summary>
        /// Every arm of the switch, including the default, yields the portal scene, so a retry
        /// always reloads it. CheckContents runs first so the id refers to the base content.
        /// </summary>
        private void ChangeScene()
        {
            var sceneName =
                (PlayData.Instance.PlayGameInfo.isOrgCase) switch
                {
                    WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING => SceneChanger.Scene.PortalModal,
                    WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE => SceneChanger.Scene.PortalModal,
                    WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING => SceneChanger.Scene.PortalModal,
                    WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK => SceneChanger.Scene.PortalModal,
                    _ => SceneChanger.Scene.PortalModal
                };
            CheckContents();
            SceneChanger.LoadScene(sceneName, SceneChanger.TransType.Loading);
        }
        
        /// <summary>
        /// For PRACTICE, finds the lesson entry whose exContents equals the current id and replaces
        /// the id with that entry's contentID. For VARIATION it searches the variation lists of
        /// VARIATION entries in the same way. When nothing matches, or for other cases, the id is
        /// left unchanged. Example: the entry {contentID 20, exContents 25} with current id 25
        /// gives id 20.
        /// </summary>
        private void CheckContents()
        {
            if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.PRACTICE)
            {
                ContentList isTarget = PlayData.Instance.isOrganizationLessonLists.contens.FirstOrDefault(x => x.exContents == PlayData.Instance.PlayGameInfo.smallItem.id);
                if (isTarget != null)
                {
                    PlayData.Instance.PlayGameInfo.smallItem.id = isTarget.contentID;
                }
            }
            else if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION)
            {
                VariationContentList isTarget = PlayData.Instance.isOrganizationLessonLists.contens
                    .Where(x => x.contentCase == (int)WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION)
                    .SelectMany(x => x.variationContentLists)
                    .FirstOrDefault(x => x.exContents == PlayData.Instance.PlayGameInfo.smallItem.id);
                if (isTarget != null)
                {
                    PlayData.Instance.PlayGameInfo.smallItem.id = isTarget.contentID;
                }
            }
        }

        /// <summary>
        /// Unloads the asset bundle of the current item when it uses one, normalises the id, sets
        /// the page flags and loads the study home scene.
        /// </summary>
        private void ChangeTopScene()
        {
            // 現在のコンテンツが会話|発音練習の場合は、アセットバンドルを破棄
            if (IsMakeCheckVoiceBtn())
            {
                if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.READING)
                {
                    DataManager.Instance.UnLoadSpeachTrainingAssetBundleORG();
                }
                else
                {
                    DataManager.Instance.UnloadSayItAssetBundle();
                }
            }
            CheckContents();

            // 次に表示するページを設定して、ロビーに戻る
            PlayData.Instance.isPageTop = PlayData.Category.Non;
            PlayData.Instance.isPageTopORG = true;
            SceneChanger.LoadScene(SceneChanger.Scene.StudyHome, SceneChanger.TransType.Loading);
        }
        
        /// <summary>
        /// Returns false only for INTERVIEW and SENTENCESCRAMBLE and true for any other case,
        /// including unknown values.
        /// </summary>
        private bool IsMakeCheckVoiceBtn()
        {
            switch (PlayData.Instance.PlayGameInfo.isOrgCase)
            {
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW:
                case WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE:
                    return false;
                default:
                    return true;
            }
        }
        
        /// <summary>
        /// Decides whether the summary page offers the lesson list (true) or the next lesson
        /// (false).
        /// </summary>
        private bool IsNextOrListButton()
        {
            if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION)
            {
                // 応用ルートは常にレッスン一覧へ
                return true;
            }
            // Takes the last entry whose lpt is 0 or 1. Example: entries {id 10, lpt 0}, {id 20,
            // lpt 1}, {id 30, lpt 2} give entry 20. Current id 20, or that entry's exContents,
            // returns true, and id 10 returns false.
            ContentList list = PlayData.Instance.isOrganizationLessonLists.contens.Where( x=> x.lpt ==0 || x.lpt == 1).Last();
            //最後のコンテンツ または Practice or Variationの最後のコンテンツならtrue
            if (PlayData.Instance.PlayGameInfo.smallItem.id == list.contentID
                || PlayData.Instance.PlayGameInfo.smallItem.id == list.exContents
                )
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Picks evaluation sprite, message, medal and (for talk cases) the achievement rate text,
        /// writing each value to both the static and the animated widgets.
        /// </summary>
        private void SetEvaluation()
        {
            //センテンススクランブルの場合勲章評価を紐づける
            if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING
                || PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
            {

                // Values 1 to 4 map to Gold, Silver, Bronze and None. Any other value leaves the
                // sprites set in Start and leaves the evaluation image and text as they were.
                switch (_studyEnd.medal)
                {
                    //Gold
                    case 1:
                        _evaluation.sprite = _evaluationSprites[4];
                        _animEvaluation.sprite = _evaluationSprites[4];
                        _evaluationText.text = "バッチリですね！\n英会話、ぜひ楽しんでください！";
                        _animEvaluationText.text = "バッチリですね！\n英会話、ぜひ楽しんでください！";
                        _medal.sprite = _medalSprites[(int)MedalType.Gold];
                        _animMedal.sprite = _medalSprites[(int)MedalType.Gold];
                        break;
                    //Silver
                    case 2:
                        _evaluation.sprite = _evaluationSprites[2];
                        _animEvaluation.sprite = _evaluationSprites[2];
                        _evaluationText.text = "しっかり予習・復習できていますね。\n英会話ぜひ実践してみてください！";
                        _animEvaluationText.text = "しっかり予習・復習できていますね。\n英会話ぜひ実践してみてください！";
                        _medal.sprite = _medalSprites[(int)MedalType.Silver];
                        _animMedal.sprite = _medalSprites[(int)MedalType.Silver];
                        break;
                    //Bronze
                    case 3:
                        _evaluation.sprite = _evaluationSprites[1];
                        _animEvaluation.sprite = _evaluationSprites[1];
                        _evaluationText.text = "その調子です！\nさらなるレベルアップを目指しましょう！";
                        _animEvaluationText.text = "その調子です！\nさらなるレベルアップを目指しましょう！";
                        _medal.sprite = _medalSprites[(int)MedalType.Bronze];
                        _animMedal.sprite = _medalSprites[(int)MedalType.Bronze];
                        break;
                    //残念賞
                    case 4:
                        _evaluation.sprite = _evaluationSprites[0];
                        _animEvaluation.sprite = _evaluationSprites[0];
                        _evaluationText.text = "練習あるのみです！\nぜひもう一度チャレンジしてみてください！";
                        _animEvaluationText.text = "練習あるのみです！\nぜひもう一度チャレンジしてみてください！";
                        _medal.sprite = _medalSprites[(int)MedalType.None];
                        _animMedal.sprite = _medalSprites[(int)MedalType.None];
                        break;
                }

                _medal.enabled = true;
                _animMedal.enabled = true;

                // SetAnswerRate moves the rate texts for these two cases, so returning here keeps
                // the shift below from being added a second time.
                return; // この後の評価方式とは違うので、ここで返す
            }

            //勲章評価をネットワークに飛ばしていないので、AIトーク・会話練習からの表示は達成度からの紐づけにする。
            switch (_studyEnd.talkEval)
            {
                // 完璧｜GOLD
                case 1:
                    _evaluation.sprite = _evaluationSprites[4];
                    _animEvaluation.sprite = _evaluationSprites[4];
                    _evaluationText.text = "バッチリですね！\n英会話、ぜひ楽しんでください！";
                    _animEvaluationText.text = "バッチリですね！\n英会話、ぜひ楽しんでください！";
                    _medal.sprite = _medalSprites[(int)MedalType.Gold];
                    _animMedal.sprite = _medalSprites[(int)MedalType.Gold];
                    _achievementRate.text = "100";
                    _animAchievementRate.text = "100";
                    break;
                // 復習推奨｜SILVER
                case 2:
                    _evaluation.sprite = _evaluationSprites[2];
                    _animEvaluation.sprite = _evaluationSprites[2];
                    _evaluationText.text = "しっかり予習・復習できていますね。\n英会話ぜひ実践してみてください！";
                    _animEvaluationText.text = "しっかり予習・復習できていますね。\n英会話ぜひ実践してみてください！";
                    _medal.sprite = _medalSprites[(int)MedalType.Silver];
                    _animMedal.sprite = _medalSprites[(int)MedalType.Silver];
                    _achievementRate.text = "75";
                    _animAchievementRate.text = "75";
                    break;
                // 中｜Bronze
                case 3:
                    _evaluation.sprite = _evaluationSprites[1];
                    _animEvaluation.sprite = _evaluationSprites[1];
                    _evaluationText.text = "その調子です!\nさらなるレベルアップを目指しましょう！";
                    _animEvaluationText.text = "その調子です!\nさらなるレベルアップを目指しましょう！";
                    _medal.sprite = _medalSprites[(int)MedalType.Bronze];
                    _animMedal.sprite = _medalSprites[(int)MedalType.Bronze];
                    _achievementRate.text = "50";
                    _animAchievementRate.text = "50";
                    break;
                // 音声認識率が大
                case 4:
                        // 録音した回数の総数が0だったら特殊評価にする
                    if (PlayData.Instance.SpeechCount > 0)
                    {
                        // 復習を促す
                        _evaluation.sprite = _evaluationSprites[0];
                        _animEvaluation.sprite = _evaluationSprites[0];
                        _evaluationText.text = "練習あるのみです！\nぜひもう一度チャレンジしてみてください！";
                        _animEvaluationText.text = "練習あるのみです！\nぜひもう一度チャレンジしてみてください！";
                        _medal.sprite = _medalSprites[(int)MedalType.None];
                        _animMedal.sprite = _medalSprites[(int)MedalType.None];
                        _achievementRate.text = "25";
                        _animAchievementRate.text = "25";
                    }
                    // 0の時はおまけ評価
                    else
                    {
                        // おまけ評価
                        _evaluation.sprite = _evaluationSprites[3];
                        _animEvaluation.sprite = _evaluationSprites[3];
                        _evaluationText.text = "ナイストライ！\nどんどんチャレンジしていきましょう！";
                        _animEvaluationText.text = "ナイストライ！\nどんどんチャレンジしていきましょう！";
                        _medal.sprite = _medalSprites[(int)MedalType.None];
                        _animMedal.sprite = _medalSprites[(int)MedalType.None];
                        _achievementRate.text = "0";
                        _animAchievementRate.text = "0";
                    }
                    break;
                // Any talkEval outside 1 to 4 gives evaluation sprite 3, no medal and rate 0.
                default:
                    _evaluation.sprite = _evaluationSprites[3];
                    _animEvaluation.sprite = _evaluationSprites[3];
                    _evaluationText.text = "ナイストライ！\nどんどんチャレンジしていきましょう！";
                    _animEvaluationText.text = "ナイストライ！\nどんどんチャレンジしていきましょう！";
                    _medal.sprite = _medalSprites[(int)MedalType.None];
                    _animMedal.sprite = _medalSprites[(int)MedalType.None];
                    _achievementRate.text = "0";
                    _animAchievementRate.text = "0";
                    break;
            }

            // AITALK keeps its hidden rate in place. For other talk cases both rate texts and
            // answer texts move 78.4 right and 5 down from their current local positions. The move
            // is relative, so each call shifts them again; Start calls this method once.
            if (PlayData.Instance.PlayGameInfo.isOrgCase != WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK)
            {
                _medal.enabled = true;
                _animMedal.enabled = true;
                    
                Vector3 leftPos = _achievementRate.gameObject.transform.localPosition;
                Vector3 rightPos = _answerText.gameObject.transform.localPosition;
                leftPos.x += 75.6f + 2.8f;
                rightPos.x += 75.6f + 2.8f;
                _achievementRate.gameObject.transform.localPosition = new Vector3(leftPos.x, leftPos.y - 5, leftPos.z);
                _answerText.gameObject.transform.localPosition = new Vector3(rightPos.x, rightPos.y - 5, rightPos.z);
                    
                leftPos = _animAchievementRate.gameObject.transform.localPosition;
                rightPos = _animAnswerText.gameObject.transform.localPosition;
                leftPos.x += 75.6f + 2.8f;
                rightPos.x += 75.6f + 2.8f;
                _animAchievementRate.gameObject.transform.localPosition = new Vector3(leftPos.x, leftPos.y - 5, leftPos.z);
                _animAnswerText.gameObject.transform.localPosition = new Vector3(rightPos.x, rightPos.y - 5, rightPos.z);
            }
        }

        /// <summary>
        /// Writes correct and total counts, nudges the trailing label for totals of two or more
        /// digits, computes a whole-number rate and moves the rate and answer texts.
        /// </summary>
        private void SetAnswerRate()
        {
            int correctNum = 0;
            int questionNum = 0;

            // SENTENCESCRAMBLE reads the mini-game result while LIGHTNING reads StudyEnd; any
            // other case leaves both counts at 0.
            if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
            {
                correctNum = PlayData.Instance.MiniGameEnd.correctNum;
                questionNum = PlayData.Instance.MiniGameEnd.questionsNum;
            }
            else if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING)
            {
                correctNum = PlayData.Instance.StudyEnd.correctNum;
                questionNum = PlayData.Instance.StudyEnd.questionsNum;
            }
            _answerText.text = correctNum.ToString();
            _answerTotalText.text = questionNum.ToString();
            _animAnswerText.text = correctNum.ToString();
            _animAnswerTotalText.text = questionNum.ToString();
            // A total of 10 or more is two digits wide, so the trailing label moves 18 to the
            // right to avoid overlapping it.
            if (questionNum >= 10)
            {
                _answerAfterTextRect.localPosition = new Vector2(_answerAfterTextRect.localPosition.x + 18,
                    _answerAfterTextRect.localPosition.y);
                _animAnswerAfterTextRect.localPosition = new Vector2(_animAnswerAfterTextRect.localPosition.x + 18,
                    _animAnswerAfterTextRect.localPosition.y);
            }
            // Floors the percentage: 7 correct out of 9 gives 77.7..., shown as 77.
            int rate = Mathf.FloorToInt((float)correctNum / questionNum * 100);
            _achievementRate.text = rate.ToString();
            Vector3 leftPos = _achievementRate.gameObject.transform.localPosition;
            Vector3 rightPos = _answerText.gameObject.transform.localPosition;
            //@solvitra 右を寄せるように調整
            if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING
                || PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
            {
                leftPos.x += 75.6f + 2.8f;
                rightPos.x += 75.6f + 2.8f;
            }
            
            
            _achievementRate.gameObject.transform.localPosition = new Vector3(leftPos.x, leftPos.y - 19, leftPos.z);
            _answerText.gameObject.transform.localPosition = new Vector3(rightPos.x, rightPos.y - 19, rightPos.z);
 
            _animAchievementRate.text = rate.ToString();
            leftPos = _animAchievementRate.gameObject.transform.localPosition;
            rightPos = _animAnswerText.gameObject.transform.localPosition;
            //@solvitra 右を寄せるように調整
            if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING
                || PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
            {
                leftPos.x += 75.6f + 2.8f;
                rightPos.x += 75.6f + 2.8f;
            }
            _animAchievementRate.gameObject.transform.localPosition = new Vector3(leftPos.x, leftPos.y - 19, leftPos.z);
            _animAnswerText.gameObject.transform.localPosition = new Vector3(rightPos.x, rightPos.y - 19, rightPos.z);
        }

        /// <summary>
        /// Rebuilds orgPlayError with up to three incorrect entries first, then the correct entries
        /// found before the third incorrect one, each group ordered by CompareByTime.
        /// </summary>
        private void VocabularyAnsSort()
        {
            List<OrgPlayError> wrongAnsList = new List<OrgPlayError>();
            int wrongCount = 0;
            // Keeps the first three incorrect entries in list order and stops looking after the
            // third.
            for (int i = 0; i < PlayData.Instance.GameResult.orgPlayError.Count; i++)
            {
                if (!PlayData.Instance.GameResult.orgPlayError[i].crrect)
                {
                    wrongAnsList.Add(PlayData.Instance.GameResult.orgPlayError[i]);
                    wrongCount++;
                    if (wrongCount >= 3)
                    {
                        break;
                    }
                }
            }
            wrongAnsList.Sort(CompareByTime);

            List<OrgPlayError> rightAnsList = new List<OrgPlayError>();
            int rightCount = 0;
            // Counts incorrect entries in rightCount and stops at the third, so correct entries
            // after that point are dropped. Example: R0 W1 R2 W3 W4 R5 keeps R0 and R2 but not R5.
            for (int i = 0; i < PlayData.Instance.GameResult.orgPlayError.Count; i++)
            {
                if (PlayData.Instance.GameResult.orgPlayError[i].crrect)
                {
                    rightAnsList.Add(PlayData.Instance.GameResult.orgPlayError[i]);
                }
                else
                {
                    rightCount++;
                    if (rightCount >= 3)
                    {
                        break;
                    }
                }
            }
            rightAnsList.Sort(CompareByTime);
            wrongAnsList.AddRange(rightAnsList);

            // Replaces the stored list, so entries dropped by the two loops are no longer in
            // PlayData.
            PlayData.Instance.GameResult.orgPlayError = wrongAnsList;
        }

        /// <summary>
        /// Orders by realTime descending, and on equal realTime by isNo ascending. It never returns
        /// 0, so two entries with equal realTime and equal isNo compare as 1 in either order.
        /// </summary>
        private static int CompareByTime(OrgPlayError a, OrgPlayError b)
        {
            if (a.realTime == b.realTime)
            {
                if (a.isNo < b.isNo)
                {
                    return -1;
                }

                return 1;
            }

            if (a.realTime > b.realTime)
            {
                return -1;
            }

            return 1;
        }
        
        /// <summary>
        /// Maps a numeric content case to an icon index for _iconSprites; ROLEPLAYING, PRACTICE and
        /// any unknown value share the Practice icon.
        /// </summary>
        private IconType GetIcon(int contentCase)
        {
            return contentCase switch
            {
                (int) WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK => IconType.AITalk,
                (int) WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE => IconType.Grammar,
                (int) WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING => IconType.Vocabulary,
                (int) WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING => IconType.Practice,
                (int) WebApiManager.OrganizationLessonListResponse.ContentCase.PRACTICE => IconType.Practice,
                (int) WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION => IconType.Variation,
                _ => IconType.Practice
            };
        }

        /// <summary>
        /// Gives the label shown beside the icon; AITALK and unknown cases get an empty label.
        /// </summary>
        private string GetTitle(int contentCase)
        {
            return contentCase switch
            {
                (int) WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK => "",
                (int) WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE => "Grammar",
                (int) WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING => "Vocabulary",
                (int) WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING => "Practice",
                (int) WebApiManager.OrganizationLessonListResponse.ContentCase.PRACTICE => "Practice",
                (int) WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION => "Variation",
                _ => ""
            };
        }
    }
}
