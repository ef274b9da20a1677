/*
 * Turns raw web API results into typed response objects for guild quests, guild missions, guild
 * lists and members, guild login data, friends and gacha. Most response classes have a static
 * ParseResult that returns null when the ApiResult is null or unsuccessful. Otherwise it copies
 * responseCode and walks responseData by position with a running index, starting at slot 1
 * whenever it reads payload, and reads nested arrays the same way. Any exception during parsing is
 * logged with Debug.LogError and turned into a null return, so callers get either a filled object
 * or null. Fields are read strictly in sequence, so each parser's statement order must match the
 * server's array layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BestHTTP;
using BestHTTP.JSON;
using BestHTTP.JSON.LitJson;
using UnityEngine;

namespace Project.Common
{
    /// <summary>
    /// ネットワーク周りの通信用のクラス、解析用のクラス
    /// </summary>
    public partial class WebApiManager : MonoBehaviour
    {
        #region GuildTopResponse
        [System.Serializable]
        public partial class GuildTopResponse
        {
            /// <summary>
            /// Only the status code is declared for this response here, and no ParseResult in this
            /// file fills it.
            /// </summary>
            public int responseCode;
        }
        #endregion
        #region GuildQuestStartResponse
        [System.Serializable]
        public class GuildQuestStartResponse
        {
            public int responseCode;
            /// <summary>
            /// Created along with the response, so the parser can write the scenario text and add
            /// dictionaries into it without creating it first.
            /// </summary>
            public GuildQuestInfo guildQuestInfo = new GuildQuestInfo();

            /// <summary>
            /// Defaults to an empty string, so it is non-null even on instances that were not built
            /// by ParseResult.
            /// </summary>
            public string responseRawData = "";
            /// <summary>
            /// Expects slot 1 to be a Base64 string holding UTF-8 JSON scenario text, and slot 2 to
            /// be an array of two-element arrays of Base64 data. In each pair, the first item is
            /// decoded into dictData and the second into dfaData. A FormatException from
            /// Convert.FromBase64String lands in the catch and yields null.
            /// </summary>
            public static WebApiManager.GuildQuestStartResponse ParseResult(WebApiManager.ApiResult result)
            {
                // A null or unsuccessful result returns null without logging, which is the same
                // value a logged parse failure gives, so a null return alone does not tell which
                // case occurred.
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                try
                {
                    var ret = new WebApiManager.GuildQuestStartResponse();
                    ret.responseCode = (Int32)result.responseCode.Value;
                    // Slot 0 of responseData is never read. The counter starts at 1 and each
                    // post-increment moves to the next slot, so the scenario comes from slot 1 and
                    // the dictionary list from slot 2. The scenario string is Base64-decoded to
                    // bytes first and only then read as UTF-8 text.
                    Int32 i = 1;

                    // シナリオjson文字列の取得
                    ret.guildQuestInfo.scenarioJsonData = Encoding.GetEncoding("UTF-8").GetString(Convert.FromBase64String((string)result.responseData[i++]));

                    // 辞書情報の取得
                    foreach (var data in result.responseData[i++].OfType<JsonData>().ToList())
                    {
                        // One GuildQuestDictionary is built per entry of the slot-2 array. Entries
                        // that are not JsonData, including nulls, are dropped by OfType before the
                        // loop sees them.
                        GuildQuestDictionary dict = new GuildQuestDictionary();

                        // Position within one pair: 0 is the dictionary bytes and 1 the DFA bytes.
                        // A pair with fewer than two elements makes the indexer throw and fails
                        // the whole parse.
                        Int32 subIndex = 0;
                        dict.dictData = Convert.FromBase64String((string)data[subIndex++]);
                        dict.dfaData = Convert.FromBase64String((string)data[subIndex++]);

                        // dictList keeps the server's array order.
                        ret.guildQuestInfo.dictList.Add(dict);
                    }

                    ret.responseRawData = result.responseRawData;
                    return ret;
                }
                catch (Exception e)
                {
                    // Failures from casts, Base64 decoding or out-of-range indexing all end here,
                    // and the partly built response is discarded.
                    Debug.LogError(e);
                    return null;
                }
            }
        }
        #endregion
        #region GuildQuestEndResponse
        [System.Serializable]
        public class GuildQuestEndResponse
        {
            public int responseCode;
            /// <summary>
            /// Created up front. Its reward and user info parts are written only when their arrays
            /// are non-empty, so empty arrays leave them as GuildQuestEnd constructs them.
            /// </summary>
            public GuildQuestEnd guildQuestEnd = new GuildQuestEnd();

            public string responseRawData = "";
            /// <summary>
            /// Slots 1 to 10 are scalar quest results read in the annotated order. Slot 11 is a
            /// reward array, and slot 12 is a user info array with a nested currency array. A
            /// missing slot or a value of the wrong JSON type throws, and the method returns null.
            /// </summary>
            public static WebApiManager.GuildQuestEndResponse ParseResult(WebApiManager.ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                try
                {
                    var ret = new WebApiManager.GuildQuestEndResponse();
                    ret.responseCode = (Int32)result.responseCode.Value;
                    // Starts after slot 0, which this parser does not read, and each
                    // post-increment advances to the next annotated slot.
                    Int32 i = 1;

                    // data index.01: guildID
                    ret.guildQuestEnd.guildId = (Int32)result.responseData[i++];

                    // data index.02: questID
                    ret.guildQuestEnd.questId = (Int32)result.responseData[i++];

                    // data index.03: questName
                    ret.guildQuestEnd.questName = (string)result.responseData[i++];

                    // data index.04: lpt
                    ret.guildQuestEnd.lpt = (Int32)result.responseData[i++];

                    // data index.05: playType
                    ret.guildQuestEnd.playType = (Int32)result.responseData[i++];

                    // data index.06: propunciationEval
                    ret.guildQuestEnd.pronunciationEval = (Int32)result.responseData[i++];

                    // data index.07: impressionEval
                    ret.guildQuestEnd.impressionEval = (Int32)result.responseData[i++];

                    // data index.08: fluencyEval
                    ret.guildQuestEnd.fluencyEval = (Int32)result.responseData[i++];

                    // data index.09: TalkEval
                    ret.guildQuestEnd.talkEval = (Int32)result.responseData[i++];

                    // data index.10: judgement
                    ret.guildQuestEnd.judgement = (Int32)result.responseData[i++];

                    // data index.11: Reward
                    var reward = result.responseData[i++].OfType<JsonData>().ToList();
                    // One cursor is shared by the reward and user info arrays, and it is reset to
                    // 0 before each of them.
                    Int32 j;
                    // An empty reward array is accepted and leaves the reward untouched. A
                    // non-empty one needs at least five entries in the order itemType, itemId,
                    // itemNum, pointType, pointNum, or the indexer throws and the parse returns
                    // null.
                    if (reward.Count > 0)
                    {
                        j = 0;
                        ret.guildQuestEnd.reward.itemType = (Int32)reward[j++];
                        ret.guildQuestEnd.reward.itemId = (Int32)reward[j++];
                        ret.guildQuestEnd.reward.itemNum = (Int32)reward[j++];
                        ret.guildQuestEnd.reward.pointType = (Int32)reward[j++];
                        ret.guildQuestEnd.reward.pointNum = (Int32)reward[j++];
                    }

                    // data index.12: UserInfo
                    var userInfo = result.responseData[i++].OfType<JsonData>().ToList();
                    // As with the reward, an empty user info array skips this block. Otherwise
                    // seven entries are needed: six integers followed by the currency array.
                    if (userInfo.Count > 0)
                    {
                        j = 0;
                        ret.guildQuestEnd.userInfo.level = (Int32)userInfo[j++];
                        ret.guildQuestEnd.userInfo.battery = (Int32)userInfo[j++];
                        ret.guildQuestEnd.userInfo.maxBattery = (Int32)userInfo[j++];
                        ret.guildQuestEnd.userInfo.batteryDate = (Int32)userInfo[j++];
                        ret.guildQuestEnd.userInfo.nowExp = (Int32)userInfo[j++];
                        ret.guildQuestEnd.userInfo.maxExp = (Int32)userInfo[j++];

                        // The currency array is read from index 1, so its element 0 is skipped:
                        // index 1 is material, 2 is gold and 3 is iinePoint. An array shorter than
                        // four entries throws.
                        var currency = userInfo[j++].OfType<JsonData>().ToList();
                        Int32 k = 1;
                        ret.guildQuestEnd.userInfo.currency.material = (Int32)currency[k++];
                        ret.guildQuestEnd.userInfo.currency.gold = (Int32)currency[k++];
                        ret.guildQuestEnd.userInfo.currency.iinePoint = (Int32)currency[k++];
                    }

                    ret.responseRawData = result.responseRawData;
                    return ret;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    return null;
                }
            }
        }
        #endregion
        #region GuildQuestRetireResponse
        [System.Serializable]
        public class GuildQuestRetireResponse
        {
            public int responseCode;
            public int guildId;

            public string responseRawData = "";

            /// <summary>
            /// Reads only the guild id, from slot 1. A non-integer value there makes the cast
            /// throw, and the method returns null.
            /// </summary>
            public static WebApiManager.GuildQuestRetireResponse ParseResult(WebApiManager.ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                try
                {
                    var ret = new WebApiManager.GuildQuestRetireResponse();
                    ret.responseCode = (Int32)result.responseCode.Value;
                    Int32 i = 1;

                    ret.guildId = (Int32)result.responseData[i++];

                    return ret;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    return null;
                }
            }
        }
        #endregion
        #region GuildMissionResponse
        [System.Serializable]
        public class GuildMissionResponse
        {
            public int responseCode;
            /// <summary>
            /// Parsed missions are appended here in server order.
            /// </summary>
            public List<GuildMission> guildMissionList = new List<GuildMission>();

            public string responseRawData = "";
            /// <summary>
            /// Slot 1 holds an array of missions, and each mission is a nine-element array. Its
            /// elements are the id, the text, the contents type, the limit time, the status, a
            /// progress pair, a five-value reward array, the reward token and a new flag.
            /// </summary>
            public static WebApiManager.GuildMissionResponse ParseResult(WebApiManager.ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                try
                {
                    var ret = new WebApiManager.GuildMissionResponse();
                    // Replaces the list from the field initializer with a fresh empty one before
                    // any mission is appended.
                    ret.guildMissionList = new List<GuildMission>();
                    ret.responseCode = (Int32)result.responseCode.Value;
                    Int32 i = 1;

                    foreach (var data in result.responseData[i++].OfType<JsonData>().ToList())
                    {
                        // Cursor over one mission's nine elements. The nested progress and reward
                        // arrays use their own cursor, subsubIndex.
                        Int32 subIndex = 0;

                        GuildMission mission = new GuildMission();

                        mission.missionId = (Int32)data[subIndex++];
                        mission.missionContents = (string)data[subIndex++];
                        // Each two-character sequence of a backslash followed by n in the text
                        // becomes a real line break, so text sent on one line can show as several.
                        mission.missionContents = mission.missionContents.Replace("\\n", "\n");
                        mission.contentsType = (Int32)data[subIndex++];
                        // The limit time is read as an Int32 and widened to Int64 before it is
                        // handed to ToolSystem.Utility.GetLocalDateTime.
                        DateTime dt = ToolSystem.Utility.GetLocalDateTime((Int64)(Int32)data[subIndex++]);
                        // Stored as text rather than a DateTime. In .NET custom formats, the slash
                        // and colon are replaced by the current culture's date and time
                        // separators, so the exact text can vary with culture. HH gives a 24-hour
                        // clock.
                        mission.limitDate = dt.ToString("yyyy/MM/dd HH:mm:ss");
                        mission.missionStatus = (Int32)data[subIndex++];

                        // progress取得
                        Int32 subsubIndex = 0;
                        // Progress is a two-element array with the numerator at 0 and the
                        // denominator at 1. For example, [3, 10] stores numerator 3 and
                        // denominator 10.
                        var progress = data[subIndex++].OfType<JsonData>().ToList();
                        mission.numerator = (Int32)progress[subsubIndex++];
                        mission.denominator = (Int32)progress[subsubIndex++];

                        // 報酬取得
                        subsubIndex = 0;
                        // The reward reuses subsubIndex after it is reset to 0. It needs five
                        // entries in the same order as the quest-end reward, and unlike that
                        // parser it has no empty-array check.
                        var reward = data[subIndex++].OfType<JsonData>().ToList();
                        mission.reward.itemType = (Int32)reward[subsubIndex++];
                        mission.reward.itemId = (Int32)reward[subsubIndex++];
                        mission.reward.itemNum = (Int32)reward[subsubIndex++];
                        mission.reward.pointType = (Int32)reward[subsubIndex++];
                        mission.reward.pointNum = (Int32)reward[subsubIndex++];

                        mission.rewardToken = (string)data[subIndex++];

                        // Only the value 1 marks a mission as new, so 0, 2 or any other integer
                        // gives false.
                        mission.isNew = ((Int32)data[subIndex++] == 1 ? true : false);

                        ret.guildMissionList.Add(mission);
                    }

                    ret.responseRawData = result.responseRawData;
                    return ret;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    return null;
                }
            }
        }
        #endregion
        #region GuildMissionRewardResponse
        [System.Serializable]
        public class GuildMissionRewardResponse
        {
            public int responseCode;
            /// <summary>
            /// Created with the response, so an empty user info array still leaves a non-null
            /// object for callers to read.
            /// </summary>
            public ResponseUserInfo responseUserInfo = new ResponseUserInfo();

            public string responseRawData = "";
            public static WebApiManager.GuildMissionRewardResponse ParseResult(WebApiManager.ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                try
                {
                    var ret = new WebApiManager.GuildMissionRewardResponse();
                    ret.responseCode = (Int32)result.responseCode.Value;
                    Int32 i = 1;

                    // Slot 1 has the same shape as the quest-end user info: six integers, then a
                    // currency array. An empty array skips the block and leaves responseUserInfo
                    // as constructed.
                    var userInfo = result.responseData[i++].OfType<JsonData>().ToList();
                    if (userInfo.Count > 0)
                    {
                        Int32 j;
                        j = 0;
                        ret.responseUserInfo.level = (Int32)userInfo[j++];
                        ret.responseUserInfo.battery = (Int32)userInfo[j++];
                        ret.responseUserInfo.maxBattery = (Int32)userInfo[j++];
                        ret.responseUserInfo.batteryDate = (Int32)userInfo[j++];
                        ret.responseUserInfo.nowExp = (Int32)userInfo[j++];
                        ret.responseUserInfo.maxExp = (Int32)userInfo[j++];

                        Int32 k;
                        // As in the quest-end parser, currency reading starts at index 1, so
                        // element 0 is not used and the array needs at least four entries.
                        var currency = userInfo[j++].OfType<JsonData>().ToList();
                        k = 1;
                        ret.responseUserInfo.currency.material = (Int32)currency[k++];
                        ret.responseUserInfo.currency.gold = (Int32)currency[k++];
                        ret.responseUserInfo.currency.iinePoint = (Int32)currency[k++];
                    }
                    ret.responseRawData = result.responseRawData;
                    return ret;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    return null;
                }
            }
        }
        #endregion
        #region GuildListResponse
        [System.Serializable]
        public class GuildListResponse
        {
            public int responseCode;
            public List<Guild> guildList = new List<Guild>();
            public string responseRawData = "";
            public static WebApiManager.GuildListResponse ParseResult(WebApiManager.ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }
                try
                {
                    var ret = new WebApiManager.GuildListResponse();
                    ret.responseCode = (Int32)result.responseCode.Value;
                    Int32 i = 1;
                    // Slot 1 is an array of guilds. Each guild entry has five elements: id, name,
                    // rank, master name and an official flag.
                    foreach (var data in result.responseData[i++].OfType<JsonData>().ToList())
                    {
                        int j = 0;
                        Guild guild = new Guild();
                        guild.guildId = (Int32)data[j++];
                        guild.guildName = (string)data[j++];
                        guild.guildRank = (Int32)data[j++];
                        guild.guildMasterName = (string)data[j++];
                        // Only 1 marks a guild as official, and any other integer gives false.
                        guild.isOfficial = ((Int32)data[j++] == 1 ? true : false);
                        ret.guildList.Add(guild);
                    }

                    ret.responseRawData = result.responseRawData;
                    return ret;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                    return null;
                }
            }
        }
        #endregion
        #region GuildMemberResponse
        [System.Serializable]
        public class GuildMemberResponse
        {
            public int responseCode;
            public GuildMemberInfo guildMemberInfo = new GuildMemberInfo();

            public string responseRawData = "";
            public static WebApiManager.GuildMemberResponse ParseResult(WebApiManager.ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }
                try
                {
                    var ret = new WebApiManager.GuildMemberResponse();
                    // A new GuildMemberInfo replaces the field-initialized one before filling
                    // starts.
                    ret.guildMemberInfo = new GuildMemberInfo();
                    ret.responseCode = (Int32)result.responseCode.Value;
                    Int32 i = 1;
                    // Slots 1 to 7 are counts and paging values read in this fixed order, and slot
                    // 8 is the member array read by the loop below.
                    ret.guildMemberInfo.masterNum = (Int32)result.responseData[i++];
                    ret.guildMemberInfo.subMasterNum = (Int32)result.responseData[i++];
                    ret.guildMemberInfo.memberNum = (Int32)result.responseData[i++];
                    ret.guildMemberInfo.maxPage = (Int32)result.responseData[i++];
                    ret.guildMemberInfo.nowPage = (Int32)result.responseData[i++];
                    ret.guildMemberInfo.allMemberNum = (Int32)result.responseData[i++];
                    ret.guildMemberInfo.memberLimit = (Int32)result.responseData[i++];
                    foreach (var data in result.responseData[i++].OfType<JsonData>().ToList())
                    {
                        // Each member entry is read as user id, raw icon value, nickname, level
                        // and authority.
                        int j = 0;
                        GuildMember member = new GuildMember();
                        member.userId = (Int32)data[j++];
                        // The raw icon value packs two numbers: the last two decimal digits are a
                        // stack count, and the rest is the icon id with those digits zeroed. For
                        // example, 1203 gives iconStackNum 3 and iconId 1200.
                        int RawIconId = (Int32)data[j++];
                        // C#'s remainder keeps the sign of the dividend, so a negative raw value
                        // such as -5 gives iconStackNum -5 and iconId 0.
                        member.iconStackNum = RawIconId % 100;
                        member.iconId = RawIconId - member.iconStackNum;
                        member.nickName = (string)data[j++];
                        member.level = (Int32)data[j++];
                        member.authority = (Int32)data[j++];
                        // Members are added in the server's order for the current page.
                        ret.guildMemberInfo.memberList.Add(member);
                    }
                    ret.responseRawData = result.responseRawData;
                    return ret;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                    return null;
                }
            }
        }
        #endregion
        #region GuildTestPlayResponse
        [System.Serializable]
        public class GuildTestPlayResponse
        {
            public int responseCode;
            public Int32 guildId;

            public string responseRawData = "";
            public static WebApiManager.GuildTestPlayResponse ParseResult(WebApiManager.ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                try
                {
                    var ret = new WebApiManager.GuildTestPlayResponse();
                    ret.responseCode = (Int32)result.responseCode.Value;
                    Int32 i = 1;

                    ret.guildId = (Int32)result.responseData[i++];

                    return ret;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    return null;
                }
            }
        }
        #endregion
        #region GuildTmpPassResponse
        [System.Serializable]
        public class GuildTmpPassResponse
        {
            public int responseCode;
            public string tempPass = "";

            public string responseRawData = "";
            public static WebApiManager.GuildTmpPassResponse ParseResult(WebApiManager.ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                try
                {
                    var ret = new WebApiManager.GuildTmpPassResponse();
                    ret.responseCode = (Int32)result.responseCode.Value;
                    Int32 i = 1;
                    // Slot 1 must be a JSON string. Any other JSON type makes the cast throw, and
                    // the method returns null.
                    ret.tempPass = (string)result.responseData[i++];
                    ret.responseRawData = result.responseRawData;
                    return ret;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                    return null;
                }
            }
        }
        #endregion
        #region GuildCreateResponse
        [System.Serializable]
        public class GuildCreateResponse
        {
            public int responseCode;
            public string loginId = "";
            public string tempPassword = "";

            public string responseRawData = "";
            public static WebApiManager.GuildCreateResponse ParseResult(WebApiManager.ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }
                try
                {
                    var ret = new WebApiManager.GuildCreateResponse();
                    ret.responseCode = (Int32)result.responseCode.Value;
                    Int32 i = 1;
                    // Slot 1 is the login id and slot 2 the temporary password, and both must be
                    // JSON strings.
                    ret.loginId = (string)result.responseData[i++];
                    ret.tempPassword = (string)result.responseData[i++];
                    ret.responseRawData = result.responseRawData;
                    return ret;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                    return null;
                }
            }
        }
        #endregion
        #region GuildInfoResponse
        [System.Serializable]
        public class GuildInfoResponse
        {
            public int responseCode;
            public string loginId = "";

            public string responseRawData = "";
            public static WebApiManager.GuildInfoResponse ParseResult(WebApiManager.ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }
                try
                {
                    var ret = new WebApiManager.GuildInfoResponse();
                    ret.responseCode = (Int32)result.responseCode.Value;
                    Int32 i = 1;
                    // Only the login id is read, from slot 1.
                    ret.loginId = (string)result.responseData[i++];
                    ret.responseRawData = result.responseRawData;
                    return ret;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                    return null;
                }
            }
        }
        #endregion
        #region GuildJoinResponse
        [System.Serializable]
        public class GuildJoinResponse
        {
            public int responseCode;
            public int guildId;

            public string responseRawData = "";
            public static WebApiManager.GuildJoinResponse ParseResult(WebApiManager.ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }
                try
                {
                    var ret = new WebApiManager.GuildJoinResponse();
                    ret.responseCode = (Int32)result.responseCode.Value;
                    Int32 i = 1;
                    // Slot 1 must be an integer guild id.
                    ret.guildId = (Int32)result.responseData[i++];
                    ret.responseRawData = result.responseRawData;
                    return ret;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                    return null;
                }
            }
        }
        #endregion
        #region GuildLeaveResponse
        [System.Serializable]
        public class GuildLeaveResponse
        {
            public int responseCode;

            public string responseRawData = "";

            public static WebApiManager.GuildLeaveResponse ParseResult(WebApiManager.ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                try
                {
                    var ret = new WebApiManager.GuildLeaveResponse();
                    ret.responseCode = (Int32)result.responseCode.Value;
                    // Only the status code and the raw body are kept, and nothing from
                    // responseData is read.
                    ret.responseRawData = result.responseRawData;
                    return ret;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                    return null;
                }
            }
        }
        #endregion
        #region FriendListResponse
        public partial class FriendListResponse
        {
            /// <summary>
            /// Filled in server order from slots 5, 6 and 7 respectively.
            /// </summary>
            public List<FriendList> friendLists = new List<FriendList>();
            public List<FriendList> picupUserLists = new List<FriendList>();
            public List<ActivityList> activityLists = new List<ActivityList>();
            /// <summary>
            /// Friends and pickup users share this shape. Friends fill ID but leave encUserID null,
            /// while pickup users fill encUserID and leave ID at 0.
            /// </summary>
            public class FriendList
            {
                public Int32 ID;
                public string encUserID;
                /// <summary>
                /// iconId and iconNum are split from one raw value in the same way as for guild
                /// members: raw 1203 gives iconId 1200 and iconNum 3.
                /// </summary>
                public Int32 iconId;
                public Int32 iconNum;
                public string nikname;
                public Int32 level;
            }
            public class ActivityList
            {
                public Int32 ID;
                public string nikname;
                public string activityBody;
                public Int32 timestamp;
                public Int32 status;
                public Int32 num;
            }
            public string responseRawData = "";

            /// <summary>
            /// Slots 1 to 4 are page count, current page, friend count and friend limit. Slots 5 to
            /// 7 are the friend, pickup and activity arrays, and slot 8 is the user code string.
            /// </summary>
            public static WebApiManager.FriendListResponse ParseResult(WebApiManager.ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                try
                {
                    var ret = new WebApiManager.FriendListResponse();
                    ret.responseCode = (Int32)result.responseCode.Value;
                    Int32 i = 1;
                    ret.maxPage = (Int32)result.responseData[i++];
                    ret.pageNo = (Int32)result.responseData[i++];
                    ret.friendNum = (Int32)result.responseData[i++];
                    ret.friendMax = (Int32)result.responseData[i++];

                    foreach (var data in result.responseData[i++].OfType<JsonData>().ToList())
                    {
                        Int32 j = 0;
                        FriendList friends = new FriendList();
                        // Each friend entry is read as integer id, raw icon value, nickname and
                        // level.
                        friends.ID = (Int32)data[j++];
                        int RawIconId = (Int32)data[j++];
                        friends.iconNum = RawIconId % 100;
                        friends.iconId = RawIconId - friends.iconNum;
                        friends.nikname = (string)data[j++];
                        friends.level = (Int32)data[j++];
                        ret.friendLists.Add(friends);
                    }
                    foreach (var data in result.responseData[i++].OfType<JsonData>().ToList())
                    {
                        Int32 j = 0;
                        FriendList pickupUsers = new FriendList();
                        // Pickup entries start with a string id, stored in encUserID instead of
                        // the integer ID.
                        pickupUsers.encUserID = (string)data[j++];
                        int RawIconId = (Int32)data[j++];
                        pickupUsers.iconNum = RawIconId % 100;
                        pickupUsers.iconId = RawIconId - pickupUsers.iconNum;
                        pickupUsers.nikname = (string)data[j++];
                        pickupUsers.level = (Int32)data[j++];
                        ret.picupUserLists.Add(pickupUsers);
                    }
                    foreach (var data in result.responseData[i++].OfType<JsonData>().ToList())
                    {
                        Int32 j = 0;
                        ActivityList activities = new ActivityList();
                        activities.ID = (Int32)data[j++];
                        // A null nickname entry skips the string cast, so nikname stays at its
                        // default null instead of failing the whole parse.
                        JsonData temp = data[j++];
                        if (temp != null)
                            activities.nikname = (string)temp;
                        activities.activityBody = (string)data[j++];
                        activities.timestamp = (Int32)data[j++];
                        activities.status = (Int32)data[j++];
                        activities.num = (Int32)data[j++];
                        ret.activityLists.Add(activities);
                    }
                    // Read after all three arrays, so those three slots must be present, even when
                    // empty, for this read to land on slot 8.
                    ret.userCode = (string)result.responseData[i++];

                    ret.responseRawData = result.responseRawData;
                    return ret;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                    return null;
                }
            }
        }
        #endregion
        #region FriendRandjoinResponse
        [System.Serializable]
        public class FriendRandjoinResponse
        {
            public int responseCode;
            public string responseRawData = "";

            public static WebApiManager.FriendRandjoinResponse ParseResult(WebApiManager.ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                try
                {
                    // Keeps only the status code and raw body. The object initializer runs inside
                    // the try, so a failing read is still logged and turned into null.
                    return new WebApiManager.FriendRandjoinResponse
                    {
                        responseCode = (Int32)result.responseCode.Value,
                        responseRawData = result.responseRawData
                    };
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                    return null;
                }
            }
        }
        #endregion
        #region FriendReleaseResponse
        [System.Serializable]
        public class FriendReleaseResponse
        {
            public int responseCode;
            public string responseRawData = "";

            public static WebApiManager.FriendReleaseResponse ParseResult(WebApiManager.ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                try
                {
                    // Same shape as the random join response: only the status code and raw body
                    // are kept.
                    return new WebApiManager.FriendReleaseResponse
                    {
                        responseCode = (Int32)result.responseCode.Value,
                        responseRawData = result.responseRawData
                    };
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                    return null;
                }
            }
        }
        #endregion
        #region GachaListResponse
        [System.Serializable]
        public class GachaListResponse
        {
            public int responseCode;
            public List<GachaItem> isItems = new List<GachaItem>();
            public bool isGuildBonus;

            public string responseRawData = "";
            public static WebApiManager.GachaListResponse ParseResult(WebApiManager.ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                try
                {
                    var ret = new WebApiManager.GachaListResponse();
                    ret.responseCode = (Int32)result.responseCode.Value;
                    // Slot 1 is the gacha array. Slot 2 is an integer guild bonus flag, read after
                    // the loop, and only the value 1 sets isGuildBonus.
                    Int32 i = 1;

                    foreach (var data in result.responseData[i++].OfType<JsonData>().ToList())
                    {
                        // Logs each gacha entry's JSON before parsing it.
                        Debug.Log(data.ToJson() ?? "");
                        Int32 j = 0;
                        GachaItem gachaItem = new GachaItem();
                        // Entry elements 0 to 8 are id, name, type, single price, continuous
                        // price, image id, display order, initial selection flag and end time.
                        gachaItem.gachaID = (Int32)data[j++];
                        gachaItem.gachaName = (string)data[j++];
                        gachaItem.type = (Int32)data[j++];
                        gachaItem.simplePrice = (Int32)data[j++];
                        gachaItem.continuousPrice = (Int32)data[j++];
                        gachaItem.imageID = (Int32)data[j++];
                        gachaItem.displayOrder = (Int32)data[j++];
                        gachaItem.initalSelectionflg = (Int32)data[j++];
                        gachaItem.endTime = (Int32)data[j++];
                        // Index 9 holds the item id array. j is not advanced because no later
                        // element is read, and each element is cast to Int32 and appended to
                        // itemID in order.
                        var item = data[j];
                        for (int k = 0; k < item.Count; k++)
                        {
                            gachaItem.itemID.Add((Int32)item[k]);
                        }
                        ret.isItems.Add(gachaItem);
                    }
                    //ギルドボーナス判定
                    ret.isGuildBonus = ((Int32)result.responseData[i++] == 1);

                    ret.responseRawData = result.responseRawData;
                    return ret;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                    return null;
                }
            }
        }
        #endregion
        #region GachaPlayResponse
        [System.Serializable]
        public class GachaPlayResponse
        {
            public int responseCode;
            /// <summary>
            /// Item results are kept in server order.
            /// </summary>
            public List<Item> isItems = new List<Item>();
            public class Item
            {
                public Int32 ID;
                public bool newFlg;
            }
            public ResponseUserInfo responseUserInfo = new ResponseUserInfo();

            public string responseRawData = "";
            public static WebApiManager.GachaPlayResponse ParseResult(WebApiManager.ApiResult result)
            {
                if (result == null || !result.isSuccess)
                {
                    return null;
                }

                try
                {
                    var ret = new WebApiManager.GachaPlayResponse();
                    ret.responseCode = (Int32)result.responseCode.Value;
                    Int32 i = 1;

                    // Slot 1 is an array of pairs, each holding an item id and a new flag.
                    foreach (var data in result.responseData[i++].OfType<JsonData>().ToList())
                    {
                        Debug.Log(data.ToJson() ?? "");
                        Int32 j = 0;
                        Item item = new Item();
                        item.ID = (Int32)data[j++];
                        // Any non-zero flag counts as new, unlike the mission and guild flags,
                        // which require exactly 1.
                        if ((Int32)data[j++] != 0)
                        {
                            item.newFlg = true;
                        }
                        else
                        {
                            item.newFlg = false;
                        }
                        ret.isItems.Add(item);
                    }

                    // The user info at slot 2 is indexed directly with no empty check, so it must
                    // hold seven entries, the last being a currency array, or the parse fails and
                    // returns null.
                    var userInfo = result.responseData[i++];
                    Int32 l = 0;
                    ret.responseUserInfo.level = (Int32)userInfo[l++];
                    ret.responseUserInfo.battery = (Int32)userInfo[l++];
                    ret.responseUserInfo.maxBattery = (Int32)userInfo[l++];
                    ret.responseUserInfo.batteryDate = (Int32)userInfo[l++];
                    ret.responseUserInfo.nowExp = (Int32)userInfo[l++];
                    ret.responseUserInfo.maxExp = (Int32)userInfo[l++];
                    var currency = userInfo[l++];
                    // Currency is read from index 1 again, skipping element 0: index 1 is
                    // material, 2 is gold and 3 is iinePoint.
                    Int32 k = 1;
                    ret.responseUserInfo.currency.material = (Int32)currency[k++];
                    ret.responseUserInfo.currency.gold = (Int32)currency[k++];
                    ret.responseUserInfo.currency.iinePoint = (Int32)currency[k++];

                    ret.responseRawData = result.responseRawData;
                    return ret;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                    return null;
                }

            }
        }
        #endregion
    }
}
