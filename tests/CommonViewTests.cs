/*
 * Drives three shared views through the TestHost frame loop: the touch-to-start prefab, the
 * quest-end animation and FadeManager's fades. Each test runs its steps inside TestHost.Log and
 * then checks that the log has no "[Exception]" entry. Where a view removes itself when done, the
 * test also checks that ResourceAccessor no longer holds its prefab.
 */
using Project.Common;
using Project.Quest;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scenes;

/// <summary>The common views every game meets: touch to start, the quest-end animation, the fades.</summary>
public class CommonViewTests
{
    public CommonViewTests() => TestHost.Start();

    [Fact]
    public void TouchToStartGoesAwayOnATapOnceItsLogoLoops()
    {
        // These are set before the prefab is created, so they are already in place for any code
        // the view runs when it starts.
        PlayData.Instance.SelectedCategory = PlayData.Category.MiniGame;
        PlayData.Instance.SelectedMiniGameType = PlayData.MiniGameType.Phonics;
        GameObject touch = null;
        string log = TestHost.Log(() =>
        {
            // As a game shows it: under the game's object, waiting while it exists.
            touch = ResourceAccessor.GetPrefab("root_touch_to_start_layout_root", Canvas());
            TestHost.Frames(2);
            var panel = touch.transform.Find("PanelButton").GetComponent<Button>();
            Click(panel);   // during its entry a tap is ignored
            TestHost.Frames(2);
            Assert.True(touch);
            // Waits up to 90 frames for the logo's entry to finish. Only after that does the
            // second tap below count.
            Assert.True(TestHost.Until(() => !touch.GetComponent<TouchToStartController>().IsPlaying(), 90));
            Click(panel);
            // The second tap destroys the view. Unity's equality check then makes the destroyed
            // object compare equal to null.
            Assert.True(TestHost.Until(() => touch == null, 90));
        });
        Assert.DoesNotContain("[Exception]", log);
        // Closing also releases the prefab in ResourceAccessor, not just its object.
        Assert.False(ResourceAccessor.Exist("root_touch_to_start_layout_root"));
    }

    [Fact]
    public void QuestEndAnimationPlaysInHoldsAndPlaysOut()
    {
        int frames = 0;
        string log = TestHost.Log(() =>
        {
            var goodWork = ResourceAccessor.GetPrefab("root_quest_end_anim_layout_root", Canvas());
            var anim = goodWork.GetComponent<QuestEndAnimation>();
            // Capped at 300 frames so a stuck animation ends the loop and fails the range check
            // instead of hanging. The three phases sum to 2 s, or 60 frames, and the upper bound
            // of 70 allows a little slack.
            while (anim.IsPlaying() && frames < 300) { TestHost.Frames(1); frames++; }
            ResourceAccessor.Clear("root_quest_end_anim_layout_root");
        });
        Assert.DoesNotContain("[Exception]", log);
        // go_in to st_stop (0.5 s), the one-second hold, go_out to st_out (0.5 s) at 30 frames a second.
        Assert.InRange(frames, 60, 70);
    }

    /// <summary>
    /// Runs once per mode. IsSolvitraFlag picks the prefab the fade shows, and its clone's tap
    /// child under uGuiCanvas shows that the screen is covered.
    /// </summary>
    [Theory]
    [InlineData(true, "solvitra_loading_fade")]
    [InlineData(false, "root_loading_trans_layout_root")]
    public void FadeCoversAndUncoversWithTheViewOfItsMode(bool solvitra, string view)
    {
        PlayData.Instance.IsSolvitraFlag = solvitra;
        bool covered = false, done = false;
        string log = TestHost.Log(() =>
        {
            Canvas();
            FadeManager.FadeOut();
            // This result is not asserted. The covered check below, and done after the fade-in,
            // carry the outcome.
            TestHost.Until(() => !FadeManager.IsFade(), 120);
            covered = GameObject.Find($"uGuiCanvas/{view}(Clone)/tap") != null;
            FadeManager.FadeIn();
            done = TestHost.Until(() => !FadeManager.IsFade(), 120);
            // A few frames after the fade-in let the view remove itself before
            // ResourceAccessor.Exist is checked.
            TestHost.Frames(3);
        });
        Assert.DoesNotContain("[Exception]", log);
        Assert.True(covered && done);
        Assert.False(ResourceAccessor.Exist(view));
    }
}
