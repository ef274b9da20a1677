using System;
using System.IO;
using System.Linq;
using System.Text;
using Project.Common;
using StubHost;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Scenes;
using Object = UnityEngine.Object;

/// <summary>The scenario scenes (story, quest, special, guild quest, mini lesson, role play), study home and communication, each from its start component.</summary>
public class ScenarioTests : IDisposable
{
    const string ApiHost = "api.learning-service.example"; // the Production server, the default connection type
    readonly string dataPath = Settings.DataPath;

    public ScenarioTests()
    {
        Settings.DataPath = Directory.CreateTempSubdirectory("scenario").FullName;
        Settings.JuliusHeard = null;
        TestHost.Start();
    }

    public void Dispose()
    {
        Settings.JuliusHeard = null;
        Directory.Delete(Settings.DataPath, true);
        Settings.DataPath = dataPath;
    }

    /// <summary>The scenario scenes' manager sits on the scene's canvas, whose Main holds the LetterBox.</summary>
    static void OnCanvas(Component manager)
    {
        var canvas = GameObject.Find("uGuiCanvas");
        var main = canvas.transform.Find("Main");
        main.SetParent(manager.transform, false);
        Object.DestroyImmediate(canvas);
        manager.name = "uGuiCanvas";
        manager.gameObject.AddComponent<Canvas>();
        Object.Instantiate(View("Prefabs/000_Common/UI/LetterBox"), main, false).name = "LetterBox";
    }

    static readonly TexUVFilePack NoTextures = Resources.Load<TexUVFilePack>("Prefabs/000_Common/UI/NoTextures");

    /// <summary>The speech engine's bundle (parameters, models, its own grammar).</summary>
    static void JuliusBundle()
    {
        Bundle("ju_0", ("Android", ""), ("Common", ""), ("RNNoise", ""), ("tailmargin_default", "300"), ("tailmargin_short", "300"),
            ("tailmargin_long", "600"), ("tailmargin_multiple_choice_mode", "short"), ("manualmode_stop_delay", "300"),
            ("rejectlong_auto", "8000"), ("rejectlong_manual", "20000"), ("voicelevel_android", JuliusManager.RECOGNITION_VOICE_LEVEL_DEFAULT),
            ("config_endz_mono16_train5.bytes", "c"), ("bin_mix_hmmdefs_mono16_train5.bytes", "h"),
            ("mix_dict_dict.txt", "0 [] silB\n1 [] silE\n2 [yes] y eh s\n"), ("mix_dict_dfa.txt", "0 1 1 0 0\n1 2 2 0 0\n2 0 3 0 0\n3 -1 -1 1 0\n"));
    }

    // A script of a place title, one line said to the player and one answer to say ("I am fine"), and the answer's grammar.
    const string Script = "{\"Ver\":1,\"SVer\":1,\"Player\":\"Player\",\"Name\":\"S901\",\"IPA\":\"0\",\"ScenarioList\":["
        + "\"Start\",\"Intro;公園;1\",\"Sentence;Ralph;元気？;How are you?;How are you?;;0\","
        + "\"Switch;Case;0;元気です;I am fine.;I am fine.;I AM FINE;fine;100;0\",\"Switch;Default;0;;;;;fine;0;0\","
        + "\"Speak\",\"Label;fine\",\"End\"]}";
    const string Dict = "0 [] silB\n1 [] silE\n2 [I] AY\n3 [AM] ae m\n4 [FINE] f ay n\n";
    const string Dfa = "0 1 1 0 0\n1 4 2 0 0\n2 3 3 0 0\n3 2 4 0 0\n4 0 5 0 0\n5 -1 -1 1 0\n";

    /// <summary>The script in the bundle of its kind (a guild quest's comes from the server, in the play data).</summary>
    static void Scenario(string bundle, string folder)
    {
        if (bundle == null)
        {
            PlayData.Instance.guildQuestInfo = new GuildQuestInfo { scenarioJsonData = Script };
            PlayData.Instance.guildQuestInfo.dictList.Add(new GuildQuestDictionary { dictData = Encoding.ASCII.GetBytes(Dict), dfaData = Encoding.ASCII.GetBytes(Dfa) });
            return;
        }
        string dict = $"Assets/Project/Data/AssetBundle/{folder}/S901/S901_Dict1/";
        Bundle(bundle + "901", ("901", Script), (dict + "mix_dict_dict.txt", Dict), (dict + "mix_dict_dfa.txt", Dfa));
    }

    /// <summary>A signed-in, returning user who answers by Julius alone and has seen the speaking help.</summary>
    static void Player(PlayData.Category category, PlayData.TrainingType training, int id)
    {
        var play = PlayData.Instance;
        play.accountLoginResponseData = new WebApiManager.AccountLoginResponse();
        play.SelectedCategory = category;
        play.SelectedTrainingType = training;
        play.PlayGameInfo.smallItem.id = id;
        play.IsUseWhisper = false;
        play.SetHelpRedisplay((int)HelpView.HELP_TYPE.SPEAK_FIRST, true);
    }

    // The ends' replies: the study's items and grades, no reward, experience, no level-up, the user's state.
    const string StudyEnd = "[0,1,\"m\",1,\"s\",0,1,1,1,1,1,[],10,0,[],[1,5,5,0,10,100,[0,0,0,0]]]";
    const string LessonEnd = "[0,1,\"s\",1,1,1,1,[],10,0,[],[1,5,5,0,10,100,[0,0,0,0]]]";
    const string GuildEnd = "[0,1,901,\"q\",0,0,1,1,1,1,1,[],[1,5,5,0,10,100,[0,0,0,0]]]";

    /// <summary>Starts the scene on its main view, the user says the answer, and the scene runs to its end request and Result.</summary>
    static void PlayToResult<T>(string scene, string mainView, string end, string reply) where T : Component
    {
        using var server = new LocalServer(r => (200, reply)).Map(ApiHost);
        Settings.JuliusHeard = "I am fine";
        string log = TestHost.Log(() =>
        {
            StubHost.Player.Start(scene);
            SpeechTests.Paced(() => Stands<T>(s => { OnCanvas(s); Set(s, "m_mainPrefab", View(mainView)); Set(s, "m_titleTexUVFilePack", NoTextures); })
                && SceneManager.GetActiveScene().name == "Result", 3000);
        });
        Assert.Equal("Result", SceneManager.GetActiveScene().name);
        Assert.DoesNotContain("[Exception]", log.Remove(log.IndexOf("[Player] scene 'Result' loaded")));
        // The end carries the heard answer's grades: pronunciation, impression, fluency.
        Assert.Matches("16\\D+70\\D+100", Assert.Single(server.Requests, r => r.Path == end).Body);
    }

    [Theory]
    [InlineData("Story", PlayData.Category.Story, PlayData.TrainingType.Non, "scs_", "ScenarioStory", "/api/story/end", StudyEnd)]
    [InlineData("Quest", PlayData.Category.Quest, PlayData.TrainingType.Non, "sc_", "Scenario", "/api/quest/end", StudyEnd)]
    [InlineData("Special", PlayData.Category.Special, PlayData.TrainingType.Non, "scsp_", "ScenarioSpecial", "/api/collaboration/end", StudyEnd)]
    [InlineData("GuildQuest", PlayData.Category.Guild, PlayData.TrainingType.Non, null, null, "/api/guild/quest_end", GuildEnd)]
    [InlineData("MiniLesson", PlayData.Category.Training, PlayData.TrainingType.MiniLesson, "sct_", "ScenarioTraining", "/api/training/advice_end", LessonEnd)]
    [InlineData("RolePlay", PlayData.Category.Training, PlayData.TrainingType.RolePlay, "srp_", "RolePlay", "/api/roleplay/end", StudyEnd)]
    public void AScenarioHearsTheAnswerAndSendsItsEndOnToResult(string scene, PlayData.Category category, PlayData.TrainingType training, string bundle, string folder, string end, string reply)
    {
        JuliusBundle();
        Scenario(bundle, folder);
        Player(category, training, 901);
        PlayToResult<ScenarioManager>(scene, "Prefabs/Story/m_mainPrefab", end, reply);
    }

    [Fact]
    public void SolvitraRolePlayHearsTheAnswerAndSendsItsEndOnToResult()
    {
        JuliusBundle();
        Scenario("srp_", "RolePlay");
        Player(PlayData.Category.Training, PlayData.TrainingType.RolePlay, 901);
        PlayData.Instance.IsSolvitraFlag = true;
        PlayToResult<SolvitraScenarioManager>("SolvitraRolePlay", "Prefabs/SolvitraRolePlay/m_mainPrefab", "/api/roleplay/end", StudyEnd);
    }

    [Fact]
    public void AStoryWithoutItsScriptShowsTheErrorAndGoesHome()
    {
        PopupS_Controller popup = null;
        JuliusBundle();
        Player(PlayData.Category.Story, PlayData.TrainingType.Non, 902);
        TestHost.Log(() =>
        {
            StubHost.Player.Start("Story");
            Assert.True(TestHost.Until(() => Stands<ScenarioManager>(s => { OnCanvas(s); Set(s, "m_mainPrefab", View("Prefabs/Story/m_mainPrefab")); })
                && (popup = Object.FindObjectOfType<PopupS_Controller>()) != null, 60));
            TestHost.Frames(15);
            Assert.Equal("シナリオデータが見つかりませんでした。", popup.m_attention2Text.GetComponent<UnityEngine.UI.Text>().text);
            Click(popup.m_buttonOK.GetComponent<LayoutUGUIButton>());
            TestHost.Until(() => SceneManager.GetActiveScene().name == "Home", 300);
        });
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
    }
}
