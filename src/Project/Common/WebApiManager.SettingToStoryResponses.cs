/*
 * Turns generic ApiResult objects from settings, story and speaking-training requests into typed
 * response models, each nested class exposing a static ParseResult that returns a filled model or
 * null. Every parser first rejects a null or unsuccessful result, then copies responseCode and
 * walks result.responseData by position from index 1, casting each JsonData element to int or
 * string. A cast or index failure inside the try block is logged through Debug.LogError and
 * becomes a null return, so callers see the same null for a failed request and a malformed
 * payload. The settings load parser also writes the character id and whisper flag into the shared
 * PlayData singleton, and most parsers keep the untouched responseRawData string alongside the
 * parsed fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;
using BestHTTP.JSON.LitJson;
using System.Linq;

namespace Project.Common
{
    public partial class WebApiManager : MonoBehaviour
    {
        /// <summary>
        /// 設定情報取得API Response
        /// </summary>
        public partial class SettingLoadResponse
        {
            /// <summary>
            /// Filled in place by ParseResult; the instance is created here and its fields are
            /// written one by one rather than replaced.
            /// </summary>
            public SettingInfo settingInfo = new SettingInfo();//設定情報

            /// <summary>
            /// Copy of the unparsed response text, set as the last step of a successful parse; it
            /// stays empty on any instance not produced by ParseResult.
            /// </summary>
            public string responseRawData = string.Empty;

            /// <summary>
            /// Reads eight settings from responseData indices 1 to 8 in fixed order and mirrors two
            /// of them into PlayData. Returns null when result is null or unsuccessful, or when any
            /// element is missing or not an int.
            /// </summary>
            public static SettingLoadResponse ParseResult(ApiResult result) {
                // Guard shared by every parser in this file: callers get null both for no result
                // and for a server-reported failure, and nothing is logged on this path.
                if(result == null || result.isSuccess == false) {
                    return null;
                }

                try {
                    var model = new SettingLoadResponse();
                    model.responseCode = (int)result.responseCode;
                    // Positional cursor; responseData index 0 is not read by the parsers in this
                    // file, so the first setting sits at index 1 and each read advances by one.
                    int resdatIdx = 1;
                    // Flags arrive as ints and only exactly 1 becomes true; for example 0, 2 or -1
                    // at index 1 all give isBilling false.
                    model.settingInfo.isBilling = (int)result.responseData[resdatIdx++] == 1;
                    model.settingInfo.isDict = (int)result.responseData[resdatIdx++] == 1;
                    model.settingInfo.isPushNotification = (int)result.responseData[resdatIdx++] == 1;
                    model.settingInfo.isMicBoost = (int)result.responseData[resdatIdx++] == 1;
                    model.settingInfo.isVoiceRecognition = (int)result.responseData[resdatIdx++] == 1;
                    model.settingInfo.isMicSettingChange = (int)result.responseData[resdatIdx++] == 1;
                    // Index 7 carries a plain int id rather than a flag, so it is stored without
                    // comparison; index 8 after it is the whisper flag.
                    model.settingInfo.myCharacterId = (int)result.responseData[resdatIdx++];
                    model.settingInfo.isWhisper = (int)result.responseData[resdatIdx++] == 1;

                    // Side effect on the global PlayData singleton; it runs only after all eight
                    // reads have succeeded, so a payload that throws earlier leaves PlayData
                    // unchanged.
                    PlayData.Instance.MyCharacterId = model.settingInfo.myCharacterId;
                    PlayData.Instance.IsUseWhisper = model.settingInfo.isWhisper;

                    // RawData
                    model.responseRawData = result.responseRawData;

                    // Returned only after every positional read succeeded, so callers never
                    // receive a partly filled settings model.
                    return model;
                } catch(Exception ex) {
                    // The exception is logged and swallowed; the partly filled model is discarded
                    // and null is returned.
                    Debug.LogError(ex);
                    return null;
                }
            }

        }

        /// <summary>
        /// 設定情報更新(マイク)API Response
        /// </summary>
        [Serializable]
        public class SettingMicResponse
        {
            /// <summary>
            /// Status code copied straight from the ApiResult; no payload fields are decoded for
            /// this response.
            /// </summary>
            public int responseCode;

            public string responseRawData = string.Empty;

            /// <summary>
            /// Only checks success and copies the code and raw text; responseData is not read, so
            /// the payload content cannot make this parser fail.
            /// </summary>
            public static SettingMicResponse ParseResult(ApiResult result) {
                if(result == null || result.isSuccess == false) {
                    return null;
                }

                try {
                    var model = new SettingMicResponse();
                    model.responseCode = (int)result.responseCode;
                    model.responseRawData = result.responseRawData;

                    return model;
                } catch(Exception ex) {
                    Debug.LogError(ex);
                    return null;
                }
            }

        }

        /// <summary>
        /// 設定情報更新(プッシュ)API Response
        /// </summary>
        [Serializable]
        public class SettingPushResponse
        {
            public int responseCode;

            public string responseRawData = string.Empty;

            /// <summary>
            /// Same shape as the microphone parser: success check, then code and raw text only.
            /// </summary>
            public static SettingPushResponse ParseResult(ApiResult result) {
                if(result == null || result.isSuccess == false) {
                    return null;
                }
                try {
                    var model = new SettingPushResponse();
                    model.responseCode = (int)result.responseCode;
                    model.responseRawData = result.responseRawData;

                    return model;
                } catch(Exception ex) {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// 設定情報更新(お気に入りキャラ)API Response
        /// </summary>
        [Serializable]
        public class SettingUpdateFavoriteCharacterResponse
        {
            /// <summary>
            /// Only field of this model; unlike its siblings it keeps no raw response text.
            /// </summary>
            public int responseCode;

            /// <summary>
            /// Returns a model carrying just the status code, or null for a null or unsuccessful
            /// result.
            /// </summary>
            public static SettingUpdateFavoriteCharacterResponse ParseResult(ApiResult result) {
                if(result == null || result.isSuccess == false) {
                    return null;
                }
                try {
                    var model = new SettingUpdateFavoriteCharacterResponse();
                    model.responseCode = (int)result.responseCode;
                    return model;
                } catch(Exception ex) {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// 設定情報更新(マイク設定)API Response
        /// </summary>
        [Serializable]
        public class SettingUpdateMicUpdateResponse
        {
            public int responseCode;

            public string responseRawData = string.Empty;

            /// <summary>
            /// Code and raw text only; any payload stays available solely as the raw string.
            /// </summary>
            public static SettingUpdateMicUpdateResponse ParseResult(ApiResult result) {
                if(result == null || result.isSuccess == false) {
                    return null;
                }
                try {
                    var model = new SettingUpdateMicUpdateResponse();
                    model.responseCode = (int)result.responseCode;
                    model.responseRawData = result.responseRawData;

                    return model;
                } catch(Exception ex) {
                    Debug.LogError(ex);
                    return null;
                }
            }

        }

        /// <summary>
        /// 設定情報更新(音声認識)API Response
        /// </summary>
        [Serializable]
        public class SettingVoiceResponse
        {
            public int responseCode;

            public string responseRawData = string.Empty;

            /// <summary>
            /// Same pattern as the other update parsers: no positional reads, so a successful
            /// result yields a model with code and raw text.
            /// </summary>
            public static SettingVoiceResponse ParseResult(ApiResult result) {
                if(result == null || result.isSuccess == false) {
                    return null;
                }
                try {
                    var model = new SettingVoiceResponse();
                    model.responseCode = (int)result.responseCode;
                    model.responseRawData = result.responseRawData;

                    return model;
                } catch(Exception ex) {
                    Debug.LogError(ex);
                    return null;
                }
            }

        }

        /// <summary>
        /// 設定情報更新（ささやき声対応有り・無し）API Response
        /// </summary>
        [Serializable]
        public class SettingUpdateWhisperResponse
        {
            public int responseCode;
            public string responseRawData = string.Empty;

            /// <summary>
            /// PlayData.IsUseWhisper is not updated here; in this file only the settings load
            /// parser writes it.
            /// </summary>
            public static SettingUpdateWhisperResponse ParseResult(ApiResult result) {
                if(result == null || result.isSuccess == false) {
                    return null;
                }
                try {
                    var model = new SettingUpdateWhisperResponse();
                    model.responseCode = (int)result.responseCode;
                    model.responseRawData = result.responseRawData;

                    return model;
                } catch(Exception ex) {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// 勉強終了API Response
        /// </summary>
        [Serializable]
        public class StoryEndResponse
        {

            public int responseCode;
            /// <summary>
            /// Filled in place; reward, userInfo and its currency are written into directly, so
            /// StudyEnd has to create those objects itself, otherwise the first write throws and
            /// the parse returns null. levelUpReward, by contrast, is assigned a new object only
            /// when level-up data is present.
            /// </summary>
            public StudyEnd studyEnd = new StudyEnd();

            public string responseRawData = "";

            /// <summary>
            /// Decodes the story end payload: ten scalars at indices 1 to 10, a reward array at 11,
            /// experience and level-up flag at 12 and 13, a level-up block at 14 and a user info
            /// block at 15.
            /// </summary>
            public static StoryEndResponse ParseResult(ApiResult result) {
                if(result == null || result.isSuccess == false) {
                    return null;
                }
                try {
                    var model = new StoryEndResponse();
                    model.responseCode = (int)result.responseCode;
                    // Single cursor over top-level responseData; each nested array consumes
                    // exactly one slot, however many elements it holds.
                    int resdatIdx = 1;
                    // Names are read as strings and numbers as ints; a JSON value of the other
                    // type fails the cast, ending in the catch block and a null result.
                    model.studyEnd.middleItemNo = (int)result.responseData[resdatIdx++];
                    model.studyEnd.middleItemName = (string)result.responseData[resdatIdx++];
                    model.studyEnd.smallItemNo = (int)result.responseData[resdatIdx++];
                    model.studyEnd.smallItemName = (string)result.responseData[resdatIdx++];
                    model.studyEnd.lpt = (int)result.responseData[resdatIdx++];
                    model.studyEnd.pronunciationEval = (int)result.responseData[resdatIdx++];
                    model.studyEnd.impressionEval = (int)result.responseData[resdatIdx++];
                    model.studyEnd.fluencyEval = (int)result.responseData[resdatIdx++];
                    model.studyEnd.talkEval = (int)result.responseData[resdatIdx++];
                    model.studyEnd.judgement = (int)result.responseData[resdatIdx++];

                    // The reward arrives as a flat array; an empty array means no reward and
                    // leaves studyEnd.reward at its defaults.
                    var rewardList = result.responseData[resdatIdx++].OfType<JsonData>().ToList();
                    int rewardListIdx = 0;
                    // A non-empty array must hold at least five ints in the order item type, item
                    // id, item count, point type, point count; a shorter one throws on indexing
                    // and the whole response becomes null, while extra elements are ignored.
                    if(rewardList.Count > 0) {
                        model.studyEnd.reward.itemType = (int)rewardList[rewardListIdx++];
                        model.studyEnd.reward.itemId = (int)rewardList[rewardListIdx++];
                        model.studyEnd.reward.itemNum = (int)rewardList[rewardListIdx++];
                        model.studyEnd.reward.pointType = (int)rewardList[rewardListIdx++];
                        model.studyEnd.reward.pointNum = (int)rewardList[rewardListIdx++];
                    }

                    // isLevelUp is kept as the raw int, not turned into a bool like the settings
                    // flags.
                    model.studyEnd.getExp = (int)result.responseData[resdatIdx++];
                    model.studyEnd.isLevelUp = (int)result.responseData[resdatIdx++];

                    // Level-up layout is [baseLevel, updateLevel, [[five reward ints], ...]]; an
                    // empty array skips it and studyEnd.levelUpReward is left as StudyEnd set it.
                    var levelupList = result.responseData[resdatIdx++].OfType<JsonData>().ToList();
                    if(levelupList.Count > 0) {
                        int rewardListLv = 0;
                        var levelUpReward = new LevelUpReward();
                        levelUpReward.baseLevel = (int)levelupList[rewardListLv++];
                        levelUpReward.updateLevel = (int)levelupList[rewardListLv++];

                        // Each inner array becomes one Reward in server order; for example [3, 4,
                        // [[1,10,2,0,0],[0,0,0,1,50]]] gives baseLevel 3, updateLevel 4 and two
                        // rewards, the second with point type 1 and 50 points.
                        foreach(var rewardListItem in levelupList[rewardListLv++].OfType<JsonData>()) {
                            int rewardListItemLv = 0;
                            var levelUpItem = new Reward();
                            levelUpItem.itemType = (int)rewardListItem[rewardListItemLv++];
                            levelUpItem.itemId = (int)rewardListItem[rewardListItemLv++];
                            levelUpItem.itemNum = (int)rewardListItem[rewardListItemLv++];
                            levelUpItem.pointType = (int)rewardListItem[rewardListItemLv++];
                            levelUpItem.pointNum = (int)rewardListItem[rewardListItemLv++];

                            levelUpReward.rewardList.Add(levelUpItem);
                        }

                        // Assigned only after the loop, so a malformed reward entry throws before
                        // studyEnd sees a half-built level-up object.
                        model.studyEnd.levelUpReward = levelUpReward;
                    }

                    // User info is required: six ints followed by a currency array, and unlike the
                    // reward and level-up blocks there is no empty check, so a missing or short
                    // array throws.
                    var ruserInfoList = result.responseData[resdatIdx++].OfType<JsonData>().ToList();
                    int rinfoList = 0;
                    model.studyEnd.userInfo.level = (int)ruserInfoList[rinfoList++];
                    model.studyEnd.userInfo.battery = (int)ruserInfoList[rinfoList++];
                    model.studyEnd.userInfo.maxBattery = (int)ruserInfoList[rinfoList++];
                    model.studyEnd.userInfo.batteryDate = (int)ruserInfoList[rinfoList++];
                    model.studyEnd.userInfo.nowExp = (int)ruserInfoList[rinfoList++];
                    model.studyEnd.userInfo.maxExp = (int)ruserInfoList[rinfoList++];

                    // The seventh user info element is itself an array; its first element is
                    // skipped and positions 1, 2 and 3 feed material, gold and iinePoint, so [x,
                    // 100, 2500, 7] yields material 100, gold 2500 and iinePoint 7.
                    var ruserInfoListCur = ruserInfoList[rinfoList++].OfType<JsonData>().ToList();
                    int rcurInfoList = 1;
                    model.studyEnd.userInfo.currency.material = (int)ruserInfoListCur[rcurInfoList++];
                    model.studyEnd.userInfo.currency.gold = (int)ruserInfoListCur[rcurInfoList++];
                    model.studyEnd.userInfo.currency.iinePoint = (int)ruserInfoListCur[rcurInfoList++];

                    // RawData
                    model.responseRawData = result.responseRawData;

                    // Reached only when every block above decoded, including the required user
                    // info.
                    return model;
                } catch(Exception ex) {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// 勉強エピソードリスト取得API Response
        /// </summary>
        [Serializable]
        public class StoryEpisodelistResponse
        {

            public int responseCode;
            /// <summary>
            /// Filled in server order; stays empty when the episode array is empty.
            /// </summary>
            public List<EpisodeInfo> episodeLists = new List<EpisodeInfo>();//エピソードリスト

            public string responseRawData = "";

            /// <summary>
            /// Expects responseData[1] to be an array of episode arrays, each [episodeId, Japanese
            /// name, English name, orderNo]; a shorter entry or a wrong type makes the whole parse
            /// return null.
            /// </summary>
            public static StoryEpisodelistResponse ParseResult(ApiResult result) {
                if(result == null || result.isSuccess == false) {
                    return null;
                }

                try {
                    var model = new StoryEpisodelistResponse();

                    model.responseCode = (int)result.responseCode;
                    int resDatRoop = 1;
                    foreach(var resDat in result.responseData[resDatRoop++].OfType<JsonData>()) {

                        int reslt = 0;
                        EpisodeInfo ei = new EpisodeInfo();
                        ei.episodeId = (int)resDat[reslt++];
                        ei.episodeNameJp = (string)resDat[reslt++];
                        ei.episodeNameEn = (string)resDat[reslt++];
                        // orderNo is stored as given; the parser keeps the server's list order
                        // rather than sorting by it.
                        ei.orderNo = (int)resDat[reslt++];
                        model.episodeLists.Add(ei);
                    }

                    // RawData
                    model.responseRawData = result.responseRawData;

                    return model;
                } catch(Exception ex) {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// 勉強ストーリーリスト取得API Response
        /// </summary>
        [Serializable]
        public class StoryScenelistResponse
        {
            public int responseCode;
            /// <summary>
            /// One SceneInfo per story in server order; storyNo gives each its 1-based position in
            /// that order.
            /// </summary>
            public List<SceneInfo> topicLists = new List<SceneInfo>();//ストーリーリスト

            public string responseRawData = "";

            /// <summary>
            /// Decodes responseData[1] as an array of story entries. Each entry has fixed positions
            /// 0 to 11, then a reward section whose shape depends on the clear count at position 8.
            /// </summary>
            public static StoryScenelistResponse ParseResult(ApiResult result) {
                if(result == null || result.isSuccess == false) {
                    return null;
                }

                try {
                    var model = new StoryScenelistResponse();

                    model.responseCode = (int)result.responseCode;
                    int resDatRoop = 1;
                    // Counts entries from 1 regardless of any id the server sends, so the third
                    // entry gets storyNo 3.
                    int storyNo = 1;

                    foreach(var resDat in result.responseData[resDatRoop++].OfType<JsonData>()) {
                        int reslt = 0;
                        var ti = new SceneInfo();
                        ti.storyNo = storyNo;
                        // In this list the premium lock flag comes first, at position 0, whereas
                        // the topic list parser reads its premium flag last.
                        ti.isPremiumLock = (int)resDat[reslt++] == 1;
                        ti.storyId = (int)resDat[reslt++];
                        ti.storyName = (string)resDat[reslt++];
                        ti.battery = (int)resDat[reslt++];
                        ti.level = (int)resDat[reslt++];
                        // Inverted flag: a 0 at position 5 means unlocked, so 1 or any other
                        // non-zero value leaves the story locked.
                        ti.isUnLock = (int)resDat[reslt++] == 0;
                        ti.sceneName = (string)resDat[reslt++];
                        ti.comment = ((string)resDat[reslt++]);
                        // Turns the two-character sequence backslash plus n from the server text
                        // into a real line break.
                        ti.comment = ti.comment.Replace("\\n","\n");
                        // Clear count at position 8 selects the reward layout below; the three
                        // flags at 9 to 11 are read in either case.
                        var cnt = (int)resDat[reslt++];

                        ti.isLearnClear = (int)resDat[reslt++] == 1;
                        ti.isPracticeClear = (int)resDat[reslt++] == 1;
                        ti.isTryClear = (int)resDat[reslt++] == 1;
                        // Never cleared: position 12 holds the first-clear reward as a flat array,
                        // read only when it has exactly five elements; any other length leaves
                        // FirstReward at its defaults without error.
                        if(cnt == 0) {
                            ti.isClear = false;
                            var firstRewardList = resDat[reslt++].OfType<JsonData>().ToList();
                            if(firstRewardList.Count == 5) {
                                int firstRewardIdx = 0;

                                ti.FirstReward.itemType = (int)firstRewardList[firstRewardIdx++];//アイテム種別
                                ti.FirstReward.itemId = (int)firstRewardList[firstRewardIdx++];//アイテムID
                                ti.FirstReward.itemNum = (int)firstRewardList[firstRewardIdx++];//アイテム個数
                                ti.FirstReward.pointType = (int)firstRewardList[firstRewardIdx++];//ポイント種別(0:無し　1:マルシアン　2:石　3:iine)
                                ti.FirstReward.pointNum = (int)firstRewardList[firstRewardIdx++];//ポイント個数
                            }
                        } else {
                            // Cleared at least once: position 12 is skipped and position 13 is a
                            // list of reward arrays, mapped by order to learn, practice and try.
                            ti.isClear = true;
                            reslt++;
                            int ctr = 0;
                            foreach(var rv in resDat[reslt++].OfType<JsonData>()) {
                                // Writes every reward entry to the Unity console, once per entry
                                // per story.
                                Debug.Log(rv.IsArray.ToString() + rv.ToJson());
                                var re = new Reward();
                                var listRv = rv.OfType<JsonData>().ToList();
                                // An entry with other than five elements still produces an empty
                                // Reward that is assigned like the others, so the learn, practice
                                // and try slots stay aligned.
                                if(rv.Count == 5) {
                                    int listRvCnt = 0;

                                    re.itemType = (int)listRv[listRvCnt++];//アイテム種別
                                    re.itemId = (int)listRv[listRvCnt++];//アイテムID
                                    re.itemNum = (int)listRv[listRvCnt++];//アイテム個数
                                    re.pointType = (int)listRv[listRvCnt++];//ポイント種別(0:無し　1:マルシアン　2:石　3:iine)
                                    re.pointNum = (int)listRv[listRvCnt++];//ポイント個数
                                }
                                // Only the first three entries are used; a fourth or later still
                                // increments ctr but matches no case and is dropped.
                                switch(ctr) {
                                    case 0:
                                        ti.LearnReward = re;
                                        break;
                                    case 1:
                                        ti.PracticeReward = re;
                                        break;
                                    case 2:
                                        ti.TryReward = re;
                                        break;
                                }
                                ctr++;
                            }
                        }
                        // Added even when no reward data was read, so the list holds one SceneInfo
                        // per server entry.
                        model.topicLists.Add(ti);

                        storyNo++;
                    }

                    // RawData
                    model.responseRawData = result.responseRawData;

                    return model;
                } catch(Exception ex) {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// 勉強リタイアAPI Response
        /// </summary>
        [Serializable]
        public class StoryRetireResponse
        {

            public int responseCode;
            /// <summary>
            /// Filled in place, including its currency object, so ResponseUserInfo has to create
            /// that object itself or the first currency write throws.
            /// </summary>
            public ResponseUserInfo responseUserInfo = new ResponseUserInfo();//ユーザ情報

            public string responseRawData = "";

            /// <summary>
            /// responseData[1] must be the same user info block the end parsers read: six ints,
            /// then a currency array whose index 0 is skipped.
            /// </summary>
            public static StoryRetireResponse ParseResult(ApiResult result) {
                if(result == null || result.isSuccess == false) {
                    return null;
                }

                try {
                    var model = new StoryRetireResponse();
                    model.responseCode = (int)result.responseCode;
                    int resdatIdx = 1;
                    var ruserInfoList = result.responseData[resdatIdx++].OfType<JsonData>().ToList();
                    int rinfoList = 0;
                    // Order is level, battery, maxBattery, batteryDate, nowExp, maxExp; a
                    // reordered payload would swap values unnoticed, since only the int cast is
                    // checked.
                    model.responseUserInfo.level = (int)ruserInfoList[rinfoList++];
                    model.responseUserInfo.battery = (int)ruserInfoList[rinfoList++];
                    model.responseUserInfo.maxBattery = (int)ruserInfoList[rinfoList++];
                    model.responseUserInfo.batteryDate = (int)ruserInfoList[rinfoList++];
                    model.responseUserInfo.nowExp = (int)ruserInfoList[rinfoList++];
                    model.responseUserInfo.maxExp = (int)ruserInfoList[rinfoList++];

                    var ruserInfoListCur = ruserInfoList[rinfoList++].OfType<JsonData>().ToList();
                    // Starts at 1, matching the end parsers, so currency element 0 is not read.
                    int rcurInfoList = 1;
                    model.responseUserInfo.currency.material = (int)ruserInfoListCur[rcurInfoList++];
                    model.responseUserInfo.currency.gold = (int)ruserInfoListCur[rcurInfoList++];
                    model.responseUserInfo.currency.iinePoint = (int)ruserInfoListCur[rcurInfoList++];

                    // RawData
                    model.responseRawData = result.responseRawData;

                    return model;
                } catch(Exception ex) {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// 勉強終了API Response
        /// </summary>
        [Serializable]
        public class SpkngTrEndResponse
        {

            public int responseCode;
            /// <summary>
            /// Same StudyEnd model as the story end response, including the rsc field that the
            /// story parser leaves unset.
            /// </summary>
            public StudyEnd studyEnd = new StudyEnd();

            public string responseRawData = "";

            /// <summary>
            /// Same layout as StoryEndResponse except for an extra int, rsc, after smallItemName,
            /// which shifts every later field by one: lpt moves from index 5 to 6, the reward array
            /// to 12 and the user info block to 16.
            /// </summary>
            public static SpkngTrEndResponse ParseResult(ApiResult result) {
                if(result == null || result.isSuccess == false) {
                    return null;
                }
                try {
                    var model = new SpkngTrEndResponse();
                    model.responseCode = (int)result.responseCode;
                    int resdatIdx = 1;
                    model.studyEnd.middleItemNo = (int)result.responseData[resdatIdx++];
                    model.studyEnd.middleItemName = (string)result.responseData[resdatIdx++];
                    model.studyEnd.smallItemNo = (int)result.responseData[resdatIdx++];
                    model.studyEnd.smallItemName = (string)result.responseData[resdatIdx++];
                    // Extra field for this response; a story end payload parsed here would put lpt
                    // into rsc and misplace every later value.
                    model.studyEnd.rsc = (int)result.responseData[resdatIdx++];
                    model.studyEnd.lpt = (int)result.responseData[resdatIdx++];
                    model.studyEnd.pronunciationEval = (int)result.responseData[resdatIdx++];
                    model.studyEnd.impressionEval = (int)result.responseData[resdatIdx++];
                    model.studyEnd.fluencyEval = (int)result.responseData[resdatIdx++];
                    model.studyEnd.talkEval = (int)result.responseData[resdatIdx++];
                    model.studyEnd.judgement = (int)result.responseData[resdatIdx++];

                    var rewardList = result.responseData[resdatIdx++].OfType<JsonData>().ToList();
                    int rewardListIdx = 0;
                    // Same rule as the story end parser: empty means no reward, non-empty needs at
                    // least five ints.
                    if(rewardList.Count > 0) {
                        model.studyEnd.reward.itemType = (int)rewardList[rewardListIdx++];
                        model.studyEnd.reward.itemId = (int)rewardList[rewardListIdx++];
                        model.studyEnd.reward.itemNum = (int)rewardList[rewardListIdx++];
                        model.studyEnd.reward.pointType = (int)rewardList[rewardListIdx++];
                        model.studyEnd.reward.pointNum = (int)rewardList[rewardListIdx++];
                    }

                    model.studyEnd.getExp = (int)result.responseData[resdatIdx++];
                    model.studyEnd.isLevelUp = (int)result.responseData[resdatIdx++];

                    var levelupList = result.responseData[resdatIdx++].OfType<JsonData>().ToList();
                    // Optional level-up block with the same [baseLevel, updateLevel, [rewards]]
                    // layout as the story end response.
                    if(levelupList.Count > 0) {
                        int rewardListLv = 0;
                        var levelUpReward = new LevelUpReward();
                        levelUpReward.baseLevel = (int)levelupList[rewardListLv++];
                        levelUpReward.updateLevel = (int)levelupList[rewardListLv++];

                        foreach(var rewardListItem in levelupList[rewardListLv++].OfType<JsonData>()) {
                            int rewardListItemLv = 0;
                            var levelUpItem = new Reward();
                            levelUpItem.itemType = (int)rewardListItem[rewardListItemLv++];
                            levelUpItem.itemId = (int)rewardListItem[rewardListItemLv++];
                            levelUpItem.itemNum = (int)rewardListItem[rewardListItemLv++];
                            levelUpItem.pointType = (int)rewardListItem[rewardListItemLv++];
                            levelUpItem.pointNum = (int)rewardListItem[rewardListItemLv++];

                            levelUpReward.rewardList.Add(levelUpItem);
                        }

                        model.studyEnd.levelUpReward = levelUpReward;
                    }

                    // Required user info block, last in the payload; nothing after it is read.
                    var ruserInfoList = result.responseData[resdatIdx++].OfType<JsonData>().ToList();
                    int rinfoList = 0;
                    model.studyEnd.userInfo.level = (int)ruserInfoList[rinfoList++];
                    model.studyEnd.userInfo.battery = (int)ruserInfoList[rinfoList++];
                    model.studyEnd.userInfo.maxBattery = (int)ruserInfoList[rinfoList++];
                    model.studyEnd.userInfo.batteryDate = (int)ruserInfoList[rinfoList++];
                    model.studyEnd.userInfo.nowExp = (int)ruserInfoList[rinfoList++];
                    model.studyEnd.userInfo.maxExp = (int)ruserInfoList[rinfoList++];

                    var ruserInfoListCur = ruserInfoList[rinfoList++].OfType<JsonData>().ToList();
                    int rcurInfoList = 1;
                    // Currency values come from positions 1 to 3 of the nested array, as in the
                    // other user info readers.
                    model.studyEnd.userInfo.currency.material = (int)ruserInfoListCur[rcurInfoList++];
                    model.studyEnd.userInfo.currency.gold = (int)ruserInfoListCur[rcurInfoList++];
                    model.studyEnd.userInfo.currency.iinePoint = (int)ruserInfoListCur[rcurInfoList++];

                    // RawData
                    model.responseRawData = result.responseRawData;

                    return model;
                } catch(Exception ex) {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// 勉強シーンリスト取得API Response
        /// </summary>
        [Serializable]
        public class SpkngTrPlacelistResponse
        {

            public int responseCode;
            /// <summary>
            /// One PlaceInfo per server entry, in server order.
            /// </summary>
            public List<PlaceInfo> placeLists = new List<PlaceInfo>();//場所リスト

            public string responseRawData = "";

            /// <summary>
            /// Same shape as the episode list: responseData[1] is an array of [placeId, Japanese
            /// name, English name, orderNo] entries.
            /// </summary>
            public static SpkngTrPlacelistResponse ParseResult(ApiResult result) {
                if(result == null || result.isSuccess == false) {
                    return null;
                }
                try {
                    var model = new SpkngTrPlacelistResponse();

                    model.responseCode = (int)result.responseCode;
                    int resDatRoop = 1;
                    foreach(var resDat in result.responseData[resDatRoop++].OfType<JsonData>()) {

                        int reslt = 0;
                        PlaceInfo ti = new PlaceInfo();
                        ti.placeId = (int)resDat[reslt++];
                        ti.placeNameJp = (string)resDat[reslt++];
                        ti.placeNameEn = (string)resDat[reslt++];
                        ti.orderNo = (int)resDat[reslt++];
                        model.placeLists.Add(ti);
                    }

                    // RawData
                    model.responseRawData = result.responseRawData;

                    return model;
                } catch(Exception ex) {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// 勉強シーンリスト取得API Response
        /// </summary>
        [Serializable]
        public class SpkngTrTopiclistResponse
        {

            public int responseCode;
            /// <summary>
            /// One TopicInfo per quest entry; topicNo holds its 1-based position, independent of
            /// questId.
            /// </summary>
            public List<TopicInfo> topicLists = new List<TopicInfo>();//トピックリスト

            public string responseRawData = "";

            /// <summary>
            /// Decodes responseData[1] as quest entries with fixed positions 0 to 10, a two-slot
            /// reward section at 11 and 12, and the premium lock flag at 13.
            /// </summary>
            public static SpkngTrTopiclistResponse ParseResult(ApiResult result) {
                if(result == null || result.isSuccess == false) {
                    return null;
                }
                try {
                    var model = new SpkngTrTopiclistResponse();

                    model.responseCode = (int)result.responseCode;
                    int resDatRoop = 1;
                    int topicNo = 1;

                    foreach(var resDat in result.responseData[resDatRoop++].OfType<JsonData>()) {
                        int reslt = 0;
                        var ti = new TopicInfo();
                        ti.topicNo = topicNo;
                        // Unlike the scene list, there is no premium flag at position 0; the entry
                        // starts with the quest id.
                        ti.questId = (int)resDat[reslt++];
                        ti.questName = (string)resDat[reslt++];
                        ti.battery = (int)resDat[reslt++];
                        ti.level = (int)resDat[reslt++];
                        ti.topicType = (int)resDat[reslt++];
                        ti.sceneName = (string)resDat[reslt++];
                        ti.comment = (string)resDat[reslt++];
                        ti.comment = ti.comment.Replace("\\n","\n");
                        // Clear count at position 7 decides which of the two reward slots is read;
                        // the flags at 8 to 10 are read in both cases.
                        var cnt = (int)resDat[reslt++];

                        ti.isLearnClear = (int)resDat[reslt++] == 1;
                        ti.isPracticeClear = (int)resDat[reslt++] == 1;
                        ti.isTryClear = (int)resDat[reslt++] == 1;

                        // Never cleared: read the first-clear reward at position 11, used only if
                        // it has exactly five elements, then skip position 12.
                        if(cnt == 0) {
                            ti.isClear = false;
                            var firstRewardList = resDat[reslt++].OfType<JsonData>().ToList();
                            if(firstRewardList.Count == 5) {
                                int firstRewardIdx = 0;

                                ti.FirstReward.itemType = (int)firstRewardList[firstRewardIdx++];//アイテム種別
                                ti.FirstReward.itemId = (int)firstRewardList[firstRewardIdx++];//アイテムID
                                ti.FirstReward.itemNum = (int)firstRewardList[firstRewardIdx++];//アイテム個数
                                ti.FirstReward.pointType = (int)firstRewardList[firstRewardIdx++];//ポイント種別(0:無し　1:マルシアン　2:石　3:iine)
                                ti.FirstReward.pointNum = (int)firstRewardList[firstRewardIdx++];//ポイント個数
                            }
                            // Skipping the unused list slot leaves reslt at 13 on this branch too,
                            // so the premium flag below is read from the same position either way.
                            reslt++;
                        } else {
                            // Cleared: skip the first-clear slot at 11 and read the per-mode
                            // rewards from 12, which also leaves reslt at 13.
                            ti.isClear = true;
                            reslt++;
                            int ctr = 0;
                            foreach(var rv in resDat[reslt++].OfType<JsonData>()) {
                                var re = new Reward();
                                var listRv = rv.OfType<JsonData>().ToList();
                                // An entry of the wrong length yields an empty Reward that is
                                // still assigned by position.
                                if(rv.Count == 5) {
                                    int listRvCnt = 0;

                                    re.itemType = (int)listRv[listRvCnt++];//アイテム種別
                                    re.itemId = (int)listRv[listRvCnt++];//アイテムID
                                    re.itemNum = (int)listRv[listRvCnt++];//アイテム個数
                                    re.pointType = (int)listRv[listRvCnt++];//ポイント種別(0:無し　1:マルシアン　2:石　3:iine)
                                    re.pointNum = (int)listRv[listRvCnt++];//ポイント個数
                                }
                                // The first three entries map to learn, practice and try and later
                                // ones are ignored; unlike the scene list parser, entries are not
                                // logged.
                                switch(ctr) {
                                    case 0:
                                        ti.LearnReward = re;
                                        break;
                                    case 1:
                                        ti.PracticeReward = re;
                                        break;
                                    case 2:
                                        ti.TryReward = re;
                                        break;
                                }
                                ctr++;
                            }
                        }
                        // Position 13 on both branches; an entry with only 13 elements throws here
                        // and the whole topic list parse returns null.
                        ti.isPremiumLock = (int)resDat[reslt++] == 1;
                        model.topicLists.Add(ti);
                        // Advances the 1-based topic counter only after the entry is added.
                        topicNo++;
                    }

                    // RawData
                    model.responseRawData = result.responseRawData;

                    return model;
                } catch(Exception ex) {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }


        /// <summary>
        /// 勉強リタイアAPI Response
        /// </summary>
        [Serializable]
        public class SpkngTrRetireResponse
        {

            public int responseCode;
            public ResponseUserInfo responseUserInfo = new ResponseUserInfo();//ユーザ情報

            public string responseRawData = "";

            /// <summary>
            /// Same layout and rules as StoryRetireResponse: responseData[1] is the user info
            /// block, with currency from positions 1 to 3 of its seventh element.
            /// </summary>
            public static SpkngTrRetireResponse ParseResult(ApiResult result) {
                if(result == null || result.isSuccess == false) {
                    return null;
                }
                try {
                    var model = new SpkngTrRetireResponse();
                    model.responseCode = (int)result.responseCode;
                    int resdatIdx = 1;
                    var ruserInfoList = result.responseData[resdatIdx++].OfType<JsonData>().ToList();
                    int rinfoList = 0;
                    model.responseUserInfo.level = (int)ruserInfoList[rinfoList++];
                    model.responseUserInfo.battery = (int)ruserInfoList[rinfoList++];
                    model.responseUserInfo.maxBattery = (int)ruserInfoList[rinfoList++];
                    model.responseUserInfo.batteryDate = (int)ruserInfoList[rinfoList++];
                    model.responseUserInfo.nowExp = (int)ruserInfoList[rinfoList++];
                    model.responseUserInfo.maxExp = (int)ruserInfoList[rinfoList++];

                    var ruserInfoListCur = ruserInfoList[rinfoList++].OfType<JsonData>().ToList();
                    // As in every currency reader here, the first element of the nested array is
                    // skipped.
                    int rcurInfoList = 1;
                    model.responseUserInfo.currency.material = (int)ruserInfoListCur[rcurInfoList++];
                    model.responseUserInfo.currency.gold = (int)ruserInfoListCur[rcurInfoList++];
                    model.responseUserInfo.currency.iinePoint = (int)ruserInfoListCur[rcurInfoList++];

                    // RawData
                    model.responseRawData = result.responseRawData;

                    return model;
                } catch(Exception ex) {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// 勉強開始API Response
        /// </summary>
        [Serializable]
        public partial class StoryStartResponse
        {
            /// <summary>
            /// Plain data holder in this part, with the same isKJE flag as SpkngTrStartResponse but
            /// no raw text field.
            /// </summary>
            public int responseCode;
            public bool isKJE;
        }
        /// <summary>
        /// 勉強開始API Response
        /// </summary>
        [Serializable]
        public class SpkngTrStartResponse
        {
            public int responseCode;
            /// <summary>
            /// Set from responseData[1]; true only when that value is exactly 1.
            /// </summary>
            public bool isKJE;

            public string responseRawData = "";

            /// <summary>
            /// Reads a single flag; responseData beyond index 1 is ignored.
            /// </summary>
            public static SpkngTrStartResponse ParseResult(ApiResult result) {
                if(result == null || result.isSuccess == false) {
                    return null;
                }
                try {
                    var model = new SpkngTrStartResponse();

                    model.responseCode = (int)result.responseCode;
                    int resDatRoop = 1;
                    model.isKJE = (int)result.responseData[resDatRoop++] == 1;

                    // RawData
                    model.responseRawData = result.responseRawData;

                    return model;
                } catch(Exception ex) {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }
        /// <summary>
        /// キャラクターリスト取得API Response
        /// </summary>
        [Serializable]
        public class StoryCharListResponse
        {
            public int responseCode;
            /// <summary>
            /// One CharLock per server entry, in server order.
            /// </summary>
            public List<CharLock> m_charLockList = new List<CharLock>();//キャラクターリスト

            public string responseRawData = "";

            /// <summary>
            /// responseData[1] is an array of [charId, lock flag] pairs; extra elements in a pair
            /// are ignored, and a pair shorter than two throws, nulling the whole list.
            /// </summary>
            public static StoryCharListResponse ParseResult(ApiResult result) {
                if(result == null || result.isSuccess == false) {
                    return null;
                }

                try {
                    var model = new StoryCharListResponse();

                    model.responseCode = (int)result.responseCode;
                    int resDatRoop = 1;

                    foreach(var resDat in result.responseData[resDatRoop++].OfType<JsonData>()) {
                        int reslt = 0;
                        var ti = new CharLock();
                        ti.charId = (int)resDat[reslt++];
                        // Lock flag is true only for exactly 1; 0 or any other value counts as
                        // unlocked.
                        ti.isLock = (int)resDat[reslt++] == 1;

                        model.m_charLockList.Add(ti);
                    }

                    // RawData
                    model.responseRawData = result.responseRawData;

                    return model;
                } catch(Exception ex) {
                    Debug.LogError(ex);
                    return null;
                }
            }
        }
    }
}
