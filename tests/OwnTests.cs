using System.Collections.Generic;
using Project.Common;
using StubHost;
using UnityEngine.UI;
using Xunit;
using static Scenes;

/// <summary>The jobs of the game's own classes that were filled in: the organization lightning game's end and result comments (the general lightning game's scores: MiniGameTests; Say It: TalkTests; the sentence book: HomeBooksTests).</summary>
public class OwnTests
{
    [Fact]
    public void OrganizationLightningGameIsOverAtTheThirdMiss()
    {
        var (server, game) = MiniGameTests.LightningGame(802, true);
        using (server)
        using (MiniGameTests.Forgotten())
        {
            MiniGameTests.Tap(game, "りんご", "banana");
            MiniGameTests.Tap(game, "バナナ", "apple");
            MiniGameTests.Tap(game, "りんご", "banana");
            Text shown = game.transform.Find("question").GetComponent<Text>();
            bool fourthShown = false;
            Assert.True(TestHost.Until(() => (fourthShown |= shown.text == "ぶどう") | server.Requests.Exists(r => r.Path.EndsWith("/api/organization/gameend2")), 300));
            Assert.False(fourthShown);
            var answers = new List<string>();
            foreach (var row in Newtonsoft.Json.Linq.JArray.Parse(server.Requests.Find(r => r.Path.EndsWith("/gameend2")).Body)[4])
                answers.Add((string)row["answerText"]);
            Assert.Equal(new[] { "banana", "apple", "banana", "ゲームオーバー（未回答）" }, answers);
            // the organization's result comments on the judgement the server sent (0: not all right)
            Assert.Equal("その調子です！\nさらなるレベルアップを目指しましょう！",
                MiniGameTests.Result<Project.Result.GeneralResultControllerORG>("ResultORG").m_commentJp.text);
        }
    }

    /// <summary>The team quest's result as the Result scene shows it; its comment for these grades (1 best .. 5, 6 and 7 no grade).</summary>
    static string GuildResultComment(int pronunciation, int impression, int fluency, int talk)
    {
        TestHost.Start();
        Player.Start("Result");
        CommonBundle();
        PlayData.Instance.isPlayGuildQuest = true;
        PlayData.Instance.GuildQuestEnd = new GuildQuestEnd
        { pronunciationEval = pronunciation, impressionEval = impression, fluencyEval = fluency, talkEval = talk, judgement = 2 };
        using (MiniGameTests.Forgotten()) return MiniGameTests.Result<Project.Result.GuildResultController>("Result").m_commentJp.text;
    }

    [Fact]
    public void ResultCommentFollowsTheAverageGrade()
    {
        Assert.Equal("バッチリですね！\n英会話、ぜひ楽しんでください！", GuildResultComment(1, 1, 1, 1));
        // (2 + 3 + 3 + 7 no grade) / 3 rounds to 3
        Assert.Equal("その調子です！\nさらなるレベルアップを目指しましょう！", GuildResultComment(2, 3, 3, 7));
        Assert.Equal("ナイストライ！\nどんどんチャレンジしていきましょう！", GuildResultComment(5, 5, 4, 6));
    }
}
