/*
 * Runs the study home screen: it fills the header labels from the login data, wires up the footer,
 * hamburger-menu and nickname buttons, and moves between pages through PageJump. PageJump sets the
 * isWait lock and starts LoadPageObject, which does these steps in order: an optional action
 * before the fade-out, the fade-out, an optional action behind the black screen, building the
 * target page, the fade-in and an optional action after it, and then it releases the lock and
 * records isStatus. The unit page shows unit buttons two per row, and choosing one opens the
 * lesson page. There, LessonCloseOpen expands and collapses lesson cells in place with a short
 * height and scroll animation. Most tap handlers check and set isWait, so only one page change or
 * lesson expansion runs at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

using HTTPRequest = BestHTTP.HTTPRequest;
using HTTPResponse = BestHTTP.HTTPResponse;
using HTTPMethods = BestHTTP.HTTPMethods;
using HTTPStatusCode = BestHTTP.HTTPStatusCode;

using ToolSystem;
using ToolSystem.Gfx;
using Project.Common;
using Project.Home;

namespace Project.StudyHome
{
    /// <summary>
    /// One component owns the whole study home canvas: header, side menu, both scroll lists,
    /// footer, badges and page switching. Instance() finds it through a fixed hierarchy path. The
    /// two HideInInspector references, isStudyHomeApiController and commonBgControllerStudy, are
    /// never assigned in this class. LoadPageObject and the menu methods dereference them, so they
    /// must be set on this object before Start's first PageJump reaches them.
    /// </summary>
    public class StudyHomeController : Project.Common.PrefabObjectBase
    {
        /// <summary>
        /// Start fills these four labels. The three name labels are filled only when PlayData holds
        /// login response data, while the user code label is always set.
        /// </summary>
        [SerializeField] public Text organizationName;      // 団体名    
        [SerializeField] public Text affiliationName;       // 所属名    
        [SerializeField] public Text userName;              // ニックネーム 
        [SerializeField] public Text userNo;                // コード

        /// <summary>
        /// Start wires userNameButton to the nickname-change flow and logoutButton to the popup
        /// that returns to the title scene.
        /// </summary>
        [SerializeField] public LayoutUGUIButton userNameButton;
        [SerializeField] public LayoutUGUIButton logoutButton;

        /// <summary>
        /// These three side-menu entries each call HomeButton_OnClick with NEWS, VOCABULARYBOOK or
        /// SENTENCEBOOK. That call closes the menu first if it is open.
        /// </summary>
        [SerializeField] public LayoutUGUIButton hamburgerMenuNewsButton;       //おしらせ
        [SerializeField] public LayoutUGUIButton hamburgerMenuVocabularyButton; // 単語帳
        [SerializeField] public LayoutUGUIButton hamburgerMenuSentenceButton;   // 文章帳

        /// <summary>
        /// Throughout this class isOn false goes with an open side menu and true with a closed one.
        /// Start sets it true, and every path that closes the menu sets it back to true.
        /// LoadPageObject also shows this toggle's view only on the STUDY page.
        /// </summary>
        [SerializeField] public Toggle hamburgerMenuButtonToggle;

        // Level01
        [SerializeField] public Transform scrollContent;    // コンテンツ
        /// <summary>
        /// Holds the animation for the first-level unit list. ScrollAnime plays its k01 in and out
        /// clips, and ScrollAnimeFade waits on it before a fade-out.
        /// </summary>
        [SerializeField] public UguiInfoComponent scrollAnim;  // 表示アニメーション用
        /// <summary>
        /// SetUNITList instantiates this prefab once per unit, two to a row. Each copy gets a
        /// StudyHome_L_CellButtonController whose callback goes to UnitSend.
        /// </summary>
        [SerializeField] private GameObject unitButtonPrefab;
        // Level02
        [SerializeField] public Transform scrollContentS;      // コンテンツ
        /// <summary>
        /// SetLessonList sets the content height of this scroll rect, and LessonCloseOpen sets it
        /// again on every animation frame. Its own RectTransform height serves as the viewport
        /// height in the scroll-position math.
        /// </summary>
        [SerializeField] public ScrollRectEx scrollRectSEx;
        [SerializeField] public UguiInfoComponent scrollAnimS;  // 表示アニメーション用
        [SerializeField] public UguiInfoComponent smallTitleAnim;  // 表示アニメーション用
        [SerializeField] public Text smallTitle;                // タイトル
        /// <summary>
        /// CellMButtonPrefab is instantiated once per lesson by SetLessonList. CellSButtonPrefab is
        /// instantiated once per content item inside an expanded lesson by LessonOpen.
        /// </summary>
        [SerializeField] private GameObject CellMButtonPrefab;
        [SerializeField] private GameObject CellSButtonPrefab;

        // SceneChange
        [SerializeField] public UguiInfoComponent studyTopButton;        // フッターボタン
        /// <summary>
        /// FooterButtonStateChange drives the views of these two footer groups. In Start, each
        /// child button of studyTopButton jumps to STUDY and each child of optionButton jumps to
        /// MENU.
        /// </summary>
        [SerializeField] public UguiInfoComponent optionButton;              // フッターボタン

        // Badge
        [SerializeField] public UguiInfoComponent menuBadge;       
        /// <summary>
        /// Start places a badge prefab under both objects. OpenMenu moves the visible badge from
        /// the menu button to the news entry, and CloseMenu moves it back. Both use the newInfo
        /// flag of the current unit list response.
        /// </summary>
        [SerializeField] public UguiInfoComponent newsBadge;       
        
        // WebApi
        [HideInInspector] public StudyHomeApiController isStudyHomeApiController;

        // 背景アニメ用 
        [HideInInspector] public CommonBgControllerStudy commonBgControllerStudy;

        //学習詳細
        [SerializeField] GameObject homeDetailsPrefab;

        /// <summary>
        /// SetUNITDetiles creates this panel from homeDetailsPrefab the first time a unit list has
        /// contentsFlg set, and after that only shows or hides it. LoadPageObject hides it whenever
        /// the target page is not STUDY.
        /// </summary>
        private PushOpenLayoutController isPushOpenLayoutController = default;

        /// <summary>
        /// The lock starts as true, so no tap handler acts until the first LoadPageObject finishes
        /// and sets it false. Handlers that pass the check set it true themselves and rely on a
        /// later step to clear it.
        /// </summary>
        private bool isWait = true;    // Webで処理中は触らせないように
        /// <summary>
        /// Holds the index into lessonDatas of the lesson that is currently expanded, or -1 when
        /// none is. The unit page rebuilds (STUDYTOSUBSTUDY and SUBSTUDY) reset it to -1, because
        /// the lesson cells it pointed at are destroyed.
        /// </summary>
        private int isTapCnt = -1;    // 何回押したか
        /// <summary>
        /// This makes the SUBSTUDY case run its extra Resources.UnloadUnusedAssets and GC.Collect
        /// only on the first entry during this component's lifetime.
        /// </summary>
        private bool isOne = false;

        /// <summary>
        /// SetLessonList adds one entry per lesson row, in lesson order, so an index here equals
        /// the lesson index n passed to the cell callbacks and to LessonCloseOpen.
        /// </summary>
        private List<LessonData> lessonDatas = new List<LessonData>();

        // WebApi
        [HideInInspector] public SettingApiData isSettingApiData = default;
        /// <summary>
        /// Start adds both data objects as components on this GameObject. The OPTION and MicSetting
        /// pages load isSettingApiData, and the NEWS page loads isNewsApiData.
        /// </summary>
        [HideInInspector] public NewsApiData isNewsApiData = default;

        //--------------------------------------------------------
        // シングルトンインスタンス 
        //--------------------------------------------------------
        private static StudyHomeController isInstance = null;
        /// <summary>
        /// Looks up the controller lazily by its full scene path and caches the result, so later
        /// calls skip the search. The lookup only succeeds once the layout prefab has been
        /// instantiated under uGuiCanvas/Main with its default "(Clone)" name.
        /// </summary>
        public static StudyHomeController Instance()
        {
            if (isInstance == null)
            {
                isInstance = GameObject.Find("uGuiCanvas/Main/root_home_2_layout_root(Clone)").GetComponent<StudyHomeController>();
            }
            return isInstance;
        }
        //--------------------------------------------------------
        #region NEXTPAGE
        //-------------------------------

        public enum Status
        {
            /// <summary>
            /// non is only the starting value of both status fields. SetTitle falls back to the
            /// Study title for it, and FooterButtonStateChange leaves the footer unchanged for it.
            /// </summary>
            non,
            STUDY,              // 学習ホーム（一番最初の画面）
            /// <summary>
            /// Start reaches this state when PlayData.isPageTopORG is set. The unit list is
            /// rebuilt, and then the unit and lesson stored in PlayGameInfo are reopened without
            /// any tap.
            /// </summary>
            STUDYTOSUBSTUDY,    // 学習ホーム（詳細階層に戻ってきた場合）
            SUBSTUDY,           // 学習ホーム（詳細）
            MENU,               // メニュー
            NEWS,               // おしらせ
            VOCABULARYBOOK,     // 単語帳
            SENTENCEBOOK,       // 文章帳
            OPTION,             // 設定
            MicSetting,         // マイク設定
            Contact,            // お問い合わせ
            Terms,              // 利用規約
            License,            // ライセンス
            Help,               // ヘルプ
            HandOverPassword,   // 引き継ぎ用パスワード
        }
        //-------------------------------
        public Status isStatus = Status.non;
        /// <summary>
        /// LoadPageObject writes this after the fade-out actions and before the page is built, so
        /// it already names the target page while isStatus still names the old one.
        /// </summary>
        public Status isNextStatus = Status.non;

        private Status m_beforePage = Status.non;

        //-------------------------------

        private GameObject m_blackFilter = null;


        /// <summary>
        /// All three actions are one-shot. LoadPageObject calls each at most once and then sets it
        /// to null, and each setter replaces whatever action was registered before.
        /// </summary>
        private UnityAction m_fadeInAction = null;    // フェードイン後に実行する
        private UnityAction m_fadeOutAction = null;   // フェードアウト前に実行する
        private UnityAction m_behindAction = null;    // フェードアウト後フェードイン前に実行する

        /// <summary>
        /// An action sets its flag to true and clears it when its work is done, and LoadPageObject
        /// polls the flag after calling the action. ScrollAnimeFade shows the pattern: it sets
        /// isFadeOutWait before its first yield, and StartCoroutine runs a coroutine up to its
        /// first yield at once, so the flag is already true when the polling loop starts.
        /// </summary>
        public bool isFadeInWait = false;	// プリフェブにわたす時に使う
        public bool isFadeOutWait = false;	// プリフェブにわたす時に使う
        public bool isBehindWait = false;	// プリフェブにわたす時に使う
        #endregion

        #region SetEvent
        public void SetFadeInAction(UnityAction action)
        {
            m_fadeInAction = action;
        }
        public void SetFadeOutAction(UnityAction action)
        {
            m_fadeOutAction = action;
        }
        public void SetBehindAction(UnityAction action)
        {
            m_behindAction = action;
        }
        #endregion SetEvent

        #region NextPage
        //------------------ どうのようにページに遷移するか ------------------
        private IEnumerator LoadPageObject(Status newPage)
        {
            // フォードアウト前事前実行
            if (m_fadeOutAction != null)
            {
                // The page change order is: the action before the fade-out, the fade-out, the
                // behind action, building the page, the title and toggle update, the fade-in, the
                // action after the fade-in, then releasing isWait and setting isStatus. The STUDY
                // and sub-study cases register a fade-out action here that plays their list's exit
                // animation at the start of the next jump.
                m_fadeOutAction();
                while (isFadeOutWait)
                {
                    yield return null;
                }
                m_fadeOutAction = null;
            }

            // フェードアウト 
            FadeManager.FadeOut();
            // FadeOut only starts the fade, so the loop yields each frame until FadeManager
            // reports it has finished, and the page is rebuilt only once the screen is covered.
            while (FadeManager.IsFade())
            {
                yield return null;
            }


            // フォード後前事前実行
            if (m_behindAction != null)
            {
                m_behindAction();
                while (isBehindWait)
                {
                    yield return null;
                }
                m_behindAction = null;
            }

            // The unit details panel is hidden for every target except STUDY. For STUDY,
            // SetUNITDetiles decides later whether to show it.
            if (newPage != Status.STUDY)
            {
                // 詳細を閉じる
                if (isPushOpenLayoutController != null)
                {
                    isPushOpenLayoutController.SetView(false);
                }
            }

            isNextStatus = newPage;

            Debug.Log("::" + newPage);
            // 現在のページを削除します 
            switch (newPage)
            {
                // 学習ホーム（一番最初の画面）
                case Status.STUDY: {
                        // The unit list request runs while this coroutine is suspended at the
                        // yield. Its success callback rebuilds the shared response object, and its
                        // error callback only sets isError. The check after the yield then ends
                        // the coroutine early, so none of the remaining steps of this jump run.
                        bool isError = false;
                        this.ReleaseObject();
                        commonBgControllerStudy.SetBack(false);
                        commonBgControllerStudy.SetEvent(() => { });
                        yield return Project.Common.WebApiManager.Instance.MaterialUnitList(
                            PlayData.Instance.isTeachingMaterialsID,
                            PlayData.Instance.isAffiliationID,
                            (res, apiRet) => {
                                // A new response object replaces the previous one. It copies
                                // contentsFlg, childrenFlg, each unit's id, title and subtitle,
                                // and the next-class unit and lesson ids. SetUNITList uses the
                                // next-class unit id to mark one unit button, and SetLessonList
                                // uses the next-class lesson id to mark one lesson cell.
                                isStudyHomeApiController.isOrganizationUnitListResponse = new Project.Common.WebApiManager.OrganizationUnitListResponse();
                                isStudyHomeApiController.isOrganizationUnitListResponse.contentsFlg = res.contentsFlg;
                                isStudyHomeApiController.isOrganizationUnitListResponse.childrenFlg = res.childrenFlg;
                                isStudyHomeApiController.isOrganizationUnitListResponse.unitLists.Clear();
                                // リストを作成する
                                foreach (var listdata in res.unitDatas)
                                {
                                    var CellData = new Project.Common.WebApiManager.OrganizationUnitListResponse.UnitList();
                                    CellData.unitId = listdata.unitId;
                                    CellData.unitTitle = listdata.unitTitle;
                                    CellData.unitSubTitle = listdata.unitSubTitle;
                                    isStudyHomeApiController.isOrganizationUnitListResponse.unitLists.Add(CellData);
                                }
                                isStudyHomeApiController.isOrganizationUnitListResponse.nextClassScheduleUnitID = res.nextClassScheduleUnitID;

                                isStudyHomeApiController.isOrganizationUnitListResponse.nextClassScheduleLessonID = res.nextClassScheduleLessonID;
                            },
                            (error) =>
                            {
                                isError = true;
                            }
                        );
                        if (isError)
                        {
                            yield break;
                        }
                        Debug.Log("isStudyHomeApiController.isOrganizationUnitListResponse : " + isStudyHomeApiController.isOrganizationUnitListResponse);
                        // もしあらかじめユニットのデータが無かったら ： ユニット表示は飛ばす 
                        if (isStudyHomeApiController.isOrganizationUnitListResponse != null)
                        {
                            Debug.Log("isStudyHomeApiController.isOrganizationUnitListResponse : " + isStudyHomeApiController.isOrganizationUnitListResponse.unitLists.Count);
                            if (isStudyHomeApiController.isOrganizationUnitListResponse.unitLists.Count > 0)
                            {
                                // The unit buttons are built only when the list has entries.
                                // SetUNITDetiles always runs, so the details panel is shown or
                                // hidden even for an empty list.
                                yield return StartCoroutine(SetUNITList(isStudyHomeApiController.isOrganizationUnitListResponse));
                            }

                            SetUNITDetiles(isStudyHomeApiController.isOrganizationUnitListResponse);
                            ScrollAnime(true);

                            // Because isStatus still holds the page being left, a return from
                            // VOCABULARYBOOK, SENTENCEBOOK or NEWS reopens the side menu. Those
                            // pages are reached from the side menu, so the user lands back on it.
                            // Setting isOn to false first keeps the toggle in step with the open
                            // menu. Any other previous page hides the news badge and puts newInfo
                            // on the menu badge.
                            bool sentence = false;
                            if (isStatus == Status.VOCABULARYBOOK)
                            {
                                sentence = true;
                            }
                            else if (isStatus == Status.SENTENCEBOOK)
                            {
                                sentence = true;
                            }
                            else if (isStatus == Status.NEWS)
                            {
                                sentence = true;
                            }

                            if (sentence)
                            {
                                hamburgerMenuButtonToggle.isOn = false;
                                OpenMenu();
                            }
                            else
                            {
                                newsBadge.View.enabled = false;
                                menuBadge.View.enabled = isStudyHomeApiController.isOrganizationUnitListResponse.newInfo;
                            }
                        }

                        // The fade-out action is registered for the next jump away from STUDY. It
                        // plays the unit list's exit animation and holds that jump until the
                        // animation stops.
                        SetFadeOutAction(() =>
                        {
                            StartCoroutine(ScrollAnimeFade());
                        });
                    }
                    break;
                // 学習ホーム（詳細階層に戻ってきた場合）
                case Status.STUDYTOSUBSTUDY: {
                        bool isError = false;
                        // This path rebuilds the unit list without its entry animation
                        // (ScrollAnime(false)) and then restores the lesson view for the unit and
                        // lesson indices saved in PlayGameInfo by UnitSend and LessonOpen.
                        isTapCnt = -1;
                        this.ReleaseObject();
                        yield return Project.Common.WebApiManager.Instance.MaterialUnitList(
                            PlayData.Instance.isTeachingMaterialsID,
                            PlayData.Instance.isAffiliationID,
                            (res, apiRet) => {
                                isStudyHomeApiController.isOrganizationUnitListResponse = new Project.Common.WebApiManager.OrganizationUnitListResponse();
                                isStudyHomeApiController.isOrganizationUnitListResponse.contentsFlg = res.contentsFlg;
                                isStudyHomeApiController.isOrganizationUnitListResponse.childrenFlg = res.childrenFlg;
                                isStudyHomeApiController.isOrganizationUnitListResponse.unitLists.Clear();

                                // リストを作成する

                                foreach (var listdata in res.unitDatas)
                                {
                                    var CellData = new Project.Common.WebApiManager.OrganizationUnitListResponse.UnitList();
                                    CellData.unitId = listdata.unitId;
                                    CellData.unitTitle = listdata.unitTitle;
                                    CellData.unitSubTitle = listdata.unitSubTitle;
                                    isStudyHomeApiController.isOrganizationUnitListResponse.unitLists.Add(CellData);
                                }
                                isStudyHomeApiController.isOrganizationUnitListResponse.nextClassScheduleUnitID = res.nextClassScheduleUnitID;

                                isStudyHomeApiController.isOrganizationUnitListResponse.nextClassScheduleLessonID = res.nextClassScheduleLessonID;

                            },
                            (error) =>
                            {
                                isError = true;
                            }
                        );
                        if (isError)
                        {
                            yield break;
                        }
                        Debug.Log("isStudyHomeApiController.isOrganizationUnitListResponse : " + isStudyHomeApiController.isOrganizationUnitListResponse);
                        if (isStudyHomeApiController.isOrganizationUnitListResponse != null)
                        {
                            Debug.Log("isStudyHomeApiController.isOrganizationUnitListResponse : " + isStudyHomeApiController.isOrganizationUnitListResponse.unitLists.Count);
                            if (isStudyHomeApiController.isOrganizationUnitListResponse.unitLists.Count > 0)
                            {
                                yield return StartCoroutine(SetUNITList(isStudyHomeApiController.isOrganizationUnitListResponse));
                            }

                            ScrollAnime(false);

                            newsBadge.View.enabled = false;
                            menuBadge.View.enabled = isStudyHomeApiController.isOrganizationUnitListResponse.newInfo;

                            // A 0.1 second pause sits between the unit list rebuild and the lesson
                            // list request.
                            yield return new WaitForSeconds(0.1f);
                            // unitCount indexes the freshly fetched unit list, and the guard skips
                            // the lesson request when it is out of range. In that case
                            // isOrganizationUnitListResponseUnitList keeps its earlier value,
                            // which smallTitle reads below.
                            if (PlayData.Instance.PlayGameInfo.unitCount < isStudyHomeApiController.isOrganizationUnitListResponse.unitLists.Count)
                            {
                                // Storing the unit here makes a later SUBSTUDY rebuild, and the
                                // small title, use the same unit as the restored lesson list.
                                isOrganizationUnitListResponseUnitList = isStudyHomeApiController.isOrganizationUnitListResponse.unitLists[PlayData.Instance.PlayGameInfo.unitCount];
                                yield return StartCoroutine(isStudyHomeApiController.LessonList(isOrganizationUnitListResponseUnitList.unitId));
                            }
                            if (isStudyHomeApiController.isOrganizationLessonListResponse != null)
                            {
                                yield return StartCoroutine(SetLessonList(isStudyHomeApiController.isOrganizationLessonListResponse, isStudyHomeApiController.isOrganizationUnitListResponse.nextClassScheduleLessonID));
                                // In IsSolvitraFlag mode the lesson is not reopened automatically,
                                // because opening one can load a scene straight away.
                                if (PlayData.Instance.PlayGameInfo.lessonCount < isStudyHomeApiController.isOrganizationLessonListResponse.lists.Count && !PlayData.Instance.IsSolvitraFlag)
                                {
                                    // lessonCount is checked against the new lesson list before it
                                    // is used as an index. LessonCloseOpen then runs with isTapCnt
                                    // at -1, which was reset above, so it takes the open branch.
                                    yield return StartCoroutine(LessonCloseOpen(isStudyHomeApiController.isOrganizationLessonListResponse.lists[PlayData.Instance.PlayGameInfo.lessonCount], PlayData.Instance.PlayGameInfo.lessonCount));
                                }
                                smallTitle.text = isOrganizationUnitListResponseUnitList.unitTitle;
                            }
                            ScrollAnimeS(true);
                        }
                        // On the sub-study view the shared background shows a back control, and it
                        // returns to STUDY only while no other operation holds isWait. It sets the
                        // lock itself before jumping.
                        commonBgControllerStudy.SetBack(true);
                        commonBgControllerStudy.SetEvent(() => { if (!isWait) { isWait = true; this.PageJump(Status.STUDY); } });
                        SetFadeOutAction(() =>
                        {
                            StartCoroutine(ScrollAnimeSFade());
                        });
                    }
                    break;
                // 学習ホーム（詳細）
                case Status.SUBSTUDY:
                    // This case depends on UnitSend having stored the tapped unit in
                    // isOrganizationUnitListResponseUnitList, which supplies both the unit id for
                    // the lesson request and the small title.
                    isTapCnt = -1;
                    this.ReleaseObject();
                    yield return StartCoroutine(isStudyHomeApiController.LessonList(isOrganizationUnitListResponseUnitList.unitId));
                    if (isStudyHomeApiController.isOrganizationLessonListResponse != null)
                    {
                        yield return StartCoroutine(SetLessonList(isStudyHomeApiController.isOrganizationLessonListResponse, isStudyHomeApiController.isOrganizationUnitListResponse.nextClassScheduleLessonID));
                    }
                    smallTitle.text = isOrganizationUnitListResponseUnitList.unitTitle;
                    // The extra asset unload and garbage collection run only on the first SUBSTUDY
                    // entry, in addition to the ones ReleaseObject already does.
                    if (!isOne)
                    {
                        isOne = true;
                        Resources.UnloadUnusedAssets();
                        System.GC.Collect();
                    }
                    ScrollAnimeS(true);
                    commonBgControllerStudy.SetBack(true);
                    commonBgControllerStudy.SetEvent(() => { if (!isWait) { isWait = true; this.PageJump(Status.STUDY); } });
                    SetFadeOutAction(() =>
                    {
                        StartCoroutine(ScrollAnimeSFade());
                    });
                    break;
                case Status.MENU:
                    commonBgControllerStudy.SetBack(false);
                    commonBgControllerStudy.SetEvent(() => { });
                    ReleaseObject();
                    // Each page prefab is created under this object's parent, next to the study
                    // home layout, not inside it.
                    ResourceAccessorForPageJump.GetPagePrefab(Project.Home.HomeManager.PageType.Menu, gameObject.transform.parent);
                    break;
                case Status.VOCABULARYBOOK: {
                        commonBgControllerStudy.SetBack(true);
                        commonBgControllerStudy.SetEvent(() => { if (!isWait) { isWait = true; this.PageJump(Status.STUDY); } });
                        // 単語帳ページ
                        ReleaseObject();
                        var pageObject = ResourceAccessorForPageJump.GetPagePrefab(Project.Home.HomeManager.PageType.Vocabulary, gameObject.transform.parent);
                        // The vocabulary and sentence pages build themselves over several frames.
                        // The transition waits for their PrefabObjectBase.isReady, so the fade-in
                        // does not reveal a half-built page.
                        while (pageObject.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                        break;
                    }
                // 文章帳
                case Status.SENTENCEBOOK: {
                        commonBgControllerStudy.SetBack(true);
                        commonBgControllerStudy.SetEvent(() => { if (!isWait) { isWait = true; this.PageJump(Status.STUDY); } });
                        // 文章帳ページ
                        ReleaseObject();
                        var pageObject = ResourceAccessorForPageJump.GetPagePrefab(Project.Home.HomeManager.PageType.Sentence, gameObject.transform.parent);
                        while (pageObject.GetComponent<PrefabObjectBase>().isReady == false)
                        {
                            yield return null;
                        }
                        break;
                    }
                case Status.OPTION:
                    commonBgControllerStudy.SetBack(false);
                    // Backing out of OPTION first calls VoiceSaveCapacityManager.OldVoiceDelete on
                    // the Audio folder under the cache path and then returns to MENU.
                    commonBgControllerStudy.SetEvent(() => { if (!isWait) { isWait = true; VoiceSaveCapacityManager.OldVoiceDelete((FileUtil.GetCachePath() + "/Audio"), null); this.PageJump(Status.MENU); } });
                    // The option page prefab is loaded only after a successful settings load. On
                    // failure ReleaseObject is skipped, and the fade-in reveals the previously
                    // loaded page objects.
                    yield return isSettingApiData.SettingLoad();
                    if (isSettingApiData.isSuccess)
                    {
                        ReleaseObject();
                        ResourceAccessorForPageJump.GetPagePrefab(Project.Home.HomeManager.PageType.Option, gameObject.transform.parent);
                    }
                    break;
                case Status.MicSetting:
                    commonBgControllerStudy.SetBack(true);
                    commonBgControllerStudy.SetEvent(() => { if (!isWait) { isWait = true; this.PageJump(Status.MENU); } });
                    yield return isSettingApiData.SettingLoad();
                    if (isSettingApiData.isSuccess)
                    {
                        // When the server reports that the mic setting was changed, the server's
                        // boost and voice recognition values are adopted locally and
                        // SettingUpdateMicUpdate(0) is started. Otherwise any local value that
                        // differs from the server is sent to it as 1 or 0. For example, a local
                        // boost of true against a server value of false calls SettingMic(1).
                        if (isSettingApiData.isSettingInfo.isMicSettingChange != false)
                        {

                            StartCoroutine(isSettingApiData.SettingUpdateMicUpdate(0));
                            PlayData.Instance.isMicBoostEnabled = isSettingApiData.isSettingInfo.isMicBoost;
                            PlayData.Instance.isVoiceRecognitionSwitchingEnabled = isSettingApiData.isSettingInfo.isVoiceRecognition;
                        }
                        else
                        {
                            if (PlayData.Instance.isMicBoostEnabled != isSettingApiData.isSettingInfo.isMicBoost)
                            {
                                isSettingApiData.SettingMic(PlayData.Instance.isMicBoostEnabled ? 1 : 0);
                            }
                            if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled != isSettingApiData.isSettingInfo.isVoiceRecognition)
                            {
                                isSettingApiData.SettingVoice(PlayData.Instance.isVoiceRecognitionSwitchingEnabled ? 1 : 0);
                            }
                        }
                        // マイク再生設定
                        ReleaseObject();
                        ResourceAccessorForPageJump.GetPagePrefab(Project.Home.HomeManager.PageType.MicSetting, gameObject.transform.parent);
                    }
                    break;
                // お問い合わせ
                case Status.Contact:
                    commonBgControllerStudy.SetBack(true);
                    // Contact, Terms, License and Help all follow the same pattern: the back
                    // control returns to MENU, and the previous page objects are released before
                    // the new prefab loads.
                    commonBgControllerStudy.SetEvent(() => { if (!isWait) { isWait = true; this.PageJump(Status.MENU); } });
                    {
                        ReleaseObject();
                        ResourceAccessorForPageJump.GetPagePrefab(Project.Home.HomeManager.PageType.Contact, gameObject.transform.parent);
                    }
                    break;
                // 利用規約
                case Status.Terms:
                    commonBgControllerStudy.SetBack(true);
                    commonBgControllerStudy.SetEvent(() => { if (!isWait) { isWait = true; this.PageJump(Status.MENU); } });
                    {
                        ReleaseObject();
                        ResourceAccessorForPageJump.GetPagePrefab(Project.Home.HomeManager.PageType.Terms, gameObject.transform.parent);
                    }
                    break;
                // ライセンス
                case Status.License:
                    commonBgControllerStudy.SetBack(true);
                    commonBgControllerStudy.SetEvent(() => { if (!isWait) { isWait = true; this.PageJump(Status.MENU); } });
                    {
                        ReleaseObject();
                        ResourceAccessorForPageJump.GetPagePrefab(Project.Home.HomeManager.PageType.License, gameObject.transform.parent);
                    }
                    break;
                // ヘルプ
                case Status.Help:
                    commonBgControllerStudy.SetBack(true);
                    commonBgControllerStudy.SetEvent(() => { if (!isWait) { isWait = true; this.PageJump(Status.MENU); } });
                    {
                        ReleaseObject();
                        ResourceAccessorForPageJump.GetPagePrefab(Project.Home.HomeManager.PageType.Help, gameObject.transform.parent);
                    }
                    break;
                case Status.NEWS: {
                        Debug.Log("News");
                        commonBgControllerStudy.SetBack(true);
                        // The news page backs out to STUDY rather than MENU. Its prefab is created
                        // only if NoticeList reports success.
                        commonBgControllerStudy.SetEvent(() => { if (!isWait) { isWait = true; this.PageJump(Status.STUDY); } });
                        yield return isNewsApiData.NoticeList();
                        if (isNewsApiData.isSuccess)
                        {
                            ReleaseObject();
                            ResourceAccessorForPageJump.GetPagePrefab(Project.Home.HomeManager.PageType.News, gameObject.transform.parent);
                        }
                    }
                    break;
                case Status.HandOverPassword: {
                        // 引き継ぎ用パスワード 
                        commonBgControllerStudy.SetBack(true);
                        commonBgControllerStudy.SetEvent(() => { if (!isWait) { isWait = true; this.PageJump(Status.MENU); } });
                        ReleaseObject();
                        ResourceAccessorForPageJump.GetPagePrefab(Project.Home.HomeManager.PageType.HandOverPassword, gameObject.transform.parent);
                    }
                    break;
            }

            SetTitle(newPage);



            // The hamburger toggle is visible only on the top study page. Every other page,
            // including the sub-study views, hides it.
            if (newPage == Status.STUDY)
            {
                hamburgerMenuButtonToggle.GetComponent<UguiInfoComponent>().View.enabled = true;
            }
            else
            {
                hamburgerMenuButtonToggle.GetComponent<UguiInfoComponent>().View.enabled = false;
            }
            // フェードイン 
            Debug.Log("FadeManager.FadeIn()");
            FadeManager.FadeIn();
            // The fade-in finishes before the fade-in action runs and before the lock is released,
            // so taps stay blocked until the new page is fully shown.
            while (FadeManager.IsFade())
            {
                yield return null;
            }

            // フォード後前事前実行
            if (m_fadeInAction != null)
            {
                m_fadeInAction();
                while (isFadeInWait)
                {
                    yield return null;
                }
                m_fadeInAction = null;
            }
            if (isWait)
            {
                isWait = false;
            }
            // Setting isStatus last means the page-specific code above still sees the previous
            // page through isStatus.
            isStatus = newPage;
        }

        #endregion 

        // タイトルの切り替え
        public void SetTitle(Status key)
        {
            // Maps a page state to the background title. The three study states share one title,
            // and non keeps the initial Study value. Nothing happens when the background
            // controller is not set.
            if (commonBgControllerStudy != null)
            {
                var pageType = Project.Home.HomeManager.PageType.Study;
                switch (key)
                {
                    case Status.STUDY:
                    case Status.STUDYTOSUBSTUDY:
                    case Status.SUBSTUDY:
                        pageType = Project.Home.HomeManager.PageType.Study;
                        break;
                    case Status.MENU:
                        pageType = Project.Home.HomeManager.PageType.Menu;
                        break;
                    case Status.VOCABULARYBOOK:
                        pageType = Project.Home.HomeManager.PageType.Vocabulary;
                        break;
                    case Status.SENTENCEBOOK:
                        pageType = Project.Home.HomeManager.PageType.Sentence;
                        break;
                    case Status.OPTION:
                        pageType = Project.Home.HomeManager.PageType.Option;
                        break;
                    case Status.MicSetting:
                        pageType = Project.Home.HomeManager.PageType.MicSetting;
                        break;
                    case Status.Contact:
                        pageType = Project.Home.HomeManager.PageType.Contact;
                        break;
                    case Status.Terms:
                        pageType = Project.Home.HomeManager.PageType.Terms;
                        break;
                    case Status.License:
                        pageType = Project.Home.HomeManager.PageType.License;
                        break;
                    case Status.Help:
                        pageType = Project.Home.HomeManager.PageType.Help;
                        break;
                    case Status.HandOverPassword:
                        pageType = Project.Home.HomeManager.PageType.HandOverPassword;
                        break;
                    case Status.NEWS:
                        pageType = Project.Home.HomeManager.PageType.News;
                        break;
                }
                commonBgControllerStudy.ChangeTitle(pageType);
            }
        }

        // 読み込んだページの解放
        private void ReleaseObject()
        {
            // Every page prefab load in LoadPageObject is preceded by this call, so at most one of
            // these eleven page types is alive after it. Asset bundles are cleared and unused
            // assets unloaded afterwards to free what the released page held.
            ResourceAccessorForPageJump.Clear(Project.Home.HomeManager.PageType.Menu);
            ResourceAccessorForPageJump.Clear(Project.Home.HomeManager.PageType.Help);
            ResourceAccessorForPageJump.Clear(Project.Home.HomeManager.PageType.Option);
            ResourceAccessorForPageJump.Clear(Project.Home.HomeManager.PageType.MicSetting);
            ResourceAccessorForPageJump.Clear(Project.Home.HomeManager.PageType.Contact);
            ResourceAccessorForPageJump.Clear(Project.Home.HomeManager.PageType.Terms);
            ResourceAccessorForPageJump.Clear(Project.Home.HomeManager.PageType.License);
            ResourceAccessorForPageJump.Clear(Project.Home.HomeManager.PageType.HandOverPassword);
            ResourceAccessorForPageJump.Clear(Project.Home.HomeManager.PageType.News);
            ResourceAccessorForPageJump.Clear(Project.Home.HomeManager.PageType.Vocabulary);
            ResourceAccessorForPageJump.Clear(Project.Home.HomeManager.PageType.Sentence);
            AssetBundleManager.Instance.ClearAssetBundle(false);
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }

        //------------------Start------------------

        IEnumerator Start()
        {
            // The details panel reference is cleared at start, so the first STUDY build always
            // creates a new panel.
            isPushOpenLayoutController = null;

            //団体名の取得         
            if (PlayData.Instance.accountLoginResponseData != null)
            {
                organizationName.text = PlayData.Instance.accountLoginResponseData.organizationName;
                organizationName.color = Color.white;
                affiliationName.text = PlayData.Instance.affiliationName;

                // When PlayData has no affiliation name, the name is looked up from the login
                // affiliation list by matching isAffiliationID. The first match wins, and the
                // label stays empty if none matches.
                if (string.IsNullOrEmpty(affiliationName.text))
                {
                    foreach (var id in PlayData.Instance.accountLoginResponseData.affiliationList)
                    {
                        if (id.id == PlayData.Instance.isAffiliationID)
                        {
                            affiliationName.text = id.affiliationName;
                            break;
                        }
                    }
                }
                affiliationName.color = Color.white;
                userName.text = PlayData.Instance.accountLoginResponseData.isName;
            }
            //番号の取得
            userNo.text = PlayData.Instance.UserCode;

            logoutButton.onClick.AddListener(Button_OnClick);
            userNameButton.onClick.AddListener(ChangeNameButton_ObClick);

            // The menu starts closed (isOn true). The toggle's LayoutUGUIToggle click, not a value
            // change, drives MenuButton_OnClick.
            hamburgerMenuButtonToggle.isOn = true;
            hamburgerMenuButtonToggle.GetComponent<LayoutUGUIToggle>().onClick.AddListener(MenuButton_OnClick);

            // Every child of each footer group gets its own listener, so every button in a group
            // leads to the same page.
            foreach (Transform child in studyTopButton.transform)
            {
                child.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { HomeButton_OnClick(Status.STUDY); });
            }
            foreach (Transform child in optionButton.transform)
            {
                child.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { HomeButton_OnClick(Status.MENU); });
            }

            hamburgerMenuNewsButton.onClick.AddListener(() => { HomeButton_OnClick(Status.NEWS); });
            hamburgerMenuVocabularyButton.onClick.AddListener(() => { HomeButton_OnClick(Status.VOCABULARYBOOK); });
            hamburgerMenuSentenceButton.onClick.AddListener(() => { HomeButton_OnClick(Status.SENTENCEBOOK); });

            // バッチ 
            ResourceAccessor.GetCommonPrefab("oth_tbl_badge_layout_root", menuBadge.gameObject.transform);
            ResourceAccessor.GetCommonPrefab("oth_tbl_badge_layout_root", newsBadge.gameObject.transform);
            
            // WebApiData
            isSettingApiData = gameObject.AddComponent<Project.Home.SettingApiData>();
            isNewsApiData = gameObject.AddComponent<Project.Home.NewsApiData>();

            yield return null;
            
            // メニューのアニメーション＋ページジャンプ
            if (Project.Common.PlayData.Instance.isPageTopORG)
            {
                // isPageTopORG is consumed here. When set, the stored unit and lesson are reopened
                // through STUDYTOSUBSTUDY and no notice popups are shown. When clear, the plain
                // STUDY page loads and PopupController waits for it before showing notices.
                Project.Common.PlayData.Instance.isPageTopORG = false;
                StartCoroutine(SubMenuAnimation(true));
            }
            else
            {
                StartCoroutine(SubMenuAnimation(false));

                // ポップアップ（お知らせ） : PageJumpより後にぶち込む 
                StartCoroutine(PopupController());
            }
        }

        /// <summary>
        /// Plays clip "01" on one footer group and "00" on the other, depending on which side the
        /// page belongs to. The study, news, vocabulary and sentence pages select the study side,
        /// and the menu and its settings pages select the option side. HandOverPassword and non
        /// fall to the default case and leave the footer as it is.
        /// </summary>
        public void FooterButtonStateChange(StudyHomeController.Status pageType)
        {
            switch (pageType)
            {
                case StudyHomeController.Status.STUDY:
                case StudyHomeController.Status.STUDYTOSUBSTUDY:
                case StudyHomeController.Status.SUBSTUDY:
                case StudyHomeController.Status.NEWS:
                case StudyHomeController.Status.VOCABULARYBOOK:
                case StudyHomeController.Status.SENTENCEBOOK:
                    (studyTopButton.View as AbsoluteLayout).StartAllAnimGoStop("01");
                    (optionButton.View as AbsoluteLayout).StartAllAnimGoStop("00");
                    break;


                case StudyHomeController.Status.MENU:
                case StudyHomeController.Status.OPTION:
                case StudyHomeController.Status.MicSetting:
                case StudyHomeController.Status.Contact:
                case StudyHomeController.Status.Terms:
                case StudyHomeController.Status.License:
                case StudyHomeController.Status.Help:
                    (studyTopButton.View as AbsoluteLayout).StartAllAnimGoStop("00");
                    (optionButton.View as AbsoluteLayout).StartAllAnimGoStop("01");
                    break;
                default:
                    break;
            }
        }

        //ログアウトボタン
        public void Button_OnClick()
        {
            
            // The sound plays even when the lock blocks the tap. Only the OK path leaves the
            // scene, and it keeps isWait true until the title scene loads. Cancel releases the
            // lock.
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            if (!isWait)
            {
                isWait = true;

                PopupManager.GetOkCancelPopupSmall("GROUP MODE を終了して\nタイトル画面に戻ります。\nよろしいですか？",
                    // OK
                    () =>
                    {
                        //リリースー
                        PopupManager.ReleasePopup();
                        ReleaseObject();
                        // Organization data is reset before the scene change, after this screen's
                        // loaded pages and bundles have been released.
                        Project.Common.PlayData.Instance.InitOrganization();
                        SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);

                    },
                    // Cancel
                    () =>
                    {
                        PopupManager.ReleasePopup();
                        isWait = false;
                    });
            }

        }
        void ChangeNameButton_ObClick()
        {
            // The lock is taken before the popup opens. Each ending of ChangeNameCoroutine
            // releases it: cancel, another popup already showing, the length error, a failed
            // request, or a successful change.
            if (isWait != false)
            {
                return;
            }
            isWait = true;

            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            StartCoroutine(ChangeNameCoroutine());
        }
        /// <summary>
        /// ニックネーム変更 
        /// </summary>
        /// <returns></returns>
        IEnumerator ChangeNameCoroutine()
        {
            // isButtonClick ends the wait below on either popup button, and isOkButtonOnClick
            // records that the OK button was used. The name is read from the input field before
            // the popup is released, while the field still exists.
            bool isButtonClick = false;
            bool isOkButtonOnClick = false;

            string name = string.Empty;
            // The name popup opens only when no other popup is showing. When one is, the input
            // lock is released and this coroutine ends.
            if (!PopupManager.IsExistPopUp())
            {
                // 表示
                var leaderPopupGo = PopupManager.GetPopupSmall();
                leaderPopupGo.GetComponent<PopupS_Controller>().ChangeUserNamePopup(
                    () =>
                    {
                        isOkButtonOnClick = true;
                        name = leaderPopupGo.GetComponent<PopupS_Controller>().GetInputFieldText();
                        PopupManager.ReleasePopupS();
                        isButtonClick = true;
                    },
                    () =>
                    {
                        PopupManager.ReleasePopupS();
                        isButtonClick = true;
                        isWait = false;
                    });
            }
            else
            {
                isWait = false;
                yield break;
            }
            // The loop yields each frame until either popup callback sets isButtonClick.
            while (true)
            {
                if (isButtonClick)
                {
                    break;
                }
                yield return null;
            }

            // 10文字オーバー
            if (isOkButtonOnClick && name.Length > 10)
            {
                isOkButtonOnClick = false;
                PopupManager.GetPopupSmall().GetComponent<PopupS_Controller>().OkPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, "10文字以内にしてください。",
                    () =>
                    {
                        PopupManager.ReleasePopupS();
                        isWait = false;
                    });
            }
            // 10文字以内なら変更
            if (isOkButtonOnClick && name.Length <= 10)
            {
                bool isSuccess = true;
                // isSuccess starts true and only the error callback sets it false. The label and
                // the cached login name change only after the server call returns without error.
                yield return ChangeName(name, () =>
                {
                    isSuccess = false;
                });
                if (isSuccess)
                {
                    PopupManager.GetPopupSmall().GetComponent<PopupS_Controller>().OkPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, "ニックネームを変更しました。",
                        () =>
                        {
                            PopupManager.ReleasePopupS();
                            isWait = false;
                        });

                    userName.text = name;
                    if (PlayData.Instance.accountLoginResponseData != null)
                    {
                        PlayData.Instance.accountLoginResponseData.isName = userName.text;
                    }
                    else
                    {
                        Debug.Log("ログイン時のレスポンスデータが無い？");
                    }
                }
                else
                {
                    isWait = false;
                }
            }
        }


        /// <summary>
        /// Sends the new nickname to the server. The only result the caller sees is whether
        /// errorAction was invoked: it is called once when the request reports an error, and not at
        /// all otherwise.
        /// </summary>
        public IEnumerator ChangeName(string name, UnityAction errorAction)
        {
            Project.Common.WebApiManager.ProfileChangeNameResponse webApiManagerRespons = null;
            Project.Common.WebApiManager.ApiConnection apiConnection = null;
            Project.Common.WebApiManager.Error webApiManagerError = null;

            yield return Project.Common.WebApiManager.Instance.ProfileChangeName(
                name,
                (res, apiRet) =>
                {
                    webApiManagerRespons = res;
                    apiConnection = apiRet;
                },
                (error) =>
                {
                    webApiManagerError = error;
                }
            );
            if (webApiManagerError != null)
            {
                errorAction();
                yield break;
            }
        }


        //　SceneChange  ⇒　Menuボタン

        public void MenuButton_OnClick()
        {
            // This handler takes the lock and releases it within the same call. The check only
            // makes the tap do nothing while some other operation holds isWait.
            if (isWait != false)
            {
                return;
            }
            isWait = true;

            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            Debug.Log("メニューボタンが押されました");

            // Here isOn false opens the menu and true closes it. This matches CloseFilter and
            // HomeButton_OnClick, which set isOn to true before calling CloseMenu.
            if (!hamburgerMenuButtonToggle.isOn)
            {
                OpenMenu();
            }
            else
            {
                CloseMenu();
            }

            isWait = false;
        }

        public void OpenMenu()
        {
            // While the menu is open, the new-information badge moves to the news entry. CloseMenu
            // puts it back on the menu button. Both read newInfo from the current unit list
            // response, so a unit list must already have been fetched.
            newsBadge.View.enabled = isStudyHomeApiController.isOrganizationUnitListResponse.newInfo;
            menuBadge.View.enabled = false;
            EntrySideMenu();

        }
        public void CloseMenu()
        {
            menuBadge.View.enabled = isStudyHomeApiController.isOrganizationUnitListResponse.newInfo;
            ExitSideMenu();
        }

        private void CreateFilter(UnityAction action)
        {
            // At most one filter exists at a time. A second call keeps the existing filter and
            // ignores the new action.
            if (m_blackFilter != null)
            {
                return;
            }

            m_blackFilter = new GameObject();
            m_blackFilter.name = "blackFilter";
            m_blackFilter.transform.SetParent(gameObject.transform, false);
            // Taking the toggle's sibling index places the filter just below the hamburger toggle
            // in draw order. The toggle stays clickable above the filter, and the filter covers
            // everything that comes before it.
            m_blackFilter.transform.SetSiblingIndex(hamburgerMenuButtonToggle.transform.GetSiblingIndex());

            // Image
            var im = m_blackFilter.AddComponent<UnityEngine.UI.Image>();
            // The filter is a full-screen, 25 percent opaque black Image. The stretched anchors
            // with zero offsets make it fill this object's rect, and its Button turns any tap
            // outside the menu into the close action.
            im.color = new Color(0.0f, 0.0f, 0.0f, 0.25f);
            // RectTransform 
            var rt = m_blackFilter.GetComponent<RectTransform>();
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;
            rt.localScale = Vector3.one;
            // Button 
            var button = m_blackFilter.AddComponent<UnityEngine.UI.Button>();
            button.onClick.AddListener(action);
        }

        private void RemoveFilter()
        {
            if (m_blackFilter != null)
            {
                Destroy(m_blackFilter.gameObject);
                m_blackFilter = null;
            }
        }

        private void EntrySideMenu()
        {
            // Every AbsoluteLayout view under the layout root plays go_in_k02 and stops at
            // st_stop_k02. The side menu itself opens through these per-view clips, not through a
            // separate object.
            var root = base.GetComponent<LayoutUGUIRuntime>().Layout.Root;
            int cnt = root.viewCount; //viewの数
            for (int i = 0; i < cnt; i++)
            {
                var viewObj = root[i];
                if (viewObj is AbsoluteLayout)
                {
                    viewObj.StartAnimGoStop("go_in_k02", "st_stop_k02");
                }
            }

            CreateFilter(CloseFilter);
        }
        private void CloseFilter()
        {
            // A tap on the filter closes the menu just like the toggle would. isOn is set back to
            // true first so the toggle's state matches the closed menu.
            hamburgerMenuButtonToggle.isOn = true;
            this.CloseMenu();
        }

        private void ExitSideMenu()
        {
            var root = base.GetComponent<LayoutUGUIRuntime>().Layout.Root;
            int cnt = root.viewCount; //viewの数
            for (int i = 0; i < cnt; i++)
            {
                var viewObj = root[i];
                if (viewObj is AbsoluteLayout)
                {
                    // Plays go_out_k02 on every AbsoluteLayout view and ends on st_out_k02, then
                    // removes the filter so taps reach the page again.
                    viewObj.StartAnimGoStop("go_out_k02", "st_out_k02");
                }
            }

            RemoveFilter();
        }

        // SceneChange ⇒ Study / Option
        public void HomeButton_OnClick(Status type)
        {
            // The click sound plays before the lock check, so a blocked tap still sounds. Taps on
            // the current page are ignored. If the menu is open, it is closed before the jump
            // starts.
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            Debug.Log(type + " ボタンが押されました");

            if (isWait != false)
            {
                Debug.Log("他でまだ処理中！");
                return;
            }

            if (isStatus == type) return;

            if (!hamburgerMenuButtonToggle.isOn)
            {
                hamburgerMenuButtonToggle.isOn = true;
                CloseMenu();
            }

            // Jump
            PageJump(type);
        }

        public void PageJump(Status pageType)
        {
            Debug.Log("遷移元:" + m_beforePage.ToString() + " → 遷移先:" + pageType.ToString());
            // PageJump does not check isWait itself. Each caller checks and sets the lock before
            // calling, and this line sets it again. FooterButtonStateChange runs at once, before
            // the fade-out begins.
            isWait = true;
            FooterButtonStateChange(pageType);
            StartCoroutine(LoadPageObject(pageType));
        }

        private void Update()
        {
        }

        IEnumerator SubMenuAnimation(bool isNotStart)
        {
            // Every AbsoluteLayout view is reset to st_wait, ending on st_stop_k01, before the
            // first jump, so the first page starts from the same layout state.
            var root = base.GetComponent<LayoutUGUIRuntime>().Layout.Root;
            int cnt = root.viewCount; //viewの数
            for (int i = 0; i < cnt; i++)
            {
                var viewObj = root[i];
                if (viewObj is AbsoluteLayout)
                {
                    viewObj.StartAnimGoStop("st_wait", "st_stop_k01");
                }
            }

            yield return null;
            
            if (isNotStart)
            {
                PageJump(Status.STUDYTOSUBSTUDY);
            }
            else
            {
                PageJump(Status.STUDY);
            }
            // This waits until LoadPageObject has finished the first transition and released the
            // lock, so a tap during that fade cannot start a second jump.
            while (isWait)
            {
                yield return null;
            }
            isWait = false;
        }

        IEnumerator PopupController()
        {

            // Polls each frame until the first STUDY load has finished and set isStatus. Notices
            // are shown only when the login data carries a non-empty notification list.
            while (true)
            {
                if (isStatus == Status.STUDY)
                {
                    break;
                }
                yield return null;
            }

            // お知らせ
            var noticeList = PlayData.Instance.accountLoginResponseData.notificationDataList;
            if (noticeList != null && noticeList.Count != 0)
            {
                yield return StartCoroutine(ShowNoticePopup());
            }
        }

        IEnumerator ShowNoticePopup()
        {
            // Shows one large popup per notice and waits for each to close before building the
            // next. In organization mode, only notices whose GroupStudentNoticeFlg is 1 are shown.
            // A notice with a null EndDataTime never expires, and any other notice is shown only
            // up to its end time.
            bool close = false;
            // 表示するお知らせ数 
            if (PlayData.Instance.accountLoginResponseData.notificationDataList != null)
            {
                int noticeCount = PlayData.Instance.accountLoginResponseData.notificationDataList.Count;

                var newsList = PlayData.Instance.accountLoginResponseData.notificationDataList;
                for (int n = 0; n < noticeCount; n++)
                {
                    if (!PlayData.Instance.isOrganization || newsList[n].GroupStudentNoticeFlg == 1)
                    {
                        //生徒向けお知らせフラグが0の時は生徒向けお知らせをスキップ（団体の時）
                        if (newsList[n].EndDataTime == null || System.DateTime.Now <= newsList[n].EndDataTime)
                        {
                            close = false;
                            // データ生成 
                            News news = new News();
                            news.newsType = newsList[n].Type;
                            news.newsTitle = newsList[n].Title;
                            news.newsText = newsList[n].Body;
                            news.isNew = false;

                            // DataTime is cast from a nullable value, so each shown notice needs a
                            // DataTime. The string is zero padded as a four-digit year and
                            // two-digit month, day, hour, minute and second, separated by slashes,
                            // a space and colons.
                            System.DateTime jstDateTime = (System.DateTime)newsList[n].DataTime;
                            string tmpTime = string.Format("{0:0000}/{1:00}/{2:00} {3:00}:{4:00}:{5:00}", jstDateTime.Year, jstDateTime.Month, jstDateTime.Day, jstDateTime.Hour, jstDateTime.Minute, jstDateTime.Second);
                            news.updateDate = tmpTime;
                            // 実体化 

                            var popup = PopupManager.GetPopupLarge();

                            var cell = ResourceAccessor.GetCommonPrefab("oth_news_list_layout_root");
                            //　時間を上書き 
                            cell.GetComponent<NewsDataCell>().RemoveComponent();

                            // The list cell's NewsDataCell has RemoveComponent called on it before
                            // the cell is parented to the popup and filled with the notice's data
                            // and an empty Rect.
                            cell.SetParent(popup, true);
                            cell.GetComponent<NewsDataCell>().SetupNewsInfo(news, new Rect());

                            popup.GetComponent<PopupL_Controller>().NoticePopup(newsList[n].Body, cell, () =>
                            {
                                close = true;
                                PopupManager.ReleasePopup();
                            });

                            // ボタン押して閉じるまで待ち 
                            while (close == false)
                            {
                                if (close)
                                {
                                    break;
                                }
                                yield return null;
                            }
                        }
                    }


                }
                // The list is set to null after the loop, so these notices are not shown again
                // from the same login data.
                PlayData.Instance.accountLoginResponseData.notificationDataList = null;
            }
        }

        private void ScrollAnime(bool open)
        {
            if (open)
            {
                // Opening plays go_in_k01 and stops at st_stop_k01. Closing starts from
                // st_stop_k01 and ends on st_out_k01, the clip ScrollAnimeFade waits on.
                scrollAnim.View.StartAnimGoStop("go_in_k01", "st_stop_k01");
            }
            else
            {
                scrollAnim.View.StartAnimGoStop("st_stop_k01", "st_out_k01");
            }
        }

        IEnumerator ScrollAnimeFade()
        {
            // The flag is set before the first yield, so the LoadPageObject loop that waits on
            // isFadeOutWait sees it as soon as the action returns. It is cleared once the unit
            // list view stops playing.
            isFadeOutWait = true;
            ScrollAnime(false);
            while (true)
            {
                if (!scrollAnim.View.IsPlaying())
                {
                    break;
                }
                yield return null;
            }

            isFadeOutWait = false;
        }

        private void ScrollAnimeS(bool open)
        {
            if (open)
            {
                // The small title is enabled and plays the same k03 clips as the lesson list. On
                // close the title's view is disabled right after its clip starts, so the title
                // disappears at once while the list plays st_out_k03.
                scrollAnimS.View.StartAnimGoStop("go_in_k03", "st_stop_k03");
                smallTitleAnim.View.enabled = true;
                smallTitleAnim.View.StartAnimGoStop("go_in_k03", "st_stop_k03");
            }
            else
            {
                scrollAnimS.View.StartAnimGoStop("st_stop_k03", "st_out_k03");
                smallTitleAnim.View.StartAnimGoStop("go_in_k03", "st_stop_k03");
                smallTitleAnim.View.enabled = false;
            }
        }

        IEnumerator ScrollAnimeSFade()
        {
            // Works like ScrollAnimeFade for the lesson list: isFadeOutWait holds the pending
            // fade-out until scrollAnimS stops playing.
            isFadeOutWait = true;
            ScrollAnimeS(false);
            while (true)
            {
                if (!scrollAnimS.View.IsPlaying())
                {
                    break;
                }
                yield return null;
            }
            isFadeOutWait = false;
        }
        /// <summary>
        /// ユニット一覧 
        /// </summary>
        public IEnumerator SetUNITList(Project.Common.WebApiManager.OrganizationUnitListResponse inUnits)
        {
            // The one-frame yield happens before any layout work. The layout group and size fitter
            // are added only if missing, then configured every time, so repeated calls leave one
            // of each.
            yield return null;

            // 縦並び
            var layoutGroup = scrollContent.GetComponent<VerticalLayoutGroup>();
            if (layoutGroup == null)
            {
                layoutGroup = scrollContent.gameObject.AddComponent<VerticalLayoutGroup>();
            }
            // RectOffset takes left, right, top and bottom. This gives 20 pixels on the left and
            // bottom, with 20 pixels between rows. The vertical fit sets the content height to the
            // rows' preferred total.
            layoutGroup.padding = new RectOffset(20, 0, 0, 20);

            layoutGroup.spacing = 20.0f;

            layoutGroup.childControlWidth = false;
            layoutGroup.childControlHeight = false;
            layoutGroup.childForceExpandWidth = false;
            layoutGroup.childForceExpandHeight = true;

            var sizeFitter = scrollContent.GetComponent<ContentSizeFitter>();
            if (sizeFitter == null)
            {
                sizeFitter = scrollContent.gameObject.AddComponent<ContentSizeFitter>();
            }
            sizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            sizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            // 親子ボタン
            var moveFlg = false;
            // Any non-zero childrenFlg turns moveFlg on for every unit button in this list.
            if (inUnits.childrenFlg != 0)
            {
                moveFlg = true;
            }

            // Destroy takes effect at the end of the frame, so the old rows are still children
            // while the new rows are added in this same frame.
            foreach (Transform n in scrollContent)
            {
                Destroy(n.gameObject);
            }

            // nextClassScheduleUnitID is 1-based and the loop index is 0-based. A value of 3 marks
            // the unit at index 2, and 0 gives -1, which marks none.
            int today = inUnits.nextClassScheduleUnitID - 1;

            var parentRect = scrollContent.GetComponent<RectTransform>();
            // Each pass builds one 750 by 150 row and consumes two units, because i is also
            // incremented inside the body. With five units the rows are (0,1), (2,3) and (4), and
            // the last row has only a left button.
            for (int i = 0; i < inUnits.unitLists.Count; i++)
            {
                var uniRect = Project.Common.InterfaceUI.CreateUI(parentRect, "base");
                Project.Common.InterfaceRectTransform.SetType(uniRect, InterfaceRectTransformType.UpperLeft, new Vector2(0, 0), new Vector2(750.0f, 150.0f));

                bool bday = false;
                if (i == today)
                {
                    bday = true;
                }


                //ユニット 
                var leftUnit = GameObject.Instantiate(unitButtonPrefab);
                leftUnit.transform.SetParent(uniRect, false);
                leftUnit.GetComponent<StudyHome_L_CellButtonController>().SetRole(inUnits.unitLists[i], (data, count) => { UnitSend(data, count); }, moveFlg, i, bday);
                // Both buttons are 351 by 150 and centred in the row, with the left one offset by
                // -220 and the right one by +140 on x.
                Project.Common.InterfaceRectTransform.SetType(leftUnit.GetComponent<RectTransform>(), InterfaceRectTransformType.MiddleCenter, new Vector2(-220, +0), new Vector2(351.0f, 150.0f));
                i++;
                if (i < inUnits.unitLists.Count)
                {
                    bday = false;
                    if (i == today)
                    {
                        bday = true;
                    }

                    var rightUnit = GameObject.Instantiate(unitButtonPrefab);
                    rightUnit.transform.SetParent(uniRect, false);
                    rightUnit.GetComponent<StudyHome_L_CellButtonController>().SetRole(inUnits.unitLists[i], (data, count) => { UnitSend(data, count); }, moveFlg, i, bday);
                    Project.Common.InterfaceRectTransform.SetType(rightUnit.GetComponent<RectTransform>(), InterfaceRectTransformType.MiddleCenter, new Vector2(+140, +0), new Vector2(351.0f, 150.0f));
                }
            }
            // 空　ダミー
            if (inUnits.contentsFlg != 0)
            {
                // When contentsFlg is non-zero, an empty 750 by 156 row is appended after the last
                // unit row.
                var nullUnit = Project.Common.InterfaceUI.CreateUI(parentRect, "basenull");
                Project.Common.InterfaceRectTransform.SetType(nullUnit, InterfaceRectTransformType.UpperLeft, new Vector2(0, 0), new Vector2(750, 156));
            }

        }

        public void SetUNITDetiles(Project.Common.WebApiManager.OrganizationUnitListResponse inUnits)
        {
            Debug.Log("UNITDetailes :" + inUnits.contentsFlg + ":" + isPushOpenLayoutController);

            // The panel is shown only when contentsFlg is non-zero. It is created once and moved
            // to the hamburger toggle's sibling index, and later calls only show it again. Its
            // text is one line per unit, holding the title, two spaces and the subtitle, each line
            // ending in a newline.
            if (inUnits.contentsFlg != 0)
            {
                if (isPushOpenLayoutController == null)
                {
                    var go = GameObject.Instantiate(homeDetailsPrefab);
                    go.transform.SetParent(gameObject.transform, false);
                    go.transform.SetSiblingIndex(hamburgerMenuButtonToggle.transform.GetSiblingIndex());

                    isPushOpenLayoutController = go.GetComponent<PushOpenLayoutController>();
                }
                else
                {
                    isPushOpenLayoutController.SetView(true);
                }

                string input = "";
                for (int i = 0; i < inUnits.unitLists.Count; i++)
                {
                    input += inUnits.unitLists[i].unitTitle + "  ";
                    input += inUnits.unitLists[i].unitSubTitle + "\n";
                }
                isPushOpenLayoutController.SetRole(input);
            }
            else
            {
                if (isPushOpenLayoutController != null)
                {
                    isPushOpenLayoutController.SetView(false);
                }
            }
        }
        /// <summary>
        /// Holds the unit whose lessons the sub-study page shows. UnitSend sets it from a tap, and
        /// the STUDYTOSUBSTUDY case sets it from the saved unitCount.
        /// </summary>
        Project.Common.WebApiManager.OrganizationUnitListResponse.UnitList isOrganizationUnitListResponseUnitList;

        void UnitSend(Project.Common.WebApiManager.OrganizationUnitListResponse.UnitList data, int inCount)
        {
            // When the lock is free, the tapped unit is stored before PageJump, because the
            // SUBSTUDY case reads it. unitCount is written right after PageJump starts. The
            // coroutine runs only up to its first yield inside that call, and unitCount is read
            // only by a later STUDYTOSUBSTUDY rebuild.
            if (isWait == false)
            {
                isWait = true;
                isOrganizationUnitListResponseUnitList = data;
                PageJump(Status.SUBSTUDY);
                //　コールバックにいれてみる
                PlayData.Instance.PlayGameInfo.unitCount = inCount;
            }

        }
        /// <summary>
        /// Returns from the lesson view to the unit list without a page jump. It plays the lesson
        /// exit animation, fades out, turns the background's back control off, rebuilds the unit
        /// list from the stored response, fades in, plays the list entry animation and releases the
        /// lock.
        /// </summary>
        IEnumerator LListStart()
        {
            ScrollAnimeS(false);

            FadeManager.FadeOut();
            while (FadeManager.IsFade())
            {
                yield return null;
            }

            commonBgControllerStudy.SetBack(false);
            commonBgControllerStudy.SetEvent(() => { });

            yield return StartCoroutine(SetUNITList(isStudyHomeApiController.isOrganizationUnitListResponse));

            FadeManager.FadeIn();
            while (FadeManager.IsFade())
            {
                yield return null;
            }
            ScrollAnime(true);
            isWait = false;
        }

        public IEnumerator SetLessonList(Project.Common.WebApiManager.OrganizationLessonListResponse inLists, int inBookMarkNum = -1)
        {
            // Rebuilds the lesson rows from scratch. lessonDatas is cleared and the old children
            // are destroyed, then each lesson gets a 750 by 154 masked row at y = -77 - 174n in
            // the content. For example, n = 2 is placed at y = -425.
            yield return null;
            var parentRect = scrollContentS.GetComponent<RectTransform>();
            Debug.Log(inLists.lists.Count);
            lessonDatas.Clear();
            foreach (Transform n in scrollContentS)
            {
                Destroy(n.gameObject);
            }

            // 単元にデータ分配 
            for (int n = 0; n < inLists.lists.Count; n++)
            {
                var rect = Project.Common.InterfaceUI.CreateUI(parentRect, "base");
                Project.Common.InterfaceRectTransform.SetType(rect, InterfaceRectTransformType.UpperLeft,
                    new Vector2(360.0f, (float)(-77 + (-174 * n))),
                    new Vector2(750.0f, 154.0f));
                // The Mask clips the expanded contents to the row's current height, which is what
                // lets LessonCloseOpen animate a row opening by changing only its height. The
                // Image is there for the Mask, and its graphic is not drawn.
                rect.gameObject.AddComponent<Mask>().showMaskGraphic = false;
                rect.gameObject.AddComponent<Image>().maskable = false;

                LessonData lessonData = new LessonData();
                lessonData.isBase = rect;
                // 単元

                var cell = GameObject.Instantiate(CellMButtonPrefab);
                cell.transform.SetParent(rect, false);
                lessonData.isCellController = cell.GetComponent<Project.Common.StudyHome_M_CellButtonController>();

                // inBookMarkNum is 1-based, like the next-class ids. The default of -1 becomes -2
                // and never matches a row, so no lesson is marked.
                bool bookMark = false;
                var bookMarkNum = inBookMarkNum - 1;
                if (n == bookMarkNum)
                {
                    bookMark = true;
                }
                cell.GetComponent<Project.Common.StudyHome_M_CellButtonController>().SetRole(inLists.lists[n], (data, inCnt) =>
                {
                    LessonSend(data, inCnt);
                }, n, bookMark);
                var cellRectTransform = cell.GetComponent<RectTransform>();
                Project.Common.InterfaceRectTransform.SetType(cellRectTransform, InterfaceRectTransformType.UpperCenter,
                    new Vector2(0, (float)-77),
                    cellRectTransform.sizeDelta);


                // 白帯 
                var backRect = Project.Common.InterfaceUI.CreateImage(cellRectTransform.Find("bt_group_list_m (AbsoluteLayout)/oth_list_parts (AbsoluteLayout)").GetComponent<RectTransform>(), "Bg", "Textures/group_list_m/g_l_m_bg");
                backRect.type = Image.Type.Sliced;
                backRect.raycastTarget = false;
                backRect.rectTransform.SetAsFirstSibling();
                Project.Common.InterfaceRectTransform.SetType(backRect.rectTransform, InterfaceRectTransformType.MiddleCenter, new Vector2(3.0f, -16.5f), new Vector2(713.0f, 137.0f));

                lessonData.isBack = backRect.rectTransform;

                // Every lesson except the last gets a divider rect below it. The rect is 32 high
                // and holds a 7-high dotted line, and it starts inactive. LessonCloseOpen shows
                // only the dividers next to the expanded lesson.
                if (n + 1 < inLists.lists.Count)
                {
                    //線
                    var lineRect = Project.Common.InterfaceUI.CreateUI(parentRect, "line");
                    Project.Common.InterfaceRectTransform.SetType(lineRect, InterfaceRectTransformType.UpperCenter,
                        new Vector2(360.0f, (float)(-23 + (-186 * n) - 154)),
                        new Vector2(657.0f, 32.0f));
                    var line = Project.Common.InterfaceUI.CreateImage(lineRect, "Line", "Textures/group_result_list/dot_line");
                    line.raycastTarget = false;
                    Project.Common.InterfaceRectTransform.SetType(line.rectTransform, InterfaceRectTransformType.UpperCenter, new Vector2(0.0f, -23.5f), new Vector2(657.0f, 7.0f));
                    lessonData.isLine = lineRect;
                    lessonData.isLine.gameObject.SetActive(false);
                }
                lessonDatas.Add(lessonData);
            }
            // The initial content height adds each row's height and each divider rect's height,
            // whether the divider is active or not. Three lessons give 3 × 154 + 2 × 32 = 526.
            float size = 0.0f;
            for (int n = 0; n < lessonDatas.Count; n++)
            {
                size += lessonDatas[n].isBase.sizeDelta.y;
                if (lessonDatas[n].isLine != null)
                {
                    size += lessonDatas[n].isLine.sizeDelta.y;
                }
            }
            scrollRectSEx.content.sizeDelta = new Vector2(0, size);
        }
        public void LessonSend(Project.Common.WebApiManager.OrganizationLessonListResponse.LessonList inList, int inCnt)
        {
            Debug.Log("LessonSend " + isWait);
            // A tap is ignored while anything holds the lock. Otherwise the lock is taken here and
            // released at the end of LessonCloseOpen, whichever branch it takes.
            if (isWait == false)
            {
                isWait = true;
                StartCoroutine(LessonCloseOpen(inList, inCnt));
            }
        }
        public IEnumerator LessonCloseOpen(Project.Common.WebApiManager.OrganizationLessonListResponse.LessonList inList, int inCnt)
        {
            // Handles three cases over 0.2 seconds. With nothing open it expands the tapped
            // lesson, a tap on the open lesson collapses it, and a tap on another lesson opens it
            // while closing the old one. Rows are stacked by hand, each centred at -(height above
            // it + half its own height), with x fixed at 360.
            float animeTime = 0.2f;
            yield return null;
            if (isTapCnt == -1)
            {
                // LessonOpen builds the contents into the band and returns the expanded height.
                // isTapCnt is updated right away, and the animation below only catches the
                // geometry up.
                float openSize = LessonOpen(inList, inCnt);
                isTapCnt = inCnt;

                // The target content height gives the opened row its full height. The dividers
                // above and below it (indices inCnt-1 and inCnt) are counted at 32 and made
                // active, and every other divider is hidden and counted as a 20-pixel gap.
                float size = 0.0f;
                for (int n = 0; n < lessonDatas.Count; n++)
                {
                    if (inCnt == n)
                    {
                        size += openSize;
                        if (lessonDatas[n].isLine != null)
                        {
                            size += 32.0f;
                            lessonDatas[n].isLine.gameObject.SetActive(true);
                        }
                    }
                    else if (inCnt - 1 == n)
                    {
                        size += lessonDatas[n].isBase.sizeDelta.y;
                        if (lessonDatas[n].isLine != null)
                        {
                            size += 32.0f;
                            lessonDatas[n].isLine.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        size += lessonDatas[n].isBase.sizeDelta.y;
                        if (lessonDatas[n].isLine != null)
                        {
                            size += 20.0f;
                            lessonDatas[n].isLine.gameObject.SetActive(false);
                        }
                    }
                }
                scrollRectSEx.content.sizeDelta = new Vector2(0, size);


                // num is the distance from the content top to the opened row. It is the sum of the
                // rows above it plus their gaps, with the divider directly above counted at 32 and
                // the others at 20.
                float num = 0;
                for (int n2 = 0; n2 < inCnt; n2++)
                {
                    num += lessonDatas[n2].isBase.sizeDelta.y;
                    if (inCnt == n2)
                    {
                        if (lessonDatas[n2].isLine != null)
                        {
                            num += 32.0f;
                        }
                    }
                    else if (inCnt - 1 == n2)
                    {
                        if (lessonDatas[n2].isLine != null)
                        {
                            num += 32.0f;
                        }
                    }
                    else
                    {
                        if (lessonDatas[n2].isLine != null)
                        {
                            num += 20.0f;
                        }
                    }

                }

                RectTransform viewRect = scrollRectSEx.GetComponent<RectTransform>();
                float setScrollPosition = scrollRectSEx.verticalNormalizedPosition;


                // The normalized scroll position that brings the opened row to the top of the
                // viewport is 1 - num / (content height - viewport height). For example, a content
                // of 1000, a viewport of 600 and num = 200 give 1 - 200/400 = 0.5. A result below
                // zero is clamped to the bottom. When the content fits the viewport, the current
                // position is kept.
                if (scrollRectSEx.content.sizeDelta.y >= viewRect.sizeDelta.y)
                {
                    setScrollPosition = 1 - (num / (scrollRectSEx.content.sizeDelta.y - viewRect.sizeDelta.y));
                    if (setScrollPosition < 0)
                    {
                        setScrollPosition = 0;
                    }
                }


                var scrollPosition = scrollRectSEx.verticalNormalizedPosition;

                // Each frame interpolates the row from 154 to its open height and the neighbouring
                // dividers from 20 to 32, re-stacks every row from the top, and moves the scroll
                // position toward the target. Active dividers use their real height and hidden
                // ones reserve 20.
                for (float time = 0; time < animeTime; time += Time.deltaTime)
                {
                    yield return null;
                    lessonDatas[inCnt].isBase.sizeDelta = new Vector2(lessonDatas[inCnt].isBase.sizeDelta.x, Mathf.Lerp(154.0f, openSize, time / animeTime));
                    if (lessonDatas[inCnt].isLine != null)
                    {
                        lessonDatas[inCnt].isLine.sizeDelta = new Vector2(lessonDatas[inCnt].isBase.sizeDelta.x, Mathf.Lerp(20.0f, 32.0f, time / animeTime));
                    }
                    if (inCnt - 1 >= 0)
                    {
                        if (lessonDatas[inCnt - 1].isLine != null)
                        {
                            lessonDatas[inCnt - 1].isLine.sizeDelta = new Vector2(lessonDatas[inCnt - 1].isBase.sizeDelta.x, Mathf.Lerp(20.0f, 32.0f, time / animeTime));
                        }
                    }


                    float size2 = 0.0f;
                    for (int n = 0; n < lessonDatas.Count; n++)
                    {
                        lessonDatas[n].isBase.anchoredPosition = new Vector2(360, -size2 - (lessonDatas[n].isBase.sizeDelta.y / 2f));
                        size2 += lessonDatas[n].isBase.sizeDelta.y;
                        if (lessonDatas[n].isLine != null)
                        {
                            if (lessonDatas[n].isLine.gameObject.activeSelf)
                            {
                                lessonDatas[n].isLine.anchoredPosition = new Vector2(360, -size2 - (lessonDatas[n].isLine.sizeDelta.y / 2f));
                                size2 += lessonDatas[n].isLine.sizeDelta.y;
                            }
                            else
                            {
                                size2 += 20.0f;
                            }
                        }
                    }

                    scrollRectSEx.verticalNormalizedPosition = Mathf.Lerp(scrollPosition, setScrollPosition, time / animeTime);
                }
                // The loop stops just before time reaches 0.2 seconds, so the final sizes,
                // positions and scroll position are applied here exactly.
                lessonDatas[inCnt].isBase.sizeDelta = new Vector2(lessonDatas[inCnt].isBase.sizeDelta.x, openSize);
                if (lessonDatas[inCnt].isLine != null)
                {
                    lessonDatas[inCnt].isLine.sizeDelta = new Vector2(lessonDatas[inCnt].isBase.sizeDelta.x, 32.0f);
                }

                if (inCnt - 1 >= 0)
                {
                    if (lessonDatas[inCnt - 1].isLine != null)
                    {
                        lessonDatas[inCnt - 1].isLine.sizeDelta = new Vector2(lessonDatas[inCnt].isBase.sizeDelta.x, 32.0f);
                    }
                }


                float size3 = 0.0f;
                for (int n = 0; n < lessonDatas.Count; n++)
                {

                    lessonDatas[n].isBase.anchoredPosition = new Vector2(360, -size3 - (lessonDatas[n].isBase.sizeDelta.y / 2f));
                    size3 += lessonDatas[n].isBase.sizeDelta.y;
                    if (lessonDatas[n].isLine != null)
                    {
                        if (lessonDatas[n].isLine.gameObject.activeSelf)
                        {
                            lessonDatas[n].isLine.anchoredPosition = new Vector2(360, -size3 - (lessonDatas[n].isLine.sizeDelta.y / 2f));
                            size3 += lessonDatas[n].isLine.sizeDelta.y;
                        }
                        else
                        {
                            size3 += 20.0f;
                        }
                    }
                }
                scrollRectSEx.verticalNormalizedPosition = setScrollPosition;
            }
            else if (isTapCnt == inCnt)
            {
                // Collapses from the row's current height back to 154 and the neighbouring
                // dividers from 32 to 20. The content height is recomputed on every frame, so the
                // scroll view shrinks along with the row.
                float opensize = lessonDatas[inCnt].isBase.sizeDelta.y;
                float time = 0;
                while (time < animeTime)
                {
                    yield return null;
                    lessonDatas[inCnt].isBase.sizeDelta = new Vector2(lessonDatas[inCnt].isBase.sizeDelta.x, Mathf.Lerp(opensize, 154.0f, time / animeTime));
                    if (lessonDatas[inCnt].isLine != null)
                    {
                        lessonDatas[inCnt].isLine.sizeDelta = new Vector2(lessonDatas[inCnt].isBase.sizeDelta.x, Mathf.Lerp(32.0f, 20.0f, time / animeTime));
                    }
                    if (inCnt - 1 >= 0)
                    {
                        if (lessonDatas[inCnt - 1].isLine != null)
                        {
                            lessonDatas[inCnt - 1].isLine.sizeDelta = new Vector2(lessonDatas[inCnt - 1].isBase.sizeDelta.x, Mathf.Lerp(32.0f, 20.0f, time / animeTime));
                        }
                    }

                    float size2 = 0.0f;
                    for (int n = 0; n < lessonDatas.Count; n++)
                    {
                        lessonDatas[n].isBase.anchoredPosition = new Vector2(360, -size2 - (lessonDatas[n].isBase.sizeDelta.y / 2f));
                        size2 += lessonDatas[n].isBase.sizeDelta.y;
                        if (lessonDatas[n].isLine != null)
                        {
                            if (lessonDatas[n].isLine.gameObject.activeSelf)
                            {
                                lessonDatas[n].isLine.anchoredPosition = new Vector2(360, -size2 - (lessonDatas[n].isLine.sizeDelta.y / 2f));
                                size2 += lessonDatas[n].isLine.sizeDelta.y;
                            }
                            else
                            {
                                size2 += 20.0f;
                            }
                        }
                    }
                    scrollRectSEx.content.sizeDelta = new Vector2(0, size2);

                    time += Time.deltaTime;
                }
                lessonDatas[inCnt].isBase.sizeDelta = new Vector2(lessonDatas[inCnt].isBase.sizeDelta.x, 154.0f);
                if (lessonDatas[inCnt].isLine != null)
                {
                    lessonDatas[inCnt].isLine.sizeDelta = new Vector2(lessonDatas[inCnt].isBase.sizeDelta.x, 20.0f);
                }

                if (inCnt - 1 >= 0)
                {
                    if (lessonDatas[inCnt - 1].isLine != null)
                    {
                        lessonDatas[inCnt - 1].isLine.sizeDelta = new Vector2(lessonDatas[inCnt - 1].isBase.sizeDelta.x, 20.0f);
                    }
                }
                // The final layout hides every divider that was active. That leaves every lesson
                // row at its own height with a 20-pixel gap for each divider, which size4
                // recomputes as the resting content height.
                float size3 = 0.0f;
                for (int n = 0; n < lessonDatas.Count; n++)
                {
                    lessonDatas[n].isBase.anchoredPosition = new Vector2(360, -size3 - lessonDatas[n].isBase.sizeDelta.y / 2f);
                    size3 += lessonDatas[n].isBase.sizeDelta.y;
                    if (lessonDatas[n].isLine != null)
                    {
                        if (lessonDatas[n].isLine.gameObject.activeSelf == true)
                        {
                            lessonDatas[n].isLine.anchoredPosition = new Vector2(360, -size3 - lessonDatas[n].isLine.sizeDelta.y / 2f);

                            lessonDatas[n].isLine.gameObject.SetActive(false);
                        }
                        size3 += 20.0f;
                    }
                }
                scrollRectSEx.content.sizeDelta = new Vector2(0, size3);

                float size4 = 0.0f;
                for (int n = 0; n < lessonDatas.Count; n++)
                {

                    size4 += lessonDatas[n].isBase.sizeDelta.y;
                    if (lessonDatas[n].isLine != null)
                    {
                        size4 += 20.0f;
                    }
                }
                scrollRectSEx.content.sizeDelta = new Vector2(0, size4);

                // LessonClose destroys the built contents and restores the band after the row has
                // reached 154, so the contents stay visible while the row collapses. isTapCnt then
                // returns to -1.
                LessonClose(inCnt);
                isTapCnt = -1;
            }
            else
            {
                // Opens the newly tapped row while closing the old one. closeSize is read before
                // any change, and in the target height the old row counts as 154 and the dividers
                // next to the new row count as 32.
                float openSize = LessonOpen(inList, inCnt);
                float closeSize = lessonDatas[isTapCnt].isBase.sizeDelta.y;
                float size = 0.0f;
                for (int n = 0; n < lessonDatas.Count; n++)
                {

                    if (inCnt == n)
                    {
                        size += openSize;
                    }
                    else if (isTapCnt == n)
                    {
                        size += 154.0f;
                    }
                    else
                    {
                        size += lessonDatas[n].isBase.sizeDelta.y;
                    }
                    if (lessonDatas[n].isLine != null)
                    {
                        if (inCnt == n)
                        {
                            size += 32.0f;
                            lessonDatas[n].isLine.gameObject.SetActive(true);
                        }
                        else if (inCnt - 1 == n)
                        {
                            size += 32.0f;
                            lessonDatas[n].isLine.gameObject.SetActive(true);
                        }
                        else
                        {
                            size += 20.0f;
                        }
                    }
                }
                scrollRectSEx.content.sizeDelta = new Vector2(0, size);



                // num uses the post-animation heights of the rows above the new row, with the old
                // row at 154, so the target scroll position fits the final layout.
                float num = 0;
                for (int n = 0; n < inCnt; n++)
                {
                    if (isTapCnt == n)
                    {
                        num += 154.0f;
                    }
                    else
                    {
                        num += lessonDatas[n].isBase.sizeDelta.y;
                    }
                    if (lessonDatas[n].isLine != null)
                    {
                        if (inCnt == n)
                        {
                            num += 32.0f;
                        }
                        else if (inCnt - 1 == n)
                        {
                            num += 32.0f;
                        }
                        else
                        {
                            num += 20.0f;
                        }
                    }
                }

                RectTransform viewRect = scrollRectSEx.GetComponent<RectTransform>();
                float setScrollPosition = scrollRectSEx.verticalNormalizedPosition;
                if (size >= viewRect.sizeDelta.y)
                {
                    setScrollPosition = 1 - (num / (scrollRectSEx.content.sizeDelta.y - viewRect.sizeDelta.y));
                    if (setScrollPosition < 0)
                    {
                        setScrollPosition = 0;
                    }
                }

                // The starting point is the content's pixel offset, which is converted to a
                // normalized value on every frame against the current content height. The scroll
                // then eases from where the user was toward the target even though the content
                // keeps changing size.
                float startPosition = scrollRectSEx.content.anchoredPosition.y;
                for (float time = 0; time < animeTime; time += Time.deltaTime)
                {
                    yield return null;
                    lessonDatas[inCnt].isBase.sizeDelta = new Vector2(lessonDatas[inCnt].isBase.sizeDelta.x, Mathf.Lerp(154.0f, openSize, time / animeTime));
                    lessonDatas[isTapCnt].isBase.sizeDelta = new Vector2(lessonDatas[isTapCnt].isBase.sizeDelta.x, Mathf.Lerp(closeSize, 154.0f, time / animeTime));
                    var changeNum1 = Mathf.Lerp(20.0f, 32.0f, time / animeTime);
                    var changeNum2 = Mathf.Lerp(32.0f, 20.0f, time / animeTime);

                    float size2 = 0.0f;
                    for (int n = 0; n < lessonDatas.Count; n++)
                    {
                        lessonDatas[n].isBase.anchoredPosition = new Vector2(360, -size2 - lessonDatas[n].isBase.sizeDelta.y / 2f);
                        size2 += lessonDatas[n].isBase.sizeDelta.y;

                        if (lessonDatas[n].isLine != null)
                        {
                            if (inCnt == n)
                            {
                                // The dividers next to the new row grow from 20 to 32, except one
                                // that was already 32 as a neighbour of the old row. Other
                                // dividers that are still active shrink from 32 to 20.
                                if (isTapCnt - 1 != n)
                                {
                                    lessonDatas[n].isLine.sizeDelta = new Vector2(360, changeNum1);
                                }
                            }
                            else if (inCnt - 1 == n)
                            {
                                if (isTapCnt != n)
                                {
                                    lessonDatas[n].isLine.sizeDelta = new Vector2(360, changeNum1);
                                }
                            }
                            else
                            {
                                if (lessonDatas[n].isLine.gameObject.activeSelf)
                                {
                                    lessonDatas[n].isLine.sizeDelta = new Vector2(360, changeNum2);
                                }
                            }
                            lessonDatas[n].isLine.anchoredPosition = new Vector2(360, -size2 - (lessonDatas[n].isLine.sizeDelta.y / 2f));
                            size2 += lessonDatas[n].isLine.sizeDelta.y;
                        }
                    }

                    scrollRectSEx.content.sizeDelta = new Vector2(0, size2);
                    float endPosition = 0.0f;
                    // While the target is not clamped at zero, it is recomputed on each frame
                    // against the changing content height. The row position num stays the same,
                    // but the scrollable range changes as rows resize.
                    if (setScrollPosition != 0.0f)
                    {
                        setScrollPosition = 1 - (num / (scrollRectSEx.content.sizeDelta.y - viewRect.sizeDelta.y));
                        if (setScrollPosition < 0)
                        {
                            setScrollPosition = 0;
                        }
                    }

                    endPosition = 1 - (startPosition / (scrollRectSEx.content.sizeDelta.y - viewRect.sizeDelta.y));
                    scrollRectSEx.verticalNormalizedPosition = Mathf.Lerp(endPosition, setScrollPosition, time / animeTime);
                }
                // The final state is snapped in place: the new row at its open height, the old row
                // at 154, 32-pixel dividers around the new row, and every other divider hidden at
                // 20. The content height and scroll position are recomputed from that final
                // layout.
                lessonDatas[inCnt].isBase.sizeDelta = new Vector2(lessonDatas[inCnt].isBase.sizeDelta.x, openSize);
                lessonDatas[isTapCnt].isBase.sizeDelta = new Vector2(lessonDatas[isTapCnt].isBase.sizeDelta.x, 154.0f);

                float size3 = 0.0f;
                for (int n = 0; n < lessonDatas.Count; n++)
                {
                    lessonDatas[n].isBase.anchoredPosition = new Vector2(360, -size3 - lessonDatas[n].isBase.sizeDelta.y / 2f);
                    size3 += lessonDatas[n].isBase.sizeDelta.y;
                    if (lessonDatas[n].isLine != null)
                    {
                        if (inCnt == n)
                        {
                            lessonDatas[n].isLine.sizeDelta = new Vector2(360, 32.0f);
                        }
                        else if (inCnt - 1 == n)
                        {
                            lessonDatas[n].isLine.sizeDelta = new Vector2(360, 32.0f);
                        }
                        else
                        {
                            lessonDatas[n].isLine.sizeDelta = new Vector2(360, 20.0f);
                            lessonDatas[n].isLine.gameObject.SetActive(false);
                        }
                        lessonDatas[n].isLine.anchoredPosition = new Vector2(360, -size3 - lessonDatas[n].isLine.sizeDelta.y / 2f);
                        size3 += lessonDatas[n].isLine.sizeDelta.y;
                    }
                }
                scrollRectSEx.content.sizeDelta = new Vector2(0, size3);



                if (setScrollPosition != 0.0f)
                {
                    setScrollPosition = 1 - (num / (scrollRectSEx.content.sizeDelta.y - viewRect.sizeDelta.y));
                    if (setScrollPosition < 0)
                    {
                        setScrollPosition = 0;
                    }
                }

                scrollRectSEx.verticalNormalizedPosition = setScrollPosition;


                // The old row's contents are destroyed only after the animation has finished, and
                // the new row becomes the tracked expanded lesson.
                LessonClose(isTapCnt);
                isTapCnt = inCnt;
            }
            isWait = false;
        }
        public float LessonOpen(Project.Common.WebApiManager.OrganizationLessonListResponse.LessonList inList, int inCnt)
        {
            // Builds the contents of the lesson at index inCnt inside its band and returns the
            // height the row needs when open. An index outside lessonDatas builds nothing and
            // returns 0. The lesson becomes PlayData's current lesson list, and lessonCount is
            // saved so STUDYTOSUBSTUDY can reopen this lesson later.
            float height = 0.0f;
            if (inCnt < lessonDatas.Count)
            {
                Project.Common.PlayData.Instance.isOrganizationLessonLists = inList;
                lessonDatas[inCnt].isCellController.SetArrrow(false);
                int num = -1;

                float yPostion = -150.0f;

                // 振り返り 
                if (Project.Common.PlayData.Instance.IsSolvitraFlag)
                {
                    // 反転授業 
                    if (inList.contens[0].contentCase == (int)Project.Common.WebApiManager.OrganizationLessonListResponse.ContentCase.ReflectClassComplete)
                    {
                        //反転授業要素があった場合学習記録はスキップする
                        var so = new Project.Common.SmallItem();
                        so.id = inList.contens[0].contentID;
                        Project.Common.PlayData.Instance.isContentID = inList.contens[0].contentID;
                        Project.Common.PlayData.Instance.SetPlayGameInfo(so);
                        Project.Common.PlayData.Instance.PlayGameInfo.isOrgCase = (Project.Common.WebApiManager.OrganizationLessonListResponse.ContentCase)inList.contens[0].contentCase;
                        Project.Common.SceneChanger.LoadScene(Common.SceneChanger.Scene.PortalModal, Common.SceneChanger.TransType.Loading);
                    }
                }

                for (int i = 0; i < inList.contens.Count; i++)
                {
                    Debug.Log("inList.contens[cnt] " + inList.contens[i].contentCase + ":" + inList.contens[i].title + ":" + inList.contens[i].contentID + ":" + inList.contens[i].mode + ":" + inList.contens[i].lpt + ":" + inList.contens[i].status);
                    var iNow = inList.contens[i];
                    Project.Common.WebApiManager.OrganizationLessonListResponse.ContentList iNext = null;
                    var iNextNum = i + 1;
                    if (iNextNum < inList.contens.Count) //数を確認
                    {
                        iNext = inList.contens[iNextNum];
                    }

                    // タイトルびょうげん 
                    if (num != iNow.contentCase)
                    {
                        var titleName = "Textures/group_list_s/g_l_s_contents_09";

                        switch (iNow.contentCase)
                        {
                            case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.SimpleQuiz:
                                titleName = "Textures/group_list_s/g_l_s_contents_09";
                                break;
                            case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.Test:
                                titleName = "Textures/group_list_s/g_l_s_contents_06";
                                break;
                            case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.PronTest:
                                titleName = "Textures/group_list_s/g_l_s_contents_07";
                                break;
                            case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.Basic:
                                titleName = "Textures/group_list_s/g_l_s_contents_00";
                                break;
                            case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.Summany:
                                titleName = "Textures/group_list_s/g_l_s_contents_01";
                                break;
                            case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.Transration:
                                titleName = "Textures/group_list_s/g_l_s_contents_02";
                                break;
                            case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.SentenceQ:
                                titleName = "Textures/group_list_s/g_l_s_contents_04";
                                break;
                            case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.SentenceDic:
                                titleName = "Textures/group_list_s/g_l_s_contents_03";
                                break;
                            case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.SentenceSolve:
                                titleName = "Textures/group_list_s/g_l_s_contents_05";
                                break;
                            case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.Vocabulary:
                                titleName = "Textures/group_list_s/g_l_s_contents_11";
                                break;
                            case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.fourChoices:
                                titleName = "Textures/group_list_s/g_l_s_contents_12";
                                break;
                            case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.ReflectClassComplete:
                                titleName = "Textures/group_list_s/g_l_s_contents_08";
                                break;
                            case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.ReflectClassPractice:
                                titleName = "Textures/group_list_s/g_l_s_contents_10";
                                break;
                            case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.SatProAdmin:
                                titleName = "Textures/group_list_s/g_l_s_contents_13";
                                break;
                            case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.SatProExercise:
                                titleName = "Textures/group_list_s/g_l_s_contents_14";
                                break;
                            case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.SatProVocabulary:
                                titleName = "Textures/group_list_s/g_l_s_contents_15";
                                break;
                            case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.SareProOtherVideo:
                                titleName = "Textures/group_list_s/g_l_s_contents_17";
                                break;
                            case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.SatProVideo:
                                titleName = "Textures/group_list_s/g_l_s_contents_16";
                                break;
                        }

                        var backRect = Project.Common.InterfaceUI.CreateImage(lessonDatas[inCnt].isBack, "title", titleName);
                        backRect.raycastTarget = false;
                        Project.Common.InterfaceRectTransform.SetType(backRect.rectTransform, InterfaceRectTransformType.UpperCenter, new Vector2(-5.0f, yPostion), new Vector2(713f, 60.0f));
                        // A header takes 120 pixels before the first cell below it.
                        yPostion -= 120.0f;
                        num = iNow.contentCase;
                        Debug.Log("contentCase " + num + ":" + yPostion);

                    }

                    // Button : Icon 
                    bool arrow = false;
                    // A cell shows its arrow only when the next item belongs to the same case,
                    // which links cells within a group.
                    if (iNext != null && iNext.contentCase == iNow.contentCase)
                    {
                        arrow = true;
                    }

                    var cell = GameObject.Instantiate(CellSButtonPrefab);
                    cell.transform.SetParent(lessonDatas[inCnt].isBack, false);
                    cell.GetComponent<Project.Common.StudyHome_S_CellButtonController>().SetRole(iNow, (data, count) =>
                    {
                        LessonButton(data, count);
                    }, arrow, i);
                    var cellRectTransform = cell.GetComponent<RectTransform>();
                    Project.Common.InterfaceRectTransform.SetType(cellRectTransform, InterfaceRectTransformType.UpperCenter,
                        new Vector2(0, (float)yPostion),
                        cellRectTransform.sizeDelta);

                    // The step to the next cell is 140 within a group. It is 90 before a new
                    // header and after the last item. Tracing [A, A, B] from -150 gives: the
                    // header at -150, then -270, the first cell, -410, the second cell, -500, the
                    // header for B, -620, and the third cell, ending at -710.
                    if (iNext != null)
                    {
                        if (iNext.contentCase != iNow.contentCase)
                        {
                            yPostion -= 90.0f;
                        }
                        else
                        {
                            yPostion -= 140.0f;
                        }
                    }
                    else
                    {
                        yPostion -= 90.0f;
                    }

                    // Each new cell becomes the first sibling, so later cells draw behind earlier
                    // ones.
                    cellRectTransform.SetAsFirstSibling();
                    Debug.Log("nextcontent.contentCase" + num + ":" + yPostion);
                }
                // The band is resized to hold the contents. With yPostion at -710 it becomes 713
                // by 700 at y = -298, and the returned height is 720. The filter value is (band
                // height - 123) × 20, so 700 gives 11540. This formula also gives the 280 that
                // LessonClose uses for the collapsed 137-high band.
                Project.Common.InterfaceRectTransform.SetType(lessonDatas[inCnt].isBack, InterfaceRectTransformType.MiddleCenter, new Vector2(3.0f, yPostion / 2.0f + +57), new Vector2(713.0f, -yPostion + -10));
                height = -yPostion;
                height += 10;
                var filterSize = lessonDatas[inCnt].isBack.sizeDelta.y;
                filterSize -= 123;
                lessonDatas[inCnt].isCellController.SetFilter((int)(filterSize * 20.0f));
                PlayData.Instance.PlayGameInfo.lessonCount = inCnt;
            }
            return height;
        }

        public void LessonClose(int inCnt)
        {
            // Reverses LessonOpen for one row: the arrow comes back, the filter returns to 280,
            // the built headers and cells are destroyed, and the band returns to its collapsed 713
            // by 137 size. An out-of-range index does nothing.
            if (inCnt < lessonDatas.Count)
            {
                lessonDatas[inCnt].isCellController.SetArrrow(true);
                lessonDatas[inCnt].isCellController.SetFilter(280);

                foreach (Transform n in lessonDatas[inCnt].isBack)
                {
                    Destroy(n.gameObject);
                }

                Project.Common.InterfaceRectTransform.SetType(lessonDatas[inCnt].isBack, InterfaceRectTransformType.MiddleCenter,
                    new Vector2(3.0f, -16.5f),
                    new Vector2(713.0f, 137.0f));
            }
        }


        public void LessonButton(Project.Common.WebApiManager.OrganizationLessonListResponse.ContentList inData, int count)
        {

            // Any non-zero childrenFlg on the lesson list response sets JNLPT. It is stored in
            // PlayData with the tapped item's index and passed on to the quest detail popup.
            bool JNLPT = false;
            if (isStudyHomeApiController.isOrganizationLessonListResponse.childrenFlg != 0)
            {
                JNLPT = true;
            }

            //　コールバックにいれてみる
            PlayData.Instance.isOrganizationCount = count;
            PlayData.Instance.isOrgChild = JNLPT;

            //　ここで判定する 
            if (Project.Common.PlayData.Instance.IsSolvitraFlag)
            {
                // 振り返り 
                if (inData.contentCase == (int)WebApiManager.OrganizationLessonListResponse.ContentCase.ReflectClassVideo)
                {
                    //反転授業要素があった場合学習記録はスキップする
                    var so = new Project.Common.SmallItem();
                    so.id = inData.contentID;
                    Project.Common.PlayData.Instance.isContentID = inData.contentID;
                    Project.Common.PlayData.Instance.SetPlayGameInfo(so);
                    Project.Common.PlayData.Instance.PlayGameInfo.isOrgCase = (WebApiManager.OrganizationLessonListResponse.ContentCase)inData.contentCase;
                    Project.Common.SceneChanger.LoadScene(Common.SceneChanger.Scene.PortalModal, Common.SceneChanger.TransType.Loading);
                }
            }

            Project.Common.PopupManager.GetPopupQuestDetailGroup(inData, JNLPT, count);
        }

        IEnumerator GotoTop()
        {
            scrollRectSEx.verticalNormalizedPosition = 1.0f;
            yield return null;
        }
        IEnumerator GotoBottom()
        {
            // The bottom position is written on three consecutive frames.
            for (int i = 0; i < 3; i++)
            {
                scrollRectSEx.verticalNormalizedPosition = 0f;
                yield return null;
            }
        }

        /// <summary>
        /// One record per lesson row. isBase is the masked outer row whose height is animated,
        /// isCellController is the lesson cell button, and isBack is the band that holds the
        /// expanded contents. isLine is the divider rect below the row and is null for the last
        /// lesson.
        /// </summary>
        public class LessonData
        {
            public RectTransform isBase;
            public Project.Common.StudyHome_M_CellButtonController isCellController;
            public RectTransform isBack;
            public RectTransform isLine;
        }
    }
}
