/*
 * Fills one result row with its number, the question text and a correct or incorrect mark.
 */
using UnityEngine;
using ToolSystem.Gfx;
using UnityEngine.UI;

using Project.Common;

namespace Project.Result

{
    public class OpptResultListController : PrefabObjectBase
    {
        [SerializeField]
        private LayoutUGUINumber m_no = null;
        [SerializeField]
        private Text m_question = null;
        [SerializeField]
        private UguiInfoComponent m_answer = null;

        public void SetQuestionInfo(int no, string question, int answer)
        {
            m_no.SetNumber(no);
            // Ordinary spaces become no-break spaces, so the Text does not wrap lines at them.
            m_question.text = question.Replace(" ", "\u00A0");

            // Answer 1 shows the correct state; every other value shows the other state.
            m_answer.View.StartAnimGoStop((answer == 1) ? "00" : "01");
        }
    }
}
