/*
 * Sets up the button row at the end of the record list. SetUp stores a table type; Start then
 * hooks up the history and mini-game score buttons and sets the list table to that type's
 * two-digit id. The history button plays a sound and jumps to the History page, while the
 * mini-game score button only plays a sound.
 */
using Project.Common;
using ToolSystem.Gfx;

namespace Project.Home
{
    /// <summary>
    /// レコードボタンリスト
    /// </summary>
    public class RecordListButtonController : PrefabObjectBase
    {
        public enum TableType
        {
            HistoryOnly = 0,

            HistoryAndMiniGame,
        }

        [UnityEngine.SerializeField]
        private UguiInfoComponent m_listTable = null;

        [UnityEngine.SerializeField]
        private LayoutUGUIButton m_historyButton = null;

        [UnityEngine.SerializeField]
        private LayoutUGUIButton m_miniGameScoreButton = null;

        private TableType m_type;

        /// <summary>
        /// セットアップ
        /// </summary>
        private void Start()
        {
            m_historyButton.onClick.AddListener(HistoryButton_OnClick);
            m_miniGameScoreButton.onClick.AddListener(MiniGameScoreButton_OnClick);

            // HistoryOnly gives "00" and HistoryAndMiniGame gives "01"; if SetUp has not run, the
            // field's default of HistoryOnly is used.
            var type = ((int)m_type).ToString("00");
            var layout = m_listTable.View as AbsoluteLayout;
            for (int ii = 0; ii < layout.viewCount; ii++)
            {
                layout[ii].StartAnimGoStop(type);
            }
        }

        public void SetUp(TableType type)
        {
            m_type = type;
        }

        /// <summary>
        /// 履歴ボタン押下時処理
        /// </summary>
        private void HistoryButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            //ページジャンプ
            HomeManager.Instance().PageJump(HomeManager.PageType.History);
        }

        /// <summary>
        /// ミニゲームスコアボタン押下時処理
        /// </summary>
        private void MiniGameScoreButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
        }
    }
}
