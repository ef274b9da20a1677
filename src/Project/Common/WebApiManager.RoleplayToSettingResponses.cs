/*
 * Turns a successful ApiResult into typed response objects for the roleplay, say-it word and
 * sentence, and setting endpoints. Each class has a static ParseResult that builds a new instance
 * from result.responseData. The payload is positional: values are read by index from JSON arrays,
 * starting at top-level position 1 and advancing a counter, so the order of the reads must match
 * the order the server sends them. Nested records such as rewards, user info and currency are
 * arrays read the same way. Every ParseResult returns null for a null or unsuccessful result, logs
 * any exception raised while reading and returns null for it, and copies the raw response text in
 * last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using BestHTTP.JSON.LitJson;

namespace Project.Common
{
    public partial class WebApiManager
    {
        /// <summary>
        /// API Roleplay/sub_category_list
        /// </summary>
        [Serializable]
        public class RoleplaySubCategorylistResponse
        {
            /// <summary>
            /// レスポンスコード
            /// </summary>
            public int responseCode;

            /// <summary>
            /// サブカテゴリリスト
            /// </summary>
            public List<SubCategoryInfo> subCategoryLists = new List<SubCategoryInfo>();

            /// <summary>
            /// 返答JSONコード
            /// </summary>
            public string responseRawData = string.Empty;

            /// <summary>
            /// API返却結果 -> RoleplaySubCategorylistResponse解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static RoleplaySubCategorylistResponse ParseResult(ApiResult result)
            {
                // A null return here looks the same to the caller as a parse failure below, so the
                // return value alone cannot tell a failed request from a malformed payload.
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                // An out-of-range index or a JSON value of the wrong type inside this block lands
                // in the catch, so the caller gets null instead of a partly filled object.
                try
                {
                    // A new object is built on every call, so separate calls share no parsed
                    // state.
                    var param = new RoleplaySubCategorylistResponse();
                    param.responseCode = (int) result.responseCode;
                    // Top-level reads start at position 1, and position 0 of responseData is not
                    // read by this parser. Here position 1 holds the sub-category array and
                    // nothing after it is read.
                    var counter = 1;

                    // category data
                    var subCategoryList = result.responseData[counter++];

                    // OfType<JsonData> walks the array elements and drops any null entry, so a
                    // JSON null in the list produces no SubCategoryInfo at all rather than an
                    // empty one.
                    foreach (var subCategory in subCategoryList.OfType<JsonData>())
                    {
                        // Each sub-category is an array read by position: 0 id, 1 Japanese name, 2
                        // English name, 3 display order. Swapping two of the lines below would
                        // swap which field gets which value.
                        var index = 0;
                        var subCategoryInfo = new SubCategoryInfo();

                        // subcategory id
                        subCategoryInfo.subCategoryId = (int) subCategory[index++];
                        // 小カテゴリ名（日本語）
                        subCategoryInfo.middleItemNameJp = (string) subCategory[index++];
                        // 小カテゴリ名（英語）
                        subCategoryInfo.middleItemNameEn = (string) subCategory[index++];
                        // 表示順
                        subCategoryInfo.orderNo = (int) subCategory[index++];

                        // Entries keep the order the server sent; orderNo is stored but nothing
                        // here sorts by it.
                        param.subCategoryLists.Add(subCategoryInfo);
                    }

                    // The raw text is set only after every entry has parsed, so a returned object
                    // always holds both the parsed values and the text they came from.
                    param.responseRawData = result.responseRawData;
                    return param;
                }
                catch (Exception exception)
                {
                    // The exception goes to the Unity console and is not rethrown; the caller only
                    // sees null.
                    UnityEngine.Debug.LogError(exception);
                    return null;
                }
            }
        }

        #region ロールプレイトップ

        #region トピックリスト

        /// <summary>
        /// API Roleplay/topic_list
        /// </summary>
        [Serializable]
        public class RoleplayTopiclistResponse
        {
            /// <summary>
            /// レスポンスコード
            /// </summary>
            public int responseCode;

            /// <summary>
            /// トピックリスト
            /// </summary>
            public List<RoleplayTopicInfo> roleplayTopicLists = new List<RoleplayTopicInfo>();

            /// <summary>
            /// 返答JSONコード
            /// </summary>
            public string responseRawData = string.Empty;

            /// <summary>
            /// API返却結果 -> RoleplayTopiclistResponse解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static RoleplayTopiclistResponse ParseResult(ApiResult result)
            {
                // A null or failed result gives null without touching responseData.
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                try
                {
                    var param = new RoleplayTopiclistResponse();
                    param.responseCode = (int) result.responseCode;
                    // Only position 1 of responseData is read here: the topic array.
                    var counter = 1;

                    // category data
                    var roleplayTopicList = result.responseData[counter++];
                    // topicNo is a 1-based running number assigned in array order, not a value
                    // from the server. The third topic read gets 3, and a null entry dropped by
                    // OfType does not use up a number.
                    var topicNo = 1;

                    // Each topic is an array read by position: 0 questId, 1 topicName, 2 battery,
                    // 3 level, 4 topicType, 5 sceneName, 6 comment, 7 clear flag, 8 to 10 the
                    // learn, practice and try flags, 11 first-clear reward, 12 per-mode reward
                    // list, 13 premium lock.
                    foreach (var topic in roleplayTopicList.OfType<JsonData>())
                    {
                        // index is shared by both branches below. Each branch advances it by
                        // exactly two, one read and one skip, so the premium lock is read from
                        // position 13 whichever branch runs.
                        var index = 0;
                        var roleplayTopicInfo = new RoleplayTopicInfo();

                        //NO
                        roleplayTopicInfo.topicNo = topicNo;
                        //クエストID
                        roleplayTopicInfo.questId = (int) topic[index++];
                        //トピック
                        roleplayTopicInfo.topicName = (string) topic[index++];
                        //バッテリー
                        roleplayTopicInfo.battery = (int) topic[index++];
                        //プレイヤーレベル
                        roleplayTopicInfo.level = (int) topic[index++];

                        //トピックタイプ 0:AI-AI　1:まずは相手の話をきこう　2:とりあえず自分の話をしてみよう
                        roleplayTopicInfo.topicType = (int) topic[index++];
                        //シーン名
                        roleplayTopicInfo.sceneName = (string) topic[index++];
                        //コメント
                        roleplayTopicInfo.comment = (string) topic[index++];
                        // Turns each two-character sequence of a backslash followed by n into a
                        // real line break, so a comment sent with escaped text shows on separate
                        // lines.
                        roleplayTopicInfo.comment = roleplayTopicInfo.comment.Replace("\\n", "\n");
                        //クリア情報 0:クリア前, 1:クリア後
                        var clearInfoFlag = (int) topic[index++];

                        //学習　クリア/なし 1:クリア 0:なし
                        roleplayTopicInfo.isLearnClear = (int) topic[index++] == 1;
                        //実践　クリア/なし 1:クリア 0:なし
                        roleplayTopicInfo.isPracticeClear = (int) topic[index++] == 1;
                        //トライ　クリア/なし 1:クリア 0:なし
                        roleplayTopicInfo.isTryClear = (int) topic[index++] == 1;

                        // クリア前
                        if (clearInfoFlag == 0)
                        {
                            // Only a clear flag of exactly 0 takes this branch. An uncleared topic
                            // reads the first-clear reward from position 11 and then skips the
                            // per-mode reward list at 12.
                            roleplayTopicInfo.isClear = false;

                            // 初回クリア報酬
                            var firstRewardList = topic[index++].OfType<JsonData>().ToList();

                            // FirstReward is filled only when all five values are present. Any
                            // other count leaves it holding whatever values it already had, with
                            // no error. Because OfType runs before ToList, a count of five means
                            // five non-null values.
                            if (firstRewardList.Count == 5)
                            {
                                // index2 walks the reward fields in a fixed order: item type, item
                                // id, item count, point type, point count. Every reward array in
                                // this file is read in that order; for example [1, 200, 3, 0, 0]
                                // gives itemType 1, itemId 200, itemNum 3 and both point values 0.
                                var index2 = 0;
                                roleplayTopicInfo.FirstReward.itemType = (int) firstRewardList[index2++];
                                roleplayTopicInfo.FirstReward.itemId = (int) firstRewardList[index2++];
                                roleplayTopicInfo.FirstReward.itemNum = (int) firstRewardList[index2++];
                                roleplayTopicInfo.FirstReward.pointType = (int) firstRewardList[index2++];
                                roleplayTopicInfo.FirstReward.pointNum = (int) firstRewardList[index2++];
                            }
                            
                            // リワード
                            index++;
                        }
                        // クリア後
                        else
                        {
                            // Any clear flag other than 0 lands here, including unexpected values.
                            // Cleared topics skip the first-clear reward at position 11 and read
                            // the per-mode reward list at position 12 instead.
                            roleplayTopicInfo.isClear = true;
                            // 初回クリア報酬
                            index++;

                            // rewardListIndex counts the entries as they are read, including
                            // entries of the wrong length, so place decides the mode: first entry
                            // learn, second practice, third try.
                            var rewardListIndex = 0;

                            foreach (var rewardList in topic[index++].OfType<JsonData>())
                            {
                                // Writes each reward entry's array flag and JSON text to the Unity
                                // log, one line per reward of every cleared topic.
                                UnityEngine.Debug.Log(rewardList.IsArray.ToString() + rewardList.ToJson());
                                // A fresh Reward is made for each entry, so an entry of the wrong
                                // length still fills its slot, with a Reward that keeps its
                                // starting values.
                                var reward = new Reward();
                                var rewardInfo = rewardList.OfType<JsonData>().ToList();

                                // Only entries of exactly five elements copy their values. For
                                // example [2, 15, 1, 0, 0] gives itemType 2, itemId 15 and itemNum
                                // 1.
                                if (rewardList.Count == 5)
                                {
                                    var index2 = 0;
                                    reward.itemType = (int) rewardInfo[index2++];
                                    reward.itemId = (int) rewardInfo[index2++];
                                    reward.itemNum = (int) rewardInfo[index2++];
                                    reward.pointType = (int) rewardInfo[index2++];
                                    reward.pointNum = (int) rewardInfo[index2++];
                                }

                                // Place in the list maps to a mode: 0 learn, 1 practice, 2 try.
                                // Entries after the third are parsed and then dropped. A list of
                                // two entries leaves TryReward as it was before parsing.
                                switch (rewardListIndex)
                                {
                                    //学習リワード
                                    case 0:
                                        roleplayTopicInfo.LearnReward = reward;
                                        break;

                                    //実践リワード
                                    case 1:
                                        roleplayTopicInfo.PracticeReward = reward;
                                        break;

                                    //トライリワード
                                    case 2:
                                        roleplayTopicInfo.TryReward = reward;
                                        break;
                                }

                                // The counter is raised after the switch so that the first entry
                                // maps to case 0.
                                rewardListIndex++;
                            }
                        }

                        //プレミアムロック
                        roleplayTopicInfo.isPremiumLock = (int) topic[index++] == 1;

                        // A topic is added only after all its fields, the premium lock included,
                        // have been read. A failure midway aborts the whole parse, so the list is
                        // never returned with a half-built topic in it.
                        param.roleplayTopicLists.Add(roleplayTopicInfo);
                        topicNo++;
                    }

                    param.responseRawData = result.responseRawData;
                    return param;
                }
                catch (Exception exception)
                {
                    // Any read failure in any topic discards the whole list; the caller gets null
                    // instead of the topics that did parse.
                    UnityEngine.Debug.LogError(exception);
                    return null;
                }
            }
        }

        #endregion

        #region スタート

        /// <summary>
        /// API Roleplay/start
        /// </summary>
        [Serializable]
        public class RoleplayStartResponse
        {
            /// <summary>
            /// レスポンスコード
            /// </summary>
            public int responseCode;

            /// <summary>
            /// KJE判定　1：KJEユーザ　2：一般ユーザ
            /// </summary>
            public bool isKJE;

            /// <summary>
            /// 返答JSONコード
            /// </summary>
            public string responseRawData = string.Empty;

            /// <summary>
            /// API返却結果 -> RoleplayStartResponse解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static RoleplayStartResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    // A null or failed result returns null before any payload is read.
                    return null;
                }

                try
                {
                    var param = new RoleplayStartResponse();
                    param.responseCode = (int) result.responseCode;
                    // Only position 1 is read. isKJE is true for the value 1 alone, so 2 and any
                    // other number give false.
                    int counter = 1;
                    // KJE判定　1：KJEユーザ　2：一般ユーザ
                    param.isKJE = (int) result.responseData[counter++] == 1;
                    param.responseRawData = result.responseRawData;
                    return param;
                }
                catch (Exception exception)
                {
                    // A missing position 1 or a value that is not an int ends up here and gives
                    // null.
                    UnityEngine.Debug.LogError(exception);
                    return null;
                }
            }
        }

        #endregion

        #region 終了

        /// <summary>
        /// API Roleplay/end
        /// </summary>
        public partial class RoleplayEndResponse
        {
            /// <summary>
            /// ロールプレイ終了
            /// </summary>
            public StudyEnd studyEnd = new StudyEnd();

            /// <summary>
            /// 返答JSONコード
            /// </summary>
            public string responseRawData = string.Empty;

            /// <summary>
            /// API返却結果 -> RoleplayEndResponse解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static RoleplayEndResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    // The same guard as the other parsers: nothing is read from a null or failed
                    // result.
                    return null;
                }

                try
                {
                    // Layout of responseData from position 1: middle item number, middle item
                    // name, small item number, small item name, lpt, four evaluation scores,
                    // judgement, reward array, exp gained, level-up flag, level-up reward array,
                    // and user info array, fifteen slots in all.
                    var param = new RoleplayEndResponse();
                    param.responseCode = (int) result.responseCode;
                    var counter = 1;

                    // miドル小項目番号
                    param.studyEnd.middleItemNo = (int) result.responseData[counter++];

                    // miドル小項目名（現地語）
                    var mdlitemNmL = result.responseData[counter++];
                    // A JSON null middle-item name is skipped and middleItemName keeps the value
                    // the new StudyEnd already held. The counter has already moved on, so the
                    // later slots stay aligned.
                    if (mdlitemNmL != null)
                        param.studyEnd.middleItemName = (string) mdlitemNmL;

                    // 小項目番号
                    param.studyEnd.smallItemNo = (int) result.responseData[counter++];
                    // 小項目名（現地語）
                    param.studyEnd.smallItemName = (string) result.responseData[counter++];
                    // LPT(経験値値付与量)
                    param.studyEnd.lpt = (int) result.responseData[counter++];
                    // 発音評価
                    param.studyEnd.pronunciationEval = (int) result.responseData[counter++];
                    // 印象評価
                    param.studyEnd.impressionEval = (int) result.responseData[counter++];
                    // 流暢さ評価
                    param.studyEnd.fluencyEval = (int) result.responseData[counter++];
                    // 会話評価
                    param.studyEnd.talkEval = (int) result.responseData[counter++];
                    // 判定 正解：1/ 不正解：0/ 発展トピック解放（アイテム獲得）：-1
                    param.studyEnd.judgement = (int) result.responseData[counter++];

                    // 今回の獲得報酬 条件:正解でなく、発展トピック解放の場合(judgement = -1) 報酬が無い場合があります。

                    // 報酬情報
                    var rewardInfo =
                        result.responseData[counter++].OfType<JsonData>().ToList();
                    // A non-empty reward list must hold all five values; a list of one to four
                    // throws an out-of-range exception and the whole parse returns null. An empty
                    // list leaves the reward untouched, which covers a judgement of -1 that comes
                    // without a reward.
                    if (rewardInfo.Count > 0)
                    {
                        var index2 = 0;
                        param.studyEnd.reward.itemType = (int) rewardInfo[index2++];
                        param.studyEnd.reward.itemId = (int) rewardInfo[index2++];
                        param.studyEnd.reward.itemNum = (int) rewardInfo[index2++];
                        param.studyEnd.reward.pointType = (int) rewardInfo[index2++];
                        param.studyEnd.reward.pointNum = (int) rewardInfo[index2++];
                    }

                    // レベルアップもあるときには一番最後に以下３個追加
                    // 今回の獲得経験値
                    param.studyEnd.getExp = (int) result.responseData[counter++];
                    // レベルアップフラグ
                    param.studyEnd.isLevelUp = (int) result.responseData[counter++];

                    // レベルアップ報酬
                    var levelUpReward = result.responseData[counter++].OfType<JsonData>().ToList();
                    // A non-empty level-up array is [base level, new level, [reward, reward,
                    // ...]]; an empty one leaves levelUpReward as it was. For example [4, 5, [[1,
                    // 10, 2, 0, 0]]] gives baseLevel 4, updateLevel 5 and one Reward.
                    if (levelUpReward.Count > 0)
                    {
                        var index2 = 0;
                        var lvReward = new LevelUpReward();

                        lvReward.baseLevel = (int) levelUpReward[index2++];
                        lvReward.updateLevel = (int) levelUpReward[index2++];

                        // The third element is a list of five-value reward arrays, read without a
                        // length check, so each one must have all five values or the parse fails
                        // and returns null.
                        foreach (var reward in levelUpReward[index2++].OfType<JsonData>())
                        {
                            var index3 = 0;
                            var rw = new Reward();

                            rw.itemType = (int) reward[index3++];
                            rw.itemId = (int) reward[index3++];
                            rw.itemNum = (int) reward[index3++];
                            rw.pointType = (int) reward[index3++];
                            rw.pointNum = (int) reward[index3++];

                            lvReward.rewardList.Add(rw);
                        }

                        // levelUpReward is replaced only when a level-up array was present;
                        // otherwise it keeps what the new StudyEnd started with.
                        param.studyEnd.levelUpReward = lvReward;
                    }

                    // target2 => userInfo
                    var targetinfo = result.responseData[counter++].OfType<JsonData>().ToList();
                    // User info is an array: 0 level, 1 battery, 2 max battery, 3 next recovery
                    // time as an int, 4 current exp, 5 max exp, 6 currency array. Every slot must
                    // be present for the parse to succeed.
                    int index = 0;
                    // ユーザレベル
                    param.studyEnd.userInfo.level = (int) targetinfo[index++];
                    // ユーザ所持アニバッテリー数
                    param.studyEnd.userInfo.battery = (int) targetinfo[index++];
                    // ユーザバッテリー上限数
                    param.studyEnd.userInfo.maxBattery = (int) targetinfo[index++];
                    // 次回回復日時
                    param.studyEnd.userInfo.batteryDate = (int) targetinfo[index++];
                    // ユーザ現在経験値
                    param.studyEnd.userInfo.nowExp = (int) targetinfo[index++];
                    // ユーザ最大経験値
                    param.studyEnd.userInfo.maxExp = (int) targetinfo[index++];
                    // ユーザ通貨情報
                    var userCurrencyList = targetinfo[index++].OfType<JsonData>().ToList();
                    // Currency reads start at position 1, so element 0 of the currency array is
                    // not read. With [x, 120, 35, 7] material becomes 120, gold 35 and iinePoint
                    // 7.
                    var userCurrencyCounter = 1;
                    //現在の素材数
                    param.studyEnd.userInfo.currency.material = (int) userCurrencyList[userCurrencyCounter++];
                    //現在の小判数
                    param.studyEnd.userInfo.currency.gold = (int) userCurrencyList[userCurrencyCounter++];
                    //現在のiinePT数
                    param.studyEnd.userInfo.currency.iinePoint = (int) userCurrencyList[userCurrencyCounter++];

                    // The raw text is kept alongside the parsed values for callers that need
                    // fields this parser does not read.
                    param.responseRawData = result.responseRawData;
                    return param;
                }
                catch (Exception exception)
                {
                    // Any slot that is missing or of the wrong type in any of the fifteen
                    // positions ends here, and the caller gets null.
                    UnityEngine.Debug.LogError(exception);
                    return null;
                }
            }
        }

        #endregion

        #region 退会

        /// <summary>
        /// API Roleplay/end
        /// </summary>
        [Serializable]
        public class RoleplayRetireResponse
        {
            /// <summary>
            /// レスポンスコード
            /// </summary>
            public int responseCode;

            /// <summary>
            /// ユーザ情報
            /// </summary>
            public ResponseUserInfo responseUserInfo = new ResponseUserInfo();

            /// <summary>
            /// 返答JSONコード
            /// </summary>
            public string responseRawData = string.Empty;

            /// <summary>
            /// API返却結果 -> RoleplayRetireResponse解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static RoleplayRetireResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    // Returns null before any read when the request itself failed.
                    return null;
                }

                try
                {
                    var param = new RoleplayRetireResponse();
                    param.responseCode = (int) result.responseCode;
                    // Only position 1 is read: a user info array with the same layout as the one
                    // at the end of the roleplay end response.
                    int counter = 1;

                    // target2
                    var target2 = result.responseData[counter++].OfType<JsonData>().ToList();
                    int index = 0;
                    // ユーザレベル
                    param.responseUserInfo.level = (int) target2[index++];
                    // ユーザ所持アニバッテリー数
                    param.responseUserInfo.battery = (int) target2[index++];
                    // ユーザバッテリー上限数
                    param.responseUserInfo.maxBattery = (int) target2[index++];
                    // 次回回復日時
                    param.responseUserInfo.batteryDate = (int) target2[index++];
                    // ユーザ現在経験値
                    param.responseUserInfo.nowExp = (int) target2[index++];
                    // ユーザ最大経験値
                    param.responseUserInfo.maxExp = (int) target2[index++];

                    // ユーザ通貨情報
                    var userCurrencyList = target2[index++].OfType<JsonData>().ToList();
                    // The currency layout is the same as above: element 0 is skipped and elements
                    // 1 to 3 give material, gold and iinePoint. ToList runs after OfType, so a
                    // null element earlier in the array would shift these positions.
                    var userCurrencyCounter = 1;
                    //現在の素材数
                    param.responseUserInfo.currency.material = (int) userCurrencyList[userCurrencyCounter++];
                    //現在の小判数
                    param.responseUserInfo.currency.gold = (int) userCurrencyList[userCurrencyCounter++];
                    //現在のiinePT数
                    param.responseUserInfo.currency.iinePoint = (int) userCurrencyList[userCurrencyCounter++];

                    // Set only once the user info parses, so a returned object never pairs raw
                    // text with unparsed fields.
                    param.responseRawData = result.responseRawData;
                    return param;
                }
                catch (Exception exception)
                {
                    // A short user info or currency array gives an out-of-range exception, which
                    // is logged here before null is returned.
                    UnityEngine.Debug.LogError(exception);
                    return null;
                }
            }
        }

        #endregion

        #endregion

        #region ディクテーショントップ

        #region 言いたい言葉のパックリストAPI(学習画面)

        /// <summary>
        /// API Roleplay/speakpacklist
        /// </summary>
        [Serializable]
        public class SayItPackListResponse
        {
            /// <summary>
            /// レスポンスコード
            /// </summary>
            public int responseCode;

            /// <summary>
            /// パック情報 
            /// </summary>
            public List<PackInfo> packInfoList = new List<PackInfo>();

            /// <summary>
            /// 返答JSONコード
            /// </summary>
            public string responseRawData = "";

            /// <summary>
            /// API返却結果 -> SayItPackListResponse解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static SayItPackListResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    // A failed request returns null without reading the pack list.
                    return null;
                }

                try
                {
                    var param = new SayItPackListResponse();
                    param.responseCode = (int) result.responseCode;
                    // Position 1 holds the pack array, and each pack is read by position: 0 id, 1
                    // name, 2 battery, 3 level, 4 favorite flag, 5 review flag, 6 reward array, 7
                    // premium lock. The two flags are true only for the value 1.
                    var counter = 1;

                    foreach (var packInfo in result.responseData[counter++].OfType<JsonData>())
                    {
                        var index = 0;
                        var packInformation = new PackInfo();

                        // パックID
                        packInformation.packId = (int) packInfo[index++];
                        // パック名 
                        packInformation.packName = (string) packInfo[index++];
                        // バッテリ
                        packInformation.battery = (int) packInfo[index++];
                        // プレイヤーレベル
                        packInformation.level = (int) packInfo[index++];
                        // お気に入りフラグ
                        packInformation.favoriteFlg = (int) packInfo[index++] == 1;
                        //確認済みフラグ
                        packInformation.reviewFlg = (int) packInfo[index++] == 1;

                        // Slot 6 is consumed even when its length is not five, so the premium lock
                        // is still read from slot 7.
                        var reward = packInfo[index++].OfType<JsonData>().ToList();
                        // Any count other than five leaves ConstantReward with its prior values
                        // and raises no error. The end responses differ: they accept any non-empty
                        // list and need five values.
                        if (reward.Count == 5)
                        {
                            var index2 = 0;
                            packInformation.ConstantReward.itemType = (int) reward[index2++];
                            packInformation.ConstantReward.itemId = (int) reward[index2++];
                            packInformation.ConstantReward.itemNum = (int) reward[index2++];
                            packInformation.ConstantReward.pointType = (int) reward[index2++];
                            packInformation.ConstantReward.pointNum = (int) reward[index2++];
                        }

                        //プレミアムロック
                        packInformation.isPremiumLock = (int) packInfo[index++] == 1;

                        // Packs keep the order the server sent.
                        param.packInfoList.Add(packInformation);
                    }

                    param.responseRawData = result.responseRawData;
                    return param;
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogError(exception);
                    // One malformed pack discards the whole list and null is returned.
                    return null;
                }
            }
        }

        #endregion

        #endregion

        #region ディクテーションスタートAPI

        /// <summary>
        /// API Roleplay/speakstart
        /// </summary>
        [Serializable]
        public class SayItStartResponse
        {
            /// <summary>
            /// レスポンスコード
            /// </summary>
            public int responseCode;

            /// <summary>
            /// 出題リスト
            /// </summary>
            public QuestionInfo questionInfo;

            /// <summary>
            /// KJE判定　1：KJEユーザ　2：一般ユーザ
            /// </summary>
            public bool isKJE;

            /// <summary>
            /// 返答JSONコード
            /// </summary>
            public string responseRawData = "";

            /// <summary>
            /// API返却結果 -> SayItStartResponse解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static SayItStartResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    // A null or failed result gives null without touching the question data.
                    return null;
                }

                try
                {
                    var param = new SayItStartResponse();
                    param.responseCode = (int) result.responseCode;
                    // Top-level layout: position 1 question count, position 2 question array,
                    // position 3 user-type value.
                    var counter = 1;

                    // questionInfo has no initializer, so it is null on any instance not built
                    // here. It is created before the loop so questions can be appended to its
                    // list.
                    param.questionInfo = new QuestionInfo();
                    //出題単語数
                    param.questionInfo.questionNum = (int) result.responseData[counter++];

                    // Each question is an array: 0 image id, 1 translated text, 2 hint text, 3
                    // dictionary id. questionNum, read just above, is not compared with how many
                    // questions arrive here.
                    foreach (var questionInfo in result.responseData[counter++].OfType<JsonData>())
                    {
                        var index = 0;
                        var questionInformation = new Question();

                        // お題画像ID（バッテリ「お題画像ID」に準拠）
                        questionInformation.imageId = (int) questionInfo[index++];
                        // 和訳文章
                        questionInformation.questionText = (string) questionInfo[index++];
                        // ヒントテキスト
                        questionInformation.hintText = (string) questionInfo[index++];
                        // 辞書ID
                        questionInformation.dictionaryId = (int) questionInfo[index++];

                        // Questions keep server order, and a null entry is skipped by OfType.
                        param.questionInfo.questionList.Add(questionInformation);
                    }

                    // KJE判定　1：KJEユーザ　2：一般ユーザ
                    param.isKJE = (int) result.responseData[counter++] == 1;

                    param.responseRawData = result.responseRawData;
                    return param;
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogError(exception);
                    // A question missing any of its four fields fails the whole parse and null
                    // comes back.
                    return null;
                }
            }
        }

        #endregion

        #region ディクテーション終了

        /// <summary>
        /// API Roleplay/speakend
        /// </summary>
        [Serializable]
        public class SayItEndResponse
        {
            /// <summary>
            /// レスポンスコード
            /// </summary>
            public int responseCode;

            /// <summary>
            /// ロールプレイ終了
            /// </summary>
            public StudyEnd sayitEnd = new StudyEnd();

            /// <summary>
            /// 返答JSONコード
            /// </summary>
            public string responseRawData = "";

            /// <summary>
            /// API返却結果 -> SayItEndResponse解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static SayItEndResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    // The same early null for a missing or unsuccessful result.
                    return null;
                }

                try
                {
                    var param = new SayItEndResponse();
                    param.responseCode = (int) result.responseCode;
                    // Layout from position 1: small item number, small item name, correct count,
                    // question count, three evaluation scores, judgement, reward, exp gained,
                    // level-up flag, level-up reward, and user info, thirteen slots. The same
                    // StudyEnd type is used as for roleplay, but the middle item, lpt and talk
                    // evaluation are not read, so they keep their starting values.
                    var counter = 1;

                    // デフォルトのXXItemNoは小項目を指す
                    // 小項目番号
                    param.sayitEnd.smallItemNo = (int) result.responseData[counter++];
                    // 小項目名（現地語）
                    param.sayitEnd.smallItemName = (string) result.responseData[counter++];
                    // 正解した単語数
                    param.sayitEnd.correctNum = (int) result.responseData[counter++];
                    // 出題単語数
                    param.sayitEnd.questionsNum = (int) result.responseData[counter++];
                    // 発音評価
                    param.sayitEnd.pronunciationEval = (int) result.responseData[counter++];
                    // 印象評価
                    param.sayitEnd.impressionEval = (int) result.responseData[counter++];
                    // 流暢さ評価
                    param.sayitEnd.fluencyEval = (int) result.responseData[counter++];
                    // 判定 正解：1/ 不正解：0/ 発展トピック解放（アイテム獲得）：-1
                    param.sayitEnd.judgement = (int) result.responseData[counter++];
                    // 今回の獲得報酬 条件:正解でなく、発展トピック解放の場合(judgement = -1) 報酬が無い場合があります。
                    // 報酬情報
                    var rewardInfo =
                        result.responseData[counter++].OfType<JsonData>().ToList();
                    // Filled only when the list is non-empty, and then all five values must be
                    // there, or the parse fails. An empty list leaves sayitEnd.reward at its
                    // starting values.
                    if (rewardInfo.Count > 0)
                    {
                        var index2 = 0;
                        param.sayitEnd.reward.itemType = (int) rewardInfo[index2++];
                        param.sayitEnd.reward.itemId = (int) rewardInfo[index2++];
                        param.sayitEnd.reward.itemNum = (int) rewardInfo[index2++];
                        param.sayitEnd.reward.pointType = (int) rewardInfo[index2++];
                        param.sayitEnd.reward.pointNum = (int) rewardInfo[index2++];
                    }

                    // レベルアップもあるときには一番最後に以下３個追加
                    // 今回の獲得経験値
                    param.sayitEnd.getExp = (int) result.responseData[counter++];
                    // レベルアップフラグ
                    param.sayitEnd.isLevelUp = (int) result.responseData[counter++];

                    // レベルアップ報酬
                    var levelUpReward = result.responseData[counter++].OfType<JsonData>().ToList();
                    // Same level-up layout as the roleplay end response: the base level, the new
                    // level, then a list of five-value rewards.
                    if (levelUpReward.Count > 0)
                    {
                        var index2 = 0;
                        var lvReward = new LevelUpReward();

                        lvReward.baseLevel = (int) levelUpReward[index2++];
                        lvReward.updateLevel = (int) levelUpReward[index2++];

                        // The third element holds the reward arrays; each adds one Reward to
                        // lvReward.rewardList in the order sent.
                        foreach (var reward in levelUpReward[index2++].OfType<JsonData>())
                        {
                            var index3 = 0;
                            var rw = new Reward();

                            rw.itemType = (int) reward[index3++];
                            rw.itemId = (int) reward[index3++];
                            rw.itemNum = (int) reward[index3++];
                            rw.pointType = (int) reward[index3++];
                            rw.pointNum = (int) reward[index3++];

                            lvReward.rewardList.Add(rw);
                        }

                        param.sayitEnd.levelUpReward = lvReward;
                    }

                    // target2 => userInfo
                    var targetinfo = result.responseData[counter++].OfType<JsonData>().ToList();
                    // The user info layout is the same as in the roleplay end response, with seven
                    // slots ending in the currency array.
                    int index = 0;
                    // ユーザレベル
                    param.sayitEnd.userInfo.level = (int) targetinfo[index++];
                    // ユーザ所持アニバッテリー数
                    param.sayitEnd.userInfo.battery = (int) targetinfo[index++];
                    // ユーザバッテリー上限数
                    param.sayitEnd.userInfo.maxBattery = (int) targetinfo[index++];
                    // 次回回復日時
                    param.sayitEnd.userInfo.batteryDate = (int) targetinfo[index++];
                    // ユーザ現在経験値
                    param.sayitEnd.userInfo.nowExp = (int) targetinfo[index++];
                    // ユーザ最大経験値
                    param.sayitEnd.userInfo.maxExp = (int) targetinfo[index++];
                    // ユーザ通貨情報
                    var userCurrencyList = targetinfo[index++].OfType<JsonData>().ToList();
                    // Element 0 of the currency array is skipped; with [x, 40, 6, 9] material
                    // becomes 40, gold 6 and iinePoint 9. Fewer than four elements throws, and
                    // null is returned.
                    var userCurrencyCounter = 1;
                    //現在の素材数
                    param.sayitEnd.userInfo.currency.material = (int) userCurrencyList[userCurrencyCounter++];
                    //現在の小判数
                    param.sayitEnd.userInfo.currency.gold = (int) userCurrencyList[userCurrencyCounter++];
                    //現在のiinePT数
                    param.sayitEnd.userInfo.currency.iinePoint = (int) userCurrencyList[userCurrencyCounter++];

                    param.responseRawData = result.responseRawData;
                    return param;
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogError(exception);
                    // A failure in any of the thirteen slots discards the whole result.
                    return null;
                }
            }
        }

        #endregion

        #region ディクテーション退会

        /// <summary>
        /// API Roleplay/speakretire
        /// </summary>
        [Serializable]
        public class SayItRetireResponse
        {
            /// <summary>
            /// レスポンスコード
            /// </summary>
            public int responseCode;

            /// <summary>
            /// ユーザ情報
            /// </summary>
            public ResponseUserInfo responseUserInfo = new ResponseUserInfo();

            /// <summary>
            /// 返答JSONコード
            /// </summary>
            public string responseRawData = "";

            /// <summary>
            /// API返却結果 -> SayItRetireResponse解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static SayItRetireResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    // No payload is read when the request did not succeed.
                    return null;
                }

                try
                {
                    var param = new SayItRetireResponse();
                    param.responseCode = (int) result.responseCode;
                    // Only position 1 is read, holding the same user info array as the end
                    // responses.
                    int counter = 1;

                    // target2
                    var target2 = result.responseData[counter++].OfType<JsonData>().ToList();
                    int index = 0;
                    // ユーザレベル
                    param.responseUserInfo.level = (int) target2[index++];
                    // ユーザ所持アニバッテリー数
                    param.responseUserInfo.battery = (int) target2[index++];
                    // ユーザバッテリー上限数
                    param.responseUserInfo.maxBattery = (int) target2[index++];
                    // 次回回復日時
                    param.responseUserInfo.batteryDate = (int) target2[index++];
                    // ユーザ現在経験値
                    param.responseUserInfo.nowExp = (int) target2[index++];
                    // ユーザ最大経験値
                    param.responseUserInfo.maxExp = (int) target2[index++];

                    // ユーザ通貨情報
                    var userCurrencyList = target2[index++].OfType<JsonData>().ToList();
                    // Reading starts at currency element 1, matching the other user info parsers.
                    var userCurrencyCounter = 1;
                    //現在の素材数
                    param.responseUserInfo.currency.material = (int) userCurrencyList[userCurrencyCounter++];
                    //現在の小判数
                    param.responseUserInfo.currency.gold = (int) userCurrencyList[userCurrencyCounter++];
                    //現在のiinePT数
                    param.responseUserInfo.currency.iinePoint = (int) userCurrencyList[userCurrencyCounter++];

                    param.responseRawData = result.responseRawData;
                    return param;
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogError(exception);
                    // Logged, and null is returned just as for the roleplay retire response.
                    return null;
                }
            }
        }

        #endregion

        #region ディクテーションお気に入り登録

        /// <summary>
        /// API Roleplay/speakfavorite
        /// </summary>
        [Serializable]
        public class SayItFavoriteResponse
        {
            /// <summary>
            /// レスポンスコード
            /// </summary>
            public int responseCode;

            /// <summary>
            /// 返答JSONコード
            /// </summary>
            public string responseRawData = "";

            /// <summary>
            /// API返却結果 -> SayItFavoriteResponse解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static SayItFavoriteResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    // A null or failed result gives null.
                    return null;
                }

                try
                {
                    // Only the response code and raw text are kept. responseData is never indexed,
                    // so with a successful result this parse only fails if reading responseCode
                    // throws.
                    var param = new SayItFavoriteResponse();
                    param.responseCode = (int) result.responseCode;

                    param.responseRawData = result.responseRawData;
                    return param;
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogError(exception);
                    return null;
                }
            }
        }

        #endregion

        #region 単語追加API

        /// <summary>
        /// API Roleplay/speakwordadd
        /// </summary>
        [Serializable]
        public class SayItWordAddResponse
        {
            /// <summary>
            /// レスポンスコード
            /// </summary>
            public int responseCode;

            /// <summary>
            /// 返答JSONコード
            /// </summary>
            public string responseRawData = "";

            /// <summary>
            /// API返却結果 -> SayItWordAddResponse解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static SayItWordAddResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    // A null or failed result returns null.
                    return null;
                }

                try
                {
                    // Like the favorite response, this reads nothing from responseData; a
                    // successful result always yields an object.
                    var param = new SayItWordAddResponse();
                    param.responseCode = (int) result.responseCode;

                    param.responseRawData = result.responseRawData;
                    return param;
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogError(exception);
                    return null;
                }
            }
        }

        #endregion

        #region 単語リセットAPI

        /// <summary>
        /// API Roleplay/difordelete
        /// </summary>
        [Serializable]
        public class SayItWordResetResponse
        {
            /// <summary>
            /// レスポンスコード
            /// </summary>
            public int responseCode;

            /// <summary>
            /// 返答JSONコード
            /// </summary>
            public string responseRawData = string.Empty;

            /// <summary>
            /// API返却結果 -> SayItWordResetResponse解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static SayItWordResetResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    // A null or failed result gives null here too.
                    return null;
                }

                try
                {
                    // Only the code and raw text are copied, so the server's payload has no effect
                    // on the result.
                    var param = new SayItWordResetResponse();
                    param.responseCode = (int) result.responseCode;

                    param.responseRawData = result.responseRawData;
                    return param;
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogError(exception);
                    return null;
                }
            }
        }

        #endregion

        #region 単語削除API

        /// <summary>
        /// API Roleplay/speakworddelete
        /// </summary>
        [Serializable]
        public class SayItWordDelResponse
        {
            /// <summary>
            /// レスポンスコード
            /// </summary>
            public int responseCode;

            /// <summary>
            /// 返答JSONコード
            /// </summary>
            public string responseRawData = "";

            /// <summary>
            /// API返却結果 -> SayItWordDelResponse解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static SayItWordDelResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    // A null or failed result gives null.
                    return null;
                }

                try
                {
                    // No payload fields are read; a successful result is enough for a non-null
                    // object.
                    var param = new SayItWordDelResponse();
                    param.responseCode = (int) result.responseCode;

                    param.responseRawData = result.responseRawData;
                    return param;
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogError(exception);
                    return null;
                }
            }
        }

        #endregion

        #region 単語リストAPI

        /// <summary>
        /// API Roleplay/speakworddelete
        /// </summary>
        [Serializable]
        public class SayItWordListResponse
        {
            /// <summary>
            /// レスポンスコード
            /// </summary>
            public int responseCode;

            /// <summary>
            /// 文章リスト　id
            /// </summary>
            public List<SayItVocabraly> vocabularyList;

            /// <summary>
            /// 返答JSONコード
            /// </summary>
            public string responseRawData = "";

            /// <summary>
            /// API返却結果 -> SayItWordListResponse解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static SayItWordListResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    // A failed request gives null and leaves the word list unbuilt.
                    return null;
                }

                try
                {
                    var param = new SayItWordListResponse();
                    param.responseCode = (int) result.responseCode;
                    // Position 1 holds the word array; nothing else is read.
                    var counter = 1;

                    // vocabularyList has no initializer, so it is null until this line. An empty
                    // server array yields an empty list, not null.
                    param.vocabularyList = new List<SayItVocabraly>();
                    foreach (var wordInfo in result.responseData[counter++].OfType<JsonData>())
                    {
                        // Only element 0 of each entry is read, as wordId, and any further
                        // elements are ignored. For example [[12], [40, 1]] gives word ids 12 and
                        // 40.
                        var index = 0;

                        var information = new SayItVocabraly();

                        information.wordId = (int) wordInfo[index++];

                        param.vocabularyList.Add(information);
                    }

                    param.responseRawData = result.responseRawData;
                    return param;
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogError(exception);
                    // An entry whose first element is missing or not an int gives null for the
                    // whole list.
                    return null;
                }
            }
        }

        #endregion

        #region 文章追加API

        /// <summary>
        /// API Roleplay/speaksentenceadd
        /// </summary>
        [Serializable]
        public class SayItSentenceAddResponse
        {
            /// <summary>
            /// レスポンスコード
            /// </summary>
            public int responseCode;

            /// <summary>
            /// 返答JSONコード
            /// </summary>
            public string responseRawData = "";

            /// <summary>
            /// API返却結果 -> SayItSentenceAddResponse解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static SayItSentenceAddResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    // A null or failed result gives null.
                    return null;
                }

                try
                {
                    // Nothing from responseData is read; the object holds only the code and the
                    // raw text.
                    var param = new SayItSentenceAddResponse();
                    param.responseCode = (int) result.responseCode;

                    param.responseRawData = result.responseRawData;
                    return param;
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogError(exception);
                    return null;
                }
            }
        }

        #endregion

        #region 文章リセットAPI

        /// <summary>
        /// API Roleplay/difordelete
        /// </summary>
        public class SayItSentenceResetResponse
        {
            /// <summary>
            /// レスポンスコード
            /// </summary>
            public int responseCode;

            /// <summary>
            /// 返答JSONコード
            /// </summary>
            public string responseRawData = string.Empty;

            /// <summary>
            /// API返却結果 -> SayItSentenceResetResponse解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static SayItSentenceResetResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    // A null or failed result gives null.
                    return null;
                }

                try
                {
                    // As with the other reset response, only the code and raw text are kept.
                    var param = new SayItSentenceResetResponse();
                    param.responseCode = (int) result.responseCode;

                    param.responseRawData = result.responseRawData;
                    return param;
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogError(exception);
                    return null;
                }
            }
        }

        #endregion

        #region 文章削除API

        /// <summary>
        /// API Roleplay/speaksentencedelete
        /// </summary>
        [Serializable]
        public class SayItSentenceDelResponse
        {
            /// <summary>
            /// レスポンスコード
            /// </summary>
            public int responseCode;

            /// <summary>
            /// 返答JSONコード
            /// </summary>
            public string responseRawData = "";

            /// <summary>
            /// API返却結果 -> SayItSentenceDelResponse解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static SayItSentenceDelResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    // A null or failed result gives null.
                    return null;
                }

                try
                {
                    // The payload is not read; a successful result always produces an object.
                    var param = new SayItSentenceDelResponse();
                    param.responseCode = (int) result.responseCode;

                    param.responseRawData = result.responseRawData;
                    return param;
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogError(exception);
                    return null;
                }
            }
        }

        #endregion

        #region 文章リストAPI

        /// <summary>
        /// API Roleplay/speaksentencelist
        /// </summary>
        [Serializable]
        public class SayItSentenceListResponse
        {
            /// <summary>
            /// レスポンスコード
            /// </summary>
            public int responseCode;

            /// <summary>
            /// 文章リスト　id
            /// </summary>
            public List<SayItSentence> sentenceList;

            /// <summary>
            /// 返答JSONコード
            /// </summary>
            public string responseRawData = "";

            /// <summary>
            /// API返却結果 -> SayItSentenceListResponse解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static SayItSentenceListResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    // A failed request gives null before the sentence list is built.
                    return null;
                }

                try
                {
                    var param = new SayItSentenceListResponse();
                    param.responseCode = (int) result.responseCode;
                    var counter = 1;

                    // sentenceList is null on instances not built here. It is created before the
                    // loop, so an empty server array gives an empty list.
                    param.sentenceList = new List<SayItSentence>();
                    foreach (var sentenceInfo in result.responseData[counter++].OfType<JsonData>())
                    {
                        var index = 0;

                        var information = new SayItSentence();

                        // Only element 0 of each sentence entry is read, as its id; [[3], [8]]
                        // gives ids 3 and 8.
                        information.id = (int) sentenceInfo[index++];

                        param.sentenceList.Add(information);
                    }

                    param.responseRawData = result.responseRawData;
                    return param;
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogError(exception);
                    // One bad entry discards the whole list and null is returned.
                    return null;
                }
            }
        }

        #endregion

        /// <summary>
        /// API Roleplay/load
        /// </summary>
        [Serializable]
        public partial class SettingLoadResponse
        {
            /// <summary>
            /// レスポンスコード
            /// </summary>
            public int responseCode;
        }

        /// <summary>
        /// API Roleplay/dict
        /// </summary>
        [Serializable]
        public class SettingDictResponse
        {
            /// <summary>
            /// レスポンスコード
            /// </summary>
            public int responseCode;

            /// <summary>
            /// 返答JSONコード
            /// </summary>
            public string responseRawData = string.Empty;

            /// <summary>
            /// API返却結果 -> SettingDictResponse解析
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static SettingDictResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    // A null or failed result gives null.
                    return null;
                }

                try
                {
                    // Keeps only the response code and the raw text, leaving any payload for
                    // callers to read from responseRawData.
                    var param = new SettingDictResponse();
                    param.responseCode = (int) result.responseCode;
                    param.responseRawData = result.responseRawData;
                    return param;
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogError(exception);
                    return null;
                }
            }
        }
    }
}
