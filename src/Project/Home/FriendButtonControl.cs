/*
 * Drives the friend screen of the home menu. It has three tabs: the friend list, a pick-up list
 * with a user-code search, and an activity feed. Each tab has a ScrollRectEx filled with cells
 * built from HomeManager.Instance().isFriendApiData. Start wires every button, adds layout
 * components to each scroll content, builds the three lists and shows the first tab through
 * SetTab. Changing tabs runs ChangeList, which plays the m_displayType out-animation and swaps the
 * display and footer states; scroll callbacks skip cell visibility checks while that animation
 * plays. Paging and friend registration run as coroutines that call the shared API data object,
 * read its isSuccess flag after each request and then rebuild the affected lists.
 */
using System.Collections;
using System.Collections.Generic;
using ToolSystem.Gfx;
using UnityEngine;
using Project.Common;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ToolSystem.Network;
using BestHTTP;


namespace Project.Home
{
    public class FriendButtonControl : PrefabObjectBase
    {

        /// <summary>
        /// Page navigation actions; PageButton_OnCick turns each one into a new m_selectPageNo
        /// before fetching that page.
        /// </summary>
        public enum PageType
        {
            first,
            prev,
            next,
            last,
        }

        /// <summary>
        /// The numeric values matter: ChangeList formats them as two digits, so friend, request and
        /// activity play the animation names "00", "01" and "02" on the display-type and footer
        /// views.
        /// </summary>
        public enum TabType
        {
            friend = 0,
            request,
            activity,
        }

        [SerializeField]
        public UguiInfoComponent m_friendTab;
        [SerializeField]
        public UguiInfoComponent m_requestTab;
        [SerializeField]
        public UguiInfoComponent m_activityTab;
        [Space]
        [SerializeField]
        public UguiInfoComponent m_footer;
        /// <summary>
        /// Its view plays the tab-change animation, and ScrollArea_OnValueChanged ignores scroll
        /// events while that animation is playing.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_displayType;
        [Space]
        [SerializeField]
        public LayoutUGUIButton m_firstButton;
        [SerializeField]
        public LayoutUGUIButton m_lastButton;
        [SerializeField]
        public LayoutUGUIButton m_prevButton;
        [SerializeField]
        public LayoutUGUIButton m_nextButton;
        [Space]
        [SerializeField]
        public ScrollRectEx m_friendScrollRect;
        [SerializeField]
        public ScrollRectEx m_randomPicupScrollRect;
        [SerializeField]
        public ScrollRectEx m_activityScrollRect;
        [Space]
        [SerializeField]
        public LayoutUGUINumber m_friendMax;
        [SerializeField]
        public LayoutUGUINumber m_friendCount;
        [SerializeField]
        public LayoutUGUINumber m_selectPage;
        [SerializeField]
        public LayoutUGUINumber m_maxPage;
        [Space]
        [SerializeField]
        public Text m_userCode;
        [SerializeField]
        public LayoutUGUIButton m_userCodeCopyButton;
        [SerializeField]
        public UguiInfoComponent m_userCodeCopyEffect;
        [SerializeField]
        public InputField m_otherUserCode;
        [SerializeField]
        public LayoutUGUIButton m_searchButton;

        /// <summary>
        /// Last page number, copied from the API data by SetPage. A value of 0 means the friend
        /// list has no pages, and PageType.last jumps to this value.
        /// </summary>
        private int m_maxPageNo;

        private TabType m_selectTab = TabType.friend;


        /// <summary>
        /// One-based page that is requested or shown. The page buttons change it before GetPage
        /// sends it, and SetPage overwrites it with the page the API data reports.
        /// </summary>
        private int m_selectPageNo = 1;

        /// <summary>
        /// Set from ExistFriendCode's result and cleared by Close, so RegistFriend adds the friend
        /// only when the confirmation popup was not cancelled.
        /// </summary>
        private bool isExistCode;

        private HomeManager m_homeManager;
        /// <summary>
        /// World-space rect of each scroll viewport, passed to the cells so they can check whether
        /// they lie inside the visible area.
        /// </summary>
        private Rect m_friendScrollAreaRect;
        private Rect m_requetScrollAreaRect;
        private Rect m_activityScrollAreaRect;

        /// <summary>
        /// Disabled while a page request runs so input is blocked, and enabled again at the end of
        /// GetPage.
        /// </summary>
        private EventSystem m_eventSystem;

        // Start is called before the first frame update
        void Start()
        {
            // The cached HomeManager is used by most handlers, and its isFriendApiData must
            // already hold the user code and the lists that are built below.
            m_homeManager = HomeManager.Instance();
            m_eventSystem = FindObjectOfType<EventSystem>();

            // Each tab button passes its TabType through a lambda, so one handler serves all three
            // tabs.
            m_friendTab.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { TabButton_OnClick(TabType.friend); });
            m_requestTab.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { TabButton_OnClick(TabType.request); });
            m_activityTab.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { TabButton_OnClick(TabType.activity); });

            m_firstButton.onClick.AddListener(() => { PageButton_OnCick(PageType.first); });
            m_prevButton.onClick.AddListener(() => { PageButton_OnCick(PageType.prev); });
            m_nextButton.onClick.AddListener(() => { PageButton_OnCick(PageType.next); });
            m_lastButton.onClick.AddListener(() => { PageButton_OnCick(PageType.last); });

            m_userCodeCopyButton.onClick.AddListener(UserCodeCopyButton_OnClick);
            m_searchButton.onClick.AddListener(SearchButton_OnClick);

            // Each scroll content gets a VerticalLayoutGroup that sets cell widths but keeps each
            // cell's own height, and a ContentSizeFitter that grows the content to the stacked
            // height, so scrolling reaches every cell without manual sizing. Every scroll change
            // starts a visibility pass.
            m_friendScrollRect.onValueChanged.AddListener(ScrollArea_OnValueChanged);
            m_friendScrollRect.horizontal = false;
            m_friendScrollRect.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;
            VerticalLayoutGroup friendVerticalLayoutGroup = m_friendScrollRect.content.gameObject.AddComponent<VerticalLayoutGroup>();
            friendVerticalLayoutGroup.childControlWidth = true;
            friendVerticalLayoutGroup.childControlHeight = false;
            friendVerticalLayoutGroup.childForceExpandWidth = false;
            friendVerticalLayoutGroup.childForceExpandHeight = false;
            ContentSizeFitter friendContentSizeFitter = m_friendScrollRect.content.gameObject.AddComponent<ContentSizeFitter>();
            friendContentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            m_randomPicupScrollRect.onValueChanged.AddListener(ScrollArea_OnValueChanged);
            m_randomPicupScrollRect.horizontal = false;
            m_randomPicupScrollRect.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;
            VerticalLayoutGroup requestVerticalLayoutGroup = m_randomPicupScrollRect.content.gameObject.AddComponent<VerticalLayoutGroup>();
            requestVerticalLayoutGroup.childControlWidth = true;
            requestVerticalLayoutGroup.childControlHeight = false;
            requestVerticalLayoutGroup.childForceExpandWidth = false;
            requestVerticalLayoutGroup.childForceExpandHeight = false;
            ContentSizeFitter requestContentSizeFitter = m_randomPicupScrollRect.content.gameObject.AddComponent<ContentSizeFitter>();
            requestContentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            m_activityScrollRect.onValueChanged.AddListener(ScrollArea_OnValueChanged);
            m_activityScrollRect.horizontal = false;
            m_activityScrollRect.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;

            VerticalLayoutGroup activityVerticalLayoutGroup = m_activityScrollRect.content.gameObject.AddComponent<VerticalLayoutGroup>();
            activityVerticalLayoutGroup.childControlWidth = true;
            activityVerticalLayoutGroup.childControlHeight = false;
            activityVerticalLayoutGroup.childForceExpandWidth = false;
            activityVerticalLayoutGroup.childForceExpandHeight = false;
            // Only the activity list adds bottom padding and spacing between its cells.
            activityVerticalLayoutGroup.padding.bottom = 5;
            activityVerticalLayoutGroup.spacing = 10;
            ContentSizeFitter activityContentSizeFitter = m_activityScrollRect.content.gameObject.AddComponent<ContentSizeFitter>();
            activityContentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            m_userCode.text = HomeManager.Instance().isFriendApiData.userCode;

            // Both code fields start hidden; ChangeList shows them only on the request tab.
            m_userCode.GetComponent<UguiInfoComponent>().View.enabled = false;
            m_otherUserCode.GetComponent<UguiInfoComponent>().View.enabled = false;

            // The friend and pick-up lists are built in a single call here, while the activity
            // list is built by a coroutine that adds five cells per frame.
            InitializeFriendList();
            InitializePickUpList();

            StartCoroutine(InitializeActivityList());

            m_userCodeCopyEffect.View.StartAnimGoStop("non");

            m_otherUserCode.gameObject.AddComponent<InputFieldSurrogate>();

            // ShowHowToPlay is handed to HomeManager as the fade-in action; it blocks input and
            // keeps isFadeInWait set until no popup is open.
            HomeManager.Instance().SetFadeInAction(ShowHowToPlay);

            // The isPageFriendActivity flag is consumed once: it opens the screen on the activity
            // tab and is then cleared so it does not apply to a later Start.
            if (HomeManager.Instance().isPageFriendActivity)
            {
                m_selectTab = TabType.activity;
                HomeManager.Instance().isPageFriendActivity = false;
            }

            // SetTab runs last, so the tab chosen above is the one that is animated in and, for
            // the friend tab, paged.
            SetTab();
        }

        /// <summary>
        /// Turns off the scene EventSystem and sets isFadeInWait before the coroutine starts; the
        /// coroutine clears isFadeInWait once no popup remains.
        /// </summary>
        public void ShowHowToPlay()
        {
            FindObjectOfType<EventSystem>().enabled = false;
            HomeManager.Instance().isFadeInWait = true;

            StartCoroutine(ShowHowToPlayCoroutine());
        }


        public IEnumerator ShowHowToPlayCoroutine()
        {

            // Help popup 8 is offered only when the previous page is 0, the current page is Friend
            // and PlayData returns false for help id 8; it appears after a 0.5 s delay.
            if (HomeManager.Instance().GetBeforePage() == 0 && HomeManager.Instance().GetNowPage() == HomeManager.PageType.Friend)
            {
                if (PlayData.Instance.GetHelpRedisplay(8) == false)
                {
                    yield return new WaitForSeconds(0.5f);
                    PopupManager.GetHowToPlayPopup(8);
                }
            }

            // The loop waits for every popup to close, not just the help popup, so isFadeInWait
            // stays set while any popup is open.
            while (PopupManager.IsExistPopUp())
            {
                yield return null;
            }

            HomeManager.Instance().isFadeInWait = false;
        }





        /// <summary>
        /// Runs the visibility check again on every cell of the current tab's list, using the
        /// viewport rect recomputed at each scroll event. It returns early during the tab-change
        /// animation. Friend and pick-up children must carry FriendDataCell, and activity children
        /// must carry FriendActivityDataCell.
        /// </summary>
        public void ScrollArea_OnValueChanged(Vector2 value)
        {
            if (m_displayType.View.IsPlaying())
            {
                return;
            }

            switch (m_selectTab)
            {
                case TabType.friend:
                    m_friendScrollAreaRect = m_friendScrollRect.GetComponent<RectTransform>().GetWorldRect(Vector2.one);
                    for (int i = 0; i < m_friendScrollRect.content.transform.childCount; i++)
                    {
                        m_friendScrollRect.content.transform.GetChild(i).GetComponent<FriendDataCell>().VisibleCheck(m_friendScrollAreaRect);
                    }
                    break;
                case TabType.request:
                    m_requetScrollAreaRect = m_randomPicupScrollRect.GetComponent<RectTransform>().GetWorldRect(Vector2.one);
                    for (int i = 0; i < m_randomPicupScrollRect.content.transform.childCount; i++)
                    {
                        m_randomPicupScrollRect.content.transform.GetChild(i).GetComponent<FriendDataCell>().VisibleCheck(m_requetScrollAreaRect);
                    }
                    break;
                case TabType.activity:
                    m_activityScrollAreaRect = m_activityScrollRect.transform.GetComponent<RectTransform>().GetWorldRect(Vector2.one);
                    for (int i = 0; i < m_activityScrollRect.content.transform.childCount; i++)
                    {
                        m_activityScrollRect.content.transform.GetChild(i).GetComponent<FriendActivityDataCell>().VisibleCheck(m_activityScrollAreaRect);
                    }
                    break;
            }
        }



        /// <summary>
        /// Acts only on the friend tab. It copies the friend max and count and the page numbers
        /// from the API data into the number displays, then enables the page buttons. With no pages
        /// (max 0) the display shows 0 and m_selectPageNo keeps its value, for example 1; next and
        /// last then stay off because 1 &lt; 0 is false. On page 3 of 5, first and prev (3 &gt;= 2)
        /// and next and last (3 &lt; 5) are all on.
        /// </summary>
        void SetPage()
        {
            if (m_selectTab == TabType.friend)
            {
                m_friendMax.SetNumber(m_homeManager.isFriendApiData.friendMax);
                m_friendCount.SetNumber(m_homeManager.isFriendApiData.friendNum);
                m_maxPageNo = m_homeManager.isFriendApiData.isMaxPageNo;
                m_maxPage.SetNumber(m_homeManager.isFriendApiData.isMaxPageNo);
                if (m_maxPageNo == 0)
                {
                    m_selectPage.SetNumber(0);
                }
                else
                {
                    m_selectPageNo = m_homeManager.isFriendApiData.isPageNo;
                    m_selectPage.SetNumber(m_selectPageNo);
                }

                m_firstButton.SetValid(m_selectPageNo >= 2);
                m_prevButton.SetValid(m_selectPageNo >= 2);
                m_nextButton.SetValid(m_selectPageNo < m_maxPageNo);
                m_lastButton.SetValid(m_selectPageNo < m_maxPageNo);
            }
        }



        /// <summary>
        /// Ignores a click on the tab already shown, so no sound plays and ChangeList is not
        /// started again.
        /// </summary>
        public void TabButton_OnClick(TabType type)
        {

            if (m_selectTab == type)
            {
                return;
            }

            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            m_selectTab = type;
            SetTab();
        }


        /// <summary>
        /// Animates the three tab buttons for m_selectTab, then starts ChangeList to swap the list
        /// area.
        /// </summary>
        private void SetTab()
        {
            switch (m_selectTab)
            {
                case TabType.friend:
                    ChangeTab(true, false, false);
                    break;
                case TabType.request:
                    ChangeTab(false, true, false);
                    break;
                case TabType.activity:
                    ChangeTab(false, false, true);
                    break;
            }

            StartCoroutine(ChangeList());
        }


        /// <summary>
        /// The three flags line up by index with the friend, request and activity tab components.
        /// The active tab's button is made invalid so it cannot be clicked again, and each
        /// AbsoluteLayout child of its view plays the on animation. The other tabs get valid
        /// buttons and the off animation.
        /// </summary>
        private void ChangeTab(bool friendTabEnable, bool requestTabEnable, bool activityTabEnable)
        {
            List<UguiInfoComponent> buttonList = new List<UguiInfoComponent> { m_friendTab, m_requestTab, m_activityTab };
            List<bool> activeList = new List<bool> { friendTabEnable, requestTabEnable, activityTabEnable };

            for (int i = 0; i < buttonList.Count; i++)
            {
                buttonList[i].GetComponent<LayoutUGUIButton>().SetValid(!activeList[i], true);
                AbsoluteLayout root = buttonList[i].View as AbsoluteLayout;
                for (int n = 0; n < root.viewCount; n++)
                {
                    ViewBase child = root[n];
                    if (child is AbsoluteLayout)
                    {
                        if (activeList[i])
                        {
                            child.StartAnimGoStop("go_bot_on_k01", "st_bot_on_k01");
                        }
                        else
                        {
                            child.StartAnimGoStop("go_bot_off_k01", "st_bot_off_k01");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Waits for the out animation to finish before switching content. It then sets every child
        /// of the display-type and footer views to the tab's two-digit animation name; for example,
        /// the request tab gives "01".
        /// </summary>
        private IEnumerator ChangeList()
        {
            m_displayType.View.StartAnimGoStop("go_out", "st_out");
            while (m_displayType.View.IsPlaying())
            {
                yield return null;
            }
            AbsoluteLayout displayType = m_displayType.View as AbsoluteLayout;
            for (int n = 0; n < displayType.viewCount; n++)
            {
                displayType[n].StartAnimGoStop(((int)m_selectTab).ToString("00"));
            }

            AbsoluteLayout footer = m_footer.View as AbsoluteLayout;
            for (int n = 0; n < footer.viewCount; n++)
            {
                footer[n].StartAnimGoStop(((int)m_selectTab).ToString("00"));
            }

            m_userCode.GetComponent<UguiInfoComponent>().View.enabled = (m_selectTab == TabType.request);
            m_otherUserCode.GetComponent<UguiInfoComponent>().View.enabled = (m_selectTab == TabType.request);

            // Only the friend tab refreshes the page counters and page button states.
            if (m_selectTab == TabType.friend)
            {
                SetPage();
            }

            yield return null;
            m_displayType.View.StartAnimGoStop("st_wait", "st_stop");
        }








        /// <summary>
        /// Updates the counters through SetPage, captures the viewport rect, scrolls to the top (1
        /// is the top in Unity's normalized position) and creates one cell per entry of
        /// friendListData. Callers must remove the old cells first, as GetPage and ReloadFriendList
        /// do, or the new cells are appended.
        /// </summary>
        private void InitializeFriendList()
        {
            SetPage();

            m_friendScrollAreaRect = m_friendScrollRect.GetComponent<RectTransform>().GetWorldRect(Vector2.one);
            m_friendScrollRect.verticalNormalizedPosition = 1;
            foreach (FriendData data in m_homeManager.isFriendApiData.friendListData)
            {
                ResourceAccessor.GetCommonPrefab("oth_friend_list_layout_root", m_friendScrollRect.content.transform).GetComponent<FriendDataCell>().SetupInfo(data, m_friendScrollAreaRect);
            }
        }



        /// <summary>
        /// Builds the pick-up list the same way as the friend list, but from picupFriendListData
        /// and without page counters.
        /// </summary>
        private void InitializePickUpList()
        {
            m_requetScrollAreaRect = m_randomPicupScrollRect.GetComponent<RectTransform>().GetWorldRect(Vector2.one);
            m_randomPicupScrollRect.verticalNormalizedPosition = 1;
            foreach (FriendData data in m_homeManager.isFriendApiData.picupFriendListData)
            {
                ResourceAccessor.GetCommonPrefab("oth_friend_list_layout_root", m_randomPicupScrollRect.content.transform).GetComponent<FriendDataCell>().SetupInfo(data, m_requetScrollAreaRect);
            }
        }

        /// <summary>
        /// Adds activity cells and yields after every fifth cell, spreading the work over frames;
        /// for example, 12 entries are added as 5, 5 and 2 across three frames. The callers start
        /// this coroutine without waiting for it, so the list can still be filling while the screen
        /// is in use.
        /// </summary>
        private IEnumerator InitializeActivityList()
        {

            m_activityScrollAreaRect = m_activityScrollRect.transform.GetComponent<RectTransform>().GetWorldRect(Vector2.one);
            m_activityScrollRect.verticalNormalizedPosition = 1;
            int cnt = 0;

            foreach (FriendData data in m_homeManager.isFriendApiData.activityListData)
            {
                ResourceAccessor.GetCommonPrefab("oth_friend_list_activity_layout_root", m_activityScrollRect.content.transform).GetComponent<FriendActivityDataCell>().SetupActivityInfo(data, m_activityScrollAreaRect);
                if (++cnt == 5)
                {
                    cnt = 0;
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Turns the button into a page number and fetches that page: first gives 1, prev subtracts
        /// one, next adds one and last uses m_maxPageNo. The EventSystem is disabled before GetPage
        /// starts, so no further click arrives until GetPage enables it again.
        /// </summary>
        public void PageButton_OnCick(PageType type)
        {
            m_eventSystem.enabled = false;
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            switch (type)
            {
                case PageType.first:
                    m_selectPageNo = 1;
                    break;
                case PageType.prev:
                    m_selectPageNo--;
                    break;
                case PageType.next:
                    m_selectPageNo++;
                    break;
                case PageType.last:
                    m_selectPageNo = m_maxPageNo;
                    break;
            }

            StartCoroutine(GetPage());
        }


        /// <summary>
        /// Copies the displayed user code to the clipboard, then shows an OK popup whose callback
        /// is CopyEffect.
        /// </summary>
        public void UserCodeCopyButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            Debug.Log("コピーボタン");
            ClipBoard.ExportString(m_userCode.text);

            m_homeManager.ShowOkPopup("ユーザーコードをコピーしました。", CopyEffect, false, false);
        }

        /// <summary>
        /// Releases the popup before the copy effect animation plays.
        /// </summary>
        private void CopyEffect()
        {
            HomeManager.Instance().ReleasePopup();

            m_userCodeCopyEffect.View.StartAnimGoStop("go_in", "st_in");
        }


        /// <summary>
        /// An empty search field only gets a message popup; otherwise RegistFriend runs the lookup
        /// and the add.
        /// </summary>
        public void SearchButton_OnClick()
        {

            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            Debug.Log("検索ボタン");
            if (string.IsNullOrEmpty(m_otherUserCode.text))
            {
                m_homeManager.ShowOkPopup("ユーザーコードを入力してください。", null, true, false);
            }
            else
            {
                StartCoroutine(RegistFriend());
            }
        }

        /// <summary>
        /// Sends two requests in sequence. ExistFriendCode checks the entered code, and only if it
        /// succeeds is a confirm popup shown with the returned nickName. The loop waits until the
        /// popup is gone: OK leaves isExistCode true and Close clears it, so only OK leads to
        /// AddFriend. A successful add shows a popup whose callback is Reload. A failed check or
        /// add shows nothing here.
        /// </summary>
        private IEnumerator RegistFriend()
        {
            yield return StartCoroutine(m_homeManager.isFriendApiData.ExistFriendCode(m_otherUserCode.text));
            isExistCode = m_homeManager.isFriendApiData.isSuccess;


            if (m_homeManager.isFriendApiData.isSuccess)
            {
                m_homeManager.ShowOkCancelPopup(m_homeManager.isFriendApiData.nickName + " さんを\nフレンド登録しますか？", OK, Close);
                while (m_homeManager.IsExistPopUp())
                {
                    yield return null;
                }

                if (isExistCode)
                {
                    yield return StartCoroutine(m_homeManager.isFriendApiData.AddFriend(m_otherUserCode.text));
                    if (m_homeManager.isFriendApiData.isSuccess)
                    {
                        m_homeManager.ShowOkPopup(m_homeManager.isFriendApiData.nickName + " さんを\nフレンド登録しました。", Reload, false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Closes the confirm popup without touching isExistCode, so RegistFriend goes on to
        /// AddFriend.
        /// </summary>
        private void OK()
        {
            m_homeManager.ReleasePopup();

        }

        /// <summary>
        /// Clearing isExistCode makes RegistFriend stop after its popup loop.
        /// </summary>
        private void Close()
        {
            m_homeManager.ReleasePopup();

            isExistCode = false;
        }

        /// <summary>
        /// Finds the home layout by its scene path and asks its HomeButtonController to show the
        /// Friend page. It then switches this screen to the request tab and closes the popup
        /// through OK. The lookup needs that object path to exist.
        /// </summary>
        private void Reload()
        {
            GameObject.Find("uGuiCanvas/Main/" + "root_home_layout_root(Clone)").GetComponent<HomeButtonController>().HomeButton_OnClick(HomeManager.PageType.Friend);
            TabButton_OnClick(TabType.request);

            OK();
        }

        /// <summary>
        /// Only resets the counter; no request is sent.
        /// </summary>
        public void ResetPage()
        {
            m_selectPageNo = 1;
        }
        /// <summary>
        /// Sends m_selectPageNo as isPageNo and waits for FriendList(false). On success the old
        /// cells are destroyed, the list is rebuilt and input stays off for another 0.5 s; on
        /// failure the old list is kept. In either case the EventSystem is turned back on, which
        /// ends the block set by PageButton_OnCick.
        /// </summary>
        public IEnumerator GetPage()
        {
            m_homeManager.isFriendApiData.isPageNo = m_selectPageNo;
            yield return m_homeManager.isFriendApiData.FriendList(false);


            if (m_homeManager.isFriendApiData.isSuccess)
            {
                foreach (Transform child in m_friendScrollRect.content.transform)
                {
                    Destroy(child.gameObject);
                }
                InitializeFriendList();

                yield return new WaitForSeconds(0.5f);
            }

            m_eventSystem.enabled = true;
        }

        /// <summary>
        /// Fetches again with FriendList(true); on success it resets the page to 1 and shows the
        /// message. The friend and activity lists are rebuilt only when that popup's callback runs,
        /// and the pick-up list is left as it is. On failure nothing is shown.
        /// </summary>
        public IEnumerator ReloadFriendList(string message)
        {
            yield return m_homeManager.isFriendApiData.FriendList(true);

            if (m_homeManager.isFriendApiData.isSuccess)
            {
                ResetPage();
                m_homeManager.ShowOkPopup(message, () =>
                {
                    foreach (Transform child in m_friendScrollRect.content.transform)
                    {
                        Destroy(child.gameObject);
                    }
                    InitializeFriendList();

                    foreach (Transform child in m_activityScrollRect.content.transform)
                    {
                        Destroy(child.gameObject);
                    }

                    StartCoroutine(InitializeActivityList());

                    m_homeManager.ReleasePopup();
                }, false, false);
            }
        }


    }
}
