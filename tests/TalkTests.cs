using System;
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

/// <summary>The talk jobs from their start components: AI conversation (both) and speaking training (both).</summary>
public class TalkTests : IDisposable
{
    const string ApiHost = "api.learning-service.example";
    const string Key = "0123456789abcdef", Iv = "fedcba9876543210";

    public TalkTests() => TestHost.Start();

    /// <summary>The learner's voice, the account and the lesson's play data are this test's only.</summary>
    public void Dispose()
    {
        (Settings.JuliusHeard, Settings.MicrophoneWav) = (null, null);
        PlayData.Instance.IsPaidAccount = false;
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

    /// <summary>Taps "touch to start" until it is gone.</summary>
    internal static void Touch()
    {
        Assert.True(TestHost.Until(() => Object.FindObjectOfType<TouchToStartController>() != null));
        Assert.True(TestHost.Until(() =>
        {
            var touch = Object.FindObjectOfType<TouchToStartController>();
            if (touch != null && !touch.IsPlaying()) Click(touch.transform.Find("PanelButton").GetComponent<Button>());
            return touch == null;
        }));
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

    /// <summary>A speaking training quest of one sentence ("I like apples.") and its grammar, at the bundle path dir.</summary>
    static (string, string)[] Sentence(string dir) => new[] {
        (dir + "data.csv", "1,,りんごが好きです。,I like apples.,I like apples.,I like apples"),
        (dir + "mix_dict_dict.txt", "0 [] silB\n1 [] silE\n2 [I] AY\n3 [like] L AY K\n4 [apples] ae p ax l z\n"),
        (dir + "mix_dict_dfa.txt", "0 1 1 0 0\n1 4 2 0 0\n2 3 3 0 0\n3 2 4 0 0\n4 0 5 0 0\n5 -1 -1 1 0\n") };

    /// <summary>Plays the speaking training from its start component: the sentence heard, judged, then next; the end request.</summary>
    static LocalServer.Request SpeakingTraining<TStart>(string scene, string end, string reply, string result) where TStart : Component
    {
        using var game = GameServer(end, reply);
        PlayData.Instance.IsPaidAccount = false;   // no speech service: the model voice is the quest's own or none
        Scene<TStart>(scene);
        Touch();
        var screen = Object.FindObjectOfType<SayItManager>();
        var next = screen.transform.Find("next").GetComponent<LayoutUGUIButton>();
        // The sentence is up and recording; next is offered once it was judged.
        Assert.True(TestHost.Until(() => screen.isRecording));
        Assert.True(SpeechTests.Paced(() => next.IsValidTouch));
        Click(next);
        Assert.True(Loaded(result));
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
    public void OrganizationSpeakingTrainingRecordsAMissAndSendsTheLessonEnd()
    {
        Bundles(("org_9_302", Sentence("Assets/Project/Data/AssetBundle/Organization/9/302/1/")));
        var play = PlayData.Instance;
        play.isOrganization = true;
        play.isTeachingMaterialsID = 9;
        play.SelectedTrainingType = PlayData.TrainingType.SpeachTraining;
        play.SelectedSpeachTrainingType = PlayData.SpeachTrainingType.Check;
        play.PlayGameInfo.smallItem.id = 302;
        Voice();
        Settings.JuliusHeard = "I like bananas";

        var end = SpeakingTraining<SpeachTrainingStartORG>("SpeachTrainingORG", "/api/organization/end", "[0,1,\"m\",0,0,1,1,1,1,1,1,1]", "ResultORG");
        Assert.Equal(new[] { 0 }, Assert.Single(PlayData.Instance.GameResult.answerList));
        Assert.Equal("I like apples.", Assert.Single(PlayData.Instance.GameResult.orgPlayError).answerEn);
        Assert.Contains("I like apples.", end.Body);
    }
}
