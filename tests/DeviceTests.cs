using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Live2D.Cubism.Framework;
using Live2D.Cubism.Framework.MouthMovement;
using Project.Common;
using Project.OrganizationRegist;
using Project.WriteWordsGame;
using ToolSystem.Gfx;
using UnityEngine.EventSystems;
using StubHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scenes;

/// <summary>The camera's code reader, the hand-written word check and the Live2D model's face, through the game's controllers.</summary>
public class DeviceTests : IDisposable
{
    public DeviceTests() => TestHost.Start();

    public void Dispose() => Settings.WebCamImage = null;

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>The camera shows a QR code of the text (a plain white picture when text is null).</summary>
    internal static void Camera(string text)
    {
        const int size = 240;
        var bits = text == null ? null : new ZXing.QrCode.QRCodeWriter().encode(text, ZXing.BarcodeFormat.QR_CODE, size, size);
        var tex = new Texture2D(size, size);
        var px = new Color32[size * size];
        for (int y = 0; y < size; y++)
            for (int x = 0; x < size; x++)
                px[(size - 1 - y) * size + x] = bits != null && bits[x, y] ? new Color32(0, 0, 0, 255) : new Color32(255, 255, 255, 255);
        tex.SetPixels32(px);
        string path = Path.Combine(Settings.CachePath, "camera.png");
        File.WriteAllBytes(path, tex.EncodeToPNG());
        Settings.WebCamImage = path;
    }

    /// <summary>The camera view the registration screens instantiate: the reader with its preview, image button and loading animation.</summary>
    static QRReaderController Reader() => UnityEngine.Object.Instantiate(View("Prefabs/UI/root_group_login_layout_root/m_cameraImage")).GetComponent<QRReaderController>();

    [Fact]
    public void TheQRReaderReadsTheCameraCodeAndFiresItsSuccessEvent()
    {
        // A shared account's code (no organization or class) is passed on without asking the server.
        Camera("valtavo///T0001");
        var reader = Reader();
        QRReaderController.ReadResult read = null;
        reader.readSuccess.AddListener(r => read = r);

        Assert.True(SpeechTests.Paced(() => read != null, 300));
        Assert.Equal(("", "", "T0001", true), (read.organizationCode, read.affiliationCode, read.loginId, read.isCheckQR));
    }

    [Fact]
    public void AnOrganizationCodeIsCheckedWithTheServerAndABlankPictureIsScannedAgain()
    {
        using var server = new LocalServer(r => (200, "[0,1,\"North School\",3,\"Class A\",4,1]")).Map("api.learning-service.example");
        Camera("valtavo/ORG1/AFF1/T0002");
        var reader = Reader();
        QRReaderController.ReadResult read = null;
        reader.readSuccess.AddListener(r => read = r);

        Assert.True(SpeechTests.Paced(() => read != null, 300));
        var req = server.Requests.Single();
        Assert.Equal(("/api/organization/check_qrcode", "[\"T0002\",\"ACCOUNT_TYPE_EXCLUSIVE\"]"), (req.Path, req.Body));
        Assert.Equal(("ORG1", "North School", "ACCOUNT_TYPE_EXCLUSIVE", "Class A", "T0002", false), (read.organizationCode, read.organizationName, read.affiliationCode, read.affiliationName, read.loginId, read.isNewQR));

        // Nothing to read: no event, and the reader keeps scanning.
        Camera(null);
        read = null;
        reader = Reader();
        reader.readSuccess.AddListener(r => read = r);
        string log = TestHost.Log(() => SpeechTests.Paced(() => false, 120));
        Assert.Null(read);
        Assert.True(log.Split("ScanEnd").Length > 3);
    }

    [Fact]
    public void TheLive2DModelMovesItsMouthForAVoicelessLineAndBlinks()
    {
        // The character's model comes from its bundle, as a scenario loads it.
        const string model = @"{ ""name"": ""Emmy"", ""components"": [ { ""$type"": ""Live2D.Cubism.Core.CubismModel"" },
            { ""$type"": ""Live2DNoVoiceLipSyncController"" }, { ""$type"": ""Live2DAutoEyeBlinkController"" } ],
          ""children"": [ { ""name"": ""Parameters"", ""components"": [ { ""$type"": ""Live2D.Cubism.Framework.MouthMovement.CubismMouthController"" },
            { ""$type"": ""Live2D.Cubism.Framework.MouthMovement.CubismAudioMouthInput"" }, { ""$type"": ""Live2D.Cubism.Framework.CubismEyeBlinkController"" } ] } ] }";
        SpeechTests.Content(("commontext_project", new (string, object)[] { ("ChearToNumber", "Emmy,001\n") }),
            ("ch_001", new (string, object)[] { ("Assets/Live2D/Emmy/Emmy.prefab", model) }));
        ModelManager.Init();
        Assert.True(ModelManager.LoadLive2DModel("Emmy"));
        var emmy = ModelManager.GetLive2DObject("Emmy");
        var mouth = emmy.GetComponentInChildren<CubismMouthController>();
        var input = emmy.GetComponentInChildren<CubismAudioMouthInput>();
        var eyes = emmy.GetComponentInChildren<CubismEyeBlinkController>();
        TestHost.Frames(1);

        // A line without voice: half a second of mouth movement, then the audio input has the mouth again.
        ModelManager.LipSyncControl("Emmy");
        Assert.False(input.enabled);
        var opening = new List<float>();
        for (int i = 0; i < 16; i++) { TestHost.Frames(1); opening.Add(mouth.MouthOpening); }
        Assert.InRange(opening.Take(14).Max(), 0.5f, 0.8f);
        Assert.Equal((0f, true), (mouth.MouthOpening, input.enabled));

        // The eyes stay open for four seconds, then close and open again within about a second.
        var eye = new List<float>();
        for (int i = 0; i < 150; i++) { TestHost.Frames(1); eye.Add(eyes.EyeOpening); }
        int closed = eye.FindIndex(v => v < 0.05f);
        Assert.InRange((closed + 17) / 30f, 4f, 4.5f); // 17 frames ran before these
        Assert.Equal(1f, eye.Last());
    }

    /// <summary>Gives the game's screen cache a screen the test holds (the touch-to-start overlay), as if it had been loaded.</summary>
    class Screens : ResourceAccessor { public static void Keep(string key, GameObject screen) => m_prefabsDict[key] = screen; }

    /// <summary>A picture (y up) of a white line through the points, as thick as width, on a clear ground.</summary>
    static Color32[] Line(int size, float width, Vector2[] line)
    {
        var px = new Color32[size * size];
        for (int y = 0; y < size; y++)
            for (int x = 0; x < size; x++)
                for (int i = 0; i + 1 < line.Length; i++)
                {
                    Vector2 a = line[i], d = line[i + 1] - a, p = new Vector2(x, y) - a;
                    float t = Mathf.Clamp01((p.x * d.x + p.y * d.y) / (d.x * d.x + d.y * d.y));
                    if ((p - d * t).magnitude <= width / 2) px[y * size + x] = new Color32(255, 255, 255, 255);
                }
        return px;
    }

    static readonly Vector2[] LDown = { new Vector2(200, 480), new Vector2(200, 120), new Vector2(420, 120) };
    static readonly Vector2[] Ring = Enumerable.Range(0, 17).Select(i => new Vector2(300 + 170 * Mathf.Cos(i * Mathf.PI / 8), 300 + 170 * Mathf.Sin(i * Mathf.PI / 8))).ToArray();

    [Fact]
    public void TheWordCheckPassesTheRightLetterAndNotAWrongOne()
    {
        // The lesson: one word, "L"; its model letter is a white L on a clear ground, a quarter of the pad's size.
        var model = new Texture2D(150, 150);
        model.SetPixels32(Line(150, 16, LDown.Select(p => p / 4).ToArray()));
        PlayData.Instance.isOrganization = true;
        PlayData.Instance.isTeachingMaterialsID = 5;
        PlayData.Instance.PlayGameInfo.smallItem.id = 7;
        SpeechTests.Content(("org_5_7", new (string, object)[] { ("writewords_param.csv", "0,0,0,0"), ("writewords_question.csv", "1,L,エル,L,l,Trace the letter.") }),
            ("lwcmn_judgedata", new (string, object)[] { ("caps_L.png", model.EncodeToPNG()) }));

        // The screen: the drawing pad, the model, the buttons and texts the controller is given.
        new GameObject("Line").AddComponent<DrawLine>();
        var canvas = new GameObject("uGuiCanvas");
        Child<RectTransform>(Child<RectTransform>(canvas, "Main").gameObject, "LetterBox");
        var screen = new GameObject("WriteWords");
        screen.SetActive(false);
        screen.AddComponent<LayoutUGUIRuntime>();
        var game = screen.AddComponent<WriteWordButtonController>();
        var pad = Child<RawImage>(screen, "Pad");
        pad.rectTransform.sizeDelta = new Vector2(600, 600);
        var trigger = pad.gameObject.AddComponent<EventTrigger>();
        Child<Text>(Child<RectTransform>(screen, "HeaderImage").gameObject, "WordsJpText");
        var words = new GameObject("Words");
        Child<RectTransform>(words, "sample_sinior_ans");
        UguiInfoComponent Button(string name, bool toggle = false)
        {
            var b = Child<UguiInfoComponent>(screen, name);
            if (toggle) { b.gameObject.AddComponent<Toggle>(); b.gameObject.AddComponent<LayoutUGUIToggle>(); }
            else b.gameObject.AddComponent<LayoutUGUIButton>();
            return b;
        }
        UguiInfoComponent judge = Button("Judge"), clear = Button("Clear");
        foreach (var (field, value) in new (string, object)[] {
            ("paintImage", pad), ("sampleImage", Child<RawImage>(screen, "Model")), ("sampleWordMask", Child<RawImage>(screen, "Mask")),
            ("sampleAreaBeginer", new GameObject()), ("sampleAreaSinior", new GameObject()), ("adviceArea", new GameObject()), ("sampleWordAreaSinior", words),
            ("adviceText", Child<Text>(screen, "Advice")), ("adviceText_beginer", Child<Text>(screen, "Advice2")), ("AnswerWordText", Child<Text>(screen, "Answer")),
            ("AnswerJpText", Child<Text>(screen, "AnswerJp")), ("AnswerObjectCanvasGroup", Child<CanvasGroup>(screen, "AnswerGroup")), ("SampleWardTransform", words.transform),
            ("judgeBtn", judge), ("drawClearBtn", clear), ("skipBtn", Button("Skip")), ("samplePlayBtn", Button("Sample")), ("m_PlayVoiceAlphabetBtn", Button("Letter")),
            ("m_PlayVoiceWordBtn", Button("Word")), ("m_retireButton", Button("Retire")), ("m_helpButton", Button("Help")), ("m_menuButton", Button("Menu", true)), ("m_sideMenu", Button("Side")), ("m_texUVFilePack", ScriptableObject.CreateInstance<TexUVFilePack>()) })
            Set(game, field, value);
        var touch = new GameObject("TouchToStart");
        Screens.Keep("root_touch_to_start_layout_root", touch);
        screen.SetActive(true);
        TestHost.Frames(3);
        UnityEngine.Object.Destroy(touch); // the player touches the screen
        TestHost.Frames(3);
        var button = judge.GetComponent<LayoutUGUIButton>();
        Assert.False(button.IsValidTouch);

        // Strokes on the pad (points in pad pixels, y up; the pad stands at the middle of the 1920x1080 screen).
        void Draw(Vector2[] line)
        {
            PointerEventData At(Vector2 p) => new PointerEventData(null) { position = p + new Vector2(660, 240) };
            trigger.OnPointerDown(At(line[0]));
            foreach (var p in line.Skip(1)) trigger.OnDrag(At(p));
            trigger.OnPointerUp(At(line[^1]));
        }
        Draw(Ring); // an O for the L
        SpeechTests.Paced(() => false, 60);
        Assert.False(button.IsValidTouch);

        // Cleared and traced: the judge button opens, and judging gives the score.
        clear.GetComponent<LayoutUGUIButton>().OnPointerClick(new PointerEventData(null));
        Draw(LDown);
        Assert.True(SpeechTests.Paced(() => button.IsValidTouch, 120));
        string log = TestHost.Log(() => { button.OnPointerClick(new PointerEventData(null)); TestHost.Frames(10); });
        Assert.InRange(int.Parse(log.Split("CoEvaluation1 ")[1].Split('\n')[0]), 70, 100);
    }
}
