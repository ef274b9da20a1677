/*
 * Fills one history row from a History record. SetInfo stores the record, and Start, run later by
 * Unity, turns its fields into two-digit animation ids that select frames in each AbsoluteLayout
 * child table. The content category picks the content animation and a play mode; the mode turns
 * the record's mode into a difficulty id; the category and the correct-answer text choose the
 * grade table. Start then shows four per-axis evaluations, the overall judgement, the answer text,
 * the local play time and, for category 7, a parsed score. SetInfo has to run before Start, or the
 * default empty History is displayed.
 */
using Project.Common;
using System;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// 履歴リスト
    /// </summary>
    public class HistoryListController : PrefabObjectBase
    {
        [SerializeField]
        private UguiInfoComponent m_evalWinTable = null;

        [SerializeField]
        private UguiInfoComponent m_judgeTable = null;

        [SerializeField]
        private UguiInfoComponent m_scoreObject = null;

        [SerializeField]
        private UguiInfoComponent[] m_eval = null;

        [SerializeField]
        private UguiInfoComponent m_rsc = null;

        [SerializeField]
        private UguiInfoComponent m_modeTable = null;

        [SerializeField]
        private UguiInfoComponent m_contentTable = null;

        [SerializeField]
        private Text m_explainText = null;

        [SerializeField]
        private Text m_answerText = null;

        [SerializeField]
        private Text m_dateText = null;

        /// <summary>
        /// SetInfo replaces this; the new instance only gives Start a record to read if SetInfo was
        /// never called.
        /// </summary>
        private History m_historyData = new History();

        /// <summary>
        /// プレイモード
        /// </summary>
        private PlayMode m_mode = PlayMode.LPT;

        /// <summary>
        /// Start chooses this value, and its number becomes the two-digit id of the
        /// evaluation-window table, so General, Correct, Score and RSC map to "00" through "03".
        /// </summary>
        private GradeTable m_type;

        /// <summary>
        /// 履歴のモード
        /// </summary>
        private enum PlayMode
        {
            LPT = 0,
            QCR,
            /// <summary>
            /// Non makes Start disable the mode table instead of picking a difficulty frame.
            /// </summary>
            Non,
        }

        /// <summary>
        /// グレードテーブル
        /// </summary>
        private enum GradeTable
        {
            General = 0,

            Correct,

            Score,

            RSC,
        }

        /// <summary>
        /// セットアップ
        /// </summary>
        private void Start()
        {
	    var animationId = string.Empty;
            // Maps categories 1 to 9 to a content animation id and a play mode; the ids are not in
            // category order (category 3 gives "05", category 8 gives "09"). Any other category
            // leaves the id empty and keeps the mode at its initial LPT.
            switch (m_historyData.contentCategory)
            {
                case 1:
                    {
                        animationId = "00";
                        m_mode = PlayMode.LPT;
                        break;
                    }
                case 2:
                    {
                        animationId = "01";
                        m_mode = PlayMode.LPT;
                        break;
                    }
                case 3:
                    {
                        animationId = "05";
                        m_mode = PlayMode.LPT;
                        break;
                    }
                case 4:
                    {
                        animationId = "04";
                        m_mode = PlayMode.LPT;
                        break;
                    }
                case 5:
                    {
                        animationId = "03";
                        m_mode = PlayMode.QCR;
                        break;
                    }
                case 6:
                    {
                        animationId = "06";
                        m_mode = PlayMode.LPT;
                        break;
                    }
                case 7:
                    {
                        animationId = "07";
                        m_mode = PlayMode.Non;
                        break;
                    }
                case 8:
                    {
                        animationId = "09";
                        m_mode = PlayMode.LPT;
                        break;
                    }
                case 9:
                    {
                        animationId = "08";
                        m_mode = PlayMode.LPT;
                        break;
                    }
            }

            // Each child of the content table gets the same id.
            var absolute = m_contentTable.View as AbsoluteLayout;
            for (int ii = 0; ii < absolute.viewCount; ii++)
            {
                absolute[ii].StartAnimGoStop(animationId);
            }

            // Spaces become non-breaking spaces (U+00A0), so the text component does not wrap the
            // content name at them.
            m_explainText.text = m_historyData.contentName.Replace(" ", "\u00A0");

            var diffId = string.Empty;
            switch (m_mode)
            {
                case PlayMode.LPT:
                    {
                        // LPT uses the record's mode minus one, so mode 2 gives "01".
                        var id = m_historyData.mode - 1;
                        diffId = id.ToString("00");
                        break;
                    }

                case PlayMode.QCR:
                    {
                        // QCR maps modes 1, 3 and 2 to "03", "04" and "05"; any other mode leaves
                        // diffId empty.
                        if (m_historyData.mode == 1)
                        {
                            diffId = "03";
                        }
                        else if (m_historyData.mode == 3)
                        {
                            diffId = "04";
                        }
                        else if (m_historyData.mode == 2)
                        {
                            diffId = "05";
                        }

                        break;
                    }
                case PlayMode.Non:
                    {
                        // Non disables the mode table's view and leaves diffId empty.
                        m_modeTable.View.enabled = false;
                        break;
                    }
            }

            absolute = m_modeTable.View as AbsoluteLayout;
            for (int ii = 0; ii < absolute.viewCount; ii++)
            {
                absolute[ii].StartAnimGoStop(diffId);
            }

            // A non-empty correct-answer count selects the Correct table; categories 7 and 4 are
            // checked afterwards, so they override it with Score and RSC.
            if (!string.IsNullOrEmpty(m_historyData.correctNum))
            {
                m_type = GradeTable.Correct;
            }
            else
            {
                m_type = GradeTable.General;
            }

            if (m_historyData.contentCategory == 7)
            {
                m_type = GradeTable.Score;
            }

            if (m_historyData.contentCategory == 4)
            {
                m_type = GradeTable.RSC;
            }

	    {
                // The enum value is the table id, e.g. RSC (3) gives "03".
                var id = (int)m_type;
                var judge = id.ToString("00");
                var layout = m_evalWinTable.View as AbsoluteLayout;
                for (int ii = 0; ii < layout.viewCount; ii++)
                {
                    layout[ii].StartAnimGoStop(judge);
                }
	    }

            // Slots 0 to 3 read pronunciation, impression, fluency and talkScore; any slot beyond
            // the fourth keeps eval at 0.
            for (int ii = 0; ii < m_eval.Length; ii++)
            {
                var eval = 0;
                switch (ii)
                {
                    case 0:
                        {
                            eval = m_historyData.pronunciation;
                            break;
                        }
                    case 1:
                        {
                            eval = m_historyData.impression;
                            break;
                        }
                    case 2:
                        {
                            eval = m_historyData.fluency;
                            break;
                        }
                    case 3:
                        {
                            eval = m_historyData.talkScore;
                            break;
                        }
                }

		string evalTable;
		// Values above 5 clamp to "05"; otherwise the id is the value minus one, e.g. 3 gives
		// "02".
		if (eval > 5)
		    evalTable = "05";
		else
		{
		    var id = eval - 1;
		    evalTable = id.ToString("00");
		}

                var win = m_eval[ii].View as AbsoluteLayout;
                for (int jj = 0; jj < win.viewCount; jj++)
                {
                    win[jj].StartAnimGoStop(evalTable);
                }
            }

	    {
		string judgeTable;
		// An overall of 0 or less shows "03"; otherwise the id is overall minus one, e.g. 1 gives
		// "00".
		if (m_historyData.overall <= 0)
		    judgeTable = "03";
		else
		{
		    var id = m_historyData.overall - 1;
		    judgeTable = id.ToString("00");
		}

                var layout = m_judgeTable.View as AbsoluteLayout;
                for (int ii = 0; ii < layout.viewCount; ii++)
                {
                    layout[ii].StartAnimGoStop(judgeTable);
                }
	    }

            m_answerText.text = m_historyData.correctNum;
            // An Outline in the text's own colour, offset half a unit right and down, makes the
            // glyphs look bolder.
            Outline outline = m_answerText.gameObject.AddComponent<Outline>();
            outline.effectColor = m_answerText.color;
            outline.effectDistance = new Vector2(0.5f, -0.5f);

            // For category 4 the RSC table frame is "0" plus the correct-answer text, so "3" gives
            // "03".
            if (m_historyData.contentCategory == 4)
            {
                var rsc = m_rsc.View as AbsoluteLayout;
                for (int ii = 0; ii < rsc.viewCount; ii++)
                {
                    rsc[ii].StartAnimGoStop("0" + m_historyData.correctNum);
                }
            }

            // The stored play time is converted to local time and shown as year/month/day
            // hour:minute with zero padding.
            var time = ToolSystem.Utility.GetLocalDateTime(m_historyData.playTime);
            m_dateText.text = string.Format("{0:0000}/{1:00}/{2:00} {3:00}:{4:00}", time.Year, time.Month, time.Day, time.Hour, time.Minute);

            // Score rows parse correctNum as an integer; if parsing fails, TryParse leaves raw at
            // 0, so 0 is displayed.
            if (m_type == GradeTable.Score)
            {
                int raw = 0;
                int.TryParse(m_historyData.correctNum, out raw);
                m_scoreObject.GetComponent<LayoutUGUINumber>().SetNumber(raw);
            }
        }

        /// <summary>
        /// Stores the record for Start to render; calling it after Start has run does not redraw
        /// anything.
        /// </summary>
        public void SetInfo(History data)
        {
            m_historyData = data;
        }
    }
}
