/*
 * Shows the guild header (name, comment and rank badge) above a scrolling list of guild missions.
 * Start adds layout components to the scroll content and registers HomeManager's fade actions. It
 * then calls Initialize synchronously and sets isReady. Initialize reads the header from
 * PlayData.Instance.isGuildTopInfo and picks the header and badge animations from the official
 * flag and the rank. It then instantiates one node per entry in HomeManager's guild mission list.
 * Scrolling recomputes the view rectangle and rechecks each node's visibility.
 */
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// ギルドミッション
    /// </summary>
    public class GuildMissionController : PrefabObjectBase
    {
        /// <summary>
        /// 背景
        /// </summary>
        [SerializeField]
        private UguiInfoComponent m_listBase;
        
        /// <summary>
        /// ギルド名
        /// </summary>
        [SerializeField]
        private Text m_guildName;

        /// <summary>
        /// ギルドコメント
        /// </summary>
        [SerializeField]
        private Text m_guildComment;

        /// <summary>
        /// ヘッダー
        /// </summary>
        [SerializeField]
        private UguiInfoComponent m_headerTable;

        /// <summary>
        /// ギルド名背景
        /// </summary>
        [SerializeField]
        private UguiInfoComponent m_guildTable;

        /// <summary>
        /// ギルドランク
        /// </summary>
        [SerializeField]
        private LayoutUGUINumber m_guildRank;

        /// <summary>
        /// ギルドミッション一覧表示エリア
        /// </summary>
        [SerializeField]
        private ScrollRectEx m_missionListArea;

        /// <summary> ギルドミッションノードプレハブ </summary>
        [SerializeField]
        private GameObject m_guildMissionNodePrefab;

        /// <summary>
        /// ビュー範囲
        /// </summary>
        private Rect m_viewAreaRect;
        
        /// <summary>
        /// 開始
        /// </summary>
        private void Start()
        {
            m_missionListArea.onValueChanged.AddListener(ScrollArea_OnValueChanged);
            var missionListTop = m_missionListArea.content.gameObject.AddComponent<VerticalLayoutGroup>();
            missionListTop.childControlWidth = false;
            missionListTop.childControlHeight = false;
            missionListTop.childForceExpandWidth = false;
            missionListTop.childForceExpandHeight = false;
            // Nodes are indented 28 units on the left and spaced 20 apart, and they keep their own
            // size.
            missionListTop.padding.left = 28;
            missionListTop.spacing = 20;
            var missionListSize = m_missionListArea.content.gameObject.AddComponent<ContentSizeFitter>();
            missionListSize.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            
            HomeManager.Instance().SetFadeInAction(Entry);
            HomeManager.Instance().SetFadeOutAction(Exit);
            
            m_listBase.View.StartAnimGoStop("st_wait");
            
            // The whole list is built in a single frame, so isReady can be set right after.
            Initialize();
            isReady = true;
        }

        /// <summary>
        /// スクロールエリアの値が変わったときの処理
        /// </summary>
        /// <param name="value"></param>
        public void ScrollArea_OnValueChanged(Vector2 value)
        {
            m_viewAreaRect = m_missionListArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);

            for (int i = 0; i < m_missionListArea.content.childCount; i++)
            {
                // Every child is a node instantiated in Initialize, which carries this component.
                var missionList = m_missionListArea.content.GetChild(i).GetComponent<GuildMissionListController>();
                missionList.VisibleCheck(m_viewAreaRect);
            }
        }

        /// <summary>
        ///  登場アニメ
        /// </summary>
        public void Entry()
        {
            m_listBase.View.StartAnimGoStop("st_wait" , "st_stop");
        }

        /// <summary>
        /// 起動終了
        /// </summary>
        public void Exit()
        {
            m_listBase.View.StartAnimGoStop("go_out", "st_out");
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            var guildInfo = PlayData.Instance.isGuildTopInfo;
            
            m_guildName.text = guildInfo.guildName;
            m_guildComment.text = guildInfo.guildMessage;
            
            // Every header sub-view plays "00" for an official guild and "01" otherwise.
            var header = m_headerTable.View as AbsoluteLayout;
            for (int i = 0; i < header.viewCount; i++)
            {
                header[i].StartAnimGoStop(guildInfo.isOfficial ? "00" : "01");
            }

            string animeName = "";
            var table = m_guildTable.View as AbsoluteLayout;
            for (int i = 0; i < table.viewCount; i++)
            {
                // Official guilds use badge "00" and skip the rank bands.
                if (guildInfo.isOfficial)
                {
                    table[i].StartAnimGoStop("00");   
                    continue;
                }

                // Rank bands: 10 gives "01", above 6 gives "02" (so 7–9 and anything over 10),
                // above 3 gives "03", and everything else gives "04". For example, rank 5 gives
                // "03". The same name is recomputed for each sub-view.
                if (guildInfo.guildRank == 10)
                {
                    animeName = "01";
                }
                else if (guildInfo.guildRank > 6)
                {
                    animeName = "02";
                }
                else if (guildInfo.guildRank > 3)
                {
                    animeName = "03";
                }
                else
                {
                    animeName = "04";
                }
                
                table[i].StartAnimGoStop(animeName);
            }

            // 公式の場合を考慮
            if (!guildInfo.isOfficial)
            {
                // The rank number is not set for official guilds.
                m_guildRank.SetNumber(guildInfo.guildRank);
            }

            m_missionListArea.verticalNormalizedPosition = 1.0f;
            
            // Computed before the nodes are created so that each node's Setup gets a valid
            // rectangle.
            m_viewAreaRect = m_missionListArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);
            
            foreach (var mission in HomeManager.Instance().isGuildApiData.guildMissionList)
            {
                var object_ = Instantiate(m_guildMissionNodePrefab);
                // Passing false places the node in the content's local space instead of keeping
                // its world position.
                object_.transform.SetParent(m_missionListArea.content,false);
                var missionList = object_.GetComponent<GuildMissionListController>();
                missionList.Setup(mission , m_viewAreaRect);
            }
        }
    }
}
