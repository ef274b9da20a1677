/*
 * Chooses and runs one voice playback path per line: a bundled MP3 when a file name (or, in the
 * debug overload, a play action) is given, falling back to AzureTTS if that fails, and AzureTTS
 * alone for paid accounts when there is no MP3. Each Play* helper records its kind, file name and
 * outcome in static fields, which ShowDebugLog renders in an on-screen debug bar and then resets.
 * The AudioSource handed to PlayVoice is kept statically so StopVoice can halt it later. All state
 * is static, so overlapping PlayVoice coroutines share and overwrite the same fields.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Project.Common;
using System.Collections.Generic;
using System;

public class VoiceManager : MonoBehaviour
{
    /// <summary>
    /// 音声再生の種類
    /// </summary>
    enum VoiceKind
    {
        None        = 0, // 無し
        MP3         = 1, // MP3
        AzureTTS    = 2, // AzureTTS
        VoiceText   = 3, // VoiceText
    }

    /// <summary>
    /// Last AudioSource passed to either PlayVoice overload, which StopVoice stops; the debug
    /// overload may store null here.
    /// </summary>
    private static AudioSource _audio;

    /// <summary>
    /// These three fields are written by whichever Play* helper ran last and read by SetDebugValue;
    /// DebugValueClear resets them only when the debug log is actually shown.
    /// </summary>
    private static VoiceKind _voiceKind; // 音声再生の種類
    private static string _voiceFileName = ""; // ファイル名
    /// <summary>
    /// Also read by the debug PlayVoice overload to learn whether its caller-supplied action
    /// succeeded.
    /// </summary>
    private static bool _isSuccess = false; // 再生成功か？

    /// <summary>
    /// 音声を再生します
    /// </summary>
    public static IEnumerator PlayVoice(
        string mp3ScenarioName,
        string mp3VoicFile,
        DataManager.ScenarioType mp3ScenarioType,
        string charaName,
        string voiceText,
        AudioSource audio,
        Action<bool> resultCallback = null)
    {
        // Stays false unless a playback helper reports success, so a free account with no MP3 ends
        // with false.
        var result = false;

        VoiceText.VoiceFileList.Clear(); // テスト用

        // オーディオを保存
        VoiceManager._audio = audio;

        // Mp3
        var isMp3 = !string.IsNullOrEmpty(mp3VoicFile);
        if (Project.Common.PlayData.Instance.isDebugBuild)
        {
            // With the switch off in a debug build, a line that has an MP3 is treated as having
            // none and goes through the paid-account check below.
            isMp3 = isMp3 && Project.Common.PlayData.Instance.IsDebugUseMp3;
        }
        if (isMp3)
        {
            Debug.Log("PlayVoiceChecking: Windows: mp3");
            // PlayAssetBundle runs synchronously and calls its callback before returning, so
            // result is already set when the next line checks it.
            PlayAssetBundle(mp3ScenarioName, mp3VoicFile, mp3ScenarioType, audio, res => { result = res; });
            if (!result)
            {
                // Azureで再生する
                Debug.Log("PlayVoiceChecking: Windows: AzureTTS");
                // The AzureTTS fallback reuses the same callback, so its outcome replaces the
                // failed MP3 result.
                yield return PlayAzureTTS(charaName, voiceText, audio, res => { result = res; });
            }
        }
        else
        {
            // Without an MP3, only paid accounts get synthesized speech; others get no audio and a
            // false result.
            if (Project.Common.PlayData.Instance.IsPaidAccount)
            {
                Debug.Log("PlayVoiceChecking: Windows: AzureTTS");
                yield return PlayAzureTTS(charaName, voiceText, audio, res => { result = res; });
            }
        }

        // デバッグ用
        ShowDebugLog();

        // Invoked after the debug log, and for AzureTTS only after the play-time step has
        // finished.
        resultCallback?.Invoke(result);
    }

    // デバッグテスト用
    public static IEnumerator PlayVoice(
        string charaName,
        string voiceText,
        AudioSource audio = null,
        System.Action<bool> resultCallback = null,
        System.Action PlayOneShotAction = null)
    {
        var result = false;

        VoiceText.VoiceFileList.Clear(); // テスト用

        // オーディオを保存
        VoiceManager._audio = audio;

        // Mp3
        var isMp3 = PlayOneShotAction != null;
        if (Project.Common.PlayData.Instance.isDebugBuild)
        {
            isMp3 = isMp3 && Project.Common.PlayData.Instance.IsDebugUseMp3;
        }
        if (isMp3)
        {
            Debug.Log("PlayVoiceChecking: Windows: otherPlayVoiceAction: MP3");
            PlayOneShotAction();
            // The action returns nothing, so success is read from the static _isSuccess; the
            // public SetDebugValue(string, bool) overload sets it, and if the action does not,
            // whatever an earlier call left decides the branch.
            if (_isSuccess)
            {
                result = true;
            }
            else
            {
                // Azureで再生する
                Debug.Log("PlayVoiceChecking: Windows: AzureTTS");
                yield return PlayAzureTTS(charaName, voiceText, audio, res => { result = res; });
            }
        }
        else
        {
            if (Project.Common.PlayData.Instance.IsPaidAccount)
            {
                Debug.Log("PlayVoiceChecking: Windows: AzureTTS");
                yield return PlayAzureTTS(charaName, voiceText, audio, res => { result = res; });
            }
        }

        // デバッグ用
        ShowDebugLog();

        resultCallback?.Invoke(result);
    }

    /// <summary>
    /// プレイ時間を取得する
    /// </summary>
    public static float GetPlayTime()
    {
        // AzureTTSのみプレイ時間取得できない
        var playTime = VoiceText.GetPlayTime();
        // A zero from VoiceText.GetPlayTime selects AzureSpeechServiceManager.LatestVoicePlayTime
        // instead; a nonzero value is returned as is.
        if (playTime == 0)
        {
            playTime = AzureSpeechServiceManager.LatestVoicePlayTime;
        }
        return playTime;
    }
    
    /// <summary>
    /// 音声を停止します
    /// </summary>
    public static void StopVoice()
    {
        // Null when nothing has been played yet or the debug overload was called without an
        // AudioSource.
        if (_audio != null)
        {
            _audio.Stop();
        }
    }

    /// <summary>
    /// MP3データを再生する
    /// </summary>
    static void PlayAssetBundle(
        string mp3ScenarioName,
        string mp3VoicFile,
        DataManager.ScenarioType mp3ScenarioType,
        AudioSource audio,
        Action<bool> resultCallback = null)
    {
        // Kind and file name are recorded before the attempt so the debug bar shows them even on
        // failure.
        _voiceKind = VoiceKind.MP3;
        _voiceFileName = mp3VoicFile;

        var result = false;

        // An empty name counts as a failure without touching the asset bundle.
        if (string.IsNullOrEmpty(mp3VoicFile))
        {
            Debug.Log("PlayVoiceChecking: MP3 発話する文章が設定されていません。");
        }
        else
        {
            result = AzureSpeechServiceManager.PlayVoiceFromAssetBundle(mp3ScenarioName, mp3VoicFile, mp3ScenarioType, audio);
            if (result)
            {
                Debug.Log("PlayVoiceChecking: MP3 を再生");
            }
            else
            {
                Debug.Log("PlayVoiceChecking: MP3 音声を再生できませんでした。");
            }
        }
        // Invoked without a null check, so a callback is required despite the default; both
        // callers in this class pass one. It runs before _isSuccess is updated.
        resultCallback(result);

        _isSuccess = result;
    }

    /// <summary>
    /// 無し
    /// </summary>
    static void PlayNone()
    {
        _voiceKind = VoiceKind.None;
    }

    /// <summary>
    /// AzureTTSを再生する
    /// </summary>
    static IEnumerator PlayAzureTTS(string charaName, string voiceText, AudioSource audio, Action<bool> resultCallback = null)
    {
        _voiceKind = VoiceKind.AzureTTS;
        var result = false;

        if (string.IsNullOrEmpty(voiceText))
        {
            Debug.Log("PlayVoiceChecking: AzureTTS 発話する文章が設定されていません。");
        }
        else
        {
            // 音声再生
            yield return AzureSpeechServiceManager.PlayVoice(
                charaName,
                voiceText,
                audio,
                () => { result = true; },  // 成功したらコールバック
                () => { result = false; }); // 失敗したらコールバック

            // result is set by whichever of the two lambdas AzureSpeechServiceManager.PlayVoice
            // invokes; if it invokes neither, it stays false.
            if (result)
            {
                // On success the coroutine also waits for SetVoicePlayTime, so the caller's
                // callback fires only after that completes.
                Debug.Log("PlayVoiceChecking: AzureTTS を再生");

                // 音声再生し、再生時間取得
                yield return AzureSpeechServiceManager.SetVoicePlayTime(charaName, voiceText);
            }
            else
            {
                Debug.Log("PlayVoiceChecking: AzureTTS 音声を再生できませんでした。");
            }
        }
        // Same requirement as in PlayAssetBundle: the callback must be non-null.
        resultCallback(result);

        _isSuccess = result;
    }

    /// <summary>
    /// voicetextを再生する
    /// </summary>
    static IEnumerator PlayVoiceText(string charaName, string voiceText, AudioSource audio, Action<bool> resultCallback = null)
    {
        // Same shape as PlayAzureTTS but through VoiceText, with no separate play-time step;
        // GetPlayTime asks VoiceText directly.
        _voiceKind = VoiceKind.VoiceText;
        var result = false;

        if (string.IsNullOrEmpty(voiceText))
        {
            Debug.Log("PlayVoiceChecking: VoiceText 発話する文章が設定されていません。");
        }
        else
        {
            // 音声再生
            yield return VoiceText.PlayVoice(
                charaName,
                voiceText,
                audio,
                () => { result = true; },  // 成功したらコールバック
                () => { result = false; }); // 失敗したらコールバック
            if (result)
            {
                Debug.Log("PlayVoiceChecking: VoiceText を再生");
            }
            else
            {
                Debug.Log("PlayVoiceChecking: VoiceText 音声を再生できませんでした。");
            }
        }
        resultCallback(result);
        _isSuccess = result;
    }

    // デバッグ表示
    static string SetDebugValue()
    {
        var str = "";
        // Builds two CRLF-terminated lines, the kind and then the outcome; for MP3 the file name
        // is shown, or " -" when it is empty. Example: MP3, file "v001", success gives "種類：MP3
        // ファイル名：v001" then "再生：成功".
        switch (_voiceKind)
        {
            case VoiceKind.None:
                str += "種類：None　(MP3無し,無料アカウント,Chrome環境)\r\n";
                break;
            case VoiceKind.MP3:
                str += "種類：MP3   ファイル名：" + (_voiceFileName != "" ? _voiceFileName : " -") + "\r\n";
                break;
            case VoiceKind.AzureTTS:
                str += "種類：AzureTTS\r\n";
                break;
            case VoiceKind.VoiceText:
                str += "種類：VoiceText\r\n";
                break;
        }
        // None prints "-" whatever _isSuccess holds; the other kinds print 成功 or 失敗 from
        // _isSuccess.
        str += "再生：" + (_voiceKind == VoiceKind.None ? "-" : _isSuccess ? "成功" : "失敗") + "\r\n";
        return str;
    }

    // デバッグ用変数初期化
    static void DebugValueClear()
    {
        // Restores the state a call starts from when no helper runs, so such a call shows None.
        _voiceKind = VoiceKind.None;
        _voiceFileName = "";
        _isSuccess = false;
    }

    // デバッグ用 一文字毎の音声ファイル再生用
    public static void SetDebugValue(string voiceFileName, bool isSuccess)
    {
        // Records an MP3 file name and outcome from outside the Play* helpers; the debug PlayVoice
        // overload reads _isSuccess after its action runs.
        _voiceKind = VoiceKind.MP3;
        _voiceFileName = voiceFileName;
        _isSuccess = isSuccess;
    }

    // デバッグ用ログ
    static void ShowDebugLog()
    {
        // デバッグ用ログ
        if (Project.Common.PlayData.Instance.isDebugBuild && Project.Common.PlayData.Instance.isDebugVoiceLog)
        {
            // Reached only in debug builds with isDebugVoiceLog on; otherwise the static fields
            // are not cleared and carry over to the next call.
            var logStr = SetDebugValue();

            // The bar is created once under LetterBox and reused, with later calls only replacing
            // its text; creation needs the LetterBox object to exist.
            if (GameObject.Find("uGuiCanvas/Main/LetterBox/VoiceDebugLog") == null)
            {
                Image background = new GameObject("VoiceDebugLog").AddComponent<Image>();
                background.transform.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false);
                background.raycastTarget = false;
                // Green #00C85A at 70% alpha; if parsing fails the Image keeps its default color.
                if (ColorUtility.TryParseHtmlString("#00C85A", out Color c))
                {
                    c.a = 0.7f;
                    background.color = c;
                }

                RectTransform backRect = background.GetComponent<RectTransform>();
                // Anchored to the top edge and stretched across the full width, 63 units tall,
                // offset by the configured debugVoiceLogPosition.
                backRect.anchorMin = new Vector2(0.0f, 1.0f);
                backRect.anchorMax = new Vector2(1.0f, 1.0f);
                backRect.pivot = new Vector2(0.5f, 1.0f);
                backRect.sizeDelta = new Vector2(0.0f, 63.0f);
                backRect.anchoredPosition = Project.Common.PlayData.Instance.debugVoiceLogPosition;

                Text debugLogText = new GameObject("debugLog").AddComponent<Text>();
                debugLogText.transform.SetParent(background.transform, false);
                debugLogText.raycastTarget = false;
                debugLogText.color = new Color(31, 31, 31, 1);
                debugLogText.font = Resources.Load<Font>("Font/FOT-UDKakugo/FOT-UDKakugo_SmallPr6-R");
                debugLogText.fontSize = 22;
                debugLogText.lineSpacing = 0.7f;
                debugLogText.text = logStr;

                RectTransform rect = debugLogText.GetComponent<RectTransform>();
                // The text fills the bar by stretching on both axes with a zero size delta.
                rect.anchorMin = new Vector2(0.0f, 0.0f);
                rect.anchorMax = new Vector2(1.0f, 1.0f);
                rect.pivot = new Vector2(0.5f, 0.5f);
                rect.sizeDelta = new Vector2(0.0f, 0.0f);
            }
            else
            {
                GameObject.Find("uGuiCanvas/Main/LetterBox/VoiceDebugLog").GetComponentInChildren<Text>().text = logStr;
            }
            Debug.Log(logStr);
            // Clearing after display means the next line starts from None rather than showing this
            // line's values again.
            DebugValueClear();
        }
    }

}
