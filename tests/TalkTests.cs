using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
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
using Object = UnityEngine.Object;

/// <summary>The talk jobs from their start components: AI conversation (both), speaking training (both) and Say It.</summary>
public class TalkTests : IDisposable
{
    const string ApiHost = "api.learning-service.example";
    const string Key = "0123456789abcdef", Iv = "fedcba9876543210";

    public TalkTests() => TestHost.Start();

    /// <summary>The learner's voice, the mic mode, the account and the lesson's play data are this test's only.</summary>
    public void Dispose()
    {
        (Settings.JuliusHeard, Settings.MicrophoneWav) = (null, null);
        PlayData.Instance.IsPaidAccount = false;
        PlayData.Instance.isVoiceRecognitionSwitchingEnabled = true;   // the saved mic mode's default
        PlayData.Instance.InitOrganization();
    }

    /// <summary>The server's bundles as a finished download leaves them: the speech engine's files, the common texts (characters,
    /// speech keys and voices), the teacher's Live2D model, and the lesson's own.</summary>
    internal static void Bundles(params (string name, (string path, string text)[] files)[] lesson)
    {
        JuliusBundle();
        string aes = "{\"key\":\"" + Key + "\",\"iv\":\"" + Iv + "\"}";
        Bundle("commontext_project", ("ChearToNumber", "Emmy,emmy\nEmmyTeacher,emmy"), ("azuretts_key_aes", aes), ("azure_chatgpt_key_aes", aes),
            ("azure_transcription_key_aes", aes), ("azuretts_rate", ""),
            ("voiceparams_azure", "{\"Emmy\":{\"voiceid\":\"en-US-EmmaNeural\",\"pitch\":\"0\",\"rate\":\"0\"}}"));
        // The model: its mouth speaks through its audio source; its controller's states are the motions it plays.
        Bundle("ch_emmy", ("Assets/Chara/Emmy.prefab",
            "{\"name\":\"Emmy\",\"components\":[{\"$type\":\"Live2D.Cubism.Core.CubismModel\"},{\"$type\":\"UnityEngine.AudioSource\"}," +
            "{\"$type\":\"Live2D.Cubism.Framework.MouthMovement.CubismAudioMouthInput\",\"AudioInput\":{\"ref\":\"\"}},{\"$type\":\"UnityEngine.Animator\"}]}"));
        foreach (var (name, files) in lesson) Bundle(name, files);
        AzureSpeechServiceManager.SetSetting();   // as the lesson's start does
    }

    /// <summary>Signed in to an account with the speech service: its AI keys sealed with the common texts' AES pair.</summary>
    internal static void SignedIn()
    {
        using var aes = Aes.Create();
        var plain = Encoding.UTF8.GetBytes("sk-test");
        string sealedKey = Convert.ToBase64String(aes.CreateEncryptor(Encoding.UTF8.GetBytes(Key), Encoding.UTF8.GetBytes(Iv)).TransformFinalBlock(plain, 0, plain.Length));
        PlayData.Instance.accountLoginResponseData = new WebApiManager.AccountLoginResponse
        { azureTTSApiKey = sealedKey, encryptedAzureOpenApiKey = sealedKey, encryptedAzureApiKey = sealedKey, isAzureTTS = true };
        PlayData.Instance.IsPaidAccount = true;
    }

    /// <summary>The game's server: the end request named answers with reply, anything else with success.</summary>
    static LocalServer GameServer(string end, string reply) => new LocalServer(r => (200, r.Path.EndsWith(end) ? reply : "[0]")).Map(ApiHost);

    /// <summary>Starts the scene; once its start component stands, its canvas gets Main (and a LetterBox under the scene canvas's Main)
    /// and the component the fields the scene file gives it.</summary>
    static void Scene<T>(string scene, Action<T> fields = null) where T : Component
    {
        Player.Start(scene);
        Assert.True(TestHost.Until(() => Stands<T>(s =>
        {
            new GameObject("Main").transform.SetParent(s.transform, false);
            new GameObject("LetterBox").transform.SetParent(GameObject.Find("uGuiCanvas/Main").transform, false);
            fields?.Invoke(s);
        })));
    }

    static bool Loaded(string scene, int frames = 3000) => SpeechTests.Paced(() => SceneManager.GetActiveScene().name == scene, frames);

    /// <summary>The learner says "I like apples": a second of sound in the microphone, the sentence the speech engine hears.</summary>
    static void Voice()
    {
        string wav = Path.Combine(Settings.CachePath, "voice.wav");
        File.WriteAllBytes(wav, SpeechTests.Wave(Enumerable.Repeat((short)4000, 16000).ToArray(), 16000));
        Settings.MicrophoneWav = wav;
        Settings.JuliusHeard = "I like apples";
    }

    const string Opening = "Hi! What fruit do you like?";

    /// <summary>An organization's AI conversation of one learner turn: its prompt bundle, the background, the account, the voice;
    /// the chat host (the opening, then the answer to the learner) and the transcription host.</summary>
    static (LocalServer chat, LocalServer transcribe) AiConversation(string transcribeHost, bool firstTranscriptionFails)
    {
        SpeechTests.Content(("bg_0044", new (string, object)[] { ("Assets/Bg/0044.png", new Texture2D(4, 4).EncodeToPNG()) }));
        Bundles(("org_9_77", new[] { ("prompt",
            "{\n\"first\": {\n\"prompt\": \"You are a teacher.\",\n\"last_question\": \"Bye?\"\n},\n" +
            "\"second\": {\n\"prompt\": \"Wrap up.\",\n\"max_count\": \"1\"\n},\n\"temperature\": 0.5\n}") }));
        SignedIn();
        Voice();
        var play = PlayData.Instance;
        play.isOrganization = true;
        play.isTeachingMaterialsID = 9;
        play.isContentID = 77;
        play.PlayGameInfo.isOrgCase = WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK;
        play.isVoiceRecognitionSwitchingEnabled = true;
        play.m_playCharacterID = 2;
        string Reply(string text) => "{\"choices\":[{\"index\":0,\"message\":{\"role\":\"assistant\",\"content\":\"" + text + "\"}}]}";
        int chats = 0, transcriptions = 0;
        var chat = new LocalServer(r => (200, Reply(chats++ == 0 ? Opening : "Apples are great."))).Map("assistant-openai.example");
        var transcribe = new LocalServer(r => transcriptions++ == 0 && firstTranscriptionFails ? (500, "") : (200, "{\"text\":\"I like apples.\"}")).Map(transcribeHost);
        return (chat, transcribe);
    }

    [Fact]
    public void AiConversationTalksWithTheChatHostUntilItsEndIsSent()
    {
        var (chat, transcribe) = AiConversation("api.openai.com", true);
        using var game = GameServer("/chatgpt_end", "[0]");
        using (chat) using (transcribe)
        {
            Scene<AITalkMainController>("AITalk", s => Set(s, "m_mainPrefab", View("Prefabs/AITalk/m_mainPrefab")));
            // The opening line is shown and the teacher says it.
            Assert.True(SpeechTests.Paced(() => GameObject.Find("AITalk/Main/m_mainPrefab(Clone)/upperTalkTextEn")?.GetComponent<Text>().text == Opening));
            Assert.True(SpeechTests.Paced(() => ModelManager.GetAudioSource("EmmyTeacher")?.isPlaying == true));

            Assert.True(Loaded("ResultORG"));
        }
        // The recording was transcribed on the second try; the learner's words went to the chat host and into the end.
        Assert.Equal(2, transcribe.Requests.Count);
        Assert.Contains("WAVEfmt", transcribe.Requests[1].Body);
        Assert.Contains("{\"role\":\"user\",\"content\":\"I like apples.\"}", chat.Requests[1].Body);
        var end = Assert.Single(game.Requests, r => r.Path == "/api/organization/chatgpt_end");
        Assert.Contains("I like apples.", end.Body);
        Assert.Contains("Thank you for chatting with me!", end.Body);
    }

    [Fact]
    public void AiConversationsMicButtonSwitchesToPushToTalk()
    {
        var (chat, transcribe) = AiConversation("api.openai.com", false);
        using (chat) using (transcribe)
        {
            string log = TestHost.Log(() =>
            {
                Scene<AITalkMainController>("AITalk", s => Set(s, "m_mainPrefab", View("Prefabs/AITalk/m_mainPrefab")));
                Assert.True(SpeechTests.Paced(() => ModelManager.GetAudioSource("EmmyTeacher")?.isPlaying == true));
                var mic = GameObject.Find("AITalk/Main/m_mainPrefab(Clone)/micOn").GetComponent<LayoutUGUIButton>();
                Assert.True(SpeechTests.Paced(() => mic.IsValidTouch));
                Click(mic);
                // The switch ends with the mic buttons taking taps again.
                Assert.True(SpeechTests.Paced(() => mic.IsValidTouch && !PlayData.Instance.isVoiceRecognitionSwitchingEnabled));
            });
            Assert.DoesNotContain("[Exception]", log);
            // Only the attempt the switch cut is failed; the next one waits for its own end, not the cut one's.
            Assert.Equal(2, log.Split("Recording Failed").Length);
        }
    }

    [Fact]
    public void OrganizationAiConversationTalksWithItsCharacterUntilItsEndIsSent()
    {
        var (chat, transcribe) = AiConversation("transcribe.example", false);
        using var game = GameServer("/chatgpt_end", "[0]");
        using (chat) using (transcribe)
        {
            Scene<SolvitraAITalkMainController>("SolvitraAITalk", s =>
            {
                Set(s, "m_mainPrefab", View("Prefabs/SolvitraAITalk/m_mainPrefab"));
                Set(s, "m_backGround", Resources.Load<Sprite>("Textures/Background/aitalk"));
            });
            Assert.True(SpeechTests.Paced(() => ModelManager.GetAudioSource("Emmy")?.isPlaying == true));
            Assert.True(Loaded("ResultORG"));
        }
        Assert.Contains("{\"role\":\"user\",\"content\":\"I like apples.\"}", chat.Requests[1].Body);
        Assert.Contains("I like apples.", Assert.Single(game.Requests, r => r.Path == "/api/organization/chatgpt_end").Body);
    }

    /// <summary>A speaking training sentence ("I like apples." or another fruit) and its grammar, at the bundle path dir.</summary>
    static (string, string)[] Sentence(string dir, string fruit = "apples", string phonemes = "ae p ax l z") => new[] {
        (dir + "data.csv", $"1,,{fruit}が好きです。,I like {fruit}.,I like {fruit}.,I like {fruit}"),
        (dir + "mix_dict_dict.txt", $"0 [] silB\n1 [] silE\n2 [I] AY\n3 [like] L AY K\n4 [{fruit}] {phonemes}\n"),
        (dir + "mix_dict_dfa.txt", "0 1 1 0 0\n1 4 2 0 0\n2 3 3 0 0\n3 2 4 0 0\n4 0 5 0 0\n5 -1 -1 1 0\n") };

    /// <summary>Plays the speaking training from its start component: each sentence heard, judged, then next; the end request.</summary>
    static LocalServer.Request SpeakingTraining<TStart>(string scene, string end, string reply, string result) where TStart : Component
    {
        using var game = GameServer(end, reply);
        PlayData.Instance.IsPaidAccount = false;   // no speech service: the model voice is the quest's own or none
        string log = TestHost.Log(() =>
        {
            Scene<TStart>(scene);
            Assert.True(MiniGameTests.TouchToStart());
            var screen = Object.FindObjectOfType<SayItManager>();
            var next = screen.transform.Find("next").GetComponent<LayoutUGUIButton>();
            // The sentence is up and recording; next is offered once it was judged.
            Assert.True(TestHost.Until(() => screen.isRecording));
            Assert.True(SpeechTests.Paced(() => { if (next.IsValidTouch) Click(next); return SceneManager.GetActiveScene().name == result; }, 3000));
        });
        Assert.DoesNotContain("[Exception]", log);
        return Assert.Single(game.Requests, r => r.Path == end);
    }

    [Fact]
    public void SpeakingTrainingJudgesTheSentenceAndSendsItsEnd()
    {
        Bundles(("spkngtr_301", Sentence("Assets/Project/Data/AssetBundle/SpkngTr/301/")));
        var play = PlayData.Instance;
        play.isOrganization = false;
        play.SelectedTrainingType = PlayData.TrainingType.SpeachTraining;
        play.SelectedSpeachTrainingType = PlayData.SpeachTrainingType.Check;
        play.PlayGameInfo.smallItem.id = 301;
        Voice();

        var end = SpeakingTraining<SpeachTrainingStart>("SpeachTraining", "/api/spkng_tr/end",
            "[0,1,\"m\",1,\"s\",0,0,1,1,1,1,1,[],0,0,[],[1,1,1,0,0,1,[0,0,0,0]]]", "Result");
        Assert.StartsWith("{\"play_game_id\":301,", end.Body);
        Assert.Equal(new[] { 1 }, Assert.Single(PlayData.Instance.GameResult.answerList));
    }

    [Fact]
    public void SpeakingTrainingWithoutItsSentenceShowsTheErrorAndGoesHome()
    {
        Bundles(("spkngtr_303", Sentence("Assets/Project/Data/AssetBundle/SpkngTr/303/").Skip(1).ToArray()));   // the grammar, no sentence
        var play = PlayData.Instance;
        play.isOrganization = false;
        play.SelectedTrainingType = PlayData.TrainingType.SpeachTraining;
        play.SelectedSpeachTrainingType = PlayData.SpeachTrainingType.Check;
        play.PlayGameInfo.smallItem.id = 303;
        string log = TestHost.Log(() =>
        {
            Scene<SpeachTrainingStart>("SpeachTraining");
            Assert.True(MiniGameTests.TouchToStart());
            PopupS_Controller error = null;
            Assert.True(TestHost.Until(() => (error = Object.FindObjectOfType<PopupS_Controller>()) != null));
            TestHost.Frames(2);
            Tap(error.m_buttonOK);
            Assert.True(Loaded("Home"));
        });
        Assert.DoesNotContain("[Exception]", log[..log.IndexOf("[Player] scene 'Home' requested")]);
    }

    [Fact]
    public void OrganizationSpeakingTrainingJudgesEachSentenceAndSendsTheLessonEnd()
    {
        // Two sentences; the learner says the first one for both.
        const string dir = "Assets/Project/Data/AssetBundle/Organization/9/302/";
        Bundles(("org_9_302", Sentence(dir + "1/").Concat(Sentence(dir + "2/", "bananas", "b ax n ae n ax z")).ToArray()));
        var play = PlayData.Instance;
        play.isOrganization = true;
        play.isTeachingMaterialsID = 9;
        play.SelectedTrainingType = PlayData.TrainingType.SpeachTraining;
        play.SelectedSpeachTrainingType = PlayData.SpeachTrainingType.Check;
        play.PlayGameInfo.smallItem.id = 302;
        Voice();

        var end = SpeakingTraining<SpeachTrainingStartORG>("SpeachTrainingORG", "/api/organization/end", "[0,1,\"m\",0,0,1,1,1,1,1,1,1]", "ResultORG");
        Assert.Equal(new[] { 1, 0 }, PlayData.Instance.GameResult.answerList.Select(a => a.Single()));
        Assert.Equal("I like bananas.", Assert.Single(PlayData.Instance.GameResult.orgPlayError).answerEn);
        var answers = Newtonsoft.Json.Linq.JArray.Parse(end.Body).SelectTokens("$..correctIncorrectFlag").Select(f => (int)f);
        Assert.Equal(new[] { 1, 0 }, answers);
    }

    /// <summary>A Say It pack of the type's questions, one a dictionary with its grammar (a question's answers split by '|'), and Say It
    /// started from its scene with the shipped screen, "touch to start" tapped; the screen.</summary>
    static SayItManager SayIt(int pack, PlayData.SayItMode mode, PlayData.SayItType type, params string[] answers)
    {
        JuliusBundle();
        CommonBundle();
        var files = new List<(string, string)>();
        var play = PlayData.Instance;
        play.PlayGameInfo.questionInfo.questionList = new List<Question>();
        for (int i = 1; i <= answers.Length; i++)
        {
            string dir = $"Assets/Project/Data/AssetBundle/SayIt/{pack}/{i}/";
            var words = answers[i - 1].Split('|');
            files.AddRange(new[] { (dir + "sayit.csv", string.Join("\n", words.Select(w => $"5,,{w}の絵,{w},{w},{w}"))),
                (dir + "mix_dict_dict.txt", string.Join("\n", words.Select(w => $"0 [{w.ToUpper()}] {w}"))), (dir + "mix_dict_dfa.txt", "0 0 1 0\n1 -1 -1 1") });
            play.PlayGameInfo.questionInfo.questionList.Add(new Question { questionText = "What's this?", dictionaryId = i });
        }
        Bundle("sayit_" + pack, files.ToArray());
        play.isOrganization = false;
        play.SelectedTrainingType = PlayData.TrainingType.SayIt;
        play.SelectedSayItType = type;
        play.SelectedSayItMode = mode;
        play.PlayGameInfo.smallItem.id = pack;
        Scene<SayItStart>("SayIt");
        Assert.True(MiniGameTests.TouchToStart());
        return Object.FindObjectOfType<SayItManager>();
    }

    [Fact]
    public void SayItJudgesEachHeardAnswerAndSendsTheResult()
    {
        using var game = GameServer("/api/sayit/end", "[0,1,\"s\",1,2,1,1,1,1,[],0,0,[],[1,1,1,0,0,1,[0,0,0,0]]]");
        Settings.JuliusHeard = "banana";   // not the first answer
        string log = TestHost.Log(() =>
        {
            var next = SayIt(701, PlayData.SayItMode.Check, PlayData.SayItType.WhatsThis, "apple", "orange").transform.Find("next").GetComponent<LayoutUGUIButton>();
            // Taps on next until the game moves on (one while an answer is being judged is not taken).
            bool Next(Func<bool> movedOn) => SpeechTests.Paced(() => { if (next.IsValidTouch) Click(next); return movedOn(); }, 900);
            // Next counts only once the answer was judged; then the second question hears its answer.
            Click(next);
            Assert.True(SpeechTests.Paced(() => next.IsValidTouch, 600));
            Settings.JuliusHeard = "orange";
            Assert.True(Next(() => PlayData.Instance.GameResult.answerList.Count == 1));
            Assert.True(Next(() => SceneManager.GetActiveScene().name == "Result"));
        });
        Assert.DoesNotContain("[Exception]", log);
        var result = PlayData.Instance.GameResult;
        Assert.Equal(new[] { (0, DefineText.ANSWER_TEXT_UNRECOGNIZABLE), (1, "orange") }, result.orgPlayRecord2.ConvertAll(r => (r.correctIncorrectFlag, r.answerText)));
        Assert.Equal("apple", Assert.Single(result.orgPlayError).answerEn);
        Assert.StartsWith("[701,2,[[0],[1]],", Assert.Single(game.Requests, r => r.Path == "/api/sayit/end").Body);
    }

    [Fact]
    public void SayItQuizRunsOutOfTimeOnAnAnswerItCannotTake()
    {
        // Each quiz is left once its last listen has ended, so the engine is released then and not at the next quiz's end.
        void Leave()
        {
            SpeechTests.Paced(() => JuliusManager.GetStatus() is not (JuliusManager.Status.Start or JuliusManager.Status.Recognition or JuliusManager.Status.ToEnd));
            JuliusManager.Instance.Clear();
        }
        Settings.JuliusHeard = "banana";
        try
        {
            SayIt(702, PlayData.SayItMode.Quiz, PlayData.SayItType.WhatsThis, "apple");
            float touched = Time.time;
            Assert.True(SpeechTests.Paced(() => PlayData.Instance.GameResult.answerList.Count > 0, 600));
            // the quiz's 10 s limit, counted from the question
            Assert.InRange(Time.time - touched, 10f, 12f);
        }
        finally { Leave(); }
        var record = PlayData.Instance.GameResult.orgPlayRecord2[0];
        Assert.Equal((0, 0, DefineText.ANSWER_TEXT_TIMEUP), (PlayData.Instance.GameResult.answerList[0][0], record.correctIncorrectFlag, record.answerText));
        Assert.Equal("apple", PlayData.Instance.GameResult.orgPlayError[0].answerEn);

        // Give Examples, two answers a question: a repeated answer is not taken and the clock runs on to the limit; the next question,
        // after that one timed out listening, hears its own answers and shows them alone.
        PlayData.Instance.PlayGameInfo.questionInfo.questionNum = 2;
        Settings.JuliusHeard = "apple";
        try
        {
            var screen = SayIt(703, PlayData.SayItMode.Quiz, PlayData.SayItType.GiveExamples, "apple|orange", "grape|melon");
            var results = PlayData.Instance.GameResult.answerList;
            // the engine took the sentence it heard (a listen stopped before the speech began takes none); its next listen hears the next one
            bool Heard() => SpeechTests.Paced(() => JuliusManager.GetStatus() == JuliusManager.Status.Recognition);
            Assert.True(SpeechTests.Paced(() => Text(screen, "answer") == "apple") && Heard());
            Settings.JuliusHeard = null;
            Assert.True(SpeechTests.Paced(() => results.Count == 1, 2400));
            Settings.JuliusHeard = "grape";
            Heard();
            Settings.JuliusHeard = "melon";
            Assert.True(SpeechTests.Paced(() => results.Count == 2, 2400));
            Assert.Equal((0, 1, "grape\nmelon"), (results[0][0], results[1][0], Text(screen, "answer")));
        }
        finally { Leave(); }

        // A TOEIC quiz whose choice is not marked right ("OK"): the first question runs out of time and the second comes.
        Settings.JuliusHeard = null;
        try
        {
            SayIt(704, PlayData.SayItMode.Quiz, PlayData.SayItType.TOEICQuiz, "apple", "grape");
            Assert.True(SpeechTests.Paced(() => PlayData.Instance.GameResult.answerList.Count == 2, 2400));
        }
        finally { Leave(); }
    }
}
