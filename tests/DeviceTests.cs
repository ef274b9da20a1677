using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Live2D.Cubism.Framework;
using Live2D.Cubism.Framework.MouthMovement;
using Project.Common;
using Project.OrganizationRegist;
using StubHost;
using UnityEngine;
using Xunit;
using static Scenes;

/// <summary>The camera's code reader and the Live2D model's face, through the game's controllers.</summary>
public class DeviceTests : IDisposable
{
    public DeviceTests() => TestHost.Start();

    public void Dispose() => Settings.WebCamImage = null;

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
        using var server = new LocalServer(r => (200, r.Path == "/api/organization/confirm2" ? "[0,\"North School\",\"Class A\"]"
            : "[0,1,\"North School\",3,\"Class A\",4,1]")).Map("api.learning-service.example");
        Camera("valtavo/ORG1/AFF1/T0002");
        var reader = Reader();
        QRReaderController.ReadResult read = null;
        reader.readSuccess.AddListener(r => read = r);

        Assert.True(SpeechTests.Paced(() => read != null, 300));
        var req = server.Requests.Single();
        Assert.Equal(("/api/organization/check_qrcode", "[\"T0002\",\"ACCOUNT_TYPE_EXCLUSIVE\"]"), (req.Path, req.Body));
        Assert.Equal(("ORG1", "North School", "AFF1", "Class A", "T0002", false), (read.organizationCode, read.organizationName, read.affiliationCode, read.affiliationName, read.loginId, read.isNewQR));

        // A new-format code is checked, then confirmed: one event, flagged new.
        Camera("valtavo/new/ORG1/AFF1/T0002");
        var reads = new List<QRReaderController.ReadResult>();
        reader = Reader();
        reader.readSuccess.AddListener(reads.Add);
        Assert.True(SpeechTests.Paced(() => reads.Any(r => r.isNewQR), 300));
        SpeechTests.Paced(() => false, 30);
        Assert.Equal(new[] { "/api/organization/check_qrcode", "/api/organization/confirm2" }, server.Requests.Skip(1).Select(r => r.Path));
        Assert.Equal(new[] { ("ORG1", "North School", "AFF1", "Class A", "T0002", true) },
            reads.Select(r => (r.organizationCode, r.organizationName, r.affiliationCode, r.affiliationName, r.loginId, r.isNewQR)));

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
}
