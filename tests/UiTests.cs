/*
 * Tests drive the game's sound and other settings panels, the phonics pipe and the news page
 * through the UI layer. Each test starts the host, builds a node tree by hand with Node, View and
 * LayoutRoot, and writes private fields with Set. It then activates the root and steps frames with
 * TestHost.Frames before asserting on sliders, toggles, event triggers and scroll views. Input
 * comes through Click or direct EventTrigger calls, and the news test uses InFrame so work runs
 * inside a frame's coroutine pass. PlayData.Instance is state that the controllers read and write
 * and the assertions check.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Project.Common;
using Project.Home;
using Project.PhonicsGame;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static ToolSystemTests;
using static Scenes;

/// <summary>The UI stand-in (UnityEngine.UI, EventSystems, Events) as the game's own controllers use it.</summary>
public class UiTests
{
    [Fact]
    public void SoundSettingsSlidersShowClampAndStoreTheVolumes()
    {
        TestHost.Start();
        var play = PlayData.Instance;
        // Stored volumes are fractions from 0 to 1, and the sliders show them on a 0 to 100 scale,
        // so 0.3 appears as 30. The values are set before activation, and the first frame's
        // assertions show that the controller has read them by then.
        play.VolumeVoice = 0.3f; play.VolumeBGM = 0.8f; play.VolumeSE = 0.5f; play.VoiceMaxCacheSizeMB = 80; play.IsPaidAccount = true;
        var content = Node("content", null);
        content.AddComponent<VerticalLayoutGroup>();
        content.AddComponent<ContentSizeFitter>();
        var sound = LayoutRoot<SoundSettingController>("cell_sound", content.transform);
        var t = sound.transform;
        // Each of the three volume rows gets a label text and a gauge frame whose bar_mark holds
        // an image.
        foreach (var n in new[] { "voice", "bgm", "se" })
        {
            Node($"txt_B_{n} (TextView)", t).AddComponent<Text>();
            var mark = View<UguiInfoComponent>("bar_mark (AbsoluteLayout)", View<UguiInfoComponent>($"frm_gage_{n} (AbsoluteLayout)", t, 101).transform, 101);
            Node("image (ImageView)", mark.transform).AddComponent<RawImageEx>();
        }
        var cache = Node("cache", t);
        var gage = Node("gage", cache.transform);
        var cacheText = Node("value", Node("text", gage.transform).transform).AddComponent<Text>();
        var cacheSlider = Node("frm_gage_cache", gage.transform).AddComponent<Slider>();
        Node("cacheClearButton", cache.transform).AddComponent<Button>();
        Node("s_base", t);
        sound.gameObject.SetActive(true);
        // One frame lets the controller start up, read PlayData and lay out the cell.
        TestHost.Frames(1);

        var voice = t.Find("frm_gage_voice (AbsoluteLayout)").GetComponent<Slider>();
        var bgm = t.Find("frm_gage_bgm (AbsoluteLayout)").GetComponent<Slider>();
        var voiceText = t.Find("txt_B_voice (TextView)").GetComponent<Text>();
        Assert.Equal(30f, voice.value);
        Assert.Equal("30", voiceText.text);
        Assert.Equal(940f, ((RectTransform)t).sizeDelta.y);
        Assert.True(cache.activeSelf);
        // The stored 80 MB is outside the slider's 0..50: the slider clamps it and the handler stores the clamped value.
        Assert.Equal(50f, cacheSlider.value);
        Assert.Equal("50", cacheText.text);
        Assert.Equal(50, play.VoiceMaxCacheSizeMB);

        // 150 is past the top of the range, so the text shows 100 and the stored volume is 1.
        voice.value = 150f;
        Assert.Equal("100", voiceText.text);
        Assert.Equal(1f, play.VolumeVoice);
        // The text shows 45.6 rounded to 46, and the stored 0.46 follows that rounded value rather
        // than 0.456.
        voice.value = 45.6f;
        Assert.Equal("46", voiceText.text);
        Assert.Equal(0.46f, play.VolumeVoice, 4);
        bgm.value = 40f;
        Assert.Equal(0.4f, play.VolumeBGM, 4);
        // The BGM change reaches PlayData's AudioSource at once, with no frame stepped.
        Assert.Equal(0.06f, play.GetComponent<AudioSource>().volume, 4);
        // After two frames the slider itself moves to the rounded 46.
        TestHost.Frames(2);
        Assert.Equal(46f, voice.value);
    }

    [Fact]
    public void VoiceDataToggleSwitchesOnATapOnlyWhileValid()
    {
        TestHost.Start();
        // The flag starts true while the toggle starts off, so the toggle shows the inverse of
        // isVoiceDataSend.
        PlayData.Instance.isVoiceDataSend = true;
        var other = LayoutRoot<OtherSettingController>("cell_other", null);
        LayoutUGUIToggle Toggle(string name)
        {
            var view = View<UguiInfoComponent>(name, other.transform);
            // Each toggle gets a bot frame with on and off entries at indexes 0 and 1.
            View<UguiInfoComponent>("bot (AbsoluteLayout)", view.transform, 2, ("st_bot_on_k01", 0), ("st_bot_off_k01", 1));
            view.gameObject.AddComponent<Toggle>();
            return view.gameObject.AddComponent<LayoutUGUIToggle>();
        }
        // tgl_swc2 is built only so the panel has both toggles, and the test asserts only on
        // tgl_swc3.
        Toggle("tgl_swc2 (AbsoluteLayout)");
        var voiceData = Toggle("tgl_swc3 (AbsoluteLayout)");
        other.gameObject.SetActive(true);
        TestHost.Frames(1);
        Assert.False(voiceData.Toggle.isOn);

        Click(voiceData);
        Assert.True(voiceData.Toggle.isOn);
        Assert.False(PlayData.Instance.isVoiceDataSend);
        // While the toggle is invalid, a tap changes neither the toggle nor the flag.
        voiceData.SetValid(false);
        Click(voiceData);
        Assert.True(voiceData.Toggle.isOn);
        Assert.False(PlayData.Instance.isVoiceDataSend);
        // Once the toggle is valid again, a tap turns it off and sets the flag back to true.
        voiceData.SetValid(true);
        Click(voiceData);
        Assert.True(PlayData.Instance.isVoiceDataSend);
    }

    [Fact]
    public void PipeTakesADropOnlyWhileThePointerIsOverIt()
    {
        TestHost.Start();
        var pipe = LayoutRoot<AlphabetPipeInfo>("root_pipe", null);
        foreach (var f in new[] { "tblPipe", "firePiller", "lockIcon", "eff" })
            Set(pipe, f, View<UguiInfoComponent>(f + " (AbsoluteLayout)", pipe.transform));
        var hit = Node("hit", pipe.transform).AddComponent<LayoutUGUIHitOnly>();
        Set(pipe, "hitObj", hit);
        var ball = LayoutRoot<AlphabetBallEff>("root_ball", Node("ball", pipe.transform).transform);
        foreach (var f in new[] { "root", "phonicsBall", "selectPhonics", "normalBall", "selectNormal" })
            Set(ball, f, View<UguiInfoComponent>(f + " (AbsoluteLayout)", ball.transform));
        pipe.inBallEff = ball;
        ball.gameObject.SetActive(true);
        pipe.gameObject.SetActive(true);
        int drops = 0;
        // PointerDrop counts every drop that the pipe reports.
        pipe.PointerDrop = p => drops++;
        TestHost.Frames(1);

        var trigger = hit.GetComponent<EventTrigger>();
        var e = new PointerEventData(EventSystem.current);
        // A release before any enter is not a drop.
        trigger.OnPointerUp(e);
        Assert.Equal(0, drops);
        // After an enter, both a release and a drop count, which gives 1 and then 2.
        trigger.OnPointerEnter(e);
        Assert.True(pipe.isOnEnter);
        trigger.OnPointerUp(e);
        Assert.Equal(1, drops);
        trigger.OnDrop(e);
        Assert.Equal(2, drops);
        // Leaving counts until the frame ends; after it a release is no drop.
        trigger.OnPointerExit(e);
        trigger.OnPointerUp(e);
        Assert.Equal(3, drops);
        TestHost.Frames(1);
        Assert.False(pipe.isOnEnter);
        trigger.OnPointerUp(e);
        Assert.Equal(3, drops);
        // The pipe stays a raycast target through the whole sequence.
        Assert.True(pipe.RaycastTarget);
    }

    /// <summary>Runs the action in the next frame's coroutine pass, as the game's own coroutines and the event system's clicks come.</summary>
    static IEnumerator InFrame(System.Action action) { yield return null; action(); }

    /// <summary>A news item: a text body in a 400 x 200 scroll view, sized by its fitter.</summary>
    static StudyHomeMyPageNewsContent NewsContent(string name, Transform parent)
    {
        var item = Node(name, parent);
        item.SetActive(false);
        var news = item.AddComponent<StudyHomeMyPageNewsContent>();
        var scroll = Node("scroll", item.transform).AddComponent<ScrollRect>();
        ((RectTransform)scroll.transform).sizeDelta = new Vector2(400, 200);
        var body = Node("body", scroll.transform).AddComponent<Text>();
        body.fontSize = 20;
        // The body grows to its preferred height at 400 wide, so its line count decides whether it
        // is taller than the 200-high scroll view.
        body.gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        body.rectTransform.sizeDelta = new Vector2(400, 0);
        scroll.content = body.rectTransform;
        Set(news, "_scrollRect", scroll);
        Set(news, "_body", body);
        // The title, category and time texts are matched by these field names in the assertions.
        foreach (var f in new[] { "_title", "_category", "_time" }) Set(news, f, Node(f, item.transform).AddComponent<Text>());
        return news;
    }

    [Fact]
    public void NewsListScrollsOnlyBodiesTallerThanTheirViewAndOpensAnArticle()
    {
        TestHost.Start();
        var view = Node("news_view", null);
        // The view stays inactive while its fields are wired and is activated only once they are
        // all set.
        view.SetActive(false);
        var news = view.AddComponent<StudyHomeMyPageNewsView>();
        Set(news, "_animator", view.AddComponent<Animator>());
        var back = Node("back", view.transform).AddComponent<Button>();
        Set(news, "_backButton", back);
        var list = Node("list", view.transform).AddComponent<ScrollRect>();
        list.content = (RectTransform)Node("content", list.transform).transform;
        Set(news, "_scrollView", list);
        var template = NewsContent("news_item", view.transform);
        // Only the list template gets a button, so list items can be clicked to open the article.
        Set(template, "_button", template.gameObject.AddComponent<Button>());
        Set(news, "_baseContent", template);
        var detail = NewsContent("news_detail", view.transform);
        // Only the article gets a _center transform.
        Set(detail, "_center", (RectTransform)Node("center", detail.transform).transform);
        Set(news, "_body", detail);
        Set(news, "_newText", Node("new", view.transform));
        Set(news, "_noNewText", Node("no_new", view.transform));
        view.SetActive(true);
        news.SetBackEvent(null);
        string Lines(int n) => string.Join("\n", Enumerable.Repeat("line", n));
        // Twelve lines at font size 20 give a 240-high body, which is taller than the 200 view,
        // while the one-line item stays shorter. The backslash in the title shows as ¥, and
        // newsType 9 leaves the category empty.
        news.SetNews(new List<News> {
            new News { newsType = 3, newsTitle = "Update\\1", updateDate = "2024/04/01", newsText = Lines(12) },
            new News { newsType = 9, newsTitle = "t", updateDate = "d", newsText = "one line" } });

        // InMove starts from inside a frame's coroutine pass, and three frames let the list fill
        // and lay out.
        news.StartCoroutine(InFrame(() => news.StartCoroutine(news.InMove())));
        TestHost.Frames(3);
        var items = list.content.GetComponentsInChildren<StudyHomeMyPageNewsContent>();
        Assert.Equal(2, items.Length);
        ScrollRect ScrollOf(Component c) => c.GetComponentInChildren<ScrollRect>(true);
        // 240 is 12 lines times the font size of 20.
        Assert.Equal(240f, ScrollOf(items[0]).content.sizeDelta.y);
        Assert.True(ScrollOf(items[0]).enabled);
        // Scrolling is enabled only on an item whose body is taller than its 200-high view.
        Assert.False(ScrollOf(items[1]).enabled);
        Assert.Equal("Update¥1", items[0].GetComponentsInChildren<Text>().First(x => x.name == "_title").text);
        Assert.Equal("", items[1].GetComponentsInChildren<Text>().First(x => x.name == "_category").text);
        // Input waits for the page's entry animation.
        Assert.False(back.enabled);
        Assert.False(items[0].GetComponent<Button>().enabled);
        // TestHost.Until keeps stepping until the back button is enabled, with 60 as the limit
        // passed to it.
        Assert.True(TestHost.Until(() => back.enabled, 60));
        Assert.True(items[0].GetComponent<Button>().enabled);

        // The click is sent inside a frame's coroutine pass, the way the event system delivers it.
        news.StartCoroutine(InFrame(() => Click(items[0])));
        TestHost.Frames(3);
        Assert.False(list.gameObject.activeSelf);
        Assert.True(detail.gameObject.activeSelf);
        // A 240 body: the article's scroll view is 76 + (240 - 40) high and does not scroll.
        Assert.Equal(276f, ((RectTransform)ScrollOf(detail).transform).sizeDelta.y);
        Assert.False(ScrollOf(detail).enabled);
        // The back button returns from the article to the list without any frame being stepped.
        Click(back);
        Assert.True(list.gameObject.activeSelf);
    }
}
