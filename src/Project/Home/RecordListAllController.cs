/*
 * Shows a play count and a clear count: SetInfo stores the two numbers and Start writes them to
 * the number displays, so SetInfo has to run before Start or both show 0.
 */
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;

namespace Project.Home
{
    /// <summary>
    /// レコードリスト
    /// </summary>
    public class RecordListAllController : PrefabObjectBase
    {
        [SerializeField]
        private LayoutUGUINumber m_playCountNumber = null;

        [SerializeField]
        private LayoutUGUINumber m_clearCountNumber = null;

        private int m_playCount;

        private int m_clearCount;

        /// <summary>
        /// セットアップ
        /// </summary>
        private void Start()
        {
            m_playCountNumber.SetNumber(m_playCount);
            m_clearCountNumber.SetNumber(m_clearCount);
        }

        public void SetInfo(int playCount, int clearCount)
        {
            m_playCount = playCount;
            m_clearCount = clearCount;
        }
    }
}
