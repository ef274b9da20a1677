/*
 * A lesson-list cell button that shows a title, a progress count and gauge, a lesson number and a
 * bookmark. SetRole stores the lesson record, callback and index, and fills the text labels and
 * filter height. Start needs that record already set, and derives the completion mark, gauge fill
 * and displayed number from it. SetArrrow switches between two arrow animations and shows the line
 * only in one of them. A press plays the select sound and passes the record and index to the
 * callback.
 */
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace Project.Common
{
    public class StudyHome_M_CellButtonController : PrefabObjectBase
    {
        [SerializeField] private LayoutUGUIButton m_button;
        [SerializeField] private Text buttonLabel;
        [SerializeField] private UguiInfoComponent complete;
        [SerializeField] private GaugeController gaugeController;
        [SerializeField] private Text gaugeLabel;
        [SerializeField] private LayoutUGUINumber lessonNo;
        [SerializeField] private UguiInfoComponent lessonNoBg;

        [SerializeField] private UguiInfoComponent arrowInfo;
        [SerializeField] private UguiInfoComponent lineInfo;

        [SerializeField] RectTransform filterRect;
        [SerializeField] private UguiInfoComponent bookMark;

        WebApiManager.OrganizationLessonListResponse.LessonList data;
        UnityAction<WebApiManager.OrganizationLessonListResponse.LessonList, int> buttonEvent;
        int isCnt = 0;

        void Start()
        {
            m_button.onClick.AddListener(Button_OnClick);
            // Counts as complete once the numerator reaches or passes the denominator, for example
            // 5/5 or 6/5.
            if (data.progressMolecule >= data.progressDenominator)
            {
                complete.View.enabled = true;
            }
            else
            {
                complete.View.enabled = false;
            }

            // Gauge fill is the progress ratio capped at 1. For example, 3/4 gives 0.75 and 6/5
            // gives 1.
            float value = (float)data.progressMolecule / (float)data.progressDenominator;
            if (value > 1f)
            {
                value = 1f;
            }
            Debug.Log(value);
            gaugeController.SetValue(value);
            int number = data.lessonNo;
            // Numbers above 100 show only their last two digits; for example, 203 shows 3. 100
            // itself is shown unchanged.
            if (data.lessonNo > 100)
            {
                number = data.lessonNo % 100;
            }
            lessonNo.SetNumber(number);
            lessonNoBg.View.StartAnimGoStop("00");

            // Same animation and line state as SetArrrow(true), so every cell starts in that
            // state.
            arrowInfo.View.StartAnimLoop("logo_k01", "loen_k01");
            lineInfo.View.enabled = false;

        }

		public void SetArrrow(bool inBase)
		{
            if (inBase == true)
            {
                arrowInfo.View.StartAnimLoop("logo_k01", "loen_k01");
                lineInfo.View.enabled = false;
            }
			else
			{
                arrowInfo.View.StartAnimLoop("logo_k02", "loen_k02");
                lineInfo.View.enabled = true;
            }

        }

        /// <summary>
        /// Changes only the filter's height and keeps its width. SetRole sets it to 280.
        /// </summary>
        public void SetFilter(int size)
        {
            filterRect.sizeDelta = new Vector2(filterRect.sizeDelta.x, size);
        }

        public void SetRole(WebApiManager.OrganizationLessonListResponse.LessonList inData, UnityAction<WebApiManager.OrganizationLessonListResponse.LessonList, int> inButtonEvent, int inCnt, bool inBookMarkFlg = false)
        {

            data = inData;
            buttonEvent = inButtonEvent;
            isCnt = inCnt;
            buttonLabel.text = data.title;
            gaugeLabel.text = data.progressMolecule.ToString() + "/" + data.progressDenominator.ToString();
            SetFilter(280);

            if (inBookMarkFlg == true)
            {
                bookMark.View.enabled = true;
                bookMark.View.StartAnimLoopFrame(0, 24);
            }
            else
            {
                bookMark.View.enabled = false;
            }
        }

        public void Button_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            buttonEvent(data, isCnt);
        }
    }
}
