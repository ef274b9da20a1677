/*
 * Shows a paged list of guild members together with the guild name and the member counts. Start
 * wires the page buttons and the scroll listener, adds layout components to the scroll content at
 * runtime, and registers Entry and Exit as HomeManager's fade actions. It then runs Initialize,
 * which builds the rows from HomeManager's guild member data. A page button changes m_selectPageNo
 * and turns off the EventSystem, and GetPage fetches that page. On success GetPage destroys the
 * rows, rebuilds them and waits half a second; input comes back on in either case. SetPage then
 * reads the page numbers back from the API data and enables each page button by the page bounds.
 */
using System.Collections;
using Project.Common;
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// ギルドメンバー
    /// </summary>
    public class GuildMemberController : PrefabObjectBase
    {
        /// <summary>
        /// ページ種類
        /// </summary>
        public enum PageType
        {
            /// <summary>
            /// first and last jump to the ends; prev and next step by one page.
            /// </summary>
            first,
            prev,
            next,
            last,
        }

        /// <summary>
        /// 背景
        /// </summary>
        [SerializeField]
        private UguiInfoComponent m_base;

        /// <summary>
        /// ギルド名
        /// </summary>
        [SerializeField]
        private Text m_guildNameText;

        /// <summary>
        /// マスター
        /// </summary>
        [SerializeField]
        private LayoutUGUINumber m_masterNum;

        /// <summary>
        /// サブマスター
        /// </summary>
        [SerializeField]
        private LayoutUGUINumber m_subMasterNum;

        /// <summary>
        /// メンバー
        /// </summary>
        [SerializeField]
        private LayoutUGUINumber m_memberNum;

        /// <summary>
        /// 全メンバー
        /// </summary>
        [SerializeField]
        private LayoutUGUINumber m_allMemberNum;

        /// <summary>
        /// メンバー上限数
        /// </summary>
        [SerializeField]
        private LayoutUGUINumber m_memberLimitNum;

        /// <summary>
        /// ギルドメンバー一覧表示エリア
        /// </summary>
        [SerializeField]
        private ScrollRectEx m_memberListArea;

        /// <summary>
        /// 説明文
        /// </summary>
        [SerializeField]
        private Text m_explain;

        /// <summary>
        /// 最初のページへボタン
        /// </summary>
        [SerializeField]
        private LayoutUGUIButton m_firstButton;

        /// <summary>
        /// 前のページへボタン
        /// </summary>
        [SerializeField]
        private LayoutUGUIButton m_prevButton;

        /// <summary>
        /// 次のページへボタン
        /// </summary>
        [SerializeField]
        private LayoutUGUIButton m_nextButton;

        /// <summary>
        /// 最後のページへボタン
        /// </summary>
        [SerializeField]
        private LayoutUGUIButton m_lastButton;

        /// <summary>
        /// 表示ページ番号
        /// </summary>
        [SerializeField]
        private LayoutUGUINumber m_nowPage;

        /// <summary>
        /// 最終ページ番号
        /// </summary>
        [SerializeField]
        private LayoutUGUINumber m_maxPage;

        /// <summary>
        /// 最終ページ数
        /// </summary>
        private int m_maxPageNo;

        /// <summary>
        /// 選択したページ数
        /// </summary>
        private int m_selectPageNo = 1;

        /// <summary>
        /// イベントシステム
        /// </summary>
        private EventSystem m_eventSystem;

        /// <summary>
        /// ビュー範囲
        /// </summary>
        private Rect m_viewAreaRect;

        /// <summary>
        /// 開始
        /// </summary>
        private void Start()
        {
            HomeManager.Instance().SetBackButtonEvent(Exit);

            // This one EventSystem is switched off to block all input while a page loads and while
            // the entry animation plays.
            m_eventSystem = FindObjectOfType<EventSystem>();

            m_firstButton.onClick.AddListener(() => { PageButton_OnCick(PageType.first); });
            m_prevButton.onClick.AddListener(() => { PageButton_OnCick(PageType.prev); });
            m_nextButton.onClick.AddListener(() => { PageButton_OnCick(PageType.next); });
            m_lastButton.onClick.AddListener(() => { PageButton_OnCick(PageType.last); });
            // Every scroll recomputes the view rectangle and lets each row decide its own
            // visibility.
            m_memberListArea.onValueChanged.AddListener(ScrollArea_OnValueChanged);
            // Children keep their own size, and the ContentSizeFitter grows the content to the
            // rows' preferred height, so the scroll range follows the number of rows.
            var memberListVerticalLayoutGroup = m_memberListArea.content.gameObject.AddComponent<VerticalLayoutGroup>();
            memberListVerticalLayoutGroup.childControlWidth = false;
            memberListVerticalLayoutGroup.childControlHeight = false;
            memberListVerticalLayoutGroup.childForceExpandWidth = false;
            memberListVerticalLayoutGroup.childForceExpandHeight = false;
            var contentSize = m_memberListArea.content.gameObject.AddComponent<ContentSizeFitter>();
            contentSize.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            
            m_base.View.StartAnimGoStop("st_wait_k01");
            
            // HomeManager calls Entry on fade in and Exit on fade out.
            HomeManager.Instance().SetFadeInAction(Entry);
            HomeManager.Instance().SetFadeOutAction(Exit);
            
            // Initialize is a coroutine because SetMenberList spreads row creation over several
            // frames.
            StartCoroutine(Initialize());
        }

        /// <summary>
        /// スクロールエリアの値が変わったときの処理
        /// </summary>
        /// <param name="value"></param>
        public void ScrollArea_OnValueChanged(Vector2 value)
        {
            // World rectangle of the scroll area, which each row's VisibleCheck compares itself
            // against.
            m_viewAreaRect = m_memberListArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);

            for (int i = 0; i < m_memberListArea.content.childCount; i++)
            {
                // Every child is a row built by SetMenberList, which gets this component from the
                // same prefab.
                var memberList = m_memberListArea.content.GetChild(i).GetComponent<GuildMemberListController>();
                memberList.VisibleCheck(m_viewAreaRect);
            }
        }
        
        /// <summary>
        /// 初期化
        /// </summary>
        public IEnumerator Initialize()
        {
            var guildInfo = HomeManager.Instance().isGuildApiData.guildTop;

            m_guildNameText.text = guildInfo.guildName;
            // Clears the explanation text; nothing else in this class sets it.
            m_explain.text = "";
            
            // Computed before the rows are built so that each row's Setup gets a valid rectangle.
            m_viewAreaRect = m_memberListArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);

            // ギルドメンバー一覧を取得
            yield return SetMenberList();
            

            // isReady is set only after every row of the first page exists.
            isReady = true;
        }
        
        private IEnumerator SetMenberList()
        {
            var memberInfo = HomeManager.Instance().isGuildApiData.guildMembers;
            
            m_masterNum.SetNumber(memberInfo.masterNum);
            m_subMasterNum.SetNumber(memberInfo.subMasterNum);
            // A negative member count is shown as 0; the other counts are shown as received.
            m_memberNum.SetNumber(memberInfo.memberNum < 0 ? 0 : memberInfo.memberNum);
            m_allMemberNum.SetNumber(memberInfo.allMemberNum);
            m_memberLimitNum.SetNumber(memberInfo.memberLimit);
            
            m_nowPage.SetNumber(memberInfo.nowPage);
            m_maxPage.SetNumber(memberInfo.maxPage);

            // Scrolls back to the top each time a page is built.
            m_memberListArea.verticalNormalizedPosition = 1.0f;
            
            int cnt = 0;
            // メンバーのリストを作成
            foreach (var member in memberInfo.memberList)
            {
                // Builds five rows per frame. For example, 12 members are built as rows 1–5, then
                // 6–10 after a yield, then 11–12 after another.
                var memberList = ResourceAccessor.GetCommonPrefab("oth_g_l_member00_layout_root", m_memberListArea.content).GetComponent<GuildMemberListController>();
                memberList.Setup(member, m_viewAreaRect);
                
                if (++cnt == 5)
                {
                    cnt = 0;
                    yield return null;
                }
            }

            // Runs after all rows exist and overwrites the page numbers set above with the values
            // SetPage derives.
            SetPage();
        }

        /// <summary>
        /// 表示開始
        /// </summary>
        public void Entry()
        {
            // Input stays off until WaitAnimEnd sees that the base animation has stopped.
            m_eventSystem.enabled = false;
            m_base.View.StartAnimGoStop("st_wait_k01" , "st_stop");
            StartCoroutine(WaitAnimEnd());
        }
        
        /// <summary>
        /// 表示終了
        /// </summary>
        public void Exit()
        {
            m_base.View.StartAnimGoStop("go_out", "st_out");
        }

        /// <summary>
        /// アニメ再生終了待ち
        /// </summary>
        private IEnumerator WaitAnimEnd()
        {
            // Polls once per frame until the view reports that it is no longer playing.
            while (m_base.View.IsPlaying())
            {
                yield return null;
            }
            m_eventSystem.enabled = true;
        }

        /// <summary>
        /// ボタンが押された時のイベント
        /// </summary>
        public void PageButton_OnCick(PageType type)
        {
            // Turned back on only at the end of GetPage, whether or not the request succeeds.
            m_eventSystem.enabled = false;
            
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            switch (type)
            {
                // 第一ページ
                case PageType.first:
                    m_selectPageNo = 1;
                    break;
                
                // 前のページ
                case PageType.prev:
                    // Stepping relies on SetPage, which leaves prev invalid on page 1 and next
                    // invalid on the last page.
                    m_selectPageNo--;
                    break;
                
                // 次のページ
                case PageType.next:
                    m_selectPageNo++;
                    break;
                
                // 最終ページ
                case PageType.last:
                    // m_maxPageNo holds the value from the most recent SetPage.
                    m_selectPageNo = m_maxPageNo;
                    break;
            }

            StartCoroutine(GetPage());
        }

        /// <summary>
        /// ページボタン制御
        /// </summary>
        private void SetPage()
        {
            // maxPage is read again from the API data, so it follows the most recent GuildMember
            // response.
            m_maxPageNo = HomeManager.Instance().isGuildApiData.guildMembers.maxPage;
            m_maxPage.SetNumber(m_maxPageNo);

            // With zero pages, page 0 is shown and m_selectPageNo keeps its value. Starting from
            // 1, that makes 1 >= 2 and 1 < 0 both false, so all four buttons become invalid.
            if (m_maxPageNo == 0)
            {
                m_nowPage.SetNumber(0);
            }
            else
            {
                // The page number from the server replaces the one the button handler computed.
                m_selectPageNo = HomeManager.Instance().isGuildApiData.guildMembers.nowPage;
                m_nowPage.SetNumber(m_selectPageNo);
            }

            // For example, page 3 of 5 enables all four buttons; page 1 of 5 turns off first and
            // prev; page 5 of 5 turns off next and last.
            m_firstButton.SetValid(m_selectPageNo >= 2);
            m_prevButton.SetValid(m_selectPageNo >= 2);
            m_nextButton.SetValid(m_selectPageNo < m_maxPageNo);
            m_lastButton.SetValid(m_selectPageNo < m_maxPageNo);
        }
        
        /// <summary>
        /// ページの内容を取得
        /// </summary>
        public IEnumerator GetPage()
        {
            // ページの内容を取得
            yield return HomeManager.Instance().isGuildApiData.GuildMember(m_selectPageNo
                , PlayData.Instance.isGuildId);

            // On failure the current rows stay on screen and only input is restored.
            if (HomeManager.Instance().isGuildApiData.isSuccess)
            {
                // 子要素を削除
                foreach (Transform child in m_memberListArea.content.transform)
                {
                    // Destroy takes effect at the end of the frame, so the children being
                    // enumerated are not removed during the loop.
                    Destroy(child.gameObject);
                }
                
                yield return SetMenberList();
                
                // A half-second pause passes after the rebuild before input is enabled again.
                yield return new WaitForSeconds(0.5f);
            }

            m_eventSystem.enabled = true;
        }
    }
}
