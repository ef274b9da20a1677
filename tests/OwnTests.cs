using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Project.Common;
using Project.Training;
using StubHost;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Scenes;

/// <summary>The jobs of the game's own classes that issue 7 filled: the lightning game, result comments, input and list helpers (Say It: TalkTests).</summary>
public class OwnTests
{
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    static LayoutUGUIButton Button(GameObject parent, string name) => Child<LayoutUGUIButton>(parent, name);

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

    /// <summary>The object at a slash path below root, made as needed.</summary>
    static GameObject Make(GameObject root, string path)
    {
        var at = root;
        foreach (var name in path.Split('/'))
        {
            var t = at.transform.Find(name);
            if (t == null) { t = new GameObject(name).transform; t.SetParent(at.transform, false); }
            at = t.gameObject;
        }
        return at;
    }

    /// <summary>The phrase book screen (home's) over twelve sentences: eleven of the first category, one of the second.</summary>
    static Project.Home.SentenceBookController SentenceBook()
    {
        TestHost.Start();
        var sentences = new StringBuilder("h\nh\nh\n\"1\",\"1\",\"Can I help you?\",\"\",\"\"\n");
        for (int i = 2; i < 12; i++) sentences.Append($"\"{i}\",\"1\",\"Go {i}.\",\"\",\"\"\n");
        sentences.Append("\"12\",\"2\",\"Can you see it?\",\"\",\"\"");
        Bundle("commontext_project", ("ChearToNumber", ""), ("FontValue_org_0", ""), ("ms_sentence", sentences.ToString()));
        PlayData.Instance.isOrganization = false;
        new GameObject("uGuiCanvas").AddComponent<Project.Home.HomeManager>();

        var node = new GameObject("SentenceNode");
        node.SetActive(false);
        node.GetComponent<RectTransform>().sizeDelta = new Vector2(713, 96);
        node.AddComponent<Project.Home.SentenceNodeManager>();
        foreach (var text in new[] { "BookLabel/BackGround/TextAlphabet", "SentenceNode/Fitter/NodeArea/txt_EN", "SentenceNode/Fitter/NodeArea/NodeDetail/txt_JP" })
            Make(node, text).AddComponent<Text>();
        Make(node, "SentenceNode/Fitter/img_Icon");
        foreach (var button in new[] { "btn_Detail", "btn_Favorite", "btn_VoiceText" })
            Make(node, "SentenceNode/Fitter/" + button).AddComponent<Button>();

        var root = new GameObject("root_sentence_book");
        root.SetActive(false);
        root.AddComponent<LayoutUGUIRuntime>();
        var book = root.AddComponent<Project.Home.SentenceBookController>();
        book.m_sceneChoiceButton = Button(root, "scene");
        book.m_serachInputField = Child<InputField>(root, "search");
        book.m_scrollArea = Child<UguiInfoComponent>(root, "scrollArea");
        book.m_scrollRect = Child<ScrollRectEx>(root, "scroll");
        book.m_scrollRect.content = Make(root, "scroll/Content").GetComponent<RectTransform>();
        book.m_nodePrefab = node;
        book.m_inputMasks = new GameObject[0];
        root.SetActive(true);
        TestHost.Frames(5);
        return book;
    }

    static List<string> Rows(Project.Home.SentenceBookController book)
    {
        var rows = new List<(float y, string text)>();
        foreach (Transform row in book.m_scrollRect.content)
            if (row.gameObject.activeSelf)
                rows.Add((((RectTransform)row).anchoredPosition.y, row.Find("BookLabel").gameObject.activeSelf
                    ? row.Find("BookLabel/BackGround/TextAlphabet").GetComponent<Text>().text : row.Find("SentenceNode/Fitter/NodeArea/txt_EN").GetComponent<Text>().text));
        rows.Sort((a, b) => b.y.CompareTo(a.y));
        return rows.ConvertAll(r => r.text);
    }

    [Fact]
    public void PhraseBookSearchDropsEmojiAndListsTheSentencesThatStartWithTheWord()
    {
        var book = SentenceBook();
        // 14 rows on the list's 10 reused cells: the top ones first, the last ones once it is scrolled to the bottom
        Assert.Equal(new[] { "伝える", "Can I help you?", "Go 2." }, Rows(book).GetRange(0, 3));
        book.m_scrollRect.verticalNormalizedPosition = 0;
        TestHost.Frames(2);
        Assert.Equal(new[] { "説明する", "Can you see it?" }, Rows(book).GetRange(Rows(book).Count - 2, 2));

        book.m_serachInputField.text = "\U0001F600can";
        Assert.Equal("can", book.m_serachInputField.text);
        book.m_serachInputField.onEndEdit.Invoke(book.m_serachInputField.text);
        TestHost.Frames(20);
        Assert.Equal(new[] { "伝える", "Can I help you?", "説明する", "Can you see it?" }, Rows(book));
    }
}
