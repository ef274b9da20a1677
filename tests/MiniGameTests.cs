using System;
using System.Linq;
using Project.Common;
using StubHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scenes;
using Object = UnityEngine.Object;

/// <summary>The five mini-games and the result scenes, each started through its scene's start component with the shipped views.</summary>
public class MiniGameTests : IDisposable
{
    internal const string ApiHost = "api.learning-service.example";

    /// <summary>The played game and its result are kept in static play data: another test starts without them.</summary>
    public void Dispose() => Forget();

    internal static void Forget()
    {
        var play = PlayData.Instance;
        play.InitOrganization();
        play.GameResultClear();
        (play.StudyEnd, play.MiniGameStart, play.MiniGameEnd, play.GuildQuestEnd) = (new StudyEnd(), new MiniGameStart(), new MiniGameEnd(), new GuildQuestEnd());
    }

    /// <summary>Forget() once the block ends.</summary>
    internal static IDisposable Forgotten() => new Forgetting();

    sealed class Forgetting : IDisposable { public void Dispose() => Forget(); }

    /// <summary>The server's replies: a mini-game's end with the counts given (general: the unit, questions, right answers, rate,
    /// times, no grade, no high score...; organization: the unit, counts, (times,) judgement 0, bronze medal) and an empty success for anything else.</summary>
    internal static Func<LocalServer.Request, (int, string)> Replies(int questions, int right) => r => r.Path switch
    {
        "/api/minigame/end" => (200, "[0,0,null,[],10,0,[],[1,5,5,0,10,100,[0,1,2,3]]]"),
        "/api/minigame/end2" => (200, $"[0,\"Unit 1\",{questions},{right},50,1500,0,0,1,0,null,[],10,0,[],[1,5,5,0,10,100,[0,1,2,3]]]"),
        "/api/organization/gameend" => (200, $"[0,3,\"Unit 1\",{right},0,3]"),
        "/api/organization/gameend2" => (200, $"[0,3,\"Unit 1\",{questions},{right},50,1500,0,0,0,3]"),
        "/api/minigame/pack_list" => (200, "[0,[]]"),
        _ => (200, "[0]"),
    };

    /// <summary>A lightning (vocabulary) pack of two cards, apple and banana, 3 s a question; each question is its text and its right card (1, 2).
    /// A shuffled pack is asked in a shuffled order and holds each question's voice, q_(its number)_w_0. Every second question's row ends at its wrong card, the others with an empty field.</summary>
    internal static void LightningPack(int id, bool organization, bool shuffled, params (string text, int card)[] questions)
    {
        string Row(params object[] fields) => "\"" + string.Join("\",\"", fields) + "\"\n";
        var rows = string.Concat(questions.Select((q, i) => Row(new object[] { i + 1, q.text, q.card == 1 ? "apple" : "banana", "", 2, q.card, 3 - q.card, "" }.Take(8 - i % 2).ToArray())));
        var texts = new[] { ("minigame_lightning_touch_para", "100,150,200,1.0,0.5"), ("minigame_lightning_touch", Row("1", "apple", "", "") + Row("2", "banana", "", "")),
            ("lightning_touch_para", Row("3", "50", shuffled ? 1 : 0, "1")), ("lightning_touch_1", rows) };
        var voices = (shuffled ? questions : []).Select((q, i) => ($"q_{i + 1}_w_0.wav", SpeechTests.Wave(new short[1600], 16000)));
        Bundle(organization ? "org_9_" + id : "lg_" + id, texts.Select(f => (f.Item1, System.Text.Encoding.UTF8.GetBytes(f.Item2))).Concat(voices).ToArray());
    }

    /// <summary>Play data as the lesson list leaves it for a mini-game of the pack: mode, content, the signed-in account.</summary>
    internal static PlayData Selected(int id, bool organization, PlayData.MiniGameType type, WebApiManager.OrganizationLessonListResponse.ContentCase content)
    {
        var play = PlayData.Instance;
        play.isOrganization = organization;
        play.isTeachingMaterialsID = 9;
        play.PlayGameInfo.smallItem.id = id;
        play.PlayGameInfo.isOrgCase = content;
        play.SelectedCategory = PlayData.Category.MiniGame;
        play.SelectedMiniGameType = type;
        play.accountLoginResponseData = new WebApiManager.AccountLoginResponse();
        play.isOrganizationLessonLists = new WebApiManager.OrganizationLessonListResponse.LessonList
        { contens = { new WebApiManager.OrganizationLessonListResponse.ContentList { contentID = id, contentCase = (int)content } } };
        return play;
    }

    /// <summary>What a game or result scene holds besides the canvas: its camera, and the letter box under Main (debug builds put their buttons there).</summary>
    internal static void SceneParts()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("LetterBox").transform.SetParent(GameObject.Find("uGuiCanvas/Main").transform, false);
    }

    /// <summary>Taps the "touch to start" screen once it takes a tap; true when it has gone.</summary>
    internal static bool TouchToStart()
    {
        TouchToStartController touch = null;
        if (!TestHost.Until(() => (touch = Object.FindObjectOfType<TouchToStartController>()) != null && !touch.IsPlaying(), 300)) return false;
        Click(touch.transform.Find("PanelButton").GetComponent<Button>());
        return TestHost.Until(() => touch == null, 300);
    }

    [Fact]
    public void VocabularyGameOfAnOrganizationsSolvitraLessonJudgesTwoAnswersAndShowsItsResult()
    {
        var (server, game) = VocabularyGame(901, 1);
        using var _ = server;
        // the menu, opened during the game, hides the cards and the question; a tap beside it closes it and the game goes on
        Assert.True(SpeechTests.Paced(() => game.State == Project.VocabularyGame.VocabularyGameButtonController.VocabularyGameStateBase.GameState.Main, 900, 2));
        game.MenuButton_OnClick();   // the menu button's handler
        Assert.True(TestHost.Until(() => game.transform.Find("blackFilter") != null));
        Assert.False(game.GetQuestionText().enabled);
        TestHost.Frames(10);
        Click(game.transform.Find("blackFilter").GetComponent<Button>());
        Tap(game, "りんご", "apple");
        Tap(game, "バナナ", "apple");
        // the last two run out
        Assert.True(TestHost.Until(() => server.Requests.Exists(r => r.Path == "/api/organization/gameend2"), 600));
        Assert.Equal(new[] { true, false, false, false }, PlayData.Instance.GameResult.orgPlayError.ConvertAll(r => r.crrect));
        var result = Result<Project.Result.GeneralResultControllerSolvitra>("ResultORG");
        Assert.Equal(("その調子です！\nさらなるレベルアップを目指しましょう！", "1", "4"), (Text(result, "_evaluationText"), Text(result, "_answerText"), Text(result, "_answerTotalText")));
        // the vocabulary page lists the answers; もも's speaker plays もも's voice (its own number 4, not its place 3)
        var rows = result.transform.Find("vocabulary/scroll/content").GetComponentsInChildren<VocabularySolvitraResultPanel>(true);
        Assert.Equal(new[] { "apple", "banana", "apple", "banana" }, rows.Select(p => Text(p, "ans")));
        Assert.Contains("音声データあり: q_4_w_0", TestHost.Log(() => { Click(rows[2].transform.Find("ansSpeakers/speaker")); TestHost.Frames(2); }));
    }

    [Fact]
    public void VocabularyGameOfAnOrganizationsSolvitraLessonSendsEveryMissAsTappedForItHasNoMissLimit()
    {
        var (server, game) = VocabularyGame(902, 0);
        using var _ = server;
        // four wrong cards in a row: the game goes on to its end, and the fourth is sent as tapped, not as a game over
        foreach (var (question, card) in new[] { ("りんご", "banana"), ("バナナ", "apple"), ("もも", "banana"), ("ぶどう", "apple") })
            Tap(game, question, card);
        Assert.True(TestHost.Until(() => server.Requests.Exists(r => r.Path == "/api/organization/gameend2"), 600));
        Assert.Equal(new[] { "banana", "apple", "banana", "apple" }, PlayData.Instance.GameResult.orgPlayRecord.Select(r => r.answerText));
    }

    /// <summary>The vocabulary game of an organization's lesson on the lightning scene, its four questions asked りんご, バナナ, もも, ぶどう;
    /// the server counts the given number of them right.</summary>
    static (LocalServer server, Project.VocabularyGame.VocabularyGameButtonController game) VocabularyGame(int id, int right)
    {
        TestHost.Start();
        Player.Start("LightningGame");
        CommonBundle();
        LightningPack(id, true, true, ("りんご", 1), ("バナナ", 2), ("ぶどう", 2), ("もも", 1));
        Selected(id, true, PlayData.MiniGameType.Lightning, WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING).IsSolvitraFlag = true;
        var server = new LocalServer(Replies(4, right)).Map(ApiHost);
        Assert.True(TestHost.Until(() => Stands<Project.LightningGame.LightningGameStart>(s => { SceneParts(); Set(s, "miniGamePrefabB", View("Prefabs/LightningGame/miniGamePrefabB")); })
            && Object.FindObjectOfType<Project.VocabularyGame.VocabularyGameButtonController>() != null));
        return (server, Object.FindObjectOfType<Project.VocabularyGame.VocabularyGameButtonController>());
    }

    /// <summary>Taps the card once the question is read out (speech may be made on a worker thread).</summary>
    static void Tap(Project.VocabularyGame.VocabularyGameButtonController game, string question, string card)
    {
        Assert.True(SpeechTests.Paced(() => game.GetQuestionText().text == question && !game.isAudioSource.isPlaying
            && game.State == Project.VocabularyGame.VocabularyGameButtonController.VocabularyGameStateBase.GameState.Main, 900, 2));
        Click(game.isCarutas.Find(c => c.QuestionText.text == card).ButtonCmp);
    }

    /// <summary>A lightning game of four questions (3 s each, two cards) started on its scene, general or an organization's, past "touch to start";
    /// the level, pattern and pack as Home's mini-game list leaves them.</summary>
    internal static (LocalServer server, Project.LightningGame.LightningGameButtonController game) LightningGame(int id, bool organization)
    {
        TestHost.Start();
        Player.Start("LightningGame");
        CommonBundle();
        LightningPack(id, organization, false, ("りんご", 1), ("バナナ", 2), ("りんご", 1), ("ぶどう", 2));
        var play = Selected(id, organization, PlayData.MiniGameType.Lightning, WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING);
        (play.PlayGameInfo.isLitningLevel, play.PlayGameInfo.isLitningPattern, play.PlayGameInfo.isLitningPack) = (new MiniGameLevelInfo { id = 1, level = 2 }, new MiniGamePatternInfo { id = 2 }, new MiniGamePackInfo { id = id });
        play.MiniGameStart.levelMagnification = 100;
        var server = new LocalServer(Replies(4, 2)).Map(ApiHost);
        Project.LightningGame.LightningGameButtonController game = null;
        Assert.True(TestHost.Until(() => Stands<Project.LightningGame.LightningGameStart>(s => { SceneParts(); Set(s, "miniGamePrefab", View("Prefabs/LightningGame/miniGamePrefab")); })
            && (game = Object.FindObjectOfType<Project.LightningGame.LightningGameButtonController>()) != null));
        Assert.True(TouchToStart());
        return (server, game);
    }

    /// <summary>Taps the card that shows text once the question is up.</summary>
    internal static void Tap(Project.LightningGame.LightningGameButtonController game, string question, string text)
    {
        Text shown = game.transform.Find("question").GetComponent<Text>();
        Assert.True(TestHost.Until(() => shown.text == question && Array.Exists(game.GetComponentsInChildren<Project.LightningGame.LightningCarutaData>(), c => c.isEnable)));
        TestHost.Frames(3);
        Array.Find(game.GetComponentsInChildren<Project.LightningGame.LightningCarutaData>(), c => c.isText.text == text).isButton.onClick.Invoke();
    }

    [Fact]
    public void LightningGameScoresFastAnswersWithBonusAndComboAndItsResultListsThemAndLeaves()
    {
        string log = TestHost.Log(() =>
        {
            var (server, game) = LightningGame(801, false);
            using (server)
            {
                // right, right, wrong, each under its number; the fourth not at all (its time runs out)
                var number = game.transform.Find("questionNumber").GetComponent<Text>();
                foreach (var (n, question, card) in new[] { (1, "りんご", "apple"), (2, "バナナ", "banana"), (3, "りんご", "banana") })
                {
                    Assert.True(TestHost.Until(() => number.text == n + "/4"));
                    Tap(game, question, card);
                }
                Assert.True(TestHost.Until(() => server.Requests.Exists(r => r.Path == "/api/minigame/end2"), 300));
                var rows = PlayData.Instance.GameResult.orgPlayError;
                Assert.Equal(new[] { true, true, false, false }, rows.ConvertAll(r => r.crrect));
                // base 100 raised by the time left (up to twice), bonus 2 (200 - 100) below 0.5 s, combo 200 times the streak before
                int Base(float t) => (int)(100 * (1 + (3 - t) / 3) + 0.5f);
                int total = Base(rows[0].time) + 100 + Base(rows[1].time) + 100 + 200;
                var body = Newtonsoft.Json.Linq.JArray.Parse(server.Requests.Find(r => r.Path == "/api/minigame/end2").Body);
                Assert.Equal(total, (int)body[4]);
                Assert.Equal("[1,1,0,0] 3000", $"[{body[3][0][0]},{body[3][1][0]},{body[3][2][0]},{body[3][3][0]}] {body[3][3][1]}");

                // the result shows the total, then the rewards and the answers
                var result = Result<Project.Result.MiniGameLightningResultController>("Result");
                Assert.Equal(total, result.totalScoreNum.Number);
                Assert.True(TestHost.Until(() => result.transform.Find("skipFilter") == null, 900));   // the score is shown
                Click(result.m_nextButton);   // the rewards
                Assert.True(TestHost.Until(() => Number(result.m_expCount) == 10, 600));
                TestHost.Frames(120);
                Click(result.m_nextButton);   // the answers
                var help = HomeTests.Shown<PopupHowToPlayController>();
                Click(help.m_closeButton);
                Assert.Equal(4, result.scrollContent.childCount);
                Leaves(result.m_listTopButton);
            }
        });
        Assert.DoesNotContain("[Exception]", log);
    }

    sealed class NewDevice : FreshDevice { }

    /// <summary>From a new user's Home, a phonics level's OK starts the game with the server's start values: the magnification in
    /// hundredths (150: 1.5 times the score), the seconds a miss costs and the time limit.</summary>
    [Fact]
    public void PhonicsStartedFromHomeTakesTheServersMagnificationInHundredths()
    {
        using var device = new NewDevice();
        using var server = new LocalServer(r => r.Path switch
        {
            "/api/home/shop" => (200, HomeTests.Shop()),
            "/api/minigame/level_list" => (200, "[0,[[61,1,\"Level 1\",0,0,[0,0,0,0,0],0]]]"),
            "/api/minigame/start" => (200, "[0,150,5,60]"),
            _ => (404, ""),
        }).Map(ApiHost);
        HomeTests.StartHome();
        var miniGame = HomePagesTests.Open<Project.Home.MiniGameSelectController>(HomeStudyTests.Study().m_miniGameButton.GetComponent<ToolSystem.Gfx.LayoutUGUIButton>());
        var level = HomePagesTests.Open<Project.Home.SelectListController>(miniGame.m_phonicsButton).GetComponentInChildren<Project.Home.SmallSelectController>();
        Click(level.GetComponentInChildren<ToolSystem.Gfx.LayoutUGUIButton>());
        Scenes.Tap(HomeTests.Shown<PopupQuestDetail>().m_okButton);
        Assert.True(TestHost.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "PhonicsGame", 600));
        var start = PlayData.Instance.MiniGameStart;
        Assert.Equal((1.5f, 5, 60), (start.levelMagnification, start.penaltySec, start.limitTime));
    }

    /// <summary>Drags the ball into the pipe as a user does: the mouse held over the ball, moved, released over the pipe.</summary>
    static void Drop(Project.PhonicsGame.AlphabetBallInfo ball, Project.PhonicsGame.AlphabetPipeInfo pipe)
    {
        var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        Mouse.Held = true;
        try
        {
            // Unity's order: the drag begins once, then each move is a drag
            var trigger = ball.transform.Find("look/normalBall/bg_f_ball1 (ImageView)").GetComponent<UnityEngine.EventSystems.EventTrigger>();
            trigger.OnBeginDrag(pointer);
            trigger.OnDrag(pointer);
            TestHost.Frames(2);
            pipe.transform.Find("hit").GetComponent<UnityEngine.EventSystems.EventTrigger>().OnDrop(pointer);
        }
        finally { Mouse.Held = false; }
        TestHost.Frames(2);
    }

    [Fact]
    public void PhonicsGameTakesAWordOfTheDictionaryReturnsAMissAndSendsTheScoreWhenTimeIsUp()
    {
        TestHost.Start();
        Player.Start("PhonicsGame");
        // six three-letter words of c, a and a last letter; every letter is its own phonics piece (id = image + 1)
        string[] words = { "cat", "cap", "can", "cab", "car", "cam" };
        int Image(char c) => c - 'a';
        var letters = string.Concat(words).Distinct().Select(c => $"{Image(c) + 1},{Image(c)},{c},1,,{c},{c}");
        var level = words.Select((w, i) => $"{i + 1},{w},{w}-jp,1,0,{string.Join(",", w.Select(c => Image(c) + 1))},");
        var all = words.Select((w, i) => $"{i + 1},{w},{w}-jp,{string.Join(",", w.Select(c => Image(c) + 1))},");
        Bundle("commontext_project", ("ChearToNumber", ""), ("FontValue_org_0", ""), ("minigame_alphabet_phonics_org", string.Join("\n", letters)),
            ("minigame_level1_answer", string.Join("\n", level)), ("minigame_all_answer_org", string.Join("\n", all)));
        var play = Selected(601, false, PlayData.MiniGameType.Phonics, WebApiManager.OrganizationLessonListResponse.ContentCase.PHONICSFESTIVAL);
        play.PlayGameInfo.smallItem.level = 1;
        play.MiniGameStart.levelMagnification = 1;
        using var server = new LocalServer(Replies(0, 0)).Map(ApiHost);
        Assert.True(TestHost.Until(() => Stands<Project.PhonicsGame.PhonicsGameStart>(s => { SceneParts(); GameObject.Find("uGuiCanvas").AddComponent<PhonicsDataManager>(); Set(s, "miniGamePrefab", View("Prefabs/PhonicsGame/miniGamePrefab")); })
            && Object.FindObjectOfType<Project.PhonicsGame.PhonicsGameButtonController>() != null));
        Assert.True(TouchToStart());
        var game = Object.FindObjectOfType<Project.PhonicsGame.PhonicsGameButtonController>();
        bool Playing() => game.GetState() == Project.PhonicsGame.PhonicsGameButtonController.GameState.Playing;
        Assert.True(TestHost.Until(Playing));

        var pipes = game.GetComponentsInChildren<Project.PhonicsGame.AlphabetPipeInfo>().Where(p => !p.isDummy).ToArray();
        var balls = game.GetComponentsInChildren<Project.PhonicsGame.AlphabetBallInfo>().ToList();
        char Letter(Project.PhonicsGame.AlphabetBallInfo b) => (char)('a' + b.ImageID);
        // a word the balls spell, and a ball that makes its first two letters no word
        var word = words.First(w => w.GroupBy(c => c).All(g => balls.Count(b => Letter(b) == g.Key) >= g.Count()));
        var used = word.Select(c => { var b = balls.First(x => Letter(x) == c); balls.Remove(b); return b; }).ToArray();
        var miss = balls.First(b => !words.Contains(word.Substring(0, 2) + Letter(b)));
        Assert.Equal(3, pipes.Length);
        Drop(used[0], pipes[0]);
        Drop(used[1], pipes[1]);
        Drop(miss, pipes[2]);
        // a miss: the last ball goes back and the game goes on
        Assert.True(TestHost.Until(() => Playing() && pipes[2].inBall == null));
        Assert.Same(used[1], pipes[1].inBall);
        Drop(used[2], pipes[2]);
        // a word: fireworks, then a new field
        Assert.True(TestHost.Until(() => game.GetState() == Project.PhonicsGame.PhonicsGameButtonController.GameState.CheckAnswer));
        Assert.True(TestHost.Until(Playing, 1200));

        // 180 s after the start the time is up and the score goes to the server
        ScoreSentAndShown(server, 601, 1, 6000);
    }

    /// <summary>The game's end reaches the server (the game, a score, whether time ran out) and Result counts up to that score.</summary>
    static void ScoreSentAndShown(LocalServer server, int id, int timeUp, int frames)
    {
        Assert.True(TestHost.Until(() => server.Requests.Exists(r => r.Path == "/api/minigame/end"), frames));
        var body = Newtonsoft.Json.Linq.JArray.Parse(server.Requests.Find(r => r.Path == "/api/minigame/end").Body);
        Assert.Equal((id, timeUp), ((int)body[0], (int)body[2]));
        Assert.True((int)body[1] > 0);
        var result = Result<Project.Result.MiniGameResultController>("Result");
        Assert.True(TestHost.Until(() => result.m_totalScore.Number == (int)body[1], 600));   // counted up
    }

    /// <summary>A sentence question of one block with two choices, run and runs; the answer takes the second.</summary>
    static string Sentence(string question)
    {
        var fields = new[] { "1", question, "", "run", "1" }.Concat(Enumerable.Repeat("", 18)).Append("runs#1:2").Concat(Enumerable.Repeat("", 12));
        return "\"" + string.Join("\",\"", fields) + "\"";
    }

    static readonly (string, string) RunOrRuns = ("minigame_sentence_selectword_org", "1,run,plain,,runs,plain,");

    /// <summary>Taps a block's arrow to show its next choice.</summary>
    static void NextChoice(Component block) => Click(block.transform.Find("arrowPrefab(Clone)/bt_next_page (AbsoluteLayout)").GetComponent<ToolSystem.Gfx.LayoutUGUIButton>());

    [Fact]
    public void SentenceGameJudgesTheChoiceOnTheBlockAndSendsTheScoreWhenTimeIsUp()
    {
        TestHost.Start();
        Player.Start("SentenceGame");
        Bundle("commontext_project", ("ChearToNumber", ""), ("FontValue_org_0", ""), ("minigame_sentence_level1", Sentence("彼は走る")), RunOrRuns);
        var play = Selected(701, false, PlayData.MiniGameType.Sentence, WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE);
        play.PlayGameInfo.smallItem.level = 1;
        play.MiniGameStart.limitTime = 60;
        play.MiniGameStart.penaltySec = 5;
        using var server = new LocalServer(Replies(0, 0)).Map(ApiHost);
        Assert.True(TestHost.Until(() => Stands<Project.SentenceGame.SentenceGameStart>(s =>
            { SceneParts(); GameObject.Find("uGuiCanvas").AddComponent<SentenceDataManager>(); Set(s, "miniGamePrefab", View("Prefabs/SentenceGame/miniGamePrefab")); })
            && Object.FindObjectOfType<Project.SentenceGame.SentenceGameButtonController>() != null));
        Assert.True(TouchToStart());
        var game = Object.FindObjectOfType<Project.SentenceGame.SentenceGameButtonController>();
        var answer = game.transform.Find("answerButton").GetComponent<ToolSystem.Gfx.LayoutUGUIButton>();
        bool Main() => game.State == Project.SentenceGame.SentenceGameButtonController.SentenceGameStateBase.GameState.Main;
        Project.SentenceGame.WordPlaceRect block = null;
        string Shown() => block.GetSelectObject().GetComponentInChildren<Project.SentenceGame.WordPlace>().answerBlock.word;
        Assert.True(TestHost.Until(() => Main() && (block = game.GetComponentsInChildren<Project.SentenceGame.WordPlaceRect>().FirstOrDefault(b => !b.isDummy)) != null));

        // the block shows "run": a miss costs time and the question stays
        Assert.Equal("run", Shown());
        Click(answer);
        Assert.True(TestHost.Until(() => !Main()));
        Assert.True(TestHost.Until(Main));
        Assert.Equal(0, game.transform.Find("correctNumber").GetComponent<ToolSystem.Gfx.LayoutUGUINumber>().Number);
        // the next page shows "runs": right, and the question comes again
        NextChoice(block);
        Assert.True(TestHost.Until(() => Shown() == "runs" && Main()));
        Click(answer);
        Assert.True(TestHost.Until(() => game.transform.Find("correctNumber").GetComponent<ToolSystem.Gfx.LayoutUGUINumber>().Number == 1, 600));

        ScoreSentAndShown(server, 701, 0, 3000);
    }

    [Fact]
    public void SentenceGameOfAnOrganizationWithNoQuestionsOfItsLevelSaysSoAndGoesHome()
    {
        TestHost.Start();
        Player.Start("SentenceGame");
        Bundle("org_9_702", ("level", "1"));   // no questions of level 1
        Bundle("commontext_project", ("ChearToNumber", ""), ("FontValue_org_0", ""), RunOrRuns);
        Selected(702, true, PlayData.MiniGameType.Sentence, WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE);
        string log = TestHost.Log(() =>
        {
            Assert.True(TestHost.Until(() => Stands<Project.SentenceGame.SentenceGameStart>(s =>
                { SceneParts(); GameObject.Find("uGuiCanvas").AddComponent<SentenceDataManager>(); Set(s, "miniGamePrefab", View("Prefabs/SentenceGame/miniGamePrefab")); })
                && Object.FindObjectOfType<PopupS_Controller>() != null));
            TestHost.Frames(2);
            Leaves(Object.FindObjectOfType<PopupS_Controller>().m_buttonOK, "StudyHome");
        });
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void GrammarGameOfAnOrganizationsSolvitraLessonJudgesEachQuestionOnceAndShowsItsResult()
    {
        TestHost.Start();
        Player.Start("SentenceGame");
        Bundle("org_9_711", ("level", "1"), ("minigame_sentence_level1", Sentence("彼は走る") + "\n" + Sentence("彼女は走る") + "\n" + Sentence("犬は走る")));
        Bundle("commontext_project", ("ChearToNumber", ""), ("FontValue_org_0", ""), RunOrRuns);
        var play = Selected(711, true, PlayData.MiniGameType.Sentence, WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE);
        play.IsSolvitraFlag = true;
        play.PlayGameInfo.miniGameType = PlayData.MiniGameType.Sentence;
        using var server = new LocalServer(Replies(2, 1)).Map(ApiHost);
        Project.SentenceGame.GrammarButtonController game = null;
        Assert.True(TestHost.Until(() => Stands<Project.SentenceGame.SentenceGameStart>(s =>
            { SceneParts(); GameObject.Find("uGuiCanvas").AddComponent<SentenceDataManager>(); Set(s, "grammarPrefab", View("Prefabs/SentenceGame/grammarPrefab")); })
            && (game = Object.FindObjectOfType<Project.SentenceGame.GrammarButtonController>()) != null));
        var period = game.transform.Find("layoutLowerPanelPeriodButton").GetComponent<ToolSystem.Gfx.LayoutUGUIButton>();
        void Answer(bool right)
        {
            Project.SentenceGame.GrammarWordPlaceRect block = null;
            string Shown() => block.GetSelectObject().GetComponentInChildren<Project.SentenceGame.GrammarWordPlace>().answerBlock.word;
            Assert.True(TestHost.Until(() => game.State == Project.SentenceGame.GrammarButtonController.SentenceGameStateBase.GameState.Main
                && (block = game.GetComponentsInChildren<Project.SentenceGame.GrammarWordPlaceRect>().FirstOrDefault(b => !b.isDummy)) != null, 600));
            int answered = play.GameResult.orgPlayError.Count;
            TestHost.Frames(2);   // the block is laid out
            if (right) NextChoice(block);
            Assert.True(TestHost.Until(() => Shown() == (right ? "runs" : "run") && period.IsValidTouch));
            Click(period);
            Assert.True(TestHost.Until(() => play.GameResult.orgPlayError.Count > answered));
        }
        Answer(false);
        Answer(true);
        Assert.Equal(new[] { (false, "run."), (true, "runs.") }, play.GameResult.orgPlayError.ConvertAll(r => (r.crrect, r.isString)));
        // the third question is left untouched: its 30 s run out and it is recorded as timed out
        Assert.True(TestHost.Until(() => play.GameResult.orgPlayRecord.Count == 3, 1200));
        Assert.Equal(DefineText.ANSWER_TEXT_TIMEUP, play.GameResult.orgPlayRecord[2].answerText);

        Assert.True(TestHost.Until(() => server.Requests.Exists(r => r.Path == "/api/organization/gameend"), 600));
        var result = Result<Project.Result.GeneralResultControllerSolvitra>("ResultORG");
        Assert.True(result.transform.Find("grammar").gameObject.activeSelf);
        Assert.Equal(("1", "3"), (Text(result, "_answerText"), Text(result, "_answerTotalText")));
    }

    /// <summary>The grammar game of an organization's Solvitra lesson that names no mini-game type plays by the general rules (a time
    /// limit for the whole game): a miss keeps the question, and its block can be changed for the next try.</summary>
    [Fact]
    public void GrammarGameOfAnOrganizationsSolvitraLessonLetsAMissBeTriedAgain()
    {
        TestHost.Start();
        Player.Start("SentenceGame");
        Bundle("org_9_712", ("level", "1"), ("minigame_sentence_level1", Sentence("彼は走る") + "\n" + Sentence("彼女は走る")));
        Bundle("commontext_project", ("ChearToNumber", ""), ("FontValue_org_0", ""), RunOrRuns);
        var play = Selected(712, true, PlayData.MiniGameType.Non, WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE);
        play.IsSolvitraFlag = true;
        (play.MiniGameStart.limitTime, play.MiniGameStart.penaltySec) = (60, 5);
        using var server = new LocalServer(Replies(2, 1)).Map(ApiHost);
        Project.SentenceGame.GrammarButtonController game = null;
        Assert.True(TestHost.Until(() => Stands<Project.SentenceGame.SentenceGameStart>(s =>
            { SceneParts(); GameObject.Find("uGuiCanvas").AddComponent<SentenceDataManager>(); Set(s, "grammarPrefab", View("Prefabs/SentenceGame/grammarPrefab")); })
            && (game = Object.FindObjectOfType<Project.SentenceGame.GrammarButtonController>()) != null));
        var answer = game.transform.Find("answerButton").GetComponent<ToolSystem.Gfx.LayoutUGUIButton>();
        bool Main() => game.State == Project.SentenceGame.GrammarButtonController.SentenceGameStateBase.GameState.Main;
        Project.SentenceGame.GrammarWordPlaceRect block = null;
        string Shown() => block.GetSelectObject().GetComponentInChildren<Project.SentenceGame.GrammarWordPlace>().answerBlock.word;
        Assert.True(TestHost.Until(() => Main() && (block = game.GetComponentsInChildren<Project.SentenceGame.GrammarWordPlaceRect>().FirstOrDefault(b => !b.isDummy)) != null, 600));
        TestHost.Frames(2);   // the block is laid out
        Assert.Equal("run", Shown());
        string question = game.GetQuestionText().text;
        Click(answer);
        Assert.True(TestHost.Until(() => !Main()));
        Assert.True(TestHost.Until(Main, 600));
        // the same question: its block shows its next choice, "runs", which is right, and the other question comes
        Assert.Equal(question, game.GetQuestionText().text);
        NextChoice(block);
        Assert.True(TestHost.Until(() => Shown() == "runs"));
        Click(answer);
        Assert.True(TestHost.Until(() => game.GetQuestionText().text is "彼は走る" or "彼女は走る" && game.GetQuestionText().text != question, 600));
    }

    /// <summary>The WriteWordsGame scene's objects (its start component is the controller): the shipped screen's parts under the
    /// scene's root, each field of the controller pointing at the part of its name; the root's layout runtime, texture pack and voice.</summary>
    static void WriteWordsScene(Project.WriteWordsGame.WriteWordButtonController game)
    {
        SceneParts();
        foreach (var part in Object.Instantiate(View("Prefabs/WriteWordsGame/Screen")).transform.Cast<Transform>().ToArray())
            part.SetParent(game.transform, false);
        game.gameObject.AddComponent<ToolSystem.Gfx.LayoutUGUIRuntime>();
        game.gameObject.AddComponent<AudioSource>();
        Set(game, "m_texUVFilePack", ScenarioTests.NoTextures);
        PointAt(game, game.transform);
    }

    /// <summary>Writes a stroke on the pad with a finger, through the points given (pad pixels, 0..600 from the lower left).</summary>
    static void Write(RawImage pad, params Vector2[] points)
    {
        var trigger = pad.GetComponent<UnityEngine.EventSystems.EventTrigger>();
        UnityEngine.EventSystems.PointerEventData At(Vector2 p) => new(UnityEngine.EventSystems.EventSystem.current)
        { position = (Vector2)pad.transform.TransformPoint(p - new Vector2(300, 300)) + new Vector2(Screen.width, Screen.height) / 2 };
        trigger.OnPointerDown(At(points[0]));
        foreach (var p in points.Skip(1)) trigger.OnDrag(At(p));
        trigger.OnPointerUp(At(points[^1]));
    }

    [Fact]
    public void WriteWordsGameTakesALetterLikeTheSampleAndLetsAMissBeSkipped()
    {
        TestHost.Start();
        Player.Start("WriteWordsGame");
        CommonBundle();
        // the sample of l: a bar down the middle, on a clear ground
        var sample = new Texture2D(600, 600);
        sample.SetPixels32(Enumerable.Range(0, 600 * 600).Select(i => i % 600 is >= 270 and < 330 && i / 600 is >= 100 and < 500
            ? new Color32(255, 255, 255, 255) : new Color32(0, 0, 0, 0)).ToArray());
        Bundle("lwcmn_judgedata", ("small_l.png", sample.EncodeToPNG()));
        // two words of one letter; no model writing
        Bundle("org_9_721", ("writewords_param.csv", "0,0,0,0"), ("writewords_question.csv", "1,l,エル,l,,Write l.\n2,l,エル,l,,Write l."));
        var play = Selected(721, true, PlayData.MiniGameType.Non, WebApiManager.OrganizationLessonListResponse.ContentCase.WRITEWORDS);
        play.LPTMode = PlayData.LPT.Try;   // Try: the result shows the counts
        using var server = new LocalServer(Replies(2, 1)).Map(ApiHost);
        Project.WriteWordsGame.WriteWordButtonController game = null;
        Assert.True(TestHost.Until(() => Stands<Project.WriteWordsGame.WriteWordButtonController>(WriteWordsScene)
            && (game = Object.FindObjectOfType<Project.WriteWordsGame.WriteWordButtonController>()) != null));
        Assert.True(TouchToStart());
        var pad = game.transform.Find("paintImage").GetComponent<RawImage>();
        var judge = game.transform.Find("judgeBtn").GetComponent<ToolSystem.Gfx.LayoutUGUIButton>();
        var skip = game.transform.Find("skipBtn").GetComponent<ToolSystem.Gfx.LayoutUGUIButton>();

        // an l down the middle: like the sample, it may be judged
        Assert.True(TestHost.Until(() => skip.IsValidTouch));
        Write(pad, new Vector2(300, 100), new Vector2(300, 300), new Vector2(300, 500));
        // the pad is judged on a worker thread: frames are paced so that it keeps up
        Assert.True(SpeechTests.Paced(() => judge.IsValidTouch, 600, 5));
        Click(judge);
        // the next word: a line across is no l; it cannot be judged, only skipped
        Assert.True(TestHost.Until(() => !skip.IsValidTouch));
        // the word is read out (speech may be made on a worker thread), then the next one comes
        Assert.True(SpeechTests.Paced(() => skip.IsValidTouch, 900, 2));
        Write(pad, new Vector2(100, 300), new Vector2(300, 300), new Vector2(500, 300));
        Assert.False(SpeechTests.Paced(() => judge.IsValidTouch, 200, 5));
        Click(skip);

        Assert.True(TestHost.Until(() => server.Requests.Exists(r => r.Path == "/api/organization/writing_end"), 900));
        // a word was skipped: the end request's judgement (its fifth element) is 0
        Assert.Equal(0, (int)Newtonsoft.Json.Linq.JArray.Parse(server.Requests.Find(r => r.Path == "/api/organization/writing_end").Body)[4]);
        Assert.Equal(new[] { (1, false), (0, true) }, play.GameResult.orgPlayError.Select(r => (r.letswriteAnswerInfo[0].eval, r.letswriteAnswerInfo[0].skip)));
        var result = Result<Project.Result.GeneralResultControllerORG>("ResultORG");
        Assert.Equal("バッチリですね！\n英会話、ぜひ楽しんでください！", result.m_commentJp.text);
        Assert.Equal((2, 1), (result.m_questionNums[0].Number, result.m_correctNums[0].Number));   // two words, one skipped
    }

    /// <summary>A result scene started on the play data that a lesson left: its result view once it shows.</summary>
    static T Shown<T>(string scene, Action<PlayData> lesson) where T : Component
    {
        TestHost.Start();
        Player.Start(scene);
        CommonBundle();
        lesson(PlayData.Instance);
        return Result<T>(scene);
    }

    [Fact]
    public void ResultScenesShowTheGradesCommentAndCountsThatALessonLeft()
    {
        // an organization's picture lesson (Say It, quiz): the grade table and its comment
        var picture = Shown<Project.Result.GeneralResultControllerORG>("ResultORG", play =>
        {
            play.isOrganization = true;
            play.PlayGameInfo.isOrgCase = WebApiManager.OrganizationLessonListResponse.ContentCase.PICTURE;
            play.SelectedSayItMode = PlayData.SayItMode.Quiz;
            play.StudyEnd = new StudyEnd { middleItemName = "Fruit", questionsNum = 5, correctNum = 3, pronunciationEval = 3, impressionEval = 3, fluencyEval = 4, talkEval = 3, judgement = 2 };
        });
        Assert.Equal(("PICTURE", "Fruit", "その調子です！\nさらなるレベルアップを目指しましょう！", 5, 3),
            (picture.m_middleNameText.text, picture.m_smallNameText.text, picture.m_commentJp.text, picture.m_questionNums[0].Number, picture.m_correctNums[0].Number));

        // a role play with the other side (OPPT): the right answers of the questions asked
        var oppt = Shown<Project.Result.OpptResultController>("Result", play =>
        {
            play.SelectedCategory = PlayData.Category.Training;
            play.SelectedTrainingType = PlayData.TrainingType.RolePlay;
            play.SelectedRolePlayType = PlayData.RolePlayType.OPPT;
            play.GameResult.questionList.AddRange(new[] { "Where is it?", "Who is he?" });
            play.GameResult.answerList.AddRange(new[] { new[] { 1 }, new[] { 0 } });
        });
        Assert.Equal("正解数：1/2", Text(oppt, "opptAnswer"));
        Assert.Equal(2, oppt.transform.Find("m_scrollRect/content").childCount);
    }

    /// <summary>Taps the result's button that leaves: the scene given loads (its own start is another job's).</summary>
    static void Leaves(Component button, string scene = "Home")
    {
        Click(button);
        Assert.True(TestHost.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == scene, 600));
    }

    static int Number(Component view) => view.GetComponent<ToolSystem.Gfx.LayoutUGUINumber>().Number;

    [Fact]
    public void ResultScenesGoThroughNextToTheirRewardsOrAnswersAndLeave()
    {
        string log = TestHost.Log(() =>
        {
            // a quest: its name and the comment on its grades; Next shows its reward and fills the gauge of an early level
            // (maxima under 50) up to the level-up, then back to the quest list
            var quest = Shown<Project.Result.GeneralResultController>("Result", play =>
            {
                play.PlayGameInfo.category = PlayData.Category.Quest;
                play.PlayGameInfo.bkExpMax = 30;
                play.StudyEnd = new StudyEnd { middleItemName = "At the shop", pronunciationEval = 1, impressionEval = 1, fluencyEval = 1, talkEval = 2, judgement = 2,
                    getExp = 20, reward = new Reward { itemType = 1, pointType = 1, pointNum = 100 },
                    isLevelUp = 1, levelUpReward = new LevelUpReward { baseLevel = 1, updateLevel = 2 }, userInfo = new ResponseUserInfo { nowExp = 10, maxExp = 40 } };
            });
            Assert.Equal(("At the shop", "バッチリですね！\n英会話、ぜひ楽しんでください！"), (quest.m_middleNameText.text, quest.m_commentJp.text));
            TestHost.Frames(150);
            Click(quest.m_nextButton);
            Assert.True(TestHost.Until(() => Number(quest.m_rewardCount) == 100 && Number(quest.m_expCount) == 20, 300));
            PopupM_Controller levelUp = null;
            Assert.True(TestHost.Until(() => (levelUp = Object.FindObjectOfType<PopupM_Controller>()) != null, 300));
            Scenes.Tap(levelUp.m_buttonOK);
            TestHost.Frames(150);
            Leaves(quest.m_questTopButton);

            // a guild quest
            var guild = Shown<Project.Result.GuildResultController>("Result", play =>
            {
                play.isPlayGuildQuest = true;
                play.GuildQuestEnd = new GuildQuestEnd { questName = "Team talk", pronunciationEval = 1, impressionEval = 1, fluencyEval = 1, talkEval = 2, judgement = 2,
                    reward = new Reward { itemType = 1, pointType = 1, pointNum = 30 } };
            });
            Assert.True(TestHost.Until(() => guild.m_nextButton.View.enabled, 300));
            Click(guild.m_nextButton);
            Assert.True(TestHost.Until(() => Number(guild.m_rewardCount) == 30, 300));
            TestHost.Frames(60);
            Leaves(guild.m_guildTopButton);

            // an organization's lightning game: Next lists the answers, each with its model voice
            var org = Shown<Project.Result.GeneralResultControllerORG>("ResultORG", play =>
            {
                play.isOrganization = true;
                play.PlayGameInfo.isOrgCase = WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING;
                play.StudyEnd = new StudyEnd { middleItemName = "Fruit", questionsNum = 2, correctNum = 1, judgement = 2 };
                play.isOrganizationLessonLists = null;   // every lesson done
                play.GameResult.orgPlayError.AddRange(new[] {
                    new OrgPlayError { isNo = 1, crrect = true, isString = "りんご", answerEn = "apple", VoiceText = "apple", time = 1, realTime = 1 },
                    new OrgPlayError { isNo = 2, crrect = false, isString = "バナナ", answerEn = "banana", VoiceText = "banana", time = 3, realTime = 3 } });
            });
            TestHost.Frames(150);
            Click(org.m_nextButton);
            Assert.True(TestHost.Until(() => org.scrollContent.GetComponentsInChildren<ToolSystem.Gfx.LayoutUGUIButton>().Length == 2, 300));
            Scenes.Tap(org.m_retryButton);   // no lesson to open again: the buttons stay free
            TestHost.Frames(5);
            Leaves(org.m_trainingTopButton, "StudyHome");   // an organization user's home
        });
        Assert.DoesNotContain("[Exception]", log);
    }

    /// <summary>The result scene stands with its view (T), as the game's end loaded it.</summary>
    internal static T Result<T>(string scene) where T : Component
    {
        Assert.True(TestHost.Until(() => (scene == "Result" ? Stands<Project.Result.ResultStart>(s => SceneParts()) : Stands<Project.Result.ResultStartORG>(s => SceneParts()))
            && Settled(scene) && Object.FindObjectOfType<T>() != null, 600));
        TestHost.Frames(5);   // its first screen is filled over its first frames
        return Object.FindObjectOfType<T>();
    }
}
