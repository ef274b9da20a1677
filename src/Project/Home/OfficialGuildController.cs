/*
 * Lists official guilds in a vertical scroll view, one node per guild from the home manager's
 * guild data, under a fixed description text. Start registers Exit both as the back-button event
 * and as the fade-out action and Entry as the fade-in action. It then sets up the scroll content's
 * layout and builds the list. Each scroll change recomputes the viewport's world rect and asks
 * every node's GuildNameListController to check visibility against it.
 */
using UnityEngine;
using UnityEngine.UI;

using ToolSystem.Gfx;
using Project.Common;

namespace Project.Home
{
    public class OfficialGuildController : PrefabObjectBase
    {
        [SerializeField] private UguiInfoComponent      m_base;
        [SerializeField] private Text                   m_commentText;
        [SerializeField] private Text                   m_explainText;
        [SerializeField] private ScrollRectEx           m_guildListArea;
        [SerializeField] private GameObject             m_guildNodePrefab;

        /// <summary>
        /// Viewport rect shared between list building and scroll handling and recomputed before
        /// each use.
        /// </summary>
        private Rect m_viewAreaRect;



        private void Start()
        {
            //戻るボタンイベント追加
            HomeManager.Instance().SetBackButtonEvent(Exit);
            
            //ScrollView初期化
            m_guildListArea.onValueChanged.AddListener(ScrollArea_OnValueChanged);
            // Children keep their own sizes, and no spacing is set, so nodes sit with the layout
            // group's default spacing.
            var contentVGroup = m_guildListArea.content.gameObject.AddComponent<VerticalLayoutGroup>();
            contentVGroup.childControlWidth = false;
            contentVGroup.childControlHeight = false;
            contentVGroup.childForceExpandWidth = false;
            contentVGroup.childForceExpandHeight = false;
            // Grows the content to its children's total preferred height so the list can scroll.
            var contentSizeFitter = m_guildListArea.content.gameObject.AddComponent<ContentSizeFitter>();
            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        
            m_base.View.StartAnimGoStop("st_wait_k01");
            HomeManager.Instance().SetFadeInAction(Entry);
            HomeManager.Instance().SetFadeOutAction(Exit);
            Initialize();
            // Set after Initialize, so the list already exists when the screen reports ready.
            isReady = true;
        }


        /// <summary>
        /// ビューエリアに入った？
        /// </summary>
        public void ScrollArea_OnValueChanged(Vector2 value)
        {
            m_viewAreaRect = m_guildListArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);

            for(int i = 0 ; i < m_guildListArea.content.childCount ; i++)
            {
                // The GetComponent result is used directly, so every content child must carry a
                // GuildNameListController.
                m_guildListArea.content.GetChild(i).GetComponent<GuildNameListController>().VisibleCheck(m_viewAreaRect);
            }
        }


        #region " エントリー・ゲートアウト処理 "
        public void Entry()
        {
            m_base.View.StartAnimGoStop("st_wait_k01", "st_stop");
        }


        public void Exit()
        {
            m_base.View.StartAnimGoStop("go_out", "st_out");
        }


        #endregion


        void Initialize()
        {
            // Captured once before the loop, so every node starts with the same viewport rect.
            m_viewAreaRect = m_guildListArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);
            
            foreach (Guild data in HomeManager.Instance().isGuildApiData.officialGuildList)
            {
                GameObject guildOfficialNode = GameObject.Instantiate(m_guildNodePrefab);
                guildOfficialNode.transform.SetParent(m_guildListArea.content, false);
                GuildNameListController guildListController = guildOfficialNode.GetComponent<GuildNameListController>();
                guildListController.Setup(data, m_viewAreaRect);
            }
            // Fixed description saying no guild code is needed and anyone can join; the explain
            // text is cleared.
            m_commentText.text = "ECCが運営する公式ギルド。\nギルドコードは不要！\n誰でも参加することができます。";
            m_explainText.text = "";
        }
    }
}
