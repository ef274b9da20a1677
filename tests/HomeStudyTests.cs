using System.Linq;
using Project.Common;
using Project.Home;
using ToolSystem.Gfx;
using UnityEngine.SceneManagement;
using Xunit;
using static HomePagesTests;
using static Scenes;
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
    public void AStoryIsPickedFromTheCharactersEpisodesAndScenesAndStarts()
    {
        int starts = 0;
        using var server = new LocalServer(r => r.Path switch
        {
            "/api/home/shop" => (200, HomeTests.Shop()),
            // Ralph is locked
            "/api/story/char_list" => (200, "[0,[[1,0],[2,1],[3,0],[4,0],[5,0]]]"),
            "/api/story/episode_list" => (200, "[0,[[12,\"出会い\",\"The meeting\",2],[11,\"はじまり\",\"The start\",1]]]"),
            // two scenes: the first open, one battery, level 1, not cleared; the second not yet unlocked
            "/api/story/scene_list" => (200, "[0,[[0,301,\"At the cafe\",1,1,0,\"Cafe\",\"Order a drink\",0,0,0,0,[]],"
                + "[0,302,\"At the park\",1,1,1,\"Park\",\"Take a walk\",0,0,0,0,[]]]]"),
            // the first start is turned down, the second goes through
            "/api/story/start" => (200, starts++ == 0 ? "[-10000,\"Busy\"]" : "[0,0]"),
            _ => (404, ""),
        }).Map(ApiHost);
        string log = TestHost.Log(() =>
        {
            HomeTests.StartHome();
            var story = Open<StorySelectController>(Study().m_storyButton.GetComponent<LayoutUGUIButton>());
            Assert.NotNull(story.m_ralphButton.GetComponentInChildren<CommonPartsController>());
            Click(story.m_ralphButton);
            Assert.Equal("まだプレイできません。", PopupMessage());
            ClosePopup();

            // Alicia's episodes, in their order
            Open<EpisodeSelectController>(story.m_aliciaButton);
            var episodes = Object.FindObjectsOfType<MiddleSelectController>();
            Assert.Equal(new[] { "The start", "The meeting" }, episodes.Select(e => Text(e, "txt_title (TextView)")));
            Open<CommonSelectSmallItemController>(episodes[0].transform.Find("bt_cell (AbsoluteLayout)"));
            Assert.Equal(11, PlayData.Instance.SelectedMiddleItemId);
            var scenes = Object.FindObjectsOfType<SmallSelectController>();
            Assert.Equal(new[] { "At the cafe", "At the park" }, scenes.Select(s => Text(s, "txt_scenario_name (TextView)")));

            Click(scenes[0].transform.Find("bt_cell (AbsoluteLayout)"));
            var detail = HomeTests.Shown<PopupQuestDetail>();
            Click(detail.m_okButton);
            // the popup stays and takes the tap again
            Assert.True(TestHost.Until(() => starts == 1, 60));
            TestHost.Frames(5);
            Click(detail.m_okButton);
            Assert.True(TestHost.Until(() => SceneManager.GetActiveScene().name == "Story", 300));
        });
        Assert.DoesNotContain("[Exception]", log.Remove(log.IndexOf("[Player] scene 'Story' loaded")));
        Assert.Equal(new[] { "{\"story_id\":301}", "{\"story_id\":301}" }, server.Requests.Where(r => r.Path == "/api/story/start").Select(r => r.Body));
    }
}
