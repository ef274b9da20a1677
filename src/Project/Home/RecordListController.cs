/*
 * Draws one record row: SetInfo stores a label and its play and clear counts, and Start sets the
 * mode table to the label's two-digit id and writes both counts to the number displays.
 */
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;

namespace Project.Home
{
    /// <summary>
    /// レコードリスト
    /// </summary>
    public class RecordListController : PrefabObjectBase
    {
        /// <summary>
        /// レコードリストラベル
        /// </summary>
        public enum RecordLabelType
        {
            Quest = 0,
            Story,
            Training,
            Special,
            MiniGame,
            MiniLesson,
            SpeechTraining,
            SayIt,
            RolePlay,
            /// <summary>
            /// MaxCount is not a label; RecordController uses it as the loop bound over all labels.
            /// </summary>
            MaxCount,
        }

        [SerializeField]
        private UguiInfoComponent m_modeTable = null;

        [SerializeField]
        private LayoutUGUINumber m_playCountNumber = null;

        [SerializeField]
        private LayoutUGUINumber m_clearCountNumber = null;

        private RecordListController.RecordLabelType m_type;

        private int m_playCount;

        private int m_clearCount;

        /// <summary>
        /// セットアップ
        /// </summary>
        private void Start()
        {
            var layout = this.m_modeTable.View as AbsoluteLayout;
            for (int ii = 0; ii < layout.viewCount; ii++)
            {
                // The label's enum value is the frame id, e.g. SayIt (7) gives "07".
                var type = ((int)(m_type)).ToString("00");
                layout[ii].StartAnimGoStop(type);
            }

            m_playCountNumber.SetNumber(m_playCount);
            m_clearCountNumber.SetNumber(m_clearCount);
        }

        /// <summary>
        /// Must be called before Start, which is where the stored values are drawn.
        /// </summary>
        public void SetInfo(RecordLabelType type, int playCount, int clearCount)
        {
            m_type = type;
            m_playCount = playCount;
            m_clearCount = clearCount;
        }
    }
}
