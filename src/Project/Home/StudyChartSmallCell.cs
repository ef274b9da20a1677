/*
 * Fills one row of the study chart's small page with a title frame, a number, a label and a
 * progress gauge from the item handed to Setup. Setup must be called before Start, since Start
 * adds the GaugeController and then runs Setting.
 */
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    public class StudyChartSmallCell : PrefabObjectBase
    {
        [SerializeField] private UguiInfoComponent m_titleType;
        [SerializeField] private LayoutUGUINumber m_no;
        [SerializeField] private Text m_contentsName;
        [SerializeField] private GameObject m_progressBar;
        [SerializeField] private Text m_progressText;

        private StudyChartSmallItem m_smallItem = new StudyChartSmallItem();

        private GaugeController m_gaugeCtrl;

        private void Start()
        {
            m_gaugeCtrl = m_progressBar.gameObject.AddComponent<GaugeController>();
            Setting();
        }

        public void Setup(StudyChartSmallItem smallItem)
        {
            m_smallItem = smallItem;
        }

        public void Setting()
        {
            string titleFrame = "";
            // The title frame follows the contents chosen on the top-level chart: 1 and 4 use 00,
            // 2 uses 02, and 3 uses non.
            switch (PlayData.Instance.SelectedStudyChartContents)
            {
                case 1:
                case 4:
                    titleFrame = "00";
                    break;
                case 2:
                    titleFrame = "02";
                    break;
                case 3:
                    titleFrame = "non";
                    break;
            }
            (m_titleType.View as AbsoluteLayout).StartAllAnimGoStop(titleFrame);

            // Shows mapIndex offset by 100, so index 5 displays 105.
            m_no.SetNumber(m_smallItem.mapIndex + 100);

            m_contentsName.text = m_smallItem.labelName;

            m_gaugeCtrl.SetupGauge(false);
            // Casting both counts to float keeps the fraction, so 3 of 4 gives 0.75 instead of
            // integer 0, while the text shows 3/4.
            var rate = (float)m_smallItem.molecule / (float)m_smallItem.denominator;
            m_gaugeCtrl.SetValue(rate);

            m_progressText.text = $"{m_smallItem.molecule}/{m_smallItem.denominator}";
        }
    }
}
