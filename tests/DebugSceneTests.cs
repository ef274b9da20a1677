/*
 * Opens each debug scene or overlay, gives its start component the screen or prefabs it expects,
 * presses its buttons, and checks PlayData, the texts shown and, where a server answers, the
 * requests a LocalServer recorded. Started passes Screen to Stands as the action on the component.
 * Screen instantiates the scene's screen prefab under uGuiCanvas/Main, and PointAt binds the
 * component's fields to that clone's children. Field reads private fields by reflection, so the
 * tests can reach buttons and texts the components do not expose. The outer class derives from
 * FreshDevice. The nested WithTheSpeechService class starts the shared host instead and resets its
 * speech settings in Dispose.
 */
using System;
using System.Linq;
using System.Reflection;
using Project.Common;
using Project.DebugScene;
using StubHost;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Scenes;
using Object = UnityEngine.Object;

/// <summary>The debug scenes from their start components, and the debug overlays that their scenes' buttons and switches open.</summary>
/// <remarks>The debug screens change saved settings: each test runs on a fresh device.</remarks>
public class DebugSceneTests : FreshDevice
{
    /// <summary>The scene's screen (Prefabs/&lt;scene&gt;/Screen) under Main; each field of the start component points at the child of its name
    /// (an array at that child's children); a child that is no field is a scene object that the code finds by its path.</summary>
    static GameObject Screen(Component start, string scene)
    {
        // Main is found by path, so it must exist when Stands calls this. If it is missing, Find
        // returns null and the transform access throws.
        var screen = Object.Instantiate(View($"Prefabs/{scene}/Screen"), GameObject.Find("uGuiCanvas/Main").transform);
        // Binding runs after instantiation so the fields point at the clone's children, not at the
        // prefab asset's.
        PointAt(start, screen.transform);
        return screen;
    }

    /// <summary>Starts the scene with its screen; once its Start ran, its start component.</summary>
    static T Started<T>(string scene) where T : Component
    {
        Player.Start(scene);
        // The wait ends as soon as Stands reports the component with its screen bound, within a
        // limit of 5.
        Assert.True(TestHost.Until(() => Stands<T>(s => Screen(s, scene)), 5));
        // Two more frames give the component's Start its turn before it is returned.
        TestHost.Frames(2);
        // Returns the first instance found, so a scene is expected to hold one component of type
        // T.
        return Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// A wrong field name makes GetField return null, so GetValue throws a NullReferenceException.
    /// A wrong T throws an InvalidCastException.
    /// </summary>
    static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

    /// <summary>
    /// Single throws when no button, or more than one, has the name, so it also checks that the
    /// name is unique on screen.
    /// </summary>
    static Button Named(string name) => Object.FindObjectsOfType<Button>().Single(b => b.name == name);

    /// <summary>A button of a screen built in code, by its label.</summary>
    static Button Labelled(string label) => Object.FindObjectsOfType<Button>().Single(b => b.GetComponentInChildren<Text>()?.text == label);

    /// <summary>The scene's canvas, for the screens that the start component builds on it.</summary>
    static Canvas SceneCanvas() => GameObject.Find("uGuiCanvas").GetComponent<Canvas>();

    [Fact]
    public void TitlesDebugButtonOpensTheMenuWithItsInputsAndItsRebootGoesToBoot()
    {
        string log = TestHost.Log(() =>
        {
            Player.Start("Title");
            // The Debug button's path is part of the condition because the click below looks it up
            // again by that same path.
            Assert.True(TestHost.Until(() => StartTests.TitleSceneStands() && Settled("Title") && GameObject.Find("uGuiCanvas/Filter/LetterBox/Debug") != null, 300));
            // Set before the menu opens, so the menu's login field shows it. The InputField
            // assertion below reads it back.
            PlayData.Instance.LoginId = "L-42";
            Click(GameObject.Find("uGuiCanvas/Filter/LetterBox/Debug").GetComponent<Button>());
            Assert.True(TestHost.Until(() => Stands<DebugMenuTitleStart>(s =>
            {
                // isCanvas is given the canvas that holds Main.
                s.isCanvas = GameObject.Find("uGuiCanvas/Main").transform.parent.GetComponent<Canvas>();
                // one dialog a message, in the messages' order (the Android and iOS entries share one)
                Set(s, "m_objPurchaseSupportDialogs", new[] { "PurchaseCheck", "NotExpireDialog", "PurchaseCheck", "NotExpireDialog", "PurchaseCancel", "PurchaseOrg",
                    "SubscribedAccountErrorDialog", "SubscribedAccountErrorDialog", "PurchaseNoContract", "PurchaseNoContract" }
                    .Select(d => View("Prefabs/DebugMenuTitle/m_objPurchaseSupportDialogs/" + d)).ToList());
            }) && Settled("DebugMenuTitle"), 300));
            TestHost.Frames(2);

            Assert.Equal("L-42", Object.FindObjectOfType<InputField>().text);
            var dialogs = Object.FindObjectOfType<Dropdown>();
            // Ten options, one per message. The caption shows the first, which is selected by
            // default.
            Assert.Equal(10, dialogs.options.Count);
            Assert.Equal("契約中(Android)", dialogs.captionText.text);
            Click(Named("dbgSkipVoice"));
            // The flag is checked straight after the click, with no frame in between.
            Assert.True(PlayData.Instance.isDebugEnableTouchToSkipVoice);

            // A purchase-support dialog forced open: the unpaid one, with its text; OK closes it.
            dialogs.value = 8;
            // Value 8 is the ninth entry, and entries 8 and 9 of the dialog list set above are
            // both PurchaseNoContract. That is why that dialog is looked for.
            Click(Named("PurchaseDialogOpen"));
            // Fifteen frames let the dialog appear before it is looked up.
            TestHost.Frames(15);
            var unpaid = Object.FindObjectOfType<Project.Title.PurchaseNoContract>();
            // Opening the dialog this way leaves isIAP false.
            Assert.False(PlayData.Instance.isIAP);
            Assert.Equal(Resources.Load<TextAsset>("PurchaseCheck/NoContractDialogText").text, unpaid.m_explain1Text.text);
            Tap(unpaid.m_buttonOK);
            // unpaid compares equal to null once the dialog's object is destroyed.
            Assert.True(TestHost.Until(() => unpaid == null, 30));

            Click(Named("reboot"));
            // Reboot loads Boot, which is checked through the active scene's name.
            Assert.True(TestHost.Until(() => SceneManager.GetActiveScene().name == "Boot", 300));
        });
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void AnAdminCheatUpdatesPlayDataAndARefusedOneShowsTheServersMessage()
    {
        // The counter n serves the replies in order, one per request, so the first cheat succeeds
        // and the second is refused with its message. The first reply's 12, 10500, 200 and 3 come
        // back as the level, material, money and nice values checked below.
        string[] replies = { "[0,[12,5,20,0,30,100,[0,10500,200,3]]]", "[-10000,\"Unknown command\"]" };
        int n = 0;
        // Disposed only at the end of the method, after its Requests have been checked.
        using var server = new LocalServer(r => (200, replies[n++])).Map("api.learning-service.example");
        string log = TestHost.Log(() =>
        {
            var admin = Started<AdminCommandManager>("AdminCommand");
            var result = Field<Text>(admin, "m_resultText");

            Click(Field<Button>(admin, "m_howToPlayButton"));   // done on the device; the buttons take the next command
            // The how-to-play reset sends nothing. Only the next two buttons reach the server, as
            // the request check at the end shows.
            Assert.True(TestHost.Until(() => result.text == "「遊び方の表示をリセット」\nに成功しました。"));
            Click(Field<Button>(admin, "m_addMaterialButton"));
            // Waits for the text to mention material, then compares the whole message.
            Assert.True(TestHost.Until(() => result.text.Contains("素材")));
            Assert.Equal("「素材ポイント加算」\nに成功しました。", result.text);
            Assert.Equal((12, 10500, 200, 3), (PlayData.Instance.isLevel, PlayData.Instance.isMaterial, PlayData.Instance.isMoney, PlayData.Instance.isNice));

            var levelUp = Field<Button>(admin, "m_levelUpButton");
            Assert.True(TestHost.Until(() => levelUp.interactable));   // the buttons wait while a command is under way
            Click(levelUp);
            // A refused command shows the server's message as it arrived.
            Assert.True(TestHost.Until(() => result.text == "Unknown command"));
        });
        // Each request body is a JSON array holding one command string. The how-to-play reset has
        // no entry here.
        Assert.Equal(new[] { "[\"addp 1 10000\"]", "[\"lvup 1\"]" }, server.Requests.Select(r => r.Body));
        Assert.All(server.Requests, r => Assert.Equal("/api/admincmd/cheat", r.Path));
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void AChosenMessageShowsInTheSamplePopup()
    {
        string log = TestHost.Log(() =>
        {
            var test = Started<MessageTestManager>("MessageTest");
            var messages = Field<Dropdown>(test, "m_dropDown");
            // captionText stays empty until a message is chosen.
            Assert.Equal("", messages.captionText.text);   // nothing chosen yet

            // Entry 7 is chosen before the click, and the popup is expected to show its message,
            // 404 Not Found.
            messages.value = 7;
            Click(Field<Button>(test, "m_samplePopupButton"));
            Assert.Equal("404 Not Found.", HomePagesTests.PopupMessage());
            HomePagesTests.ClosePopup();
        });
        Assert.DoesNotContain("[Exception]", log);
    }

    /// <summary>DebugMenu with its screen; once its Start ran, a tap on the named button.</summary>
    static void Menu(string button) => Click(Field<Button>(Started<DebugMenuManager>("DebugMenu"), button));

    [Fact]
    public void TheDebugMenuOpensTheDebugGameDebugAndBrinenexScenes()
    {
        string log = TestHost.Log(() =>
        {
            // Each Menu call starts DebugMenu again, so every button is pressed on a newly started
            // menu.
            Menu("m_debugButton");
            Assert.True(TestHost.Until(() => Stands<DebugStart>() && Settled("Debug"), 300));
            Menu("m_debugGameButton");
            // GameDebug's word rect prefab is set in the Stands action, before its Start runs.
            Assert.True(TestHost.Until(() => Stands<GameDebugManager>(s => Set(s, "wordRectPrefab", View("Prefabs/GameDebug/wordRectPrefab"))) && Settled("GameDebug"), 300));
            TestHost.Frames(2);
            Assert.Equal(1, GameObject.Find("uGuiCanvas/Main").transform.childCount);   // the word rect
            Menu("m_brinenexDebugButton");
            Assert.True(TestHost.Until(() => Stands<BrinenexDebugManager>() && Settled("BrinenexDebug"), 300));
        });
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void TheSentenceGamesResultOpensItsStatisticsFromItsDebugButton()
    {
        using var forgotten = MiniGameTests.Forgotten();
        string log = TestHost.Log(() =>
        {
            Player.Start("Result");
            CommonBundle();
            // One statistics entry gives the debug view a question to list. Its question text is
            // what the check below looks for.
            MiniGameTests.Selected(601, false, PlayData.MiniGameType.Sentence, default).statisticsList.Add(new Statistics { question = "He runs.", missCount = 1, answerTime = 2f, score = 80 });
            MiniGameTests.Result<Project.Result.MiniGameResultController>("Result");
            // The debug button sits under the result's LetterBox, which exists only once Result
            // has set up the scene.
            Click(GameObject.Find("uGuiCanvas/Main/LetterBox/ResultDebug").GetComponent<Button>());
            TestHost.Frames(2);
            var statistics = Object.FindObjectOfType<DebugMiniGameResult>();
            // Only the first Text under the view is checked.
            Assert.Contains("問題文: He runs.", statistics.GetComponentsInChildren<Text>().First().text);
        });
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void SayItSelectListsTheCachedPacksAndStartsNothingWithoutAQuestion()
    {
        string log = TestHost.Log(() =>
        {
            // One pack, 131101, is made available as a bundle holding a one-line CSV, so the pack
            // dropdown shows that name.
            Bundle("sayit_131101", ("Assets/Project/Data/AssetBundle/SayIt/131101/1/sayit.csv", "\"1\",\"\",\"りんご\",\"apple\""));
            var select = Started<TestSayItSelect>("SayItSelect");
            Assert.Equal("131101", Field<Dropdown>(select, "m_packDropDown").captionText.text);

            // No question added: nothing to start.
            Click(Field<Button>(select, "m_startButton"));
            // Fifteen frames let the popup appear before it is looked up.
            TestHost.Frames(15);
            var popup = Object.FindObjectOfType<PopupS_Controller>();
            // The message may be on any Text under the popup.
            Assert.Contains(popup.GetComponentsInChildren<Text>(), t => t.text == "問題を追加してください");
            Tap(popup.m_buttonOK);
            Assert.True(TestHost.Until(() => popup == null, 30));
            Click(Field<Button>(select, "m_backButton"));
            // Back returns to the Debug scene.
            Assert.True(TestHost.Until(() => Stands<DebugStart>() && Settled("Debug"), 300));
        });
        Assert.DoesNotContain("[Exception]", log);
    }

    /// <summary>A Julius test screen: the engine initialised, started and stopped, and the parameters of its field taken.</summary>
    static void JuliusTest<T>(string scene, Action<T> canvas) where T : Component
    {
        // The bundle is loaded before the scene starts.
        JuliusBundle();
        Player.Start(scene);
        Assert.True(TestHost.Until(() => Stands(canvas), 5));
        TestHost.Frames(2);
        Click(Labelled("Julius 初期化"));
        // Initialising leaves the status at Initialize. Starting moves it off Initialize, and
        // stopping reaches End only after a wait, hence the Paced check.
        Assert.Equal(JuliusManager.Status.Initialize, JuliusManager.GetStatus());
        Click(Labelled("認識開始"));
        Assert.NotEqual(JuliusManager.Status.Initialize, JuliusManager.GetStatus());
        Click(Labelled("認識停止"));
        Assert.True(SpeechTests.Paced(() => JuliusManager.GetStatus() == JuliusManager.Status.End));
        // The label ends in a full-width space, and Labelled needs the exact text.
        Click(Labelled("パラメータを上記デバックを有効にする　"));
        Assert.True(JuliusManager.Instance.isDebug);
        JuliusManager.Instance.Exit();
        // Exit and Clear run before the second JuliusTest call, which initialises the engine
        // again.
        JuliusManager.Instance.Clear();
    }

    [Fact]
    public void TheJuliusTestScreensInitialiseStartAndStopTheEngineAndTakeItsParameters()
    {
        string log = TestHost.Log(() =>
        {
            // Both namespaces have a JuliusTestStart, and each is given its scene's canvas before
            // its Start.
            JuliusTest<Project.JuliusTest.JuliusTestStart>("JuliusTest", s => s.isCanvas = SceneCanvas());
            JuliusTest<Project.JuliusTestSayIt.JuliusTestStart>("JuliusTestSayIt", s => s.isCanvas = SceneCanvas());
        });
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void VoiceTextTestAndDebugIAPOfferNothingUnpaid()
    {
        string log = TestHost.Log(() =>
        {
            Player.Start("VoiceTextTest");
            Assert.True(TestHost.Until(() => Stands<VoiceTextTestStart>(s => s.isCanvas = SceneCanvas()), 5));
            TestHost.Frames(2);
            // No voice text UI is built, and the canvas keeps only Main.
            Assert.Null(Object.FindObjectOfType<VoiceTextTestStart>().voiceTextUI);
            Assert.Equal(1, GameObject.Find("uGuiCanvas").transform.childCount);   // only Main
            Player.Start("DebugIAP");
            Assert.True(TestHost.Until(() => Stands<Project.DebugIAP.DebugIAP>(s => s.isCanvas = SceneCanvas()), 5));
            TestHost.Frames(2);
            Assert.Equal(1, GameObject.Find("uGuiCanvas").transform.childCount);
        });
        // isVoiceText is still false after both scenes have run.
        Assert.False(PlayData.Instance.isVoiceText);
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void QRCodeTestReadsTheCamerasCode()
    {
        // Camera writes a QR picture and points Settings.WebCamImage at it. The finally block
        // clears it even when an assertion fails, so later tests see no camera image.
        DeviceTests.Camera("valtavo///T0001");
        try
        {
            string log = TestHost.Log(() =>
            {
                Player.Start("QRCodeTest");
                Assert.True(TestHost.Until(() => Stands<QRCodeTest>(s => Screen(s, "QRCodeTest")), 5));
                PopupS_Controller popup = null;
                // popup is captured inside the condition, so it holds the popup once the wait
                // succeeds.
                Assert.True(SpeechTests.Paced(() => (popup = Object.FindObjectOfType<PopupS_Controller>()) != null, 300));
                TestHost.Frames(15);
                // The success text carries the code that was read.
                Assert.Contains(popup.GetComponentsInChildren<Text>(), t => t.text == "読み込みに成功しました！\n(valtavo///T0001)");
                Assert.Equal("デバイスの数：1", Field<Text>(Object.FindObjectOfType<QRCodeTest>(), "m_deviceText").text);
            });
            Assert.DoesNotContain("[Exception]", log);
        }
        finally { Settings.WebCamImage = null; }
    }

    [Fact]
    public void Live2DAndVoiceTextListsTheFacesAndMotionsAndTakesTheChosenOnes()
    {
        string log = TestHost.Log(() =>
        {
            CommonBundle();
            Player.Start("Live2DAndVoiceText");
            Assert.True(TestHost.Until(() => Stands<Live2DTestManager>(s =>
                Screen(s, "Live2DAndVoiceText").transform.Find("GameObject").SetParent(GameObject.Find("uGuiCanvas").transform, false)), 5));
            TestHost.Frames(2);
            var faces = GameObject.Find("uGuiCanvas/GameObject/FaceView/Viewport/Content").GetComponentsInChildren<NodeButtonManager>();
            var motions = GameObject.Find("uGuiCanvas/GameObject/MotionView/Viewport/Content").GetComponentsInChildren<NodeButtonManager>();
            // 9 faces and 22 motions are listed.
            Assert.Equal((9, 22), (faces.Length, motions.Length));
            // Index 2 and index 3 are the third face and the fourth motion, shown as F03 and M04.
            Click(faces[2].GetComponent<Button>());
            Click(motions[3].GetComponent<Button>());
            Assert.Equal(("F03", "M04"), (GameObject.Find("uGuiCanvas/GameObject/FaceText").GetComponent<Text>().text, GameObject.Find("uGuiCanvas/GameObject/MotionText").GetComponent<Text>().text));
        });
        Assert.DoesNotContain("[Exception]", log);
    }

    /// <summary>The tools that use the speech service run on the shared device, as the talk tests do: the service keeps the cache
    /// folder it first saw for the rest of the run.</summary>
    public class WithTheSpeechService : IDisposable
    {
        public WithTheSpeechService() => TestHost.Start();

        /// <summary>
        /// Clears the heard answer and the paid-account flag, so later tests on the shared device
        /// start without them.
        /// </summary>
        public void Dispose()
        {
            Settings.JuliusHeard = null;
            PlayData.Instance.IsPaidAccount = false;
        }

        [Fact]
        public void DebugAzureTTSSynthesisesALine()
        {
            string log = TestHost.Log(() =>
            {
                TalkTests.Bundles();
                TalkTests.SignedIn();
                var tts = Started<DebugAzureTTS>("DebugAzureTTS");
                Field<InputField>(tts, "_inputField").text = "Hello there.";
                (Field<InputField>(tts, "_rateInputField").text, Field<InputField>(tts, "_pitchInputField").text) = ("0", "0");
                Click(Field<Button>(tts, "_make"));
                var dialog = Field<Text>(tts, "_dialogText");
                // While synthesis runs the dialog shows 音声合成中. Waiting for any other text and then
                // checking for 音声合成完了 also catches a failure message.
                Assert.True(SpeechTests.Paced(() => dialog.text != "音声合成中", 600));
                Assert.Equal("音声合成完了", dialog.text);
            });
            Assert.DoesNotContain("[Exception]", log);
        }

        [Fact]
        public void TheQuestsDebugButtonsOpenTheScoreAndVoiceLevelEditorsAndItsSwitchesShowTheLogs()
        {
            // Every transcription request gets the same answer, which later shows in WhisperLog.
            using var transcribe = new LocalServer(r => (200, "{\"text\":\"I am fine.\"}")).Map("transcribe-resource.example");
            string log = TestHost.Log(() =>
            {
                // isDebugEvalEdit is turned on before the quest below is loaded.
                Menu("m_evalEditButton");
                Assert.True(PlayData.Instance.isDebugEvalEdit);

                // A quest of a signed-in user with the speech service, answered by Julius and Whisper.
                TalkTests.Bundles();
                ScenarioTests.JuliusBundle();
                // Each "Sentence;Ralph entry becomes a character entry for Emmy followed by Emmy's
                // sentence, so the scenario has a line spoken by Emmy.
                ScenarioTests.Scenario("sc_", "Scenario", ScenarioTests.Script.Replace("\"Sentence;Ralph", "\"Char;Emmy;F01W01;In;;Center;0\",\"Sentence;Emmy"));
                ScenarioTests.Player(PlayData.Category.Quest, PlayData.TrainingType.Non, 901);
                TalkTests.SignedIn();
                (PlayData.Instance.IsWhisperAccount, PlayData.Instance.IsUseWhisper) = (true, true);   // the login's isWhisper
                Settings.JuliusHeard = "I am fine";
                SceneChanger.LoadScene(SceneChanger.Scene.Quest, SceneChanger.TransType.Base);
                Transform letterBox = null;
                Assert.True(TestHost.Until(() => Stands<ScenarioManager>(s =>
                {
                    ScenarioTests.OnCanvas(s);
                    Set(s, "m_mainPrefab", View("Prefabs/Story/m_mainPrefab"));
                    Set(s, "m_titleTexUVFilePack", ScenarioTests.NoTextures);
                }) && (letterBox = Object.FindObjectOfType<ScenarioManager>().transform.Find("Main/LetterBox"))?.Find("VoiceCacheDebugButton") != null, 300));
                // Each switch shows its log. VoiceCacheLog is checked straight away, while the
                // other two logs need the services to answer, hence the paced waits.
                foreach (var name in new[] { "WhisperDebugButton", "AzureTTSDebugButton", "VoiceCacheDebugButton" })
                    Click(letterBox.Find(name).GetComponent<Button>());
                Assert.NotNull(letterBox.Find("VoiceCacheLog"));
                Assert.True(SpeechTests.Paced(() => letterBox.Find("AzureTTSLog") != null, 600));   // Emmy's line, made by the speech service
                // The Whisper log gets the longest limit, 1500.
                Assert.True(SpeechTests.Paced(() => letterBox.Find("WhisperLog") != null, 1500));
                Assert.Contains("I am fine.", letterBox.Find("WhisperLog/Text").GetComponent<Text>().text);

                Click(letterBox.Find("ScenarioDebugButton").GetComponent<Button>());
                TestHost.Frames(2);
                var score = Object.FindObjectOfType<DebugScore>();
                var pronunciation = score.transform.Find("Pronunciation").GetComponent<Slider>();
                // The slider shows 100 at first. Setting it to 0.555 stores 0.55 in
                // DebugPronunciation, and fluency keeps 1.
                Assert.Equal("100", pronunciation.transform.Find("ValueText").GetComponent<Text>().text);
                pronunciation.value = 0.555f;
                Assert.Equal((0.55f, 1f), (PlayData.Instance.DebugPronunciation, PlayData.Instance.DebugFluency));
                Click(score.transform.Find("Close").GetComponent<Button>());

                Click(letterBox.Find("JuliusVoiceLevelDebugButton").GetComponent<Button>());
                TestHost.Frames(2);
                var level = Object.FindObjectOfType<DebugJuliusVoiceLevelEdit>();
                level.transform.Find("LV").GetComponent<InputField>().text = "500";
                // Typing 500 updates DebugJuliusSoundLv at once, with no frame or confirm step.
                Assert.Equal(500, PlayData.Instance.DebugJuliusSoundLv);
                Click(level.transform.Find("Close").GetComponent<Button>());
                TestHost.Frames(2);
                // Both editors have been destroyed by their Close buttons.
                Assert.True(score == null && level == null);
            });
            Assert.DoesNotContain("[Exception]", log);
        }
    }
}
