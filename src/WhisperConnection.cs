/*
 * Sends a recorded audio file to a speech-to-text endpoint and scores the transcript against a
 * list of answer choices to decide which choice, if any, was spoken. WhisperRequest runs
 * RequestAsync from a coroutine and stores the transcript in whisperText. RequestAsync decrypts
 * the API key, posts the audio with a prompt built from the answers, and retries failed sends.
 * CheckAnser and CheckAnserComparisonJulius call SimilarAnswer, which normalizes each answer and
 * transcript and scores them with a word-level Levenshtein percentage; the best score is then
 * compared with correctPercentage, set by SetCorrectPercentage or overridden from a debug panel.
 * answerprompt is appended by RequestAsync and cleared by the check methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Project.Common;
using UnityEngine;
using UnityEngine.Networking;


public class WhisperConnection:MonoBehaviour
{
  
        //暗号化されたAPIキー
        private string _encryptedApiKey = "";

        /// <summary>
        /// Plain key produced by decrypting _encryptedApiKey; it is rebuilt on every RequestAsync
        /// call and used only in the Authorization header.
        /// </summary>
        private string _apiKey = "";

        /// <summary>
        /// Because the loop runs while retryCount &lt;= MAX_RETRIES, a value of 2 allows up to
        /// three send attempts before the exception is thrown.
        /// </summary>
        private readonly int MAX_RETRIES = 2;
        /// <summary>
        /// Assigned to UnityWebRequest.timeout, which Unity reads as seconds.
        /// </summary>
        private readonly int TIME_OUT = 10;
        /// <summary>
        /// Counts consecutive failed sends within one RequestAsync call; it is reset to 0 at the
        /// start of the call and after a send that does not throw.
        /// </summary>
        private int retryCount;
        /// <summary>
        /// Whisper用ログ
        /// </summary>
        DebugWhisperLog debugWhisperLog;
        /// <summary>
        /// Stays null until SetWhisperNormalizationDic reads a source. ResultReplace uses this null
        /// check to load the dictionary lazily, so when no source exists, loading is attempted
        /// again on each call.
        /// </summary>
        string whisperNormalizationText = null;
        /// <summary>
        /// Incremented once for each answer that SimilarAnswer actually scores.
        /// </summary>
        private int debugIndex;
        /// <summary>
        /// Appended with += in RequestAsync and reset to "" only at the end of CheckAnser or
        /// CheckAnserComparisonJulius, after it has been shown in the debug log.
        /// </summary>
        string answerprompt = ""; //プロンプトに設定する回答文字列
        /// <summary>
        /// Assigned only when RequestAsync succeeds inside WhisperRequest; when the request fails,
        /// it keeps its previous value.
        /// </summary>
        string whisperText = "";   //Whisper文字起こし結果 
        /// <summary>
        /// 文字列変換jsonデータ
        /// </summary>
        class CustomDictParam
        {
            /// <summary>
            /// Keys are substrings searched for in the normalized, lower-cased transcript, and
            /// values are their replacements, applied in enumeration order by CustomDictReplace.
            /// </summary>
            public Dictionary<string, string> custom_dict { get; set; }
        }
        /// <summary>
        /// Pass threshold in percent. It is 80 until SetCorrectPercentage or the debug panel
        /// replaces it, and a replaced value carries over into later checks.
        /// </summary>
        int correctPercentage = 80;

        /// <summary>
        /// Holds the new transcript only once the WhisperRequest coroutine has finished.
        /// </summary>
        public string WhisperText => whisperText;

        /// <summary>
        /// Maps a token containing underscores (a placeholder in answer text) to upper-cased
        /// candidate words. It is filled by SetWhisperNormalizationDic and read by ResultReplace.
        /// </summary>
        private Dictionary<string, List<string>> whisperNormalizationDic = new(); //変換置き換え辞書

        /// <summary>
        /// Reads the encrypted key from PlayData.Instance at construction, so the login response
        /// must already be stored before this object is created.
        /// </summary>
        public WhisperConnection()
        {
                _encryptedApiKey = PlayData.Instance.accountLoginResponseData.encryptedAzureApiKey;
        }

        [Serializable]
        public class WhisperResponseModel
        {
                /// <summary>
                /// JsonUtility matches fields by name, so this field receives the response's "text"
                /// value.
                /// </summary>
                public string text;
        }

        [Serializable]
        public class AESKey
        {
                /// <summary>
                /// Both strings are converted to bytes as UTF-8 in RequestAsync and passed to
                /// AES.MyDecrypt as key and IV.
                /// </summary>
                public string key;
                public string iv;
        }

        /// <summary>
        /// リクエスト
        /// </summary>
        /// <param name="apiUrl"></param>
        /// <param name="filePath"></param>
        /// <param name="answerList"></param>
        /// <returns></returns>
        public async UniTask<string> RequestAsync(string apiUrl, string filePath, List<string> answerList = null)
        {
                // The AES key and IV arrive as JSON from DataManager, and JsonUtility fills the
                // key and iv fields by name.
                var aesKey = JsonUtility.FromJson<AESKey>(DataManager.Instance.GeAzureAESKey(true).ToString());
                var contentsFilter = DataManager.Instance.GeAzureContentsFilter();
                // Filter messages are optional; when none are provided, _contentsFilterMessage
                // keeps whatever it held before, which is null on first use.
                if (contentsFilter != null)
                {
                        _contentsFilterMessage = JsonConvert.DeserializeObject<ContentsFilterMessage>(contentsFilter.ToString());
                }

                //APIキーの復号
                byte[] key = Encoding.UTF8.GetBytes(aesKey.key);
                byte[] iv = Encoding.UTF8.GetBytes(aesKey.iv);
                // Decrypting on every call means a changed encrypted key or AES key takes effect
                // on the next request.
                _apiKey = AES.MyDecrypt(_encryptedApiKey, key, iv);

                var headers = new Dictionary<string, string>()
                {
                        {"Authorization", $"Bearer {_apiKey}"},
                };

                // The whole audio file is read into memory synchronously. A failure here throws
                // before the retry loop starts and leaves RequestAsync.
                var bytes = File.ReadAllBytes(filePath);
                var form = new WWWForm();

                form.AddField("model", "brinenex-study-assist-gpt-4o-transcribe");
                // The audio goes in the multipart part named "file", labelled with the file name
                // taken from the path.
                form.AddBinaryData("file", bytes, Path.GetFileName(filePath), "multipart/form-data");
                form.AddField("language", "en"); //promptを使う場合は"en"指定が必要

                //promptパラメータ(回答文字列を連結して用いる)
                if (answerList != null)
                {
                        // Each answer adds one segment, and segments are joined by single spaces.
                        // Example: ["Yes", "No"] gives "Yes No" with no trailing space.
                        for (int i = 0; i < answerList.Count; i++)
                        {
                                string prompt = answerList[i];
                                // Strips the first span running from one underscore to the next.
                                // Example: "Hi _NAME_ there" gives prestart 3, preend 8, substr
                                // "_NAME_", and Replace yields "Hi  there"; every occurrence of
                                // that exact span is removed.
                                if (prompt.Contains("_"))
                                {
                                        int prestart = prompt.IndexOf("_");
                                        int preend = prompt.IndexOf("_", prestart + 1);
                                        string substr = prompt.Substring(prestart, preend - prestart + 1);
                                        prompt = prompt.Replace(substr, "");
                                }

                                // Because this appends, text left over from an earlier call stays
                                // in front until a check method clears answerprompt.
                                answerprompt += prompt + (i == answerList.Count - 1 ? "" : " ");
                        }

                        form.AddField("prompt", answerprompt);
                }

                //送られてきたテキスト取得
                retryCount = 0;
                // Failed attempts increment retryCount; a successful send leaves the loop through
                // a return.
                while (retryCount <= MAX_RETRIES)
                {
                        // Each attempt builds a fresh request from the same form and headers, and
                        // the using block disposes it whether the attempt returns or continues.
                        using (var www = UnityWebRequest.Post(apiUrl, form))
                        {
                                foreach (var header in headers)
                                {
                                        www.SetRequestHeader(header.Key, header.Value);
                                }
                                www.timeout = TIME_OUT;
                                
                                try
                                {
                                        // Awaiting the UnityWebRequest through UniTask throws when
                                        // the request ends in an error or timeout, and that
                                        // exception drives the retry path below.
                                        await www.SendWebRequest();
                                }
                                catch (Exception ex)
                                {
                                        Debug.LogError("Error Messege: " + ex.Message);
                                        // Each exception uses up one attempt; continue skips
                                        // parsing, and the using block still disposes the request.
                                        retryCount++;
                                        continue;
                                }
                                retryCount = 0;

                                //送られてきたテキスト取得
                                var deserializeObject = JsonUtility.FromJson<WhisperResponseModel>(
                                        www.downloadHandler.text);

                                // When the body cannot be mapped to a response object and filter
                                // messages are configured, a random filter message is returned in
                                // place of a transcript.
                                if (deserializeObject == null)
                                {
                                        Debug.Log("responseObjectかその中身がnullです");
                                        int messageIndex = 0;
                                        if (_contentsFilterMessage != null)
                                        {
                                                Debug.Log("ランダムで抽選");
                                                // The int overload of Random.Range excludes the
                                                // upper bound, so with three messages the index is
                                                // 0, 1 or 2.
                                                messageIndex = UnityEngine.Random.Range(0, _contentsFilterMessage.error_messages.Count);
                                                return _contentsFilterMessage.error_messages[messageIndex];
                                        }
                                }

                                // The successful path returns the raw transcript text; all
                                // normalization happens later in SimilarAnswer.
                                Debug.Log("WhisperAPI: " + deserializeObject.text);
                                return deserializeObject.text;
                        }
                }

                // Reached only after MAX_RETRIES + 1 failed sends. The exception propagates to the
                // catch in WhisperRequest.
                Debug.LogError("Maximum retries reached.");
                throw new Exception();
        }

    /// <summary>
    /// Whisperへ音声ファイルを送信し、文字起こし結果を取得
    /// </summary>
    /// <param name="path"></param>
    /// <param name="answerList"></param>
    /// <returns></returns>
    public System.Collections.IEnumerator WhisperRequest(string path, List<string> answerList)
    {
        // A local async function lets the coroutine wait on the request through WaitForTask.
        // RequestAsync exceptions are caught inside it, so they do not fault the task.
        async Task Request()
        {
                string apiUrl =
                        "https://transcribe-resource.example/openai/deployments/brinenex-study-assist-gpt-4o-transcribe/audio/transcriptions?api-version=2025-03-01-preview";
                Debug.Log("WhiperURL:" + apiUrl);

                try
                {
                        // whisperText is set only here, so WhisperText reflects the latest
                        // successful request.
                        whisperText = await RequestAsync(apiUrl, path, answerList);
                        Debug.Log("Whisper判定検証用：WhisperText" + whisperText);
                }
                catch (Exception ex)
                {
                        Debug.LogError("Error Message: " + ex.Message);
                        // Any request failure shows a network error popup, and pressing OK
                        // releases the popup and loads the Boot scene.
                        PopupManager.GetPopupSmall(null).GetComponent<PopupS_Controller>().OkPopup(PopupS_Controller.TitleType.Error,PopupS_Controller.InfoLevel.Error,
                                MultilingualString.GetString(MultilingualString.StringType.error_network), 
                                () =>
                                {
                                        {
                                                PopupManager.ReleasePopupS();
                                                SceneChanger.LoadScene(SceneChanger.Scene.Boot,SceneChanger.TransType.Base);
                                        }
                                });
                } 
        }

        // The coroutine yields frames until Request() completes, so callers can yield on
        // WhisperRequest and then read WhisperText.
        yield return WaitForTask(Request()); //タスクが終了するまで待機
    }

    /// <summary>
    /// タスクが終了するまで待機
    /// </summary>
    /// <param name="task"></param>
    /// <returns></returns>
    internal static System.Collections.IEnumerator WaitForTask(Task task)
    {
        // Polls once per frame instead of blocking the main thread.
        while (!task.IsCompleted)
        {
                yield return null;
        }

        // A faulted task's exception is only logged, not rethrown, so the calling coroutine
        // continues normally.
        if (task.IsFaulted)
        {
                //エラーが発生した場合の処理
                Debug.LogError(task.Exception);
        }
    }

    /// <summary>
    /// 音声認識結果とWhisper判定結果を比較(Whisper結果に回答含まれる場合、正解のみとする)
    /// </summary>
    /// <param name="answerList">回答リスト(4択否)した回答すべて)</param>
    /// <param name="whisperResultStr">Whisperの判定内容</param>
    /// <param name="juliusResultStr">Juliusの判定内容</param>
    /// <returns>選択した回答リストのインデックス(判定なしの場合は-1)</returns>
    public int CheckAnser(List<string> answerList, string whisperResultStr, string juliusResultStr)
    {
            // -1 is returned when the best-scoring answer does not reach correctPercentage.
            int number = -1;
            (int maxIndex, int maxCount, List<string> formatted_answer, string formatted_resultStr) =
                    SimilarAnswer(answerList, whisperResultStr);
            int similar_index = maxIndex;
            int similar_percentage = maxCount;
            // The threshold is recomputed from the word count of the best-matching answer before
            // it is compared.
            SetCorrectPercentage(answerList[similar_index]);
            // When the debug panel's input has been edited, its value replaces the fresh
            // threshold; otherwise the threshold is written to the panel.
            WhisperDebugLogCorrectPerUpdate();

            //回答との文字列類似度判定

            if (similar_percentage >= correctPercentage)
            {
                    Debug.Log($"Whisper判定検証用：選択肢{similar_index}を発話");
                    number = similar_index;
            }
            else
            {
                    Debug.Log("Whisper判定検証用：該当する選択肢無し");
            }

            // Seven arguments select the seven-parameter overload, with similar_percentage filling
            // both the transcript percentage and the overall percentage.
            ShowWhisperDebugLog(whisperResultStr, formatted_resultStr, similar_percentage, answerprompt,
                    answerList[similar_index], formatted_answer[similar_index], similar_percentage);

            // Clearing here makes the next RequestAsync build its prompt from an empty string.
            answerprompt = "";
            // The second call runs with the edit flag already cleared, so it writes the threshold
            // in use back to the panel.
            WhisperDebugLogCorrectPerUpdate();
            Debug.Log("Whisper判定検証用：------------------------");

            return number;
    }
    
    /// <summary>
    /// 音声認識結果とWhisper判定結果を比較(Whisper結果に回答含まれる場合、正解のみとする)
    /// Juliusの結果と比較を行う
    /// </summary>
    /// <param name="answerList">回答リスト(4択否)した回答すべて)</param>
    /// <param name="whisperResultStr">Whisperの判定内容</param>
    /// <param name="juliusResultStr">Juliusの判定内容</param>
    /// <returns>選択した回答リストのインデックス(判定なしの場合は-1)</returns>
    public int CheckAnserComparisonJulius(List<string> answerList, string whisperResultStr, string juliusResultStr)
    {
            // Scores both transcripts against the same answers and keeps whichever scored higher.
            int number = -1;
            
            (int whisperMaxIndex, int whisperMaxCount, List<string> whisperFormatted_answer, string whisperFormatted_resultStr) =
                    SimilarAnswer(answerList, whisperResultStr);
            int whisperSimilar_percentage = whisperMaxCount;
            
            (int juliusMaxIndex, int juliusMaxCount, List<string> juliusFormatted_answer, string juliusFormatted_resultStr) =
                    SimilarAnswer(answerList, juliusResultStr);
            int juliusSimilar_percentage = juliusMaxCount;

            bool similarCountCheck = false;
            
            int maxPercentage = 0;
            int similar_replace_index = 0;
            // Ties go to juliusResultStr: if both score 75, isWhisperComparison is false and the
            // index comes from the second SimilarAnswer call.
            bool isWhisperComparison = whisperSimilar_percentage > juliusSimilar_percentage;
            if (whisperSimilar_percentage > juliusSimilar_percentage )
            {
                    // maxPercentage holds the winning score here, and that score is passed to the log
                    // as the overall percentage.
                    maxPercentage = whisperSimilar_percentage;
                    similar_replace_index = whisperMaxIndex;
            }
            else
            {
                    maxPercentage = juliusSimilar_percentage;
                    similar_replace_index = juliusMaxIndex;
            }
            
            // As in CheckAnser, the threshold comes from the word count of the winning answer and
            // may then be overridden by the debug panel.
            SetCorrectPercentage(answerList[similar_replace_index]);
            WhisperDebugLogCorrectPerUpdate();
            
            if (isWhisperComparison)
            {
                    // Because the winner's score is tested in both branches, similarCountCheck
                    // always equals maxPercentage >= correctPercentage.
                    similarCountCheck = whisperSimilar_percentage >= correctPercentage;
            }
            else
            {
                    similarCountCheck = juliusSimilar_percentage >= correctPercentage;
            }
            

            //回答との文字列類似度判定
            if (similarCountCheck)
            {
                    Debug.Log($"Whisper判定検証用：選択肢{similar_replace_index}を発話");
                    number = similar_replace_index;
            }
            else
            {
                    Debug.Log("Whisper判定検証用：該当する選択肢無し");
            }

            // Ten arguments select the overload that shows both transcripts and their scores side
            // by side.
            ShowWhisperDebugLog(whisperResultStr, whisperFormatted_resultStr, whisperSimilar_percentage, juliusResultStr,  juliusFormatted_resultStr, juliusSimilar_percentage, answerprompt,
                    answerList[similar_replace_index], whisperFormatted_answer[similar_replace_index], maxPercentage);

            // Clearing here makes the next RequestAsync start its prompt from an empty string.
            answerprompt = "";
            WhisperDebugLogCorrectPerUpdate();
            Debug.Log("Whisper判定検証用：------------------------");
            return number;
    }
    
    /// <summary>
    /// 入力した解答と同じ解答を選択肢より探索
    /// </summary>
    /// <param name="answerList">解答リスト</param>
    /// <param name="resultStr">解答入力文字列</param>
    /// <returns>回答リストのインデックス</returns>
    private (int maxIndex, int maxSimilarPercentage, List<string> formatted_answer, string formatted_resultStr) SimilarAnswer(List<string> answerList, string resultStr)
    {
            // Starting at index 0 and score 0 means that when every answer is skipped or scores 0,
            // index 0 is returned with score 0.
            int maxCount = 0;
            int maxIndex = 0;

            // Pre-filling with "" keeps one entry per answer, so entries skipped below stay empty
            // and indices still line up with answerList.
            List<string> formatted_answer = new List<string>(answerList.Count);
            for (int i = 0; i < answerList.Count; i++)
            {
                    
                    formatted_answer.Add("");
            }
            string formatted_resultStr = "";
            
            for (int i = 0; i < answerList.Count; i++)
            {
                    //文字列確認
                    int len1 = answerList[i] != null ? answerList[i].Length : 0;
                    int len2 = resultStr != null ? resultStr.Length : 0;

                    if(len1 == 0)
                    {
                            Debug.Log($"Whisper判定検証用：選択肢{i}：str1が存在しない");
                            continue;
                    }

                    // An empty or null transcript skips every answer, giving (0, 0, all-empty
                    // list, "").
                    if(len2 == 0)
                    {
                            Debug.Log($"Whisper判定検証用：選択肢{i}：str2が存在しない");
                            continue;
                    }

                    debugIndex++;
                    
                    //回答判定ロジックで一致率が低くならないようにする為、不要な文字・文字列は削除する
                    formatted_answer[i] = answerList[i].Replace("?", "").Replace("!", "").Replace(".", "").Replace(",", "")
                            .Replace("'", "").ToLower();
                    // The transcript is rebuilt from resultStr for each answer, so changes that
                    // ResultReplace made for one answer do not carry into the next. Unlike the
                    // answer text, hyphens become spaces and the ends are trimmed.
                    formatted_resultStr = resultStr
                            .Replace("?", "")
                            .Replace("!", "")
                            .Replace(".", "")
                            .Replace(",", "")
                            .Replace("'", "")
                            .Replace("-", " ")
                            .ToLower().TrimStart().TrimEnd();

                    //カスタム辞書設定のある単語を置換
                    formatted_resultStr = CustomDictReplace(formatted_resultStr);
                    
                    //回答、確認文字列の正規化
                    var formatted = ResultReplace(formatted_answer[i].ToUpper(), formatted_resultStr);
                    // ResultReplace returns empty strings when it has nothing to substitute; in
                    // that case the punctuation-stripped strings are kept. The answer is passed
                    // upper-cased, but LevenshteinRate lower-cases every word, so case does not
                    // affect the score.
                    string check_formatted_answer = formatted.formatted_answer;
                    string check_formatted_resultStr = formatted.formatted_resultStr;
                    if (!string.IsNullOrEmpty(check_formatted_answer) && !string.IsNullOrEmpty(check_formatted_resultStr))
                    {
                            formatted_answer[i] = check_formatted_answer;
                            formatted_resultStr = check_formatted_resultStr;
                    }
                    
                    //文字列一致度（）
                    int count = LevenshteinRate(formatted_answer[i], formatted_resultStr);

                    Debug.Log($"Whisper判定検証用：選択肢{i}：選択肢文字列：{answerList[i]}：whisper文字列：{resultStr}：{count}%一致");
                    Debug.Log($"Whisper判定検証用：選択肢{i}：選択肢文字列：{formatted_answer[i]}：whisper文字列：{formatted_resultStr}：{count}%一致");
                    // With >=, a tie goes to the later answer. Example: scores 80, 50, 80 give
                    // maxIndex 2.
                    if (count >= maxCount)
                    {
                            maxIndex = i;
                            maxCount = count;
                    }
            }

            // The returned formatted_resultStr is the one produced for the last scored answer.
            return (maxIndex, maxCount, formatted_answer, formatted_resultStr);
    }
    
    /// <summary>
    /// 特定文字列(動的に変化する文字列は置き換える
    /// </summary>
    /// <param name="answer"></param>
    /// <param name="resultStr"></param>
    private (string formatted_answer, string formatted_resultStr) ResultReplace(string answer, string resultStr)
    {

            // An answer without a placeholder returns ("",""), which SimilarAnswer treats as "keep
            // the strings unchanged".
            if (!answer.Contains("_"))
            {
                    return ("","");
            }
                
            //動的に変化する文字列を切り出し
            int first_index = answer.IndexOf("_");
            // The key is the span from the first underscore through the next one. Example: "MY
            // NAME IS _NAME_" gives "_NAME_".
            int last_index = answer.IndexOf("_", first_index + 1);
            string _keyStr = answer.Substring(first_index, last_index - first_index + 1).ToUpper();

            //"_name_"の場合は回答から除外する
            if (_keyStr == "_NAME_")
            {
                if (answer.EndsWith("_NAME_"))//言語設定によっては"_NAME_"置き換え冒頭、末尾にも存在する為、語尾存在のパターンも除外する
                {
                        //語尾に存在する場合は、置き換え対象末尾単語を比較対象から除外する
                        var resultNames = resultStr.Split(' ');
                        // Word counts from the transcript and the answer decide whether the
                        // transcript's last word is treated as the spoken name.
                        var answerNames = answer.Split(' ');
                        
                        //Whisper判定側の比較単語数が多い場合は判定対象から除外する
                        if (resultNames.Length >= answerNames.Length)
                        {
                                // Replace removes every occurrence of that last word, not only the
                                // final one. Example: transcript "my name is tom" against "MY NAME
                                // IS _NAME_" has 4 >= 4 words, giving "my name is ", whose
                                // trailing space the word splitter ignores.
                                resultStr = resultStr.Replace(resultNames[(resultNames.Length - 1)], "");
                        }
                }
                else
                {
                        //それ以外は単語3つの場合は中央英単語を除外する
                        var names = resultStr.Split(' ');
                        // With any other word count the transcript is compared unchanged.
                        if (names.Length == 3)
                        {
                                // Only the first and last words are kept: the middle word (the
                                // spoken name) is dropped.
                                resultStr = names[0] + ' ' + names[(names.Length - 1)];
                        }
                }
                // The placeholder is removed from the answer so the name is scored in neither
                // string.
                answer = answer.Replace("_NAME_", "");
                return (answer, resultStr);
            }

            //置き換え辞書が設定されていない場合
            if(whisperNormalizationText == null)
            {
                // Loads the dictionary on first use; whisperNormalizationText stays null when no
                // source exists.
                SetWhisperNormalizationDic();
            }

            //置き換え辞書が無い場合は確認不要
            if (whisperNormalizationDic == null || whisperNormalizationDic.Count == 0)
            {
                    // Without a dictionary there is nothing to substitute, so the caller keeps its
                    // strings.
                    return ("","");
            }

            int maxIndex = -1;
            int maxCount = 0;
            // When the key is not in the dictionary, the answer is returned with the placeholder
            // still in it and is scored as written.
            if (whisperNormalizationDic.ContainsKey(_keyStr)){
                //与えられた辞書リストから、類似度が最も高い文字列を抽出
                List<string> cmpList = whisperNormalizationDic[_keyStr];
                for (int i = 0; i < cmpList.Count; i++)
                {
                    // Each candidate is substituted into the answer; candidates are upper-case,
                    // and the comparison ignores case.
                    string cmpAnswerStr = answer.Replace(_keyStr, cmpList[i]);

                    //回答リストと文字列確認
                    int count = LevenshteinRate(cmpAnswerStr, resultStr);
                    // Ties go to the later candidate. Example: "I LIVE IN _CITY_" with candidates
                    // TOKYO and OSAKA against "i live in osaka" scores 75 then 100, so OSAKA is
                    // used.
                    if (count >= maxCount)
                    {
                            maxIndex = i;
                            maxCount = count;
                    }
                }
                //最も類似度高い文字列で単語置き換え
                answer = answer.Replace(_keyStr, cmpList[maxIndex]);
            }

            return (answer, resultStr);
    }

    /// <summary>
    /// 特定文字列(動的に変化する文字列)の置換辞書設定
    /// </summary>
    private void SetWhisperNormalizationDic()
    {
            // When no source is returned, the dictionary stays empty and whisperNormalizationText
            // stays null.
            var src = DataManager.Instance.GetWhisperNormalization();
            if (src == null)
            {
                return;
            }
            // A non-null whisperNormalizationText marks the dictionary as loaded for
            // ResultReplace.
            whisperNormalizationText = src.text;
            whisperNormalizationText = whisperNormalizationText.Replace("\r\n", "\n");
            // Tabs and newlines both split, so every cell of a tab-separated table becomes a
            // separate token in reading order.
            var lines = whisperNormalizationText.Split(new char[] {'\t', '\n'});

            string key = "";

            foreach (var line in lines)
            {
                    // The first token always becomes a key, even if it has no underscore.
                    if (key == "")
                    {
                            key = line;
                            whisperNormalizationDic[key] = new List<string>();
                    }
                    else if (line.Contains("_") && line != key)
                    {
                            // A token with an underscore that differs from the current key starts
                            // a fresh list; if that key appeared earlier, its earlier list is
                            // replaced.
                            key = line;
                            whisperNormalizationDic[key] = new List<string>();
                    }
                    else if (!line.Contains("_"))
                    {
                            // Other tokens are added upper-cased to the current key's list; blank
                            // cells produce empty tokens, which are added as empty strings.
                            whisperNormalizationDic[key].Add(line.ToUpper());
                    }
            }

            // The log text accumulates across keys, so each logged message includes all keys
            // processed so far.
            var fontlog = "自由発話置き換え単語\r\n";
            foreach (var dic in whisperNormalizationDic)
            {
                    foreach (var str in whisperNormalizationDic[dic.Key])
                    {
                            fontlog += dic.Key + "：" + str + "\r\n";
                    }

                    Debug.Log("Whisper判定検証用:" + fontlog);
            }
    }

    /// <summary>
    /// 文字列距離を基にして、文字列の類似度を判定する
    /// </summary>
    /// <param name="str1">文字列1</param>
    /// <param name="str2">文字列2</param>
    /// <returns>文字列の類似度</returns>
    private int LevenshteinRate(string str1, string str2)
    {
            // 文をスペースで区切って単語を分割する
    string[] SplitIntoWords(string sentence)
    {
        // Null or whitespace input yields zero words.
        if (string.IsNullOrWhiteSpace(sentence))
        {
            return new string[] { };
        }

        char[] delimiterChars = { ' ', ',', '.', '!', '?', ';', ':', '-', '\t', '\n', '\r' };
        // RemoveEmptyEntries stops repeated delimiters from producing empty words that would count
        // as edits.
        var words = sentence.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);

        // すべての単語を小文字に変換
        for (int i = 0; i < words.Length; i++)
        {
            // Lower-casing makes the word comparison case-insensitive, which lets callers pass
            // upper- and lower-case strings together.
            words[i] = words[i].ToLower();
        }

        return words;
    }


    // レーベンシュタイン距離の計算(単語リストに対して行う)
    int LevenshteinDistance(string[] words1, string[] words2)
    {
        // d[i, j] holds the edit distance between the first i words of words1 and the first j
        // words of words2.
        int len1 = words1.Length;
        int len2 = words2.Length;
        int[,] d = new int[len1 + 1, len2 + 1];

        // The base cases mean turning i words into none, or none into j words, costs i or j edits.
        for (int i = 0; i <= len1; i++)
            d[i, 0] = i;
        for (int j = 0; j <= len2; j++)
            d[0, j] = j;

        for (int i = 1; i <= len1; i++)
        {
            for (int j = 1; j <= len2; j++)
            {
                // Equal words cost nothing; otherwise deletion, insertion or substitution each
                // cost one edit.
                if (words1[i - 1] == words2[j - 1])
                {
                    d[i, j] = d[i - 1, j - 1];
                }
                else
                {
                    d[i, j] = 1 + Min(d[i - 1, j], d[i, j - 1], d[i - 1, j - 1]);
                }
            }
        }

        return d[len1, len2];
    }
            
            // 文字列または単語リストの配列を取得
            string[] words1 = SplitIntoWords(str1);
            // Both strings are split the same way, so punctuation and case differences do not
            // count as edits.
            string[] words2 = SplitIntoWords(str2);

            // 距離の計算
            int distance = LevenshteinDistance(words1, words2);

            // パーセンテージの算出
            int maxLength = Math.Max(words1.Length, words2.Length);
            
            // The distance never exceeds maxLength, so the result is 0 to 100, truncated. Example:
            // "i like apples" against "i like bananas" gives distance 1 and max 3, so 100 × (1 −
            // 1/3) = 66. Two empty inputs give 100.
            return (int)(100.0 * (maxLength == 0 ? 1 : 1 - (double)distance / maxLength));
    }

    /// <summary>
    /// 3つの値の最小値を取得
    /// </summary>
    internal static int Min(int a, int b, int c)
    {
            // Used by LevenshteinDistance to pick the cheapest of the three edit operations.
            return Math.Min(a, Math.Min(b, c));
    }
    
    /// <summary>
    /// カスタム辞書(特定単語を置き換える辞書jsonでの置き換え処理
    /// </summary>
    /// <param name="originStr">変換対象の元文字列</param>
    /// <returns>置き換え処理後の文字列</returns>
    private string CustomDictReplace(string originStr)
    {
            // The JSON is fetched and parsed on every call, with no caching between transcripts.
            CustomDictParam GetCustomDict()
            {
                    var json = DataManager.Instance.GetWhisperCustomDict();
                    if (json == null)
                    {
                            Debug.Log("Whisper判定検証用:カスタム辞書jsonが存在しない");
                            return null;
                    }

                    // Newtonsoft maps the JSON "custom_dict" object onto the dictionary property.
                    var customDict = JsonConvert.DeserializeObject<CustomDictParam>(json.ToString());
                    var fontlog = "カスタム辞書json\r\n";
                    foreach (var temp in customDict.custom_dict)
                    {
                            fontlog += temp.Key + " : " + temp.Value + "\r\n";
                    }

                    Debug.Log("Whisper判定検証用:" + fontlog);
                    
                    return customDict;
            }
            //カスタム辞書取得
            var dict = GetCustomDict();
            // With no dictionary, the transcript is returned unchanged.
            if (dict == null)
            {
                    return originStr;
            }

            string replaced = originStr;
            //カスタム辞書による単語置き換え
            foreach (var entry in dict.custom_dict)
            {
                    // These are plain substring replacements applied one after another, so a later
                    // entry sees earlier results, and parts of words match too. Example: an entry
                    // "cat" → "dog" also changes "category" to "dogegory".
                    replaced = replaced.Replace(entry.Key, entry.Value);
            }
            Debug.Log($"Whisper判定検証用:カスタム辞書による置換:{originStr} → {replaced}");
            return replaced;
    }

    /// <summary>
    /// 文の長さに合わせて、正解に必要な判定率の設定値(Json)を取得し、正解パーセンテージ(correctPercentage)を設定
    /// </summary>
    /// <param name="sentence"></param>
    private void SetCorrectPercentage(string sentence)
    {
            // Loads the thresholds into _judgementParamList; when no source exists, the list stays
            // null.
            void GetJudgementParam()
            {
                    var src = DataManager.Instance.GetWhisperJudgementParam();
                    if (src == null)
                    {
                            Debug.Log("Whisper判定検証用:閾値設定jsonが存在しない");
                            return;
                    }
                    var judgementParamList = JsonUtility.FromJson<JudgementParamList>(src.ToString());
                    _judgementParamList = judgementParamList.similarity_judgment;
                    string fontlog = "閾値設定json\r\n";
                    foreach (var param in _judgementParamList)
                    {
                            fontlog += $"min：{param.min}　max：{param.max}　loss_count：{param.loss_count}\r\n";
                    }
                    Debug.Log("Whisper判定検証用:" + fontlog);
            }
            
            // Counts words with the same delimiters as LevenshteinRate, so the threshold and the
            // score use the same notion of a word.
            int SplitIntoWords(string sentence)
            {
                    if (string.IsNullOrWhiteSpace(sentence))
                    {
                            return  0;
                    }
            
                    char[] delimiterChars = { ' ', ',', '.', '!', '?', ';', ':', '-', '\t', '\n', '\r' };
                    string[] words = sentence.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
            
                    return words.Length;
            }

            // The thresholds are loaded only once; a missing source leads to another attempt on
            // the next call.
            if (_judgementParamList == null)
            {
                    GetJudgementParam();
            }

            // Without thresholds, correctPercentage keeps its previous value.
            if (_judgementParamList == null)
            {
                    return;
            }

            int wordCount = SplitIntoWords(sentence);
            // The threshold is (wordCount − lossCount) / wordCount × 100, truncated. Example: 5
            // words with loss_count 1 gives 80; a count that falls in no range gives lossCount 0
            // and therefore 100.
            int lossCount = 0;
            foreach (var param in _judgementParamList)
            {
                    // Bounds are inclusive, and the first matching range in list order wins.
                    if (param.min <= wordCount && param.max >= wordCount)
                    {
                            lossCount = param.loss_count;
                            break;
                    }
            }

            //正解率
            correctPercentage = (int)((float)(wordCount - lossCount) / wordCount * 100.0f);
            Debug.Log($"Whisper判定検証用:閾値：{wordCount} - {lossCount} / {wordCount} * 100"); 
            Debug.Log($"Whisper判定検証用:閾値：{correctPercentage}%");

            return;
    }

    /// <summary>
    /// 判定率Json内容
    /// </summary>
    [Serializable]
    public class JudgementParam
    {
            /// <summary>
            /// Inclusive lower bound on the answer's word count.
            /// </summary>
            public int min; // 範囲開始
            public int max; // 範囲終了
            /// <summary>
            /// SetCorrectPercentage subtracts this from the word count to get the number of words
            /// that must score as matched.
            /// </summary>
            public int loss_count; // 必要な正解数
    }

    /// <summary>
    /// コンテンツフィルタメッセージ内容
    /// </summary>
    [Serializable]
    public class ContentsFilterMessage
    {
            /// <summary>
            /// One entry, chosen at random, is returned by RequestAsync in place of a transcript
            /// when the response cannot be parsed.
            /// </summary>
            public List<string> error_messages;    // 調整用メッセージ
    }

    /// <summary>
    /// 判定率Json
    /// </summary>
    [Serializable]
    public class JudgementParamList
    {
            /// <summary>
            /// JsonUtility fills this from the "similarity_judgment" key, matching by field name.
            /// </summary>
            public List<JudgementParam> similarity_judgment;
    }

    /// <summary>
    /// Null until the first successful load, which SetCorrectPercentage performs lazily.
    /// </summary>
    private List<JudgementParam> _judgementParamList = null;  //Whisper判定検証用：判定率Json内容

    /// <summary>
    /// Set only in RequestAsync, and only when DataManager provides filter messages.
    /// </summary>
    private ContentsFilterMessage _contentsFilterMessage = null; // コンテンツフィルタエラーメッセージ内容
    
    /// <summary>
    /// Whisper判定検証用ログ更新更新
    /// </summary>
    private void WhisperDebugLogCorrectPerUpdate()
    {
            // Requires a debug build and a panel already present at that full hierarchy path; the
            // ShowWhisperDebugLog overloads create the panel.
            if (PlayData.Instance.isDebugBuild && GameObject.Find("uGuiCanvas/Main/LetterBox/WhisperLog") != null)
            {
                    // 子の"WhisperLog"を取得
                    if (GameObject.Find("uGuiCanvas/Main/LetterBox/WhisperLog").TryGetComponent<DebugWhisperLog>(out var debugWhisperLog))
                    {
                            // An edited input field means the tester's value replaces the
                            // threshold; an unparsable value leaves the threshold unchanged.
                            if (debugWhisperLog.IsInputFieldChange)
                            {
                                    if (int.TryParse(debugWhisperLog.DebugCorrectPerText, out int percentage))
                                    {
                                            correctPercentage = percentage;
                                    }
                            }
                            else
                            {
                                    debugWhisperLog.DebugCorrectPerText = correctPercentage.ToString();
                            }
                            // Clearing the flag makes an edit apply only once; the next call then
                            // writes the threshold back to the panel.
                            debugWhisperLog.IsInputFieldChange = false;
                    }
            }
    }

    /// <summary>
    ///  Whisper判定検証用ログ表示
    /// </summary>
    /// <param name="answerPromptText"></param>
    /// <param name="answerText"></param>
    /// <param name="whisperText"></param>
    /// <param name="replaceAnswerText"></param>
    /// <param name="replaceWhisperText"></param>
    /// <param name="percentage"></param>
    public void ShowWhisperDebugLog(string answerPromptText, string answerText, string whisperText,
        string replaceAnswerText, string replaceWhisperText, int percentage)
    {
        // Unlike WhisperDebugLogCorrectPerUpdate, this also requires isDebugWhisperLog, and it
        // creates the panel when it does not exist.
        if (PlayData.Instance.isDebugBuild && PlayData.Instance.isDebugWhisperLog)
    {
            if (GameObject.Find("uGuiCanvas/Main/LetterBox/WhisperLog") == null)
            {
                // Loads the "WhisperLog" prefab from Resources and parents it under LetterBox with
                // worldPositionStays false, so it keeps its local layout.
                var log = (GameObject)Resources.Load("WhisperLog");
                var debugLog = Instantiate(log, new Vector3(-540, -60, 0), Quaternion.identity);
                debugLog.transform.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false);
                // Removing "(Clone)" lets later GameObject.Find calls locate the panel by its
                // fixed path instead of creating a second one.
                debugLog.name = debugLog.name.Replace("(Clone)", "");
                if (debugLog.TryGetComponent<DebugWhisperLog>(out debugWhisperLog))
                {
                        debugWhisperLog.Set(answerPromptText, answerText,
                                whisperText, replaceAnswerText,
                                replaceWhisperText, percentage);
                }
            }
            else
            {
                    // 子の"WhisperLog"を取得
                    if (GameObject.Find("uGuiCanvas/Main/LetterBox/WhisperLog").TryGetComponent<DebugWhisperLog>(out debugWhisperLog))
                    {
                            debugWhisperLog.Set(answerPromptText, answerText,
                            whisperText, replaceAnswerText,
                            replaceWhisperText, percentage);
                    }
            }
        }
    }
    /// <summary>
    /// Ten-parameter variant used by CheckAnserComparisonJulius, showing both transcripts with
    /// their scores alongside the answer and the overall percentage.
    /// </summary>
    public void ShowWhisperDebugLog(string whisperText, string replaceWhisperText, int whisperPercentage, string juliusText, string replaceJuliusText, int juliusPercentage, string answerPromptText, string answerText, string replaceAnswerText, int percentage)
    {
            // Shows nothing unless both debug flags are set; otherwise it reuses the panel at the
            // fixed path or creates one as the other overloads do.
            if (PlayData.Instance.isDebugBuild && PlayData.Instance.isDebugWhisperLog)
            {
                    if (GameObject.Find("uGuiCanvas/Main/LetterBox/WhisperLog") == null)
                    {
                            var log = (GameObject)Resources.Load("WhisperLog");
                            var debugLog = Instantiate(log, new Vector3(-540, -60, 0), Quaternion.identity);
                            debugLog.transform.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false);
                            debugLog.name = debugLog.name.Replace("(Clone)", "");
                            if (debugLog.TryGetComponent<DebugWhisperLog>(out debugWhisperLog))
                            {
                                    debugWhisperLog.Set(whisperText, replaceWhisperText, whisperPercentage 
                                            ,juliusText, replaceJuliusText, juliusPercentage,
                                            answerPromptText, answerText,
                                            replaceAnswerText, percentage);
                            }
                    }
                    else
                    {
                            // 子の"WhisperLog"を取得
                            if (GameObject.Find("uGuiCanvas/Main/LetterBox/WhisperLog").TryGetComponent<DebugWhisperLog>(out debugWhisperLog))
                            {
                                    debugWhisperLog.Set(whisperText, replaceWhisperText, whisperPercentage 
                                            ,juliusText, replaceJuliusText, juliusPercentage,
                                            answerPromptText, answerText,
                                            replaceAnswerText, percentage);
                            }
                    }
            }
    }
    /// <summary>
    ///  Whisper判定検証用ログ表示
    /// </summary>
    /// <param name="whisperText"></param>
    /// <param name="replaceWhisperText"></param>
    /// <param name="whisperPercentage"></param>
    /// <param name="answerPromptText"></param>
    /// <param name="answerText"></param>
    /// <param name="replaceAnswerText"></param>
    /// <param name="percentage"></param>
    public void ShowWhisperDebugLog(string whisperText, string replaceWhisperText, int whisperPercentage, string answerPromptText, string answerText, 
            string replaceAnswerText, int percentage)
    {
            // Seven-parameter variant used by CheckAnser, with one transcript and its score.
            if (PlayData.Instance.isDebugBuild && PlayData.Instance.isDebugWhisperLog)
            {
                    if (GameObject.Find("uGuiCanvas/Main/LetterBox/WhisperLog") == null)
                    {
                            var log = (GameObject)Resources.Load("WhisperLog");
                            var debugLog = Instantiate(log, new Vector3(-540, -60, 0), Quaternion.identity);
                            debugLog.transform.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false);
                            // The same renaming step lets later lookups by path find this
                            // instance.
                            debugLog.name = debugLog.name.Replace("(Clone)", "");
                            if (debugLog.TryGetComponent<DebugWhisperLog>(out debugWhisperLog))
                            {
                                    debugWhisperLog.Set(whisperText, replaceWhisperText, whisperPercentage,
                                            answerPromptText, answerText,
                                            replaceAnswerText, percentage);
                            }
                    }
                    else
                    {
                            // 子の"WhisperLog"を取得
                            if (GameObject.Find("uGuiCanvas/Main/LetterBox/WhisperLog").TryGetComponent<DebugWhisperLog>(out debugWhisperLog))
                            {
                                    debugWhisperLog.Set(whisperText, replaceWhisperText, whisperPercentage,
                                            answerPromptText, answerText,
                                            replaceAnswerText, percentage);
                            }
                    }
            }
    }
}
