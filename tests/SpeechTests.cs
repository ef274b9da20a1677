using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Project.Common;
using StubHost;
using UnityEngine;
using Xunit;

/// <summary>Local speech recognition (JuliusManager over the UnityJulius stand-in), the recording it keeps, and speech synthesis (AzureSpeechServiceManager).</summary>
public class SpeechTests : IDisposable
{
    // A Julius grammar for "I like apples" (dictionary: category [output] phonemes; DFA: state category next accept, last word first).
    const string Dict = "0 [] silB\n1 [] silE\n2 [I] AY\n3 [like] L AY K\n4 [apples] ae p ax l z\n";
    const string Dfa = "0 1 1 0 0\n1 4 2 0 0\n2 3 3 0 0\n3 2 4 0 0\n4 0 5 0 0\n5 -1 -1 1 0\n";

    public SpeechTests()
    {
        TestHost.Start();
        Settings.JuliusHeard = null;
        Settings.MicrophoneWav = null;
    }

    public void Dispose()
    {
        Settings.JuliusHeard = null;
        Settings.MicrophoneWav = null;
    }

    /// <summary>Puts bundles in the content cache as a finished download leaves them, with the list that names them.</summary>
    internal static void Content(params (string name, (string path, object data)[] files)[] bundles)
    {
        var list = new AssetBundleInfoList();
        foreach (var (name, files) in bundles)
        {
            var zip = new MemoryStream();
            using (var z = new ZipArchive(zip, ZipArchiveMode.Create, true))
                foreach (var (path, data) in files)
                {
                    var e = z.CreateEntry(path);
                    e.LastWriteTime = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero);
                    using var s = e.Open();
                    s.Write(data as byte[] ?? Encoding.UTF8.GetBytes((string)data));
                }
            string hash = Convert.ToHexString(MD5.HashData(zip.ToArray())).ToLowerInvariant();
            AssetBundleCacheManager.Save(name, Hash128.Parse(hash), zip.ToArray());
            list.lists.Add(new AssetBundleInfoList.AssetBundleInfo { isName = name, isHath = hash });
        }
        list.init();
        var manager = AssetBundleManager.Instance;
        manager.ClearAssetBundle();
        manager.isAssetBundleInfoList = list;
        manager.isStatus = AssetBundleManager.Status.Success;
    }

    /// <summary>The speech engine's bundle (parameters, models, the main grammar), then Initialize and one game grammar, as GuildQuestManager does.</summary>
    static JuliusManager Ready()
    {
        Content(("ju_0", new (string, object)[] {
            ("Android", ""), ("Common", ""), ("RNNoise", ""), ("tailmargin_default", "300"), ("tailmargin_short", "300"),
            ("tailmargin_long", "600"), ("tailmargin_multiple_choice_mode", "short"),
            ("config_endz_mono16_train5.bytes", "c"), ("bin_mix_hmmdefs_mono16_train5.bytes", "h"),
            ("mix_dict_dict.txt", "0 [] silB\n1 [] silE\n2 [yes] y eh s\n"), ("mix_dict_dfa.txt", "0 1 1 0 0\n1 2 2 0 0\n2 0 3 0 0\n3 -1 -1 1 0\n") }));
        var julius = JuliusManager.Instance;
        julius.Clear();
        julius.Initialize();
        Assert.Equal(JuliusManager.Status.Initialize, JuliusManager.GetStatus());
        julius.SetDictionary("1", Encoding.ASCII.GetBytes(Dict), Encoding.ASCII.GetBytes(Dfa));
        Assert.True(julius.EnableDictionary("1"));
        return julius;
    }

    /// <summary>Frames until the condition holds, each given a little real time: the engine listens on the game's worker thread.</summary>
    internal static bool Paced(Func<bool> done, int frames = 600, int sleepMs = 1) => TestHost.Until(() => { System.Threading.Thread.Sleep(sleepMs); return done(); }, frames);

    static void Finish(JuliusManager julius)
    {
        Assert.True(Paced(() => JuliusManager.GetStatus() == JuliusManager.Status.End));
        julius.Exit();
        julius.Clear();
    }

    [Fact]
    public void JuliusRecognizesTheHeardSentenceWithTheGamesGrammar()
    {
        var julius = Ready();
        Settings.JuliusHeard = "I like apples.";
        bool stopped = false;
        julius.StopJuliusAction = () => stopped = true;

        Assert.True(julius.StartJulius());
        Finish(julius);

        // The engine stopped by itself at the end of speech, and the answer is the choice that was said.
        Assert.True(stopped);
        var result = julius.GetResult();
        Assert.Equal(1, result.CheckAnser(new List<string> { "I like pears.", "I like apples!" }));
        Assert.Equal("I like apples", result.isPass2[0].GetStrResult().Trim());
        // Upper-case phonemes count as English: I and like are, apples is not (confidence 1 each word).
        Assert.Equal(4f / 9, result.GetPronunciation("I like apples."), 4);
        Assert.True(result.GetEventTime(JuliusResult.EventTime.SpeechStop) >= result.GetEventTime(JuliusResult.EventTime.SpeechStart));
    }

    [Fact]
    public void JuliusGivesNoResultWhenNothingIsHeard()
    {
        // Nothing heard: the engine waits until the game stops it.
        var julius = Ready();
        Assert.True(julius.StartJulius());
        Paced(() => false, 60);
        Assert.Equal(JuliusManager.Status.Start, JuliusManager.GetStatus());
        julius.Stop();
        Finish(julius);
        Assert.Equal(-1, julius.GetResult().CheckAnser(new List<string> { "I like apples." }));
        Assert.Equal(0f, julius.GetResult().GetPronunciation("I like apples."));
    }

    [Fact]
    public void TheRecordingIsWrittenAsA16kHzWaveFile()
    {
        // One second of a 440 Hz tone from the microphone.
        var tone = Enumerable.Range(0, 16000).Select(i => (short)(8000 * Math.Sin(i * 2 * Math.PI * 440 / 16000))).ToArray();
        string wav = Path.Combine(Settings.CachePath, "tone.wav");
        File.WriteAllBytes(wav, Wave(tone, 16000));
        Settings.MicrophoneWav = wav;
        var julius = Ready();
        Settings.JuliusHeard = "I like apples";
        Assert.True(julius.StartJulius());
        Finish(julius);

        var result = julius.GetResult();
        string base64 = null;
        julius.StartCoroutine(result.GetPhoneme(r => base64 = r));
        // The game gives the writing thread one second of its time: these frames pass in real time.
        Assert.True(Paced(() => base64 != null, 120, 17));

        byte[] file = Convert.FromBase64String(base64);
        int samples = result.isSamples.Count;
        Assert.Equal(16000 + 300 * 16, samples); // the speech and the 300 ms tail margin
        Assert.Equal("RIFF", Encoding.ASCII.GetString(file, 0, 4));
        Assert.Equal(file.Length - 8, BitConverter.ToInt32(file, 4));
        Assert.Equal("WAVEfmt ", Encoding.ASCII.GetString(file, 8, 8));
        Assert.Equal(new[] { 1, 1, 16000, 32000, 2, 16 }, new[] { BitConverter.ToInt16(file, 20), BitConverter.ToInt16(file, 22), BitConverter.ToInt32(file, 24), BitConverter.ToInt32(file, 28), BitConverter.ToInt16(file, 32), BitConverter.ToInt16(file, 34) });
        Assert.Equal(samples * 2, BitConverter.ToInt32(file, 40));
        Assert.Equal(44 + samples * 2, file.Length);
        Assert.Equal(tone, Enumerable.Range(0, 16000).Select(i => BitConverter.ToInt16(file, 44 + 2 * i)));

        // The recording (1.3 s) is long enough for a sample voice of up to twice its length.
        bool? ok = null;
        julius.StartCoroutine(result.CheckPhonemePlayTime(2.5f, () => ok = true, () => ok = false));
        Assert.True(TestHost.Until(() => ok != null, 60) && ok.Value);
        ok = null;
        julius.StartCoroutine(result.CheckPhonemePlayTime(2.7f, () => ok = true, () => ok = false));
        Assert.True(TestHost.Until(() => ok != null, 60) && !ok.Value);
    }

    /// <summary>The game's text-to-speech settings (voices, lesson rates, the key's AES pair) and an account whose key is sealed with that pair.</summary>
    static void SpeechService()
    {
        string key = "0123456789abcdef", iv = "fedcba9876543210";
        Content(("commontext_project", new (string, object)[] {
            ("azuretts_key_aes", "{\"key\":\"" + key + "\",\"iv\":\"" + iv + "\"}"),
            ("voiceparams_azure", "{\"Emmy\":{\"voiceid\":\"en-US-EmmaNeural\",\"pitch\":\"0\",\"rate\":\"0\"}}"),
            ("azuretts_rate", "263,x-slow\r\n") }));
        using var aes = Aes.Create();
        byte[] plain = Encoding.UTF8.GetBytes("local-test-key");
        PlayData.Instance.accountLoginResponseData = new WebApiManager.AccountLoginResponse
        {
            azureTTSApiKey = Convert.ToBase64String(aes.CreateEncryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(iv)).TransformFinalBlock(plain, 0, plain.Length))
        };
        AzureSpeechServiceManager.SetSetting();
        AzureSpeechServiceManager.DeleteFiles();
        VoiceSaveCapacityManager.DeleteCacheFile();
        AzureSpeechServiceManager.ClearCount();
    }

    [Fact]
    public void AzureSpeechServiceManagerSpeaksTheTextAndKeepsTheFile()
    {
        SpeechService();
        var source = new GameObject("Voice").AddComponent<AudioSource>();
        bool? played = null;
        PlayData.Instance.StartCoroutine(AzureSpeechServiceManager.PlayVoice("Emmy", "Hello, how are you?", source, () => played = true, () => played = false));
        Assert.True(Paced(() => played != null));

        Assert.True(played.Value);
        Assert.True(source.isPlaying);
        Assert.InRange(AzureSpeechServiceManager.LatestVoicePlayTime, 0.5f, 5f);
        Assert.Equal(1f, AzureSpeechServiceManager.ConnectCount);
        Assert.Equal(19f, AzureSpeechServiceManager.WordNumCount);
        // The file kept is 24 kHz 16-bit mono speech, named after the text with what a file name can't hold replaced.
        byte[] wav = File.ReadAllBytes(FileUtil.GetCachePath() + "/Audio/Emmy/rate0/Hello_ how are you_.wav");
        Assert.Equal((24000, (short)1, (short)16), (BitConverter.ToInt32(wav, 24), BitConverter.ToInt16(wav, 22), BitConverter.ToInt16(wav, 34)));
        Assert.InRange(Enumerable.Range(0, (wav.Length - 44) / 2).Max(i => Math.Abs((int)BitConverter.ToInt16(wav, 44 + 2 * i))), 3000, 32768);

        // Said again, the kept file is played: the service is not asked twice.
        TestHost.Frames(150);
        played = null;
        PlayData.Instance.StartCoroutine(AzureSpeechServiceManager.PlayVoice("Emmy", "Hello, how are you?", source, () => played = true, () => played = false));
        Assert.True(Paced(() => played != null) && played.Value);
        Assert.Equal(1f, AzureSpeechServiceManager.ConnectCount);
    }

    [Fact]
    public void AFailedSynthesisTakesTheCancelPath()
    {
        // A bare '&' makes the game's SSML invalid, which the service refuses.
        SpeechService();
        var source = new GameObject("Voice").AddComponent<AudioSource>();
        bool? played = null;
        string log = TestHost.Log(() =>
        {
            PlayData.Instance.StartCoroutine(AzureSpeechServiceManager.PlayVoice("Emmy", "Tom & Jerry", source, () => played = true, () => played = false));
            Paced(() => false, 60);
        });
        Assert.Contains("CANCELED:\nReason=[Error]\nErrorDetails=[Invalid SSML", log);
        Assert.Null(played);
        Assert.False(source.isPlaying);
        Assert.Equal(0f, AzureSpeechServiceManager.ConnectCount);
        Assert.False(Directory.Exists(FileUtil.GetCachePath() + "/Audio/Emmy"));
    }

    internal static byte[] Wave(short[] pcm, int rate)
    {
        var s = new MemoryStream();
        var w = new BinaryWriter(s);
        w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + pcm.Length * 2); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
        w.Write(Encoding.ASCII.GetBytes("data")); w.Write(pcm.Length * 2);
        foreach (var v in pcm) w.Write(v);
        return s.ToArray();
    }
}
