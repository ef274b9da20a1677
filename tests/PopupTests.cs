using Project.Common;
using StubHost;
using ToolSystem.Gfx;
using UnityEngine.UI;
using Xunit;
using static Scenes;
using Object = UnityEngine.Object;

/// <summary>The common popups (src/Resources/Prefabs/UI) as PopupManager opens them.</summary>
public class PopupTests
{
    /// <summary>A scene past Title (the debug menu) with its canvas.</summary>
    static void DebugScene()
    {
        Player.Start("Debug");
        Assert.True(TestHost.Until(() => Stands<Project.DebugScene.DebugStart>(), 5));
    }

    static string Text(UguiInfoComponent view) => view.GetComponent<Text>().text;

    [Fact]
    public void ErrorPopupIsSharedWhileItStandsAndEachButtonRunsItsOwnAction()
    {
        TestHost.Start();
        string answers = "";
        string log = TestHost.Log(() =>
        {
            DebugScene();
            // A second error while the first stands rewrites the same popup; OK without an action releases it.
            PopupManager.ShowErrorPopup("first");
            PopupManager.ShowErrorPopup("second");
            TestHost.Frames(2);
            var error = Assert.Single(Object.FindObjectsOfType<PopupS_Controller>());
            Assert.Equal("second", Text(error.m_attention2Text));
            Tap(error.m_buttonOK);
            TestHost.Frames(5);
            Assert.True(PopupManager.IsExistErrorPopUp());   // its close animation runs first
            Assert.True(TestHost.Until(() => error == null && !PopupManager.IsExistErrorPopUp(), 30));

            PopupManager.GetOkCancelPopupSmall("Sure?", () => answers += "ok ", () => { answers += "cancel "; PopupManager.ReleasePopupS(); });
            TestHost.Frames(2);
            Tap(Object.FindObjectOfType<PopupS_Controller>().m_buttonCancel);
            Assert.True(TestHost.Until(() => Object.FindObjectOfType<PopupS_Controller>() == null, 30));

            // The retry popup takes its actions as (cancel, retry) and hands them on to the right buttons.
            PopupManager.ShowConnectRetryPopup("Retry?", () => answers += "give up ", () => { answers += "retry"; PopupManager.ReleasePopupM(); });
            TestHost.Frames(2);
            var retry = Object.FindObjectOfType<PopupM_Controller>();
            Assert.Equal("Retry?", retry.m_allText.GetComponent<Text>().text);
            Tap(retry.m_buttonOK);
            Assert.True(TestHost.Until(() => retry == null, 30));

            // The gacha and close popups show the message they are given; Close runs its action.
            var middle = PopupManager.GetPopupMiddle().GetComponent<PopupM_Controller>();
            middle.GachaPopup(PopupM_Controller.TitleType.Hint, null, null, null, "Gacha?");
            Assert.Equal("Gacha?", Text(middle.m_allText));
            middle.ClosePopup(PopupM_Controller.TitleType.Notice, PopupManager.ReleasePopupM, "Closed?");
            TestHost.Frames(2);
            Assert.Equal("Closed?", Text(middle.m_allText));
            Tap(middle.m_buttonCloce);
            Assert.True(TestHost.Until(() => middle == null, 30));

            // In the Solvitra mode an error that comes while the API's error popup stands shows in the Solvitra error popup.
            PlayData.Instance.IsSolvitraFlag = true;
            ApiPopupController.Instance.ShowOkPopup("offline", null, true);
            PopupManager.ShowErrorPopup("third", () => answers += " seen");
            TestHost.Frames(2);
            var solvitra = Popup("solvitra_error_small_popup");
            Assert.Equal("third", Scenes.Text(solvitra.transform, "body"));
            Click(solvitra.transform.Find("ok").GetComponent<Button>());
            Assert.True(TestHost.Until(() => solvitra == null, 120));

            error = Assert.Single(Object.FindObjectsOfType<PopupS_Controller>());
            Tap(error.m_buttonOK);
            Assert.True(TestHost.Until(() => error == null && !PopupManager.IsExistErrorPopUp(), 30));

            // A plain error that comes once the Solvitra mode has ended, while its error popup still stands, shows in the small error popup;
            // OK without an action releases both.
            PopupManager.ShowErrorPopup("fourth");
            PlayData.Instance.IsSolvitraFlag = false;
            PopupManager.ShowErrorPopup("fifth");
            TestHost.Frames(2);
            solvitra = Popup("solvitra_error_small_popup");
            error = Assert.Single(Object.FindObjectsOfType<PopupS_Controller>());
            Assert.Equal("fifth", Text(error.m_attention2Text));
            Tap(error.m_buttonOK);
            Assert.True(TestHost.Until(() => error == null && solvitra == null && !PopupManager.IsExistErrorPopUp(), 120));
        });
        Assert.Equal("cancel retry seen", answers);
        Assert.DoesNotContain("[Exception]", log);
    }
}
