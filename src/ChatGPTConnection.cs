/*
 * Runs one chat session against an Azure OpenAI chat-completions deployment. The constructor
 * decrypts the API key, loads optional content-filter replies and sets the model deployment name.
 * Each RequestAsync call appends the user's message, posts the whole history and appends the
 * reply. When a reply contains lastQuestion, the first system prompt is swapped for the second and
 * part becomes 1, after which logitBias is sent as well. User messages are counted, and the reply
 * that brings the count to maxCount is flagged and closed with a thanks line. Overlapping calls
 * would share the history list and the counters.
 */
using System.Collections.Generic;
using System.Text;
using Cysharp.Threading.Tasks;
using System;
using Project.Common;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Serialization;
using System.Linq;
using ToolSystem;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;

public class ChatGPTConnection : MonoBehaviour
{
    private readonly string _encryptedApiKey = "";
    private string _apiKey = "";
    /// <summary>
    /// Retries after the first attempt: retryCount goes 0, 1, 2 on failures and the loop repeats
    /// while it is at most 2, so a third failure (retryCount 3) ends the loop, making three
    /// attempts in all.
    /// </summary>
    private readonly int MAX_RETRIES = 2;
    /// <summary>
    /// Request timeout in seconds, applied to each attempt.
    /// </summary>
    private readonly int TIME_OUT = 10;
    /// <summary>
    /// Shared across calls; it is reset to 0 after any attempt that gets past the catch.
    /// </summary>
    private int retryCount = 0;
    private ChatGPTMessageModel firstPromptMessage; //最初の指示のメッセージ
    public string lastQuestion; //最後の質問(指示変更にかかわる)
    private ChatGPTMessageModel secondPromptMessage; //最後の指示のメッセージ
    /// <summary>
    /// The full history is sent with every request; index 0 holds the system prompt, which
    /// setSecondPrompt replaces.
    /// </summary>
    readonly List<ChatGPTMessageModel> _messageList = new List<ChatGPTMessageModel>(); //チャットの履歴
    /// <summary>
    /// Number of user messages at which the conversation is treated as finished.
    /// </summary>
    public int maxCount;//認識回数
    public Dictionary<int, int> logitBias;

    string _model = "";
    /// <summary>
    /// 0 until a reply contains lastQuestion, then 1; logitBias is sent only in part 1.
    /// </summary>
    public int part = 0;
    public float _temperature;
    private int _count;
    private ContentsFilterMessage _contentsFilterMessage;

    public ChatGPTConnection(string first_prompt, string second_prompt, string last_question, Dictionary<int, int> logit_bias, int max_count, float temperature, string model = "")
    {
        // The Azure variant of the encrypted key is read from the login response held in PlayData.
        _encryptedApiKey = GetResponse( true);
        firstPromptMessage = new ChatGPTMessageModel { role = "system", content = first_prompt };
        secondPromptMessage = new ChatGPTMessageModel { role = "system", content = second_prompt };
        _messageList.Add(firstPromptMessage);
        lastQuestion = last_question;
        maxCount = max_count;
        logitBias = logit_bias;
        _temperature = temperature;

        //APIのデコード
        DataManager dataManager = DataManager.Instance;
        var jsonData = dataManager.GetChatGPTAESKey(true);
        // The AES key JSON from DataManager supplies key and iv as plain strings.
        AESKey msg = JsonUtility.FromJson<AESKey>(jsonData.ToString());
        TextAsset contentsFilter = dataManager.GeAzureContentsFilter();
        if (contentsFilter != null)
        {
            // Optional: without this asset, content-filter refusals get an empty reply text.
            _contentsFilterMessage = JsonConvert.DeserializeObject<ContentsFilterMessage>(contentsFilter.ToString());
        }
        string sKey = msg.key;
        string sIv = msg.iv;
        // The key and IV strings are used as their UTF-8 bytes, so they must come to a 16, 24 or
        // 32-byte key and a 16-byte IV, or decryption throws.
        byte[] key = Encoding.UTF8.GetBytes(sKey);
        byte[] iv = Encoding.UTF8.GetBytes(sIv);
        _apiKey = AES.MyDecrypt(_encryptedApiKey, key, iv);
        //モデルの取得
        TextAsset dbJson = DataManager.Instance.GetCommonTextAsset("llm_param");
        if (!string.IsNullOrEmpty(model))
        {
            _model = model;
        }
        else if (dbJson != null)
        {
            Dictionary<string, string> modelMap = JsonConvert.DeserializeObject<Dictionary<string, string>>(dbJson.ToString());
            _model = modelMap.ContainsKey("model") ? modelMap["model"] : "gpt-3.5-turbo";
            Debug.Log($"モデル確認:{(modelMap.ContainsKey("model") ? true : false)}  設定:{_model}");
        }
        else
        {
            _model = "gpt-3.5-turbo"; // デフォルトモデル
        }
		
		_model = "study-assist-gpt-4.1-mini";

        _count = 0;

        Debug.Log("モデル:"+_model);
    }

    [Serializable]
    public class ChatGPTMessageModel
    {
        public string role; //ロール　ユーザーか増えるくんか取得できる
        public string content; //メッセージ名
    }

    [Serializable]
    public class ChatGPTCompletionRequestModel
    {
        public string model; //使っているAIモデル
        public List<ChatGPTMessageModel> messages; //メッセージ郡
        public float temperature;
        public Dictionary<int, int> logit_bias;
    }

    [Serializable]
    public class ChatGPTResponseModel
    {
        public string id; //ID
        public string @object; //Type
        public int created; //generated Time
        public Choice[] choices; //chatの返答郡
        public Usage usage; //該当リクエストのトークン消費量

        [Serializable]
        public class Choice
        {
            public int index;
            public string finish_reason; //GPTの返答理由
            public ChatGPTMessageModel message; //chatの返答
        }

        [Serializable]
        public class Usage
        {
            public int prompt_tokens; //リクエスト分のトークン消費量
            public int completion_tokens; //返答分のトークン消費量
            public int total_tokens; //合計トークン消費量
        }
    }

    /// <summary>
    /// 返答メッセージclass改
    /// </summary>
    [Serializable]
    public class ChatGPTReturnResponseModel
    {
        public string text;
        /// <summary>
        /// True on the reply that brings the user-message count to maxCount and so ends the
        /// conversation.
        /// </summary>
        public bool isCheck;
        /// <summary>
        /// Stays -1 unless the reply content was a JSON object carrying an emotion field.
        /// </summary>
        public int emotion = -1;
    }
    

    [Serializable]
    public class ContentsFilterMessage
    {
        public List<string> error_messages;
    }
    [Serializable]
    public class AESKey
    {
        public string key;
        public string iv;
    }
    public async UniTask<ChatGPTReturnResponseModel> RequestAsync(string userMessage = null)
    {
        var url = $"https://assistant-openai.example/openai/deployments/{_model}/chat/completions?api-version=2025-01-01-preview";

        Debug.LogWarning("API:" + url);

        // A null message resends the history as it stands, without counting a turn.
        if (userMessage != null)
        {
            _count++;
            _messageList.Add(new ChatGPTMessageModel { role = "user", content = userMessage });
        }

        var headers = new Dictionary<string, string>();
        headers.Add("Authorization", $"Bearer {_apiKey}");
        headers.Add("Content-type", "application/json");
        headers.Add("X-Slack-No-Retry", "1");

        //分岐
        ChatGPTCompletionRequestModel requestModel = default(ChatGPTCompletionRequestModel);
        if (part == 0)
        {
            requestModel = new ChatGPTCompletionRequestModel
            {
                model = _model,
                messages = _messageList,
                temperature = _temperature
            };
        }
        else if (part == 1)
        {
            // From part 1 on, the logit bias map is sent with each request.
            requestModel = new ChatGPTCompletionRequestModel
            {
                model = _model,
                messages = _messageList,
                temperature = _temperature,
                logit_bias = logitBias
            };
        }

        // JsonUtility does not serialize Dictionary fields, so logit_bias is added to this JSON
        // when it holds entries.
        var json = JsonUtility.ToJson(requestModel);
        if (requestModel?.logit_bias?.Count > 0)
        {
            // Inserted before the final closing brace, so {"model":"m",…} becomes
            // {"model":"m",…,"logit_bias":{"12":5}}; JsonConvert writes the int keys as strings.
            json = json.Insert(json.Length - 1, ",\"logit_bias\":" + JsonConvert.SerializeObject(requestModel.logit_bias));
        }
        Debug.Log("自分: "+ userMessage);
        // Each pass builds a fresh UnityWebRequest, since one cannot be sent twice.
        do
        {
            using (var request = new UnityWebRequest(url, "POST"))
            {
                //headerの付与
                request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
                request.downloadHandler = new DownloadHandlerBuffer();

                foreach (var header in headers)
                {
                    request.SetRequestHeader(header.Key, header.Value);
                }
                request.timeout = TIME_OUT;

                bool bContentFilter = false;
                try
                {
                    // With UniTask, awaiting a failed request throws instead of returning, so
                    // network errors and HTTP error statuses both arrive in the catch.
                    await request.SendWebRequest();
                }
                catch (System.Exception e)
                {
                    Debug.Log(e.Message);
                    // A content-filter refusal is recognised by its error code inside the
                    // exception text; any other failure counts a retry and jumps to the loop
                    // condition.
                    if (e.Message.Contains("\"error\"") && e.Message.Contains("\"code\":\"content_filter\""))
                    {
                        bContentFilter = true;
                    }
                    else
                    {
                        retryCount++;
                        continue;
                    }
                }
                // Reached on success or on a content-filter refusal; the counter is reset so the
                // next call starts from zero.
                retryCount = 0;

                var response = request.downloadHandler.text;
                Debug.Log(response);

                if (bContentFilter)
                {
                    Debug.Log("禁止語句を発言");
                    // Drops the last history entry, the refused user message, so it is not resent
                    // on later calls.
                    _messageList.RemoveAt(_messageList.Count - 1);
                    List<string> errorMessages = new List<string>();
                    var index = 0;
                    if (_contentsFilterMessage != null)
                    {
                        errorMessages = _contentsFilterMessage.error_messages;
                        // Random.Range with ints excludes the upper bound, so the index runs from
                        // 0 to Count-1; with an empty list it returns 0, which the fallback below
                        // then handles.
                        index = UnityEngine.Random.Range(0, errorMessages?.Count ?? 0);
                    }
                    if (errorMessages == null || errorMessages.Count == 0)
                    {
                        // With no configured messages, the reply text is an empty string.
                        errorMessages = new List<string> { "" };
                        index = 0;
                    }
                    Debug.Log($"ChatGPT: {errorMessages[index]}");
                    isChangePrompt(errorMessages[index]);
                    bool isCheck = isCheckFinish(errorMessages[index]);
                    string strRes = getResponseText(isCheck, errorMessages[index]);
                    return new ChatGPTReturnResponseModel { text = strRes, isCheck = isCheck };
                }
                else
                {
                    // The test looks for the escaped form because the model's content is itself
                    // JSON, so its quotes appear backslash-escaped inside the outer response.
                    if (response.Contains("\\\"emotion\\\":") == true)
                    {
                        //エンタメのほう
                        var res = JsonUtility.FromJson<ChatGPTResponseModel>(response);
                        Debug.Log($"ChatGPT: {res.choices[0].message.content}");
                        // The content must parse as a JSON object with emotion and text fields,
                        // and emotion must be an integer, or this branch throws.
                        JObject json2 = JObject.Parse(res.choices[0].message.content);
                        string strEmo = json2["emotion"].ToString();
                        string strtXt = json2["text"].ToString();
                        // The full JSON content goes into the history, while only the text field
                        // is checked for lastQuestion and returned.
                        _messageList.Add(new ChatGPTMessageModel { role = res.choices[0].message.role, content = res.choices[0].message.content });
                        isChangePrompt(strtXt);
                        bool isCheck = isCheckFinish(strtXt);
                        string strRes = getResponseText(isCheck, strtXt);
                        Debug.Log("レスポンス:" + strRes);
                        return new ChatGPTReturnResponseModel { text = strRes, isCheck = isCheck, emotion = int.Parse(strEmo) };
                    }
                    else
                    {
                        //学習アプリ
                        var res = JsonUtility.FromJson<ChatGPTResponseModel>(response);
                        Debug.Log($"ChatGPT: {res.choices[0].message.content}");
                        _messageList.Add(res.choices[0].message);
                        isChangePrompt(res.choices[0].message.content);
                        bool isCheck = isCheckFinish(res.choices[0].message.content);
                        string strRes = getResponseText(isCheck, res.choices[0].message.content);
                        return new ChatGPTReturnResponseModel { text = strRes, isCheck = isCheck };
                    }
                }
            }
        } while (retryCount <= MAX_RETRIES);
        {
            // Reached only after the retry limit; the thrown exception carries no message.
            Debug.LogError("Maximum retries reached.");
            throw new Exception();
        }
    }

    /// <summary>
    /// True only when the count of user messages equals maxCount exactly: with maxCount 5 it is
    /// true on the fifth message and false again from the sixth.
    /// </summary>
    private bool isCheckFinish(string currentMessage)
    {
        if (_count == maxCount)
        {
            return true;
        }
        return false;
    }

    private string getResponseText(bool isCheck, string text) //終了メッセージを出力する用の関数
    {
        if (isCheck)
        {
            // When the user's last message asked a question and the reply also asks one, the reply
            // is cut after its last '.' or '!' before the thanks line is added. For example, "Good
            // job! Any more?" keeps "Good job!". If the user asked nothing, only the thanks line
            // is returned.
            if (_messageList.Last(item => item.role == "user").content.Contains("?"))
            {
                if (text.Contains("?"))
                {
                    int i = 0;
                    if (text.LastIndexOf(".") > text.LastIndexOf("!"))
                    {
                        i = text.LastIndexOf(".");
                    }
                    else
                    {
                        i = text.LastIndexOf("!");
                    }
                    text = text.Substring(0, i + 1);
                }
                return text + " Thank you for chatting with me!";
            }
            else
            {
                return "Thank you for chatting with me!";
            }
        }
        return text;
    }

    public void setSecondPrompt()
    {
        // Replaces the system prompt at index 0; calling it again puts the same message back, so
        // repeats leave the list unchanged.
        _messageList.RemoveAt(0);
        _messageList.Insert(0, secondPromptMessage);
    }

    private void isChangePrompt(string currentMessage)
    {
        // This check also runs on content-filter replies, and an empty lastQuestion would match
        // every reply.
        if (currentMessage.Contains(lastQuestion))
        {
            setSecondPrompt();
            part = 1;
        }
    }
  
    /// <summary>
    /// true picks the Azure OpenAI key field of the login response, false picks the other encrypted
    /// key.
    /// </summary>
    public string GetResponse(bool isAzure)
    {
        if (isAzure)
        {
            return PlayData.Instance.accountLoginResponseData.encryptedAzureOpenApiKey;
        }
        return PlayData.Instance.accountLoginResponseData.encryptedApiKey;
    }
}
