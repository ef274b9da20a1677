using System.Linq;
using Project.Common;
using Project.Home;
using ToolSystem.Gfx;
using UnityEngine;
using Xunit;
using static HomePagesTests;
using Object = UnityEngine.Object;

/// <summary>Home's study selection for a general user: the Study page and the pages it opens, through the shipped views.</summary>
/// <remarks>A fresh device: the Study page's first visit shows its help.</remarks>
public class HomeStudyTests : FreshDevice
{
    const string ApiHost = "api.learning-service.example";

    /// <summary>Opens the Study page from the footer, closing its first help.</summary>
    internal static StudySelectController Study() =>
        Open<StudySelectController>(Object.FindObjectOfType<HomeButtonController>().m_studyButton.transform.GetChild(0), help: true);

    [Fact]
    public void StudyOpensTheQuestGenresSpecialTrainingAndMiniGamePages()
    {
        using var server = new LocalServer(r => r.Path switch
        {
            "/api/home/shop" => (200, HomeTests.Shop()),
            _ => (404, ""),
        }).Map(ApiHost);
        string log = TestHost.Log(() =>
        {
            HomeTests.StartHome();
            var study = Study();
            var back = Object.FindObjectOfType<CommonBgController>().m_backButton;
            var quest = Open<CommonSelectController>(study.m_questButton.GetComponent<LayoutUGUIButton>());
            Assert.Equal(HomeManager.PageType.Quest, HomeManager.Instance().GetNowPage());
            Assert.Equal(8, quest.m_scrollRect1.content.GetComponentsInChildren<LayoutUGUIButton>().Length);

            study = Open<StudySelectController>(back);
            Open<SpecialSelectController>(study.m_specialButton.GetComponent<LayoutUGUIButton>());
            Assert.Equal(PlayData.Category.Special, PlayData.Instance.SelectedCategory);
            study = Open<StudySelectController>(back);
            Open<TrainingSelectController>(study.m_trainingButton.GetComponent<LayoutUGUIButton>());
            study = Open<StudySelectController>(back);
            Open<MiniGameSelectController>(study.m_miniGameButton.GetComponent<LayoutUGUIButton>());
            Assert.Equal(HomeManager.PageType.MiniGame, HomeManager.Instance().GetNowPage());
        });
        Assert.DoesNotContain("[Exception]", log);
    }
}
