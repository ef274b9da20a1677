/*
 * Collects one utterance's speech-recognition data in a single shared instance: raw 16-bit
 * samples, first- and second-pass word, phoneme and confidence results, and timestamps of UI
 * events. Initialize clears the samples, events and passes between utterances; the other fields
 * keep their values. The sample buffer is saved as a WAV file under the temporary cache folder.
 * GetPhoneme then turns that file into Base64, and CheckPhonemePlayTime compares its length with
 * the sample voice. GetImpression, GetPronunciation and GetFluency turn volume, event gaps, spoken
 * length and per-phoneme confidence into scores. CheckAnser reports which candidate sentence the
 * second pass matched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Project.Common
{
    /// <summary>
    /// Juliusの認識結果を保持するクラス
    /// </summary>
    public class JuliusResult
    {
        /// <summary>
        /// Created lazily by GetInstance and returned to every caller of it; an object made with
        /// new is a separate buffer that GetInstance never returns.
        /// </summary>
        static JuliusResult instance;
        /// <summary>
        /// Folder under the temporary cache path; GetPhoneme, GetRecordingFilePath,
        /// CheckPhonemePlayTime and ClearWaveFile all build the same recording location from these
        /// two constants.
        /// </summary>
        private const string JULIUS_PHONEME_PATH = "/JuliusPhoneme";
        private const string JULIUS_PHONEME_FILE = "phoneme.wav";
        /// <summary>
        /// Filled by CheckAnser with one description per candidate it compared; Initialize does not
        /// clear it, so it keeps the result of the last CheckAnser call.
        /// </summary>
        private List<string> m_compareList = new List<string>();

        /// <summary>
        /// One recognition hypothesis held as parallel arrays: index n holds a word, its phoneme
        /// string of space-separated tokens, and its confidence. GetPronunciation indexes all three
        /// by the word index, so the phoneme and confidence arrays need at least as many elements
        /// as the word array.
        /// </summary>
        public class PassData
        {
            public string[] isStrResult;
            public string[] isPhonomeResult;
            public float[] isConfidenceResult;

            public string GetStrResult()
            {
                return string.Join(" ", isStrResult);
            }

            public string GetPhonomeResult()
            {
                return string.Join(" ", isPhonomeResult);
            }

            /// <summary>
            /// Each value is followed by a space, so a non-empty result ends with a trailing space;
            /// an empty array gives an empty string.
            /// </summary>
            public string GetConfidenceResult()
            {
                string ret = "";
                for (int i = 0; i < isConfidenceResult.Length; i++)
                {
                    ret += isConfidenceResult[i] + " ";
                }

                return ret;
            }
        }

        #region  所定の位置の値を取得する変数

        /// <summary>
        /// MakeWaveFile starts the saved audio 24000 samples before this index, clamped at 0.
        /// </summary>
        public int isSpeechStartIndex;  // Pass1で録音が開始されたタイミングのサンプルのインデックス

        #endregion

        #region  サンプル音声ファイルから取得する変数

        public float waveFilePlayTime;  // サンプル音声の長さ　発音比較と流暢判定で使用

        #endregion

        #region 会話文比較リスト

        public List<string> GetCompareList()
        {
            return m_compareList;
        }

        #endregion

        #region 各タイミングのデータ保持領域

        public enum EventTime
        {
            SpeechReady,    // アイコンが⇧になった時間
            SpeechStart,    // 一旦停止ボタンが⌾になった時間
            SpeechStop,     // 一旦停止ボタンが⇧になった時間
            RecStart,       // 発話録音の開始時間
            RecEnd,         // 発話録音の終了時間
        }
        /// <summary>
        /// Holds at most one time per event, and the first time stored is kept (see AddEventTime).
        /// </summary>
        private Dictionary<EventTime, DateTime> isEventTimes = new Dictionary<EventTime, DateTime>();   // 各タイミング時間保管領域

        #endregion


        #region サンプル文格納リスト

        /// <summary>
        /// Raw 16-bit samples appended by AddSamples; MakeWaveFile writes them to disk and
        /// CheckVolume averages them.
        /// </summary>
        public List<short> isSamples = new List<short>();

        #endregion

        #region 認識結果格納リスト

        /// <summary>
        /// GetPronunciation and CheckAnser compare or score only element 0 of each list; CheckAnser
        /// also logs the other Pass2 entries.
        /// </summary>
        public List<PassData> isPass1 = new List<PassData>();
        public List<PassData> isPass2 = new List<PassData>();

        #endregion

        /// <summary>
        /// The object is made on the first call and reused afterwards, so its data persists across
        /// utterances until Initialize clears it.
        /// </summary>
        public static JuliusResult GetInstance()
        {
            if (instance == null)
            {
                instance = new JuliusResult();
            }

            return instance;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // データを初期化する
            isEventTimes.Clear();
            // isSpeechStartIndex, waveFilePlayTime and the compare list are not reset here.
            isSamples.Clear();
            isPass1.Clear();
            isPass2.Clear();
        }

        public string GetAnswer()
        {
            return "";
        }
        #region イベント実行時間を格納する
        /// <summary>
        /// イベント実行時間を格納する。時間順になる
        /// </summary>
        /// <param name="eventTime">イベント</param>
        /// <param name="time">時間</param>
        /// <returns>上書きされるならfalse</returns>
        public bool AddEventTime(EventTime eventTime, DateTime time)
        {
            // A second call for the same event returns false and keeps the earlier time, so the
            // scores always use the first occurrence.
            if (isEventTimes.ContainsKey(eventTime))
            {
                return false;
            }

            isEventTimes.Add(eventTime, time);
            return true;
        }

        public DateTime GetEventTime(EventTime eventTime)
        {
            DateTime retTime;
            if (isEventTimes.ContainsKey(eventTime))
            {
                retTime = isEventTimes[eventTime];
            }
            else
            {
                // A missing event reads as DateTime.MinValue. Subtracting MinValue gives a span of
                // many years, which CheckSpeechTiming maps to 0. Subtracting from MinValue gives a
                // large negative span, which it maps to 1.
                retTime = DateTime.MinValue;
            }
            return retTime;
        }
        #endregion

        #region 発声サンプルの文字列格納
        public void AddSamples(List<Int16> inSamples)
        {
            // A null list is ignored; otherwise the samples are appended, so buffers from
            // successive calls join in arrival order.
            if (inSamples != null)
            {
                isSamples.AddRange(inSamples);
            }
        }
        #endregion

        #region WAV作成機能

        public void MakeWaveFile(string fileName, string path)
        {
            string filePath = System.IO.Path.Combine(path, fileName);
            Debug.Log("wavファイル出力先:" + filePath);

            // 無ければフォルダ作成
            if (!Directory.Exists(System.IO.Path.GetDirectoryName(filePath)))
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));
            }

            // Keeps 24000 samples of lead-in before the speech start, which is 1.5 seconds at the
            // 16000 Hz rate WaveFileAsync writes into the header. Example: a start index of 40000
            // with 100000 samples gives a range from 16000 covering 84000 samples.
            int sampleIndex = isSpeechStartIndex - 24000;
            if (sampleIndex < 0)
            {
                sampleIndex = 0;
            }

            Debug.Log("isSamplesの件数:" + isSamples.Count.ToString() + "範囲は" + sampleIndex.ToString() + "～" + (isSamples.Count - sampleIndex).ToString());

            try
            {
                // GetRange makes a new list, so later appends to isSamples do not reach the
                // pending write. Save only starts a background write and returns. This catch
                // therefore sees GetRange errors, such as a start index past the end of the list,
                // but not errors raised during the write itself.
                WaveFileAsync.Save(filePath, isSamples.GetRange(sampleIndex, isSamples.Count - sampleIndex), null);
                Debug.Log("wav作成完了");
            }
            catch (Exception e)
            {
                Debug.Log("音声データ保存失敗：" + e.ToString());
            }
        }

        /// <summary>
        /// Returns the same path that GetPhoneme writes to and CheckPhonemePlayTime reads.
        /// </summary>
        public string GetRecordingFilePath()
        {
            Debug.Log("録音ファイルパス: " + FileUtil.GetTemporaryCachePath() + JULIUS_PHONEME_PATH + "/" + JULIUS_PHONEME_FILE);
            return FileUtil.GetTemporaryCachePath() + JULIUS_PHONEME_PATH + "/" + JULIUS_PHONEME_FILE;
        }

        /// <summary>音素判定時に使用した録音ファイルをクリア</summary>
        public void ClearWaveFile()
        {
            try
            {
                // Deletes each file and then the folder. Directory.Delete without the recursive
                // flag throws if anything else, such as a subfolder, remains, and any exception is
                // only logged.
                if (Directory.Exists(FileUtil.GetTemporaryCachePath() + JULIUS_PHONEME_PATH))
                {
                    var wavList = Directory.GetFiles(FileUtil.GetTemporaryCachePath() + JULIUS_PHONEME_PATH);
                    foreach (string file in wavList)
                    {
                        Debug.Log(file + "を削除");
                        File.Delete(file);
                    }
                    Directory.Delete(FileUtil.GetTemporaryCachePath() + JULIUS_PHONEME_PATH);
                    Debug.Log(FileUtil.GetTemporaryCachePath() + "/JuliusPhonemeを削除");
                }
            }
            catch (Exception e)
            {
                Debug.Log("ClearWaveFile :" + e.Message);
            }
        }

        #endregion

        #region 録音した音声を一般的な波形に変換して、ファイル書き込みして、Base64に変換する

        /// <summary>
        /// Reads the whole file and returns its bytes as Base64. It returns an empty string when
        /// the file is missing or cannot be opened, for example while the background write still
        /// holds it.
        /// </summary>
        public string ConvertWaveToBase64(string fileName, string path)
        {
            string base64Str = "";

            // 録音した波形ファイルの取得
            string filePath = System.IO.Path.Combine(path, fileName);
            Debug.Log("wavファイル取得:" + filePath);
            if (File.Exists(filePath))
            {
                try
                {
                    using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        byte[] bytes = new byte[fs.Length];
                        fs.Read(bytes, 0, bytes.Length);

                        base64Str = Convert.ToBase64String(bytes);
                    }
                }
                catch
                {
                    Debug.Log("ファイルがまだ閉じれていない");
                }
            }
            else
            {
                Debug.Log(filePath + " がなかった");

            }
            return base64Str;
        }

        /// <summary>
        /// 発声した音声ファイルから音素文字列を作成する
        /// </summary>
        /// <returns>コルーチン</returns>
        public System.Collections.IEnumerator GetPhoneme(Action<string> callback)
        {

            // 観測した音声情報を一般の形式で保存する。
            MakeWaveFile(JULIUS_PHONEME_FILE, FileUtil.GetTemporaryCachePath() + JULIUS_PHONEME_PATH);

            yield return new WaitForSeconds(1.0f);  // 書き込まれるまで待つ

            // 一般形式で書き込んだ音声ファイルをBase64形式に変換してもらう　
            string phonome = ConvertWaveToBase64(JULIUS_PHONEME_FILE, FileUtil.GetTemporaryCachePath() + JULIUS_PHONEME_PATH);

            Debug.Log("音素文字列:" + phonome);

            // If the background write has not finished within the one-second wait, the read fails
            // and the callback receives an empty string.
            if (callback != null)
            {
                callback(phonome);   // ConvertWaveToBase64で作成したBase64形式の音声データをコールバック
            }
        }

        #endregion

        #region 発声した音声ファイルとサンプルボイスの長さを比較して、録音した音声が一定以下かどうか判定する

        /// <summary>
        /// 発声した音声ファイルとサンプルボイスの長さを比較して、録音した音声が一定以下かどうか判定する
        /// </summary>
        /// <returns>コルーチン</returns>
        public System.Collections.IEnumerator CheckPhonemePlayTime(float samplePlayTime, Action successCallback = null, Action failureCallback = null)
        {
            bool result = true;
            string filePath = System.IO.Path.Combine(FileUtil.GetTemporaryCachePath() + JULIUS_PHONEME_PATH, JULIUS_PHONEME_FILE);


            Debug.Log("wavファイル取得: " + filePath);
            float playTime = 0;
            if (File.Exists(filePath))
            {

                using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip("file://" + filePath, AudioType.WAV))
                {
                    www.SendWebRequest();
                    while (!www.isDone)
                    {
                        yield return null;
                    }
                    // On a request error playTime stays 0, so the check fails whenever the sample
                    // length is positive.
                    if (www.error == null)
                    {
                        var clip = DownloadHandlerAudioClip.GetContent(www);

                        playTime = clip.length;
                    }
                }
                Debug.Log("発話した音声の再生時間:" + playTime + " サンプル音声の再生時間:" + samplePlayTime);

                // Fails when the recording is shorter than half the sample. Example: a 4.0 s
                // sample gives a 2.0 s limit, so a 1.9 s recording calls failureCallback and a 2.0
                // s one calls successCallback.
                if (samplePlayTime / 2.0f > playTime)
                {
                    result = false;
                }
                Debug.Log("判定結果: " + result);
                if (result)
                {
                    successCallback?.Invoke();
                }
                else
                {
                    failureCallback?.Invoke();
                }
            }
            else
            {
                Debug.Log(filePath + " がなかった");
                failureCallback?.Invoke();
            }

        }

        #endregion

        #region Juliusの結果をListにセットする
        /// <summary>
        /// Juliusの認識結果を保管する
        /// </summary>
        /// <param name="strResult">認識結果の配列</param>
        /// <param name="phonomeResult">音素結果の配列</param>
        /// <param name="confidenceResult">信頼度の配列</param>
        public void AddPass1(string[] strResult, string[] phonomeResult, float[] confidenceResult)
        {
            var passData = new PassData();
            passData.isStrResult = strResult;
            passData.isPhonomeResult = phonomeResult;
            passData.isConfidenceResult = confidenceResult;

            isPass1.Add(passData);
        }

        /// <summary>
        /// Same as AddPass1 but for the second pass; the arrays are stored by reference as given.
        /// </summary>
        public void AddPass2(string[] strResult, string[] phonomeResult, float[] confidenceResult)
        {
            var passData = new PassData();
            passData.isStrResult = strResult;
            passData.isPhonomeResult = phonomeResult;
            passData.isConfidenceResult = confidenceResult;

            isPass2.Add(passData);
        }

        #endregion

        #region 印象判定
        /// <summary>
        /// Product of the volume band and the start-timing score. Example: volume 0.9 and a 3.5 s
        /// delay (timing 0.5) give 0.45.
        /// </summary>
        public float GetImpression()
        {
            Debug.Log("--- 印象判定開始 ---");
            float impression = 0;

            float volume = CheckVolume();
            Debug.Log("ボリューム:" + volume);

            // An event not recorded since Initialize (a stop before the speech began) reads as MinValue.
            TimeSpan speech = GetEventTime(EventTime.SpeechStart).Subtract(GetEventTime(EventTime.SpeechReady));
            Debug.Log("スピーチ開始時間の差分: " + speech);
            float speechTiming = CheckSpeechTiming(speech);
            Debug.Log("スピーチタイミング: " + speechTiming);

            impression = 1.0f * volume * speechTiming;
            Debug.Log("最終結果: 1.0f * " + volume + " * " + speechTiming + " = " + impression);
            Debug.Log("-------------------");
            return impression;
        }

        private float CheckVolume()
        {
            // No samples gives 0, below every band the method otherwise returns.
            if (isSamples.Count == 0)
            {
                Debug.Log("サンプルデータが取れない");
                return 0;
            }
            double averageVolume = 0;
            try
            {
                // Math.Abs on short.MinValue (-32768) throws OverflowException, which the catch
                // turns into 0.7.
                averageVolume = isSamples.Select(a => Math.Abs(a)).Average(a => a);
                Debug.Log("ボリューム算出結果:" + averageVolume);
            }
            catch
            {
                return 0.7f;
            }
            float checkValue = 0;

            // Bands by mean absolute amplitude: under 200 gives 0.7; 200 to under 300, or over
            // 1000, gives 0.8; 300 to under 400, or over 800 up to 1000, gives 0.9; 400 to 800
            // gives 1. Example: a mean of 350 gives 0.9.
            if (averageVolume < 200)
            {
                checkValue = 0.7f;
            }
            else if (averageVolume < 300 || averageVolume > 1000)
            {
                checkValue = 0.8f;
            }
            else if (averageVolume < 400 || averageVolume > 800)
            {
                checkValue = 0.9f;
            }
            else
            {
                checkValue = 1;
            }

            return checkValue;
        }

        // スピーチ開始時間と一時停止ボタンが出現した時間の差分をもとにスピーチの開始時間を判定する
        // 現在のロジックとしては発話準備ができてから1秒以内なら1として、6秒後に0になるようにしている
        private float CheckSpeechTiming(TimeSpan value)
        {
            float retVlaue = 0;
            if (value.TotalMilliseconds < 1000)
            {
                retVlaue = 1;
            }
            else if (value.TotalMilliseconds > 6000)
            {
                retVlaue = 0;
            }
            else
            {
                // Linear between the two limits. Example: 3500 ms gives 1 - 2500/5000 = 0.5.
                // Negative spans fall into the first branch and give 1.
                retVlaue = 1 - ((float)value.TotalMilliseconds - 1000) / 5000;
            }

            return retVlaue;
        }
        #endregion

        #region 発音チェック
        /// <summary>
        /// 発話の正確性
        /// 音素を正しく読めているかどうか
        /// want toをwanna（ワナ）かwants toをwanns（ワンス）などの正確性
        /// </summary>
        /// <param name="inAnser">アプリが発話したサンプル文</param>
        /// <returns>発音の正確性</returns>
        public float GetPronunciation(string inAnser)
        {
            Debug.Log("--- 発話判定開始 ---");

            string check_string = inAnser.Replace("?", "").Replace("!", "").Replace(".", "").Replace(",", "").Replace("'", "_").ToUpper();

            Debug.Log("チェック用文字列:" + check_string);

            bool isFind = false; // 発話した文を見つかったかどうか判定

            // Pass2 で見つかった場合
            if (isPass2.Count() > 0
            && isPass2[0].GetStrResult().ToUpper().TrimStart().TrimEnd().Equals(check_string))
            {
                isFind = true;
            }

            if (isFind)
            {
                Debug.Log("Pass2のリストで見つかったのでスコア算出開始");
                float scoreEng = 0;
                float scoreJpn = 0;

                if (isPass2[0].GetStrResult().ToUpper().TrimStart().TrimEnd().Equals(check_string))
                {
                    var words = isPass2[0].isStrResult;
                    var phonome = isPass2[0].isPhonomeResult;
                    var confidence = isPass2[0].isConfidenceResult;
                    float tmpEng = 0, tmpJpn = 0;
                    int cntEng = 0, cntJpn = 0;
                    for (int n = 0; n < words.Length; n++)
                    {
                        if (!string.IsNullOrEmpty(words[n]))
                        {
                            // Each phoneme token counts once, weighted by its word's confidence. A
                            // token equal to its own uppercase, which includes tokens with no
                            // letters, goes into the Eng totals; any other token goes into the Jpn
                            // totals.
                            var ary = phonome[n].Split(' ');
                            Debug.LogFormat("words[{0}]: {1}, phonome[{0}]: {2}, confidence[{0}]: {3}", n, words[n], phonome[n], confidence[n]);
                            for (int i = 0; i < ary.Count(); i++)
                            {
                                if (ary[i].ToUpper().Equals(ary[i]))
                                {
                                    tmpEng += confidence[n];
                                    cntEng++;
                                }
                                else
                                {
                                    tmpJpn += confidence[n];
                                    cntJpn++;
                                }
                            }
                        }
                    }

                    Debug.LogFormat("英語発音数:{0}, スコア:{1}", cntEng, tmpEng);
                    Debug.LogFormat("日本語発音数:{0}, スコア:{1}", cntJpn, tmpJpn);

                    // Each group's score is its share of the total confidence times its mean
                    // confidence per token. Example: three Eng tokens at 0.9 and one Jpn token at
                    // 0.5 give 0.84375 x 0.9 = 0.759 and 0.15625 x 0.5 = 0.078.
                    if (cntEng != 0 && tmpEng != 0) scoreEng += (tmpEng / (tmpEng + tmpJpn)) * (tmpEng / cntEng);
                    if (cntJpn != 0 && tmpJpn != 0) scoreJpn += (tmpJpn / (tmpEng + tmpJpn)) * (tmpJpn / cntJpn);
                }
                float score = scoreEng + scoreJpn;
                Debug.Log("合計スコア = 英語:" + scoreEng + " 日本語:" + scoreJpn + " = " + score);

                // The returned value is the Eng part of the sum; with the numbers above, 0.759 /
                // 0.838 = 0.91.
                float engRatio = scoreEng / score;
                Debug.Log("英語割合:" + engRatio);

                float japRatio = scoreJpn / score;
                Debug.Log("日本語割合:" + japRatio);

                Debug.Log("Pass2リスト 最終スコア:" + engRatio);
                Debug.Log("-------------------");
                return engRatio;
            }
            else
            {
                // Pass2 で見つからないとき、Pass1でのスコアを見る
                Debug.Log("Pass2のリストで見つからなかった");

                // Fallback used only when Pass2 has no exact match. It scores the share of
                // non-empty Pass1 words that equal their own uppercase, without using confidences.
                bool is_find_pass1 = false; // 発話した文を見つかったかどうか判定

                // Pass1 で見つかった場合
                if (isPass1.Count > 0
                && isPass1[0].GetStrResult().ToUpper().TrimStart().TrimEnd().Equals(check_string))
                {
                    is_find_pass1 = true;
                }


                // Pass1で見つかった時の判定
                if (is_find_pass1)
                {
                    Debug.Log("Pass1のリストで見つかった");

                    int cntAll = 0;
                    int cntEng = 0;

                    if (isPass1[0].GetStrResult().ToUpper().TrimStart().TrimEnd().Equals(check_string))
                    {
                        foreach (var word in isPass1[0].isStrResult)
                        {
                            if (!string.IsNullOrEmpty(word))
                            {
                                // Example: the words "I", "WANT" and "to" give 2 of 3, so 0.667.
                                if (word == word.ToUpper())
                                {
                                    cntEng++;
                                }
                                cntAll++;
                            }
                        }
                    }

                    // If every word is empty the result is 0, which also avoids dividing by zero.
                    if (cntAll == 0)
                    {
                        Debug.Log("Pass1で文字列が見つからなかった");
                        Debug.Log("-------------------");
                        return 0;
                    }

                    Debug.Log("Pass1リスト 最終スコア:" + ((float)cntEng / cntAll));
                    Debug.Log("-------------------");
                    return (float)cntEng / cntAll;
                }
                else
                {
                    Debug.Log("Pass2, Pass1のリストで見つからなかった");
                    Debug.Log("-------------------");
                    return 0;
                }

            }
        }

        #endregion

        #region 流暢判定
        /// <summary>
        /// Product of a speed score and the same start-timing score that GetImpression uses. The
        /// speed score compares the span from SpeechStart to SpeechStop, in seconds, with
        /// inAnswerSampleVoiceSpeed treated as a length in seconds.
        /// </summary>
        public float GetFluency(float inAnswerSampleVoiceSpeed)
        {
            Debug.Log("--- 流暢判定開始 ---");

            Debug.Log("再生時間:" + inAnswerSampleVoiceSpeed);
            var speech = GetEventTime(EventTime.SpeechStop).Subtract(GetEventTime(EventTime.SpeechStart));
            Debug.Log("発話開始時間と停止時間の差分:" + speech);
            double speechMillSec = speech.TotalMilliseconds;

            float speechToVoiceSpeed = (float)(speechMillSec / 1000);   // 小数点まで測れるように、ミリセコンド単位にきっていたのを秒単位にそろえる。

            // tailmargin値を引いて発話の長さを再計算する
            if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
            {
                Debug.Log("差分値から、一旦ミリセコンド値を出して、秒に変換:" + speechToVoiceSpeed);
                Debug.Log("tailmargin値:" + JuliusManager.tailmarginSave);

                float tailMarginSec = (float)(JuliusManager.tailmarginSave / 1000.0f);  // tailmargin値を秒に変換
                speechToVoiceSpeed = speechToVoiceSpeed - tailMarginSec;
                Debug.Log("発話長からtailmarginを引いた差分:" + speechToVoiceSpeed);
            }


            float voiceSpeed = CheckSpeechSpeed(inAnswerSampleVoiceSpeed, speechToVoiceSpeed);
            Debug.Log("発話速度:" + voiceSpeed);

            TimeSpan speechStart = GetEventTime(EventTime.SpeechStart).Subtract(GetEventTime(EventTime.SpeechReady));
            Debug.Log("発話準備時間と発話開始時間の差分:" + speechStart);
            float speechTiming = CheckSpeechTiming(speechStart);
            Debug.Log("発話タイミング:" + speechTiming);

            float retValue = 1.0f * voiceSpeed * speechTiming;
            Debug.Log("最終結果: 1.0f * " + voiceSpeed + " * " + speechTiming + " = " + retValue);
            Debug.Log("-------------------");

            return retValue;
        }

        public float CheckSpeechSpeed(float inAnswerSampleVoiceSpeed, float inVoiceSpeed)
        {
            // diff is the sample length minus the spoken length, so a positive value means the
            // speaker finished sooner. Over +0.6 gives 0.8; -0.4 to +0.6 gives 1; slower speech
            // steps down through 0.8, 0.7 and 0.6, and below -1.0 gives 0.5. Example: a 3.0 s
            // sample and 3.9 s of speech give -0.9, so 0.6.
            var diff = inAnswerSampleVoiceSpeed - inVoiceSpeed;
            Debug.LogFormat("sample:{0}, speech:{1}, diff=>{2}", inAnswerSampleVoiceSpeed, inVoiceSpeed, diff);
            float retValue = 0;

            if (diff > 0.6f)
            {
                retValue = 0.8f;
            }
            else if (diff < -1.0f)
            {
                retValue = 0.5f;
            }
            else if (diff < -0.8f)
            {
                retValue = 0.6f;
            }
            else if (diff < -0.6f)
            {
                retValue = 0.7f;
            }
            else if (diff < -0.4f)
            {
                retValue = 0.8f;
            }
            else
            {
                retValue = 1;
            }

            return retValue;
        }

        #endregion

        #region 提示された文章と発話が合っているか判定
        /// <summary>
        /// 提示された文章と発話が合っているか判定
        /// アプリ案内文(回答候補を見る場合は、回答候補)。配列の0が正解。
        /// </summary>
        /// <param name="inAnser"></param>
        /// <returns></returns>
        public int CheckAnser(List<string> inAnser)
        {
            // Cleared on every call. It then gets one entry per candidate compared, stopping after
            // a match, and GetCompareList returns it.
            m_compareList.Clear();
            for (int i = 0; i < isPass2.Count; i++)
            {
                Debug.Log("[Pass2]GetStrResult_" + isPass2[i].GetStrResult());

                string result = isPass2[i].GetStrResult().ToUpper().TrimStart().TrimEnd();
                string phonome = isPass2[i].GetPhonomeResult();
                Debug.LogFormat("[Pass2] Result[{0}]: {1}", i, result);
                Debug.LogFormat("[Pass2] Phonome[{0}]: {1}", i, phonome);


                float[] confidence = isPass2[i].isConfidenceResult;
                string confident = "";
                // The loop also stops before the last element, so only the inner confidences are
                // logged.
                for (int n = 1; n < confidence.Count() - 1; n++)
                {
                    // 先頭が参照されていないため、それを見ないように変更する
                    confident += confidence[n] + " ";
                }
                Debug.LogFormat("[Pass2] confidence: {0}", confident);

            }

            var check_string = new List<string>();
            for (int i = 0; i < inAnser.Count; i++)
            {
                // Uses the same normalization as GetPronunciation, so candidates compare against
                // the uppercased, trimmed Pass2 words.
                check_string.Add(inAnser[i].Replace("?", "").Replace("!", "").Replace(".", "").Replace(",", "").Replace("'", "_").ToUpper());
            }

            // Pass1 must also be non-empty, though only Pass2[0] is compared; otherwise the result
            // is -1 and the compare list stays empty.
            if (isPass1.Count > 0
             && isPass2.Count > 0)
            {
                var tmp = isPass2[0].GetStrResult().ToUpper().TrimStart().TrimEnd();

                for (int i = 0; i < check_string.Count; i++)
                {
                    var str = "Pass2 [0][" + i + "]";

                    // Pass2の内容と入力された文章が一致するかどうか判定
                    string compareContent =
                    $"{str}\nPass2の内容：[{tmp}]\n"
                    + $"選択肢：[{check_string[i]}]\n";

                    m_compareList.Add(compareContent);
                    Debug.Log(compareContent);
                    if (tmp.Equals(check_string[i]))
                    {
                        // The first match wins, so among duplicate candidates the lower index is
                        // returned.
                        return i;
                    }

                }
            }

            return -1;
        }

        #endregion

    }
}
