using System.Linq;
using System.Text;
using Project.Common;
using StubHost;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;
using static Scenes;
using Object = UnityEngine.Object;

/// <summary>The scenario scenes (story, quest, special, guild quest, mini lesson, role play), study home and communication, each from its start component.</summary>
public class ScenarioTests : FreshDevice
{
    const string ApiHost = "api.learning-service.example"; // the Production server, the default connection type

    public ScenarioTests() => Settings.JuliusHeard = null;

    public override void Dispose()
    {
        Settings.JuliusHeard = null;
        base.Dispose();
    }

    /// <summary>The scenario scenes' manager sits on the scene's canvas (it puts its views under its own Main, and the main view finds
    /// it at its root); Main holds the LetterBox that the debug build's buttons go on.</summary>
    internal static void OnCanvas(Component manager)
        => Object.Instantiate(View("Prefabs/000_Common/UI/LetterBox"), CanvasOn(manager), false).name = "LetterBox";

    internal static readonly TexUVFilePack NoTextures = Resources.Load<TexUVFilePack>("Prefabs/000_Common/UI/NoTextures");

    /// <summary>The speech engine's bundle (parameters, models, its own grammar).</summary>
    internal static void JuliusBundle()
    {
        Bundle("ju_0", ("Android", ""), ("Common", ""), ("RNNoise", ""), ("tailmargin_default", "300"), ("tailmargin_short", "300"),
            ("tailmargin_long", "600"), ("tailmargin_multiple_choice_mode", "short"), ("manualmode_stop_delay", "300"),
            ("rejectlong_auto", "8000"), ("rejectlong_manual", "20000"), ("voicelevel_android", JuliusManager.RECOGNITION_VOICE_LEVEL_DEFAULT),
            ("config_endz_mono16_train5.bytes", "c"), ("bin_mix_hmmdefs_mono16_train5.bytes", "h"),
            ("mix_dict_dict.txt", "0 [] silB\n1 [] silE\n2 [yes] y eh s\n"), ("mix_dict_dfa.txt", "0 1 1 0 0\n1 2 2 0 0\n2 0 3 0 0\n3 -1 -1 1 0\n"));
    }

    /// <summary>Emmy's Live2D model and the common texts' name of her bundle, as the download leaves them.</summary>
    static void Emmy()
    {
        Bundle("commontext_project", ("ChearToNumber", "Emmy,emmy"));
        Bundle("ch_emmy", ("Assets/Chara/Emmy.prefab", "{\"name\":\"Emmy\",\"components\":[{\"$type\":\"Live2D.Cubism.Core.CubismModel\"},{\"$type\":\"UnityEngine.Animator\"}]}"));
    }

    // A script of a park whose picture is not downloaded, a place title, Emmy's help, Emmy coming in and going out with no listed
    // effect, one line said to the player and one answer to say ("I am fine"), and the answer's grammar.
    internal const string Script = "{\"Ver\":1,\"SVer\":1,\"Player\":\"Player\",\"Name\":\"S901\",\"IPA\":\"0\","
        + "\"Config\":{\"BackGrounds\":[{\"Name\":\"park\",\"FileName\":\"0044\"}],\"Positions\":[{\"Name\":\"Center\",\"CenterY\":-150}]},\"ScenarioList\":["
        + "\"Start\",\"BackGround;park;\",\"Intro;公園;1\",\"Help;Normal;Smile;Heart;In\",\"HelpSentence;答えてみよう;1\",\"Help;Normal;Smile;Heart;Out\","
        + "\"Char;Emmy;F01W01;In;;Center;1\",\"Sentence;Ralph;元気？;How are you?;How are you?;;0\","
        + "\"Switch;Case;0;元気です;I am fine.;I am fine.;I AM FINE;fine;100;0\",\"Switch;Default;0;;;;;fine;0;0\","
        + "\"Speak\",\"Label;fine\",\"Char;Emmy;;Out;;;1\",\"End\"]}";
    const string Dict = "0 [] silB\n1 [] silE\n2 [I] AY\n3 [AM] ae m\n4 [FINE] f ay n\n";
    const string Dfa = "0 1 1 0 0\n1 4 2 0 0\n2 3 3 0 0\n3 2 4 0 0\n4 0 5 0 0\n5 -1 -1 1 0\n";

    /// <summary>The script in the bundle of its kind (a guild quest's comes from the server, in the play data).</summary>
    internal static void Scenario(string bundle, string folder, string script = Script)
    {
        if (bundle == null)
        {
            PlayData.Instance.guildQuestInfo = new GuildQuestInfo { scenarioJsonData = Script };
            PlayData.Instance.guildQuestInfo.dictList.Add(new GuildQuestDictionary { dictData = Encoding.ASCII.GetBytes(Dict), dfaData = Encoding.ASCII.GetBytes(Dfa) });
            return;
        }
        string dict = $"Assets/Project/Data/AssetBundle/{folder}/S901/S901_Dict1/";
        Bundle(bundle + "901", ("901", script), (dict + "mix_dict_dict.txt", Dict), (dict + "mix_dict_dfa.txt", Dfa));
    }

    /// <summary>A signed-in, returning user who answers by Julius alone and has seen the speaking help.</summary>
    internal static void Player(PlayData.Category category, PlayData.TrainingType training, int id)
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
        bool? titleOverFilter = null;
        string log = TestHost.Log(() =>
        {
            StubHost.Player.Start(scene);
            // The Solvitra scene's own backdrop (art, a placeholder here) is what it shows for any background.
            SpeechTests.Paced(() => Stands<T>(s => { OnCanvas(s); Set(s, "m_mainPrefab", View(mainView)); Set(s, "m_titleTexUVFilePack", NoTextures);
                    if (s is SolvitraScenarioManager) Set(s, "m_backGround", Resources.Load<Sprite>("SolvitraRolePlay/m_backGround")); })
                && (titleOverFilter ??= GameObject.Find("root_place_title_layout_root(Clone)/blackFilter") is GameObject f
                    ? f.transform.parent.Find("title")?.GetComponent<Text>() != null : null) is var _
                && SceneManager.GetActiveScene().name == "Result", 3000);
        });
        Assert.Equal("Result", SceneManager.GetActiveScene().name);
        // The place name is on a child of the title, drawn over the black filter put first under it (the Solvitra role play shows no title).
        Assert.NotEqual(false, titleOverFilter);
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
        Emmy();
        Scenario(bundle, folder);
        Player(category, training, 901);
        PlayToResult<ScenarioManager>(scene, "Prefabs/Story/m_mainPrefab", end, reply);
    }

    [Fact]
    public void SolvitraRolePlayHearsTheAnswerAndSendsItsEndOnToResult()
    {
        JuliusBundle();
        Emmy();
        Scenario("srp_", "RolePlay");
        Player(PlayData.Category.Training, PlayData.TrainingType.RolePlay, 901);
        PlayData.Instance.IsSolvitraFlag = true;
        PlayToResult<SolvitraScenarioManager>("SolvitraRolePlay", "Prefabs/SolvitraRolePlay/m_mainPrefab", "/api/roleplay/end", StudyEnd);
    }

    [Fact]
    public void TheLogTappedOverTheHelpLeavesTheMenuWorking()
    {
        JuliusBundle();
        Emmy();
        Scenario("scs_", "ScenarioStory");
        Player(PlayData.Category.Story, PlayData.TrainingType.Non, 901);
        PlayData.Instance.SetHelpRedisplay((int)HelpView.HELP_TYPE.SPEAK_FIRST, false);   // a new user: the speaking help shows on every call
        PlayData.Instance.isVoiceRecognitionSwitchingEnabled = false;   // who talks by holding the button
        using var server = new LocalServer(r => (200, "[0,[1,5,5,0,10,100,[0,0,0,0]]]")).Map(ApiHost);   // the retire's reply: the user's state
        string log = TestHost.Log(() =>
        {
            void CloseHelp()
            {
                var help = HomeTests.Shown<PopupHowToPlayController>();
                Click(help.m_closeButton);
                Assert.True(TestHost.Until(() => help == null, 60));
            }
            StubHost.Player.Start("Story");
            Assert.True(TestHost.Until(() => Stands<ScenarioManager>(s => { OnCanvas(s); Set(s, "m_mainPrefab", View("Prefabs/Story/m_mainPrefab"));
                Set(s, "m_titleTexUVFilePack", NoTextures); }), 60));
            var manager = Object.FindObjectOfType<ScenarioManager>();
            CloseHelp();   // the first speaking part's
            Assert.True(TestHost.Until(() => manager.GetScenarioStatus() == ScenarioManager.Status.Speak, 300));
            var menu = Object.FindObjectOfType<ScenarioController>().transform.Find("sideMenu");
            Tap(menu.Find("help").GetComponent<UguiInfoComponent>());
            // the log tapped while the help is up does not open; once the help has closed, retire asks and goes home
            Tap(menu.Find("log").GetComponent<UguiInfoComponent>());
            CloseHelp();
            Tap(menu.Find("retire").GetComponent<UguiInfoComponent>());
            Assert.StartsWith("リタイアしますか？", HomePagesTests.PopupMessage());
            HomePagesTests.ClosePopup();
            Assert.True(TestHost.Until(() => SceneManager.GetActiveScene().name == "Home", 300));
        });
        Assert.DoesNotContain("[Exception]", log.Remove(log.IndexOf("[Player] scene 'Home' loaded")));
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
            Assert.Equal("シナリオデータが見つかりませんでした。", popup.m_attention2Text.GetComponent<Text>().text);
            Tap(popup.m_buttonOK);
            TestHost.Until(() => SceneManager.GetActiveScene().name == "Home", 300);
        });
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
    }

    /// <summary>A student of a school's teaching material, signed in on their own device; the server answers with the unit's lessons
    /// and the student's page.</summary>
    static LocalServer Student(string lessons)
    {
        var play = PlayData.Instance;
        play.accountLoginResponseData = new WebApiManager.AccountLoginResponse { userCode = "U-7" };
        play.UserCode = "U-7";
        play.isOrganization = true;
        play.IsSolvitraFlag = true;
        play.IsLoginAccountType = PlayData.LoginAccountType.DedicatedTerminal.ToString();
        play.teachingMaterialName = "English 1";
        int passwords = 0;
        return new LocalServer(r => (200, r.Path switch
        {
            "/api/material/lesson_list" => lessons,
            "/api/material/user_info" => UserInfo,
            "/api/account/change_password" => passwords++ == 0 ? "[0]" : "[-20010,\"Use another password\"]",
            _ => "[0,[]]",
        })).Map(ApiHost);
    }

    // The unit's lessons (number, id, title, progress, contents, medals) and the student's page (name, code, nickname, school, tickets).
    const string LessonList = "[0,[\"Unit 3\"],0,[[2,12,\"Shopping\",1,0,[[101,202,0,1,\"At the shop\",0]],[]],[1,11,\"Greetings\",1,1,[[101,201,0,1,\"Hello\",0]],[]]]]";
    const string UserInfo = "[0,\"Hanako\",\"S01\",\"hana\",\"Sakura School\",0,0,3,5,\"Every day\",1]";

    [Fact]
    public void AfterTheDownloadSubStudyHomeGoesOnToStudyHomeWhichListsTheLessonsAndOpensMyPage()
    {
        using var server = Student(LessonList);
        GameObject home = null;
        string log = TestHost.Log(() =>
        {
            StubHost.Player.Start("SubStudyHome");
            // SubStudyHome puts up the school's letterbox, then Home is a student's StudyHome.
            Assert.True(TestHost.Until(() => Stands<Project.StudyHome.SubStudyHome>() && GameObject.Find("uGuiCanvas/Filter/LetterBox") != null, 10));
            Assert.True(TestHost.Until(() => Stands<Project.StudyHome.StudyHomeManager>(s => s.gameObject.AddComponent<InitializeUI>())
                && (home = GameObject.Find("uGuiCanvas/Main/root_solvitra_home_layout_root(Clone)")) != null
                && home.transform.Find("lesson/top/scroll/content").childCount > 3, 300));
            // A card for each lesson, in the order of their numbers.
            Assert.Equal(new[] { "001 Greetings", "002 Shopping" }, home.transform.Find("lesson/top/scroll/content").GetComponentsInChildren<StudyHomeLessonTopContent>()
                .Select(c => Text(c, "number") + " " + Text(c, "title")));
            Assert.Equal(("English 1", "Unit 3"), (Text(home.transform, "lesson/top/teachingMaterial"), Text(home.transform, "lesson/top/unit")));

            Click(home.transform.Find("tabs/myPage").GetComponent<Button>());
            Assert.True(TestHost.Until(() => home.transform.Find("myPage").gameObject.activeSelf && !FadeManager.IsFade(), 300));
            TestHost.Frames(2);

            // The password page keeps the password that the server took, though the field changed before its answer; a refused one is not kept.
            UserDataSave.Instance.Initialization();
            Click(home.transform.Find("myPage/top/scroll/content/password").GetComponent<Button>());
            var page = home.transform.Find("myPage/password");
            Assert.True(TestHost.Until(() => page.gameObject.activeSelf && !FadeManager.IsFade(), 300));
            var password = page.Find("input").GetComponent<InputField>();
            password.text = "pass1234";
            Click(page.Find("save").GetComponent<Button>());
            password.text = "pass12345";
            Assert.True(TestHost.Until(() => page.Find("saved").gameObject.activeSelf, 120));
            password.text = "pass5678";
            Click(page.Find("save").GetComponent<Button>());
            Assert.True(TestHost.Until(() => server.Requests.Count(r => r.Path == "/api/account/change_password") == 2, 120));
            TestHost.Frames(15);
            Assert.False(page.Find("saved").gameObject.activeSelf);
        });
        Assert.Equal(new[] { "[\"pass1234\"]", "[\"pass5678\"]" }, server.Requests.Where(r => r.Path == "/api/account/change_password").Select(r => r.Body));
        Assert.Equal("pass1234", PlayData.Instance.SaveAccountPW);
        Assert.Contains(server.Requests, r => r.Path == "/api/material/lesson_list");
        Assert.False(home.transform.Find("lesson").gameObject.activeSelf);
        Assert.Equal(("Hanako", "U-7", "Sakura School", "3"), (Text(home.transform, "myPage/top/account/user/name"), Text(home.transform, "myPage/top/account/accountId"),
            Text(home.transform, "myPage/top/account/organization"), Text(home.transform, "myPage/top/tickets/count/num")));
        Assert.DoesNotContain("[Exception]", log);
    }

    // A lesson of one vocabulary content (case, id, mode, stage, title, status, counts, medals, talk mode, extra, new, characters),
    // played once: its medal history (content, stages, best score and its stage).
    const string VocabularyLesson = "[0,[\"Unit 3\"],0,[[1,11,\"Greetings\",1,1,[[716,501,0,1,\"Fruits\",0,3,1,[1,0,0],0,0,false,[]]],[[501,\"1\",1,1]]]]]";

    [Fact]
    public void AStudentsLessonCardShowsItsContentsAndAContentOpensItsPortal()
    {
        using var server = Student(VocabularyLesson);
        StudyHomeLessonListContent content = null;
        string log = TestHost.Log(() =>
        {
            StubHost.Player.Start("StudyHome");
            GameObject home = null;
            Assert.True(TestHost.Until(() => Stands<Project.StudyHome.StudyHomeManager>(s => s.gameObject.AddComponent<InitializeUI>())
                && (home = GameObject.Find("uGuiCanvas/Main/root_solvitra_home_layout_root(Clone)")) != null
                && home.GetComponentInChildren<StudyHomeLessonTopContent>() != null && !FadeManager.IsFade(), 300));
            Click(home.GetComponentInChildren<StudyHomeLessonTopContent>().GetComponent<Button>());
            var list = home.transform.Find("lesson/list").GetComponent<SutdyHomeLessonListController>();
            // The list settles, then the fade's cover goes.
            Assert.True(TestHost.Until(() => list.GetComponentInChildren<StudyHomeLessonListContent>() != null && !list.Init
                && GameObject.Find("uGuiCanvas/solvitra_loading_fade(Clone)") == null, 300));
            Assert.Equal("Greetings", Text(list, "title"));
            // The content's card: its number, title and the stage of its medal.
            content = Assert.Single(list.GetComponentsInChildren<StudyHomeLessonListContent>());
            Assert.Equal(("01", "Fruits", "LEARN"), (Text(content, "number"), Text(content, "title"), Text(content, "lpt/1/text")));
            Click(content.GetComponent<Button>());
            TestHost.Until(() => SceneManager.GetActiveScene().name == "PortalModal", 300);
        });
        Assert.Equal("PortalModal", SceneManager.GetActiveScene().name);
        Assert.Equal((501, WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING), (PlayData.Instance.PlayGameInfo.smallItem.id, PlayData.Instance.PlayGameInfo.isOrgCase));
        // The portal's own start is not this job's.
        Assert.DoesNotContain("[Exception]", log.Remove(log.IndexOf("[Player] scene 'PortalModal' requested")));
    }

    // The login's reply: user, session, no new version, the school and class, the class list (name, id, material, font), the user's code,
    // the device, the material, flags, the API key, nothing to continue, the materials (name, id, flags, units, next class), no notices.
    const string LoginUnits = "[0,42,\"s-1\",0,\"Hanako\",0,\"Sakura School\",3,\"Class 1\",5,[[\"Class 1\",5,7,0]],\"U-7\",\"d-1\",7,0,0,\"k\",0,0,0,"
        + "[[\"English 1\",7,1,0,[[31,\"Unit 1\",null],[32,\"Unit 2\",\"\"]],0,0]],0,[],0,[],0]";
    // The reply to a sign-in with the login ID alone: as above, with a subgroup after the class, no class list and no units yet.
    const string Login2Units = "[0,42,\"s-1\",0,\"Hanako\",0,\"Sakura School\",3,\"Class 1\",5,\"\",0,[],\"U-7\",\"d-1\",7,0,0,\"k\",0,0,0,"
        + "[[\"English 1\",7,1,0,[],0,0]],0,[],0]";
    /// <summary>A reply to a sign-in with the login ID alone: as above, with the class list and the materials given.</summary>
    static string Login2(string classes, string materials) => "[0,42,\"s-1\",0,\"Hanako\",0,\"Sakura School\",3,\"Class 1\",5,\"\",0,"
        + classes + ",\"U-7\",\"d-1\",7,0,0,\"k\",0,0,0," + materials + ",0,[],0]";

    [Fact]
    public void TheTeachingMaterialListOpensAClassesUnitsAndDownloadsTheChosenOne()
    {
        var play = PlayData.Instance;
        (play.OrganizationCode, play.affilationCode, play.LoginId) = ("ORG", "AFF", "L1");
        play.isTitleSelectedPlayMode = PlayData.TttleSelectedPlayMode.OrganizationMode;
        play.IsSolvitraFlag = true;
        string login2 = Login2Units;
        using var server = new LocalServer(r => (200, r.Path switch
        {
            "/api/organization/login_add_unitlist" => LoginUnits,
            "/api/organization/login2_add_unitlist" => login2,
            "/api/setting/load" => "[0,0,0,0,0,1,0,0,0]",   // the app's settings: automatic recognition, no Whisper
            _ => "[0]",
        })).Map(ApiHost);
        Transform list = null;
        Transform Open(int rows = 1)
        {
            StubHost.Player.Start("MaterialList");
            Assert.True(TestHost.Until(() => Stands<Solvitra_TeachingMaterialListController>(s =>
            {
                // The scene's list screen, and the view of a material's button.
                var screen = Object.Instantiate(View("Prefabs/MaterialList/Screen"), GameObject.Find("uGuiCanvas/Main").transform, false).transform;
                list = screen.Find("scroll/content");
                Set(s, "m_listButtonPrefab", View("Prefabs/MaterialList/m_listButtonPrefab"));
                Set(s, "m_cancelButton", screen.Find("cancel").GetComponent<Button>());
                Set(s, "m_continueButton", screen.Find("continue").GetComponent<Button>());
                Set(s, "m_scrollContent", list);
                Set(s, "m_listVerticalLayoutGroup", list.GetComponent<VerticalLayoutGroup>());
                Set(s, "m_scrollContentLayoutGroup", list.GetComponent<VerticalLayoutGroup>());
                Set(s, "m_contentSizeFitter", list.GetComponent<ContentSizeFitter>());
            }) && list.childCount == rows && !FadeManager.IsFade(), 300));
            return list.GetChild(0);
        }
        string log = TestHost.Log(() =>
        {
            // A sign-in with the login ID alone lists its class too; with no units its row stays closed.
            (play.OrganizationCode, play.affilationCode) = ("", "");
            var empty = Open();
            Assert.Equal("Class 1", Text(empty, "button/name"));
            Click(empty.Find("button").GetComponent<Button>());
            TestHost.Frames(10);
            Assert.False(empty.Find("button/up").gameObject.activeSelf);
            // Its reply may list the school's one class: that class's row, with its material's units.
            login2 = Login2("[[\"Sakura School\",3,\"Class 1\",5,\"\",0,7,0]]", "[[\"English 1\",7,1,0,[[31,\"Unit 1\",null]],0,0]]");
            var one = Open();
            Assert.Equal(("Class 1", "Unit 1"), (Text(one, "button/name"), Text(one.GetComponentInChildren<Solvitra_TeachingMaterialUnitContentController>(), "text")));
            Click(one.Find("button").GetComponent<Button>());
            Assert.True(TestHost.Until(() => one.Find("button/up").gameObject.activeSelf, 30));
            // A member of two schools sees the schools, each with the material of its first class, whatever the materials' order.
            login2 = Login2("[[\"Sakura School\",3,\"Class 1\",5,\"\",0,7,0],[\"Sakura School\",3,\"Class 2\",6,\"\",0,8,0],[\"Kaede School\",4,\"Class 3\",9,\"\",0,8,0]]",
                "[[\"English 2\",8,1,0,[[41,\"Unit A\",null]],0,0],[\"English 1\",7,1,0,[[31,\"Unit 1\",null]],0,0]]");
            Open(2);
            (string, string) Row(Transform row) => (Text(row, "button/name"), Text(row.GetComponentInChildren<Solvitra_TeachingMaterialUnitContentController>(), "text"));
            Assert.Equal(new[] { ("Sakura School", "Unit 1"), ("Kaede School", "Unit A") }, list.Cast<Transform>().Select(Row));
            // The chosen school lists its classes, each with its own material.
            Click(list.GetChild(0).Find("button").GetComponent<Button>());
            Transform[] classes = null;
            Assert.True(TestHost.Until(() => (classes = list.Cast<Transform>().Where(row => Text(row, "button/name").StartsWith("Class")).ToArray()).Length == 2, 30));
            Assert.Equal(new[] { ("Class 1", "Unit 1"), ("Class 2", "Unit A") }, classes.Select(Row));
            TestHost.Frames(1);
            Assert.Equal(classes, list.Cast<Transform>());   // the schools' rows give way to the classes
            Click(classes[1].Find("button").GetComponent<Button>());
            Assert.True(TestHost.Until(() => classes[1].Find("button/up").gameObject.activeSelf, 30));
            Assert.Equal((6, 8), (play.isAffiliationID, play.isTeachingMaterialsID));
            (play.OrganizationCode, play.affilationCode) = ("ORG", "AFF");
            var material = Open();
            Assert.Equal("Class 1", Text(material, "button/name"));
            Click(material.Find("button").GetComponent<Button>());
            Assert.True(TestHost.Until(() => material.Find("button/up").gameObject.activeSelf, 30));
            var units = material.GetComponentsInChildren<Solvitra_TeachingMaterialUnitContentController>();
            Assert.Equal(new[] { "Unit 1", "Unit 2" }, units.Select(u => Text(u, "text")));

            Click(units[1].GetComponent<Button>());
            Solvitra_PopupTeachingMaterialConfirm confirm = null;
            Assert.True(TestHost.Until(() => (confirm = Object.FindObjectOfType<Solvitra_PopupTeachingMaterialConfirm>()) != null, 30));
            TestHost.Frames(40);
            Click(confirm.transform.Find("ok").GetComponent<Button>());
            TestHost.Until(() => SceneManager.GetActiveScene().name == "Download", 300);
        });
        Assert.Equal("Download", SceneManager.GetActiveScene().name);
        Assert.DoesNotContain("[Exception]", log);
        Assert.DoesNotContain("[Error]", log);
        Assert.Equal((32, 5, 7, true), (play.unitID, play.isAffiliationID, play.isTeachingMaterialsID, play.isOrganization));
    }

    /// <summary>The row that follows the one showing the text, in the communication screen's list.</summary>
    static T Below<T>(string text) where T : Component
    {
        var row = Object.FindObjectsOfType<Text>().First(t => t.text == text).transform;
        while (row.parent.GetComponent<VerticalLayoutGroup>() == null) row = row.parent;
        return row.parent.GetChild(row.GetSiblingIndex() + 1).GetComponentInChildren<T>();
    }

    [Fact]
    public void CommunicationSendsACommandAndShowsTheReplyOrTheServersErrorInItsPopup()
    {
        string[] replies = { "[-10000,\"No such command\"]", "[0,[5,10,20,0,30,100,[0,111,222,333]]]" };
        int n = 0;
        using var server = new LocalServer(r => (200, replies[n++])).Map(ApiHost);
        string log = TestHost.Log(() =>
        {
            StubHost.Player.Start("Communication");
            Assert.True(TestHost.Until(() => Stands<Project.Communication.CommunicationStart>(s => s.isCanvas = GameObject.Find("uGuiCanvas").GetComponent<Canvas>()), 5));
            TestHost.Frames(2);
            var command = Below<InputField>("チートコマンド");
            var send = Object.FindObjectsOfType<Text>().First(t => t.text == "↑入力コマンド実行↑").GetComponentInParent<Button>();

            command.text = "nosuch 1";
            Click(send);
            Assert.Equal("No such command\n(-10000)", HomePagesTests.PopupMessage());
            HomePagesTests.ClosePopup();

            command.text = "addp 2 222";
            Click(send);
            TestHost.Until(() => PlayData.Instance.isMoney == 222, 60);
            TestHost.Frames(3);
        });
        Assert.Equal(new[] { "/api/admincmd/cheat [\"nosuch 1\"]", "/api/admincmd/cheat [\"addp 2 222\"]" }, server.Requests.Select(r => r.Path + " " + r.Body));
        var shown = Object.FindObjectsOfType<Text>().Select(t => t.text).ToArray();
        Assert.Contains("[受信文字列]\n" + replies[1], shown);
        Assert.Equal((5, 222), (PlayData.Instance.isLevel, PlayData.Instance.isMoney));
        Assert.DoesNotContain("[Exception]", log);
    }
}
