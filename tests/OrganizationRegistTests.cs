/*
 * These tests drive the organization registration, class list, material adding and download scenes
 * from start to finish against a LocalServer mapped to ApiHost. They check the path and body of
 * each request a scene sends and the PlayData state it leaves behind. Each test seeds PlayData or
 * the stubbed camera, starts a scene with Player.Start, then steps frames through Until, which
 * prepares each scene's controllers before it tests its condition. Tap and Click press buttons as
 * a user would. TestHost.Log collects the run's log so that each test can assert that no exception
 * was logged.
 */
using System;
using System.Linq;
using System.Reflection;
using Project.Common;
using Project.Download;
using Project.OrganizationRegist;
using StubHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scenes;
using Object = UnityEngine.Object;

/// <summary>Organization registration by the camera's code, its confirmation and class list, a teaching material by code, the content download.</summary>
public class OrganizationRegistTests : FreshDevice
{
    /// <summary>
    /// The host that every LocalServer here is mapped to with Map, so the scenes' web requests
    /// reach the test's handler lambda, which picks a status and body by request path.
    /// </summary>
    const string ApiHost = "api.learning-service.example";

    /// <summary>
    /// Resets the webcam image and the paid-account flag that tests set on shared static state,
    /// then runs FreshDevice's own teardown after those resets.
    /// </summary>
    public override void Dispose()
    {
        Settings.WebCamImage = null;
        PlayData.Instance.IsPaidAccount = false;
        base.Dispose();
    }

    /// <summary>Runs frames (paced for the code reader's worker) while each scene gets its canvas, until the condition holds.</summary>
    static bool Until(Func<bool> done, int frames = 600) => SpeechTests.Paced(() =>
    {
        // Stands is called again on every paced frame for each controller type, so a scene loaded
        // partway through the wait is picked up on the next frame.
        Stands<OrganizationRegistStart>(); Stands<OrganizationRegistConfStart>(); Stands<OrganizationRegistListStart>(); Stands<MaterialAddQR>();
        // DownloadStart also gets its two main-panel prefabs and its texture pack written into
        // fields by name through Set, with ScenarioTests.NoTextures as the pack.
        Stands<DownloadStart>(s =>
        {
            Set(s, "m_solvitra_prefabMainPanel", View("Prefabs/Download/m_solvitra_prefabMainPanel"));
            Set(s, "m_prefabMainPanel", View("Prefabs/Download/m_prefabMainPanel"));
            Set(s, "m_texUVFilePack", ScenarioTests.NoTextures);
        });
        // The condition is checked only after the setup calls on each frame, and Until returns
        // false when it never held within the frame budget; some tests assert exactly that.
        return done();
    }, frames);

    /// <summary>
    /// True only once the active scene has switched, so it marks the end of a scene transition
    /// rather than a scene that is merely loading.
    /// </summary>
    static bool Loaded(string scene) => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == scene;

    /// <summary>
    /// FindObjectsOfType skips inactive objects by default, so only visible labels count, and
    /// Contains lets a label match when it holds more text around the phrase.
    /// </summary>
    static bool Shows(string text) => Object.FindObjectsOfType<Text>().Any(t => t.text.Contains(text));

    /// <summary>Once the shown popup has started, a tap on the button its controller holds in the field.</summary>
    static void Tap<T>(string field) where T : Component
    {
        // One frame passes first so the popup that was just shown has started before its fields
        // are read.
        TestHost.Frames(1);
        // Inactive instances of the same controller are skipped; First throws when no active one
        // exists.
        var popup = Object.FindObjectsOfType<T>().First(p => p.gameObject.activeInHierarchy);
        // GetField with NonPublic does not return private fields declared on base classes, so the
        // loop climbs BaseType until some class in the chain declares the field; if none does, t
        // reaches null and the call throws.
        for (var t = typeof(T); ; t = t.BaseType)
            if (t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) is FieldInfo f) { Click((Component)f.GetValue(popup)); return; }
    }

    /// <summary>
    /// A new ReadResult on each access, carrying the same organization, class and login ID parts as
    /// the camera code the first test reads last, so later tests can start past the camera.
    /// </summary>
    static QRReaderController.ReadResult Read => new QRReaderController.ReadResult
        { organizationCode = "ORG1", organizationName = "North School", affiliationCode = "AFF1", affiliationName = "Class A", loginId = "T0002" };

    [Fact]
    public void TheCameraCodeIsCheckedAndTheConfirmationShowsTheSchoolAndClass()
    {
        // confirm2 gets its own reply and every other path, check_qrcode included, gets the check
        // reply with the school and class names.
        using var server = new LocalServer(r => (200, r.Path == "/api/organization/confirm2" ? "[0,\"\",\"\"]" : "[0,1,\"North School\",3,\"Class A\",4,1]")).Map(ApiHost);
        CodeCheckController check = null;
        string log = TestHost.Log(() =>
        {
            // A blank picture: the reader keeps scanning and asks nothing.
            DeviceTests.Camera(null);
            Player.Start("OrganizationRegist");
            // Used only as a fixed 90-frame wait: the condition never holds and the result is
            // ignored.
            Until(() => false, 90);
            Assert.Empty(server.Requests);

            // A new shared code (a login ID alone) gets the shared terminal's confirmation.
            DeviceTests.Camera("valtavo/new///T0003");
            Player.Start("OrganizationRegist");
            // check is captured inside the condition so the labels are read from the same
            // controller the wait found.
            Assert.True(Until(() => Settled("OrganizationRegistConf") && (check = Object.FindObjectOfType<CodeCheckController>()) != null));
            TestHost.Frames(2);
            Assert.Equal(("ログイン完了", "開始"), (Text(check, "txt_title (TextView)"), Text(check, "bt_ok/txt_ok (TextView)")));
            // A shared code causes two calls in this order: check_qrcode first, then confirm2.
            Assert.Equal(new[] { "/api/organization/check_qrcode", "/api/organization/confirm2" }, server.Requests.Select(r => r.Path));
            Assert.True(PlayData.Instance.isQRReaderControllerReadResult.isNewQR);

            // A full code with organization, class and login ID parts; the assertions after the
            // log check the request it sends and the names the confirmation shows.
            DeviceTests.Camera("valtavo/ORG1/AFF1/T0002");
            Player.Start("OrganizationRegist");
            Assert.True(Until(() => Settled("OrganizationRegistConf") && (check = Object.FindObjectOfType<CodeCheckController>()) != null));
            TestHost.Frames(2);
        });
        Assert.DoesNotContain("[Exception]", log);
        var req = server.Requests.Last();
        // The last request carries the login ID with the exclusive account type, whereas the
        // shared code above led to the extra confirm2 call.
        Assert.Equal(("/api/organization/check_qrcode", "[\"T0002\",\"ACCOUNT_TYPE_EXCLUSIVE\"]"), (req.Path, req.Body));
        Assert.Equal(("North School", "Class A"), (Text(check, "tbl_info (AbsoluteLayout)/txt_org (TextView)"), Text(check, "tbl_info (AbsoluteLayout)/txt_aff (TextView)")));
        Assert.Equal("T0002", PlayData.Instance.isQRReaderControllerReadResult.loginId);
    }

    [Fact]
    public void TheConfirmationRegistersTheReadAccount()
    {
        // The login: user 5, organization 7 "North School", a dedicated terminal (4), terms version 100, a school.
        using var server = new LocalServer(r => (200, "[0,5,\"S5\",0,\"Taro\",0,\"North School\",7,4,100,0,0,1,[],\"U5\",\"D5\",0,\"\",\"\",[],0,0,0,0,0,0]")).Map(ApiHost);
        // Putting the read result straight into PlayData lets the confirmation scene start without
        // any camera read.
        PlayData.Instance.isQRReaderControllerReadResult = Read;
        UserDataSave.Instance.Initialization();   // as the title does
        string log = TestHost.Log(() =>
        {
            Player.Start("OrganizationRegistConf");
            Assert.True(Until(() => Object.FindObjectOfType<CodeCheckController>() != null));
            TestHost.Frames(2);
            var check = Object.FindObjectOfType<CodeCheckController>();
            Assert.Equal(("North School", "Class A"), (Text(check, "tbl_info (AbsoluteLayout)/txt_org (TextView)"), Text(check, "tbl_info (AbsoluteLayout)/txt_aff (TextView)")));
            // OK on the confirmation sends the login; the completion popup appears only after that
            // call is answered.
            Tap<CodeCheckController>("m_okButton");
            Assert.True(Until(() => Shows("団体登録完了")));
            // The popup is found by the name of its instantiated prefab, which Unity suffixes with
            // (Clone).
            Click(GameObject.Find("solvitra_group_login_comp_popup(Clone)/bt_ok").GetComponent<Button>());
            Assert.True(Until(() => Loaded("PlayUseOrganizationNo")));
        });
        Assert.DoesNotContain("[Exception]", log);
        // Single fails unless the login is the only request made during the whole flow.
        var req = server.Requests.Single();
        Assert.Equal("/api/account/login", req.Path);
        // Only the start of the body is checked: the login ID followed by two empty strings.
        Assert.StartsWith("[\"T0002\",\"\",\"\",", req.Body);
        // OrganizationCode comes from the read result (ORG1), not from the response's organization
        // 7; the user code U5 and the dedicated terminal type come from the response.
        Assert.Equal(("ORG1", "U5", "DedicatedTerminal", true), (PlayData.Instance.OrganizationCode, PlayData.Instance.UserCode, PlayData.Instance.IsLoginAccountType, PlayData.Instance.LoginStatus));
    }

    [Fact]
    public void TheClassListSignsInAndTheChosenClassGoesToTheDownload()
    {
        // The organization login: two classes, "Class B" with material 6 and font 1.
        using var server = new LocalServer(r => r.Path == "/api/organization/login"
            ? (200, "[0,9,\"S9\",0,\"Taro\",0,\"North School\",7,\"\",0,[[\"Class A\",11,5,0],[\"Class B\",12,6,1]],\"U9\",\"D9\",0,0,0,\"\"]")
            : (404, "")).Map(ApiHost);
        PlayData.Instance.isQRReaderControllerReadResult = Read;
        string log = TestHost.Log(() =>
        {
            Player.Start("OrganizationRegistList");
            // The wait lasts until both class rows exist and no fade is running before any row is
            // clicked.
            Assert.True(Until(() => Object.FindObjectsOfType<BtCellButtonController>().Length == 2 && !FadeManager.IsFade()));
            TestHost.Frames(2);
            var classes = Object.FindObjectsOfType<BtCellButtonController>();
            Assert.Equal(new[] { "Class A", "Class B" }, classes.Select(c => Text(c, "txt_label (TextView)")));
            // Index 1 is Class B, as the assertion on the previous line shows.
            Click(classes[1]);
            Assert.True(Until(() => Shows("Class B\nGROUP MODE を開始します。")));
            Tap<PopupS_Controller>("m_buttonOK");
            Assert.True(Until(() => Loaded("Download")));
        });
        Assert.DoesNotContain("[Exception]", log);
        var login = server.Requests.First();
        Assert.Equal("/api/organization/login", login.Path);
        Assert.StartsWith("[\"ORG1\",\"T0002\",", login.Body);
        // The chosen row ["Class B",12,6,1] sets the class ID to 12, the material ID to 6 and the
        // font ID to 1, and marks the session as an organization one.
        Assert.Equal((12, 6, 1, true), (PlayData.Instance.isAffiliationID, PlayData.Instance.isTeachingMaterialsID, PlayData.Instance.fontID, PlayData.Instance.isOrganization));
    }

    /// <summary>A school's material list: the code's material is added and listed with the snack bar, its unit opens the download.</summary>
    [Fact]
    public void AMaterialCodeIsAddedAfterTheOkPopupAndAnOrganizationCodeIsRefused()
    {
        // qr_info and unit_list get their own bodies; any other path, including add, gets the
        // material list reply.
        using var server = new LocalServer(r => (200, r.Path == "/api/material/qr_info"
            ? "[0,11,\"Class A\",null,null,[[21,\"Atlas L1\",0,null,null]]]"
            : r.Path == "/api/material/unit_list" ? "[0,0,0,11,[[31,\"Unit 1\",\"Hello\"]]]"
            : "[0,[[11,\"Class A\",null,null,[[21,\"Atlas L1\",0,null,null]]]]]")).Map(ApiHost);
        PlayData.Instance.accountLoginResponseData = new WebApiManager.AccountLoginResponse();
        PlayData.Instance.IsSolvitraFlag = true;
        PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.DedicatedTerminal.ToString();
        PlayData.Instance.IsPaidAccount = true;   // the login's isAzureTTS
        Animator snackBar = null;
        string log = TestHost.Log(() =>
        {
            // An organization's code is not a material's: a popup says so and nothing is asked.
            DeviceTests.Camera("valtavo/ORG1/AFF1/T0002");
            Player.Start("MaterialAddQR");
            Assert.True(Until(() => Shows("教材の二次元コードではありません")));
            Until(() => false, 30);
            Assert.Empty(server.Requests);

            // The last part of this code, HASH1, is the body sent to both qr_info and add.
            DeviceTests.Camera("studyassist_classroom/1/HASH1");
            Player.Start("MaterialAddQR");
            Assert.True(Until(() => Shows("この教材を追加しますか？") && Shows("Atlas L1")));
            Tap<PopupTeachingMaterialAdd>("m_okButton");
            // Success shows the snack bar; the test waits for its show animation state and later
            // for its hide state.
            Assert.True(Until(() => (snackBar = Object.FindObjectOfType<Solvitra_TeachingMaterialSnackBarController>()?.GetComponent<Animator>()) != null
                && snackBar.GetCurrentAnimatorStateInfo(0).IsName("SnackBarShowAnimation")));
            // The flag is already false while the bar is still showing.
            Assert.False(PlayData.Instance.IsMaterialAddSnackBar);
            var material = Object.FindObjectOfType<TeachingMaterialListContentController>();
            Assert.Equal(("Atlas L1", "Class A"), (Text(material, "button/name"), Text(snackBar.transform.parent, "classChange/text")));
            Assert.True(Until(() => snackBar.GetCurrentAnimatorStateInfo(0).IsName("SnackBarHideAnimation")));

            Click(material.transform.Find("button").GetComponent<Button>());
            // the unit rows open out, the arrow turned up
            Assert.True(Until(() => material.transform.Find("units").GetComponent<VerticalLayoutGroup>().spacing == 1));
            Assert.True(Shows("Unit 1") && material.transform.Find("button/up").gameObject.activeSelf);
            Click(Object.FindObjectOfType<Solvitra_TeachingMaterialUnitContentController>());
            Assert.True(Until(() => Shows("この教材の内容を学びますか？")));
            Tap<Solvitra_PopupController>("m_okButton");
            Assert.True(Until(() => Loaded("Download")));
        });
        Assert.DoesNotContain("[Exception]", log);
        // Requests come in this order: the lookup, the add, then the unit list, whose body is
        // material 21 followed by class 11 from the qr_info reply.
        Assert.Equal(new[] { ("/api/material/qr_info", "[\"HASH1\"]"), ("/api/material/add", "[\"HASH1\"]"), ("/api/material/unit_list", "[21,11]") },
            server.Requests.Select(r => (r.Path, r.Body)));
        // Unit 31 comes from the unit_list row, and the material ID and name come from the
        // material the user opened.
        Assert.Equal((11, 21, 31, "Atlas L1", true), (PlayData.Instance.isAffiliationID, PlayData.Instance.isTeachingMaterialsID, PlayData.Instance.unitID,
            PlayData.Instance.teachingMaterialName, PlayData.Instance.isOrganization));
    }

    /// <summary>A school's list from the login: classes past their limit dropped, the first class when the saved one is gone, a material
    /// not open yet locked; the class change asks for the chosen class's materials (none: the old row goes); the last lesson continues at the download.</summary>
    [Fact]
    public void ASchoolsListFromTheLoginChangesClassAndContinuesTheLastLesson()
    {
        // Every request, the class change's material list included, gets an empty list.
        using var server = new LocalServer(r => (200, "[0,[]]")).Map(ApiHost);
        var play = PlayData.Instance;
        play.IsSolvitraFlag = true;
        play.IsLoginAccountType = PlayData.LoginAccountType.DedicatedTerminal.ToString();
        // The saved class 99 matches none in the login, so the list falls back to a class that is
        // present, here 11.
        play.CurrentAffiliationID = 99;
        // The non-zero continuation IDs give the continue button a lesson to resume.
        play.continuationTeachingMaterialsId = play.continuationUnitId = play.continuationContentsId = 1;
        var day = TimeSpan.FromDays(1);
        play.accountLoginResponseData = new WebApiManager.AccountLoginResponse { affiliationList = new() {
            new() { id = 12, affiliationName = "Class B", startTime = DateTime.Now - day, limitTime = DateTime.Now + day },
            new() { id = 13, affiliationName = "Class C", limitTime = DateTime.Now - day },
            new() { id = 11, affiliationName = "Class A", teachingMaterialClassList = new() {
                new() { teachingMaterialID = 21, teachingMaterialName = "Atlas L1", startTime = new DateTime(2099, 4, 1) } } } } };
        string log = TestHost.Log(() =>
        {
            Player.Start("OrganizationRegistList");
            TeachingMaterialListContentController material = null;
            Assert.True(Until(() => (material = Object.FindObjectOfType<TeachingMaterialListContentController>()) != null));
            var list = Object.FindObjectOfType<TeachingMaterialListController>();
            Assert.Equal(("Class A", "Atlas L1", "2099年4月1日からご利用いただけます"), (Text(list, "classChange/text"), Text(material, "button/name"), Text(material, "lock/text")));
            Assert.False(material.transform.Find("button").GetComponent<Button>().enabled);
            Assert.Equal(11, play.CurrentAffiliationID);

            Click(list.transform.Find("classChange").GetComponent<Button>());
            Assert.True(Until(() => Shows("Class B")));
            TestHost.Frames(1);
            var rows = Object.FindObjectsOfType<Text>().Where(t => t.name == "class_name").ToList();
            // Class C, whose limitTime has passed, is left out of the chooser.
            Assert.Equal(new[] { "Class A", "Class B" }, rows.Select(t => t.text));
            Click(rows[1].transform.parent.Find("bg").GetComponent<Button>());
            // The empty reply for class 12 removes Class A's material row and shows the noMaterial
            // panel.
            Assert.True(Until(() => Text(list, "classChange/text") == "Class B" && list.transform.Find("noMaterial").gameObject.activeSelf));
            TestHost.Frames(1);
            Assert.Empty(Object.FindObjectsOfType<TeachingMaterialListContentController>());

            Click(list.transform.Find("continue").GetComponent<Button>());
            Assert.True(Until(() => Loaded("Download")));
        });
        Assert.DoesNotContain("[Exception]", log);
        // The class change made the only request of the test, sending the chosen class ID 12.
        Assert.Equal(("/api/material/list", "[12]"), (server.Requests.Single().Path, server.Requests.Single().Body));
        Assert.Equal(12, play.CurrentAffiliationID);
    }

    /// <summary>A school's login that asks for the student code: the list asks for it, sends it and a nickname (a call that fails keeps it
    /// open, with no completion), and its completion popup's OK releases both.</summary>
    [Fact]
    public void ASchoolsListAsksForTheStudentCodeSendsItAndClosesItsCompletionPopup()
    {
        int codes = 0, names = 0;
        // The first change_addcode and the first change_addname calls each fail with 500; every
        // later call succeeds, tracked by the two counters.
        using var server = new LocalServer(r => r.Path == "/api/account/change_addcode" && codes++ == 0 ? (500, "")
            : r.Path == "/api/account/change_addname" && names++ == 0 ? (500, "")
            : (200, r.Path == "/api/material/list" ? "[0,[]]" : "[0]")).Map(ApiHost);
        var play = PlayData.Instance;
        // IsForcedInput is set before the scene starts and is expected to be false once the
        // completion popup is closed.
        play.IsSolvitraFlag = play.IsForcedInput = true;
        play.IsLoginAccountType = PlayData.LoginAccountType.DedicatedTerminal.ToString();
        play.accountLoginResponseData = new WebApiManager.AccountLoginResponse { isStudentCodeInput = true,
            affiliationList = new() { new() { id = 11, affiliationName = "Class A" } } };
        Solvitra_StudentCodeChangeController input = null;
        string log = TestHost.Log(() =>
        {
            Player.Start("OrganizationRegistList");
            Assert.True(Until(() => (input = Object.FindObjectOfType<Solvitra_StudentCodeChangeController>()) != null));
            input.transform.Find("studentCode/input").GetComponent<InputField>().text = "S123";
            Tap<Solvitra_StudentCodeChangeController>("m_okButton");
            // The failed code call leaves the input open, and no completion popup appears within
            // 60 frames.
            Assert.False(Until(() => Popup("solvitra_group_login_comp_popup") != null, 60));
            Assert.True(input != null && server.Requests.Count(r => r.Path == "/api/account/change_addcode") == 1);
            // On the second OK the code is sent again and succeeds, then the nickname call fails;
            // hence three code bodies and two nickname bodies at the end.
            input.transform.Find("nickName/input").GetComponent<InputField>().text = "Hana";
            Tap<Solvitra_StudentCodeChangeController>("m_okButton");
            Assert.False(Until(() => Popup("solvitra_group_login_comp_popup") != null, 60));
            Assert.True(input != null && server.Requests.Count(r => r.Path == "/api/account/change_addname") == 1);
            Tap<Solvitra_StudentCodeChangeController>("m_okButton");
            GameObject done = null;
            Assert.True(Until(() => (done = Popup("solvitra_group_login_comp_popup")) != null));
            Assert.True(done.transform.Find("regist_comp_pop/codeGroup").gameObject.activeSelf);
            Click(done.transform.Find("bt_ok").GetComponent<Button>());
            // done and input compare equal to null through Unity's overloaded equality once their
            // objects are destroyed.
            Assert.True(Until(() => done == null && input == null));
        });
        Assert.DoesNotContain("[Exception]", log);
        Assert.Equal(new[] { "[\"S123\"]", "[\"S123\"]", "[\"S123\"]" }, server.Requests.Where(r => r.Path == "/api/account/change_addcode").Select(r => r.Body));
        Assert.Equal(new[] { "[\"Hana\"]", "[\"Hana\"]" }, server.Requests.Where(r => r.Path == "/api/account/change_addname").Select(r => r.Body));
        Assert.False(play.IsForcedInput);
    }

    /// <summary>
    /// A 32-hex-digit value that Hash128.Parse accepts; it is both the listed hash and part of the
    /// bundle path.
    /// </summary>
    const string Hash = "0123456789abcdef0123456789abcdef";

    /// <summary>The server of a class user's download: it answers the asset list with the status; the list names the class's
    /// bundle (material 6, 3 MB) and another material's, which the user skips.</summary>
    static LocalServer ListServer(int listStatus)
    {
        // The list names two bundles; only org_6_1 belongs to material 6, so the other one is
        // never fetched.
        var list = NetworkTests.Bundle(("list.json", "{\"lists\":[{\"isName\":\"org_6_1\",\"isHath\":\"" + Hash + "\",\"isSize\":3000000},"
            + "{\"isName\":\"org_8_1\",\"isHath\":\"" + Hash + "\",\"isSize\":1}]}"));
        var content = NetworkTests.Bundle(("unit.csv", "1,Hello"));
        // Only the list path and the org_6_1 bundle with this hash are served; any other path gets
        // 404 with no body.
        return new LocalServer(r => r.Path.StartsWith("/AssetBundle//219/List/Windows/lspack_0") ? (listStatus, list)
            : r.Path.StartsWith("/AssetBundle//219/Base/Windows/org_6_1_" + Hash) ? (200, content) : (404, null)).Map(ApiHost);
    }

    /// <summary>A Solvitra school's class user (material 6) comes to Download; the title has asked for the asset list.</summary>
    static void StartDownload()
    {
        PlayData.Instance.IsSolvitraFlag = true;
        PlayData.Instance.isOrganization = true;
        PlayData.Instance.isTeachingMaterialsID = 6;
        // The asset bundle manager is initialized before the scene starts, so Download finds its
        // state ready.
        AssetBundleManager.Instance.Initialize();
        Player.Start("Download");
    }

    [Fact]
    public void TheDownloadAsksForTheSizeFetchesAndCachesTheClassContentThenGoesOn()
    {
        using var server = ListServer(200);
        string log = TestHost.Log(() =>
        {
            StartDownload();
            // The popup gives a size derived from the 3,000,000 bytes listed for org_6_1, and its
            // text contains 2MB.
            Assert.True(Until(() => Shows("およそ 2MB")));
            Tap<Solvitra_PopupController>("m_okButton");
            Assert.True(Until(() => Loaded("SubStudyHome")));
        });
        Assert.DoesNotContain("[Exception]", log);
        // Two requests in total: the list and the single bundle for material 6.
        Assert.Equal(2, server.Requests.Count);
        Assert.True(AssetBundleCacheManager.HasCache("org_6_1", Hash128.Parse(Hash)));
        Assert.Equal("1,Hello", AssetBundleManager.Instance.GetAssetBundle("org_6_1").LoadAsset<TextAsset>("unit.csv").text);
    }

    [Fact]
    public void AServerErrorOnTheListEndsInFailWithItsPopup()
    {
        using var server = ListServer(500);
        string log = TestHost.Log(() =>
        {
            StartDownload();
            Assert.True(Until(() => Shows("データのダウンロードに失敗しました")));
        });
        Assert.DoesNotContain("[Exception]", log);
        // A 500 on the list leaves the manager in Fail, and the scene stays on Download showing
        // the failure popup.
        Assert.Equal(AssetBundleManager.Status.Fail, AssetBundleManager.Instance.isStatus);
        Assert.True(Loaded("Download"));
    }
}
