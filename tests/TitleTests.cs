/*
 * Drives the title and sign-in flows end to end. Each test seeds PlayData, starts a scene with
 * Player.Start, taps its buttons and popups, then checks three things: the captured log, the
 * requests a local server recorded, and the state left in PlayData. The server's callback answers
 * the asset-list path with a bundle whose list.json carries the terms versions. Every other path
 * gets the reply set in the replies dictionary, or "[0]". Until re-runs Scene on every polled
 * frame, so each scene's start component finds its canvas screens and prefab fields as soon as it
 * loads. Because the callback reads replies, termVersionServer and listFails when a request
 * arrives, a test can change them between taps and the next request sees the new value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Project.Common;
using StubHost;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Scenes;
using Object = UnityEngine.Object;

/// <summary>Title and sign-in: the general and organization starts, the saved account's login, account management,
/// the login screens, the study portal, the purchase check and support, each from its scene's start component.</summary>
public class TitleTests : FreshDevice
{
    /// <summary>
    /// The host name handed to the server's Map call in the constructor.
    /// </summary>
    const string ApiHost = "api.learning-service.example";
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so each test gets its own server and
    /// its own list of recorded requests.
    /// </summary>
    readonly LocalServer server;
    /// <summary>The server's answer by API path ("[0]" where none is set); the asset list holds these terms versions.</summary>
    readonly Dictionary<string, string> replies = new();
    /// <summary>
    /// Written into list.json's termVersionServer field, next to a termVersion that is always 3. A
    /// test that sets it to 2 sees the agreement request carry "[2]".
    /// </summary>
    int termVersionServer = 1;
    /// <summary>
    /// Read on each asset-list request, so flipping it between two taps changes only the requests
    /// made after the flip.
    /// </summary>
    bool listFails;   // the asset list comes empty

    public TitleTests()
    {
        // Builds the answer for one recorded request as a status and a body. Every answer is
        // status 200, including refusals, which are told apart only by the body.
        server = new LocalServer(r =>
        {
            // Drops any query string before the lookup, so "/api/account/login?x=1" is looked up
            // as "/api/account/login".
            string path = r.Path.Split('?')[0];
            // An exact match, including the doubled slash; any other spelling of the asset-list
            // path falls through to the replies lookup.
            if (path == "/AssetBundle//219/List/Windows/lspack_0")
                return (200, listFails ? Array.Empty<byte>() : NetworkTests.Bundle(("list.json", $"{{\"termVersion\":3,\"termVersionServer\":{termVersionServer},\"lists\":[]}}")));
            // The replies in these tests lead with a result code: 0 where success is expected, a
            // negative code such as -30001 where refusal is expected. Unset paths therefore answer
            // as a bare success.
            return (200, Encoding.UTF8.GetBytes(replies.GetValueOrDefault(path, "[0]")));
        }).Map(ApiHost);
    }

    public override void Dispose()
    {
        // The server is disposed first; FreshDevice's teardown runs after it.
        server.Dispose();
        base.Dispose();
    }

    /// <summary>An account login reply: user 7 "U7" of an organization, of the account type, with the terms version.</summary>
    static string LoginReply(PlayData.LoginAccountType type, int organizationId = 3, int termVersion = 1) =>
        $"[0,7,\"S7\",0,\"Ann\",0,\"North School\",{organizationId},{(int)type},{termVersion},0,0,1,[],\"U7\",\"D7\",0,\"\",\"\",[],0,0,0,0,0,0]";

    /// <summary>
    /// Filters under the same lock that Refused takes on the request list. ToList copies the
    /// matches, so callers can count and index them after the lock is released.
    /// </summary>
    List<LocalServer.Request> Sent(string path) { lock (server.Requests) return server.Requests.Where(r => r.Path == path).ToList(); }

    /// <summary>What each scene file holds, set up when its start component loads: the canvas, the views its fields point at.</summary>
    static void Scene()
    {
        // The title scene's own setup comes first; the three calls after it add the screens and
        // prefabs of the scenes that the title leads to.
        StartTests.TitleSceneStands();
        // InputLogin gets both the ID login screen and the general sign-up screen; the tests then
        // check that only one of them is active.
        Stands<InputLogin>(s => { Place(s, "_inputLogin"); Place(s, "_inputLoginGeneral"); });
        Stands<AccountManagementStart>(s => Place(s, "_accountManagement"));
        Stands<PortalModalStart>(s =>
        {
            // One prefab field per portal mode. For example, "Grammar" sets
            // m_GrammarPortalModalPrefab from Prefabs/PortalModal/m_GrammarPortalModalPrefab.
            foreach (var mode in new[] { "Vocabulary", "Grammar", "Practice", "AIConversation", "General" })
                Set(s, $"m_{mode}PortalModalPrefab", View($"Prefabs/PortalModal/m_{mode}PortalModalPrefab"));
        });
    }

    /// <summary>A screen that the scene holds under its canvas (the view named after the scene and field).</summary>
    static void Place(Component scene, string field) =>
        Set(scene, field, Object.Instantiate(View($"Prefabs/{scene.name}/{field}"), GameObject.Find("uGuiCanvas/Main").transform, false));

    /// <summary>
    /// Scene runs before done on each polled frame, so a scene that loads while waiting is equipped
    /// before the condition reads it. The limit is 600 frames unless given, and the result is
    /// whatever TestHost.Until returns.
    /// </summary>
    static bool Until(Func<bool> done, int frames = 600) => TestHost.Until(() => { Scene(); return done(); }, frames);

    /// <summary>
    /// The condition never holds, so this always waits out all n frames, and it still runs Scene on
    /// each of them.
    /// </summary>
    static void Frames(int n) => Until(() => false, n);

    /// <summary>Starts the scene and waits until it takes taps. The fade's state is static: a fade left by an earlier test
    /// runs on until the title's start ends it, and a tap before that is dropped.</summary>
    static Transform Start(string scene)
    {
        Player.Start(scene);
        // Waits up to 300 frames. Only Title also waits for its fade to end, since a tap made
        // during the fade would be dropped.
        Assert.True(Until(() => Settled(scene) && !(scene == "Title" && FadeManager.IsFade()), 300));
        // Two more frames pass before the first tap.
        Frames(2);
        // The first child under the canvas's Main is the view the test taps, such as the title's
        // own buttons.
        return GameObject.Find("uGuiCanvas/Main").transform.GetChild(0);
    }

    /// <summary>A screen of the scene (active or not).</summary>
    static Transform Screen(string field) => GameObject.Find("uGuiCanvas/Main").transform.Find(field + "(Clone)");

    /// <summary>The log up to the request of another job's scene (what that scene's start does is not this job's).</summary>
    static string Before(string log, string scene)
    {
        // Cuts the log at the marker for the next scene. For a log "A…[Player] scene 'StudyHome'
        // requested…", only "A…" is returned, so exceptions raised by StudyHome's start don't fail
        // the test.
        int end = log.IndexOf($"[Player] scene '{scene}' requested");
        // Fails the test when the scene was never requested, rather than returning the whole log.
        Assert.True(end >= 0, scene + " was not requested");
        return log[..end];
    }

    /// <summary>
    /// Gives the popup up to 300 frames to appear under its key.
    /// </summary>
    static bool Shown(string key) => Until(() => Popup(key) != null, 300);

    /// <summary>
    /// Button names are paths relative to the view, so "pop/ok" is the ok button under pop.
    /// </summary>
    static void Tap(Transform view, string button) => Click(view.Find(button).GetComponent<Button>());

    /// <summary>Once the popup has started, taps its button and runs its close animation.</summary>
    static void Tap(string popup, string button)
    {
        // The popup is looked up after this frame, so it must still exist when the tap is made.
        Frames(1);
        Tap(Popup(popup).transform, button);
        // Forty frames cover the popup's close animation before the next step.
        Frames(40);
    }

    [Fact]
    public void GeneralStartAcceptsTheTermsThenOpensTheGeneralSignUp()
    {
        string log = TestHost.Log(() =>
        {
            // An account type of "General" with the control flag off leaves the general start open
            // to the tap.
            PlayData.Instance.IsLoginAccountType = "General"; PlayData.Instance.GeneralModeControlFlag = false;   // general mode is open
            var title = Start("Title");
            listFails = true;   // the tap ends there, and the title takes the next one
            // This first tap's asset-list fetch gets the empty body set just above.
            Tap(title, "normalLogin");
            // Ten frames pass before listFails is cleared, so the second tap fetches the real
            // list.
            Frames(10);
            listFails = false;
            Tap(title, "normalLogin");
            // The privacy-policy popup appears only after the second tap, once the list has
            // arrived.
            Assert.True(Shown("solvitra_home_normallogin_privacypolicy"));
            Assert.Equal(Resources.Load<TextAsset>("Terms").text, Text(Popup("solvitra_home_normallogin_privacypolicy").transform, "body"));
            Tap("solvitra_home_normallogin_privacypolicy", "ok");
            // OK on the terms leads to InputLogin, where Scene places both login screens.
            Assert.True(Until(() => Settled("InputLogin")));
            Frames(2);
        });
        Assert.DoesNotContain("[Exception]", log);
        // This is 3, from list.json's termVersion, rather than termVersionServer's 1.
        Assert.Equal(3, PlayData.Instance.ContractVersion);   // the list's terms version, agreed
        // General mode shows the sign-up screen and hides the ID login screen.
        Assert.True(Screen("_inputLoginGeneral").gameObject.activeSelf);
        Assert.False(Screen("_inputLogin").gameObject.activeSelf);
    }

    [Theory]
    [InlineData("pop/qr", "OrganizationRegistList")]       // the school's code, read by the camera
    [InlineData("pop/ok", "OrganizationRegistNickName")]   // ID and password
    public void OrganizationStartOffersTheCodeAndTheIdLogin(string button, string scene)
    {
        string log = TestHost.Log(() =>
        {
            // No account is saved, so organizationLogin opens the login popup instead of signing
            // in.
            Tap(Start("Title"), "organizationLogin");
            Assert.True(Shown("LoginPopup"));
            var popup = Popup("LoginPopup").transform;
            Assert.Equal(("学習をはじめる", "ID・パスワードではじめる"), (Text(popup, "pop/subTitle"), Text(popup, "pop/ok/name")));
            Tap("LoginPopup", button);
            // Waits on the active scene rather than Settled, because only the request for the
            // scene is checked.
            Assert.True(Until(() => SceneManager.GetActiveScene().name == scene));
        });
        // Only the log before the chosen scene is requested must be free of exceptions.
        Assert.DoesNotContain("[Exception]", Before(log, scene));
        // A single environment request means the button did not ask twice before moving on.
        Assert.Single(Sent("/api/organization/env"));   // the school terminal's environment, asked first
        Assert.Null(Popup("LoginPopup"));
    }

    /// <summary>Title with a general account saved by an earlier sign-in; its login button signs in again with it.</summary>
    static void SavedAccountSignsIn()
    {
        var data = PlayData.Instance;
        // UserCode and SaveAccountID are both set to "U7", and IsLoginID_PW marks the saved login
        // as an ID and password login.
        data.UserCode = data.SaveAccountID = "U7"; data.SaveAccountPW = "pass1234"; data.LoginStatus = true; data.IsLoginID_PW = true;
        var title = Start("Title");
        // The account-change button shows only because an account is saved.
        Assert.True(title.Find("loginChange").gameObject.activeSelf);
        Tap(title, "organizationLogin");
    }

    [Fact]
    public void SavedAccountSignsInAndAgreesToTheNewTermsFirst()
    {
        termVersionServer = 2;   // newer than the terms the account agreed to
        // The reply's terms version is 1, below the list's termVersionServer of 2, which is what
        // brings up the terms confirmation.
        replies["/api/account/login"] = LoginReply(PlayData.LoginAccountType.DedicatedTerminal);
        string log = TestHost.Log(() =>
        {
            SavedAccountSignsIn();
            // The confirmation comes first; its OK opens the terms popup checked next.
            Assert.True(Shown("solvitra_registconfirm_popup"));
            Tap("solvitra_registconfirm_popup", "ok");
            var terms = Popup("solvitra_organizationregistconfirm").transform;
            Assert.Equal(Resources.Load<TextAsset>("Terms").text, Text(terms, "body"));
            Tap("solvitra_organizationregistconfirm", "ok");
            Assert.True(Until(() => Settled("PlayUseOrganizationNo")));
        });
        Assert.DoesNotContain("[Exception]", log);
        Assert.StartsWith("[\"\",\"U7\",\"pass1234\",", Sent("/api/account/login").Single().Body);   // no login ID; the saved ID and password
        // The agreement sends termVersionServer, 2, as a one-element array.
        Assert.Equal("[2]", Sent("/api/auth/agreement").Single().Body);
        // The user code and device ID come from the reply's "U7" and "D7"; the account type is the
        // one the reply carried.
        Assert.Equal(("U7", "D7", PlayData.LoginAccountType.DedicatedTerminal.ToString()), (PlayData.Instance.UserCode, PlayData.Instance.DeviceID, PlayData.Instance.IsLoginAccountType));
    }

    [Fact]
    public void SavedAccountRefusedByTheServerStaysSignedOut()
    {
        // A negative code with a message, as the server's refusal.
        replies["/api/account/login"] = "[-30001,\"This account is locked.\"]";
        string log = TestHost.Log(() =>
        {
            SavedAccountSignsIn();
            // The login's error handler ends the login; the code goes on to the terms confirmation, whose close returns to Title.
            Assert.True(Shown("solvitra_registconfirm_popup"));
            Tap("solvitra_registconfirm_popup", "ok");
            // The terms popup is closed here rather than accepted.
            Tap("solvitra_organizationregistconfirm", "close");
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "Title" && Popup("solvitra_registconfirm_popup") == null));
        });
        Assert.DoesNotContain("[Exception]", log);
        // The refused login is not retried.
        Assert.Single(Sent("/api/account/login"));
        Assert.Empty(Sent("/api/auth/agreement"));
        // A refused login stores neither the response data nor a session ID.
        Assert.Null(PlayData.Instance.accountLoginResponseData);
        Assert.True(string.IsNullOrEmpty(PlayData.Instance.SessionId));
    }

    [Fact]
    public void AccountManagementShowsTheSavedAccountsAndSwitchesToTheChosenOne()
    {
        Transform screen = null;
        string log = TestHost.Log(() =>
        {
            var data = PlayData.Instance;
            // The account in use is "U0", with "pw0", signed in by ID and password.
            data.UserCode = data.SaveAccountID = "U0"; data.SaveAccountPW = "pw0"; data.IsLoginID_PW = true; data.LoginStatus = true;
            data.IsLoginAccountType = "DedicatedTerminal"; data.MailOrganizationName = "East School"; data.MailOrganizationID = 5;
            var saved = UserDataSave.Instance;
            // Initialization is called on the saved list before the two accounts are added.
            saved.Initialization();
            // "U2" is saved before "U1", yet the screen below puts "U1" in slot 0 and "U2" in slot
            // 1.
            foreach (var (code, school) in new[] { ("U2", "South School"), ("U1", "North School") })
                saved.SaveData(saved.SetUserData(new UserData { UserCode = code, Password = "pw", OrganizationName = school, LoginAccountType = "DedicatedTerminal" }));

            Tap(Start("Title"), "loginChange");
            Assert.True(Until(() => Settled("AccountManagement")));
            screen = Screen("_accountManagement");
            // The top row shows the account in use; the school ID 5 appears as the text "5".
            Assert.Equal(("U0", "East School", "5"), (Text(screen, "exists/top/accountId"), Text(screen, "exists/top/organizationName"), Text(screen, "exists/top/organizationId")));
            Assert.Equal("U1" + Environment.NewLine + "North School", Text(screen, "exists/account0/name"));
            Assert.Equal("U2" + Environment.NewLine + "South School", Text(screen, "exists/account1/name"));
            // Two saved accounts fill two slots, so the third slot stays hidden.
            Assert.False(screen.Find("exists/account2").gameObject.activeSelf);

            // A registration that the server refuses leaves the screen taking taps.
            replies["/api/organization/env"] = "[-30001,\"Refused.\"]";
            Tap(screen, "exists/add");
            Assert.True(Shown("LoginPopup"));
            Tap("LoginPopup", "pop/ok");
            // Waits for the one refused environment request. The five frames that follow let the
            // refusal be handled before the next tap.
            Assert.True(Until(() => Sent("/api/organization/env").Count == 1));
            Frames(5);

            // The chosen account becomes the active one; the one in use takes its place in the list.
            Tap(screen, "exists/account1");
            // The scene loads again, so a new screen instance replaces the old one; comparing
            // against the old reference waits for that reload.
            Assert.True(Until(() => Settled("AccountManagement") && Screen("_accountManagement") != screen));
            screen = Screen("_accountManagement");
            Frames(2);
            // "U2" is now the active account.
            Assert.Equal(("U2", "South School"), (Text(screen, "exists/top/accountId"), Text(screen, "exists/top/organizationName")));
            // "U0", the account that was in use, moves into the first slot.
            Assert.Equal("U0" + Environment.NewLine + "East School", Text(screen, "exists/account0/name"));

            Tap(screen, "back");
            Assert.True(Until(() => Settled("Title")));
        });
        Assert.DoesNotContain("[Exception]", log);
        // The password comes from the saved entry for "U2", "pw".
        Assert.Equal(("U2", "pw"), (PlayData.Instance.UserCode, PlayData.Instance.SaveAccountPW));
        // "U2" leaves the saved list and "U0" joins it.
        Assert.Equal(new[] { "U0", "U1" }, UserDataSave.Instance.GetUserDataList().Select(u => u.UserCode));
    }

    /// <summary>What Title has done before its login screens: the saved accounts read, the asset list fetched.</summary>
    static void AfterTitle()
    {
        UserDataSave.Instance.Initialization();
        // The asset list is fetched from the local server here. Its path is outside /api/, so
        // Refused's check ignores it.
        AssetBundleManager.Instance.Initialize();
        // Waits until the manager reports Success, as it would after Title.
        Assert.True(TestHost.Until(() => AssetBundleManager.Instance.isStatus == AssetBundleManager.Status.Success));
    }

    /// <summary>A tap on the screen's login that shows its error and sends nothing.</summary>
    void Refused(Transform screen, string error)
    {
        Tap(screen, "login");
        // Five frames let the screen show its error before it is checked.
        Frames(5);
        Assert.True(screen.Find(error).gameObject.activeSelf);
        // No request under /api/ may have been recorded at all, so a refusal must be decided by
        // the screen alone.
        lock (server.Requests) Assert.DoesNotContain(server.Requests, r => r.Path.StartsWith("/api/"));
    }

    /// <summary>
    /// Sets the field's text directly, without a keyboard.
    /// </summary>
    static void Type(Transform screen, string field, string text) => screen.Find(field).GetComponent<InputField>().text = text;

    [Fact]
    public void IdLoginRefusesAnEmptyFieldAndAWrongPasswordThenConfirmsTheAccountAndSignsIn()
    {
        replies["/api/account/confirm"] = "[-30002,\"Wrong password.\"]";   // at first
        replies["/api/account/login"] = LoginReply(PlayData.LoginAccountType.DedicatedTerminal);
        string log = TestHost.Log(() =>
        {
            AfterTitle();
            // isCreateGeneral is not set, so InputLogin shows the ID login screen.
            Start("InputLogin");
            var screen = Screen("_inputLogin");
            Assert.False(Screen("_inputLoginGeneral").gameObject.activeSelf);
            Assert.Equal(("ID・パスワードでログイン", "ログイン"), (Text(screen, "titleBar"), Text(screen, "login/name")));
            // An ID with no password, which is the empty-field case refused next.
            Type(screen, "id", "T0002");
            Refused(screen, "errorMessage");   // no password
            Assert.True(screen.Find("id").gameObject.activeInHierarchy && screen.Find("pw").gameObject.activeInHierarchy);   // left to correct

            // The server refuses the password: the login ends there and takes a tap again.
            Type(screen, "pw", "wrong");
            Tap(screen, "login");
            // The confirmation request goes out with the wrong password; the test waits for it to
            // be recorded.
            Assert.True(Until(() => Sent("/api/account/confirm").Count == 1));
            Frames(5);
            // Changed between taps, so only the second confirmation gets the success reply.
            replies["/api/account/confirm"] = "[0,\"North School\",0,4]";   // a dedicated terminal's account, not yet in a school
            Type(screen, "pw", "pass1234");
            Tap(screen, "login");
            // The school's sign-in ends with its completion popup; its OK goes on.
            Assert.True(Shown("solvitra_group_login_comp_popup"));
            Assert.Equal("団体登録完了", Text(Popup("solvitra_group_login_comp_popup").transform, "txt_message"));
            // This popup's button is tapped through its view, with no close-animation wait.
            Tap(Popup("solvitra_group_login_comp_popup").transform, "bt_ok");
            Assert.True(Until(() => Settled("PlayUseOrganizationNo")));
        });
        Assert.DoesNotContain("[Exception]", log);
        // The password is element 2 of each confirmation body: "wrong" first, then "pass1234".
        Assert.Equal(new[] { "wrong", "pass1234" }, Sent("/api/account/confirm").Select(r => Newtonsoft.Json.Linq.JArray.Parse(r.Body)[2].ToString()));
        // The login sends an empty login ID, then the typed ID "T0002" and the accepted password.
        Assert.StartsWith("[\"\",\"T0002\",\"pass1234\",", Sent("/api/account/login").Single().Body);
        Assert.Equal(("U7", "North School", PlayData.LoginAccountType.DedicatedTerminal.ToString()),
            (PlayData.Instance.UserCode, PlayData.Instance.MailOrganizationName, PlayData.Instance.IsLoginAccountType));
    }

    [Fact]
    public void GeneralSignUpRefusesAShortPasswordThenRegisters()
    {
        // A login-shaped reply with organization 0.
        replies["/api/account/regist"] = LoginReply(PlayData.LoginAccountType.DedicatedTerminal, organizationId: 0);
        string log = TestHost.Log(() =>
        {
            AfterTitle();
            // Makes InputLogin show the sign-up screen.
            PlayData.Instance.isCreateGeneral = true;
            Start("InputLogin");
            var screen = Screen("_inputLoginGeneral");
            Assert.False(Screen("_inputLogin").gameObject.activeSelf);
            // Seven characters, one fewer than the 8-character minimum the test expects.
            Type(screen, "pw", "1234567");
            Refused(screen, "validationError");   // shorter than 8

            Type(screen, "pw", "pass1234");
            // Setting an 8-character password already hides the error before any tap.
            Assert.False(screen.Find("validationError").gameObject.activeSelf);
            Tap(screen, "login");
            // A successful registration moves on to InputEntryCord.
            Assert.True(Until(() => Settled("InputEntryCord")));
        });
        Assert.DoesNotContain("[Exception]", log);
        Assert.Contains("\"pass1234\"", Sent("/api/account/regist").Single().Body);
        // The saved ID is the reply's user code "U7", the password is the typed one, and the
        // account counts as signed in.
        Assert.Equal(("U7", "pass1234", true), (PlayData.Instance.SaveAccountID, PlayData.Instance.SaveAccountPW, PlayData.Instance.LoginStatus));
    }

    /// <summary>
    /// Each row gives a mode, the controller the popup must carry, an optional child path and its
    /// text, and the scene its OK reaches, or null where OK is not tested.
    /// </summary>
    [Theory]
    [InlineData(WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING, typeof(VocabularyPortalmodalController), null, null, "StudyHome")]
    [InlineData(WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE, typeof(GrammarPortalmodalController), "questionNum", "全 1 問", "SentenceGame")]
    [InlineData(WebApiManager.OrganizationLessonListResponse.ContentCase.PRACTICE, typeof(RolePlayModalController), "character/name", "アン", null)]
    [InlineData(WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK, typeof(AIConversationModalController), "character/name", "アン", null)]
    [InlineData(WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING, typeof(GeneralModalController), "content", "Lesson 5", null)]
    public void PortalOpensThePopupOfTheLessonsMode(WebApiManager.OrganizationLessonListResponse.ContentCase mode, Type popup, string child, string text, string game)
    {
        // Lesson 5 of teaching material 2, with Ann to talk to, and its downloaded data: the sentence game's level and one
        // question, the AI talk's prompt, the practice's script, the characters' numbers.
        var content = new WebApiManager.OrganizationLessonListResponse.ContentList { contentCase = (int)mode, contentID = 5, lpt = 1, title = "Lesson 5",
            characterList = new() { new() { characterId = 1, characterNameJp = "アン", characterNameEn = "Ann" } } };
        // The bundle name joins material 2 and lesson 5, matching isTeachingMaterialsID and
        // contentID set below.
        Bundle("org_2_5", ("level", "1"), ("minigame_sentence_level1", "\"1\",\"Q\",\"C\""),
            ("prompt", "{\"defaultCharacter\":\"Ann\",\"first\":{\"prompt\":\"Hi\"},\"second\":{\"prompt\":\"Go on\"}}"),
            ("5", "{\"Ver\":2,\"Name\":\"S5\",\"IPA\":\"0\",\"Config\":{\"NumberOfCharacters\":1,\"DefaultCharacters\":[\"Ann\"]},\"ScenarioList\":[\"Start\",\"End\"]}"));
        // Maps the character's name to its number.
        Bundle("commontext_project", ("ChearToNumber", "Ann,1"));
        Transform shown = null;
        string log = TestHost.Log(() =>
        {
            var data = PlayData.Instance;
            data.isOrganization = true; data.IsSolvitraFlag = true; data.isTeachingMaterialsID = 2;
            data.isOrganizationLessonLists = new() { contens = new() { content } };
            // Makes the single listed lesson the one being played.
            data.SetPlayGameInfoSolvitra(content);
            shown = Start("PortalModal");
        });
        Assert.DoesNotContain("[Exception]", log);
        Assert.Null(Popup("solvitra_error_small_popup"));
        // The popup's root carries a component of exactly the row's controller type.
        Assert.Contains(shown.GetComponents<MonoBehaviour>(), c => c.GetType() == popup);
        // Rows without a child path skip the text check.
        if (child != null) Assert.Equal(text, Text(shown, child));
        // Rows without a game scene end here, before OK is tapped.
        if (game == null) return;

        // Its start starts the lesson on the server, then the game; a refused start goes back to the study home.
        replies["/api/organization/start"] = game == "StudyHome" ? "[5]" : "[0,0,[],0,1]";
        log = TestHost.Log(() =>
        {
            Tap(shown, "ok");
            Assert.True(Until(() => SceneManager.GetActiveScene().name == game));
        });
        Assert.DoesNotContain("[Exception]", Before(log, game));
        // The start sends the mode's number, lesson 5, 0 and material 2; for example,
        // [{LIGHTNING's value},5,0,2].
        Assert.Equal($"[{(int)mode},5,0,2]", Sent("/api/organization/start").Single().Body);
        // The flag is set once the start request has been made.
        Assert.True(PlayData.Instance.isVoiceRecognitionSwitchingEnabled);
    }

    [Fact]
    public void APortalsCancelGoesBackToTheStudyHomesTopWhenItsUnitNoLongerListsTheLesson()
    {
        // Lesson 5 of the portal; the unit that the study home loads lists lesson 1's content 201 alone.
        var content = new WebApiManager.OrganizationLessonListResponse.ContentList { contentCase = (int)WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING,
            contentID = 5, lpt = 1, title = "Lesson 5" };
        // The unit lists one lesson with content 201, so lesson 5 is not in it.
        replies["/api/material/lesson_list"] = "[0,[\"Unit 3\"],0,[[1,11,\"Greetings\",1,1,[[101,201,0,1,\"Hello\",0]],[]]]]";
        replies["/api/material/user_info"] = "[0,\"Hanako\",\"S01\",\"hana\",\"Sakura School\",0,0,3,5,\"Every day\",1]";
        GameObject home = null;
        string log = TestHost.Log(() =>
        {
            var data = PlayData.Instance;
            data.isOrganization = true; data.IsSolvitraFlag = true; data.isTeachingMaterialsID = 2;
            // The study home reads the user code from the stored login response.
            data.accountLoginResponseData = new WebApiManager.AccountLoginResponse { userCode = "U-7" };
            data.isOrganizationLessonLists = new() { contens = new() { content } };
            data.SetPlayGameInfoSolvitra(content);
            Tap(Start("PortalModal"), "cancel");
            // Adds InitializeUI to the study home's manager when it loads. The wait ends once the
            // home layout exists, holds a lesson top content, and its fade has ended.
            Assert.True(Until(() => Stands<Project.StudyHome.StudyHomeManager>(s => s.gameObject.AddComponent<InitializeUI>())
                && (home = GameObject.Find("uGuiCanvas/Main/root_solvitra_home_layout_root(Clone)")) != null
                && home.GetComponentInChildren<StudyHomeLessonTopContent>() != null && !FadeManager.IsFade(), 300));
            // Sixty frames let the home choose between its top page and its lesson list.
            Frames(60);
        });
        Assert.DoesNotContain("[Exception]", log);
        // Lesson 5 is absent from the unit, so the top page shows and the list stays hidden.
        Assert.True(home.transform.Find("lesson/top").gameObject.activeSelf);
        Assert.False(home.transform.Find("lesson/list").gameObject.activeSelf);
    }

    [Theory]
    [InlineData(WebApiManager.OrganizationLessonListResponse.ContentCase.PRACTICE, "Alicia")]
    [InlineData(WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK, "John")]
    public void APopupWithoutCharactersComesBackFromItsCharacterPage(WebApiManager.OrganizationLessonListResponse.ContentCase mode, string name)
    {
        // Lesson 5 came without its character list: the popup shows its stand-in character, which its character page lists.
        var content = new WebApiManager.OrganizationLessonListResponse.ContentList { contentCase = (int)mode, contentID = 5, lpt = 1, title = "Lesson 5" };
        Bundle("org_2_5", ("prompt", "{\"defaultCharacter\":\"Ann\",\"first\":{\"prompt\":\"Hi\"},\"second\":{\"prompt\":\"Go on\"}}"),
            ("5", "{\"Ver\":2,\"Name\":\"S5\",\"IPA\":\"0\",\"Config\":{\"NumberOfCharacters\":1,\"DefaultCharacters\":[\"Ann\"]},\"ScenarioList\":[\"Start\",\"End\"]}"));
        Transform shown = null;
        string log = TestHost.Log(() =>
        {
            var data = PlayData.Instance;
            data.isOrganization = true; data.IsSolvitraFlag = true; data.isTeachingMaterialsID = 2;
            data.isOrganizationLessonLists = new() { contens = new() { content } };
            data.SetPlayGameInfoSolvitra(content);
            shown = Start("PortalModal");
            // Taken before the tap, so the same page object is checked after it is hidden.
            var page = shown.Find("characterChange");
            Tap(shown, "chara");
            // The character page lists one panel.
            Assert.True(Until(() => page.Find("panels").childCount == 1 && !FadeManager.IsFade()));
            Tap(shown, "charaBack");
            Assert.True(Until(() => !page.gameObject.activeSelf && !FadeManager.IsFade()));
        });
        Assert.DoesNotContain("[Exception]", log);
        // The name depends on the mode ("Alicia" for practice, "John" for AI talk) and is not the
        // prompt's default character.
        Assert.Equal(name, Text(shown, "character/name"));
    }

    /// <summary>
    /// The paid flag in the server's reply picks the popup and the text resource it shows.
    /// </summary>
    [Theory]
    [InlineData(0, "solvitra_home_ok_small", "NoContractDialogText")]
    [InlineData(1, "solvitra_home_purchase", "NotExpireText")]   // paid, with no expiry date
    public void PurchaseCheckShowsNoContractOrThePurchaseAsTheServerAnswers(int paid, string popup, string text)
    {
        replies["/api/auth/continue"] = "[0,0,7,\"S7\"]";        // the account continues
        replies["/api/auth/login"] = $"[0,7,\"S7\",0,\"Ann\",{paid}]";  // with the server's purchase flag
        string log = TestHost.Log(() =>
        {
            // LoginId "L7" is what the purchase check sends first.
            PlayData.Instance.UserCode = "U7"; PlayData.Instance.LoginId = "L7";
            Tap(Start("Title"), "support");
            Assert.True(Shown("solvitra_home_support"));
            Tap("solvitra_home_support", "subscriptionCancel");
            Assert.True(Shown(popup));
        });
        Assert.DoesNotContain("[Exception]", log);
        // The body is the resource under PurchaseCheck/ named by the row.
        Assert.Equal(Resources.Load<TextAsset>("PurchaseCheck/" + text).text, Text(Popup(popup).transform, "body"));
        // isIAP follows the flag: true only for paid 1.
        Assert.Equal(paid == 1, PlayData.Instance.isIAP);
        // The auth login body leads with the stored login ID.
        Assert.StartsWith("[\"L7\",", Sent("/api/auth/login").Single().Body);
    }

    [Fact]
    public void SupportInquiryOpensAMailToTheSupportCentre()
    {
        string log = TestHost.Log(() =>
        {
            PlayData.Instance.UserCode = "U7";
            var title = Start("Title");
            Tap(title, "support");
            Assert.True(Shown("solvitra_home_support"));
            Assert.Equal("サポート", Text(Popup("solvitra_home_support").transform, "subTitle"));
            Tap("solvitra_home_support", "inquiry");
            Assert.Equal("お問い合わせ", Text(Popup("solvitra_home_inquiry").transform, "subTitle"));
            Tap("solvitra_home_inquiry", "ok");
            // The inquiry's OK opens the mail and leaves the popup in place.
            Assert.NotNull(Popup("solvitra_home_inquiry"));   // it stays open for another mail
            Tap("solvitra_home_inquiry", "cancel");
            Tap("solvitra_home_support", "cancel");
            Assert.Null(Popup("solvitra_home_inquiry"));
            Assert.Null(Popup("solvitra_home_support"));
            // A second tap on support after both popups close shows the title still takes taps.
            Tap(title, "support");   // the title takes taps again
            Assert.True(Shown("solvitra_home_support"));
        });
        Assert.DoesNotContain("[Exception]", log);
        // Single fails if the mail was opened more than once, or never.
        var mail = log.Split('\n').Single(l => l.Contains("Application.OpenURL"));
        Assert.StartsWith("[Log] Application.OpenURL: mailto:support@brightway.example?subject=", mail);
        // The user code is escaped the way the URL carries it, so the expected text is escaped
        // with Uri.EscapeDataString too.
        Assert.Contains(Uri.EscapeDataString("ユーザーコード：U7"), mail);
    }

    /// <summary>
    /// Each row gives the server's reply, the message shown, and the user code left afterwards.
    /// </summary>
    [Theory]
    [InlineData("[0]", "アカウントを削除しました", "")]
    [InlineData("[-30001,\"Refused.\"]", "アカウントの削除に失敗しました", "U7")]   // the server keeps the account, and so does the game
    public void SupportDeletesAGeneralAccountAfterAsking(string reply, string said, string userCode)
    {
        replies["/api/account/delete"] = reply;
        string log = TestHost.Log(() =>
        {
            PlayData.Instance.UserCode = "U7"; PlayData.Instance.LoginStatus = true;
            Tap(Start("Title"), "support");
            Assert.True(Shown("solvitra_home_support"));
            Tap("solvitra_home_support", "accountDelete");
            // The confirmation shows the general-account cancellation text.
            Assert.Equal(Resources.Load<TextAsset>("ContractCancel/ContractCancel_General").text, Text(Popup("solvitra_home_okcancel_small2").transform, "body"));
            Tap("solvitra_home_okcancel_small2", "ok");
            Assert.True(Shown("solvitra_home_ok_small"));
            Assert.Equal(said, Text(Popup("solvitra_home_ok_small").transform, "body"));
            Tap("solvitra_home_ok_small", "ok");
            // Boot is reached whether the deletion succeeded or not.
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "Boot"));   // it starts over
        });
        Assert.DoesNotContain("[Exception]", log);
        Assert.Single(Sent("/api/account/delete"));
        // On success the user code becomes "" and the account is signed out; on refusal "U7" and
        // the sign-in remain.
        Assert.Equal((userCode, userCode != ""), (PlayData.Instance.UserCode, PlayData.Instance.LoginStatus));
    }

    [Fact]
    public void SupportLogsOutAndStartsOver()
    {
        string log = TestHost.Log(() =>
        {
            var data = PlayData.Instance;
            // A session ID is set so the logout has one to end.
            data.UserCode = data.SaveAccountID = "U7"; data.SaveAccountPW = "pass1234"; data.IsLoginID_PW = true; data.LoginStatus = true; data.SessionId = "S7";
            Tap(Start("Title"), "support");
            Assert.True(Shown("solvitra_home_support"));
            Tap("solvitra_home_support", "logout");
            // The logout confirmation shows the user code.
            Assert.Equal("U7", Text(Popup("LogOutPopup").transform, "body"));
            Tap("LogOutPopup", "ok");
            Assert.True(Shown("solvitra_home_ok_small"));
            Assert.Equal("ログアウトしました", Text(Popup("solvitra_home_ok_small").transform, "body"));
            Tap("solvitra_home_ok_small", "ok");
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "Boot"));
        });
        Assert.DoesNotContain("[Exception]", log);
        // A single logout request was sent.
        Assert.Single(Sent("/api/account/logout"));
        // The user code is cleared after the logout.
        Assert.True(string.IsNullOrEmpty(PlayData.Instance.UserCode));
    }
}
