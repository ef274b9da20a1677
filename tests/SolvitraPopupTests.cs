/*
 * Drives the game from its Title scene through three popup flows: a failed asset-list download
 * that ends in an error popup and a restart in Boot, a login reply flagging a newer app version
 * whose store button opens the store before sign-in goes on, and the support screen's data-repair
 * question, which empties the content cache only on OK. Title() starts the scene and returns its
 * screen, and Close() taps a popup button and waits out its removal. Each test records the log
 * with TestHost.Log and checks it for exceptions, while local servers mapped to the service host
 * answer the game's requests.
 */
using System.IO;
using System.Text;
using Project.Common;
using StubHost;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Scenes;

/// <summary>The Solvitra popups (src/Resources/Prefabs/UI) on the game's paths from Title.</summary>
public class SolvitraPopupTests : FreshDevice
{
    /// <summary>Title with its title screen, as its scene file holds it.</summary>
    static Transform Title()
    {
        Player.Start("Title");
        return StartTests.WaitTitle().transform;
    }

    /// <summary>Once the popup has started, taps its button, then runs frames until the popup is gone (its close animation has ended).</summary>
    static void Close(GameObject popup, string button)
    {
        TestHost.Frames(1);
        Click(popup.transform.Find(button).GetComponent<Button>());
        // The check popup == null uses Unity's equality, which is true once the GameObject has
        // been destroyed; after 120 frames without that, the assert fails.
        Assert.True(TestHost.Until(() => popup == null, 120));
    }

    [Fact]
    public void AMissingAssetListShowsTheRepairAdviceAndFails()
    {
        // Every request gets a 404 with an empty body, so the asset-list fetch fails.
        using var server = new LocalServer(r => (404, "")).Map("api.learning-service.example");
        string log = TestHost.Log(() =>
        {
            var title = Title();
            PlayData.Instance.LoginStatus = true;   // a general account: its login first fetches the asset list
            Click(title.Find("organizationLogin").GetComponent<Button>());
            Assert.True(TestHost.Until(() => Popup("solvitra_error_small_popup") != null, 300));
        });
        Assert.DoesNotContain("[Exception]", log);
        Assert.Equal(AssetBundleManager.Status.Fail, AssetBundleManager.Instance.isStatus);
        // Only the first request is checked, with its query string cut off; the double slash is
        // part of the expected path.
        Assert.Equal("/AssetBundle//219/List/Windows/lspack_0", server.Requests[0].Path.Split('?')[0]);
        var popup = Popup("solvitra_error_small_popup");
        Assert.StartsWith("コンテンツデータが正しくダウンロードできませんでした。", Text(popup.transform, "body"));

        // The close and the wait for Boot run inside a second log capture whose text is dropped,
        // so only the scene name is checked afterwards.
        TestHost.Log(() => { Close(popup, "ok"); TestHost.Until(() => SceneManager.GetActiveScene().name == "Boot", 300); });
        Assert.Equal("Boot", SceneManager.GetActiveScene().name);   // OK starts over
    }

    [Fact]
    public void ANewVersionsStoreButtonOpensTheStoreAndTheSignInGoesOn()
    {
        // The asset list, and a login whose reply flags a newer app version (its fourth item).
        using var server = new LocalServer(r => r.Path.Split('?')[0] == "/AssetBundle//219/List/Windows/lspack_0"
            ? (200, NetworkTests.Bundle(("list.json", "{\"termVersion\":1,\"termVersionServer\":1,\"lists\":[]}")))
            : (200, Encoding.UTF8.GetBytes(r.Path != "/api/account/login" ? "[0]"
                : "[0,7,\"S7\",1,\"Ann\",0,\"North School\",3,4,1,0,0,1,[],\"U7\",\"D7\",0,\"\",\"\",[],0,0,0,0,0,0]"))).Map("api.learning-service.example");
        // The popup is declared outside the lambda so the assignment inside Until hands it to the
        // later steps.
        GameObject popup = null;
        string log = TestHost.Log(() =>
        {
            var data = PlayData.Instance;
            // The chained assignment sets both UserCode and SaveAccountID to "U7", which matches
            // the user code in the server's login reply.
            data.UserCode = data.SaveAccountID = "U7"; data.SaveAccountPW = "pass1234"; data.LoginStatus = true; data.IsLoginID_PW = true;
            Click(Title().Find("organizationLogin").GetComponent<Button>());
            Assert.True(TestHost.Until(() => (popup = Popup("solvitra_okcancel_blue_small")) != null, 300));
            Assert.Equal(("アップデート", "ストアへ"), (Text(popup.transform, "title"), Text(popup.transform, "ok/name")));
            Close(popup, "ok");
            Assert.True(TestHost.Until(() => SceneManager.GetActiveScene().name == "PlayUseOrganizationNo", 300));
        });
        Assert.Contains("[Log] Application.OpenURL: ms-windows-store://downloadsandupdates", log);   // the Windows build's store
        // Only the log written before the scene request is checked for exceptions; if that marker
        // is missing, IndexOf returns -1 and the range throws.
        Assert.DoesNotContain("[Exception]", log[..log.IndexOf("[Player] scene 'PlayUseOrganizationNo' requested")]);
    }

    [Fact]
    public void DataRepairAsksFirstAndOnOkEmptiesTheCache()
    {
        string cached = Path.Combine(FileUtil.GetCachePath(), "bundle_0123");
        GameObject support = null;
        string log = TestHost.Log(() =>
        {
            var title = Title();
            // File.WriteAllText does not create folders, so the cache directory is made first.
            Directory.CreateDirectory(FileUtil.GetCachePath());
            File.WriteAllText(cached, "bundle");
            Click(title.Find("support").GetComponent<Button>());
            // Two frames let the support popup appear before Popup looks it up.
            TestHost.Frames(2);
            support = Popup("solvitra_home_support");
            Assert.Equal("サポート", Text(support.transform, "subTitle"));

            // Cancel closes the question and keeps the cache.
            Click(support.transform.Find("dataRepair").GetComponent<Button>());
            var ask = Popup("solvitra_home_okcancel_large");
            Assert.StartsWith("データ修復には", Text(ask.transform, "subTitle"));
            Close(ask, "cancel");
            Assert.True(File.Exists(cached));

            // OK empties the cache and tells so.
            Click(support.transform.Find("dataRepair").GetComponent<Button>());
            // The same dataRepair button opens the question again, and this time OK is tapped.
            Close(Popup("solvitra_home_okcancel_large"), "ok");
            Assert.False(File.Exists(cached));
            var done = Popup("solvitra_home_ok_small");
            Assert.Equal("データ修復が完了しました", Text(done.transform, "body"));
            Close(done, "ok");
        });
        Assert.DoesNotContain("[Exception]", log);
        // The support popup is still open after the lambda, so its button can be read once the
        // repair popups are gone.
        Assert.False(support.transform.Find("dataRepair").GetComponent<Button>().interactable);   // nothing left to repair
    }
}
