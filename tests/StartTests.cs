using System.Linq;
using Project.Common;
using StubHost;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Scenes;
using Object = UnityEngine.Object;

/// <summary>The program's start: Boot, the scene change with its transition, Title's first screen.</summary>
public class StartTests : FreshDevice
{
    /// <summary>Title's scene file holds the title prefab that TitleStart creates.</summary>
    internal static bool TitleSceneStands() => Stands<Project.Title.TitleStart>(start => Set(start, "m_solvitraTitlePrefab", View("Prefabs/Title/SolvitraTitle")));

    /// <summary>Runs frames until Title stands with its title screen.</summary>
    internal static Solvitra_TitleButtonController WaitTitle()
    {
        Assert.True(TestHost.Until(() => TitleSceneStands() && Settled("Title") && Object.FindObjectOfType<Solvitra_TitleButtonController>() != null, 300));
        TestHost.Frames(2);
        return Object.FindObjectOfType<Solvitra_TitleButtonController>();
    }

    [Fact]
    public void BootGoesToTitleThroughTheSolvitraLoading()
    {
        Solvitra_TitleButtonController title = null;
        bool covered = false;
        PlayData data = null;
        string log = TestHost.Log(() =>
        {
            Player.Start("Boot");
            data = PlayData.Instance;
            covered = TestHost.Until(() => GameObject.Find("_SceneController/SolvitraLoadingObj") != null, 5);
            title = WaitTitle();
        });
        // BootStart's BeforeSplashScreen initialiser shrinks the 1920x1080 screen to 96 %; its Start logs the size.
        Assert.Contains("[Log] Screen 1843:1036", log);
        Assert.Contains("[Player] TitleStart.Start runs", log);
        Assert.DoesNotContain("[Exception]", log);
        Assert.DoesNotContain("[Error]", log);
        Assert.True(covered);
        Assert.Null(GameObject.Find("SolvitraLoadingObj"));   // destroyed after its closing animation
        // The scene change dropped Boot's objects and kept what the game marked DontDestroyOnLoad.
        Assert.Null(Object.FindObjectOfType<Project.Boot.BootStart>());
        Assert.True(data);
        Assert.Same(data, PlayData.Instance);
        // Title's start: the title under the canvas, the app's version written, waiting for a tap.
        Assert.Same(title.transform.parent, GameObject.Find("uGuiCanvas/Main").transform);
        Assert.Equal("APP Ver. " + Application.version, Text(title, "id"));
        Assert.NotNull(GameObject.Find("uGuiCanvas/Filter/LetterBox"));
    }

    [Theory]
    [InlineData(true, "StudyHome")]
    [InlineData(false, "Home")]
    public void HomeIsStudyHomeForAnOrganizationUser(bool organization, string scene)
    {
        TestHost.Log(() =>
        {
            Player.Start("Title"); TitleSceneStands();
            WaitTitle();
            PlayData.Instance.isOrganization = organization;
            SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Non);
            TestHost.Until(() => Settled(scene), 60);
        });
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(true, "LoadingObj")]
    [InlineData(false, "SolvitraLoadingObj")]
    public void TitleLeavesThroughTheLoadingOfItsMode(bool generalMode, string loading)
    {
        bool covered = false;
        TestHost.Log(() =>
        {
            Player.Start("Title"); TitleSceneStands();
            WaitTitle();
            PlayData.Instance.isGeneralMode = generalMode;
            SceneChanger.LoadScene(SceneChanger.Scene.Download, SceneChanger.TransType.Loading);
            covered = TestHost.Until(() => GameObject.Find("_SceneController/" + loading) != null, 5);
            TestHost.Until(() => Settled("Download"), 300);
        });
        Assert.True(covered);
        Assert.Equal("Download", SceneManager.GetActiveScene().name);
        Assert.Null(GameObject.Find(loading));
    }

    [Theory]
    [InlineData(SceneChanger.TransType.SolvitraTalkStart, "SolvitraTalkStart")]
    [InlineData(SceneChanger.TransType.SolvitraTalkEnd, "SolvitraTalkEnd")]
    public void TheTalkTransitionsCoverTheSceneChangeWithTheirViews(SceneChanger.TransType type, string canvas)
    {
        bool covered = false;
        TestHost.Log(() =>
        {
            Player.Start("Title"); TitleSceneStands();
            WaitTitle();
            SceneChanger.LoadScene(SceneChanger.Scene.Download, type);
            covered = TestHost.Until(() => GameObject.Find($"_SceneController/{canvas}/root_loading_trans_{canvas}(Clone)/fade") != null, 5);
            TestHost.Until(() => Settled("Download"), 300);
        });
        Assert.True(covered);
        Assert.Equal("Download", SceneManager.GetActiveScene().name);
        Assert.Null(GameObject.Find(canvas));   // destroyed after its closing animation
    }

    [Fact]
    public void TitleShowsTheAccountSavedInAnEarlierRun()
    {
        TestHost.Log(() =>
        {
            var data = PlayData.Instance;
            data.UserCode = "U1"; data.OrganizationCode = "ORG1"; data.LoginStatus = true; data.DeviceID = "D1"; data.DataVersion = 12;
            var save = UserDataSave.Instance;
            save.Initialization();
            for (int i = 0; i < 4; i++) save.SaveData(save.SetUserData(new UserData { UserCode = "U" + i, LoginID = "L" + i, OrganizationID = 7 }));
        });
        TestHost.Start();   // the next run: no object is left, the preferences are read again from their file
        Solvitra_TitleButtonController title = null;
        TestHost.Log(() => { Player.Start("Title"); TitleSceneStands(); title = WaitTitle(); });
        Assert.Equal("アカウントID <size=32>U1</size> <size=32>専用</size>", Text(title, "title"));
        Assert.Equal("端末ID <size=32>D1</size>", Text(title, "code"));
        Assert.Equal("DATA Ver. 12", Text(title, "version"));
        // A saved account offers the account change in place of the first login.
        Assert.True(title.transform.Find("loginChange").gameObject.activeSelf);
        // Newest first; a fourth account is refused.
        Assert.Equal(new[] { "U2", "U1", "U0" }, UserDataSave.Instance.GetUserDataList().Select(u => u.UserCode));
        var saved = UserDataSave.Instance.GetUserDataList()[1];
        Assert.Equal(("U1", "L1", 7), (saved.UserCode, saved.LoginID, saved.OrganizationID));
    }

    [Theory]
    [InlineData(null, false)]     // nothing stored: general mode is closed
    [InlineData("None", false)]   // no account and nothing bought: closed
    [InlineData("General", true)] // the stored control flag is off: open
    public void FirstLoginIsOfferedOnlyWhereGeneralModeIsOpen(string accountType, bool offered)
    {
        Solvitra_TitleButtonController title = null;
        TestHost.Log(() =>
        {
            if (accountType != null) { PlayData.Instance.IsLoginAccountType = accountType; PlayData.Instance.GeneralModeControlFlag = false; }
            Player.Start("Title"); TitleSceneStands();
            title = WaitTitle();
        });
        var normalLogin = title.transform.Find("normalLogin").GetComponent<UnityEngine.UI.Button>();
        Assert.Equal(offered, normalLogin.gameObject.activeSelf && normalLogin.interactable);
    }
}
