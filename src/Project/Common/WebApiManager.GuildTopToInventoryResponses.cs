/*
 * Converts successful ApiResult responses for guild, home-shop and inventory endpoints into typed
 * response objects that screens can read by field. Each ParseResult follows the same steps: it
 * returns null for a missing or failed result, copies the response code, and then reads
 * responseData by position from index 1 upward, in the order the server sends it. Nested arrays
 * are walked with their own local index. Any cast or index error is logged and turns the whole
 * parse into null rather than a half-filled object. The home-shop parser also reads from and
 * writes to the shared PlayData.Instance, so its result depends on what earlier calls stored
 * there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using BestHTTP.JSON.LitJson;
using Cysharp.Threading.Tasks;
using ToolSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    public partial class WebApiManager : MonoBehaviour
    {
        /// <summary>
        ///     ホーム画面ギルド上位リストレスポンス
        /// </summary>
        public partial class GuildTopResponse
        {
            /// <summary>
            /// Builds the guild top header and its quest list from responseData; the header fields
            /// sit at indexes 1 to 8 and the quest array at index 9.
            /// </summary>
            public static GuildTopResponse ParseResult(ApiResult result)
            {
                // A null or unsuccessful result gives null before any parsing, and callers must
                // treat null as both "failed" and "nothing to show".
                if (result == null || !result.isSuccess) return null;
                try
                {
                    var ret = new GuildTopResponse();
                    // The header object is replaced here so every field below is written to a
                    // fresh instance, even though the field initializer already created one.
                    ret.guildTop = new GuildTopInfo();
                    ret.responseCode = (int)result.responseCode.Value;

                    // Parsing starts at index 1 because this parser never reads index 0; every
                    // following read depends on this exact order, so inserting a field shifts all
                    // later ones.
                    var idx = 1;
                    ret.guildTop.position = (int)result.responseData[idx++];
                    ret.guildTop.isOfficial = (int)result.responseData[idx++] == 1;
                    ret.guildTop.guildName = (string)result.responseData[idx++];
                    ret.guildTop.guildMessage = (string)result.responseData[idx++];
                    // The server text carries the two characters backslash and n rather than a
                    // real line break; for example "Hello\\nAll" becomes "Hello" and "All" on two
                    // lines.
                    ret.guildTop.guildMessage = ret.guildTop.guildMessage.Replace("\\n", "\n");
                    ret.guildTop.guildRank = (int)result.responseData[idx++];
                    ret.guildTop.maxPage = (int)result.responseData[idx++];
                    ret.guildTop.nowPage = (int)result.responseData[idx++];
                    ret.guildTop.questNum = (int)result.responseData[idx++];
 
                    // ToList walks the quest array once; an empty array leaves guildQuestList
                    // empty without throwing.
                    var questList = result.responseData[idx++].OfType<JsonData>().ToList();
                    foreach (var quest in questList)
                    {
                        // Each quest is a positional array: id, name, limit timestamp, share id,
                        // new flag, then a reward array, and the local index restarts at 0 for
                        // every quest.
                        var questIndex = 0;
                        var info = new GuildQuest();
                        info.questId    = (int)quest[questIndex++];
                        info.questName  = (string)quest[questIndex++];

                        var limitTimestamp = (int)quest[questIndex++];
                        // The raw timestamp is converted by ToolSystem.Utility.GetLocalDateTime
                        // and stored only as formatted text, so later code cannot compare limits
                        // numerically without parsing this string again.
                        DateTime limitDateTime = ToolSystem.Utility.GetLocalDateTime(limitTimestamp);
                        info.limitDate = limitDateTime.ToString("yyyy/MM/dd HH:mm:ss");

                        info.shareId = (int)quest[questIndex++];
                        // Only the value 1 counts as new; 0, 2 or any other number gives false.
                        info.newFlg = (int)quest[questIndex++] == 1;

                        // Rewards are matched to slots by their order in this array, not by any
                        // field inside them.
                        var rewardList = quest[questIndex++].OfType<JsonData>();
                        var rewardNo = 0;
                        foreach (var rewardData in rewardList)
                        {
                            var reward = new Reward();
                            var rewardDataList = rewardData.OfType<JsonData>().ToList();
                            // Only a reward array with exactly six elements fills the Reward; any
                            // other length leaves it at its defaults, and it still takes up a slot
                            // and advances rewardNo.
                            if (rewardData.Count == 6)
                            {
                                var rewardIndex = 0;
                                reward.itemType = (int)rewardDataList[rewardIndex++];
                                reward.itemId = (int)rewardDataList[rewardIndex++];
                                reward.itemNum = (int)rewardDataList[rewardIndex++];
                                reward.pointType = (int)rewardDataList[rewardIndex++];
                                reward.pointNum = (int)rewardDataList[rewardIndex++];
                                reward.isGet = (int)rewardDataList[rewardIndex++] == 1;
                            }

                            // Slot 0 becomes the learn reward, 1 the practice reward and 2 the try
                            // reward; with four entries, the fourth is parsed and then dropped
                            // because no case matches it.
                            switch (rewardNo)
                            {
                                case 0:
                                    info.LearnReward = reward;
                                    break;

                                case 1:
                                    info.PracticeReward = reward;
                                    break;

                                case 2:
                                    info.TryReward = reward;
                                    break;
                            }

                            rewardNo++;
                        }

                        ret.guildTop.guildQuestList.Add(info);
                    }

                    // The raw text is kept next to the parsed fields, so callers can inspect
                    // values this parser does not map.
                    ret.responseRawData = result.responseRawData;

                    return ret;
                }
                catch (Exception e)
                {
                    // Any exception in the block above, such as a wrong JSON type for a cast or a
                    // short array, is logged and the caller receives null.
                    Debug.LogError(e);
                    return null;
                }
            }

            /// <summary>
            /// Filled by ParseResult; the list of quests is reached through
            /// guildTop.guildQuestList.
            /// </summary>
            public GuildTopInfo guildTop = new GuildTopInfo();
            public string responseRawData = "";
        }

        /// <summary>
        ///     ギルド承認待ち依頼リストレスポンス
        /// </summary>
        [Serializable]
        public class GuildUnapprovedResponse
        {
            public int responseCode;

            /// <summary>
            /// Reads one array at index 1 whose entries each hold a quest id, quest name and
            /// creator name, in that order.
            /// </summary>
            public static GuildUnapprovedResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    var ret = new GuildUnapprovedResponse();
                    ret.responseCode = (int)result.responseCode.Value;

                    var idx = 1;
                    var unapprovedListData = result.responseData[idx++].OfType<JsonData>().ToList();
                    foreach (var unapprovedData in unapprovedListData)
                    {
                        var questIndex = 0;
                        var info = new GuildQuest();
                        // Only three fields are read, so the other GuildQuest fields such as the
                        // limit date and rewards stay at their defaults for quests awaiting
                        // approval.
                        info.questId    = (int)unapprovedData[questIndex++];
                        info.questName  = (string)unapprovedData[questIndex++];
                        info.createrName  = (string)unapprovedData[questIndex++];
                        ret.unapprovedList.Add(info);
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

            /// <summary>
            /// Keeps the server's order; an empty server array gives an empty list, not null.
            /// </summary>
            public List<GuildQuest> unapprovedList = new List<GuildQuest>();
            public string responseRawData = "";
        }

        /// <summary>
        ///     公式ギルドリストレスポンス
        /// </summary>
        [Serializable]
        public class OfficialGuildResponse
        {
            public int responseCode;

            /// <summary>
            /// Reads the array at index 1, where each entry holds guild id, guild name, master name
            /// and a join flag.
            /// </summary>
            public static OfficialGuildResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;

                try
                {
                    var ret = new OfficialGuildResponse();

                    ret.responseCode = (int)result.responseCode.Value;

                    var idx = 1;
                    var guildListData = result.responseData[idx++].OfType<JsonData>().ToList();
                    foreach (var guildData in guildListData)
                    {
                        var guildIndex = 0;
                        var info = new Guild();
                        info.guildId = (int)guildData[guildIndex++];
                        info.guildName = (string)guildData[guildIndex++];
                        info.guildMasterName = (string)guildData[guildIndex++];
                        // The join flag is true only for the value 1.
                        info.isJoin = (int)guildData[guildIndex++] == 1;
                        // Set unconditionally because every guild in this response comes from the
                        // official list, not from the data.
                        info.isOfficial = true;
                        ret.officialGuildList.Add(info);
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

            /// <summary>
            /// Filled in server order by ParseResult.
            /// </summary>
            public List<Guild> officialGuildList = new List<Guild>();
            public string responseRawData = "";
        }

        /// <summary>
        ///     公式ギルド参加レスポンス
        /// </summary>
        [Serializable]
        public class OfficialGuildJoinResponse
        {
            public int responseCode;
            /// <summary>
            /// Taken from index 1 of responseData, the only payload value this response carries.
            /// </summary>
            public int guildId;

            /// <summary>
            /// Beyond the response code, the only value read is the guild id, so a response whose
            /// index 1 is not an integer makes the parse return null.
            /// </summary>
            public static OfficialGuildJoinResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;

                try
                {
                    var ret = new OfficialGuildJoinResponse();

                    ret.responseCode = (int)result.responseCode.Value;

                    var idx = 1;
                    ret.guildId = (int)result.responseData[idx++];
                    ret.responseRawData = result.responseRawData;

                    return ret;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    return null;
                }
            }

            public string responseRawData = "";
        }



        /// <summary>
        ///     ホーム画面レスポンス
        /// </summary>
        [Serializable]
        public class HomeShopResponse
        {
            /// <summary>
            /// Copied from the result; read together with the fields below for the home screen.
            /// </summary>
            public int responseCode;

            public int shopNo;
            public string shopName;
            /// <summary>
            /// Kept as the raw integer from the server, unlike the other flags in this class, which
            /// are turned into bools.
            /// </summary>
            public int isStoreExtension;
            public string InteriorData;

            /// <summary>
            /// Holds at most one notification, because ParseResult reads a single flat notification
            /// array rather than a list of them.
            /// </summary>
            public List<NotificationData> notificationDatas = new List<NotificationData>();
            /// <summary>
            /// One notification, read positionally as type, title, body, time and an optional end
            /// time.
            /// </summary>
            public class NotificationData
            {
                public int Type;
                public string Title;
                public string Body;
                public int DataTime;
                /// <summary>
                /// Nullable because the end time is the optional fifth element of the notification
                /// array.
                /// </summary>
                public Int32? EndDataTime;
                public int TeacherNoticeFlg;
                public int GroupStudentNoticeFlg;
            }
            /// <summary>
            /// True only when the notification array at index 5 was non-empty.
            /// </summary>
            public bool noticeInfo;
            
            public List<LoginBonusData> loginBonusDatas = new List<LoginBonusData>();
            /// <summary>
            /// Six positional integers per bonus entry; an entry sent as an empty array stays all
            /// zeros but is still added to the list.
            /// </summary>
            public class LoginBonusData {
                public int type;
                public int id;
                public int num;
                public int pointType;
                public int pointNum;
                public int status;
            }
            /// <summary>
            /// Filled from its own array using the same six-field layout as loginBonusDatas.
            /// </summary>
            public List<LoginBonusData> specialLoginBounsDatas = new List<LoginBonusData>();
            public string specialLoginBonusName;
            public string popupMessages;
            public bool pboxItem;
            public bool newInfo;

            /// <summary>
            /// Set to true when the matching list gets at least one entry, including entries that
            /// are empty arrays.
            /// </summary>
            public bool loginBonusInfo;
            public bool spcialLoginBonusInfo;
            /// <summary>
            /// True only when popupMessages is neither null nor empty.
            /// </summary>
            public bool popupMessageInfo;

            /// <summary>
            /// Falls back to 1 when the response ends before this value.
            /// </summary>
            public int possessionStoreNum;

            /// <summary>
            /// These values come either from the response's user block or, when that block is
            /// absent, from PlayData.Instance.
            /// </summary>
            public int userLevel;
            public int nowStamina;
            public int maxStamina;
            public int lastStaminaTimestamp;
            public int nowExp;
            public int maxExp;
            public int goldPoint;
            public int materiaPoint;
            public int howNicePoint;

            /// <summary>
            /// Reads shop values at indexes 1 to 4, then notification, login bonus, special bonus
            /// name, special bonus list, popup text, two flags, and then up to three optional tail
            /// values whose presence is checked against the array length.
            /// </summary>
            public static HomeShopResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    var ret = new HomeShopResponse();

                    ret.responseCode = (int)result.responseCode.Value;

                    var idx = 1;
                    ret.shopNo = (int)result.responseData[idx++];
                    ret.shopName = (string)result.responseData[idx++];
                    ret.isStoreExtension = (int)result.responseData[idx++];
                    ret.InteriorData = (string)result.responseData[idx++];
                  
                    // The array at index 5 is a single notification's fields, not a list; an empty
                    // array means there is no notification.
                    var notificationData = result.responseData[idx++].OfType<JsonData>().ToList();
                    if (notificationData.Count != 0)
                    {
                        var i = 0;
                        var data = new NotificationData();
                        data.Type = (int)notificationData[i++];
                        data.Title = (string)notificationData[i++];
                        data.Body = (string)notificationData[i++];
                        data.DataTime = (int)notificationData[i++];
                        // Reads the fifth element only when one exists; with four elements, for
                        // example, i is 4, Count is 4, and EndDataTime stays null.
                        data.EndDataTime = notificationData.Count > i ? (int?)notificationData[i++] : null;
                        ret.notificationDatas.Add(data);

                        ret.noticeInfo = true;
                    }

                    var loginBonusList = result.responseData[idx++].OfType<JsonData>();
                    foreach (var loginBonus in loginBonusList)
                    {
                        
            // Logs whether each entry is an array along with its JSON text, every time the home
            // screen is parsed.
            Debug.Log(loginBonus.IsArray.ToString() + loginBonus.ToJson());
                        var i = 0;
                        var data = new LoginBonusData();
                        // An empty entry is skipped for field reads but still added below, so the
                        // list length always equals the number of entries the server sent.
                        if (loginBonus.Count != 0)
                        {
                            data.type = (int)loginBonus[i++];
                            data.id = (int)loginBonus[i++];
                            data.num = (int)loginBonus[i++];
                            data.pointType = (int)loginBonus[i++];
                            data.pointNum = (int)loginBonus[i++];
                            data.status = (int)loginBonus[i++];
                        }
                        ret.loginBonusDatas.Add(data);

                        ret.loginBonusInfo = true;
                    }

                    // The special bonus name comes before its list, so these two reads must keep
                    // this order.
                    ret.specialLoginBonusName = (string)result.responseData[idx++];

                    var specialLoginBonusDatas = result.responseData[idx++].OfType<JsonData>();
                    foreach (var specialLoginBounuData in specialLoginBonusDatas)
                    {
                        
            // Logs each special entry's array check and JSON, like the regular bonus loop.
            Debug.Log(specialLoginBounuData.IsArray.ToString() + specialLoginBounuData.ToJson());
                        var i = 0;
                        var data = new LoginBonusData();
                        // Same guard as the regular bonus loop: an empty entry is added with
                        // zeroed fields.
                        if (specialLoginBounuData.Count != 0)
                        {
                            data.type = (int)specialLoginBounuData[i++];
                            data.id = (int)specialLoginBounuData[i++];
                            data.num = (int)specialLoginBounuData[i++];
                            data.pointType = (int)specialLoginBounuData[i++];
                            data.pointNum = (int)specialLoginBounuData[i++];
                            data.status = (int)specialLoginBounuData[i++];
                        }
                        ret.specialLoginBounsDatas.Add(data);

                        ret.spcialLoginBonusInfo = true;
                    }

                    // The popup text sits right after the special bonus list; a null or empty
                    // string leaves popupMessageInfo false.
                    ret.popupMessages = (string)result.responseData[idx++];
                    if (!string.IsNullOrEmpty(ret.popupMessages))
                    {
                        ret.popupMessageInfo = true;
                    }

                    // Any non-zero value sets the flag; zero leaves the default false.
                    if ((int)result.responseData[idx++] != 0) ret.pboxItem = true;
                    if ((int)result.responseData[idx++] != 0) ret.newInfo = true;
                    
                    // Older or shorter responses may end here; checking the count avoids an index
                    // error that would otherwise turn the whole parse into null.
                    if (idx < result.responseData.Count)
                    {
                        ret.possessionStoreNum = (int)result.responseData[idx++];
                    }
                    else
                    {
                        ret.possessionStoreNum = 1;
                    }

                    // The user block is optional; when it is present it becomes the new cached
                    // player state, and when it is absent the cached state is used instead.
                    if (idx < result.responseData.Count)
                    {
                        // The user block is a nested array of six integers followed by a further
                        // nested array of point values.
                        var userData = result.responseData[idx++].OfType<JsonData>().ToList();

                        var userDataIdx = 0;
                        ret.userLevel = (int)userData[userDataIdx++];
                        ret.nowStamina = (int)userData[userDataIdx++];
                        ret.maxStamina = (int)userData[userDataIdx++];
                        ret.lastStaminaTimestamp= (int)userData[userDataIdx++];
                        ret.nowExp = (int)userData[userDataIdx++];
                        ret.maxExp = (int)userData[userDataIdx++];

                        
                        // The seventh element is itself an array holding the point values.
                        var materiaPointData = userData[userDataIdx++];
                        // The index restarts at 1, so the first element of the point array is not
                        // read; elements 1, 2 and 3 map to material, gold and nice points in that
                        // order.
                        userDataIdx= 1;
                        ret.materiaPoint = (int)materiaPointData[userDataIdx++];
                        ret.goldPoint = (int)materiaPointData[userDataIdx++];
                        ret.howNicePoint = (int)materiaPointData[userDataIdx++];

                        // 常設のユーザーデータへ格納する
                        PlayData.Instance.isLevel = ret.userLevel;
                        // Written to the shared PlayData instance so that a later response without
                        // a user block can reuse these values.
                        PlayData.Instance.isStamina = ret.nowStamina;
                        PlayData.Instance.isStaminaMax = ret.maxStamina;
                        PlayData.Instance.isLastStaminaTimestamp = ret.lastStaminaTimestamp;
                        PlayData.Instance.isExp = ret.nowExp;
                        PlayData.Instance.isExpMax = ret.maxExp;
                        PlayData.Instance.isMaterial = ret.materiaPoint;
                        PlayData.Instance.isMoney = ret.goldPoint;
                        PlayData.Instance.isNice = ret.howNicePoint;

                    }
                    else
                    {
                        // 存在しない場合には常設のデータを読み込む
                        ret.userLevel = PlayData.Instance.isLevel;
                        // Reads the values cached by an earlier response that did carry a user
                        // block; if none arrived yet, these are whatever PlayData currently holds.
                        ret.nowStamina = PlayData.Instance.isStamina;
                        ret.maxStamina = PlayData.Instance.isStaminaMax;
                        ret.nowExp = PlayData.Instance.isExp;
                        ret.maxExp = PlayData.Instance.isExpMax;
                        ret.materiaPoint = PlayData.Instance.isMaterial;
                        ret.goldPoint = PlayData.Instance.isMoney;
                        ret.howNicePoint = PlayData.Instance.isNice;
                    }

                    // The count check runs first, so a short response never indexes past the end.
                    // The id is stored only when it is positive and no id has been stored yet:
                    // with a stored 0 and a received 15, it becomes 15, and a later 20 leaves it
                    // at 15.
                    if (idx < result.responseData.Count && (int)result.responseData[idx] > 0 && PlayData.Instance.LastNoticeID == 0)
                    {
                        // idx advances only inside this branch, but nothing after it reads
                        // responseData again.
                        PlayData.Instance.LastNoticeID = (int)result.responseData[idx++];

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

            public string responseRawData = "";
        }

        /// <summary>
        ///     ホーム店舗リストレスポンス
        /// </summary>
        [Serializable]
        public class HomeShopListResponse
        {
            public int responseCode;

            /// <summary>
            /// One entry per shop in the server's order; empty when the array at index 1 is empty.
            /// </summary>
            public List<ShopData> shopDatas = new List<ShopData>();
            public class ShopData
            {
                public int shopNo;
                public string shopName;
            }

            public string responseRawData = string.Empty;
            
            /// <summary>
            /// Reads the array at index 1, where each entry holds a shop number and a shop name.
            /// </summary>
            public static HomeShopListResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    var ret = new HomeShopListResponse();
                    ret.responseCode = (int)result.responseCode.Value;
                    var idx = 1;
                    var responseData = result.responseData[idx++].OfType<JsonData>().ToList();
                    foreach (var shopData in responseData)
                    {
                        var shopIndex = 0;
                        var info = new ShopData();
                        // Each entry needs at least two elements; fewer makes the parse fail and
                        // return null.
                        info.shopNo = (int)shopData[shopIndex++];
                        info.shopName = (string)shopData[shopIndex++];
                        ret.shopDatas.Add(info);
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

        /// <summary>
        ///     ホーム店舗名レスポンス
        /// </summary>
        [Serializable]
        public class HomeShopNameResponse
        {
            public int responseCode;

            public string responseRawData = "";

            /// <summary>
            /// Carries no payload; success is shown only by a non-null return and the response
            /// code.
            /// </summary>
            public static HomeShopNameResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    var ret = new HomeShopNameResponse();
                    ret.responseCode = (int)result.responseCode.Value;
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

        /// <summary>
        ///     ホーム表示モードレスポンス
        /// </summary>
        [Serializable]
        public class HomeViewModeResponse
        {
            public int responseCode;

            public int storeNo;
            public string storeName;
            public int isStoreExtension;
            public string InteriorData;

            public string responseRawData = string.Empty;

            /// <summary>
            /// Reads store number, name, extension flag and interior data at indexes 1 to 4, the
            /// same leading layout as HomeShopResponse.
            /// </summary>
            public static HomeViewModeResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    var ret = new HomeViewModeResponse();

                    ret.responseCode = (int)result.responseCode.Value;

                    var idx = 1;
                    ret.storeNo = (int)result.responseData[idx++];
                    ret.storeName = (string)result.responseData[idx++];
                    // Left as the raw integer, as in HomeShopResponse.
                    ret.isStoreExtension = (int)result.responseData[idx++];
                    // Cast directly to string, so this value must be a JSON string or the parse
                    // returns null.
                    ret.InteriorData = (string)result.responseData[idx++];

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

        /// <summary>
        ///     インベントリAmountレスポンス
        /// </summary>
        [Serializable]
        public class InventoryAmountResponse
        {
            public int responseCode;

            /// <summary>
            /// Items read from the array at index 1, with names and descriptions looked up locally.
            /// </summary>
            public List<Item> isBatteryItems = new List<Item>();
            public int needMaterial;
            public int haveMaterial;

            public string responseRawData = "";

            /// <summary>
            /// Reads the item array at index 1, then the needed and held material counts at indexes
            /// 2 and 3.
            /// </summary>
            public static InventoryAmountResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    var ret = new InventoryAmountResponse();

                    ret.responseCode = (int)result.responseCode.Value;

                    var itemIdx = 1;
                    var itemList = result.responseData[itemIdx++].OfType<JsonData>().ToList();
                    foreach (var item in itemList)
                    {
                        var itemIndex = 0;
                        var info = new Item();
                        // Each item entry is unique id, item id and count; the name and
                        // description do not come from the server.
                        info.uniqueId = (int)item[itemIndex++];
                        info.itemId = (int)item[itemIndex++];
                        info.num = (int)item[itemIndex++];
                        // DataManager.Instance must be ready before this parse runs, because every
                        // item makes these two lookups.
                        info.itemName = DataManager.Instance.GetItemName(info.itemId);
                        info.description = DataManager.Instance.GetItemDescription(info.itemId);
                        ret.isBatteryItems.Add(info);
                    }
                    // These reads depend on itemIdx having already moved past the item array, so
                    // they must stay after the loop.
                    ret.needMaterial = (int)result.responseData[itemIdx++];
                    ret.haveMaterial = (int)result.responseData[itemIdx++];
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

        /// <summary>
        ///     インベントリCollectionレスポンス
        /// </summary>
        [Serializable]
        public class InventoryCollectionResponse
        {
            public int responseCode;

            public List<CollectionData> m_collectionList = new List<CollectionData>();

            public string responseRawData = string.Empty;
            
            /// <summary>
            /// Reads the array at index 1, where each entry holds an index, an id and an open flag.
            /// </summary>
            public static InventoryCollectionResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    var ret = new InventoryCollectionResponse();

                    ret.responseCode = (int)result.responseCode.Value;

                    var idx = 1;
                    var list = result.responseData[idx++].OfType<JsonData>();
                    foreach (var item in list)
                    {
                        var subjectIndex = 0;
                        var info = new CollectionData();
                        info.index = (int)item[subjectIndex++];
                        info.id = (int)item[subjectIndex++];
                        // Only the value 1 marks the entry as open.
                        info.isOpen = (int)item[subjectIndex++] == 1;
                        ret.m_collectionList.Add(info);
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

        /// <summary>
        ///     インベントリExpandレスポンス
        /// </summary>
        [Serializable]
        public class InventoryExpandResponse
        {
            public int responseCode;

            public string responseRawData = string.Empty;

            /// <summary>
            /// Carries no payload beyond the response code and raw text.
            /// </summary>
            public static InventoryExpandResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    var ret = new InventoryExpandResponse();
                    ret.responseCode = (int)result.responseCode.Value;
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

        /// <summary>
        ///     インベントリFurniture Listレスポンス
        /// </summary>
        [Serializable]
        public class InventoryFurnListResponse
        {
            public int responseCode;

            /// <summary>
            /// Owned furniture, new furniture and saved sets, filled from the arrays at indexes 1,
            /// 2 and 3 in that order.
            /// </summary>
            public List<Item> isHaveFurnitures = new List<Item>();
            public List<Item> isNewItems = new List<Item>();
            public List<MySet> isMySets = new List<MySet>();
            public string responseRawData = "";

            /// <summary>
            /// Both furniture arrays share a four-field layout: unique id, item id, count and
            /// display order.
            /// </summary>
            public static InventoryFurnListResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    var ret = new InventoryFurnListResponse();

                    ret.responseCode = (int)result.responseCode.Value;

                    var idx = 1;
                    var itemList = result.responseData[idx++].OfType<JsonData>().ToList();
                    foreach (var item in itemList)
                    {
                        var itemIndex = 0;
                        var info = new Item();
                        info.uniqueId = (int)item[itemIndex++];
                        info.itemId = (int)item[itemIndex++];
                        info.num = (int)item[itemIndex++];
                        info.displayOrder = (int)item[itemIndex++];
                        // Each item is passed through AnalysisItem and its return value is what
                        // gets stored.
                        ret.isHaveFurnitures.Add(AnalysisItem(info));
                    }

                    var newItemList = result.responseData[idx++].OfType<JsonData>().ToList();
                    foreach (var newItem in newItemList)
                    {
                        var itemIndex = 0;
                        var info = new Item();
                        info.uniqueId = (int)newItem[itemIndex++];
                        info.itemId = (int)newItem[itemIndex++];
                        info.num = (int)newItem[itemIndex++];
                        info.displayOrder = (int)newItem[itemIndex++];
                        ret.isNewItems.Add(AnalysisItem(info));
                    }

                    // Each set entry holds a set number, a name and interior data as a string.
                    var mySetList = result.responseData[idx++].OfType<JsonData>().ToList();
                    foreach (var mySetData in mySetList)
                    {
                        var mySetIndex = 0;
                        var mySet = new MySet();
                        mySet.mySetNo = (int)mySetData[mySetIndex++];
                        mySet.mySetName = (string)mySetData[mySetIndex++];
                        mySet.interiorData = (string)mySetData[mySetIndex++];
                        ret.isMySets.Add(mySet);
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
        /// <summary>
        ///     インベントリ一覧レスポンス
        /// </summary>
        [Serializable]
        public class InventoryListResponse
        {
            public int responseCode;

            /// <summary>
            /// Filled from the arrays at indexes 1 to 4: owned furniture, new furniture, held items
            /// and held icons.
            /// </summary>
            public List<Item> isHaveFurnitures = new List<Item>();
            public List<Item> isNewHaveFurnitures = new List<Item>();
            public List<Item> isHaveItems = new List<Item>();
            public List<Item> isHaveIcons = new List<Item>();
            public List<MySet> isMySets = new List<MySet>();
            public string responseRawData = "";

            /// <summary>
            /// The four arrays are read in a fixed order, and each uses its own entry layout.
            /// </summary>
            public static InventoryListResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    var ret = new InventoryListResponse();

                    ret.responseCode = (int)result.responseCode.Value;

                    var idx = 1;
                    var itemList = result.responseData[idx++].OfType<JsonData>().ToList();
                    foreach (var item in itemList)
                    {
                        var itemIndex = 0;
                        var info = new Item();
                        info.uniqueId = (int)item[itemIndex++];
                        info.itemId = (int)item[itemIndex++];
                        info.num = (int)item[itemIndex++];
                        info.displayOrder = (int)item[itemIndex++];
                        ret.isHaveFurnitures.Add(AnalysisItem(info));
                    }
                    // 新入荷
                    var newItemList = result.responseData[idx++].OfType<JsonData>().ToList();
                    foreach (var newItem in newItemList)
                    {
                        var itemIndex = 0;
                        var info = new Item();
                        info.uniqueId = (int)newItem[itemIndex++];
                        info.itemId = (int)newItem[itemIndex++];
                        info.num = (int)newItem[itemIndex++];
                        info.displayOrder = (int)newItem[itemIndex++];
                        // New furniture uses the same four-field layout and AnalysisItem step as
                        // owned furniture.
                        ret.isNewHaveFurnitures.Add(AnalysisItem(info));
                    }

                    // Held items have three fields, and their names come from DataManager as in
                    // InventoryAmountResponse.
                    var haveItemsList = result.responseData[idx++].OfType<JsonData>().ToList();
                    foreach (var haveItem in haveItemsList)
                    {
                        var itemIndex = 0;
                        var info = new Item();
                        info.uniqueId = (int)haveItem[itemIndex++];
                        info.itemId = (int)haveItem[itemIndex++];
                        info.num = (int)haveItem[itemIndex++];
                        info.itemName = DataManager.Instance.GetItemName(info.itemId);
                        info.description = DataManager.Instance.GetItemDescription(info.itemId);
                        ret.isHaveItems.Add(info);
                    }

                    var haveIconsList = result.responseData[idx++].OfType<JsonData>().ToList();
                    foreach (var haveIcon in haveIconsList)
                    {
                        var itemIndex = 0;
                        var info = new Item();
                        // Icon entries carry no unique id, so it is set to 0, and only the item id
                        // and count are read.
                        info.uniqueId = 0;
                        info.itemId = (int)haveIcon[itemIndex++];
                        info.num = (int)haveIcon[itemIndex++];
                        ret.isHaveIcons.Add(info);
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

        /// <summary>
        ///     インベントリ MySet Deleteレスポンス
        /// </summary>
        [Serializable]
        public class InventoryMySetDeleteResponse
        {
            public int responseCode;

            public string responseRawData = "";

            /// <summary>
            /// Carries no payload beyond the response code and raw text.
            /// </summary>
            public static InventoryMySetDeleteResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    var ret = new InventoryMySetDeleteResponse();
                    ret.responseCode = (int)result.responseCode.Value;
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

        /// <summary>
        ///     インベントリ MySet Readレスポンス
        /// </summary>
        [Serializable]
        public class InventoryMySetReadResponse
        {
            public int responseCode;

            /// <summary>
            /// Filled from index 1 of responseData.
            /// </summary>
            public string interiorData;
            public string responseRawData = "";

            public static InventoryMySetReadResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    var ret = new InventoryMySetReadResponse();

                    ret.responseCode = (int)result.responseCode.Value;

                    var idx = 1;
                    // Uses ToString instead of a string cast, so a non-string value at index 1 is
                    // turned into text rather than making the parse fail.
                    ret.interiorData = result.responseData[idx++].ToString();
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

        /// <summary>
        ///     インベントリ MySet Saveレスポンス
        /// </summary>
        [Serializable]
        public class InventoryMySetSaveResponse
        {
            public int responseCode;

            public List<MySet> isMySets = new List<MySet>();
            public string responseRawData = "";

            /// <summary>
            /// Reads the saved-set array at index 1 with the same three-field layout as
            /// InventoryFurnListResponse.
            /// </summary>
            public static InventoryMySetSaveResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    var ret = new InventoryMySetSaveResponse();

                    ret.responseCode = (int)result.responseCode.Value;

                    var idx = 1;
                    var mySetList = result.responseData[idx++].OfType<JsonData>().ToList();

                    // The list keeps the server's order, and an empty array leaves it empty.
                    foreach (var mySetData in mySetList)
                    {
                        var mySetIndex = 0;
                        var mySet = new MySet();
                        mySet.mySetNo = (int)mySetData[mySetIndex++];
                        mySet.mySetName = (string)mySetData[mySetIndex++];
                        mySet.interiorData = (string)mySetData[mySetIndex++];
                        ret.isMySets.Add(mySet);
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

        /// <summary>
        ///     インベントリ New Shopレスポンス
        /// </summary>
        [Serializable]
        public partial class InventoryNewShopResponse
        {
            public int responseCode;

            /// <summary>
            /// Reads no payload; only the response code and raw text are copied.
            /// </summary>
            public static InventoryNewShopResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;
                try
                {
                    var ret = new InventoryNewShopResponse();

                    ret.responseCode = (int)result.responseCode.Value;

                    // Set last, after the response code, as in the other parsers.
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
    }
}
