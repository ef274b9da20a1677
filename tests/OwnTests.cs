using System;
using System.Collections.Generic;
using Project.Common;
using StubHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scenes;

/// <summary>The jobs of the game's own classes that issue 7 filled: the lightning game and result comments (Say It: TalkTests; the sentence book: HomeBooksTests).</summary>
public class OwnTests
{
    /// <summary>A lightning game of four questions (3 s each, two cards) started on its scene, general or an organization's, past "touch to start".</summary>
    static (LocalServer server, Project.LightningGame.LightningGameButtonController game) LightningGame(int id, bool organization)
    {
        TestHost.Start();
        Player.Start("LightningGame");
        CommonBundle();
        MiniGameTests.LightningPack(id, organization, ("りんご", 1), ("バナナ", 2), ("りんご", 1), ("ぶどう", 2));
        var play = MiniGameTests.Selected(id, organization, PlayData.MiniGameType.Lightning, WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING);
        play.PlayGameInfo.isLitningLevel = new MiniGameLevelInfo { level = 2 };
        play.MiniGameStart.levelMagnification = 100;
        var server = new LocalServer(MiniGameTests.Replies(4, 2)).Map(MiniGameTests.ApiHost);
        Project.LightningGame.LightningGameButtonController game = null;
        Assert.True(TestHost.Until(() => Stands<Project.LightningGame.LightningGameStart>(s => { MiniGameTests.SceneParts(); Set(s, "miniGamePrefab", View("Prefabs/LightningGame/miniGamePrefab")); })
            && (game = UnityEngine.Object.FindObjectOfType<Project.LightningGame.LightningGameButtonController>()) != null));
        Assert.True(MiniGameTests.TouchToStart());
        return (server, game);
    }

    /// <summary>Taps the card that shows text once the question is up.</summary>
    static void Tap(Project.LightningGame.LightningGameButtonController game, string question, string text)
    {
        Text shown = game.transform.Find("question").GetComponent<Text>();
        Assert.True(TestHost.Until(() => shown.text == question && Array.Exists(game.GetComponentsInChildren<Project.LightningGame.LightningCarutaData>(), c => c.isEnable)));
        TestHost.Frames(3);
        Array.Find(game.GetComponentsInChildren<Project.LightningGame.LightningCarutaData>(), c => c.isText.text == text).isButton.onClick.Invoke();
    }

    [Fact]
    public void LightningGameScoresFastAnswersWithBonusAndComboAndSendsTheTotal()
    {
        var (server, game) = LightningGame(801, false);
        using (server)
        using (MiniGameTests.Forgotten())
        {
            Tap(game, "りんご", "apple");
            Tap(game, "バナナ", "banana");
            Tap(game, "りんご", "banana");
            Assert.True(TestHost.Until(() => server.Requests.Exists(r => r.Path.EndsWith("/api/minigame/end2")), 300));
            var rows = PlayData.Instance.GameResult.orgPlayError;
            Assert.Equal(new[] { true, true, false, false }, rows.ConvertAll(r => r.crrect));
            // base 100 raised by the time left (up to twice), bonus 2 (200 - 100) below 0.5 s, combo 200 times the streak before
            int Base(float t) => (int)(100 * (1 + (3 - t) / 3) + 0.5f);
            int total = Base(rows[0].time) + 100 + Base(rows[1].time) + 100 + 200;
            var body = Newtonsoft.Json.Linq.JArray.Parse(server.Requests.Find(r => r.Path.EndsWith("/api/minigame/end2")).Body);
            Assert.Equal(total, (int)body[4]);
            Assert.Equal("[1,1,0,0] 3000", $"[{body[3][0][0]},{body[3][1][0]},{body[3][2][0]},{body[3][3][0]}] {body[3][3][1]}");
            // the result shows the total
            Assert.Equal(total, MiniGameTests.Result<Project.Result.MiniGameLightningResultController>("Result").totalScoreNum.Number);
        }
    }

    [Fact]
    public void OrganizationLightningGameIsOverAtTheThirdMiss()
    {
        var (server, game) = LightningGame(802, true);
        using (server)
        using (MiniGameTests.Forgotten())
        {
            Tap(game, "りんご", "banana");
            Tap(game, "バナナ", "apple");
            Tap(game, "りんご", "banana");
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
