/*
 * Turns dialogue text into speech with the Azure Speech SDK, caches each result as a WAV file and
 * plays it through a Unity AudioSource. Init decrypts the subscription key, builds one shared
 * SpeechSynthesizer and rebuilds the in-memory index of cached files by scanning the Audio cache
 * folder. SetSetting loads the per-character voice settings and the per-material rates. PlayVoice
 * picks the cache folder and index for the current lesson mode and resolves the rate. If the
 * file's path is not indexed, WaitForCreateVoiceFile synthesizes it, and PlayVoice then loads it
 * with UnityWebRequest and plays it. All state is static, so SetSetting must run before PlayVoice,
 * and SetVoicePlayTime reuses the rate and folder chosen by the last PlayVoice.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.CognitiveServices.Speech;
using Microsoft.CognitiveServices.Speech.Audio;
using Project.Common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class AzureSpeechServiceManager : MonoBehaviour
{
    private const string _speechKey = "35a22ba48c034734af31c92399abf5ac";
    private const string _serviceRegion = "southeastasia";

    // AzureTTSで作成した音声を保存するフォルダ名
    private const string CREATE_AUDIO_PATH = "Audio";
    private const string CREATE_AITALK_PATH = "AiTalk";
    /// <summary>
    /// Absolute cache folders, filled in by Init or by the delete methods while still empty;
    /// _currentCachePath points at one of them once PlayVoice has picked the mode.
    /// </summary>
    private static string _cacheAudioPath = "";
    private static string _cacheAiTalkPath = "";
    private static string _currentCachePath = "";

    // AzureTTSで作成した音声を保存するリスト（再生するときにファイルパスを探す必要がないので）
    private static List<VoiceFile> _voiceFileList = new();
    /// <summary>
    /// AiTalk-mode index; its folder is wiped on each initialisation and never rescanned, so it
    /// only lists files created after that.
    /// </summary>
    private static List<VoiceFile> _aitalkVoiceFileList = new();
    /// <summary>
    /// Refers to whichever list PlayVoice selected, so adding to it adds to that list.
    /// </summary>
    private static List<VoiceFile> _currentVoiceFileList = new();
    /// <summary>
    /// One cached clip: rate holds the folder name such as "rate-15", text is the file-safe name
    /// from NotAvailableTextReplace, and relativeFilePath joins them as charaName/rate/text.wav
    /// below the cache folder.
    /// </summary>
    private class VoiceFile
    {
        public string charaName;
        public string rate;
        public string text;
        public string relativeFilePath;
    }
    /// <summary>
    /// Length in seconds of the clip most recently played or measured; left unchanged when a load
    /// fails.
    /// </summary>
    private static float _latestVoicePlayTime;
    public static float LatestVoicePlayTime 
    { 
        get
        {
            Debug.Log($"音声の再生時間:{_latestVoicePlayTime}");
            return _latestVoicePlayTime; 
        } 
    }

    /// <summary>
    /// Number of successful synthesize-and-save calls and the characters sent for them, with vtml
    /// tags left out by TextLength; ClearCount resets both.
    /// </summary>
    private static int _connectCount;
    public static float ConnectCount
    {
        get { return _connectCount; }
    }

    private static int _wordNumCount;
    public static float WordNumCount
    {
        get { return _wordNumCount; }
    }

    public static void ClearCount()
    {
        _connectCount = 0;
        _wordNumCount = 0;
    }

    // 音声合成オブジェクトSpeechSynthesizerを使用するのに必要なオブジェクト
    private static SpeechConfig _config = null;
    private static SpeechSynthesizer _synthesizer = null;

    // _settingsDictionaryにキャラクター名(Emmyなど)をキー、値に辞書のペアを追加する。
    // 例: { "Emmy", { "voiceid", "en-US-EmmaNeural"}, {"pitch", "-3"}, {"rate", "-15"}}
    private static Dictionary<string, Dictionary<string, object>> _settingsDictionary = null;
    /// <summary>
    /// Set by PlayVoice and read by WaitForCreateVoiceFile and SetVoicePlayTime, which build folder
    /// names and SSML from it.
    /// </summary>
    private static string _voiceRate = "0";     // rateのdefaultの値

    // _voiceRateDictionaryに教材 IDをキー、値にレートのペアを追加する。
    // 例: { "263","x-fast"}, {"261","x-slow"}
    private static Dictionary<string, string> _voiceRateDictionary = new();

    // 初期化が完了したらtrueになる
    private static bool isInit = false;
    /// <summary>
    /// Results of the last WaitForCreateVoiceFile run, reset at its start and read by PlayVoice
    /// right after it finishes.
    /// </summary>
    private static bool isVoiceCreated = false;     // 音声のファイルの作成が完了したのか
    private static bool isFewStorage = false;       // ストレージの空き容量が不足しているのか
    private static bool isError = false;            // 音声のファイルの生成時にエラーが発生したのか

    //-------Debug-------//
    private static DebugAzureTTSLog _debugAzureTTSLog;
    //-------Debug-------//

    // Initialization will only happen once per app launch
    internal static void Init()
    {
        // Skips all work once a run has reached the end and set isInit.
        if (isInit)
        {
            return;
        }

        _cacheAudioPath = FileUtil.GetCachePath() + "/" + CREATE_AUDIO_PATH;
        _cacheAiTalkPath = FileUtil.GetCachePath() + "/" + CREATE_AITALK_PATH;

        // AzureTTSのAPIキー
        string encryptedApiKey = GetResponse();
        // Without a key, isInit stays false, PlayVoice stops, and the next call tries again.
        if (encryptedApiKey == null || encryptedApiKey == "")
        {
            Debug.LogError("AzureTTSのキーが取得できなかった");
            return;
        }

        // The stored key is encrypted and is decrypted with the AES material from DataManager
        // before the config is built; the en-US JennyNeural voice set here is overridden per call
        // by the SSML voice element.
        _config = SpeechConfig.FromSubscription(DecodingKey(encryptedApiKey), _serviceRegion);
        _config.SpeechRecognitionLanguage = "en-US";
        _config.SpeechSynthesisLanguage = "en-US";
        _config.SpeechSynthesisVoiceName = "en-US-JennyNeural";

        // ファイルを保存するときの形式を決めている
        _config.SetSpeechSynthesisOutputFormat(SpeechSynthesisOutputFormat.Riff24Khz16BitMonoPcm);

        // SpeechSynthesizerオブジェクトにvoice名を渡して初期化する（スピーカーには出力しない）
        _synthesizer = new SpeechSynthesizer(_config, null as AudioConfig);
        // Each call also checks its own result for cancellation in WaitForCreateVoiceFile; this
        // handler only logs.
        _synthesizer.SynthesisCanceled += (s, e) =>
        {
            var cancellation = SpeechSynthesisCancellationDetails.FromResult(e.Result);
            Debug.LogError($"CANCELED:\nReason=[{cancellation.Reason}]\nErrorDetails=[{cancellation.ErrorDetails}]\nDid you update the subscription info?");
        };

        #region AzureAPIキーの複合化

        // AzureAPIキーの複合化
        string DecodingKey(string encryptedApiKey)
        {
            // The AES key and IV arrive as a JSON object with key and iv fields, and their UTF-8
            // bytes go to AES.MyDecrypt together with the encrypted text.
            AzureSpeechServiceManager.AESKey aesKey =
                UnityEngine.JsonUtility.FromJson<AzureSpeechServiceManager.AESKey>(DataManager.Instance.GetAzureTTSAESKey().ToString());

            string AES_KEY_NAME = aesKey.key;
            string AES_IV_NAME = aesKey.iv;

            byte[] AES_KEY = System.Text.Encoding.UTF8.GetBytes(AES_KEY_NAME);
            byte[] AES_IV = System.Text.Encoding.UTF8.GetBytes(AES_IV_NAME);

            return AES.MyDecrypt(encryptedApiKey, AES_KEY, AES_IV);
        }
        #endregion

        #region '複合化したAPIキーを渡した際の'
        string GetResponse()
        {
            return PlayData.Instance.accountLoginResponseData.azureTTSApiKey;
        }
        #endregion

        // 以前保存したファイルを雑に削除する
        // 文章が変わると以前の文章のファイルが残るので
        DeleteAITalkFiles();

        // ゲーム起動時に以前作成したAzureの音声を再生リストに追加
        if (_voiceFileList.Any())
        {
            return;
        }

        // Rebuilds the index from the layout charaName/rateX/text.wav. Example with cache folder
        // .../Audio: .../Audio/Emmy gives "Emmy", .../Audio/Emmy/rate0 gives "rate0", and
        // .../Audio/Emmy/rate0/Hello_.wav gives "Hello_", indexed as Emmy/rate0/Hello_.wav.
        if (Directory.Exists(_cacheAudioPath))
        {
            // 一階層目（キャラ名が入っているフォルダ）を探す
            string[] folders = Directory.GetDirectories(_cacheAudioPath, "*");

            foreach (string folder in folders)
            {
                // 一階層目のフォルダのパス以外を切り取りたい
                // C:/Users/user/AppData/LocalLow/DefaultCompany/Stt/Audio/Emmy/rate0
                // Audio/Emmy/rate0
                string relativePath1 = folder.Substring(_cacheAudioPath.Length + 1);

                // 二階層目（皆〇）を探す
                folders = Directory.GetDirectories(folder, "*");
                // 皆〇という文字列を入れるための箱
                string relativePath2 = "";
                foreach (string folder2 in folders)
                {
                    relativePath2 = folder2.Substring(_cacheAudioPath.Length + relativePath1.Length + 2);

                    // 皆〇内にあるファイルを探す
                    string[] filePaths = Directory.GetFiles(folder2, "*");

                    foreach (string filePath in filePaths)
                    {
                        // ファイルパスを切り取りたい
                        // C:/Users/user/AppData/LocalLow/DefaultCompany/Stt/Audio/Emmy/rate0/皆〇/素直にAlice in Wonderlandという童話集に思いを込めて。_...0の皆〇.wav
                        // 皆〇/素直にAlice in Wonderlandという童話集に思いを込めて。_...0の皆〇.wav
                        string relativePath3 = filePath.Substring(_cacheAudioPath.Length + relativePath1.Length + relativePath2.Length + 3);

                        // ファイルパスの拡張子を切り取りたい
                        // 皆〇/素直にAlice in Wonderlandという童話集に思いを込めて。_...0の皆〇
                        relativePath3 = relativePath3.Substring(0, relativePath3.IndexOf("."));

                        // 相対パスを作る
                        // Emmy/rate0/皆〇/素直にAlice in Wonderlandという童話集に思いを込めて。_...0の皆〇.wav
                        //(Audio)は接頭辞として取得しないので、相対パスにするために各フォルダ(第一階層->Emmy、第2階層->皆〇)、ファイル名を加えている。
                        string relativeFilePath = relativePath1 + "/" + relativePath2 + "/" + relativePath3 + ".wav";
                        // rate keeps the folder name as is, e.g. "rate-15", the same form
                        // PlayVoice searches with.
                        _voiceFileList.Add(new VoiceFile()
                        {
                            charaName = relativePath1,
                            rate = relativePath2,
                            text = relativePath3,
                            relativeFilePath = relativeFilePath
                        });
                    }
                }
            }
        }
        isInit = true;
    }

    // VoiceActorParamのキャッシュからキャラクターの声の設定を取得する
    // VoiceRateのキャッシュから教材毎の音声の速度を取得する
    public static void SetSetting()
    {
        // VoiceActorParamから取得する
        void SetCharaSetting()
        {
            // The JSON maps each character name to an object holding at least voiceid, pitch and
            // rate, since the log loop and the SSML code index those keys directly.
            TextAsset textAsset = DataManager.Instance.GetVoiceActorParam();
            if (textAsset == null)
            {
                return;
            }

            // JSON文字列をディクショナリにデシリアライズする
            _settingsDictionary = Newtonsoft.Json.JsonConvert
                .DeserializeObject<Dictionary<string, Dictionary<string, object>>>(textAsset.text);

            // ディクショナリの内容を強調表示し、キーを読み取り、キー名でレートを読み取る
            foreach (var speaker in _settingsDictionary.Keys)
            {
                var details = _settingsDictionary[speaker];
                Debug.Log(speaker + ": VoiceID: " + details["voiceid"]
                    + ", Pitch: " + details["pitch"]
                    + ", Rate: " + details["rate"]);
            }
        }

        void SetMaterialRate()
        {
            TextAsset voiceRate = DataManager.Instance.GetVoiceRate();
            if (voiceRate == null)
            {
                Debug.LogError("教材ごとのレート設定ファイルが無い");
                return;
            }

            Debug.Log("教材ごとのrate:" + voiceRate);

            // ファイルから取得したデータを一行一行分割しカンマで区切る→[id1,x-slow,id2,slow・・・]のように格納されている
            var splitMaterialRate = voiceRate.text.Split(new[] { ",", "\r\n" }, StringSplitOptions.None);

            int i = 0;
            _voiceRateDictionary.Clear();
            // Each id,rate pair fills two array slots. Example: "263,x-fast\r\n261,x-slow" splits
            // into [263, x-fast, 261, x-slow], length 4, so two passes give 263→x-fast and
            // 261→x-slow. An odd last item, such as an empty string after a final newline, is
            // dropped by the integer division, and a repeated id makes Add throw.
            for (int j = 0; j < splitMaterialRate.Length / 2; j++)
            {
                // The two i++ run left to right, so the first reads the id and the second its
                // rate.
                _voiceRateDictionary.Add(splitMaterialRate[i++], splitMaterialRate[i++]);
            }
        }

        SetCharaSetting();
        SetMaterialRate();
    }

    // AssetBundleに含まれる音声を再生する
    public static bool PlayVoiceFromAssetBundle(string scenarioName, string fileName, DataManager.ScenarioType type, AudioSource audioSource = null)
    {
        bool isPlayed = false;
        // Returns false without playing while the source is still busy, so one voice does not
        // overlap another.
        if (audioSource != null && audioSource.isPlaying)
        {
            return isPlayed;
        }

        Debug.Log("AssetBundleから音声再生：" + fileName);
        AudioClip clip = DataManager.Instance.GetScenarioAudioClip(scenarioName, fileName, type);
        if (clip != null)
        {
            audioSource.volume = PlayData.Instance.VolumeVoice;
            audioSource.PlayOneShot(clip, 1f);
            _latestVoicePlayTime = clip.length;
            isPlayed = true;
        }
        else
        {
            Debug.Log(fileName + "がない");
        }
        return isPlayed;
    }

    // テキストから音声を再生する
    // 再生する際に、既に同じファイル名(＝テキスト)で生成したファイルがあればそれを再生
    // 無ければファイルを生成してから再生する
    public static IEnumerator PlayVoice(string charaName, string text, AudioSource audioSource = null, System.Action successCallback = null, System.Action failureCallback = null)
    {
        // Old cache files are pruned through VoiceSaveCapacityManager before Init runs.
        VoiceSaveCapacityManager.OldVoiceDelete(_cacheAudioPath);
        Init();

        if (!isInit)
        {
            yield break;
        }

        //有機外国人の処理が入ったので、AiTalkの条件文を有機外国人に変更しました。
        bool isOrgMode = Project.Common.PlayData.Instance.PlayGameInfo.isOrgCase == Project.Common.WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK;
        // Folder and index are chosen together; the later lookup and file URL rely on them
        // matching.
        _currentCachePath = isOrgMode ? _cacheAiTalkPath : _cacheAudioPath;
        _currentVoiceFileList = isOrgMode ? _aitalkVoiceFileList : _voiceFileList;

        string _currentLessonId = PlayData.Instance.isTeachingMaterialsID.ToString();
        // Rate priority is the lesson's entry from the material-rate file, unless the character
        // name starts with SampleVoice, then the character's own rate, else "0". Example: lesson
        // 263 mapped to x-fast gives folder rate x-fast; a character with rate -15 and no lesson
        // entry gives rate-15.
        if (_voiceRateDictionary.ContainsKey(_currentLessonId) && !charaName.StartsWith("SampleVoice"))
        {
            // 教材IDが音声レート取得リストにあればそれを使用する
            // サンプル音声の場合はrateを0にする
            _voiceRate = _voiceRateDictionary[_currentLessonId].ToString();
        }
        else if (_settingsDictionary.ContainsKey(charaName))
        {
            // なかったらキャラクターのデフォルトの設定を使用する
            _voiceRate = _settingsDictionary[charaName]["rate"].ToString();
        }
        else
        {
            // キャラクターのデフォルトの設定も無かったら
            _voiceRate = "0";
        }
        Debug.Log("_voiceRate:" + _voiceRate);

        // キャッシュ保存先のsttフォルダの音声ファイルの作成
        yield return WaitForCreateVoiceFile(charaName, text);
        // Stops with no callback when nothing was made because storage is low or synthesis failed.
        if (!isVoiceCreated && isFewStorage)
        {
            yield break;
        }
        if (isError)
        {
            yield break;
        }

        if (!_currentVoiceFileList.Any())
        {
            AzureTTSReplaceDebug("AzureTTSの音声が生成されていません：PlayVoice");
            Debug.Log("音声が生成されていません");
            failureCallback?.Invoke();
            yield break;
        }

        // Matching on character, rate folder and cleaned text finds the same entry that
        // WaitForCreateVoiceFile checked or added.
        VoiceFile voiceFile = _currentVoiceFileList.FirstOrDefault(a => a.charaName == charaName && a.rate == $"rate{_voiceRate}" && a.text == NotAvailableTextReplace(text));
        if (voiceFile == null)
        {
            AzureTTSReplaceDebug("AzureTTSの音声が見つかりません：PlayVoice");
            Debug.Log("音声が見つかりません");
            failureCallback?.Invoke();
            yield break;
        }

        if (audioSource != null)
        {
            // A busy source counts as success: the callback runs, but the new clip is not played.
            if (audioSource.isPlaying)
            {
                successCallback?.Invoke();
                yield break;
            }
        }
        else
        {
            AzureTTSReplaceDebug("AzureTTSのAudioSourceがNullなので再生できません：PlayVoice");
            Debug.Log("AudioSourceがNullなので再生できない");
            failureCallback?.Invoke();
            yield break;
        }
        // _voiceFileListから取得したファイル情報の相対パスから再生する
        using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip("file://" + _currentCachePath + "/" + voiceFile.relativeFilePath, AudioType.WAV))
        {
            var result = false;
            www.SendWebRequest();

            while (!www.isDone)
            {
                yield return null;
            }

            // Only a request without error plays; every other outcome reaches the failure branch
            // below.
            if (www.error == null)
            {
                AudioClip clip = DownloadHandlerAudioClip.GetContent(www);
                _latestVoicePlayTime = clip.length;
                audioSource.volume = PlayData.Instance.VolumeVoice;
                audioSource.PlayOneShot(clip);

                result = true;
                Debug.Log("発音する文章：" + charaName + " の声で " + text);

                //-------Debug-------//
                yield return ShowAzureTTSDebugLog(charaName, text);
                //-------Debug-------//
            }

            if (result) 
            { 
                successCallback?.Invoke(); 
            } 
            else 
            { 
                AzureTTSReplaceDebug("AzureTTSの音声の再生に失敗しました：PlayVoice");
                failureCallback?.Invoke(); 
            }
        }
    }

    // Taskの完了を待つ
    #region 
    internal static IEnumerator WaitForTask(Task task)
    {
        while (!task.IsCompleted) yield return null;
        // A faulted task's exception is logged, not rethrown, so callers go on and read flags such
        // as isError instead.
        if (task.IsFaulted)
        {
            Debug.LogError(task.Exception);
        }
    }
    #endregion
    // ファイル作成と、作成完了を通知するトリガー
    // 容量不足通知するトリガー
    // エラーを通知するトリガー
    private static IEnumerator WaitForCreateVoiceFile(string charaName, string text)
    {
        // charaName = 〇〇
        // rate = rate▩
        // text = 言葉や文章
        // relativeFilePath = 〇〇/rate▩/言葉や文章.wav

        // 各トリガーを初期化しておく
        {
            // Cleared first so PlayVoice never reads flags left over from an earlier call.
            isVoiceCreated = false;
            isFewStorage = false;
            isError = false;
        }

        // Azureから生成した音声ファイルの再生に使用するファイル名
        string fileName = NotAvailableTextReplace(text);
        // 音声ファイルを保存するフォルダのパス
        string charaRatePath = charaName + "/rate" + _voiceRate;
        // 音声ファイルの相対パス（ファイル検索に使用する）
        string relativeFilePath = charaRatePath + "/" + fileName + ".wav";

        // _voiceFileListに、既に同じファイライトのファイルがあるかを判定し、存在すれば生成せず終了する
        if (_currentVoiceFileList.Any(a => a.relativeFilePath == relativeFilePath))
        {
            // A cached hit makes no service call and leaves the usage counters untouched.
            Debug.Log($"音声生成済み キャラ名:{charaName} rate:{_voiceRate} テキスト:{fileName}");
            isVoiceCreated = true;
            yield break;
        }

        isVoiceCreated = false;
        // Storage is checked only when a new file would be written.
        yield return WaitForTask(VoiceSaveCapacityManager.IsFewStorageCheck());
        if (VoiceSaveCapacityManager.IsFewStorage)
        {
            isFewStorage = true;
            yield break;
        }
        isFewStorage = false;

        #region 'Azureの音声の生成や保存処理'
        async Task SpeechSynthesis_FromTextAsync()
        {
            // SSMLでText読み上げの設定を行う。
            string SSMLText(string text)
            {
                // キャラクター名のキーが、キャラ設定ファイル（_settingsDictionary）にある場合はキャラクター名で。
                // 取得できない場合はデフォルト（Emmy）の設定で音声を作成する。
                string loadCharaName = "Emmy";
                // Unknown characters borrow Emmy's voice and pitch, so the settings file needs an
                // Emmy entry; the rate still comes from _voiceRate.
                if (_settingsDictionary.ContainsKey(charaName))
                {
                    loadCharaName = charaName;
                }

                // キーに合わせて、_settingsDictionary から辞書を引き出す
                Dictionary<string, object> data = _settingsDictionary[loadCharaName];

                // _settingsDictionary[charaName]["voiceid"]にアクセス
                string voiceId = data["voiceid"].ToString();

                // _settingsDictionary[charaName]["pitch"]にアクセス
                // ,を.に変換
                string pitch = data["pitch"].ToString();
                // A pitch written with a decimal comma, such as 1,5, becomes 1.5 as SSML expects.
                pitch = pitch.Replace(",", ".");

                //SSMLの設定を始める
                string SSMLText = @"<speak version='1.0' xmlns='http://www.w3.org/2001/10/synthesis' xml:lang='en-US'>";

                // voice
                SSMLText += $"<voice name='{voiceId}'>";

                // prosody
                {
                    // rate(速度)とpitch(声の高さ)を入力する
                    // pitch→st:半音単位で指定
                    SSMLText += @"<prosody rate='" + _voiceRate + (double.TryParse(_voiceRate, out _) ? "%" : "") + "' ";
                    // A '+' is put in front unless the pitch already starts with '-', such as "-3".
                    SSMLText += @"pitch='" + (pitch.StartsWith("-") ? "" : "+") + pitch + "st'>";
                    // Numeric rates get a percent sign and other rates pass through: "-15" gives
                    // rate='-15%' and "x-fast" gives rate='x-fast'; pitch "-3" gives '-3st' and
                    // "2" gives '+2st'. The text goes in unescaped, so any markup in it becomes
                    // part of the SSML.
                    SSMLText += text;
                    SSMLText += @"</prosody>";
                }
                SSMLText += @"</voice>";

                // SSMLの設定を終わる
                SSMLText += @"</speak>";

                return SSMLText;
            }

            //_synthesizerに対してAzureのAPIを使って音声ファイルを生成する
            var result = await _synthesizer.SpeakSsmlAsync(SSMLText(text));
            // The result is disposed in finally on every branch, after its audio has been wrapped
            // in a stream.
            try
            {
                // 音声の保存が完了したら
                if (result.Reason == ResultReason.SynthesizingAudioCompleted)
                {
                    Debug.Log("Synthesis completed.");

                    var sampleStream = AudioDataStream.FromResult(result);

                    // 容量が不足していたら一時ファイルを削除
                    VoiceSaveCapacityManager.OldVoiceDelete(_cacheAudioPath, sampleStream);

                    // 指定したフォルダがなかったら作成
                    if (!Directory.Exists(_currentCachePath + "/" + charaRatePath))
                    {
                        Directory.CreateDirectory(_currentCachePath + "/" + charaRatePath);
                    }

                    // 生成した音声の情報を記録しておく
                    _currentVoiceFileList.Add(new VoiceFile()
                    {
                        charaName = charaName,
                        rate = $"rate{_voiceRate}",
                        text = fileName,
                        relativeFilePath = relativeFilePath
                    });

                    // The index entry is added before the save; if saving throws, the method
                    // returns before the cache size and counters are updated.
                    Debug.Log("保存先:" + _currentCachePath + "/" + relativeFilePath);
                    try
                    {
                        await sampleStream.SaveToWaveFileAsync(_currentCachePath + "/" + relativeFilePath);
                    }
                    catch (Exception e)
                    {
                        AzureTTSReplaceDebug("AzureTTSの音声の保存に失敗しました");
                        // 音声の保存が失敗したら
                        Debug.Log("Error caught: " + e.Message);
                        return;
                    }

                    // AzureTTSで生成したファイルを、プレイデータで管理しているAzureTTSフォルダのキャッシュサイズに足す
                    // このキャッシュフォルダの場合のみAzureTTSの容量としてカウントする
                    if (_currentCachePath == _cacheAudioPath)
                    {
                        VoiceSaveCapacityManager.SetAzureTTSCache(_cacheAudioPath, relativeFilePath);
                    }
                    
                    // Counters rise only after a successful save: one call, plus the text length
                    // without vtml tags.
                    _connectCount++;
                    _wordNumCount += TextLength(text);
                    Debug.Log("AzureTTSの不正利用検知用：文字数：" + TextLength(text));
                }
                //音声の保存が失敗したら
                else if (result.Reason == ResultReason.Canceled)
                {
                    AzureTTSReplaceDebug("AzureTTSの音声の生成に失敗しました：CreateVoiceFile");
                    // isError makes PlayVoice stop without calling either callback.
                    isError = true;

                    var cancellation = SpeechSynthesisCancellationDetails.FromResult(result);
                    Debug.Log($"CANCELED: Reason={cancellation.Reason}");

                    if (cancellation.Reason == CancellationReason.Error)
                    {
                        Debug.Log($" ErrorCode={cancellation.ErrorCode}");
                        Debug.Log($" ErrorDetails={cancellation.ErrorDetails}");
                    }
                }
                else
                {
                    isError = true;
                    AzureTTSReplaceDebug("AzureTTSで音声の生成時に不明なエラーが発生しました：CreateVoiceFile");
                    Debug.Log("Unknown error occurred.");
                }
            }
            finally
            {
                result?.Dispose();
            }
        }
        #endregion
        // ファイルが無い場合は新しく生成する
        yield return WaitForTask(SpeechSynthesis_FromTextAsync());
    }

    /// <summary>
    /// Replaces each listed character with '_' so the text can serve as a file name. Example: "Hi,
    /// you?" becomes "Hi_ you_" and "Mr. X" becomes "Mr_ X", so different texts can map to one
    /// file.
    /// </summary>
    private static string NotAvailableTextReplace(string text)
    {
        // ファイルの名前として使用できない文字
        char[] chars = { '/', '\\', ':', '*', '?', '"', '<', '>', '|', '.', '?', '=', ',' };

        foreach (char c in chars)
        {
            text = text.Replace(c, '_');
        }

        return text;
    }

    //Azure不正利用検知の文字数カウントで、ssml対策として字数計算する際はssmlタグを考慮しない
    private static int TextLength(string text)
    {
        // Text without "vtml" is counted as it is.
        if (!text.Contains("vtml"))
        { 
            return text.Length;        
        }
        else
        {
            do
            {
                // Each pass takes the first <...> span and removes every copy of it. Example:
                // "<vtml_a>hi</vtml_a>" loses "<vtml_a>", then "</vtml_a>", leaving "hi" with
                // length 2.
                int a = text.IndexOf('<');
                int b = text.IndexOf('>', a);
                string removeText = text.Substring(a, b + 1 - a);
                text = text.Replace(removeText, "");
            } while (text.Contains("vtml"));
            return text.Length;
        }
    }

    // 生成済みの音声ファイルから再生時間を取得する
    // _latestVoicePlayTimeを代入するために使用する
    public static IEnumerator SetVoicePlayTime(string charaName, string text)
    {
        // 使用できない文字列の処理をしたファイル名入のファイル名
        string fileName = NotAvailableTextReplace(text);

        // 実際のファイルパス
        string relativePath = charaName + "/rate" + _voiceRate;
        // 相対パスに.wavを加えたもの
        string relativeFilePath = relativePath + "/" + fileName + ".wav";

        // _voiceFileListから、再生しようとしてる相対パスと合致するファイルを探し出す
        // ない場合は再生せずに終了する
        if (!_currentVoiceFileList.Any(a => a.relativeFilePath == relativeFilePath))
        {
            // Uses the rate, folder and index left by the last PlayVoice, so it belongs after that
            // call; an unknown path leaves _latestVoicePlayTime as it was.
            Debug.Log($"音声の再生時間を取得できません キャラ名:{charaName} rate:{_voiceRate} テキスト:{fileName}");
            yield break;
        }

        // _voiceFileListから取得したファイル情報の相対パスから再生する
        using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip("file://" + _currentCachePath + "/" + relativeFilePath, AudioType.WAV))
        {
            www.SendWebRequest();

            while (!www.isDone)
            {
                yield return null;
            }

            if (www.error == null)
            {
                // Only the clip length is kept; the clip itself is not played.
                _latestVoicePlayTime = DownloadHandlerAudioClip.GetContent(www).length;
            }
        }
    }

    // 音声ファイルの情報をリストから削除する
    public static void DeleteFile(string relativeFilePath)
    {
        // Removes the entry from the Audio index only; the file on disk and the AiTalk index stay
        // as they are.
        var searchVoiceFile = _voiceFileList.FirstOrDefault(x => x.relativeFilePath == relativeFilePath);
        if (searchVoiceFile != null)
        {
            _voiceFileList.Remove(searchVoiceFile);
        }
    }

    public static void DeleteFiles()
    {
        // Empty until Init runs, so the path is built here to allow deletion before
        // initialisation.
        if (_cacheAudioPath == "")
        {
            _cacheAudioPath = FileUtil.GetCachePath() + "/" + CREATE_AUDIO_PATH;
        }

        if (Directory.Exists(_cacheAudioPath))
        {
            // Recursive delete of every character and rate folder; the index is cleared with it so
            // no entry points at a removed file.
            Directory.Delete(_cacheAudioPath, true);

            Debug.Log(_cacheAudioPath + "を削除");
            _voiceFileList.Clear();
        }

        // AiTalk files are deleted too, even when the Audio folder is absent.
        DeleteAITalkFiles();
    }

    public static void DeleteAITalkFiles()
    {
        if (_cacheAiTalkPath == "")
        {
            _cacheAiTalkPath = FileUtil.GetCachePath() + "/" + CREATE_AITALK_PATH;
        }

        if (Directory.Exists(_cacheAiTalkPath))
        {
            Directory.Delete(_cacheAiTalkPath, true);

            Debug.Log(_cacheAiTalkPath + "を削除");
            _aitalkVoiceFileList.Clear();
        }
    }

    private void OnDestroy()
    {
        // The synthesizer is static and shared, so destroying any instance of this component
        // disposes it for all callers.
        _synthesizer?.Dispose();
    }

    // Debug Azureデバック
    #region
    public static async Task<bool> CreateVoiceFile_Debug(string charaName, string text, string rate, string pitch)
    {
        // キーに合わせて、_settingsDictionary から辞書を引き出す
        Dictionary<string, object> data = _settingsDictionary[charaName];

        // _settingsDictionary[charaName]["voiceid"]にアクセス
        string voiceId = data["voiceid"].ToString();

        //SSMLの設定を始める
        string SSMLText = @"<speak version='1.0' xmlns='http://www.w3.org/2001/10/synthesis' xml:lang='en-US'>";

        // voice
        if (voiceId != null)
        {
            SSMLText += $"<voice name='{voiceId}'>";
        }
        else
        {
            SSMLText += $"<voice name='en-US-JennyNeural'>";
        }


        // prosody
        // rate(速度)とpitch(声の高さ)を入力する
        // pitch→st:半音単位で指定
        SSMLText += @"<prosody rate='" + rate + "%' ";
        // Unlike the PlayVoice path, the caller's rate always gets a percent sign and pitch a
        // leading plus; rate "10" with pitch "2" gives rate='10%' pitch='+2st'.
        SSMLText += @"pitch='+" + pitch + "st'>";
        SSMLText += text;
        SSMLText += @"</prosody>";

        SSMLText += @"</voice>";

        // SSMLの設定を終わる
        SSMLText += @"</speak>";

        // ファイルが無い場合は新しく生成する
        // Azureから生成した音声ファイルの再生に使用するファイルパス
        string fileName = NotAvailableTextReplace(text);
        // Files go under the Audio folder and its index whatever the lesson mode, in the same
        // charaName/rateX/text.wav layout.
        string charaRatePath = charaName + "/rate" + rate;
        string relativeFilePath = charaRatePath + "/" + fileName + ".wav";

        // _voiceFileListに、既に同じファイライトのファイルがあるかを判定し、存在すれば生成せず終了する
        if (_voiceFileList.Any(a => a.relativeFilePath == relativeFilePath))
        {
            Debug.Log($"音声生成済み キャラ名:{charaName} rate:{rate} テキスト:{fileName}");
            // true means the file is listed, whether made now or earlier.
            return true;
        }

        //以下、ファイルを作成する場合
        {
            //_synthesizerに対してAzureのAPIを使って音声ファイルを生成する
            var result = await _synthesizer.SpeakSsmlAsync(SSMLText);
            try
            {
                // 音声の保存が完了したら
                if (result.Reason == ResultReason.SynthesizingAudioCompleted)
                {
                    Debug.Log("Synthesis completed.");

                    var sampleStream = AudioDataStream.FromResult(result);

                    // 指定したフォルダがなかったら作成
                    if (!Directory.Exists(_cacheAudioPath + "/" + charaRatePath))
                    {
                        Directory.CreateDirectory(_cacheAudioPath + "/" + charaRatePath);
                    }

                    // 生成した音声の情報を記録しておく
                    _voiceFileList.Add(new VoiceFile()
                    {
                        charaName = charaName,
                        rate = "rate" + rate,
                        text = fileName,
                        relativeFilePath = relativeFilePath
                    });

                    Debug.Log("保存先:" + _cacheAudioPath + "/" + relativeFilePath);
                    // Save errors propagate to the caller; usage counters and cache size are not
                    // updated on this path.
                    await sampleStream.SaveToWaveFileAsync(_cacheAudioPath + "/" + relativeFilePath);
                    return true;
                }
                //音声の保存が失敗したら
                else if (result.Reason == ResultReason.Canceled)
                {
                    var cancellation = SpeechSynthesisCancellationDetails.FromResult(result);
                    Debug.Log($"CANCELED: Reason={cancellation.Reason}");

                    if (cancellation.Reason == CancellationReason.Error)
                    {
                        Debug.Log($" ErrorCode={cancellation.ErrorCode}");
                        Debug.Log($" ErrorDetails={cancellation.ErrorDetails}");
                    }
                }
                else
                {
                    Debug.Log("Unknown error occurred.");
                }
                // Cancelled or unknown results return false.
                return false;
            }
            finally
            {
                result?.Dispose();
            }
        }
    }

    // 生成済みの音声ファイルを再生する
    public static IEnumerator PlayVoice_Debug(string charaName, string text, AudioSource audioSource, string rate)
    {
        // Reads only the Audio index and folder and returns silently on each failure; rate must
        // match the one used to create the file.
        if (!_voiceFileList.Any())
        {
            Debug.Log("音声が生成されていません");

            yield break;
        }

        VoiceFile voiceFile = _voiceFileList.FirstOrDefault(a => a.charaName == charaName && a.rate == "rate" + rate && a.text == NotAvailableTextReplace(text));
        if (voiceFile == null)
        {
            Debug.Log("音声が見つかりません");

            yield break;
        }

        if (audioSource != null && audioSource.isPlaying)
        {
            yield break;
        }

        // _voiceFileListから取得したファイル情報の相対パスから再生する
        using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip("file://" + _cacheAudioPath + "/" + voiceFile.relativeFilePath, AudioType.WAV))
        {
            www.SendWebRequest();

            while (!www.isDone)
            {
                yield return null;
            }

            if (www.error == null)
            {
                AudioClip clip = DownloadHandlerAudioClip.GetContent(www);
                _latestVoicePlayTime = clip.length;
                audioSource.volume = PlayData.Instance.VolumeVoice;
                audioSource.PlayOneShot(clip);
            }
        }
        Debug.Log("発音する文章：" + charaName + " の声で " + text);
    }
    #endregion

    #region Debug用
    // 失敗した場合
    private static void AzureTTSReplaceDebug(string text)
    {
        // Shows the message in a popup only in debug builds; the OK action releases the popup.
        if (PlayData.Instance.isDebugBuild)
        {
            PopupManager.GetSolvitra_HomeOkSmallPopup()
                .GetComponent<Solvitra_PopupController>().DataRepair(null, null, text, () => { PopupManager.ReleasePopupSolvitra_HomeOkSmall(); }, null, null, null);
        }
    }

    // AzureTTSログを表示する
    private static IEnumerator ShowAzureTTSDebugLog(string charaName, string text)
    {
        if (PlayData.Instance.isDebugBuild
            && PlayData.Instance.isDebugAzureTTSLog)
        {
            // The log object is found by its scene path. The first time, it is created from
            // Resources at the saved position offset by 50 and 30 and renamed without "(Clone)" so
            // this lookup matches later; otherwise the instance kept in _debugAzureTTSLog is shown
            // again.
            if (GameObject.Find("uGuiCanvas/Main/LetterBox/AzureTTSLog") == null)
            {
                var rowAzureTTSLog = Instantiate(Resources.Load("AzureTTSLog"), new Vector3(PlayData.Instance.debugAzureTTSLogPosition.x + 50, PlayData.Instance.debugAzureTTSLogPosition.y + 30), Quaternion.identity) as GameObject;
                rowAzureTTSLog.transform.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false);
                rowAzureTTSLog.name = rowAzureTTSLog.name.Replace("(Clone)", "");
                if (rowAzureTTSLog.TryGetComponent(out _debugAzureTTSLog))
                {
                    _debugAzureTTSLog.WaitHidden();
                }
            }
            else
            {
                _debugAzureTTSLog.gameObject.SetActive(true);
                _debugAzureTTSLog.WaitHidden();
            }
        }
        else
        {
            yield break;
        }
    }
    #endregion

    /// <summary>
    /// JSON shape of the AES key material read in Init; key and iv are used as UTF-8 bytes.
    /// </summary>
    [Serializable]
    public class AESKey
    {
        public string key;
        public string iv;

    }
}
