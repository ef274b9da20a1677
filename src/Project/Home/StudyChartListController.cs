using Project.Common;
using ToolSystem.Gfx;

namespace Project.Home
{
    /// <summary>
    /// The select list page (oth_select_list_layout_root) of the study chart's medium and small pages: one cell for each
    /// item of the study map list that HomeManager loaded before building the page. HomeManager shows the page once
    /// isReady is set.
    /// </summary>
    public class StudyChartListController : PrefabObjectBase
    {
        [UnityEngine.SerializeField] private ScrollRectEx m_scrollArea;

        private void Start()
        {
            var studyMap = HomeManager.Instance().isStudyMapApiData;
            if (HomeManager.Instance().GetNowPage() == HomeManager.PageType.StudyChartMedium)
            {
                foreach (var item in studyMap.mediumItemList)
                {
                    ResourceAccessor.GetCommonPrefab("oth_study_chart_list_m_layout_root", m_scrollArea.content).GetComponent<StudyChartMediumCell>().Setup(item);
                }
            }
            else if (HomeManager.Instance().GetNowPage() == HomeManager.PageType.StudyChartSmall)
            {
                foreach (var item in studyMap.smallItemList)
                {
                    ResourceAccessor.GetCommonPrefab("oth_study_chart_list_s_layout_root", m_scrollArea.content).GetComponent<StudyChartSmallCell>().Setup(item);
                }
            }
            isReady = true;
        }
    }
}
