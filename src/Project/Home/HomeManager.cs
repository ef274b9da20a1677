/*
 * Drives the home scene. A single MonoBehaviour creates one API data component per feature, builds
 * the shared background, header and footer, and then swaps page prefabs in and out as the user
 * navigates. Start launches two coroutines. LoadBaseObject fetches the home data and builds the
 * base UI. PopupController waits for LoadBaseObject to reach Status.Notice, then shows notices,
 * login bonuses, a general message and the help popup in a fixed order, moving the shared isStatus
 * field forward as each one closes. ChangePage runs LoadPageObject, which fades out, requests the
 * page's data, releases cached page prefabs, instantiates the new page, waits for it to report
 * ready and fades back in; optional one-shot callbacks, each paired with a public wait flag, can
 * hook into that sequence.
 */
using Newtonsoft.Json;
using Project.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using ToolSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// Expected on the GameObject named uGuiCanvas, which must also carry an InitializeUI component
    /// and a Canvas. Start reads InitializeUI, and OverrideSorting reads the Canvas through init.
    /// </summary>
    public class HomeManager : MonoBehaviour
    {
        /// <summary>
        /// Identifies each screen the home scene can load. LoadPageObject switches on it,
        /// ReleaseObject clears cached prefabs by value, and SetTitle and SetMenuButtonView pass it
        /// on to the common background controller. Values count up from Home = 0 in declaration
        /// order.
        /// </summary>
        public enum PageType
        {
            Home = 0,      // ホーム
            Inventory,     // インベントリ
            Factory,       // ガチャ
            Study,         // スタディサポート
            Menu,          // メニュー
            Record,        // 全国記録
            History,       // 履歴
            Guild,         // ギルド
            Friend,        // フレンド
            News,          // お知らせ
            Present,       // プレゼント
            
            Map,           // マップ
            Profile,       // プロフィール
            Option,        // オプション
            View,          // 他人の家
            Edit,          // 間取り編集
            Mission,       // ミッション
            
            Quest,         // 学習：クエスト
            QuestSelect,   // 学習・クエスト選択
            SmallItemSelect,  // 学習・小項目一覧
            
            Training,      // 学習：トレーニング
            SayItSelect,   // 学習・トレ・Say Iｔ シリーズ選択
            SayItSelectPack,   // 学習・トレ・Say Iｔ パック一覧
            SayItBookVocabulary,   // 学習・トレ・Say Iｔ・持っている単語一覧
            SayItBookSentence,   // 学習・トレ・Say Iｔ・持っているパック一覧
            SpeachTraining,    // 学習・トレ・スピーチトレード
            SpeachTrainingGenre,    // 学習・トレ・スピーチトレード・カテゴリ
            SpeachTrainingSelect,    // 学習・トレ・スピーチトレード・カテゴリ
            SpeachTrainingTopic,    // 学習・トレ・スピーチトレード・トピック一覧
            RolePlay,          // 学習・トレ・ロールプレイ
            RolePlaySelect,    // 学習・トレ・ロールプレイ
            SpeakingCheck,     // 学習・トレ・発話チェック
            OPPT,              // 学習・トレ・面接トレ
            MiniLesson,     // 学習・トレ・ミニレッスン
            MiniGame,           // ミニゲーム
            MiniGameSelect,     // 学習・ミニゲーム難易度選択
            MiniGameFGSelect,   // ファイトゲーム難易度選択
            MiniGameFGPattern,  // ファイトゲーム・パターン選択
            MiniGameFGPack,     // ファイトゲーム・パック一覧
            Special,           // 学習・スペシャル
            SpecialSelect,     // 学習・スペシャル
            Story,
            EpisodeSelect,  // 学習・チャレンジ
            Vocabulary,
            Sentence,
            GuildCreate,
            GuildCode,
            OfficialGuild,
            GuildTop,
            GuildUnconfirm,
            GuildMission,
            GuildMember,
            GuildInfo,
            MicSetting,
            Contact,
            Terms,
            Purchase,
            Collections,
            License,
            FriendView,
            StudyChartMajor,
            StudyChartMedium,
            StudyChartSmall,
            Help,
            HandOverPassword,
            Non,
        }

        /// <summary>
        /// Steps of the start-up popup sequence run by PopupController. The order of the members
        /// matters: the popup callbacks advance the state with isStatus++. That only works while
        /// LoginBonus follows Notice, SpecialBonus follows LoginBonus, GeneralDiaLog follows
        /// SpecialBonus and HowToPlay follows GeneralDiaLog. Inserting or reordering members
        /// changes which state each increment lands on.
        /// </summary>
        private enum Status
        {
            None,
            /// <summary>
            /// Set in Start. PopupController idles on any status other than Notice, and only
            /// LoadBaseObject sets Notice, once the base UI exists.
            /// </summary>
            HomeWait,
            Notice,
            LoginBonus,
            SpecialBonus,
            GeneralDiaLog,
            HowToPlay
        }
        /// <summary>
        /// Keeps the common background drawn beneath the main canvas while the home interior is
        /// shown. Set raises the main Canvas to sortingOrder 10000. If it has not already done so,
        /// it also adds a Canvas with overrideSorting at order 0 to the background object. Release
        /// returns the main Canvas to order 0 and destroys the added Canvas. init must run before
        /// Set or Release, because both dereference the cached main Canvas.
        /// </summary>
        public class OverrideSorting
        {
            Canvas isuGuiCanvasCanvas;
            Canvas isCommonbgCanvas;
            GameObject isCommonbgGameObject;

            /// <summary>
            /// Caches the Canvas component of inUGUICanvas, which must exist, and keeps inCommonBG
            /// so Set can add a Canvas to it. Then it applies Set immediately.
            /// </summary>
            public void init(GameObject inUGUICanvas,GameObject inCommonBG)
            {
                isuGuiCanvasCanvas = inUGUICanvas.GetComponent<Canvas>();
                isCommonbgGameObject = inCommonBG;

                Set();
            }

            public void Set()
            {
                isuGuiCanvasCanvas.sortingOrder = 10000;
                // The null check makes repeated Set calls add only one Canvas to the background,
                // so Set can be called again when returning to Home without stacking components.
                if(isCommonbgCanvas==null)
                {
                    isCommonbgCanvas = isCommonbgGameObject.AddComponent<Canvas>();
                    isCommonbgCanvas.overrideSorting = true;
                    isCommonbgCanvas.sortingOrder = 0;
                }
            }
            public void Release()
            {
                isuGuiCanvasCanvas.sortingOrder = 0;
                // A Release without a preceding Set only resets the main canvas order; the
                // background has no added Canvas to destroy.
                if (isCommonbgCanvas!=null)
                {
                    // Object.Destroy removes the component at the end of the frame. The field is
                    // cleared at once, so a Set in the same frame adds a fresh Canvas instead of
                    // seeing the one being destroyed.
                    UnityEngine.Object.Destroy(isCommonbgCanvas);
                    isCommonbgCanvas = null;
                }
            }
        }
        /// <summary>
        /// Created in Start. LoadBaseObject uses it for the first home fetch, and LoadPageObject
        /// uses it for the Home and Map pages, reading isSuccess after each request.
        /// </summary>
        [HideInInspector]
        public HomeApiController isHomeApiControer;

        /// <summary>
        /// Static, so it is shared across instances and keeps its value after this object is gone;
        /// Start resets it to Home. ChangePage assigns it right after starting LoadPageObject. The
        /// part of that coroutine that runs before its first yield therefore still sees the
        /// previous page here.
        /// </summary>
        public static PageType nowPage = PageType.Home;

        /// <summary>
        /// Each ApiData field below is created by AddComponent in Start. LoadPageObject awaits one
        /// of them before opening the matching page and reads its isSuccess. HideInInspector keeps
        /// these runtime-created references out of the Inspector.
        /// </summary>
        [HideInInspector]
        public NewsApiData isNewsApiData;
        [HideInInspector]
        public MissionApiData isMissionApiData;
        [HideInInspector]
        public FriendApiData isFriendApiData;
        [HideInInspector]
        public PresentBoxApiData isPresentBoxApiData;
        [HideInInspector]
        public GachaApiData isGachaApiData;
        [HideInInspector]
        public InventoryApiData isInventoryApiData;
        [HideInInspector]
        public QuestApiData isQuestApiData;
        [HideInInspector]
        public StoryApiData isStoryApiData;
        [HideInInspector]
        public SayItApiData isSayItApiData;
        [HideInInspector]
        public SpkngTrApiData isSpkngTrApiData;
        [HideInInspector]
        public MiniLessonApiData isMiniLessonApiData;
        [HideInInspector]
        public RoleplayApiData isRolePlayApiData;
        [HideInInspector]
        public MiniGameApiData isMiniGameApiData;
        [HideInInspector]
        public CollaborationApiData isCollaborationApiData;
        [HideInInspector]
        public ProfileApiData isProfileApiData;
        [HideInInspector]
        public ChargesApiData isChargesApiData;
        [HideInInspector]
        public RecordApiData isRecordApiData;
        [HideInInspector]
        public GuildApiData isGuildApiData;
        [HideInInspector]
        public SettingApiData isSettingApiData;

        [HideInInspector]
        public StudyMapApiData isStudyMapApiData;
        /// <summary>
        /// Controllers of the header, footer buttons and common background prefabs, cached by
        /// LoadBaseObject. They are null until then and again after ClearCashedMethod. Wrappers
        /// such as SetTitle, OpenHeader, MenuOpen and PageJump check for null, so calls made while
        /// these are unset are ignored.
        /// </summary>
        private HeaderController m_headerController = null;
        private HomeButtonController m_homeButtonController = null;
        private CommonBgController m_commonBgController = null;
        /// <summary>
        /// Applied by init in LoadBaseObject and released at the start of every page load. It is
        /// set again only after the Home page loads, so the override exists only while Home is
        /// shown.
        /// </summary>
        OverrideSorting isOverrideSorting = new OverrideSorting();

        /// <summary>
        /// A transparent, full-size image created in LoadBaseObject and registered as the interior
        /// view's tap target. LoadPageObject leaves it active only for Home, Edit and View, so taps
        /// reach the interior only on those pages.
        /// </summary>
        private RectTransform isTapView = null;
        public bool isPageFriendActivity = false;

        private Status isStatus;
        /// <summary>
        /// Public flag that LoadPageObject clears at the end of each load that runs to completion.
        /// </summary>
        public bool isClick = false;
        /// <summary>
        /// Seconds accumulated by Update since the last header refresh.
        /// </summary>
        private float m_deltaTime = 0.0f;
        /// <summary>
        /// Parent transform for every prefab the manager instantiates, taken from
        /// InitializeUI.GetMain in Start. LoadBaseObject and LoadPageObject rely on it being set
        /// before they run.
        /// </summary>
        private Transform m_parentTran = null;

        /// <summary>
        /// Filled lazily by Instance() and reused afterwards.
        /// </summary>
        private static HomeManager isInstance = null;
        /// <summary>
        /// One-shot hooks run by LoadPageObject. The fade-out action runs before the screen fades
        /// out. The behind action runs once the screen is covered, before the old page is released.
        /// The fade-in action runs after the new page has faded in. Each is cleared after it runs,
        /// so it must be registered again for the next page change, and registering twice before a
        /// change keeps only the latest action.
        /// </summary>
        UnityAction m_fadeInAction = null;
        UnityAction m_fadeOutAction = null;
        UnityAction m_behindAction = null;
        /// <summary>
        /// Wait flags polled each frame right after the matching action is invoked. The action, or
        /// code it starts, must set its flag to true before the action returns and back to false
        /// when it finishes. If the flag is still false at that moment, LoadPageObject continues
        /// without waiting; if the flag stays true, the page load stops at that point.
        /// </summary>
        public bool isFadeInWait = false;
        public bool isFadeOutWait = false;
        public bool isBehindWait = false;

        //課金チェック後のページへ飛ぶためにこちらの変数を使用する内容を実装
        [SerializeField] public GameObject m_PurchaseCheckPopup = null;
        [SerializeField] public GameObject m_PurchaseCheckPopup_Restore = null;
        [SerializeField] public GameObject m_PurchaseCheck_NoPremium = null;
        [SerializeField] public GameObject m_PurchaseNotExpirePopup = null;
        [SerializeField] public GameObject m_PurchaseNotExpirePopup_Restore = null;
        [SerializeField] public GameObject m_NoPremiumIsSubscribed = null;
        [SerializeField] public GameObject m_NoPremiumIsSubscribed_Restore = null;

        //=----------------------------------------------------------------
        public static HomeManager Instance()
        {
            // Looks up the GameObject named uGuiCanvas on first use and caches its HomeManager.
            // Unity's overloaded equality treats a destroyed object as null, so after that object
            // is destroyed the next call searches again. If no object has that name, GetComponent
            // is called on null and throws.
            if (isInstance == null)
            {
                isInstance = GameObject.Find("uGuiCanvas").GetComponent<HomeManager>();
            }
            return isInstance;
        }

        // Use this for initialization
        void Start()
        {
            // The parent is read first because LoadBaseObject, started below, instantiates every
            // prefab under it.
            m_parentTran = GetComponent<InitializeUI>().GetMain();
            // Only the first touch is tracked while the home scene runs.
            Input.multiTouchEnabled = false;

            PlayData.Instance.isGeneralMode = false;

            // The API components must exist before LoadBaseObject starts, because it yields on
            // isHomeApiControer right away. HomeWait holds PopupController idle until that base
            // load reaches Notice.
            isHomeApiControer = gameObject.AddComponent<HomeApiController>();
            this.isStatus = Status.HomeWait;

            isNewsApiData = gameObject.AddComponent<NewsApiData>();
            isMissionApiData = gameObject.AddComponent<MissionApiData>();
            isFriendApiData = gameObject.AddComponent<FriendApiData>();
            isPresentBoxApiData = gameObject.AddComponent<PresentBoxApiData>();
            isGachaApiData = gameObject.AddComponent<GachaApiData>();
            isInventoryApiData = gameObject.AddComponent<InventoryApiData>();
            isQuestApiData = gameObject.AddComponent<QuestApiData>();
            isStoryApiData = gameObject.AddComponent<StoryApiData>();
            isSayItApiData = gameObject.AddComponent<SayItApiData>();
            isSpkngTrApiData = gameObject.AddComponent<SpkngTrApiData>();
            isMiniLessonApiData = gameObject.AddComponent<MiniLessonApiData>();
            isRolePlayApiData = gameObject.AddComponent<RoleplayApiData>();
            isMiniGameApiData = gameObject.AddComponent<MiniGameApiData>();
            isCollaborationApiData = gameObject.AddComponent<CollaborationApiData>();
            isProfileApiData = gameObject.AddComponent<ProfileApiData>();
            isRecordApiData = gameObject.AddComponent<RecordApiData>();
            isGuildApiData = gameObject.AddComponent<GuildApiData>();
            isSettingApiData = gameObject.AddComponent<SettingApiData>();
            isStudyMapApiData = gameObject.AddComponent<StudyMapApiData>();
            isChargesApiData = gameObject.AddComponent<ChargesApiData>();

            // nowPage is static and may still hold a page from an earlier visit to this scene. It
            // is reset here, before the base load and the popups read it.
            nowPage = PageType.Home;
            StartCoroutine(LoadBaseObject());

            SoundManager.Instance.PlayBGM(SoundManager.AudioData.Home);

            // Started after LoadBaseObject but waits each frame for Status.Notice, so no start-up
            // popup appears before the header and footer exist.
            StartCoroutine(PopupController());
            System.GC.Collect();
        }

        //----------------------------------------------------------
        private IEnumerator PopupController()
        {
            // Runs the start-up popups in a fixed order; it is the only code that waits on
            // isStatus. It first spins until LoadBaseObject sets Notice. On the Home page it then
            // shows notices, the normal login bonus, the special login bonus and the general
            // message. Each step depends on a flag in the home data and waits until a popup
            // callback moves isStatus forward by one. Finally it may show the Home help popup, and
            // it leaves isStatus at None.
            while (true)
            {
                if (this.isStatus == Status.Notice)
                {
                    break;
                }
                yield return null;
            }

            // When LoadBaseObject has already jumped to a study or guild page, nowPage is no
            // longer Home and the whole notice and bonus sequence is skipped.
            if (nowPage == PageType.Home)
            {
                // ShowNoticePopup can advance isStatus itself when the last notice closes.
                // LoginBonus is still assigned explicitly afterwards, so expired or missing
                // notices do not leave the sequence stuck at Notice.
                if (PlayData.Instance.isApiData.startNoticeFlg)
                {
                    yield return StartCoroutine(this.ShowNoticePopup());
                    this.isStatus = Status.LoginBonus;
                }
                else
                {
                    this.isStatus = Status.LoginBonus;
                }

                // ShowLoginBonus returns as soon as the popup is set up, and its OK callback later
                // moves LoginBonus to SpecialBonus. With no login bonus the status jumps straight
                // there, so the wait loop below passes at once.
                if (PlayData.Instance.isApiData.ishomeShopDatas.loginBonusInfo == true)
                {
                    yield return StartCoroutine(this.ShowLoginBonus("",LoginBonusController.LoginBonusType.Normal));
                }
                else
                {
                    this.isStatus = Status.SpecialBonus;
                }

                // Polls each frame until the status has reached SpecialBonus, either through the
                // bonus OK button or the direct assignment above.
                do
                {
                    yield return null;
                } while (this.isStatus != Status.SpecialBonus);


                if (PlayData.Instance.isApiData.ishomeShopDatas.spcialLoginBonusInfo == true)
                {
                    // The special bonus gets the name from the home data as its title; the normal
                    // bonus above is given an empty title.
                    string _loginBinusName = PlayData.Instance.isApiData.specialLoginBonusName;
                    yield return StartCoroutine(this.ShowLoginBonus(_loginBinusName,LoginBonusController.LoginBonusType.Special));
                }
                else
                {
                    this.isStatus = Status.GeneralDiaLog;
                }

                // Waits for the special bonus OK callback to move SpecialBonus to GeneralDiaLog,
                // or passes at once when no special bonus was shown.
                do
                {
                    yield return null;
                } while (this.isStatus != Status.GeneralDiaLog);


                if (PlayData.Instance.isApiData.ishomeShopDatas.popupMessageInfo == true)
                {
                    // ShowGeneralDiaLog does not finish until its close callback has moved
                    // GeneralDiaLog to HowToPlay.
                    yield return StartCoroutine(this.ShowGeneralDiaLog());
                }
                else
                {
                    this.isStatus = Status.HowToPlay;
                }

                // Final wait of the Home-only sequence. It passes as soon as the message popup has
                // closed or was skipped.
                do
                {
                    yield return null;
                } while (this.isStatus != Status.HowToPlay);
            }

            // Runs only on Home and only when GetHelpRedisplay(0) returns false. Home button
            // events are turned off around the half-second delay and the help popup request, and
            // turned back on afterwards.
            if (nowPage == PageType.Home && PlayData.Instance.GetHelpRedisplay(0) == false)
            {
                SetEventEnable(false);
                //ポップアップ表示バグ改修のため、一時的にWaitを入れる。
                yield return new WaitForSeconds(0.5f);
                PopupManager.GetHowToPlayPopup((int)PlayData.HelpType.Home, false, null);
                SetEventEnable(true);
            }
            // None marks the end of the sequence; nothing in this class waits for it.
            this.isStatus = Status.None;
        }

        // Update is called once per frame
        void Update()
        {
            // Adds up frame time and refreshes the header once the total reaches one second, then
            // resets the total to zero and drops any overshoot. Example: at a steady 0.3 s per
            // frame, the refresh runs on the fourth frame at 1.2 s, and the next count starts from
            // 0, not from 0.2.
            m_deltaTime += Time.deltaTime;
            if (m_deltaTime >= 1.0f)
            {
                SetHeaderInfo();
                m_deltaTime = 0.0f;
            }
        }

        /// <summary>
        /// 初期基本項目登録
        /// </summary>
        IEnumerator LoadBaseObject()
        {
            // The common background comes first, and its controller is cached before the home data
            // request. SetTitle and SetMenuButtonView can reach it from then on, while the header
            // and footer still do not exist.
            GameObject commonBg = ResourceAccessor.GetPrefab("root_common_bg_layout_root", m_parentTran);
            m_commonBgController = commonBg.GetComponent<CommonBgController>();

            ShopEditManager.Instance.isInterior = false;
            // Category.Non means a plain entry to home and uses HomeShop. Any other value means
            // the scene was entered to show a specific page, and HomeShopNon is used instead.
            // Neither request's success is checked here.
            if (PlayData.Instance.isPageTop == PlayData.Category.Non)
            {
                yield return StartCoroutine(isHomeApiControer.HomeShop());
            }
            else
            {
                yield return StartCoroutine(isHomeApiControer.HomeShopNon());
            }

            // The tap view is centred and sized to the parent's anchored position and size delta.
            // A clear Image lets it receive UI raycasts without drawing anything.
            RectTransform myRect = m_parentTran.GetComponent<RectTransform>();
            isTapView = InterfaceUI.CreateUI(myRect, "TapView");
            InterfaceRectTransform.SetType(
                isTapView, InterfaceRectTransformType.MiddleCenter,
                myRect.anchoredPosition, myRect.sizeDelta);

            isTapView.gameObject.AddComponent<Image>().color = Color.clear;
            // The interior view gets the tap view as its tap target here, and again each time the
            // Home page is reloaded in LoadPageObject.
            ShopEditManager.Instance.isInteriorController.isInteriorView.SetTapEvent(isTapView.gameObject);

            // Footer buttons and header are created after the tap view under the same parent. As
            // later siblings, they draw above it.
            m_homeButtonController = ResourceAccessor.GetPrefab("root_home_layout_root", m_parentTran).GetComponent<HomeButtonController>();
            m_headerController = ResourceAccessor.GetPrefab("root_header_layout_root", m_parentTran).GetComponent<HeaderController>();

            // Notice releases PopupController. It is set only after the footer controller exists,
            // because the popup sequence calls SetEventEnable, which uses that controller without
            // a null check.
            isStatus = Status.Notice;

            //fadがイベント終わってから実行
            isOverrideSorting.init(gameObject,commonBg);
            // When the scene was entered for a specific category, the title and menu button view
            // are set first, then PageJump opens the page. For example, Category.Training with
            // TrainingType.SpeachTraining sets the Training title and opens SpeachTrainingTopic.
            // Category.MiniGame with MiniGameType.Lightning opens MiniGameFGPack, and any other
            // mini-game type opens MiniGameSelect.
            if (PlayData.Instance.isPageTop != PlayData.Category.Non)
            {
                switch(PlayData.Instance.isPageTop)
                {
                    case PlayData.Category.Quest:
                        SetTitle(PageType.Quest);
                        SetMenuButtonView(PageType.SmallItemSelect);
                        PageJump(PageType.SmallItemSelect);
                        break;
                    case PlayData.Category.Story:
                        SetTitle(PageType.Story);
                        SetMenuButtonView(PageType.SmallItemSelect);
                        PageJump(PageType.SmallItemSelect);
                        break;
                    case PlayData.Category.Training:
                        {
                            SetTitle(PageType.Training);
                            if(PlayData.Instance.SelectedTrainingType== PlayData.TrainingType.SayIt)
                            {
                                SetMenuButtonView(PageType.SayItSelectPack);
                                PageJump(PageType.SayItSelectPack);
                            }else if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.SpeachTraining)
                            {
                                SetMenuButtonView(PageType.SpeachTrainingTopic);
                                PageJump(PageType.SpeachTrainingTopic);
                            }
                            else if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.MiniLesson)
                            {
                                SetMenuButtonView(PageType.MiniLesson);
                                PageJump(PageType.MiniLesson);
                            }else if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay)
                            {
                                // Role-play subtypes choose the page. OPPT and SpeakingCheck open
                                // their own pages, Interview and JobTrial open SmallItemSelect,
                                // and any other value jumps nowhere, leaving Home in place under
                                // the Training title.
                                switch (PlayData.Instance.SelectedRolePlayType)
                                {
                                    case PlayData.RolePlayType.OPPT:
                                        SetMenuButtonView(PageType.OPPT);
                                        PageJump(PageType.OPPT);
                                        break;
                                    case PlayData.RolePlayType.Interview:
                                        SetMenuButtonView(PageType.SmallItemSelect);
                                        PageJump(PageType.SmallItemSelect);
                                        break;
                                    case PlayData.RolePlayType.JobTrial:
                                        SetMenuButtonView(PageType.SmallItemSelect);
                                        PageJump(PageType.SmallItemSelect);
                                        break;
                                    case PlayData.RolePlayType.SpeakingCheck:
                                        SetMenuButtonView(PageType.SpeakingCheck);
                                        PageJump(PageType.SpeakingCheck);
                                        break;

                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                // Training types other than SayIt, SpeachTraining, MiniLesson and
                                // RolePlay fall back to SmallItemSelect.
                                SetMenuButtonView(PageType.SmallItemSelect);
                                PageJump(PageType.SmallItemSelect);

                            }
                        }
                        break;
                    case PlayData.Category.MiniGame:
                        {
                            if (PlayData.Instance.SelectedMiniGameType == PlayData.MiniGameType.Lightning)
                            {
                                SetTitle(PageType.MiniGameFGPack);
                                SetMenuButtonView(PageType.MiniGameFGPack);
                                PageJump(PageType.MiniGameFGPack);
                            }else
                            {
                                SetTitle(PageType.MiniGameSelect);
                                SetMenuButtonView(PageType.MiniGameSelect);
                                PageJump(PageType.MiniGameSelect);
                            }
                        }
                        break;
                    case PlayData.Category.Special:
                        SetTitle(PageType.Special);
                        SetMenuButtonView(PageType.SmallItemSelect);
                        PageJump(PageType.SmallItemSelect);
                        break;
                    case PlayData.Category.Guild:
                        // isConfirmGuildQuest chooses the unconfirmed list over the guild top
                        // page; both use the same page type for title, menu and jump.
                        if(PlayData.Instance.isConfirmGuildQuest)
                        {
                            SetTitle(PageType.GuildUnconfirm);
                            SetMenuButtonView(PageType.GuildUnconfirm);
                            PageJump(PageType.GuildUnconfirm);
                        }
                        else
                        {
                            SetTitle(PageType.GuildTop);
                            SetMenuButtonView(PageType.GuildTop);
                            PageJump(PageType.GuildTop);
                        }
                        break;
                    // Any other category, including SceneJump, opens no page here and keeps the
                    // selection data.
                    default:
                        break;
                }
            }
            else
            {
                // A plain entry to home drops any study selection left from an earlier visit.
                PlayData.Instance.ClearStudySelectedInfo();
            }
        }

        /// <summary>
        /// 表示ヘッダー更新
        /// </summary>
        public void SetHeaderInfo()
        {
            // Update calls this every second. The null check covers the frames before
            // LoadBaseObject has created the header and the time after ClearCashedMethod.
            if (m_headerController != null)
            {
                m_headerController.UpdateHeaderInfo();
            }
        }

        /// <summary>
        /// ヘッダー表示
        /// </summary>
        public void OpenHeader()
        {
            if (m_headerController != null)
            {
                m_headerController.OpenHeader();
            }
        }

        /// <summary>
        /// ヘッダー非表示
        /// </summary>
        public void CloseHeader()
        {
            if (m_headerController != null)
            {
                m_headerController.CloseHeader();
            }
        }

        /// <summary>
        /// ホームボタンイベント設定
        /// </summary>
        public void SetEventEnable(bool value)
        {
            // Forwards without a null check, unlike the header and menu wrappers. The footer
            // controller must already exist, which LoadBaseObject ensures before it sets Notice.
            m_homeButtonController.SetEventEnable(value);
        }

        /// <summary>
        /// ストア情報設定
        /// </summary>
        public void SetStoreInfo()
        {
            // Forwards to the footer controller without a null check, so it needs LoadBaseObject
            // to have created the footer.
            m_homeButtonController.SetStoreInfo();
        }

        public void GoToHome()
        {
            if (m_homeButtonController != null)
            {
                m_homeButtonController.GoToHome();
            }
        }

        /// <summary>
        /// メニュー開く
        /// </summary>
        public void MenuOpen()
        {
            if (m_homeButtonController != null)
            {
                m_homeButtonController.OpenMenu();
            }
        }

        /// <summary>
        /// メニュー閉じる
        /// </summary>
        public void MenuClose()
        {
            if (m_homeButtonController != null)
            {
                m_homeButtonController.CloseMenu();
            }
        }

        /// <summary>
        /// タイトルを実行する
        /// </summary>
        /// <param name="key"></param>
        public void SetTitle(PageType key)
        {
            if (m_commonBgController != null)
            {
                m_commonBgController.ChangeTitle(key);
            }
        }

        /// <summary>
        /// メニューボタンを実行する（スクロールや閉じるボタン）
        /// </summary>
        /// <param name="type"></param>
        public void SetMenuButtonView(PageType type)
        {
            if (m_commonBgController != null)
            {
                m_commonBgController.ChangeMenuButtonView(type);
            }
        }

        /// <summary>
        /// 戻るイベントを設定する
        /// </summary>
        /// <param name="action"></param>
        public void SetBackButtonEvent(UnityAction action)
        {
            if (m_commonBgController != null)
            {
                m_commonBgController.SetEvent(action);
            }
        }

        /// <summary>
        /// Drops the three cached controllers. After this, the null-checked wrappers do nothing and
        /// PageJump returns without navigating. SetEventEnable, SetStoreInfo, IsFooterButton,
        /// GetBeforePage, SetValid and LoadEnd still dereference the footer controller directly.
        /// </summary>
        public void ClearCashedMethod()
        {
            m_headerController = null;
            m_homeButtonController = null;
            m_commonBgController = null;
        }

        /// <summary>
        /// Registers the one-shot hook run after the next page's fade-in. A second call before that
        /// change replaces the first action rather than adding to it.
        /// </summary>
        public void SetFadeInAction(UnityAction action)
        {
            m_fadeInAction = action;
        }

        /// <summary>
        /// Registers the one-shot hook run before the next screen fade-out. Its wait flag is
        /// isFadeOutWait.
        /// </summary>
        public void SetFadeOutAction(UnityAction action)
        {
            m_fadeOutAction = action;
        }

        /// <summary>
        /// Registers the one-shot hook run while the screen is covered, before the old page is
        /// released. Its wait flag is isBehindWait.
        /// </summary>
        public void SetBehindAction(UnityAction action)
        {
            m_behindAction = action;
        }

        /// <summary>
        /// Instance access to the static nowPage, which ChangePage updates.
        /// </summary>
        public PageType GetNowPage()
        {
            return nowPage;
        }

        public bool IsFooterButton()
        {
            // Reads the footer controller's state directly; it is valid only once LoadBaseObject
            // has created the footer. LoadPageObject resets this state through ResetIsFooterButton
            // at the end of every completed load.
            return m_homeButtonController.IsFooterButton();
        }

        public PageType GetBeforePage()
        {
            return m_homeButtonController.GetBeforePage();
        }
        /// <summary>
        /// Ignored until the footer controller exists. Purchase goes through
        /// PurchaseSceneMoveCheck, with the footer's PageJump wrapped in a callback. Every other
        /// page goes straight to the footer controller's PageJump.
        /// </summary>
        public void PageJump(PageType newPage)
        {
            if (m_homeButtonController == null)
            {
                return;
            }

            if (newPage == PageType.Purchase)
            {
                StartCoroutine(PurchaseSceneMoveCheck(() =>
                {
                    m_homeButtonController.PageJump(newPage);
                }));
            }
            else
            {
                m_homeButtonController.PageJump(newPage);
            }

        }
        /// <summary>
        /// Starts the load coroutine, then records the new page. StartCoroutine runs the coroutine
        /// synchronously up to its first yield, so nowPage changes only after that first segment.
        /// LoadEnd and SetValid read nowPage, so they see the new page only after the coroutine has
        /// yielded at least once.
        /// </summary>
        public void ChangePage(PageType newPage)
        {
            StartCoroutine(LoadPageObject(newPage));
            nowPage = newPage;
        }

        /// <summary>
        /// ボタンの有効/無効を切り替える
        /// </summary>
        public void SetValid(bool value)
        {
            // Enables or disables the footer button for the page in nowPage; no null check is made
            // on the footer controller.
            m_homeButtonController.SetValidHomeButton(nowPage, value);
        }
        /// <summary>
        /// 画像ページへのジャンプ用コルーチン
        /// </summary>
        /// <param name="newPage">jump先のページ</param>
        /// <returns></returns>
        private IEnumerator LoadPageObject(PageType newPage)
        {
            // Runs each page change in stages. It calls the optional fade-out hook, fades the
            // screen out, calls the optional behind hook, tears down the interior edit state and
            // the sorting override, then requests the page's data and loads its prefab. After that
            // it updates the title and menu, sets interior visibility, fades in or exits the
            // transition screen, calls the optional fade-in hook and re-enables the footer. Most
            // switch cases follow one pattern: request data, release cached pages and instantiate
            // only on success, then call LoadEnd either way.
            if (m_fadeOutAction != null)
            {
                m_fadeOutAction();
                while (isFadeOutWait)
                {
                    yield return null;
                }
                m_fadeOutAction = null;
            }

            // The screen fade-out runs only for a normal navigation. When isPageTop is anything
            // other than Non, the page is being opened during scene entry, and both the wait and
            // the fade are skipped.
            if (PlayData.Instance.isPageTop == PlayData.Category.Non)
            {
                //イベント押下直後にフェードするとイベントで不具合が発生するためWaitを挿入する
                yield return new WaitForSeconds(0.1f);

                FadeManager.FadeOut();
                while (FadeManager.IsFade())
                {
                    yield return null;
                }
            }

            // The behind hook runs after the fade-out, while the screen is covered and before the
            // old page is released.
            if (m_behindAction != null)
            {
                m_behindAction();
                while (isBehindWait)
                {
                    yield return null;
                }
                m_behindAction = null;
            }

            //MapのEditingと編集状態をクリアしておく
            ShopEditManager.Instance.isInteriorController.DelChara();
            isOverrideSorting.Release();
            ShopEditManager.Instance.isInteriorController.SetChangeEditNon();
            switch (newPage)
            {
                case PageType.Home:
                    // Home reloads the home data and registers the tap view with the interior
                    // again, even when the request fails. Only on success are cached pages
                    // released, news and store info refreshed, and the study selection cleared.
                    yield return isHomeApiControer.HomeShop();

                    ShopEditManager.Instance.isInteriorController.isInteriorView.SetTapEvent(isTapView.gameObject);

                    if (isHomeApiControer.isSuccess)
                    {
                        ReleaseObject(newPage);
                        m_homeButtonController.NewsCheck();
                        m_homeButtonController.SetStoreInfo();
                        PlayData.Instance.ClearStudySelectedInfo();
                    }
                    LoadEnd();
                    break;
                case PageType.Inventory:
                    yield return isInventoryApiData.InventroryList();

                    if (isInventoryApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        // The inventory page takes the footer's sibling index, which pushes the
                        // footer one place later so it keeps drawing above the inventory page.
                        inventoryObj.transform.SetSiblingIndex(m_homeButtonController.transform.GetSiblingIndex());
                        // This loop repeats in many cases below. It spins each frame until the new
                        // page's PrefabObjectBase reports isReady, so LoadEnd and the fade-in are
                        // held back until then. A page that never reports ready keeps the
                        // coroutine here.
                        while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;
                case PageType.Factory:
                    yield return isGachaApiData.GachaList();

                    if (isGachaApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    }
                    LoadEnd();
                    break;
                // Study, Menu and Quest need no data request. The page is swapped in without
                // waiting for isReady.
                case PageType.Study:
                case PageType.Menu:
                case PageType.Quest:
                    ReleaseObject(newPage);
                    ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    LoadEnd();
                    break;
                case PageType.QuestSelect:
                    // The place list is requested by the selected quest genre cast to int; on
                    // failure the previous page is not released and only LoadEnd runs.
                    yield return isQuestApiData.GetPlaceList((int)PlayData.Instance.SelectedQuestGenre);

                    if (isQuestApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;
                case PageType.Story:
                    // With isCharLockCheck set, the character list is fetched first. If that
                    // request fails, this case neither creates the page nor calls LoadEnd. Without
                    // the flag, the page opens with no request.
                    if (PlayData.Instance.isCharLockCheck==true)
                    {
                        yield return isStoryApiData.StoryCharList();

                        if (isStoryApiData.isSuccess)
                        {
                            ReleaseObject(newPage);
                            ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                            LoadEnd();
                        }
                    }
                    else
                    {
                        ReleaseObject(newPage);
                        ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        LoadEnd();
                    }


                    break;
                case PageType.EpisodeSelect:
                    // Episodes are requested for the character chosen on the Story page, so that
                    // selection must be stored in PlayData before this page is opened.
                    yield return isStoryApiData.GetEpisodeList(PlayData.Instance.SelectedStoryCharacter);

                    if (isStoryApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;
                case PageType.SmallItemSelect:
                    {
                        // setFlag starts false and takes the success flag of whichever API served
                        // the selected category. Categories with no branch here, and training
                        // types other than RolePlay, leave it false, so no page is created and
                        // only LoadEnd runs.
                        bool setFlag = false;
                        if (PlayData.Instance.SelectedCategory == PlayData.Category.Quest)
                        {
                            yield return isQuestApiData.GetTopicList(PlayData.Instance.SelectedMiddleItemId);
                            setFlag = isQuestApiData.isSuccess;
                        }
                        else if (PlayData.Instance.SelectedCategory == PlayData.Category.Story)
                        {
                            yield return isStoryApiData.GetSceneList(PlayData.Instance.SelectedMiddleItemId);
                            setFlag = isStoryApiData.isSuccess;
                        }
                        else if (PlayData.Instance.SelectedCategory == PlayData.Category.Training)
                        {
                            // The training title is set here because the generic SetTitle after
                            // the switch skips SmallItemSelect.
                            SetTitle(PageType.Training);
                            if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.SayIt)
                            {
                            }
                            else if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.SpeachTraining)
                            {
                            }
                            else if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.MiniLesson)
                            {
                            }
                            else if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay)
                            {
                                // A topic request is made only when SelectRolePlaySubCategoryId is
                                // 0. Otherwise setFlag takes whatever isSuccess the most recent
                                // role-play request left behind.
                                if(PlayData.Instance.SelectRolePlaySubCategoryId==0)
                                {
                                    yield return isRolePlayApiData.GetTopicList(PlayData.Instance.SelectedMiddleItemId);
                                }
                                setFlag = isRolePlayApiData.isSuccess;
                            }
                        }
                        else if (PlayData.Instance.SelectedCategory == PlayData.Category.Special)
                        {
                            // Special topics use the same selected middle item id as the Quest and
                            // Story branches, but are requested from the collaboration data.
                            yield return isCollaborationApiData.GetTopicList(PlayData.Instance.SelectedMiddleItemId);
                            setFlag = isCollaborationApiData.isSuccess;
                        }

                        if (setFlag)
                        {
                            ReleaseObject(newPage);
                            GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                            while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                            {
                                yield return null;
                            }
                        }
                        LoadEnd();
                    }
                    break;
                case PageType.Training:

                    // Training, like the other request-free menu pages, is swapped in without
                    // waiting for isReady.
                    ReleaseObject(newPage);
                    ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    LoadEnd();
                    break;
                case PageType.SayItSelect:

                    ReleaseObject(newPage);
                    GameObject sayItSelectObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    while (sayItSelectObj.GetComponent<PrefabObjectBase>().isReady == false)
                    {
                        yield return null;
                    }
                    LoadEnd();
                    break;
                case PageType.SayItSelectPack:
                    // The Say It type is the selected middle item's id cast to SayItType, so those
                    // ids must match the enum's numeric values. The pack list is then requested
                    // with that type and the selected level.
                    PlayData.Instance.SelectedSayItType = (PlayData.SayItType)PlayData.Instance.PlayGameInfo.middleItem.id;
                    yield return isSayItApiData.GetPackList((int)PlayData.Instance.SelectedSayItType, PlayData.Instance.SelectedSayItLevel);
                    if (isSayItApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;

                case PageType.SayItBookVocabulary:
                    // Both Say It book pages share isSayItApiData, and each reads its isSuccess
                    // right after its own request.
                    yield return isSayItApiData.SayItWordList();
                    if (isSayItApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;

                case PageType.SayItBookSentence:
                    yield return isSayItApiData.SayItSentenceList();
                    if (isSayItApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;
                case PageType.SpeachTraining:
                    {
                        // The speech training menu pages need no request but are still awaited
                        // until ready before LoadEnd.
                        ReleaseObject(newPage);
                        GameObject speachTrainingObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        while (speachTrainingObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;
                case PageType.SpeachTrainingGenre:
                    {
                        ReleaseObject(newPage);
                        GameObject speachTrainingGenreObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        while (speachTrainingGenreObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;
                case PageType.SpeachTrainingSelect:
                    {
                        // The speech training place list is keyed by the selected quest genre, the
                        // same selection QuestSelect uses.
                        yield return isSpkngTrApiData.GetPlaceList((int)PlayData.Instance.SelectedQuestGenre);

                        if (isSpkngTrApiData.isSuccess)
                        {
                            ReleaseObject(newPage);
                            GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                            while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                            {
                                yield return null;
                            }
                        }
                        LoadEnd();
                    }
                    break;
                case PageType.SpeachTrainingTopic:
                    // Topics are requested by the selected middle item and the selected speech
                    // training type cast to int.
                    yield return isSpkngTrApiData.GetTopicList(PlayData.Instance.SelectedMiddleItemId, (int)PlayData.Instance.SelectedSpeachTrainingType);
                    if (isSpkngTrApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;
                case PageType.MiniLesson:
                    yield return isMiniLessonApiData.GetMiniLessonList();
                    if (isMiniLessonApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;
                case PageType.RolePlay:
                    yield return isRolePlayApiData.GetCategoryList();
                    if (isRolePlayApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;
                case PageType.RolePlaySelect:
                    // Subcategories are requested by the role-play category chosen on the RolePlay
                    // page.
                    yield return isRolePlayApiData.GetSubCategoryList(PlayData.Instance.SelectRolePlayCategoryId);
                    if (isRolePlayApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;
                case PageType.SpeakingCheck:
                case PageType.OPPT:
                    // SpeakingCheck and OPPT share one topic request, keyed by the selected
                    // role-play subcategory id rather than the middle item id used in
                    // SmallItemSelect.
                    yield return isRolePlayApiData.GetTopicList(PlayData.Instance.SelectRolePlaySubCategoryId);
                    {
                        bool setFlag = isRolePlayApiData.isSuccess; ;

                        if (setFlag)
                        {
                            ReleaseObject(newPage);
                            GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                            while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                            {
                                yield return null;
                            }
                        }
                        LoadEnd();
                    }
                    break;
                case PageType.MiniGame:

                    ReleaseObject(newPage);
                    ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    LoadEnd();
                    break;

                case PageType.MiniGameSelect:
                    {
                        // The level list is requested by the selected mini-game type cast to int.
                        // The fight game uses the separate MiniGameLevelList2 request below.
                        yield return isMiniGameApiData.MiniGameLevelList((int)PlayData.Instance.SelectedMiniGameType);
                        bool setFlag = isMiniGameApiData.isSuccess;

                        if (setFlag)
                        {
                            ReleaseObject(newPage);
                            GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                            while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                            {
                                yield return null;
                            }
                        }
                        LoadEnd();
                    }
                    break;
                case PageType.MiniGameFGSelect:
                    {
                        yield return isMiniGameApiData.MiniGameLevelList2();
                        bool setFlag = isMiniGameApiData.isSuccess;

                        if (setFlag)
                        {
                            ReleaseObject(newPage);
                            GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                            while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                            {
                                yield return null;
                            }
                        }
                        LoadEnd();
                    }
                    break;


                case PageType.MiniGameFGPattern:
                    {
                        // The pattern list uses the level chosen on the previous page, and the
                        // pack list below uses the chosen pattern. Each of these pages therefore
                        // depends on the selection stored by the page before it.
                        yield return isMiniGameApiData.MiniGamePatternList(PlayData.Instance.PlayGameInfo.isLitningLevel.id);
                        bool setFlag = isMiniGameApiData.isSuccess;

                        if (setFlag)
                        {
                            ReleaseObject(newPage);
                            GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                            while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                            {
                                yield return null;
                            }
                        }
                        LoadEnd();
                    }
                    break;
                case PageType.MiniGameFGPack:
                    {
                        yield return isMiniGameApiData.MiniGamePackList(PlayData.Instance.PlayGameInfo.isLitningPattern.id);
                        bool setFlag = isMiniGameApiData.isSuccess;

                        if (setFlag)
                        {
                            ReleaseObject(newPage);
                            GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                            while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                            {
                                yield return null;
                            }
                        }
                        LoadEnd();
                    }
                    break;

                case PageType.Special:

                    ReleaseObject(newPage);
                    ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    LoadEnd();
                    break;
                case PageType.SpecialSelect:
                    yield return isCollaborationApiData.GetCollaboList((int)PlayData.Instance.SelectedSpecialType);

                    if (isCollaborationApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;
                case PageType.Map:
                    // The map is requested for the player's own user id.
                    yield return isHomeApiControer.HomeShopList(PlayData.Instance.UserID);
                    if (isHomeApiControer.isSuccess)
                    {
                        ReleaseObject(newPage);
                        // The map takes the header's sibling index, which moves the header one
                        // place later so it stays drawn above the map. The map page is not awaited
                        // for isReady.
                        ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran).transform.SetSiblingIndex(m_headerController.gameObject.transform.GetSiblingIndex());
                    }

                    LoadEnd();
                    break;
                case PageType.View:
                case PageType.FriendView:
                    ReleaseObject(newPage);
                    // View and FriendView load without a request. After the switch, only View
                    // keeps the interior visible and switches it into view mode; FriendView hides
                    // the interior.
                    GameObject viewObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    while (viewObj.GetComponent<PrefabObjectBase>().isReady == false)
                    {
                        yield return null;
                    }

                    LoadEnd();
                    break;
                case PageType.Edit:
                    // After the furniture list succeeds and the edit page is created, the interior
                    // is shown and switched into edit mode. On failure neither happens here, but
                    // the handling after the switch still shows the interior and the tap view for
                    // Edit.
                    yield return isInventoryApiData.InventroryFurnList();

                    if (isInventoryApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);

                        ShopEditManager.Instance.isInteriorController.isInteriorView.SetSelfView(true);
                        ShopEditManager.Instance.isInteriorController.SetChangeEditEdit();

                    }
                    LoadEnd();

                    break;
                case PageType.Mission:
                    yield return isMissionApiData.MissionList();

                    if (isMissionApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;
                case PageType.Profile:
                    yield return isProfileApiData.GetProfile();

                    if (isProfileApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    }
                    LoadEnd();

                    break;

                case PageType.Vocabulary:
                    ReleaseObject(newPage);
                    GameObject vocabularyObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    while (vocabularyObj.GetComponent<PrefabObjectBase>().isReady == false)
                    {
                        yield return null;
                    }
                    LoadEnd();

                    break;

                case PageType.Sentence:
                    ReleaseObject(newPage);
                    GameObject sentenceObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    while (sentenceObj.GetComponent<PrefabObjectBase>().isReady == false)
                    {
                        yield return null;
                    }
                    LoadEnd();

                    break;
                case PageType.Option:
                    // Option and MicSetting both load the settings first and build their page only
                    // on success.
                    yield return isSettingApiData.SettingLoad();
                    if (isSettingApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    }
                    LoadEnd();
                    break;
                case PageType.MicSetting:
                    yield return isSettingApiData.SettingLoad();
                    if (isSettingApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    }
                    LoadEnd();
                    break;

                case PageType.Contact:
                case PageType.Terms:
                case PageType.License:
                case PageType.Help:
                    // These informational pages load without a request or an isReady wait.
                    ReleaseObject(newPage);
                    ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    LoadEnd();
                    break;

                case PageType.Purchase:

                    // Loads the charge list and copies its isIAP flag into PlayData. In-app
                    // purchasing is initialized once per session: StartInit is called and the
                    // status is polled each frame until it reads Initialize, which sets
                    // isIAPInitRun, or InitializeError. On InitializeError, or when the charge
                    // list request fails, the code jumps to Menu instead of building the Purchase
                    // page, and the cached pages are still released.
                    yield return isChargesApiData.GetList();

                    if (isChargesApiData.isSuccess)
                    {
                        PlayData.Instance.isIAP = isChargesApiData.isIAP;

                        if (!PlayData.Instance.isIAPInitRun)
                        {
                            IAPManager.Instance.StartInit();
                            while (true)
                            {
                                yield return null;

                                if (IAPManager.Instance.isIPAStatus == IAPManager.IPAStatus.Initialize)
                                {
                                    // isIAPInitRun is set only on success, so after an
                                    // initialization error the next visit to Purchase calls
                                    // StartInit again.
                                    PlayData.Instance.isIAPInitRun = true;
                                    break;
                                }
                                else if (IAPManager.Instance.isIPAStatus == IAPManager.IPAStatus.InitializeError)
                                {
                                    break;
                                }
                            }
                        }

                        //IAPのセットアップに失敗
                        if (IAPManager.Instance.isIPAStatus == IAPManager.IPAStatus.InitializeError)
                        {
                            // The jump to Menu is requested before this coroutine finishes. This
                            // run still goes on through the title, menu, fade-in and footer steps
                            // after the switch with newPage as Purchase.
                            PageJump(PageType.Menu);
                            ReleaseObject(newPage);
                        }
                        else
                        {
                            ReleaseObject(newPage);
                            ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        }
                    }
                    else
                    {
                        PageJump(PageType.Menu);
                        ReleaseObject(newPage);
                    }

                    LoadEnd();
                    break;
                case PageType.Record:
                    // Record and History each build their page only when the record request
                    // succeeds; History passes 0 to GetHistory.
                    yield return isRecordApiData.GetGrade();

                    if (isRecordApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);

                    }
                    LoadEnd();
                    break;
                case PageType.History:
                    yield return isRecordApiData.GetHistory(0);
                    if (isRecordApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    }
                    LoadEnd();
                    break;

                case PageType.Guild:
                    yield return isGuildApiData.GuildList();
                    if (isGuildApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;
                case PageType.GuildCreate:
                case PageType.GuildCode:
                    // Guild creation and code entry open without a request.
                    ReleaseObject(newPage);
                    ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    LoadEnd();
                    break;
                case PageType.OfficialGuild:
                    yield return isGuildApiData.OfficialGuild();

                    if (isGuildApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;
                case PageType.GuildTop:
                    {
                        // On failure the cached pages are released, a jump to the guild list is
                        // requested and the coroutine ends with yield break. For this call, the
                        // title, interior, fade-in and footer steps after the switch therefore do
                        // not run.
                        yield return isGuildApiData.GuildTop(1, PlayData.Instance.isGuildId);
                        if (isGuildApiData.isSuccess)
                        {
                            ReleaseObject(newPage);
                            GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                            while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                            {
                                yield return null;
                            }
                            LoadEnd();
                        }
                        else
                        {
                            ReleaseObject(newPage);
                            PageJump(PageType.Guild);
                            yield break;
                        }
                    }
                    break;
                case PageType.GuildMember:
                    // Member, mission and unapproved lists all use the guild id stored in PlayData
                    // and read the shared isGuildApiData.isSuccess right after each request.
                    yield return isGuildApiData.GuildMember(1, PlayData.Instance.isGuildId);

                    if (isGuildApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;
                case PageType.GuildInfo:
                    // When isGuildCreate is true, the info page opens without requesting guild
                    // info. Otherwise the info is fetched by the stored guild id and the page is
                    // built only on success.
                    if (PlayData.Instance.isGuildCreate == true)
                    {
                        ReleaseObject(newPage);
                        ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    }
                    else
                    {
                        yield return isGuildApiData.GuildInfo(PlayData.Instance.isGuildId);

                        if (isGuildApiData.isSuccess)
                        {
                            ReleaseObject(newPage);
                            ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        }
                    }
                    LoadEnd();
                    break;
                case PageType.GuildMission:

                    yield return isGuildApiData.GuildMission(PlayData.Instance.isGuildId);

                    if (isGuildApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;
                case PageType.GuildUnconfirm:

                    yield return isGuildApiData.GuildUnapproved(PlayData.Instance.isGuildId);

                    if (isGuildApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;

                case PageType.Friend:
                    // The friend list and present box are requested with true, and their pages are
                    // created without an isReady wait.
                    yield return isFriendApiData.FriendList(true);
                    if (isFriendApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    }
                    LoadEnd();
                    break;

                case PageType.StudyChartMajor:
                    // Major items are fetched once. When isGetMajor is already true, isSuccess is
                    // forced to true so the earlier result is reused without a request.
                    if(!isStudyMapApiData.isGetMajor)
                    {
                        yield return isStudyMapApiData.Major();
                    }else
                    { 
                        Debug.Log("大項目通信をしない");
                        isStudyMapApiData.isSuccess = true;
                    }

                    if (isStudyMapApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    }
                    LoadEnd();
                    break;

                case PageType.StudyChartMedium:
                    {
                        List<StudyChartMediumItem> _mediumItemList = null;
                        // Medium lists are cached in mediumStackDict under the ToString of the
                        // selected contents. A hit copies the stored list into mediumItemList and
                        // forces isSuccess; a miss makes the request.
                        string _name = PlayData.Instance.SelectedStudyChartContents.ToString();
                        if (!isStudyMapApiData.mediumStackDict.TryGetValue(_name, out _mediumItemList))
                        {
                            yield return isStudyMapApiData.Medium(PlayData.Instance.SelectedStudyChartContents);
                        }
                        else
                        {
                            Debug.Log("中項目通信をしない");
                            isStudyMapApiData.mediumItemList = _mediumItemList;
                            isStudyMapApiData.isSuccess = true;
                        }

                        if (isStudyMapApiData.isSuccess)
                        {
                            ReleaseObject(newPage);
                            GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                            while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                            {
                                yield return null;
                            }
                        }
                        LoadEnd();
                    }


                    break;
                case PageType.StudyChartSmall:
                    {
                        List<StudyChartSmallItem> _smallItemList = null;
                        // Small lists are keyed by the ToString of the contents joined to the
                        // ToString of the sub-contents with no separator. A stored list is reused
                        // only when that combined string matches; otherwise Small is requested.
                        string _name = PlayData.Instance.SelectedStudyChartContents.ToString() + PlayData.Instance.SelectedStudyChartSubContents.ToString();
                        if (!isStudyMapApiData.smallStackDict.TryGetValue(_name, out _smallItemList))
                        {
                            yield return isStudyMapApiData.Small(PlayData.Instance.SelectedStudyChartContents, PlayData.Instance.SelectedStudyChartSubContents);
                        }
                        else
                        {
                            Debug.Log("小項目通信をしない");
                            isStudyMapApiData.smallItemList = _smallItemList;
                            isStudyMapApiData.isSuccess = true;
                        }

                        if (isStudyMapApiData.isSuccess)
                        {
                            ReleaseObject(newPage);
                            GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                            while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                            {
                                yield return null;
                            }
                        }
                        LoadEnd();
                    }
                    break;

                case PageType.News:
                    // The notice list and, below, the present box and collection follow the same
                    // rule: the page is built only on a successful request, and LoadEnd runs
                    // either way.
                    yield return isNewsApiData.NoticeList();

                    if (isNewsApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    }
                    LoadEnd();
                    break;

                case PageType.Present:
                    yield return isPresentBoxApiData.PresentBox(true);

                    if (isPresentBoxApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                    }
                    LoadEnd();
                    break;
                case PageType.Collections:
                    yield return isInventoryApiData.InventoryCollection();
                    if (isInventoryApiData.isSuccess)
                    {
                        ReleaseObject(newPage);
                        GameObject inventoryObj = ResourceAccessorForPageJump.GetPagePrefab(newPage, m_parentTran);
                        while (inventoryObj.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                    }
                    LoadEnd();
                    break;

                default:
                    break;
            }

            // SmallItemSelect keeps the title set by the caller or by its Training branch. Every
            // other page gets its own title, even when its data request failed.
            if (newPage != PageType.SmallItemSelect)
            {
                SetTitle(newPage);
            }

            // The menu button view is updated for every destination, including failed loads.
            SetMenuButtonView(newPage);
            // The interior and its tap view stay visible only for Home, Edit and View, and View
            // also switches the interior controller into view mode. Every other page, FriendView
            // included, hides both.
            if (newPage == PageType.Home)
            {
                ShopEditManager.Instance.isInteriorController.isInteriorView.SetSelfView(true);
                isTapView.gameObject.SetActive(true);
            }
            else if (newPage==PageType.Edit)
            {
                ShopEditManager.Instance.isInteriorController.isInteriorView.SetSelfView(true);
                isTapView.gameObject.SetActive(true);
            }else if (newPage == PageType.View)
            {
                ShopEditManager.Instance.isInteriorController.isInteriorView.SetSelfView(true);
                ShopEditManager.Instance.isInteriorController.SetChangeView();
                isTapView.gameObject.SetActive(true);
            }
            else
            {
                ShopEditManager.Instance.isInteriorController.isInteriorView.SetSelfView(false);
                isTapView.gameObject.SetActive(false);
            }

            // Home restores the sorting override released at the start of this coroutine and
            // returns the interior to its base edit state.
            if(newPage == PageType.Home)
            {
                isOverrideSorting.Set();
                ShopEditManager.Instance.isInteriorController.SetChangeEditBase();
            }

            // SceneJump means the page was opened while arriving from another scene. The category
            // is reset to Non so later jumps fade normally, and the transition screen plays its
            // exit animation instead of a fade-in.
            if (PlayData.Instance.isPageTop == PlayData.Category.SceneJump)
            {
                PlayData.Instance.isPageTop = PlayData.Category.Non;
                SceneTransitionLoading.Instance().AfterAnimation();

                while (SceneTransitionLoading.Instance().IsRunning)
                {
                    yield return null;
                }
            }
            else
            {
                // Every other value of isPageTop fades the screen in, including the category
                // values that skipped the fade-out at the start.
                FadeManager.FadeIn();
                while (FadeManager.IsFade())
                {
                    yield return null;
                }
            }
            if (m_fadeInAction != null)
            {
                m_fadeInAction();
                while (isFadeInWait)
                {
                    yield return null;
                }
                m_fadeInAction = null;
            }

            // The footer's event handling is switched on only at the very end, after the fade-in
            // hook has finished.
            if (isClick) isClick = false;
            m_homeButtonController.ResetIsFooterButton();
            m_homeButtonController.SetEventEnable(true);

        }

        /// <summary>
        /// コンテンツが読み込まれた時に画面無しのイベントを発動する
        /// </summary>
        public void LoadEnd()
        {
            // Enables the footer button for the page in nowPage. It forwards without a null check,
            // so the footer controller must exist.
            m_homeButtonController.SetValidHomeButton(nowPage, true);
        }
        #region ReleaseObject
        /// <summary>
        /// キャッシュされたデータを削除する
        /// </summary>
        /// <param name="newPage"></param>
        private void ReleaseObject(PageType newPage)
        {
            // Clears, through ResourceAccessorForPageJump, the cached prefab of each page type
            // listed here, then unloads asset bundles and unused assets and forces a garbage
            // collection. In most cases it runs only after the new page's data request succeeded,
            // just before that page is instantiated. The same fixed list is cleared whatever the
            // destination, and page types missing from it, such as SayItSelectPack or OPPT, are
            // not passed to Clear.
            ResourceAccessorForPageJump.Clear(PageType.Inventory);
            ResourceAccessorForPageJump.Clear(PageType.Factory);
            ResourceAccessorForPageJump.Clear(PageType.Study);
            ResourceAccessorForPageJump.Clear(PageType.Quest);
            ResourceAccessorForPageJump.Clear(PageType.QuestSelect);

            ResourceAccessorForPageJump.Clear(PageType.SmallItemSelect);

            ResourceAccessorForPageJump.Clear(PageType.Story);
            ResourceAccessorForPageJump.Clear(PageType.EpisodeSelect);
            ResourceAccessorForPageJump.Clear(PageType.Training);
            ResourceAccessorForPageJump.Clear(PageType.SayItSelect);
            ResourceAccessorForPageJump.Clear(PageType.SayItBookVocabulary);
            ResourceAccessorForPageJump.Clear(PageType.SpeachTraining);
            ResourceAccessorForPageJump.Clear(PageType.SpeachTrainingGenre);
            ResourceAccessorForPageJump.Clear(PageType.SpeachTrainingSelect);
            ResourceAccessorForPageJump.Clear(PageType.SpeachTrainingTopic);
            ResourceAccessorForPageJump.Clear(PageType.RolePlay);
            ResourceAccessorForPageJump.Clear(PageType.MiniLesson);
            ResourceAccessorForPageJump.Clear(PageType.MiniGame);
            ResourceAccessorForPageJump.Clear(PageType.MiniGameSelect);
            ResourceAccessorForPageJump.Clear(PageType.Special);

            ResourceAccessorForPageJump.Clear(PageType.SpecialSelect);

            ResourceAccessorForPageJump.Clear(PageType.Menu);
            ResourceAccessorForPageJump.Clear(PageType.Help);
            ResourceAccessorForPageJump.Clear(PageType.Option);
            ResourceAccessorForPageJump.Clear(PageType.MicSetting);
            ResourceAccessorForPageJump.Clear(PageType.Contact);
            ResourceAccessorForPageJump.Clear(PageType.Terms);
            ResourceAccessorForPageJump.Clear(PageType.License);
            ResourceAccessorForPageJump.Clear(PageType.Purchase);

            ResourceAccessorForPageJump.Clear(PageType.Map);
            ResourceAccessorForPageJump.Clear(PageType.View);
            ResourceAccessorForPageJump.Clear(PageType.Edit);
            ResourceAccessorForPageJump.Clear(PageType.Mission);

            ResourceAccessorForPageJump.Clear(PageType.Guild);
            ResourceAccessorForPageJump.Clear(PageType.GuildCreate);
            ResourceAccessorForPageJump.Clear(PageType.GuildCode);
            ResourceAccessorForPageJump.Clear(PageType.OfficialGuild);
            ResourceAccessorForPageJump.Clear(PageType.GuildTop);
            ResourceAccessorForPageJump.Clear(PageType.GuildMember);
            ResourceAccessorForPageJump.Clear(PageType.GuildInfo);
            ResourceAccessorForPageJump.Clear(PageType.GuildMission);
            ResourceAccessorForPageJump.Clear(PageType.GuildUnconfirm);

            ResourceAccessorForPageJump.Clear(PageType.News);
            ResourceAccessorForPageJump.Clear(PageType.Present);
            ResourceAccessorForPageJump.Clear(PageType.Friend);

            //マスターページのキャッシュ解除
            ResourceAccessorForPageJump.Clear(PageType.StudyChartMajor);
            //ミドルページのキャッシュ解除
            ResourceAccessorForPageJump.Clear(PageType.StudyChartMedium);
            //スモールページのキャッシュ解除
            ResourceAccessorForPageJump.Clear(PageType.StudyChartSmall);

            //全国記録、履歴、単語、フレーズ
            ResourceAccessorForPageJump.Clear(PageType.Record);
            ResourceAccessorForPageJump.Clear(PageType.History);
            ResourceAccessorForPageJump.Clear(PageType.Vocabulary);
            ResourceAccessorForPageJump.Clear(PageType.Sentence);
            ResourceAccessorForPageJump.Clear(PageType.Collections);
            ResourceAccessorForPageJump.Clear(PageType.Profile);

            //メインメモリの解除
            AssetBundleManager.Instance.ClearAssetBundle(false);
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
        #endregion

        #region Popup

        private IEnumerator ShowNoticePopup()
        {
            // Shows each notification from the home data in turn in a large popup. A notice is
            // skipped when its EndDataTime is set and already past in local time. For each shown
            // notice it builds a News entry, formats its DataTime, places a news cell in the popup
            // and waits until the close callback sets close. An empty list shows nothing and
            // returns at once.
            bool close = false;
            int noticeCount = PlayData.Instance.isApiData.ishomeShopDatas.notificationDatas.Count;
            for (int num = 0; num < noticeCount; ++num)
            {
                if (PlayData.Instance.isApiData.ishomeShopDatas.notificationDatas[num].EndDataTime != null)
                {
                    DateTime endDateTime = Utility.GetLocalDateTime((long)PlayData.Instance.isApiData.ishomeShopDatas.notificationDatas[num].EndDataTime);
                    if (DateTime.Now > endDateTime)
                    {
                        continue;
                    }
                }
                // close is reset before each popup, so the wait below holds until this notice's
                // own callback runs.
                close = false;

                News news = new News();
                news.newsType = PlayData.Instance.isApiData.ishomeShopDatas.notificationDatas[num].Type;
                news.newsTitle = PlayData.Instance.isApiData.ishomeShopDatas.notificationDatas[num].Title;
                news.newsText = PlayData.Instance.isApiData.ishomeShopDatas.notificationDatas[num].Body;
                news.isNew = false;
                DateTime dateTime = Utility.GetLocalDateTime((long)PlayData.Instance.isApiData.ishomeShopDatas.notificationDatas[num].DataTime);
                // Formats as year/month/day hour:minute:second with zero padding, four digits for
                // the year and two for each other part. Month 3, day 7 and hour 9 appear as 03, 07
                // and 09.
                string dateString = string.Format("{0:0000}/{1:00}/{2:00} {3:00}:{4:00}:{5:00}", dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);
                news.updateDate = dateString;
                GameObject obj = GetPopupLarge();
                GameObject newsObj = ResourceAccessor.GetCommonPrefab("oth_news_list_layout_root");
                // The cell is stripped with RemoveComponent, parented into the popup and then
                // filled with the news data and an empty Rect.
                newsObj.GetComponent<NewsDataCell>().RemoveComponent();
                newsObj.SetParent(obj, true);
                newsObj.GetComponent<NewsDataCell>().SetupNewsInfo(news, new Rect());
                obj.GetComponent<PopupL_Controller>().NoticePopup(PlayData.Instance.isApiData.ishomeShopDatas.notificationDatas[num].Body, newsObj, () =>
                {
                    close = true;
                    // num is still the current index when this callback runs, because the loop is
                    // suspended in the wait below until the popup closes. Only closing the notice
                    // at the last index advances isStatus.
                    if (num == noticeCount - 1)
                    {
                        this.isStatus++;
                    }
                    ReleasePopup();
                });
                while (!close)
                {
                    if (close)
                    {
                        break;
                    }
                    yield return null;
                }
            }
        }

        private IEnumerator ShowLoginBonus(string loginBonusTitle,LoginBonusController.LoginBonusType type)
        {
            // Waits a tenth of a second, creates the login bonus prefab under the object named
            // Main, and passes it the title and type. The OK action clears that prefab, unloads
            // unused assets and advances isStatus by one. The coroutine itself returns one frame
            // after setup, so callers wait on isStatus rather than on this coroutine.
            yield return new WaitForSeconds(0.1f);
            GameObject loginBonusObj = ResourceAccessor.GetPrefab("root_loginbonus_layout_root", GameObject.Find("Main").transform);
            loginBonusObj.GetComponent<LoginBonusController>().SetLoginBonusInfo(loginBonusTitle,type);
            loginBonusObj.GetComponent<LoginBonusController>().SetOKAction(() =>
            {
                ResourceAccessor.Clear("root_loginbonus_layout_root");
                loginBonusObj = null;
                Resources.UnloadUnusedAssets();
                this.isStatus++;
            });
            yield return null;
        }

        private IEnumerator ShowGeneralDiaLog()
        {
            // Shows the popup message text from the home data in a middle popup. It first yields
            // on the popup's own ShowNoticePopup coroutine, then waits each frame until the close
            // callback clears isOpen. That callback advances isStatus from GeneralDiaLog to
            // HowToPlay and releases the popup.
            bool isOpen = true;
            string message = PlayData.Instance.isApiData.ishomeShopDatas.popupMessages;
            GameObject popup = GetPopupMiddle();
            yield return popup.GetComponent<PopupM_Controller>().ShowNoticePopup(message, () =>
            {
                isOpen = false;
                this.isStatus++;
                ReleasePopup();
            });
            while (isOpen)
            {
                if (!isOpen)
                {
                    this.isStatus++;
                    break;
                }
                yield return null;
            }
            yield return null;
        }

        /// <summary>
        /// 生成なし小ポップアップを取得
        /// </summary>
        /// <returns></returns>
        public GameObject GetPopupSmall()
        {
            // This getter and the ones below, together with the release helpers, forward to
            // PopupManager so pages can reach them through the HomeManager instance.
            return PopupManager.GetPopupSmall();
        }

        /// <summary>
        /// 生成なし中ポップアップを取得
        /// </summary>
        /// <returns></returns>
        public GameObject GetPopupMiddle()
        {
            return PopupManager.GetPopupMiddle();
        }


        /// <summary>
        /// 生成なし大ポップアップを取得
        /// </summary>
        /// <returns></returns>
        public GameObject GetPopupLarge()
        {
            return PopupManager.GetPopupLarge();
        }

        /// <summary>
        /// 小ポップアップを閉じる
        /// </summary>
        public void ReleasePopupS()
        {
            PopupManager.ReleasePopupS();
        }

        /// <summary>
        /// 中ポップアップを閉じる
        /// </summary>
        public void ReleasePopupM()
        {
            PopupManager.ReleasePopupM();
        }

        /// <summary>
        /// 数字ポップアップを閉じる
        /// </summary>
        public void ReleasePopupNum()
        {
            PopupManager.ReleasePopupNum();
        }

        /// <summary>
        /// ポップアップを閉じる
        /// </summary>
        public void ReleasePopup()
        {
            PopupManager.ReleasePopup();
        }

        /// <summary> ポップアップが存在しているか </summary>
        public bool IsExistPopUp()
        {
            return PopupManager.IsExistPopUp();
        }

        /// <summary>
        /// OKのポップアップを表示する
        /// </summary>
        /// <param name="message"></param>
        /// <param name="okAction"></param>
        public void ShowOkPopup(string message, UnityEngine.Events.UnityAction okAction = null, bool isError = false, bool isTextOverflow = false)
        {
            // isError selects the Error title and info level; otherwise the title is Empty and the
            // level Normal. With no okAction, OK just releases the popup. A supplied okAction
            // replaces that default instead of running alongside it.
            PopupS_Controller.TitleType titleType = isError ? PopupS_Controller.TitleType.Error : PopupS_Controller.TitleType.Empty;
            PopupS_Controller.InfoLevel infoLevel = isError ? PopupS_Controller.InfoLevel.Error : PopupS_Controller.InfoLevel.Normal;

            var okPopup = GetPopupSmall().GetComponent<PopupS_Controller>();

            okPopup.OkPopup(titleType, infoLevel, message, okAction != null ? okAction : ReleasePopup, isTextOverflow);
        }

        /// <summary>
        /// Closeのポップアップを表示する
        /// </summary>
        /// <param name="message"></param>
        /// <param name="closeAction"></param>
        public void ShowClosePopup(string message, UnityEngine.Events.UnityAction closeAction)
        {
            // Always uses the Empty title and the Normal info level, and passes closeAction
            // through unchanged.
            GetPopupSmall().GetComponent<PopupS_Controller>().ClosePopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, message, closeAction);
        }

        /// <summary>
        /// OK,Cancelのあるポップアップを表示する
        /// </summary>
        /// <param name="message"></param>
        /// <param name="okAction"></param>
        /// <param name="cancelAction"></param>
        public void ShowOkCancelPopup(string message, UnityEngine.Events.UnityAction okAction, UnityEngine.Events.UnityAction cancelAction)
        {
            // The OK/Cancel and Yes/No variants also use the Empty title and Normal level. Their
            // actions are passed as given, with no default that releases the popup.
            GetPopupSmall().GetComponent<PopupS_Controller>().OkCancelPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, message, okAction, cancelAction);
        }

        /// <summary>
        /// Yes,Noのあるポップアップを表示する
        /// </summary>
        /// <param name="message"></param>
        /// <param name="yesAction"></param>
        /// <param name="noAction"></param>
        public void ShowYesNoPopup(string message, UnityEngine.Events.UnityAction yesAction, UnityEngine.Events.UnityAction noAction)
        {
            GetPopupSmall().GetComponent<PopupS_Controller>().YesNoPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, message, yesAction, noAction);
        }

        public void ShowNewsPopup(string message, GameObject newsObj)
        {
            // The large news popup releases itself through ReleasePopup when closed.
            GetPopupLarge().GetComponent<PopupL_Controller>().NewsPopup(message, newsObj, ReleasePopup);
        }

        public int GetCategoryNo(InteriorData.Category type)
        {
            // Maps interior categories to numbers: Furniture gives 1, Sundries 2, Wall 3 and Rug
            // 4. Every other category falls through to 9.
            switch (type)
            {
                case InteriorData.Category.Furniture:
                    return 1;
                case InteriorData.Category.Sundries:
                    return 2;
                case InteriorData.Category.Wall:
                    return 3;
                case InteriorData.Category.Rug:
                    return 4;
                default:
                    return 9;
            }
        }

        #endregion

        /// <summary>
        /// 画面遷移処理
        /// </summary>
        private IEnumerator PurchaseSceneMoveCheck(Action _callback)
        {
            // Creates the connection object through FadeManager and then calls the network
            // reachability check before finishing.
            FadeManager.CreateConnectObject();

            //通信前にネットワークチェック。
            WebApiManager.Instance.IsNetworkReachable();

            yield break;
        }

        /// <summary>
        /// 課金状態のチェックリザルトのダイアログ
        /// </summary>
        private void OpenPurchaseCheckDialog()
        {
        }

        private void SubscriptionCancelPopup_Organization()
        {
            // Shows a middle popup with the Support title and the organization cancellation text
            // from DataManager; OK releases it through PopupManager.
            PopupManager.GetPopupMiddle().GetComponent<PopupM_Controller>().OkPopup(PopupM_Controller.TitleType.Support, PopupManager.ReleasePopup, DataManager.Instance.GetSubscriptionCancel(DataManager.PurchaseCheckType.OrganizationText).text);
        }
    }
}
