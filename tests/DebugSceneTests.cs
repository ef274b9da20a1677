using System;
using System.Linq;
using System.Reflection;
using Project.Common;
using Project.DebugScene;
using StubHost;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Scenes;
using Object = UnityEngine.Object;

/// <summary>The debug scenes from their start components, and a debug view that a switch shows.</summary>
/// <remarks>The debug screens change saved settings: each test runs on a fresh device.</remarks>
public class DebugSceneTests : FreshDevice
{

    /// <summary>The scene's screen (Prefabs/&lt;scene&gt;/Screen) under Main; each field of the start component points at the child of its name.</summary>
    static void Screen(Component start, string scene)
    {
        var screen = Object.Instantiate(View($"Prefabs/{scene}/Screen"), GameObject.Find("uGuiCanvas/Main").transform);
        foreach (Transform child in screen.transform)
        {
            var type = start.GetType().GetField(child.name, BindingFlags.Instance | BindingFlags.NonPublic).FieldType;
            Set(start, child.name, child.GetComponents<Component>().First(type.IsInstanceOfType));
        }
    }

    static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

    static Button Named(string name) => Object.FindObjectsOfType<Button>().Single(b => b.name == name);

    [Fact]
    public void TitlesDebugButtonOpensTheMenuWithItsInputsAndItsRebootGoesToBoot()
    {
        string log = TestHost.Log(() =>
        {
            Player.Start("Title");
            Assert.True(TestHost.Until(() => Stands<Project.Title.TitleStart>(s => Set(s, "m_solvitraTitlePrefab", View("Prefabs/Title/SolvitraTitle"))) && Settled("Title") && GameObject.Find("uGuiCanvas/Filter/LetterBox/Debug") != null, 300));
            PlayData.Instance.LoginId = "L-42";
            Click(GameObject.Find("uGuiCanvas/Filter/LetterBox/Debug").GetComponent<Button>());
            Assert.True(TestHost.Until(() => Stands<DebugMenuTitleStart>(s =>
            {
                s.isCanvas = GameObject.Find("uGuiCanvas/Main").transform.parent.GetComponent<Canvas>();
                Set(s, "m_objPurchaseSupportDialogs", Enumerable.Range(0, 10).Select(i => View($"Prefabs/DebugMenuTitle/m_objPurchaseSupportDialogs/{i}")).ToList());
            }) && Settled("DebugMenuTitle"), 300));
            TestHost.Frames(2);

            Assert.Equal("L-42", Object.FindObjectOfType<InputField>().text);
            var dialogs = Object.FindObjectOfType<Dropdown>();
            Assert.Equal(10, dialogs.options.Count);
            Assert.Equal("契約中(Android)", dialogs.captionText.text);
            Click(Named("dbgSkipVoice"));
            Assert.True(PlayData.Instance.isDebugEnableTouchToSkipVoice);

            // A purchase-support dialog forced open: the unpaid one, with its text; OK closes it.
            dialogs.value = 8;
            Click(Named("PurchaseDialogOpen"));
            TestHost.Frames(15);
            var unpaid = Object.FindObjectOfType<Project.Title.PurchaseNoContract>();
            Assert.False(PlayData.Instance.isIAP);
            Assert.Equal(Resources.Load<TextAsset>("PurchaseCheck/NoContractDialogText").text, unpaid.m_explain1Text.text);
            Click(unpaid.m_buttonOK.GetComponent<LayoutUGUIButton>());
            Assert.True(TestHost.Until(() => unpaid == null, 30));

            Click(Named("reboot"));
            Assert.True(TestHost.Until(() => SceneManager.GetActiveScene().name == "Boot", 300));
        });
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void AnAdminCheatUpdatesPlayDataAndARefusedOneShowsTheServersMessage()
    {
        string[] replies = { "[0,[12,5,20,0,30,100,[0,10500,200,3]]]", "[-10000,\"Unknown command\"]" };
        int n = 0;
        using var server = new LocalServer(r => (200, replies[n++])).Map("api.learning-service.example");
        string log = TestHost.Log(() =>
        {
            Player.Start("AdminCommand");
            Assert.True(TestHost.Until(() => Stands<AdminCommandManager>(s => Screen(s, "AdminCommand")), 5));
            TestHost.Frames(2);
            var admin = Object.FindObjectOfType<AdminCommandManager>();
            var result = Field<Text>(admin, "m_resultText");

            Click(Field<Button>(admin, "m_addMaterialButton"));
            Assert.True(TestHost.Until(() => result.text.Contains("成功")));
            Assert.Equal("「素材ポイント加算」\nに成功しました。", result.text);
            Assert.Equal((12, 10500, 200, 3), (PlayData.Instance.isLevel, PlayData.Instance.isMaterial, PlayData.Instance.isMoney, PlayData.Instance.isNice));

            var levelUp = Field<Button>(admin, "m_levelUpButton");
            Assert.True(TestHost.Until(() => levelUp.interactable));   // the buttons wait while a command is under way
            Click(levelUp);
            Assert.True(TestHost.Until(() => result.text == "Unknown command"));
        });
        Assert.Equal(new[] { "[\"addp 1 10000\"]", "[\"lvup 1\"]" }, server.Requests.Select(r => r.Body));
        Assert.All(server.Requests, r => Assert.Equal("/api/admincmd/cheat", r.Path));
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void AChosenMessageShowsInTheSamplePopup()
    {
        string log = TestHost.Log(() =>
        {
            Player.Start("MessageTest");
            Assert.True(TestHost.Until(() => Stands<MessageTestManager>(s => Screen(s, "MessageTest")), 5));
            TestHost.Frames(2);
            var test = Object.FindObjectOfType<MessageTestManager>();
            var messages = Field<Dropdown>(test, "m_dropDown");
            Assert.Equal("", messages.captionText.text);   // nothing chosen yet

            messages.value = 7;
            Click(Field<Button>(test, "m_samplePopupButton"));
            TestHost.Frames(15);
            var popup = Object.FindObjectOfType<PopupS_Controller>();
            Assert.Equal("404 Not Found.", popup.m_attention2Text.GetComponent<Text>().text);
            Click(popup.m_buttonOK.GetComponent<LayoutUGUIButton>());
            Assert.True(TestHost.Until(() => popup == null, 30));
        });
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void TheEvaluationSwitchOnShowsTheScenariosScoreEditorWhichSetsTheScores()
    {
        string log = TestHost.Log(() =>
        {
            Player.Start("DebugMenu");
            Assert.True(TestHost.Until(() => Stands<DebugMenuManager>(s => Screen(s, "DebugMenu")), 5));
            TestHost.Frames(2);
            var evalEdit = Field<Button>(Object.FindObjectOfType<DebugMenuManager>(), "m_evalEditButton");
            Click(evalEdit);
            Assert.Equal("発話評価操作【有効】", evalEdit.GetComponentInChildren<Text>().text);

            // A scenario's start with the switch on (its scene puts the letterbox under Main).
            Object.Instantiate(View("Prefabs/000_Common/UI/LetterBox"), GameObject.Find("uGuiCanvas/Main").transform).name = "LetterBox";
            var scenario = new GameObject("Scenario");
            scenario.SetActive(false);
            scenario.AddComponent<ScenarioManager>().DebugScoreEditButton();
            Click(GameObject.Find("uGuiCanvas/Main/LetterBox/ScenarioDebugButton").GetComponent<Button>());
            TestHost.Frames(2);

            var score = Object.FindObjectOfType<DebugScore>();
            Assert.Same(GameObject.Find("uGuiCanvas").transform, score.transform.parent);
            var pronunciation = score.transform.Find("Pronunciation").GetComponent<Slider>();
            Assert.Equal("100", pronunciation.transform.Find("ValueText").GetComponent<Text>().text);
            pronunciation.value = 0.555f;
            Assert.Equal("55", pronunciation.transform.Find("ValueText").GetComponent<Text>().text);
            Assert.Equal((0.55f, 1f), (PlayData.Instance.DebugPronunciation, PlayData.Instance.DebugFluency));
            Click(score.transform.Find("Close").GetComponent<Button>());
            TestHost.Frames(1);
            Assert.True(score == null);
        });
        Assert.DoesNotContain("[Exception]", log);
    }
}
