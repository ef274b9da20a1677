using System;
using Project.Common;
using StubHost;
using ToolSystem.Gfx;
using UnityEngine;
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
    public void ErrorPopupShowsItsMessageAndOkAnswersAndClosesIt()
    {
        TestHost.Start();
        int answered = 0;
        string log = TestHost.Log(() =>
        {
            DebugScene();
            PopupManager.ShowErrorPopup("Server busy", () => { answered++; PopupManager.ReleaseErrorPopup(); });
            TestHost.Frames(15);
        });
        var popup = Object.FindObjectOfType<PopupS_Controller>();
        Assert.Same(GameObject.Find("uGuiCanvas").transform, popup.transform.parent);
        Assert.Equal("Server busy", Text(popup.m_attention2Text));
        Click(popup.m_buttonOK.GetComponent<LayoutUGUIButton>());
        TestHost.Frames(5);
        Assert.Equal(0, answered);   // its close animation runs first
        Assert.True(TestHost.Until(() => answered == 1 && popup == null, 30));
        Assert.False(PopupManager.IsExistErrorPopUp());
        Assert.DoesNotContain("[Exception]", log);
    }
}
