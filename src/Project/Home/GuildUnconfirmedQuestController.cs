/*
 * Builds a vertical scroll list of the guild's unconfirmed quests and shows the guild name above
 * it. Start sets up the scroll content's layout and size fitter and registers Entry and Exit as
 * the home manager's fade actions. It then calls CreateUnconfirmedGuildQuestList, which makes one
 * node per quest and hands each node the scroll viewport's current world rect. On every scroll
 * change that rect is recomputed and each child node rechecks its visibility against it, so every
 * child of the content must carry a GuildQuestListController.
 */
using UnityEngine;
using UnityEngine.UI;

using ToolSystem.Gfx;
using Project.Common;

namespace Project.Home
{  
    public class GuildUnconfirmedQuestController : PrefabObjectBase
    {
        [SerializeField] private UguiInfoComponent      m_base;
        [SerializeField] private Text                   m_guildNameText;
        [SerializeField] private Text                   m_explainText;
        [SerializeField] private ScrollRectEx           m_scrollArea;
        [SerializeField] private GameObject             m_guildQuestNodePrefab;
        /// <summary>
        /// World-space rect of the scroll viewport, shared by list creation and scroll handling and
        /// recomputed before each use so nodes always compare against the current viewport.
        /// </summary>
        private Rect m_viewAreaRect;



        private void Start()
        {
            m_scrollArea.horizontal = false;
            m_scrollArea.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;
            m_scrollArea.onValueChanged.AddListener(ScrollArea_OnValueChanged);
            // Children keep their own sizes because nothing is controlled or force-expanded, and
            // they stack 10 units apart; the size fitter below then grows the content to their
            // total preferred height so the list can scroll.
            var contentVGroup = m_scrollArea.content.gameObject.AddComponent<VerticalLayoutGroup>();
            contentVGroup.childControlWidth = false;
            contentVGroup.childControlHeight = false;
            contentVGroup.childForceExpandWidth = false;
            contentVGroup.childForceExpandHeight = false;
            contentVGroup.spacing = 10;
            var contentSizeFitter = m_scrollArea.content.gameObject.AddComponent<ContentSizeFitter>();
            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        
            HomeManager.Instance().SetFadeInAction(Entry);
            HomeManager.Instance().SetFadeOutAction(Exit);

            m_base.View.StartAnimGoStop("st_wait_k01");
            m_guildNameText.text   = PlayData.Instance.isGuildTopInfo.guildName;
            // Cleared first and filled only when the quest list turns out to be empty.
            m_explainText.text     = "";
            CreateUnconfirmedGuildQuestList();
        }


      
        public void ScrollArea_OnValueChanged(Vector2 value)
        {
            m_viewAreaRect = m_scrollArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);

            for(int i = 0 ; i < m_scrollArea.content.childCount ; i++)
            {
                m_scrollArea.content.GetChild(i).GetComponent<GuildQuestListController>().VisibleCheck(m_viewAreaRect);
            }
        }


        #region " エントリー・ゲートアウト処理 "
        public void Entry()
        {
            m_base.View.StartAnimGoStop("st_wait_k01", "st_stop");
        }


        public void Exit()
        {
            // ボタンアニメーション
            m_base.View.StartAnimGoStop("go_out", "st_out");
        }
        #endregion


        /// <summary>
        /// ギルドの未確認クエストリスト作成
        /// </summary>
        public void CreateUnconfirmedGuildQuestList()
        {
            // Normalized vertical position 1 is the top, so the list starts scrolled to its first
            // entry before the viewport rect is captured for the initial visibility checks.
            m_scrollArea.verticalNormalizedPosition = 1f;
            m_viewAreaRect = m_scrollArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);

            foreach (GuildQuest data in HomeManager.Instance().isGuildApiData.unconfirmedGuildQuestList)
            {
                GameObject guildQuestNode = GameObject.Instantiate(m_guildQuestNodePrefab);
                guildQuestNode.transform.SetParent(m_scrollArea.content, false);
                guildQuestNode.GetComponent<GuildQuestListController>().Setup(data, m_viewAreaRect);
            }
            // Checked after the loop; with zero quests no nodes are created and the explain text
            // shows a notice that there are no unconfirmed quests.
            if(HomeManager.Instance().isGuildApiData.unconfirmedGuildQuestList.Count == 0)
            {
                m_explainText.text = "未確認クエストはありません。";
            }
            // Set only after every node has been created and set up.
            isReady = true;
        }
    }

}
