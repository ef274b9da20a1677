/*
 * Exercises the layout framework by building each view tree in code: GameObjects carrying
 * UguiInfoComponent timelines (frame counts and named label frames), image views that map a frame
 * index to a sprite, and a root that carries the layout runtime. Each test resets the engine with
 * TestHost.Start, wires a controller's fields while its root is inactive, then activates it and
 * runs engine frames to check what is shown and when animations end. Sprites are indexed so that a
 * frame number, a digit and a sprite name all line up.
 */
using System;
using System.Linq;
using Project.Common;
using Project.Home;
using Project.PhonicsGame;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Scenes;

/// <summary>The game's layout framework (src/ToolSystem) as the game's controllers use it; views are built in code.</summary>
public class ToolSystemTests
{
    /// <summary>
    /// Creates a bare GameObject; a null parent leaves it at the scene root, and SetParent with
    /// false keeps its local transform instead of its world position.
    /// </summary>
    internal static GameObject Node(string name, Transform parent)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>A layout view with its timeline: frame count and labels at frames.</summary>
    internal static T View<T>(string name, Transform parent, int frameCount = 0, params (string name, int frame)[] labels) where T : UguiInfoComponent
    {
        // Every view gets a timeline; with the default frameCount of 0 and no labels it is only a
        // container for the controller's lookups.
        var info = Node(name, parent).AddComponent<T>();
        Set(info, "m_frameCount", frameCount);
        Set(info, "m_labels", labels.Select(l => new UguiInfoComponent.Label { name = l.name, frame = l.frame }).ToArray());
        return info;
    }

    /// <summary>An image view showing one of the sprites a frame.</summary>
    internal static Image ImageView(string name, Transform parent, Sprite[] frames, params (string name, int frame)[] labels)
    {
        // The sprite count becomes the frame count, so frame i of the timeline shows frames[i].
        var info = View<UguiInfoImageComponent>(name, parent, frames.Length, labels);
        Set(info, "m_frames", frames);
        return info.gameObject.AddComponent<Image>();
    }

    /// <summary>
    /// Each sprite is named after its index so tests can sort shown sprites by name; single-digit
    /// names keep string order equal to index order only up to ten sprites.
    /// </summary>
    internal static Sprite[] Sprites(int n) =>
        Enumerable.Range(0, n).Select(i => { var s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero); s.name = i.ToString(); return s; }).ToArray();

    /// <summary>The root of a layout prefab (PrefabObjectBase needs the runtime and a UV pack), inactive until the caller has set it up.</summary>
    internal static T LayoutRoot<T>(string name, Transform parent) where T : PrefabObjectBase
    {
        // The root is deactivated before any component is added, so the controller's Awake and
        // OnEnable wait until the caller has filled its fields and calls SetActive(true).
        var go = Node(name, parent);
        go.SetActive(false);
        go.AddComponent<UguiInfoComponent>();
        go.AddComponent<LayoutUGUIRuntime>();
        var c = go.AddComponent<T>();
        // An empty UV pack is enough for roots whose views have no ImageEx lookups.
        c.m_texUVFilePack = ScriptableObject.CreateInstance<TexUVFilePack>();
        return c;
    }

    /// <summary>The frame of a layout's open and close animations.</summary>
    internal static UguiInfoComponent Frame(string name, Transform parent) =>
        View<UguiInfoComponent>(name, parent, 21, ("st_wait_k01", 0), ("st_stop", 10), ("go_out", 11), ("st_out", 20));

    /// <summary>A number: three digit places that show digit sprites.</summary>
    static (LayoutUGUINumber number, Image[] places) Number(string name, Transform parent, Sprite[] digits)
    {
        // Three places, each an image view over the ten digit sprites, so a digit's value is the
        // frame and sprite index it shows.
        var number = View<UguiInfoComponent>(name, parent).gameObject.AddComponent<LayoutUGUINumber>();
        var places = Enumerable.Range(0, 3).Select(i => ImageView($"num_{i} (ImageView)", number.transform, digits)).ToArray();
        return (number, places);
    }

    [Fact]
    public void HeaderShowsThePlayersNumbersHidesEmptyBarsAndOpens()
    {
        TestHost.Start();
        var play = PlayData.Instance;
        // Level 12 fills two of three places, stamina 0 tests the empty bar and the single zero,
        // and material 1234567 tests digit grouping.
        play.isLevel = 12; play.isStamina = 0; play.isStaminaMax = 5; play.isExp = 30; play.isExpMax = 100; play.isMaterial = 1234567;
        var digits = Sprites(10);
        var header = LayoutRoot<HeaderController>("root_header", null);
        var frame = Frame("oth_header_base (AbsoluteLayout)", header.transform);
        var stamina = View<UguiInfoComponent>("frm_stamina (AbsoluteLayout)", frame.transform);
        // 101 frames give the bar frames 0 through 100.
        View<UguiInfoComponent>("bar (AbsoluteLayout)", stamina.transform, 101);
        var exp = View<UguiInfoComponent>("frm_exp (AbsoluteLayout)", frame.transform);
        View<UguiInfoComponent>("bar (AbsoluteLayout)", exp.transform, 101);
        header.m_batteryBar = View<UguiInfoComponent>("bar_battery (AbsoluteLayout)", stamina.transform);
        var batteryBar = header.m_batteryBar.gameObject.AddComponent<Image>();
        header.m_expBar = View<UguiInfoComponent>("bar_exp (AbsoluteLayout)", exp.transform);
        var expBar = header.m_expBar.gameObject.AddComponent<Image>();
        Image[] level, staminaNow;
        (header.m_level, level) = Number("num_level (AbsoluteLayout)", frame.transform, digits);
        (header.m_staminaNow, staminaNow) = Number("num_stamina (AbsoluteLayout)", frame.transform, digits);
        header.m_staminaMax = Number("num_stamina_max (AbsoluteLayout)", frame.transform, digits).number;
        header.m_expNow = Number("num_exp (AbsoluteLayout)", frame.transform, digits).number;
        header.m_expMax = Number("num_exp_max (AbsoluteLayout)", frame.transform, digits).number;
        header.m_material = Node("txt_material (TextView)", frame.transform).AddComponent<Text>();
        header.m_gold = Node("txt_gold (TextView)", frame.transform).AddComponent<Text>();
        header.m_batteryButton = View<UguiInfoComponent>("bt_battery (AbsoluteLayout)", frame.transform).gameObject.AddComponent<LayoutUGUIButton>();

        // Activation comes last, after every field the controller reads is set; one frame then
        // lets its start run.
        header.gameObject.SetActive(true);
        TestHost.Frames(1);

        // 12 on three places: the hundreds place is hidden; 0 still shows its ones place.
        Assert.Equal(new[] { false, true, true }, level.Select(p => p.enabled));
        // Because the sprites are indexed, digits[1] and digits[2] are the sprites for "1" and "2"
        // in the tens and ones places.
        Assert.Equal(new[] { digits[1], digits[2] }, level.Skip(1).Select(p => p.sprite));
        Assert.Equal(new[] { false, false, true }, staminaNow.Select(p => p.enabled));
        Assert.Same(digits[0], staminaNow[2].sprite);
        // Stamina 0 leaves the battery bar disabled while experience 30 keeps its bar enabled.
        Assert.False(batteryBar.enabled);
        Assert.True(expBar.enabled);
        Assert.Equal("1,234,567", header.m_material.text);
        var root = header.GetRoot();
        Assert.True(root[0].IsPlaying());
        // The open animation stops at label st_stop on frame 10, so it ends well within 15 frames.
        Assert.True(TestHost.Until(() => !root[0].IsPlaying(), 15));
        // The view's digits hold while the layout runs on.
        TestHost.Frames(5);
        Assert.Same(digits[2], level[2].sprite);
    }

    [Fact]
    public void NicknamePopupTakesOkOnlyWithANameAndAnswersWhenItsCloseAnimationEnds()
    {
        TestHost.Start();
        var canvas = Node("uGuiCanvas", null);
        var popup = LayoutRoot<PopupS_Controller>("root_popup_s", canvas.transform);
        var frame = Frame("frm_popup (AbsoluteLayout)", popup.transform);
        // Each public UguiInfoComponent field of the popup gets its own view: button fields get an
        // Image and a LayoutUGUIButton, the rest get a Text.
        foreach (var f in typeof(PopupS_Controller).GetFields().Where(f => f.FieldType == typeof(UguiInfoComponent)))
        {
            var view = View<UguiInfoComponent>(f.Name + " (AbsoluteLayout)", frame.transform);
            f.SetValue(popup, view);
            if (f.Name.StartsWith("m_button")) { view.gameObject.AddComponent<Image>(); view.gameObject.AddComponent<LayoutUGUIButton>(); }
            else view.gameObject.AddComponent<Text>();
        }
        popup.m_inputFieldText = Node("input", frame.transform).AddComponent<InputField>();
        popup.gameObject.SetActive(true);
        int answered = 0;
        // The callback counts its calls, so the test can tell whether OK answered once, twice or
        // not at all.
        popup.UserRegistrationPopup(() => answered++);
        TestHost.Frames(1);

        var open = popup.GetRoot()[0];
        Assert.True(open.IsPlaying());
        var ok = popup.m_buttonOK.GetComponent<LayoutUGUIButton>();
        var okImage = popup.m_buttonOK.GetComponent<Image>();
        Assert.False(ok.IsValidTouch);
        // While OK takes no taps its image is tinted away from white.
        Assert.NotEqual(Color.white, okImage.color);
        // A click on the disabled OK must not answer even after 30 frames, by which time the open
        // animation has ended.
        Click(ok);
        TestHost.Frames(30);
        Assert.Equal(0, answered);
        Assert.False(open.IsPlaying());

        // The emoji is dropped from the input, leaving "Ken", and a non-empty name enables OK.
        popup.m_inputFieldText.text = "Ken\U0001F600";
        Assert.Equal("Ken", popup.m_inputFieldText.text);
        Assert.True(ok.IsValidTouch);
        Assert.Equal(Color.white, okImage.color);
        popup.m_inputFieldText.text = "";
        Assert.False(ok.IsValidTouch);
        Click(popup.m_buttonRandom.GetComponent<LayoutUGUIButton>());
        Assert.NotEmpty(popup.m_inputFieldText.text);
        Assert.True(ok.IsValidTouch);

        // The second click lands while the close animation is already running and must not add a
        // second answer.
        Click(ok);
        Click(ok);
        Assert.True(open.IsPlaying());
        TestHost.Frames(5);
        // The close animation runs from go_out at frame 11 to st_out at frame 20, so no answer
        // comes within 5 frames but one comes within the next 10.
        Assert.Equal(0, answered);
        Assert.True(TestHost.Until(() => answered > 0, 10));
        TestHost.Frames(10);
        Assert.Equal(1, answered);
    }

    [Fact]
    public void GoStopHoldsItsLastFrameLoopKeepsPlayingAndAnUnknownLabelStops()
    {
        TestHost.Start();
        var frames = Sprites(6);
        // Six sprites: label "go" at frame 0 and "loop" at frame 3 split the timeline into frames
        // 0 to 2 and 3 to 5.
        var image = ImageView("img (ImageView)", null, frames, ("go", 0), ("loop", 3));
        var view = image.GetComponent<UguiInfoComponent>().View;

        // Go-stop plays from its label to the frame before the next label: frame 0 now, frame 2
        // after two frames, then it stops and holds.
        view.StartAnimGoStop("go");
        Assert.Same(frames[0], image.sprite);
        Assert.True(view.IsPlaying());
        TestHost.Frames(2);
        Assert.Same(frames[2], image.sprite);
        Assert.False(view.IsPlaying());
        TestHost.Frames(10);
        Assert.Same(frames[2], image.sprite);

        // The loop segment cycles frames 3, 4 and 5, so thirty frames show exactly those three
        // sprites.
        view.StartAnimLoop("loop");
        var shown = new System.Collections.Generic.HashSet<Sprite>();
        for (int i = 0; i < 30; i++) { TestHost.Frames(1); shown.Add(image.sprite); }
        Assert.True(view.IsPlaying());
        Assert.Equal(frames.Skip(3), shown.OrderBy(s => s.name));

        // An unknown label stops playback and leaves the current sprite in place.
        view.StartAnimGoStop("none");
        Assert.False(view.IsPlaying());
        var held = image.sprite;
        TestHost.Frames(3);
        Assert.Same(held, image.sprite);

        // A frame range: the same start and end shows that frame at once and plays nothing.
        view.StartAnimGoStopFrame(4, 4);
        Assert.Same(frames[4], image.sprite);
        Assert.False(view.IsPlaying());
    }

    [Fact]
    public void ZeroFilledNumberShowsEveryPlace()
    {
        TestHost.Start();
        var digits = Sprites(10);
        var (number, places) = Number("num (AbsoluteLayout)", null, digits);
        // With zero fill, 7 on three places shows 0, 0, 7 with every place enabled.
        Set(number, "m_zeroFill", true);
        number.SetNumber(7);
        Assert.All(places, p => Assert.True(p.enabled));
        Assert.Equal(new[] { digits[0], digits[0], digits[7] }, places.Select(p => p.sprite));
        Set(number, "m_zeroFill", false);
        // 105 fills all three places, so even without zero fill none is hidden.
        number.SetNumber(105);
        Assert.Equal(new[] { digits[1], digits[0], digits[5] }, places.Select(p => p.sprite));
        Assert.All(places, p => Assert.True(p.enabled));
        Assert.Equal(105, number.Number);
    }

    [Fact]
    public void WindowPastesItsTexturesAndStartsTitleAndButtonsByTheirIds()
    {
        TestHost.Start();
        var canvas = Node("uGuiCanvas", null);
        var pack = ScriptableObject.CreateInstance<TexUVFilePack>();
        var texture = new Texture2D(200, 100) { name = "popup_tex" };
        // The UV row places title_bg at x 0, y 0.5, width 0.5, height 0.5 of popup_tex; on the 200
        // by 100 texture that is the rect (0, 50, 100, 50) checked below.
        Set(pack, "m_uvFiles", new[] { new TextAsset("# name,texture,x,y,w,h\ntitle_bg,popup_tex,0,0.5,0.5,0.5") });
        Set(pack, "m_textures", new[] { texture });
        var panel = Node("root_window (AbsoluteLayout)", null);
        panel.AddComponent<UguiInfoComponent>();
        panel.AddComponent<LayoutUGUIRuntime>();
        var window = panel.AddComponent<PopupWindow>();
        Set(window, "mTexUVFilePackList", pack);
        var titles = View<UguiInfoComponent>("frm_title (AbsoluteLayout)", panel.transform, 7);
        var frames = Sprites(4);
        // The title image's label "00" is at frame 2 and "01" at frame 3; the close button's
        // labels are at frames 0 and 4.
        var title = ImageView("img_title (ImageView)", View<UguiInfoComponent>("oth_title (AbsoluteLayout)", titles.transform).transform, frames, ("00", 2), ("01", 3));
        var button = View<UguiInfoComponent>("bt_close (AbsoluteLayout)", View<UguiInfoComponent>("oth_button (AbsoluteLayout)", titles.transform).transform, 9, ("00", 0), ("01", 4));
        var background = Node("img_bg", panel.transform).AddComponent<ImageEx>();
        Set(background, "m_uvName", "title_bg");

        // Parent decides where Initialize places the panel; the first assert checks it ends up
        // under the canvas.
        window.Parent = canvas.transform;
        window.WindowType = "support";
        window.Initialize();
        TestHost.Frames(1);

        Assert.Same(canvas.transform, panel.transform.parent);
        Assert.Same(texture, background.sprite.texture);
        Assert.Equal(new Rect(0, 50, 100, 50), background.sprite.rect);
        // With window type "support" the title shows frames[2], the sprite at label "00".
        Assert.Same(frames[2], title.sprite);
        Assert.True(button.View.IsPlaying());
        var root = panel.GetComponent<LayoutUGUIRuntime>().Layout.Root;
        Assert.Equal("frm_title", root[0].ID);
        // The runtime's root tree follows the hierarchy: frm_title, then oth_title, then
        // img_title's view.
        Assert.Same(title.GetComponent<UguiInfoComponent>().View, root[0][0][0]);
        Assert.True(root[0].IsPlaying());
        Assert.True(TestHost.Until(() => !root[0].IsPlaying() && !button.View.IsPlaying(), 10));
    }

    [Fact]
    public void BallDropsIntoPlaceEasingOut()
    {
        TestHost.Start();
        var pipe = Node("pipe", null);
        // The pipe's resting position, which the ball's move must end on exactly.
        pipe.transform.localPosition = new Vector3(100, 50, 0);
        var ball = LayoutRoot<AlphabetBallEff>("root_ball", pipe.transform);
        foreach (var f in new[] { "root", "phonicsBall", "selectPhonics", "normalBall", "selectNormal" })
            Set(ball, f, View<UguiInfoComponent>(f + " (AbsoluteLayout)", ball.transform));
        ball.gameObject.SetActive(true);
        TestHost.Frames(2);
        // Two frames after activation the ball is still not visible.
        Assert.False(ball.isVisible);

        ball.SetPreviewPos();
        // The preview position lifts the pipe 90 units above its rest at y 50.
        Assert.Equal(140f, pipe.transform.localPosition.y);
        int landed = 0;
        ball.MoveInBall(() => landed++);
        // A frame of 0.15 s gone: ease-out-quad 1 - (1 - 2/9)^2 of the 90 units.
        Assert.Equal(140f - 90f * (1f - 49f / 81f), pipe.transform.localPosition.y, 3);
        Assert.True(TestHost.Until(() => landed > 0, 10));
        // Once the callback has run, the pipe is back exactly at its starting position.
        Assert.Equal(new Vector3(100, 50, 0), pipe.transform.localPosition);
    }
}
