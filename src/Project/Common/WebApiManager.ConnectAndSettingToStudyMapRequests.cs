/*
 * Sends the client's settings, speaking-training, story and study-map calls to the server as JSON
 * POST requests, and returns each reply to the caller through callbacks. Each endpoint coroutine
 * serializes an anonymous object and then yields the shared Connect. Connect builds the custom
 * header set with CreateHeader and posts it through NetworkHelper. Connect's success callback
 * raises the per-instance request counter, so the Reqcnt header and Reqsig hash of the next
 * request carry the new count; InitReqCnt resets it to zero. Server-side and transport errors go
 * to the caller's error handler, and each endpoint then converts the ApiResult with its response
 * type's ParseResult before calling the caller's result action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using BestHTTP.JSON.LitJson;
using UnityEngine;

namespace Project.Common
{
    public partial class WebApiManager : MonoBehaviour
    {
        /// <summary>
        /// Evaluated on every access with nothing cached, so a change to the connection type in
        /// PlayData takes effect on the very next request.
        /// </summary>
        private static string g_ServerUri
        {
            get
            {
                return SwitchUrl();
            }
        }

        /// <summary>
        /// Maps the current connection type to a base URL with no trailing slash, which the
        /// endpoint methods extend with paths such as /api/setting/load. Staging reads stagingData
        /// instead of a literal. A connection type with no case here leaves the empty string, and
        /// the request URL then becomes only the path.
        /// </summary>
        public static string SwitchUrl()
        {
            string serverUri = "";
            switch (PlayData.Instance.isConnectionType)
            {
                case ConnectionType.Development:
                    serverUri = "https://dev-api.learning-service.example";
                    break;
                case ConnectionType.Staging:
                    serverUri = stagingData;
                    break;
                case ConnectionType.Production:
                    serverUri = "https://api.learning-service.example";
                    break;
                case ConnectionType.Local:
                    serverUri = "http://192.168.8.167:8000";
                    break;
                // Container shares the Development host.
                case ConnectionType.Container:
                    serverUri = "https://dev-api.learning-service.example";
                    break;
                case ConnectionType.DevelopmentOld:
                    serverUri = "https://api.dev.legacy-service.example";
                    break;
                case ConnectionType.StagingOld:
                    serverUri = "https://api2.stg.legacy-service.example";
                    break;
                case ConnectionType.ProductionOld:
                    serverUri = "https://api2.legacy-service.example";
                    break;
            }
            return serverUri;
        }

        /// <summary>
        /// CreateHeader reassigns this from PlayData whenever a request asks for the session
        /// header, so a value set here directly is overwritten by the next such request.
        /// </summary>
        public string sessionId
        {
            get { return m_SessionId; }
            set { m_SessionId = value; }
        }
        /// <summary>
        /// Counts the replies whose body came back through Connect's success callback, and feeds
        /// both the Reqcnt header and the Reqsig hash. Outside code can only read it; only Connect
        /// and InitReqCnt change it.
        /// </summary>
        public int reqCnt
        {
            get { return m_ReqCnt; }
        }
        /// <summary>
        /// After this reset, the next signed request hashes its post data followed by 0.
        /// </summary>
        public void InitReqCnt()
        {
            m_ReqCnt = 0;
        }
        /// <summary>
        /// Value sent in the Spos header. CreateHeader reads it as this.spos because its bool
        /// parameter of the same name hides the field.
        /// </summary>
        int spos = 3;

        /// <summary>
        /// Holds the last signature CreateHeader computed. It keeps its earlier value when a
        /// request goes out with empty post data or with signing turned off.
        /// </summary>
        private string m_ReqSig = "";
        public string reqSig
        {
            get { return m_ReqSig; }
        }
        /// <summary>
        /// Lazy singleton lookup. The cached instance is used if one is set; otherwise an existing
        /// component in the scene is searched for, and only if none is found is a new GameObject
        /// created. DontDestroyOnLoad is applied only to that newly created object, not to one
        /// found in the scene.
        /// </summary>
        public static WebApiManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType(typeof(WebApiManager)) as WebApiManager;
                    if (instance == null)
                    {
                        var go = new GameObject("WebApiManager");
                        DontDestroyOnLoad(go);
                        instance = go.AddComponent<WebApiManager>();
                    }
                }

                return instance;
            }
        }
        //レスポンス待ち処理
        public static IEnumerator WaitForResponse(BaseWebConnector.Request request, float timeout = API_TIME_OUT)
        {
            // With a positive timeout, Send runs as a separate coroutine on the manager, and the
            // loop checks isDone once per frame against a deadline in real time, which
            // Time.timeScale does not affect. For example, a timeout of 10 started at 5.0 s gives
            // a deadline of 15.0 s. Reaching the deadline only ends the wait and does not stop the
            // Send coroutine, so isDone may still be false when this returns.
            if (timeout > 0)
            {
                instance.StartCoroutine(request.Send());
                float timeout_time = Time.realtimeSinceStartup + timeout;
                while (!request.isDone)
                {
                    if (Time.realtimeSinceStartup >= timeout_time)
                    {
                        break;
                    }
                    yield return null;
                }
            }
            else
            {
                // A timeout of zero or less yields Send as a nested coroutine, so the wait lasts
                // until Send finishes, with no limit.
                yield return request.Send();
            }
        }

        /// <summary>
        /// An entry whose key matches but whose action is null falls through to the default
        /// handler, and that default may itself be null. Matching uses Error's equality and hash
        /// code.
        /// </summary>
        public static Action<Error> SelectErrorHandler(Error error,
                                                       Action<Error> defaultHandler,
                                                       Dictionary<Error, Action<Error>> specializedErrorHandlers = null)
        {
            Action<Error> specializedHandler;

            // 特殊なエラーハンドラが存在するならそれを返す
            if (specializedErrorHandlers != null &&
                specializedErrorHandlers.TryGetValue(error, out specializedHandler) &&
                specializedHandler != null)
            {
                return specializedHandler;
            }

            // 存在しない場合は、デフォルトのエラーハンドラを返す
            return defaultHandler;
        }

        /// <summary>
        /// Builds the custom header set for one request. Each of the six headers is added exactly
        /// once per call, with "-" in its place whenever its flag is false or its value is missing,
        /// so the server always receives the full set. Connect calls this before posting, so Reqcnt
        /// and Reqsig use the counter value from before this request's own success increment.
        /// </summary>
        public Dictionary<string, string> CreateHeader(bool protver, bool spos, bool sesid, bool uid, bool inReqcnt, bool inReqsig, bool inDevid, string postData)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            if (protver)
            {
                headers.Add("X-Valtavo-Protver", PlayData.GetVersion().ToString());
            }
            else
            {
                headers.Add("X-Valtavo-Protver", "-");
            }

            if (spos)
            {
                headers.Add("X-Valtavo-Spos", this.spos.ToString());
            }
            else
            {
                headers.Add("X-Valtavo-Spos", "-");
            }

            if (sesid)
            {
                // Side effect: refreshes the sessionId property from PlayData, so it always holds
                // the value sent in the most recent session header.
                sessionId = PlayData.Instance.SessionId;
                if (string.IsNullOrEmpty(sessionId))
                {
                    headers.Add("X-Valtavo-Sesid", "-");
                }
                else
                {
                    headers.Add("X-Valtavo-Sesid", sessionId);
                }
            }
            else
            {
                headers.Add("X-Valtavo-Sesid", "-");
            }
            if (uid)
            {
                // A user ID of 0 counts as no user and is sent as "-".
                if (PlayData.Instance.UserID != 0)
                {
                    headers.Add("X-Valtavo-Uid", PlayData.Instance.UserID.ToString());
                }
                else
                {
                    headers.Add("X-Valtavo-Uid", "-");
                }
            }
            else
            {
                headers.Add("X-Valtavo-Uid", "-");
            }

            if (inReqcnt)
            {
                headers.Add("X-Valtavo-Reqcnt", reqCnt.ToString());
            }
            else
            {
                headers.Add("X-Valtavo-Reqcnt", "-");
            }

            if (inReqsig)
            {
                // Without post data there is nothing to sign, so "-" is sent and m_ReqSig keeps
                // its earlier value.
                if (string.IsNullOrEmpty(postData))
                {
                    headers.Add("X-Valtavo-Reqsig", "-");
                }
                else
                {
                    // The signed text is the post data with the decimal counter appended, encoded
                    // as UTF-8. For example, the body {"use_flg":1} with reqCnt 4 hashes
                    // {"use_flg":1}4, so the same body gives a different signature after each
                    // successful request.
                    string msg = $"{postData}{reqCnt}";
                    m_ReqSig = CreateHash(Encoding.UTF8.GetBytes(msg));
                    headers.Add("X-Valtavo-Reqsig", reqSig);
                }
            }
            else
            {
                headers.Add("X-Valtavo-Reqsig", "-");
            }
            return headers;
        }

        /// <summary>
        /// Every endpoint below follows this pattern. The lambda copies the reply into locals
        /// because a coroutine cannot return a value, the yield waits for Connect to finish, and
        /// only then is the typed response parsed and passed on. After a transport failure Connect
        /// never calls that lambda, so apiResult and apiConnection stay null and ParseResult
        /// receives null.
        /// </summary>
        public IEnumerator SettingDict(int useFlg, Action<SettingDictResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            // All seven header flags are true, so this request carries the session, user, counter
            // and signature headers; use_flg is the only body field.
            yield return Connect(g_ServerUri + "/api/setting/dict", JsonMapper.ToJson(new { use_flg = useFlg }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            SettingDictResponse response = SettingDictResponse.ParseResult(apiResult);
            if (result != null)
            {
                // Runs whether the call succeeded or not, so the caller must handle a response
                // built from a null or error result.
                result(response, apiConnection);
            }
        }

        public IEnumerator SettingLoad(Action<SettingLoadResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            // Sends an empty JSON object. Because that is still non-empty text, a Reqsig signature
            // is computed over it.
            yield return Connect(g_ServerUri + "/api/setting/load", JsonMapper.ToJson(new { }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            SettingLoadResponse response = SettingLoadResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator SettingMic(int acceptanceFlg, Action<SettingMicResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            // The body key acceptance_flg is shared with SettingPush, SettingUpdateMicUpdate and
            // SettingVoice, so only the path tells the server which switch is being changed.
            yield return Connect(g_ServerUri + "/api/setting/update_micboost", JsonMapper.ToJson(new { acceptance_flg = acceptanceFlg }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            SettingMicResponse response = SettingMicResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator SettingPush(int acceptanceFlg, Action<SettingPushResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(g_ServerUri + "/api/setting/push", JsonMapper.ToJson(new { acceptance_flg = acceptanceFlg }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            SettingPushResponse response = SettingPushResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator FavoriteCharacterUpdate(int favoriteCharacter, Action<SettingUpdateFavoriteCharacterResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            // The favorite character number goes under favorite_character, and the reply is parsed
            // into SettingUpdateFavoriteCharacterResponse.
            yield return Connect(g_ServerUri + "/api/setting/update_favorite_character", JsonMapper.ToJson(new { favorite_character = favoriteCharacter }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            SettingUpdateFavoriteCharacterResponse response = SettingUpdateFavoriteCharacterResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator SettingUpdateMicUpdate(int acceptanceFlg, Action<SettingUpdateMicUpdateResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(g_ServerUri + "/api/setting/update_mic_update", JsonMapper.ToJson(new { acceptance_flg = acceptanceFlg }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            SettingUpdateMicUpdateResponse response = SettingUpdateMicUpdateResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }


        public IEnumerator SettingVoice(int acceptanceFlg, Action<SettingVoiceResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            // The path is update_auto_recognize, but the body has the same acceptance_flg shape as
            // the other switches.
            yield return Connect(g_ServerUri + "/api/setting/update_auto_recognize", JsonMapper.ToJson(new { acceptance_flg = acceptanceFlg }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            SettingVoiceResponse response = SettingVoiceResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator SettingUpdateWhisper(int whisperFlag, Action<SettingUpdateWhisperResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            // Uses the body key whisper_flag, unlike the acceptance_flg switches above.
            yield return Connect(g_ServerUri + "/api/setting/update_whisper", JsonMapper.ToJson(new { whisper_flag = whisperFlag }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            SettingUpdateWhisperResponse response = SettingUpdateWhisperResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator SpkngTrEnd(SpkngTrEndRequest request, Action<SpkngTrEndResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            // play_game_id is read from PlayData rather than from the request, so PlayGameId must
            // hold the current play before this is called. The remaining fields are copied from
            // the request under snake_case keys, and the lists are serialized by LitJson as JSON
            // arrays.
            yield return Connect(g_ServerUri + "/api/spkng_tr/end", JsonMapper.ToJson(new
            {
                play_game_id = PlayData.Instance.PlayGameId,
                rsc = request.rsc,
                lpt = request.lpt,
                skip_part = request.skipPart,
                pronunciation = request.pronunciation,
                impression = request.impression,
                fluency = request.fluency,
                talk_score = request.talkScore,
                phoneme_list = request.phonemeList,
                error_list = request.errorList
            }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            SpkngTrEndResponse response = SpkngTrEndResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator SpkngTrPlacelist(int inGenre, Action<SpkngTrPlacelistResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            // in_genre is the only body field.
            yield return Connect(g_ServerUri + "/api/spkng_tr/place_list", JsonMapper.ToJson(new { in_genre = inGenre }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            SpkngTrPlacelistResponse response = SpkngTrPlacelistResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator SpkngTrRetire(RetireRequest spkngTrRetire, Action<SpkngTrRetireResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            // Takes the same RetireRequest as StoryRetire, but this path also sends rsc, which
            // StoryRetire leaves out.
            yield return Connect(g_ServerUri + "/api/spkng_tr/retire", JsonMapper.ToJson(new
            {
                id = spkngTrRetire.id,
                rsc = spkngTrRetire.rsc,
                lpt = spkngTrRetire.lpt,
                retire_part = spkngTrRetire.retirePart,
                failed_list = spkngTrRetire.failedList
            }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            SpkngTrRetireResponse response = SpkngTrRetireResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator SpkngTrStart(int questId, int mode, Action<SpkngTrStartResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            // mode is written as a shorthand member, so its JSON key is the lowercase name mode,
            // sent alongside quest_id.
            yield return Connect(g_ServerUri + "/api/spkng_tr/start", JsonMapper.ToJson(new { quest_id = questId, mode }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            SpkngTrStartResponse response = SpkngTrStartResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator SpkngTrTopiclist(int placeId, int mode, Action<SpkngTrTopiclistResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(g_ServerUri + "/api/spkng_tr/topic_list", JsonMapper.ToJson(new { place_id = placeId, mode }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            SpkngTrTopiclistResponse response = SpkngTrTopiclistResponse.ParseResult(apiResult);

            // A reply marked successful that still fails to parse into a topic list shows the
            // generic unknown-error popup, and waits for it before the caller receives the null
            // response. Replies that are missing or not marked successful skip this popup.
            if (apiResult != null && apiResult.isSuccess && response == null)
            {
                yield return ShowErrorPopup(ERROR_UNKNOWN, "", null);
            }

            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator StoryCharList(Action<StoryCharListResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            // Sends an empty JSON object, so the request differs from the other empty-body calls
            // only in its path.
            yield return Connect(g_ServerUri + "/api/story/char_list", JsonMapper.ToJson(new { }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            StoryCharListResponse response = StoryCharListResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator StoryEnd(StoryEndRequest request, Action<StoryEndResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            // id and lpt come from the game currently held in PlayData, not from the request.
            // lptMode is cast to int so the JSON carries a number.
            yield return Connect(g_ServerUri + "/api/story/end", JsonMapper.ToJson(new
            {
                id = PlayData.Instance.PlayGameInfo.smallItem.id,
                lpt = (int)PlayData.Instance.PlayGameInfo.lptMode,
                skip_part = request.skipPart,
                pronunciation = request.pronunciation,
                impression = request.impression,
                fluency = request.fluency,
                talk_score = request.talkScore,
                phoneme_list = request.phonemeList,
                error_list = request.errorList
            }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            StoryEndResponse response = StoryEndResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator StoryEpisodelist(int character, Action<StoryEpisodelistResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            // character is a shorthand member, so its JSON key is character.
            yield return Connect(g_ServerUri + "/api/story/episode_list", JsonMapper.ToJson(new { character }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            StoryEpisodelistResponse response = StoryEpisodelistResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator StoryRetire(RetireRequest storyRetire, Action<StoryRetireResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            // Same RetireRequest shape as SpkngTrRetire, without rsc.
            yield return Connect(g_ServerUri + "/api/story/retire", JsonMapper.ToJson(new
            {
                id = storyRetire.id,
                lpt = storyRetire.lpt,
                retire_part = storyRetire.retirePart,
                failed_list = storyRetire.failedList
            }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            StoryRetireResponse response = StoryRetireResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator StoryScenelist(int episodeId, Action<StoryScenelistResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(g_ServerUri + "/api/story/scene_list", JsonMapper.ToJson(new { episode_id = episodeId }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            StoryScenelistResponse response = StoryScenelistResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator StoryStart(int storyId, Action<StoryStartResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            // story_id is the only body field.
            yield return Connect(g_ServerUri + "/api/story/start", JsonMapper.ToJson(new { story_id = storyId }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            StoryStartResponse response = StoryStartResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator StudyMapMajor(Action<StudyMapMajorResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            // Sends an empty body. StudyMapMedium sends contents_id, and StudyMapSmall sends
            // contents_id together with sub_contents_id.
            yield return Connect(g_ServerUri + "/api/studymap/major", JsonMapper.ToJson(new { }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            StudyMapMajorResponse response = StudyMapMajorResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator StudyMapMedium(int contentsId, Action<StudyMapMediumResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(g_ServerUri + "/api/studymap/medium", JsonMapper.ToJson(new { contents_id = contentsId }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            StudyMapMediumResponse response = StudyMapMediumResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator StudyMapSmall(int contentsId, int subContentsId, Action<StudyMapSmallResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(g_ServerUri + "/api/studymap/small", JsonMapper.ToJson(new { contents_id = contentsId, sub_contents_id = subContentsId }), true, true, true, true, true, true, true, (ret, apiRet) =>
            {
                apiResult = ret;
                apiConnection = apiRet;
            }, new ErrorHandler(errorHandler, false));
            StudyMapSmallResponse response = StudyMapSmallResponse.ParseResult(apiResult);
            if (result != null)
            {
                result(response, apiConnection);
            }
        }

        public IEnumerator Connect(string url, string postData, bool protver, bool spos, bool sesid, bool uid, bool inReqcnt, bool inReqsig, bool inDevid, Action<ApiResult, ApiConnection> result, Action<Error> errorHandler = null)
        {
            // Convenience overload that wraps a plain error action in an ErrorHandler with true as
            // its second argument, while the endpoint methods above build theirs with false.
            yield return Connect(url, postData, protver, spos, sesid, uid, inReqcnt, inReqsig, inDevid, result, new ErrorHandler(errorHandler, true));
        }

        public IEnumerator Connect(string url, string inPostData, bool protver, bool spos, bool sesid, bool uid, bool inReqcnt, bool inReqsig, bool inDevid, Action<ApiResult, ApiConnection> result, ErrorHandler errorHandler)
        {
            string postData = inPostData;
            // Headers, including the signature, are built once before posting. The same postData
            // string is both sent and copied into the ApiConnection records, so the bytes callers
            // see match the bytes that were hashed.
            Dictionary<string, string> headers = CreateHeader(protver, spos, sesid, uid, inReqcnt, inReqsig, inDevid, postData);
            yield return NetworkHelper.PostRequest(url, postData, (IResult r) =>
            {
                //リクエスト成功カウンター
                m_ReqCnt++;
                // The counter above rises for every body that arrives, including replies that
                // carry a server error, and it rises before parsing. For example, after three such
                // replies the next signed request appends 3.
                string body = r.GetBody();

                ApiResult apiResult = ParseResult(body);
                // On success, the record holds the response headers from r, not the request
                // headers; the error path below records the URL and the request headers instead.
                ApiConnection apiConnection = new ApiConnection() { headers = r.GetHeader(), postData = Encoding.UTF8.GetBytes(postData) };
                // A reply carrying a server error code goes to the error handler, where callers read the code.
                if (apiResult.error != null && errorHandler != null && errorHandler.errorHandler != null)
                {
                    errorHandler.errorHandler(apiResult.error);
                }

                if (result != null)
                {
                    // Runs after any server error has already gone to the handler, so callers
                    // receive the ApiResult even when it carries an error.
                    result(apiResult, apiConnection);
                }
            }, new NetworkOption
            {
                headers = headers,
                errorHandler = (IError e) =>
                {
                    // Every transport failure is logged with its status, body and request data,
                    // whether or not a handler exists; the result action is not called on this
                    // path.
                    Debug.Log($"通信エラー ステータスコード{e.GetStatusCode()} Body内容:{e.GetErrorBody()} Requestデータ:{postData}");
                    if (errorHandler != null && errorHandler.errorHandler != null)
                    {
                        // The HTTP error is given the failing URL and a record of the request
                        // headers and body, so a handler can report or inspect the exact request.
                        var error = Error.CreateHttpError(e.GetStatusCode(), e.GetErrorBody());
                        error.failureApi = url;
                        error.apiConnection = new ApiConnection() { url = url, headers = headers, postData = Encoding.UTF8.GetBytes(postData) };
                        errorHandler.errorHandler.Invoke(error);
                    }
                }
            });
        }
    }
}
