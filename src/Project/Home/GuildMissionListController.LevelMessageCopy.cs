/*
 * Sets up one guild mission node showing its level, its message and five progress stamps. The base
 * view plays "02" for level 4 and "01" otherwise. Each stamp's animation is chosen by comparing
 * the stamp's index with mission.progressLevel.
 */
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// ギルドミッション一覧
    /// </summary>
    public class GuildMissionListController : PrefabObjectBase
    {
        /// <summary>
        /// ミッションの状態
        /// </summary>
        private enum ProgressLevel
        {
            /// <summary>
            /// The names, not the numbers, are used as animation names through ToString.
            /// </summary>
            failed = 0,     // 失敗
            success = 1,    // 成功
            current = 2,    // 挑戦中  
        }

        /// <summary>
        /// テーブル
        /// </summary>
        [SerializeField]
        private UguiInfoComponent m_base;

        /// <summary>
        /// ミッション数
        /// </summary>
        [SerializeField]
        private LayoutUGUINumber m_missionNum;

        /// <summary>
        /// ミッション文章
        /// </summary>
        [SerializeField]
        private Text m_comment;
        
        /// <summary>
        /// はんてー の ギルドミッション情報をセットアップ
        /// </summary>
        public void Setup(GuildMission mission , Rect rect)
        {
            m_base.View.StartAnimGoStop(mission.level == 4 ? "02" : "01");
            m_missionNum.SetNumber(mission.level);
            m_comment.text = mission.message;
            // The stamps are looked up by name inside the base view's sub-view at index 1.
            var tagetObj = m_base.View[1];
            // For example, progressLevel 2 gives stamps 0–1 "success", stamp 2 "current" and
            // stamps 3–4 "failed". A progressLevel of 5 or more makes all five "success".
            for (int i = 0; i < 5; i++)
            {
                string animeName = "";
                if (i < mission.progressLevel)
                {
                    animeName = ProgressLevel.success.ToString(); 
                }
                else if (i == mission.progressLevel)
                {
                    animeName = ProgressLevel.current.ToString();   
                }
                else
                {
                    animeName = ProgressLevel.failed.ToString();   
                }
                // Builds the names "stamp_00" through "stamp_04".
                tagetObj[ $"stamp_0{i}"].StartAnimGoStop(animeName);
            }
            
            VisibleCheck(rect);
        }
    }
}
