/*
 * Converts server results into typed response objects: each nested response class has a static
 * ParseResult that takes an ApiResult and builds a new instance from it. Every ParseResult returns
 * null when the result is null or not successful, copies responseCode, and reads responseData
 * strictly by position with a running index that starts at 1. It then fills the fields in payload
 * order and, in most classes, keeps responseRawData. Any bad cast or out-of-range index inside the
 * try block is logged with Debug.LogError and also turns into null. The lesson list parser goes
 * deeper, nesting lessons, contents, medal histories and recursively parsed variation contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.JSON.LitJson;
using UnityEngine;
using UnityEngine.Networking;

using Cysharp.Threading.Tasks;

namespace Project.Common {
    //--------------------------------------

    public partial class WebApiManager : MonoBehaviour {
        /// <summary>
        /// 団体お知らせリスト
        /// </summary>
        public partial class NoticeListResponse {
            /// <summary>
            /// Starts as an empty list so callers can enumerate it without a null check; this part
            /// of the class has no parser that fills it.
            /// </summary>
            public List<NoticeList> noticeLists = new List<NoticeList>();
            public string responseRawData = "";

            public class NoticeList {
                public int noticeId;
                public int type;
                public string title;
                public string body;
                public int postingStartDate;
                public int newFlg;
                public int teacherNoticeFlg;
                public int groupStudentNoticeFlg;
                /// <summary>
                /// Nullable, unlike the other numeric fields here, so "no value" can be kept apart
                /// from 0.
                /// </summary>
                public int? endDate;
            }
        }

        //--------------------------------------

        /// <summary>
        /// 団体用QR読取
        /// </summary>
        [Serializable]
        public class OrganizationCheckQRCodeResponse {
            /// <summary>
            /// Every field keeps its initializer value when ParseResult does not reach it, so 0
            /// here can mean "not set" as well as a real zero.
            /// </summary>
            public int responseCode = 0;
            public int qrFlag = 0;
            public string organizationName;         // QRにあるURLがschool用の場合に、でるはず
            public int organizationId = 0;          // QRにあるURLがschool用の場合に、でるはず
            public string affiliationName;          // QRにあるURLがschool用の場合に、でるはず
            public int affiliationId = 0;           // QRにあるURLがschool用の場合に、でるはず
            public bool isSchoolFlag = false;       // QRにあるURLがschool用の場合に、でるはず

            /// <summary>
            /// 団体用QR読取レスポンスパース
            /// </summary>
            /// <param name="result">APIの戻り値</param>
            /// <returns></returns>
            public static OrganizationCheckQRCodeResponse ParseResult(ApiResult result) {
                // A failed or missing result gives null, the same value a malformed payload gives
                // below, so callers only ever check for null.
                if (result == null || result.isSuccess == false) { return null; }

                // The casts and list indexing below throw on a type mismatch or a short payload;
                // the catch turns either case into a logged null.
                try {
                    var response = new OrganizationCheckQRCodeResponse {
                        responseCode = (int)result.responseCode.Value,
                    };

                    // Element 0 of responseData is skipped; every parser here reads its payload
                    // from position 1 onward.
                    int index = 1;
                    response.qrFlag = (int)result.responseData[index++];
                    // The five school fields are present or absent as a block. With Count 2 only
                    // qrFlag is read and the block keeps its defaults; with Count 7 positions 2 to
                    // 6 are read; a Count of 3 to 6 runs out of range and the method returns null.
                    if (result.responseData.Count > index) {
                        response.organizationName = (string)result.responseData[index++];
                        response.organizationId = (int)result.responseData[index++];
                        response.affiliationName = (string)result.responseData[index++];
                        response.affiliationId = (int)result.responseData[index++];
                        // Only the value 1 counts as true; 0 and any other number leave the flag
                        // false.
                        response.isSchoolFlag = (int)result.responseData[index++] == 1;
                    }
                    return response;
                }
                catch (Exception e) {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        //--------------------------------------

        /// <summary>
        /// 団体用認証コード判定
        /// </summary>
        [Serializable]
        public class OrganizationConfirmResponse {
            public int responseCode = 0;
            public string organizationName;
            public string affiliationName;

            public string responseRawData = "";

            /// <summary>
            /// 団体用認証コード判定レスポンスパース
            /// </summary>
            /// <param name="result">APIの戻り値</param>
            /// <returns></returns>
            public static OrganizationConfirmResponse ParseResult(ApiResult result) {
                // Same guard and null-on-failure contract as the other parsers.
                if (result == null || result.isSuccess == false) { return null; }

                try {
                    var response = new OrganizationConfirmResponse {
                        responseCode = (int)result.responseCode.Value
                    };
                    // Expects the two names at positions 1 and 2; a payload of two elements or
                    // fewer throws and returns null.
                    int index = 1;
                    response.organizationName = (string)result.responseData[index++];
                    response.affiliationName = (string)result.responseData[index++];
                    // Keeps the unparsed response text next to the typed fields.
                    response.responseRawData = result.responseRawData;
                    return response;
                }
                catch (Exception e) {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        //--------------------------------------

        //--------------------------------------

        /// <summary>
        /// ゲームOS判別用団体用認証コード判定
        /// </summary>
        [Serializable]
        public class OrganizationConfirm2Response {
            public int responseCode = 0;
            public string organizationName;
            public string affiliationName;

            public string responseRawData = "";

            /// <summary>
            /// ゲームOS判別用団体用認証コード判定レスポンスパース
            /// </summary>
            /// <param name="result">APIの戻り値</param>
            /// <returns></returns>
            public static OrganizationConfirm2Response ParseResult(ApiResult result) {
                if (result == null || result.isSuccess == false) { return null; }

                try {
                    var response = new OrganizationConfirm2Response {
                        responseCode = (int)result.responseCode.Value
                    };
                    // Same layout and field order as OrganizationConfirmResponse: names at
                    // positions 1 and 2, then the raw text.
                    int index = 1;
                    response.organizationName = (string)result.responseData[index++];
                    response.affiliationName = (string)result.responseData[index++];
                    response.responseRawData = result.responseRawData;
                    return response;
                }
                catch (Exception e) {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        //--------------------------------------

        //--------------------------------------

        /// <summary>
        /// 団体用学習終了登録
        /// </summary>
        [Serializable]
        public class OrganizationEndResponse {
            public int responseCode = 0;
            /// <summary>
            /// Created up front so the parser can assign into its fields directly instead of
            /// building a new StudyEnd.
            /// </summary>
            public StudyEnd studyEnd = new StudyEnd();
            public string responseRawData = "";

            /// <summary>
            /// 団体用学習終了登録レスポンスパース
            /// </summary>
            /// <param name="result">APIの戻り値</param>
            /// <returns></returns>
            public static OrganizationEndResponse ParseResult(ApiResult result) {
                // Same null contract as the other parsers.
                if (result == null || result.isSuccess == false) { return null; }

                try {
                    var response = new OrganizationEndResponse {
                        responseCode = (int)result.responseCode.Value
                    };
                    int index = 1;
                    // middleItemNo at position 1 decides how position 2 is treated.
                    response.studyEnd.middleItemNo = (int)result.responseData[index++];
                    // For 620 and 621 position 2 is still taken up but not read, so middleItemName
                    // stays at its StudyEnd default. Every other number reads it as a string.
                    if (response.studyEnd.middleItemNo == 620 || response.studyEnd.middleItemNo == 621) {
                        index++; // 620 と 621には項目はない
                    }
                    else {
                        response.studyEnd.middleItemName = (string)result.responseData[index++];
                    }
                    // Both branches advance index by exactly one, so rsc always lands at position
                    // 3 and correctNum at 11, which means the payload needs at least 12 elements.
                    response.studyEnd.rsc = (int)result.responseData[index++];
                    response.studyEnd.lpt = (int)result.responseData[index++];
                    response.studyEnd.pronunciationEval = (int)result.responseData[index++];
                    response.studyEnd.impressionEval = (int)result.responseData[index++];
                    response.studyEnd.fluencyEval = (int)result.responseData[index++];
                    response.studyEnd.talkEval = (int)result.responseData[index++];
                    // Logs the talk evaluation on every successful parse.
                    Debug.Log("会話内容(1～5): " + response.studyEnd.talkEval);
                    response.studyEnd.judgement = (int)result.responseData[index++];
                    response.studyEnd.questionsNum = (int)result.responseData[index++];
                    response.studyEnd.correctNum = (int)result.responseData[index++];
                    response.responseRawData = result.responseRawData;
                    return response;
                }
                catch (Exception e) {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        //--------------------------------------

        /// <summary>
        /// 団体用@ms環境登録
        /// </summary>
        [Serializable]
        public class OrganizationEnvResponse {
            public int responseCode = 0;
            public string responseRawData = "";

            /// <summary>
            /// 団体用@ms環境登録レスポンスパース
            /// </summary>
            /// <param name="result">APIの戻り値</param>
            /// <returns></returns>
            public static OrganizationEnvResponse ParseResult(ApiResult result) {
                if (result == null || result.isSuccess == false) { return null; }

                try {
                    // Only the code and the raw text are carried over; any further payload
                    // elements are ignored.
                    return new OrganizationEnvResponse {
                        responseCode = (int)result.responseCode.Value,
                        responseRawData = result.responseRawData
                    };
                }
                catch (Exception e) {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        //--------------------------------------

        //--------------------------------------

        public class FavoriteCharacterList {
            /// <summary>
            /// One entry per character, filled from a positional triple of id, Japanese name and
            /// English name.
            /// </summary>
            public int CharacterId;
            public string CharacterNameJp;
            public string CharacterNameEn;
        }

        /// <summary>
        /// 団体用お気に入りキャラクター取得
        /// </summary>
        public class OrganizationFavoriteCharacterListResponse {
            public int responseCode;
            /// <summary>
            /// Initialized so a freshly constructed response has an empty list; ParseResult
            /// replaces it anyway.
            /// </summary>
            public List<FavoriteCharacterList> CharaList = new List<FavoriteCharacterList>();

            /// <summary>
            /// 団体用お気に入りキャラクター取得レスポンスパース
            /// </summary>
            /// <param name="result">APIの戻り値</param>
            /// <returns></returns>
            public static OrganizationFavoriteCharacterListResponse ParseResult(ApiResult result) {
                if (result == null || result.isSuccess == false) { return null; }

                try {
                    var response = new OrganizationFavoriteCharacterListResponse();
                    response.responseCode = (int)result.responseCode.Value;
                    // Replaces the initializer list, so each parsed response starts with its own
                    // empty list.
                    response.CharaList = new List<FavoriteCharacterList>();
                    int index = 1;

                    // Position 1 holds an array of character entries; an empty array leaves
                    // CharaList empty but still gives a valid response.
                    foreach (JsonData data
                        in result.responseData[index++].OfType<JsonData>().ToList()) {
                        int cnt = 0;
                        // Each entry is read as [id, nameJp, nameEn]; any elements after the third
                        // are ignored, and fewer than three throws, which nulls the whole
                        // response.
                        int CharacterId = (int)data[cnt++];
                        string CharacterNameJp = (string)data[cnt++];
                        string CharacterNameEn = (string)data[cnt++];

                        response.CharaList.Add(new FavoriteCharacterList {
                            CharacterId = CharacterId,
                            CharacterNameJp = CharacterNameJp,
                            CharacterNameEn = CharacterNameEn
                        });
                    }
                    return response;
                }
                catch (Exception e) {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        //--------------------------------------

        //--------------------------------------

        /// <summary>
        /// 団体用ゲーム学習終了登録
        /// </summary>
        [Serializable]
        public class OrganizationGameEndResponse {
            public int responseCode = 0;
            /// <summary>
            /// Same up-front StudyEnd instance as OrganizationEndResponse, filled field by field.
            /// </summary>
            public StudyEnd studyEnd = new StudyEnd();
            public string responseRawData = "";

            /// <summary>
            /// 団体用ゲーム学習終了登録レスポンスパース
            /// </summary>
            /// <param name="result">APIの戻り値</param>
            /// <returns></returns>
            public static OrganizationGameEndResponse ParseResult(ApiResult result) {
                if (result == null || result.isSuccess == false) { return null; }

                try {
                    var response = new OrganizationGameEndResponse {
                        responseCode = (int)result.responseCode.Value
                    };
                    int index = 1;
                    // Fixed layout: middleItemNo 1, middleItemName 2, correctNum 3, judgement 4.
                    // There is no 620/621 skip here.
                    response.studyEnd.middleItemNo = (int)result.responseData[index++];
                    response.studyEnd.middleItemName = (string)result.responseData[index++];
                    response.studyEnd.correctNum = (int)result.responseData[index++];
                    response.studyEnd.judgement = (int)result.responseData[index++];
                    // The medal at position 5 is optional. With Count 5 it is skipped and medal
                    // keeps its StudyEnd default; with Count 6 it is read.
                    if (index < result.responseData.Count) { // メダル情報は後から追加
                        response.studyEnd.medal = (int)result.responseData[index++];
                    }
                    response.responseRawData = result.responseRawData;
                    return response;
                }
                catch (Exception e) {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        /// <summary>
        /// 団体用ゲーム学習終了登録
        /// </summary>
        [Serializable]
        public class OrganizationGameEnd2Response {
            public int responseCode = 0;
            public StudyEnd studyEnd = new StudyEnd();
            public string responseRawData = "";

            /// <summary>
            /// 団体用ゲーム学習終了登録レスポンスパース
            /// </summary>
            /// <param name="result">APIの戻り値</param>
            /// <returns></returns>
            public static OrganizationGameEnd2Response ParseResult(ApiResult result) {
                if (result == null || result.isSuccess == false) { return null; }

                try {
                    var response = new OrganizationGameEnd2Response {
                        responseCode = (int)result.responseCode.Value
                    };
                    int index = 1;
                    // Fixed layout from position 1 to 9: item number, name, question count,
                    // correct count, accuracy, average time, best average time, best time,
                    // judgement.
                    response.studyEnd.middleItemNo = (int)result.responseData[index++];
                    response.studyEnd.middleItemName = (string)result.responseData[index++];
                    response.studyEnd.questionsNum = (int)result.responseData[index++];
                    response.studyEnd.correctNum = (int)result.responseData[index++];
                    response.studyEnd.accuracy = (int)result.responseData[index++];
                    response.studyEnd.averageTime = (int)result.responseData[index++];

                    response.studyEnd.bestAverageTime = (int)result.responseData[index++];
                    response.studyEnd.bestTime = (int)result.responseData[index++];

                    response.studyEnd.judgement = (int)result.responseData[index++];
                    // The medal at position 10 is read only when Count is at least 11; otherwise
                    // medal keeps its StudyEnd default.
                    if (index < result.responseData.Count) { // メダル情報は後から追加
                        response.studyEnd.medal = (int)result.responseData[index++];
                    }
                    response.responseRawData = result.responseRawData;
                    return response;
                }
                catch (Exception e) {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        //--------------------------------------

        //--------------------------------------

        /// <summary>
        /// 団体用レッスンリスト取得
        /// </summary>
        [Serializable]
        public class OrganizationLessonListResponse {
            public int responseCode = 0;
            /// <summary>
            /// Ends up holding the last string of the title array at position 1, or null if that
            /// array is empty.
            /// </summary>
            public string unitTitle;
            public int childrenFlg;
            /// <summary>
            /// One entry per lesson, added in payload order.
            /// </summary>
            public List<LessonList> lists = new List<LessonList>();
            public string responseRawData = "";

            public class LessonList {
                public int lessonNo;
                public int lessonID;
                public string title;
                /// <summary>
                /// Filled from positions 3 and 4 of each lesson entry, denominator first.
                /// </summary>
                public int progressDenominator;
                public int progressMolecule;
                /// <summary>
                /// One entry per content item of the lesson, in payload order, whatever shape each
                /// item has.
                /// </summary>
                public List<ContentList> contens = new List<ContentList>();
                /// <summary>
                /// Built from the lesson's seventh element, separate from contens.
                /// </summary>
                public List<MedalHistoryList> medalHistoryList = new List<MedalHistoryList>();
            }

            public class MedalHistoryList {
                public int contentID;
                public int HigtScore;
                public int HigtScoreLPT;
                /// <summary>
                /// Parsed from a comma-separated string and left empty when that string is null or
                /// empty.
                /// </summary>
                public List<int> historyLPT = new List<int>();
            }

            public class ContentList {
                public int contentCase;
                public int contentID;
                public int mode;
                public int lpt;
                public string title;
                public int status;
                public int maxCnt;
                public int clearCnt;
                public int contentNo; // レッスン内のNO
                /// <summary>
                /// Filled only for content entries of 13 to 15 elements; for 6- and 8-element
                /// entries it stays null.
                /// </summary>
                public List<int> medals;
                public int talkMode;
                public int exContents;
                public bool newContents;
                /// <summary>
                /// Also null unless the entry went through SetContentsData.
                /// </summary>
                public List<ContentCharacterList> characterList;

                public List<VariationContentList> variationContentLists; // バリエーションゲームのみ

                /// <summary>
                /// Set only from 15-element content entries; otherwise null.
                /// </summary>
                public string bandContents;
            }

            public class ContentCharacterList {
                public int characterId;
                public string characterNameJp;
                public string characterNameEn;
            }

            public class VariationContentList {
                public int contentCase;
                public int contentID;
                public int mode;
                public int lpt;
                public string title;
                public int status;
                public int maxCnt;
                public int clearCnt;
                public List<int> medals;
                public int talkMode;
                public int exContents;
                public bool newContents;
                public List<ContentCharacterList> characterList;

                /// <summary>
                /// Kept alongside the copying constructor so an empty instance can still be
                /// created.
                /// </summary>
                public VariationContentList() {
                }

                /// <summary>
                /// Copies the fields the two types share. contentNo, variationContentLists and
                /// bandContents have no counterpart here, so they are dropped.
                /// </summary>
                public VariationContentList(ContentList data) {
                    contentCase = data.contentCase;
                    contentID = data.contentID;
                    mode = data.mode;
                    lpt = data.lpt;
                    title = data.title;
                    status = data.status;
                    maxCnt = data.maxCnt;
                    clearCnt = data.clearCnt;
                    // medals and characterList copy the reference, so the variation and its source
                    // ContentList share the same list objects.
                    medals = data.medals;
                    talkMode = data.talkMode;
                    exContents = data.exContents;
                    newContents = data.newContents;
                    characterList = data.characterList;
                }
            }

            /// <summary>
            /// 団体用レッスンリスト取得レスポンスパース
            /// </summary>
            /// <param name="result">APIの戻り値</param>
            /// <returns></returns>
            public static OrganizationLessonListResponse ParseResult(ApiResult result) {
                // Same null contract as the other parsers; one bad lesson, content or medal entry
                // nulls the whole list.
                if (result == null || result.isSuccess == false) { return null; }

                try {
                    var response = new OrganizationLessonListResponse {
                        responseCode = (int)result.responseCode.Value
                    };
                    int index = 1;
                    // Every element is assigned in turn, so with ["A","B"] unitTitle ends as "B".
                    foreach (JsonData titleData in result.responseData[index++].OfType<JsonData>()) {
                        response.unitTitle = (string)titleData;
                    }
                    // childrenFlg sits at position 2, between the title array and the lesson
                    // array.
                    response.childrenFlg = (int)result.responseData[index++];
                    // Position 3 is the lesson array. Each lesson is itself positional: number,
                    // id, title, denominator, molecule, content array, medal history array.
                    foreach (JsonData lessonData in result.responseData[index++].OfType<JsonData>()) {
                        int cnt = 0;
                        var lesson = new LessonList();
                        lesson.lessonNo = (int)lessonData[cnt++];
                        lesson.lessonID = (int)lessonData[cnt++];
                        lesson.title = (string)lessonData[cnt++];
                        lesson.progressDenominator = (int)lessonData[cnt++];
                        lesson.progressMolecule = (int)lessonData[cnt++];

                        // Counter restarts for each lesson, so content numbering is per lesson.
                        int contentNo = 0;
                        foreach (JsonData contentData in lessonData[cnt++].OfType<JsonData>()) {
                            // Materialized once so the content's fields can be read by index.
                            var datas = contentData.OfType<JsonData>().ToList();
                            var content = new ContentList();
                            // The element count chooses the layout. 6 gives the base fields, 8
                            // adds maxCnt and clearCnt, and 13 to 15 go through SetContentsData.
                            // Any other count leaves the content at its defaults, but it is still
                            // added and numbered.
                            if (contentData.Count == 6) {
                                int i = 0;
                                content.contentCase = (int)datas[i++];
                                content.contentID = (int)datas[i++];
                                content.mode = (int)datas[i++];
                                content.lpt = (int)datas[i++];
                                content.title = (string)datas[i++];
                                content.status = (int)datas[i++];
                            }
                            else if (contentData.Count == 8) {
                                int i = 0;
                                content.contentCase = (int)datas[i++];
                                content.contentID = (int)datas[i++];
                                content.mode = (int)datas[i++];
                                content.lpt = (int)datas[i++];
                                content.title = (string)datas[i++];
                                content.status = (int)datas[i++];
                                content.maxCnt = (int)datas[i++];
                                content.clearCnt = (int)datas[i++];
                            }
                            else if (contentData.Count == 13 || contentData.Count == 14 || contentData.Count == 15) {
                                content = SetContentsData(content, datas);
                            }
                            // 1-based position of the item within its lesson; items with
                            // unrecognized counts are counted too.
                            contentNo++;
                            content.contentNo = contentNo;
                            lesson.contens.Add(content);
                        }

                        // The lesson's seventh element is read only after cnt has moved past the
                        // content array, so the two arrays have to keep this order.
                        foreach (JsonData medalData in lessonData[cnt++].OfType<JsonData>()) {
                            var datas = medalData.OfType<JsonData>().ToList();
                            int i = 0;
                            var medalHistory = new MedalHistoryList();
                            medalHistory.contentID = (int)datas[i++];
                            // Position 1 holds the history string, while the two scores after it
                            // are assigned later.
                            string history = (string)datas[i++];
                            if (string.IsNullOrEmpty(history)) {
                                medalHistory.historyLPT = new List<int>();
                            }
                            else {
                                // "3,5,2" becomes [3, 5, 2]. A piece that is not an integer, such
                                // as an empty piece from "3,,2", makes int.Parse throw and the
                                // whole response becomes null.
                                medalHistory.historyLPT = history.Split(',').ToList().ConvertAll(x => int.Parse(x));
                            }
                            // The scores are at positions 2 and 3, after the history string.
                            medalHistory.HigtScore = (int)datas[i++];
                            medalHistory.HigtScoreLPT = (int)datas[i++];
                            lesson.medalHistoryList.Add(medalHistory);
                        }
                        // Added once its contents and medal histories are complete.
                        response.lists.Add(lesson);
                    }
                    // Raw text is stored only after every lesson parsed without error.
                    response.responseRawData = result.responseRawData;
                    return response;
                }
                catch (Exception e) {
                    Debug.LogError(e);
                    return null;
                }
            }

            /// <summary>
            /// コンテンツ情報の設定
            /// </summary>
            /// <param name="content">設定先のコンテンツ</param>
            /// <param name="datas">コンテンツのデータ</param>
            /// <returns>設定したコンテンツ</returns>
            private static ContentList SetContentsData(ContentList content, List<JsonData> datas) {
                // Reads the 13 fixed positions 0 to 12, then the optional variation array at 13
                // and band text at 14, writing into the passed content and returning that same
                // object. Fewer than 13 elements throws.
                int cnt = 0;
                content.contentCase = (int)datas[cnt++];
                content.contentID = (int)datas[cnt++];
                content.mode = (int)datas[cnt++];
                content.lpt = (int)datas[cnt++];
                content.title = (string)datas[cnt++];
                content.status = (int)datas[cnt++];
                content.maxCnt = (int)datas[cnt++];
                content.clearCnt = (int)datas[cnt++];
                // Position 8 is a nested array whose elements are all cast to int; an empty array
                // gives an empty list, not null.
                content.medals = datas[cnt++].OfType<JsonData>().Select(x => (int)x).ToList();
                content.talkMode = (int)datas[cnt++];
                content.exContents = (int)datas[cnt++];
                // Position 11 must be a JSON boolean, not 0 or 1 like the flags elsewhere, or the
                // cast throws.
                content.newContents = (bool)datas[cnt++];

                // A new list is created on every call, so an empty character array leaves an empty
                // list instead of null.
                content.characterList = new List<ContentCharacterList>();
                // Each character is [id, nameJp, nameEn], the same triple layout as the favourite
                // character list.
                foreach (JsonData characterData in datas[cnt++].OfType<JsonData>().ToList()) {
                    int i = 0;
                    int characterId = (int)characterData[i++];
                    string characterNameJp = (string)characterData[i++];
                    string characterNameEn = (string)characterData[i++];
                    content.characterList.Add(new ContentCharacterList {
                        characterId = characterId,
                        characterNameJp = characterNameJp,
                        characterNameEn = characterNameEn
                    });
                }

                // Checks the element count of this content, not of the whole payload. A 13-element
                // entry leaves variationContentLists null, and a 14- or 15-element entry gets a
                // list, which can be empty.
                if (datas.Count >= 14) {
                    content.variationContentLists = new List<VariationContentList>();
                    foreach (JsonData variationData in datas[cnt++].OfType<JsonData>()) {
                        // Each variation is parsed with this same method, so it also needs at
                        // least 13 elements. Any nested variations or band text it carries are
                        // lost when it is copied into a VariationContentList.
                        var variation = SetContentsData(new ContentList(), variationData.OfType<JsonData>().ToList());
                        content.variationContentLists.Add(new VariationContentList(variation));
                    }
                }
                // Band text is read last, at position 14, after the variation array.
                if (datas.Count >= 15) {
                    content.bandContents = (string)datas[cnt++];
                }
                // Returns the same instance that was passed in, now filled.
                return content;
            }

            /// <summary>
            /// The numbers are identifiers, not an order. 620 and 621 are the same two values that
            /// OrganizationEndResponse treats as having no item name at position 2.
            /// </summary>
            public enum ContentCase {
                Non = 0,
                SIMULATION = 101,                   // シミュレーション
                INTRODUCTION = 302,                 // はじめてのオリトレ
                READING = 403,                      // えんしょう英文読解 / 英文読解
                PICTURE = 504,                      // 英語表現 画像を使って表現しよう
                NUMBER = 505,                       // 英語表現 数字の英語をつくろう
                PRONUNCIATION = 506,                // 英語表現 発音しやすいほうを選ぼう
                GIVEEXAMPLE = 507,                  // 英語表現 たとえて言おう
                TRANSLATION_Words = 508,            // 英語読解 訳すコツ
                TRANSLATION_Sentences = 509,        // 英語読解 訳すコツ
                TOEICQUIZ1 = 510,                   // OLQ ひっかけクイズ!!
                TOEICQUIZ2 = 511,                   // Top-OC ひっかけクイズ!!
                ROLEPLAYING = 612,                  // ロールプレイ
                INTERVIEW = 613,                    // インタビュー
                PRACTICE = 620,                     //練習ゲーム
                VARIATION = 621,                    //順番に使用
                SENTENCESCRAMBLE = 714,             //文スクランブル
                PHONICSFESTIVAL = 715,              //フォニックスフェスティバル
                LIGHTNING = 716,                    //稲妻!
                LIGHTNINGPICTURE = 717,             //絵稲妻!
                WRITEWORDS = 718,                   //単語を使って文を作ろう
                /// <summary>
                /// Listed out of numeric order; only the number attached to a member matters, not
                /// where the member appears.
                /// </summary>
                AITALK = 619,                       // AIトークゲーム
                LESSON = 1,                         // レッスン（結果一覧の既定）
                // レッスン一覧の見出し画像 g_l_s_contents_NN に合わせて 900 + NN
                Basic = 900,
                Summany = 901,
                Transration = 902,
                SentenceDic = 903,
                SentenceQ = 904,
                SentenceSolve = 905,
                Test = 906,
                PronTest = 907,
                ReflectClassComplete = 908,
                SimpleQuiz = 909,
                ReflectClassPractice = 910,
                Vocabulary = 911,
                fourChoices = 912,
                SatProAdmin = 913,
                SatProExercise = 914,
                SatProVocabulary = 915,
                SatProVideo = 916,
                SareProOtherVideo = 917,
                ReflectClassVideo = 918,
            }
        }

        //--------------------------------------

        //--------------------------------------

        [Serializable]
        public class OrganizationLoginResponse {
            public int responseCode = 0;
            public int userId = 0;
            public string sessionId;
            public int newVerFlg = 0;
            public string isName;
            public int phonemeSendProbability = 0;
            public string organizationName;
            public int organizationID = 0;
            public string affiliationName;
            public int affiliationID = 0;
            /// <summary>
            /// Filled from the array at position 10. Entries can be shorter than the class, and
            /// missing values are filled with 0 or -1.
            /// </summary>
            public List<AffiliationClass> isAffiliations = new List<AffiliationClass>();
            public string userCode;
            public string devId;
            public int teachingMaterialsId = 0;
            public int generalModeControlFlag = 0;
            public int kjeAcousticModelFlag = 0;
            public string encryptedApiKey;
            public int continuationTeachingMaterialsId = 0;
            public int continuationUnitId = 0;
            public int continuationContentsId = 0;
            public string encryptedAzureTTSApiKey;

            public string responseRawData = "";

            /// <summary>
            /// teachingMaterialsId and fontId may be missing in the payload; see the defaults in
            /// ParseResult.
            /// </summary>
            public class AffiliationClass {
                public string affiliationName;
                public int affiliationID;
                public int teachingMaterialsId;
                public int fontId;
            };

            /// <summary>
            /// Reads fixed fields at positions 1 to 9 and the affiliation array at 10, then an
            /// optional tail and finally encryptedApiKey.
            /// </summary>
            public static OrganizationLoginResponse ParseResult(ApiResult result) {
                if (result == null || result.isSuccess == false) { return null; }

                try {
                    var response = new OrganizationLoginResponse {
                        responseCode = (int)result.responseCode.Value
                    };
                    // Positions 1 to 9: userId, sessionId, newVerFlg, isName,
                    // phonemeSendProbability, organization name and id, affiliation name and id.
                    int index = 1;
                    response.userId = (int)result.responseData[index++];
                    response.sessionId = (string)result.responseData[index++];
                    response.newVerFlg = (int)result.responseData[index++];
                    response.isName = (string)result.responseData[index++];
                    response.phonemeSendProbability = (int)result.responseData[index++];
                    response.organizationName = (string)result.responseData[index++];
                    response.organizationID = (int)result.responseData[index++];
                    response.affiliationName = (string)result.responseData[index++];
                    response.affiliationID = (int)result.responseData[index++];

                    // Position 10 holds the affiliation array; each entry starts with name and id.
                    var togs = result.responseData[index++];
                    foreach (var tog in togs.OfType<JsonData>().ToList()) {
                        int cnt = 0;
                        string affiliationName = (string)tog[cnt++];
                        int affiliationID = (int)tog[cnt++];
                        int affiliationTeachingMaterialsId = 0;
                        int affiliationFontId = 0;
                        // [name, id] gives teachingMaterialsId 0 and fontId 0. [name, id, 5] gives
                        // 5 and -1. [name, id, 5, 2] gives 5 and 2.
                        if (tog.Count >= 3) {
                            affiliationTeachingMaterialsId = (int)tog[cnt++];
                            Debug.Log("data.Count:" + tog.Count + "_cnt:" + cnt);
                            // cnt is 3 here, so this check asks whether the entry has a fourth
                            // element.
                            if (tog.Count >= cnt + 1) {
                                affiliationFontId = (int)tog[cnt++];
                                Debug.Log("FontIDが存在する:" + affiliationFontId);
                            }
                            else {
                                // -1 means the entry carried a teaching material id but no font
                                // id, which sets it apart from the 0 used when neither was sent.
                                affiliationFontId = -1;
                            }
                            Debug.Log("affiliationClass.fontId:" + affiliationFontId);
                        }

                        response.isAffiliations.Add(new AffiliationClass {
                            affiliationName = affiliationName,
                            affiliationID = affiliationID,
                            teachingMaterialsId = affiliationTeachingMaterialsId,
                            fontId = affiliationFontId
                        });
                    }

                    // Each threshold equals the position plus one, so userCode is at 11, devId at
                    // 12, teachingMaterialsId at 13, generalModeControlFlag at 14 and
                    // kjeAcousticModelFlag at 15. index moves only when a value is read.
                    if (result.responseData.Count >= 12) {
                        response.userCode = (string)result.responseData[index++];
                    }
                    if (result.responseData.Count >= 13) {
                        response.devId = (string)result.responseData[index++];
                    }
                    // Explicit zero defaults for the optional tail values that are not present.
                    response.teachingMaterialsId = 0;
                    if (result.responseData.Count >= 14) {
                        response.teachingMaterialsId = (int)result.responseData[index++];
                    }
                    response.generalModeControlFlag = 0;
                    if (result.responseData.Count >= 15) {
                        response.generalModeControlFlag = (int)result.responseData[index++];
                    }
                    response.kjeAcousticModelFlag = 0;
                    if (result.responseData.Count >= 16) {
                        response.kjeAcousticModelFlag = (int)result.responseData[index++];
                    }
                    // Read at whatever position follows the last optional value that was read; a
                    // missing element here throws and nulls the whole response.
                    response.encryptedApiKey = (string)result.responseData[index++];

                    response.responseRawData = result.responseRawData;
                    return response;
                }
                catch (Exception e) {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        //--------------------------------------

        /// <summary>
        /// 団体用端末解除通知
        /// </summary>
        [Serializable]
        public class OrganizationDeleteNotifyResponse {
            public int responseCode;
            public string responseRawData = "";

            /// <summary>
            /// 団体用端末解除通知レスポンスパース
            /// </summary>
            /// <param name="result">APIの戻り値</param>
            /// <returns></returns>
            public static OrganizationDeleteNotifyResponse ParseResult(ApiResult result) {
                if (result == null || result.isSuccess == false) { return null; }
                try {
                    return new OrganizationDeleteNotifyResponse() {
                        responseCode = (int)result.responseCode.Value,
                        responseRawData = result.responseRawData
                    };
                }
                catch (Exception e) {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        //--------------------------------------

        //--------------------------------------

        /// <summary>
        /// ゲームOS判別用団体用ログイン処理/全サブグループ編
        /// </summary>
        [Serializable]
        public class OrganizationLoginResponse2 {
            public int responseCode = 0;
            public int userId = 0;
            public string sessionId;
            public int newVerFlg = 0;
            public string isName;
            public int phonemeSendProbability = 0;
            public string organizationName;
            public int organizationID = 0;
            public string affiliationName;
            public int affiliationID = 0;
            /// <summary>
            /// Sits next to the affiliation fields; filled from positions 10 and 11.
            /// </summary>
            public string subGroupName; // サブグループ名
            public int subGroupID = 0; // サブグループID
            /// <summary>
            /// Each entry carries its organization, affiliation and sub-group, unlike the shorter
            /// AffiliationClass of the other login response.
            /// </summary>
            public List<AffiliationClass2> isAffiliations = new List<AffiliationClass2>();
            public string userCode;
            public string devId;
            public int teachingMaterialsId = 0;
            public int generalModeControlFlag = 0;
            public int kjeAcousticModelFlag = 0;
            public string encryptedApiKey;
            public int continuationTeachingMaterialsId = 0;
            public int continuationUnitId = 0;
            public int continuationContentsId = 0;
            public string encryptedAzureTTSApiKey;

            public string responseRawData = "";

            /// <summary>
            /// The first six fields are always read from an entry; teachingMaterialsId and fontId
            /// depend on its length.
            /// </summary>
            public class AffiliationClass2 {
				public string OrganizationName;
                public int OrganizationID;
                public string affiliationName;
                public int affiliationID;
                public string subGroupName; // サブグループ名
                public int subGroupID; // サブグループID
                public int teachingMaterialsId;
                public int fontId;
            };

            /// <summary>
            /// ゲームOS判別用団体用ログイン処理/全サブグループ編レスポンスパース
            /// </summary>
            /// <param name="result">APIの戻り値</param>
            /// <returns></returns>
            public static OrganizationLoginResponse2 ParseResult(ApiResult result) {
                // Same overall shape as OrganizationLoginResponse.ParseResult, shifted by the two
                // sub-group fields, so every later position is two higher.
                if (result == null || result.isSuccess == false) { return null; }

                try {
                    var response = new OrganizationLoginResponse2 {
                        responseCode = (int)result.responseCode.Value
                    };
                    int index = 1;
                    // Positions 1 to 9 match the other login response; subGroupName and subGroupID
                    // follow at 10 and 11.
                    response.userId = (int)result.responseData[index++];
                    response.sessionId = (string)result.responseData[index++];
                    response.newVerFlg = (int)result.responseData[index++];
                    response.isName = (string)result.responseData[index++];
                    response.phonemeSendProbability = (int)result.responseData[index++];
                    response.organizationName = (string)result.responseData[index++];
                    response.organizationID = (int)result.responseData[index++];
                    response.affiliationName = (string)result.responseData[index++];
                    response.affiliationID = (int)result.responseData[index++];
                    response.subGroupName = (string)result.responseData[index++];
                    response.subGroupID = (int)result.responseData[index++];

                    var togs = result.responseData[index++]; // 所属(subGroupID, subGroupName)
                    foreach (var tog in togs.OfType<JsonData>().ToList()) { // ここから所属(subGroupID, subGroupName)
                        // Each entry holds organization name and id, affiliation name and id, and
                        // sub-group name and id at positions 0 to 5.
                        int cnt = 0;
						// 20200901 DB変更によるtogの中身の変更対応
						string OrganizationName = (string)tog[cnt++];
						// Organization values are read per entry here, as well as at the top level
						// of the response.
						int OrganizationID = (int)tog[cnt++];
						string affiliationName = (string)tog[cnt++];
                        int affiliationID = (int)tog[cnt++];
                        string subGroupName = (string)tog[cnt++]; // サブグループ名
                        int subGroupID = (int)tog[cnt++]; // サブグループID
                        int subGroupTeachingMaterialsId = 0;
                        int subGroupFontId = 0;
                        // Six elements give 0 and 0. Seven elements give the teaching material id
                        // and a font id of -1. Eight elements give both values.
                        if (tog.Count >= 7) {
                            subGroupTeachingMaterialsId = (int)tog[cnt++];
                            if (tog.Count >= cnt + 1) {
                                subGroupFontId = (int)tog[cnt++];
                            }
                            else {
                                // Same -1 marker as in AffiliationClass: a teaching material id
                                // was present but no font id.
                                subGroupFontId = -1;
                            }
                        }
                        response.isAffiliations.Add(new AffiliationClass2 {
							OrganizationName = OrganizationName,
							OrganizationID = OrganizationID,
							affiliationName = affiliationName,
                            affiliationID = affiliationID,
                            subGroupName = subGroupName, // サブグループ名
                            subGroupID = subGroupID, // サブグループID
                            teachingMaterialsId = subGroupTeachingMaterialsId,
                            fontId = subGroupFontId
                        });
                    }

                    // Thresholds 14 to 18 read positions 13 to 17 in the same order as the other
                    // login parser, two places later.
                    if (result.responseData.Count >= 14) {
                        response.userCode = (string)result.responseData[index++];
                    }
                    if (result.responseData.Count >= 15) {
                        response.devId = (string)result.responseData[index++];
                    }
                    response.teachingMaterialsId = 0;
                    if (result.responseData.Count >= 16) {
                        response.teachingMaterialsId = (int)result.responseData[index++];
                    }
                    response.generalModeControlFlag = 0;
                    if (result.responseData.Count >= 17) {
                        response.generalModeControlFlag = (int)result.responseData[index++];
                    }
                    response.kjeAcousticModelFlag = 0;
                    if (result.responseData.Count >= 18) {
                        response.kjeAcousticModelFlag = (int)result.responseData[index++];
                    }
                    // Read right after the last optional value that was read, as in the other
                    // login parser.
                    response.encryptedApiKey = (string)result.responseData[index++];

                    response.responseRawData = result.responseRawData;
                    return response;
                }
                catch (Exception e) {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        //--------------------------------------

        /// <summary>
        /// ゲームOS判別用団体用端末認証解除通知処理
        /// </summary>
        [Serializable]
        public partial class OrganizationDeleteNotifyResponse2 {
            /// <summary>
            /// responseRawData is not declared in this part of the partial class; ParseResult
            /// assigns it through the object initializer.
            /// </summary>
            public int responseCode;

            /// <summary>
            /// ゲームOS判別用団体用端末認証解除通知処理レスポンスパース
            /// </summary>
            /// <param name="result">APIの戻り値</param>
            /// <returns></returns>
            public static OrganizationDeleteNotifyResponse2 ParseResult(ApiResult result) {
                // Same null contract as OrganizationDeleteNotifyResponse.
                if (result == null || result.isSuccess == false) { return null; }
                try {
                    // Only the code and the raw text are taken over; the payload elements are not
                    // read.
                    return new OrganizationDeleteNotifyResponse2() {
                        responseCode = (int)result.responseCode.Value,
                        responseRawData = result.responseRawData
                    };
                }
                catch (Exception e) {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        //--------------------------------------

    }
}
