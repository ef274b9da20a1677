/*
 * Wraps a set of server endpoints for profile, quest, record, roleplay and Say It calls, each as a
 * coroutine on the partial WebApiManager. Every method puts its arguments in order into an object
 * array and turns that array into a JSON array with LitJson's JsonMapper. It then yields on the
 * shared Connect coroutine, using a URL made from g_ServerUri plus a fixed path. Connect's
 * callback writes the ApiResult and ApiConnection into locals that the lambda captures; once
 * Connect is done, the matching response type's ParseResult builds a typed response, which goes to
 * the caller's result callback along with the connection. The optional error callback is wrapped
 * in an ErrorHandler for Connect, and RoleplayTopicList alone adds a step between parsing and the
 * callback.
 */
using System.Collections;
using UnityEngine;
using BestHTTP.JSON.LitJson;
using BestHTTP;
using System;
using Cysharp.Threading.Tasks;

namespace Project.Common
{
    public partial class WebApiManager : MonoBehaviour
    {
        /// <summary>
        /// Sends the new name as the only element of a JSON array, so "Alice" goes out as
        /// ["Alice"]. As with every method here, nothing is sent until the returned enumerator is
        /// iterated, for example by StartCoroutine or by yielding it from another coroutine.
        /// Calling the method and dropping the result does no work at all.
        /// </summary>
        public IEnumerator ProfileChangeName(string name, Action<ProfileChangeNameResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            // Once serialized, the values carry no names, so an element's position is the only
            // thing that identifies it. Adding, removing or reordering entries in this array
            // changes what each slot of the request means.
            var requestBody = new object[]
            {
                name,
            };

            // These are declared before Connect so the lambda below can capture them. They keep
            // their null defaults unless Connect invokes that lambda.
            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            // Yielding here pauses this coroutine until the Connect coroutine is finished, so the
            // parse below never reads a result from a request still in progress. All methods in
            // this file pass the same seven true flags, so a change to Connect's parameter list
            // touches all of them in the same way.
            yield return Connect(
                g_ServerUri + "/api/profile/changename",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    // This runs inside Connect. A coroutine cannot return a value, so writing into
                    // the captured locals is the only way the result and connection get out of
                    // Connect.
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            // apiResult stays null if Connect ends without invoking its callback, so ParseResult must
            // accept null here. The caller's result callback runs regardless of whether
            // errorHandler has already been invoked.
            var response = ProfileChangeNameResponse.ParseResult(apiResult);
            // The null-conditional call lets a caller pass no result callback and still send the
            // request only for its effect on the server.
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Same flow as ProfileChangeName, with the password as the only element of a one-element
        /// array posted to the regpass path.
        /// </summary>
        public IEnumerator ProfileRegPass(string password, Action<ProfileRegPassResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            // This method does nothing to the password before it is serialized, so the request
            // body holds the string exactly as the caller gave it.
            var requestBody = new object[]
            {
                password,
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/profile/regpass",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            // The parser type is tied to this endpoint. When copying this pattern for a new call,
            // change the path string and the response type together, or one endpoint's reply will
            // be parsed with another endpoint's parser.
            var response = ProfileRegPassResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Takes no arguments, so the body serializes to the empty JSON array "[]" rather than to
        /// an empty string or no body.
        /// </summary>
        public IEnumerator ProfileView(Action<ProfileViewResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            // The array stays in place even with no elements, so this endpoint still gets an
            // array-shaped body like the others.
            var requestBody = new object[]
            {
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/profile/view",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            // ProfileViewResponse is built only after Connect has finished, from whatever the
            // callback above stored.
            var response = ProfileViewResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Reports a finished quest. Two of its values come from the PlayData singleton, not from
        /// the request. PlayData.Instance and its PlayGameInfo must be non-null when this runs;
        /// otherwise a NullReferenceException is thrown while the body is built, and no request is
        /// sent.
        /// </summary>
        public IEnumerator QuestEnd(QuestEndRequest request, Action<QuestEndResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            // Nine elements in fixed order: game id, mode, skipPart, pronunciation, impression,
            // fluency, talkScore, phonemeList, errorList. The cast makes the mode serialize as a
            // plain int; for example, a member whose underlying value is 2 appears as 2 in the
            // second slot.
            var requestBody = new object[]
            {
                PlayData.Instance.PlayGameId,
                (int)PlayData.Instance.PlayGameInfo.lptMode,
                request.skipPart, request.pronunciation, request.impression, request.fluency, request.talkScore,
                request.phonemeList,
                request.errorList
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/quest/end",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            // QuestEndResponse parses whatever Connect stored, following the same rules as the
            // other endpoints.
            var response = QuestEndResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// inGenre goes out as a bare number, so genre 3 produces the body [3]. No range check is
        /// done here.
        /// </summary>
        public IEnumerator QuestPlacelist(int inGenre, Action<QuestPlacelistResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            // A trailing comma in an array initializer is legal C# and adds no element; this array
            // still has exactly one entry.
            var requestBody = new object[]
            {
                inGenre,
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/quest/place_list",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = QuestPlacelistResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Shares RetireRequest and its four-slot layout (id, lpt, retirePart, failedList) with
        /// RoleplayRetire and SayItRetire. Only the path and the response type differ, so a change
        /// to RetireRequest's fields affects all three calls.
        /// </summary>
        public IEnumerator QuestRetire(RetireRequest questRetire, Action<QuestRetireResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            // If questRetire is null, a NullReferenceException is thrown while this array is
            // built, before Connect is reached and before any request is made.
            var requestBody = new object[]
            {
                questRetire.id, questRetire.lpt, questRetire.retirePart, questRetire.failedList
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/quest/retire",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = QuestRetireResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Starts a quest with the body [inQuestID]; for example, quest 12 sends [12]. This method
        /// does not write PlayData, but QuestEnd reads the game id and mode from it, so those
        /// values must be set before QuestEnd runs.
        /// </summary>
        public IEnumerator QuestStart(int inQuestID, Action<QuestStartResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            // Only the quest id is sent. The mode that QuestEnd later reports is not part of this
            // request.
            var requestBody = new object[]
            {
                inQuestID,
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/quest/start",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = QuestStartResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Sends the place id as the single element, so place 4 produces [4], then parses the reply
        /// as QuestTopiclistResponse.
        /// </summary>
        public IEnumerator QuestTopiclist(int inPlace, Action<QuestTopiclistResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            var requestBody = new object[]
            {
                inPlace,
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/quest/topic_list",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = QuestTopiclistResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// A fetch with no arguments that sends "[]"; it has the same structure as ProfileView
        /// apart from the path and parser.
        /// </summary>
        public IEnumerator RecordGrade(Action<RecordGradeResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            // The empty initializer produces a zero-length array, which JsonMapper writes as "[]".
            var requestBody = new object[]
            {
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/record/grade",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = RecordGradeResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// inDaysAgo is sent unchanged as the only element, so 7 goes out as [7]. Nothing here
        /// checks its range, so zero or negative values reach the server as given.
        /// </summary>
        public IEnumerator RecordHistory(int inDaysAgo, Action<RecordHistoryResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            // The value is boxed into the object array, and the serializer writes it as a JSON
            // number.
            var requestBody = new object[]
            {
                inDaysAgo,
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/record/history",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = RecordHistoryResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Category list fetch with an empty body. The response type is spelled with a lowercase
        /// "list" (RoleplayCategorylistResponse), unlike the method name, which matters when
        /// searching for its parser.
        /// </summary>
        public IEnumerator RoleplayCategoryList(Action<RoleplayCategorylistResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            var requestBody = new object[]
            {
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/roleplay/cate_list",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = RoleplayCategorylistResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Uses the same nine-slot layout as QuestEnd, but the id and lpt come from the request
        /// object instead of PlayData. This call therefore reads no singleton state, and a null
        /// request throws while the body is built.
        /// </summary>
        public IEnumerator RoleplayEnd(RoleplayEndRequest request, Action<RoleplayEndResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            // lpt is passed without a cast, so it serializes according to its declared type.
            // QuestEnd, by contrast, converts its mode to int explicitly.
            var requestBody = new object[]
            {
                request.rolePlayId,
                request.lpt,
                request.skipPart, request.pronunciation, request.impression, request.fluency, request.talkScore,
                request.phonemeList,
                request.errorList
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/roleplay/end",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = RoleplayEndResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Same layout as QuestRetire but posted to the roleplay retire path. A null roleplayRetire
        /// throws while the array is built, before any request is made.
        /// </summary>
        public IEnumerator RoleplayRetire(RetireRequest roleplayRetire, Action<RoleplayRetireResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            var requestBody = new object[]
            {
                roleplayRetire.id, roleplayRetire.lpt, roleplayRetire.retirePart, roleplayRetire.failedList
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/roleplay/retire",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = RoleplayRetireResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Sends [roleplayId]; roleplay 3 goes out as [3].
        /// </summary>
        public IEnumerator RoleplayStart(int roleplayId, Action<RoleplayStartResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            var requestBody = new object[]
            {
                roleplayId,
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/roleplay/start",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = RoleplayStartResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Takes a category id and sends [categoryId]. RoleplayTopicList takes a sub-category id in
        /// the same single-slot form.
        /// </summary>
        public IEnumerator RoleplaySubCategoryList(int categoryId, Action<RoleplaySubCategorylistResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            var requestBody = new object[]
            {
                categoryId,
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/roleplay/subcate_list",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = RoleplaySubCategorylistResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Sends [subCategoryId] and, unlike its siblings, checks the parsed result before calling
        /// back.
        /// </summary>
        public IEnumerator RoleplayTopicList(int subCategoryId, Action<RoleplayTopiclistResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            var requestBody = new object[]
            {
                subCategoryId,
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/roleplay/topic_list",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = RoleplayTopiclistResponse.ParseResult(apiResult);
            // Only this call checks for a reply that was marked successful but could not be
            // parsed. A null apiResult or a failed result skips the popup, because the ErrorHandler
            // passed to Connect is left to deal with those cases.
            if (apiResult?.isSuccess == true && response == null)
            {
                // ShowErrorPopup is yielded, so this coroutine waits for the popup coroutine to
                // finish before the caller hears anything.
                yield return ShowErrorPopup(ERROR_UNKNOWN);
            }
            // Runs after any popup, so the caller gets the popup first and then the same response,
            // null included, that triggered it.
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Packs eight elements: packId, qcr, the answers, pronunciation, impression, fluency,
        /// phonemeList and errorList. Unlike QuestEnd and RoleplayEnd, it has no skipPart, lpt or
        /// talkScore slot, so the positions of the shared score fields are different here.
        /// </summary>
        public IEnumerator SayItEnd(SayItEndRequest request, Action<SayItEndResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            // answerList goes through ToArray before serialization and appears as a nested JSON
            // array in the third slot. A null answerList throws here, and no request is sent.
            var requestBody = new object[]
            {
                request.packId,
                request.qcr,
                request.answerList.ToArray(),
                request.pronunciation, request.impression, request.fluency,
                request.phonemeList,
                request.errorList
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/sayit/end",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = SayItEndResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// The body carries only packId, for example [5], so nothing in this request distinguishes
        /// adding a favourite from removing one.
        /// </summary>
        public IEnumerator SayItFavorite(int packId, Action<SayItFavoriteResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            var requestBody = new object[]
            {
                packId,
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/sayit/favorite",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = SayItFavoriteResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Two-slot body with division first and level second, so division 1 and level 4 send [1,
        /// 4]. Both parameters are int, so swapping them at a call site compiles without error but
        /// swaps their meaning.
        /// </summary>
        public IEnumerator SayItPackList(int division, int level, Action<SayItPackListResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            // The order of these two entries must match the parameter order above.
            var requestBody = new object[]
            {
                division,
                level,
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/sayit/pack_list",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = SayItPackListResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// The third method that uses RetireRequest, posting the same four slots to the Say It
        /// retire path.
        /// </summary>
        public IEnumerator SayItRetire(RetireRequest sayItRetire, Action<SayItRetireResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            var requestBody = new object[]
            {
                sayItRetire.id, sayItRetire.lpt, sayItRetire.retirePart, sayItRetire.failedList
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/sayit/retire",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = SayItRetireResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// sentenceadd and sentencedel below take the same [sentenceId] body and differ only in
        /// path and response type. Sending the wrong one of the two cannot be caught by the
        /// compiler.
        /// </summary>
        public IEnumerator SayItSentenceAdd(int sentenceId, Action<SayItSentenceAddResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            var requestBody = new object[]
            {
                sentenceId,
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/sayit/sentenceadd",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = SayItSentenceAddResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Counterpart of SayItSentenceAdd; the sentence id 9 goes out as [9] to the sentencedel
        /// path.
        /// </summary>
        public IEnumerator SayItSentenceDel(int sentenceId, Action<SayItSentenceDelResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            var requestBody = new object[]
            {
                sentenceId,
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/sayit/sentencedel",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = SayItSentenceDelResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Empty-body list fetch that sends "[]" and parses the reply as SayItSentenceListResponse.
        /// </summary>
        public IEnumerator SayItSentenceList(Action<SayItSentenceListResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            var requestBody = new object[]
            {
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/sayit/sentencelist",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = SayItSentenceListResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Sends "[]". The call has no parameters, so the request does not say which sentences the
        /// reset applies to.
        /// </summary>
        public IEnumerator SayItSentenceReset(Action<SayItSentenceResetResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            var requestBody = new object[]
            {
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/sayit/sentencereset",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = SayItSentenceResetResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Sends [packId], the same id that SayItFavorite sends and that SayItEnd places in its
        /// first slot.
        /// </summary>
        public IEnumerator SayItStart(int packId, Action<SayItStartResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            var requestBody = new object[]
            {
                packId,
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/sayit/start",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = SayItStartResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// The word methods mirror the sentence methods: add and del send [wordId], while list and
        /// reset send "[]".
        /// </summary>
        public IEnumerator SayItWordAdd(int wordId, Action<SayItWordAddResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            var requestBody = new object[]
            {
                wordId,
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/sayit/wordadd",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = SayItWordAddResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Counterpart of SayItWordAdd with the same one-element body, posted to the worddel path.
        /// </summary>
        public IEnumerator SayItWordDel(int wordId, Action<SayItWordDelResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            var requestBody = new object[]
            {
                wordId,
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/sayit/worddel",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = SayItWordDelResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Empty-body fetch, parsed as SayItWordListResponse once Connect has finished.
        /// </summary>
        public IEnumerator SayItWordList(Action<SayItWordListResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            var requestBody = new object[]
            {
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/sayit/wordlist",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = SayItWordListResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }

        /// <summary>
        /// Sends "[]" to the wordreset path. Like SayItSentenceReset, it carries no selection.
        /// </summary>
        public IEnumerator SayItWordReset(Action<SayItWordResetResponse, ApiConnection> result, Action<Error> errorHandler = null)
        {
            var requestBody = new object[]
            {
            };

            ApiResult apiResult = null;
            ApiConnection apiConnection = null;
            yield return Connect(
                g_ServerUri + "/api/sayit/wordreset",
                JsonMapper.ToJson(requestBody),
                true, true, true, true, true, true, true,
                (ret, apiRet) =>
                {
                    apiResult = ret;
                    apiConnection = apiRet;
                },
                new ErrorHandler(errorHandler)
            );
            var response = SayItWordResetResponse.ParseResult(apiResult);
            result?.Invoke(response, apiConnection);
        }
    }
}
