/*
 * Turns successful API results into typed response objects for the pbox, profile, quest, record
 * and roleplay calls, with one nested class per call inside the partial WebApiManager. Each static
 * ParseResult returns null for a null or unsuccessful result and copies the response code. It then
 * walks result.responseData by position from index 1 with a running counter, casting JsonData
 * elements to int or string and entering nested arrays through OfType<JsonData>().ToList(). Fields
 * are matched only by position, so the read order must follow the server's array order exactly.
 * Any exception while parsing is logged and becomes a null return, and each ParseResult keeps the
 * raw response text.
 */
using DG.DemiLib;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using BestHTTP.FormUpload;
using BestHTTP.JSON.LitJson;
using Newtonsoft.Json.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine.Networking;

namespace Project.Common
{
    public partial class WebApiManager : MonoBehaviour
    {

        #region PboxGet
        public partial class PboxGetResponse
        {
            /// <summary>
            /// User state taken from the response's user-info array; ParseResult writes into this
            /// instance rather than replacing it.
            /// </summary>
            public ResponseUserInfo responseUserInfo = new ResponseUserInfo();  // ユーザー情報
            /// <summary>
            /// Raw response text, stored as the last step before a successful return.
            /// </summary>
            public string           responseRawData   = "";

            //レスポンスをパースする
            public static PboxGetResponse ParseResult(ApiResult result)
            {
                // A null or failed result yields null without touching responseData, so callers
                // get null both here and after a parse exception and must check for it.
                if (result == null || !result.isSuccess) return null;

                try
                {
                    // A fresh object per call; fields the payload does not supply keep their
                    // declared defaults.
                    var response = new PboxGetResponse();
                    response.responseCode = (int)result.responseCode;

                    // Reading starts at index 1, and element 0 of responseData is not read by this
                    // parser. cnt advances once per top-level element, so each read below depends
                    // on all earlier reads having consumed exactly one slot.
                    int cnt = 1;

                    // 通貨情報
                    List<JsonData> pboxIncome = result.responseData[cnt++].OfType<JsonData>().ToList();
                    // An empty income array is accepted and leaves both point fields at their
                    // defaults.
                    if (pboxIncome.Count > 0)
                    {
                        int dataCnt = 0;
                        // Element 0 selects which point field the next element belongs to. For
                        // example, [2, 150] sets getGoldPoint to 150, while a type the switch does
                        // not handle, such as 3, reads nothing further.
                        int pointType =  (int)pboxIncome[dataCnt++];
                        // TYPEが０(実体なし)のときはGET数は存在しない
                        switch (pointType)
                        {
                            case 1:
                                response.getMateriaPoint = (int)pboxIncome[dataCnt++];
                                break;
                            case 2:
                                response.getGoldPoint = (int)pboxIncome[dataCnt++];
                                break;
                        }
                    }

                    // getFlgのみ
                    {
                        // Any non-zero integer sets getFlg, not only 1; zero leaves it false.
                        if((int)result.responseData[cnt++] != 0) response.getFlg = true;
                    }

                    // ユーザー情報の保存
                    List<JsonData> userInfo = result.responseData[cnt++].OfType<JsonData>().ToList();
                    {
                        // The user-info array holds six integers followed by a nested currency
                        // array. Unlike the income array it has no count check, so a short or
                        // empty array throws and the whole parse returns null.
                        int dataCnt = 0;
                        response.responseUserInfo.level          = (int)userInfo[dataCnt++];
                        response.responseUserInfo.battery        = (int)userInfo[dataCnt++];
                        response.responseUserInfo.maxBattery     = (int)userInfo[dataCnt++];
                        response.responseUserInfo.batteryDate    = (int)userInfo[dataCnt++];
                        response.responseUserInfo.nowExp         = (int)userInfo[dataCnt++];
                        response.responseUserInfo.maxExp         = (int)userInfo[dataCnt++];

                        // Currency values come from indices 1 to 3 and index 0 is skipped, so the
                        // array needs at least four elements. For example, [x, 10, 20, 5] gives
                        // material 10, gold 20 and iinePoint 5.
                        List<JsonData> currency = userInfo[dataCnt++].OfType<JsonData>().ToList();
                        {
                            int dataCnt2                                   = 1;
                            response.responseUserInfo.currency.material   = (int)currency[dataCnt2++];
                            response.responseUserInfo.currency.gold        = (int)currency[dataCnt2++];
                            response.responseUserInfo.currency.iinePoint   = (int)currency[dataCnt2++];
                        }
                    }
                    response.responseRawData = result.responseRawData;
                    
                    return response;
                }
                catch (System.Exception e)
                {
                    // A missing index or a failed cast anywhere above lands here. The error is
                    // logged and the partly filled object is discarded.
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        #endregion

        #region PboxGetAll
        /// <summary>
        /// Parsed get-all pbox result: three point totals, two flags and user info, read in that
        /// order.
        /// </summary>
        [Serializable]
        public class PboxGetAllResponse
        {
            /// <summary>
            /// Copied from result.responseCode by ParseResult; the default 0 remains only on
            /// objects built some other way.
            /// </summary>
            public int              responseCode        = 0;

            public ResponseUserInfo responseUserInfo    = new ResponseUserInfo();   // ユーザー情報
            public int              getMateriaPoint     = 0;                        // 素材保持数
            public int              getGoldPoint        = 0;                        // ゴールド保持数
            public int              getNicePoint        = 0;                        // ナイスポイント保持数
            public bool             getFlg              = false;                    // 新しいものを受け取ったかどうか
            public bool             getUpFlg            = false;                    // レベルアップしたかどうかのフラグ(0:レベルアップしていない 1:レベルアップした)

            public string           responseRawData     = "";

            //レスポンスをパースする
            public static PboxGetAllResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;

                try
                {
                    var response = new PboxGetAllResponse();
                    response.responseCode = (int)result.responseCode;

                    // Top-level order from index 1 is the income array, getFlg, getUpFlg, then the
                    // user-info array.
                    int cnt = 1;

                    // 通貨情報(全て)
                    List<JsonData> pboxIncome = result.responseData[cnt++].OfType<JsonData>().ToList();
                    if (pboxIncome.Count > 0)
                    {
                        // Starts at 1, skipping element 0 of the income array, so a non-empty
                        // array must hold at least four elements. For example, [t, 5, 300, 2]
                        // gives 5 materia, 300 gold and 2 nice points.
                        int dataCnt = 1;
                        response.getMateriaPoint    = (int)pboxIncome[dataCnt++];
                        response.getGoldPoint       = (int)pboxIncome[dataCnt++];
                        response.getNicePoint       = (int)pboxIncome[dataCnt++];
                    }

                    // getFlg,getUpFlgのみ
                    {
                        // Each flag consumes one top-level element in this order, and any non-zero
                        // value counts as set.
                        if((int)result.responseData[cnt++] != 0)    response.getFlg     = true;
                        if((int)result.responseData[cnt++] != 0)    response.getUpFlg   = true;
                    }

                    // ユーザー情報の保存
                    List<JsonData> userInfo = result.responseData[cnt++].OfType<JsonData>().ToList();
                    {
                        // Same user-info layout as in PboxGetResponse: six integers, then the
                        // currency array.
                        int dataCnt = 0;
                        response.responseUserInfo.level         = (int)userInfo[dataCnt++];
                        response.responseUserInfo.battery       = (int)userInfo[dataCnt++];
                        response.responseUserInfo.maxBattery    = (int)userInfo[dataCnt++];
                        response.responseUserInfo.batteryDate   = (int)userInfo[dataCnt++];
                        response.responseUserInfo.nowExp        = (int)userInfo[dataCnt++];
                        response.responseUserInfo.maxExp        = (int)userInfo[dataCnt++];

                        // Currency again reads indices 1 to 3 and ignores index 0.
                        List<JsonData> currency = userInfo[dataCnt++].OfType<JsonData>().ToList();
                        {
                            int dataCnt2                                = 1;
                            response.responseUserInfo.currency.material = (int)currency[dataCnt2++];
                            response.responseUserInfo.currency.gold     = (int)currency[dataCnt2++];
                            response.responseUserInfo.currency.iinePoint = (int)currency[dataCnt2++];
                        }
                    }
                    response.responseRawData = result.responseRawData;
                    
                    return response;
                }
                catch (System.Exception e)
                {
                    // Logs the failure and returns null, so a partly parsed get-all result never
                    // reaches callers.
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        #endregion

        #region PboxList
        /// <summary>
        /// Parsed page of the pbox listing: page metadata plus one PboxList per entry.
        /// </summary>
        [Serializable]
        public class PboxListResponse
        {
            public int                  responseCode        = 0;

            public int                  maxPage             = 0;                    // 最大ページ数
            public int                  pageNo              = 0;                    // 取得したページ数（デフォルトは0）
            public List<PboxList> 		pboxLists           = new List<PboxList>(); // ぶつ箱一覧
            public string               responseRawData     = "";

            /// <summary>
            /// One listing entry, filled by position from a seven-element array in the order the
            /// fields are declared.
            /// </summary>
            public class PboxList
            {
                public int      uniqueId;
                public int      type;
                public int      id;
                public int      num;
                public int      pointType;
                public int      pointNum;
                public string   comment;
            }

            //レスポンスをパースする
            public static PboxListResponse ParseResult(ApiResult result)
            {
                // A failed or null result returns null before any page data is read.
                if (result == null || !result.isSuccess) return null;

                try
                {
                    var response = new PboxListResponse();
                    response.responseCode = (int)result.responseCode;

                    // Layout from index 1 is maxPage, pageNo, then the entry array.
                    int cnt = 1;

                   response.maxPage = (int)result.responseData[cnt++];
                   response.pageNo = (int)result.responseData[cnt++];

                    // ぶつ箱
                    List<JsonData> pboxData = result.responseData[cnt++].OfType<JsonData>().ToList();

                        // An empty entry array produces an empty pboxLists rather than null.
                        foreach(var jsonData in pboxData)
                        {
                            // Writes each raw entry and whether it is an array to the console
                            // before parsing it, once per entry.
                            Debug.Log("1" + jsonData.IsArray.ToString() + jsonData.ToJson());

                            // Each entry needs at least seven elements. The last one is cast to
                            // string and the first six to int, so a type mismatch at any slot
                            // aborts the whole page.
                            int dataCnt = 0;
                            PboxList pboxList = new PboxList();
                            pboxList.uniqueId       = (int)jsonData[dataCnt++];
                            pboxList.type           = (int)jsonData[dataCnt++];
                            pboxList.id             = (int)jsonData[dataCnt++];
                            pboxList.num            = (int)jsonData[dataCnt++];
                            pboxList.pointType      = (int)jsonData[dataCnt++];
                            pboxList.pointNum       = (int)jsonData[dataCnt++];
                            pboxList.comment        = (string)jsonData[dataCnt++];
                            response.pboxLists.Add(pboxList);
                        }
                    // Set only after every entry has parsed.
                    response.responseRawData = result.responseRawData;
                    
                    return response;
                }
                catch (System.Exception e)
                {
                    // One bad entry discards the entire page, including entries already added.
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        #endregion

        #region ProfileChangeIcon
        /// <summary>
        /// Parsed icon-change result; only the status code and raw text are kept, and responseData
        /// is not read at all.
        /// </summary>
        [Serializable]
        public class ProfileChangeIconResponse
        {
            public int responseCode = 0;
            public string responseRawData = "";

            //レスポンスをパースする
            public static ProfileChangeIconResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;

                try
                {
                    var response = new ProfileChangeIconResponse();
                    response.responseCode = (int)result.responseCode;
                    // No positional fields exist, so the raw text is the only payload available to
                    // callers.
                    response.responseRawData = result.responseRawData;

                    return response;
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        #endregion

        #region ProfileChangeName
        /// <summary>
        /// Same shape as the icon-change response: no payload beyond the code and the raw text.
        /// </summary>
        [Serializable]
        public class ProfileChangeNameResponse
        {
            public int responseCode = 0;
            /// <summary>
            /// Defaults to string.Empty, which equals the "" used by the other responses.
            /// </summary>
            public string responseRawData = string.Empty;

            //レスポンスをパースする
            public static ProfileChangeNameResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;

                try
                {
                    var response = new ProfileChangeNameResponse();
                    response.responseCode = (int)result.responseCode;
                    response.responseRawData = result.responseRawData;

                    return response;
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        #endregion
        #region ProfileRegPass
        /// <summary>
        /// Same shape again: status code and raw text only, with responseData not read.
        /// </summary>
        [Serializable]
        public class ProfileRegPassResponse
        {
            public int responseCode = 0;
            public string responseRawData = "";

            //レスポンスをパースする
            public static ProfileRegPassResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;

                try
                {
                    var response = new ProfileRegPassResponse();
                    response.responseCode = (int)result.responseCode;
                    response.responseRawData = result.responseRawData;

                    return response;
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        #endregion
        #region ProfileView
        /// <summary>
        /// Parsed profile data; the nested ProfileView is filled in place field by field.
        /// </summary>
        [Serializable]
        public class ProfileViewResponse
        {
            public int          responseCode    = 0;
            public ProfileView  profileView     = new ProfileView();
            public string       responseRawData = "";

            //レスポンスをパースする
            public static ProfileViewResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;

                try
                {


                    var response                = new ProfileViewResponse();
                    response.responseCode       = (int)result.responseCode;

                    // Top-level order from index 1 is name, level, user code, take-over flag,
                    // purchase flag, packed icon number, icon array, store count, iine count,
                    // currency array, then two optional ticket counts.
                    int cnt                     = 1;

                    // String and int casts must match the server's element types at each slot. A
                    // mismatch throws and the whole profile returns null.
                    response.profileView.userName     = (string)result.responseData[cnt++];
                    response.profileView.userLevel    = (int)result.responseData[cnt++];
                    response.profileView.userCode     = (string)result.responseData[cnt++];
                    response.profileView.takeOverFlg  = (int)result.responseData[cnt++];
                    response.profileView.isPurchase   = (int)result.responseData[cnt++];

                    // The icon number packs two values. The last two decimal digits become
                    // userIconNum, and the remainder, left as a multiple of 100, becomes
                    // userIconId. For example, 1203 gives num 3 and id 1200; the id is not divided
                    // by 100.
                    int userIconNo                         = (int)result.responseData[cnt++];
                    response.profileView.userIconNum       = userIconNo % 100;
                    response.profileView.userIconId        = userIconNo - response.profileView.userIconNum;

                    List<JsonData> icons    = result.responseData[cnt++].OfType<JsonData>().ToList();
                    // Each icon entry is [uniqueId, packed item number], and the packed number
                    // splits the same way as the user icon. For example, 507 gives num 7 and
                    // itemId 500.
                    foreach (var dt in icons)
                    {
                        int dataCnt                         = 0;
	                    var item                            = new Item();
		                item.uniqueId                       = (int)dt[dataCnt++];

                        int itemNo                          = (int)dt[dataCnt++];
                        item.num                            = itemNo % 100;
                        item.itemId                         = itemNo - item.num;
                        response.profileView.iconList.Add(item);
                        
                    }
                    // Read after the icon array, which occupies a single top-level slot however
                    // many icons it holds.
                    response.profileView.storeCount         = (int)result.responseData[cnt++];
                    response.profileView.iineCount          = (int)result.responseData[cnt++];
                    List<JsonData> currency = result.responseData[cnt++].OfType<JsonData>().ToList();
                    {
                        // Index 0 of the currency array is skipped, as in the user-info parsers.
                        int dataCnt2 = 1;
                        // When IsSolvitraFlag is set the currency array is read but its values are
                        // ignored, so the profile currency keeps its defaults.
                        if (!PlayData.Instance.IsSolvitraFlag)
                        {
                            response.profileView.currency.material = (int)currency[dataCnt2++];
                            response.profileView.currency.gold = (int)currency[dataCnt2++];
                            response.profileView.currency.iinePoint = (int)currency[dataCnt2++];
                        }
                    }

                    // 新規対応
                    if(result.responseData.Count > cnt)
                    {
                        // Ticket counts are read only when responseData has elements beyond the
                        // currency array; if the payload ends there, both keep their defaults.
                        // Once the check passes both are read, so the extra part must hold two
                        // elements.
                        response.profileView.exRemainingTicket    = (int)result.responseData[cnt++];
                        response.profileView.remainingTicket    = (int)result.responseData[cnt++];
                    }

                    response.responseRawData                = result.responseRawData;

                    return response;
                }
                catch (System.Exception e)
                {
                    // Logs and returns null, so a profile with any unreadable slot yields no
                    // object at all.
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        #endregion
        #region QuestEnd
        /// <summary>
        /// Parsed end-of-quest result: scores, an optional reward, experience, optional level-up
        /// rewards and user info, all stored in one StudyEnd.
        /// </summary>
        [Serializable]
        public class QuestEndResponse
        {
            public int          responseCode    = 0;
            public StudyEnd     studyEnd        = new StudyEnd();

            public string       responseRawData = "";

            //レスポンスをパースする
            public static QuestEndResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;

                try
                {
                    var response                    = new QuestEndResponse();
                    response.responseCode           = (int)result.responseCode;

                    // Ten scalars come first from index 1: number and name for the middle item,
                    // number and name for the small item, then lpt, four evaluation scores and
                    // judgement.
                    int     cnt                     = 1;

                    response.studyEnd.middleItemNo      = (int)result.responseData[cnt++];
                    response.studyEnd.middleItemName    = (string)result.responseData[cnt++];
                    response.studyEnd.smallItemNo       = (int)result.responseData[cnt++];
                    response.studyEnd.smallItemName     = (string)result.responseData[cnt++];
                    response.studyEnd.lpt               = (int)result.responseData[cnt++];
                    response.studyEnd.pronunciationEval = (int)result.responseData[cnt++];
                    response.studyEnd.impressionEval    = (int)result.responseData[cnt++];
                    response.studyEnd.fluencyEval       = (int)result.responseData[cnt++];
                    response.studyEnd.talkEval          = (int)result.responseData[cnt++];
                    response.studyEnd.judgement         = (int)result.responseData[cnt++];

                    //　報酬データ配列
                    List<JsonData> reward = result.responseData[cnt++].OfType<JsonData>().ToList();
                    // An empty reward array leaves studyEnd.reward untouched. A non-empty one must
                    // hold five values in the order itemType, itemId, itemNum, pointType,
                    // pointNum.
                    if (reward.Count > 0)
                    {
                        int dataCnt                         = 0;
                        response.studyEnd.reward.itemType   = (int)reward[dataCnt++];
                        response.studyEnd.reward.itemId     = (int)reward[dataCnt++];
                        response.studyEnd.reward.itemNum    = (int)reward[dataCnt++];
                        response.studyEnd.reward.pointType  = (int)reward[dataCnt++];
                        response.studyEnd.reward.pointNum   = (int)reward[dataCnt++];
                    }

                    response.studyEnd.getExp    = (int)result.responseData[cnt++];  // 取得経験値
                    response.studyEnd.isLevelUp = (int)result.responseData[cnt++];  // レベルアップしたかどうか　0:していない　1:した

                    // レベルアップ報酬
                    List<JsonData> lvupReward = result.responseData[cnt++].OfType<JsonData>().ToList();
                    // The level-up block is [baseLevel, updateLevel, [reward, ...]]. When it is
                    // empty, levelUpReward keeps its default.
                    if (lvupReward.Count > 0)
                    {
                        int dataCnt     = 0;
                        var rewardData  = new LevelUpReward();
                        rewardData.baseLevel     = (int)lvupReward[dataCnt++];

                        rewardData.updateLevel   = (int)lvupReward[dataCnt++];
                        // Each inner reward uses the same five-value layout as the main reward. An
                        // empty inner list gives a LevelUpReward with no rewards.
                        foreach (var dt in lvupReward[dataCnt++].OfType<JsonData>())
                        {
                            int dataCnt2      = 0;
                            var reward2       = new Reward();
                            reward2.itemType  = (int)dt[dataCnt2++];
                            reward2.itemId    = (int)dt[dataCnt2++];
                            reward2.itemNum   = (int)dt[dataCnt2++];
                            reward2.pointType = (int)dt[dataCnt2++];
                            reward2.pointNum  = (int)dt[dataCnt2++];
                            rewardData.rewardList.Add(reward2);
                        }
                        
                        // Replaces the default level-up reward only when the block was present and
                        // fully parsed.
                        response.studyEnd.levelUpReward = rewardData;
                    }
                    
                    // ユーザー情報の保存
                    List<JsonData> userInfo = result.responseData[cnt++].OfType<JsonData>().ToList();
                    {
                        // User info follows the level-up block, with the same six-integer layout
                        // as the other parsers.
                        int dataCnt                             = 0;
                        response.studyEnd.userInfo.level        = (int)userInfo[dataCnt++];
                        response.studyEnd.userInfo.battery      = (int)userInfo[dataCnt++];
                        response.studyEnd.userInfo.maxBattery   = (int)userInfo[dataCnt++];
                        response.studyEnd.userInfo.batteryDate  = (int)userInfo[dataCnt++];
                        response.studyEnd.userInfo.nowExp       = (int)userInfo[dataCnt++];
                        response.studyEnd.userInfo.maxExp       = (int)userInfo[dataCnt++];

                        // Currency reads indices 1 to 3 and ignores index 0.
                        List<JsonData> currency = userInfo[dataCnt++].OfType<JsonData>().ToList();
                        {
                            int dataCnt2                                    = 1;
                            response.studyEnd.userInfo.currency.material    = (int)currency[dataCnt2++];
                            response.studyEnd.userInfo.currency.gold        = (int)currency[dataCnt2++];
                            response.studyEnd.userInfo.currency.iinePoint   = (int)currency[dataCnt2++];
                        }
                    }

                    response.responseRawData = result.responseRawData;

                    return response;
                }
                catch (System.Exception e)
                {
                    // Any failure in the nested reward arrays also ends here and yields null.
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        #endregion
        #region QuestPlacelist
        /// <summary>
        /// Parsed list of quest places, one PlaceInfo per four-element entry.
        /// </summary>
        [Serializable]
        public class QuestPlacelistResponse
        {
            public int                  responseCode    = 0;
            public List<PlaceInfo>      placeLists        = new List<PlaceInfo>();
            public string               responseRawData = "";

            //レスポンスをパースする
            public static QuestPlacelistResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;

                try
                {
                    var response        = new QuestPlacelistResponse();
                    response.responseCode   = (int)result.responseCode;

                    int cnt = 1;

                    // Reading starts at index 1, and the place array is the only top-level element
                    // read.
                    List<JsonData> placeList = result.responseData[cnt++].OfType<JsonData>().ToList();

                    // Entry layout is placeId, Japanese name, English name, order number. List
                    // order follows the server array; it is not sorted by orderNo.
                    foreach (var dt in placeList)
                    {
                        int datCnt                  = 0;
                        var placeData                 = new PlaceInfo();
                        placeData.placeId             = (int)dt[datCnt++];
                        placeData.placeNameJp         = (string)dt[datCnt++];
                        placeData.placeNameEn         = (string)dt[datCnt++];
                        placeData.orderNo           = (int)dt[datCnt++];
                        response.placeLists.Add(placeData);
                    }
                    response.responseRawData = result.responseRawData;

                    return response;
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        #endregion
        #region QuestRetire
        /// <summary>
        /// The retire response carries only the user-info array, read from index 1.
        /// </summary>
        [Serializable]
        public class QuestRetireResponse
        {
            public int              responseCode     = 0;
            public ResponseUserInfo responseUserInfo = new ResponseUserInfo();   // ユーザー情報
            public string           responseRawData  = "";

            //レスポンスをパースする
            public static QuestRetireResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;

                try
                {
                    var response            = new QuestRetireResponse();
                    response.responseCode       = (int)result.responseCode;

                    int cnt = 1;

                    // ユーザー情報の保存
                    List<JsonData> userInfo = result.responseData[cnt++].OfType<JsonData>().ToList();
                    {
                        // Six integers, then the currency array, the same as every other user-info
                        // read in this class.
                        int dataCnt = 0;
                        response.responseUserInfo.level         = (int)userInfo[dataCnt++];
                        response.responseUserInfo.battery       = (int)userInfo[dataCnt++];
                        response.responseUserInfo.maxBattery    = (int)userInfo[dataCnt++];
                        response.responseUserInfo.batteryDate   = (int)userInfo[dataCnt++];
                        response.responseUserInfo.nowExp        = (int)userInfo[dataCnt++];
                        response.responseUserInfo.maxExp        = (int)userInfo[dataCnt++];

                        List<JsonData> currency = userInfo[dataCnt++].OfType<JsonData>().ToList();
                        {
                            // Index 0 is skipped, so currency needs at least four elements.
                            int dataCnt2                                    = 1;
                            response.responseUserInfo.currency.material    = (int)currency[dataCnt2++];
                            response.responseUserInfo.currency.gold        = (int)currency[dataCnt2++];
                            response.responseUserInfo.currency.iinePoint = (int)currency[dataCnt2++];
                        }
                    }

                    response.responseRawData = result.responseRawData;

                    return response;
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        #endregion

        #region QuestStart
        /// <summary>
        /// Quest-start response with a single flag.
        /// </summary>
        [Serializable]
        public class QuestStartResponse
        {
            public int    responseCode    = 0;
            public bool   isKJE           = false;
            public string responseRawData = "";

            //レスポンスをパースする
            public static QuestStartResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;

                try
                {
                    var response          = new QuestStartResponse();
                    response.responseCode = (int)result.responseCode;
                    int cnt               = 1;
                    // Only the exact value 1 sets isKJE; 0, 2 or any other integer leaves it
                    // false, unlike the non-zero checks in the pbox parsers.
                    response.isKJE        = ((int)result.responseData[cnt++] == 1);
                    response.responseRawData = result.responseRawData;

                    return response;
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        #endregion

        #region QuestTopiclist
        /// <summary>
        /// Parsed topic list. Each TopicInfo gets a 1-based position number, clear state, and
        /// rewards whose layout depends on a per-entry selector.
        /// </summary>
        [Serializable]
        public class QuestTopiclistResponse
        {
            public int                  responseCode    = 0;
            public List<TopicInfo> 		topicLists      = new List<TopicInfo>();
            public string               responseRawData = "";

            //レスポンスをパースする
            public static QuestTopiclistResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;

                try
                {
                    var response        = new QuestTopiclistResponse();
                    response.responseCode   = (int)result.responseCode;

                    int cnt             = 1;
                    // cntNo numbers topics by their position in the server array, starting at 1,
                    // and increments once per entry after it is added.
                    int cntNo           = 1;

                    // Reading starts at index 1, and the topic array is the only top-level element
                    // read.
                    List<JsonData> topicList = result.responseData[cnt++].OfType<JsonData>().ToList();

                     foreach (var jsonData in topicList)
                     {
                            int datCnt                = 0;
	                    var topicData             = new TopicInfo();
                        topicData.topicNo         = cntNo;
                        // Element 0 is a lock flag, and only the exact value 1 means locked.
                        topicData.isPremiumLock   = ((int)jsonData[datCnt++]  == 1);
                        topicData.questId         = (int)jsonData[datCnt++];
                        topicData.questName       = (string)jsonData[datCnt++];
                        topicData.battery         = (int)jsonData[datCnt++];
                        topicData.level           = (int)jsonData[datCnt++];
                        topicData.topicType       = (int)jsonData[datCnt++];
                        topicData.sceneName       = (string)jsonData[datCnt++];
                        topicData.comment         = (string)jsonData[datCnt++];
                        // Turns literal backslash-n sequences from the payload into real line
                        // breaks.
                        topicData.comment         = topicData.comment.Replace("\\n", "\n");
                        // cnt2 selects the tail layout of the entry. Zero means an uncleared topic
                        // with a single reward array; any other value means a cleared topic with a
                        // list of per-mode rewards. The three clear flags sit between this
                        // selector and the tail.
                        int cnt2                  = (int)jsonData[datCnt++];
                        topicData.isLearnClear    = ((int)jsonData[datCnt++] == 1);
                        topicData.isPracticeClear = ((int)jsonData[datCnt++] == 1);
                        topicData.isTryClear      = ((int)jsonData[datCnt++] == 1);
                        if(cnt2 == 0)
                        {
                            topicData.isClear         = false;
                            // In this layout the element after the clear flags is one five-value
                            // reward array.
                            List<JsonData> reward = jsonData[datCnt++].OfType<JsonData>().ToList();
                            // FirstReward is filled only when the array has exactly five values.
                            // Any other length, including empty, leaves its current values.
                            if (reward.Count == 5)
                            {
                                int dataCnt                     = 0;
                                topicData.FirstReward.itemType   = (int)reward[dataCnt++];
                                topicData.FirstReward.itemId     = (int)reward[dataCnt++];
                                topicData.FirstReward.itemNum    = (int)reward[dataCnt++];
                                topicData.FirstReward.pointType  = (int)reward[dataCnt++];
                                topicData.FirstReward.pointNum   = (int)reward[dataCnt++];
                            }
                            }
                            else
                            {
                              
                                // The cleared layout marks isClear true whatever the three
                                // per-mode flags say.
                                topicData.isClear       = true;
                                // Skips the slot that the uncleared layout reads as its reward
                                // array, so the per-mode reward list is read from the following
                                // slot.
                                datCnt++;
                                int cnt4                     =  0;
                                // cnt4 counts inner reward arrays to route them: 0 to LearnReward,
                                // 1 to PracticeReward, 2 to TryReward. Any further arrays are
                                // parsed and then dropped.
                                foreach (var dt in jsonData[datCnt++].OfType<JsonData>())
                                {
                                    // Writes each inner reward's raw JSON to the console.
                                    Debug.Log(dt.IsArray.ToString()+dt.ToJson());
                                    var reward = new Reward();
                                    List<JsonData> reward1 = dt.OfType<JsonData>().ToList();
                                    

                                    // The length check uses dt.Count while the reads use the
                                    // copied list. An inner array not of length five still assigns
                                    // a new Reward with its default values to its slot.
                                    if (dt.Count == 5)
                                    {
                                        int dataCnt                     = 0;
                                        reward.itemType   = (int)reward1[dataCnt++];
                                        reward.itemId     = (int)reward1[dataCnt++];
                                        reward.itemNum    = (int)reward1[dataCnt++];
                                        reward.pointType  = (int)reward1[dataCnt++];
                                        reward.pointNum   = (int)reward1[dataCnt++];
                                    }
                                    switch (cnt4)
                                    {
                                        case 0:
                                            topicData.LearnReward   = reward;
                                            break;
                                        case 1:
                                            topicData.PracticeReward= reward;
                                            break;
                                        case 2:
                                            topicData.TryReward    = reward;
                                            break;
                                    }
                                    cnt4++;
                                }


                            }

                        // Each topic is added whichever branch ran, so list order matches server
                        // order.
                        response.topicLists.Add(topicData);
                        cntNo++;
                    }
                    response.responseRawData = result.responseRawData;
                    
                    return response;
                }
                catch (System.Exception e)
                {
                    // A malformed entry discards the whole list, including topics already added.
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        #endregion
        #region RecordGrade
        /// <summary>
        /// Parsed grade summary: four evaluation values followed by fourteen play and clear
        /// counters, eighteen scalars read from index 1 with no nested arrays.
        /// </summary>
        [Serializable]
        public class RecordGradeResponse
        {
            public int      responseCode       = 0;
            public Grade    gradeData          = new Grade();
            public string   responseRawData    = string.Empty;

            //レスポンスをパースする
            public static RecordGradeResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;

                try
                {
                    var response                        = new RecordGradeResponse();
                    response.responseCode               = (int)result.responseCode;

                    int cnt                             = 1;

                    // 達成度保存
                    response.gradeData.pronunciationEval        = (int)result.responseData[cnt++];
                    response.gradeData.impressionEval           = (int)result.responseData[cnt++];
                    response.gradeData.fluencyEval              = (int)result.responseData[cnt++];
                    response.gradeData.judgement                = (int)result.responseData[cnt++];

                    // Counters come in play-then-clear pairs per content kind. Swapping a pair
                    // here would mislabel both values without any error.
                    response.gradeData.questPlayCount           = (int)result.responseData[cnt++];
                    response.gradeData.questClearCount          = (int)result.responseData[cnt++];
                    response.gradeData.storyPlayCount           = (int)result.responseData[cnt++];
                    response.gradeData.storyClearCount          = (int)result.responseData[cnt++];
                    response.gradeData.miniLessonPlayCount      = (int)result.responseData[cnt++];
                    response.gradeData.miniLessonClearCount     = (int)result.responseData[cnt++];
                    response.gradeData.speechTrainingPlayCount  = (int)result.responseData[cnt++];
                    response.gradeData.speechTrainingClearCount = (int)result.responseData[cnt++];
                    response.gradeData.sayItPlayCount           = (int)result.responseData[cnt++];
                    response.gradeData.sayItClearCount          = (int)result.responseData[cnt++];
                    response.gradeData.rolePlayPlayCount        = (int)result.responseData[cnt++];
                    response.gradeData.rolePlayClearCount       = (int)result.responseData[cnt++];
                    response.gradeData.specialPlayCount         = (int)result.responseData[cnt++];
                    response.gradeData.specialClearCount        = (int)result.responseData[cnt++];

                    // Set after all eighteen reads succeed.
                    response.responseRawData                    = result.responseRawData;

                    return response;
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        #endregion

        #region RecordHistory
        /// <summary>
        /// Parsed play history: a date string and one History per entry.
        /// </summary>
        [Serializable]
        public class RecordHistoryResponse
        {
            public int                  responseCode        = 0;
            public string               date                = string.Empty;
            public List<History>        historyList         = new List<History>();
            public string               responseRawData     = string.Empty;

            //レスポンスをパースする
            public static RecordHistoryResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;

                try
                {
                    var response                = new RecordHistoryResponse();
                    response.responseCode          = (int)result.responseCode;

                    int cnt                        = 1;

                    // date stays as the server's string and is not converted to a date type here.
                    response.date                   = (string)result.responseData[cnt++];

                    // The entry array follows the date, and an empty array gives an empty
                    // historyList.
                    List<JsonData> historyData = result.responseData[cnt++].OfType<JsonData>().ToList();

                    foreach (var jsonData in historyData)
                    {
                        // Entry layout is ten elements. contentName and correctNum are strings and
                        // the rest are ints, so correctNum must arrive as a string even if it
                        // looks numeric.
                        int dataCnt = 0;
                        var history = new History();
                        history.contentCategory   = (int)jsonData[dataCnt++];
                        history.contentName       = (string)jsonData[dataCnt++];
                        // Converts literal backslash-n sequences to line breaks, as in the topic
                        // comments.
                        history.contentName       = history.contentName.Replace("\\n", "\n");
                        history.mode              = (int)jsonData[dataCnt++];
                        history.pronunciation     = (int)jsonData[dataCnt++];
                        history.impression        = (int)jsonData[dataCnt++];
                        history.fluency           = (int)jsonData[dataCnt++];
                        history.talkScore         = (int)jsonData[dataCnt++];
                        history.overall           = (int)jsonData[dataCnt++];
                        history.correctNum        = (string)jsonData[dataCnt++];
						history.playTime          = (int)jsonData[dataCnt++];
                        response.historyList.Add(history);
                    }
                    response.responseRawData = result.responseRawData;
                    return response;
                }
                catch (System.Exception e)
                {
                    // A single malformed history entry makes the whole history null.
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        #endregion

        #region RoleplayCategorylist
        /// <summary>
        /// Parsed roleplay category list, one CategoryInfo per three-element entry [categoryId,
        /// subCategoryId, orderNo], kept in server order.
        /// </summary>
        [Serializable]
        public class RoleplayCategorylistResponse
        {
            public int                  responseCode    = 0;
            public List<CategoryInfo>   categoryLists   = new List<CategoryInfo>();            
            public string               responseRawData = string.Empty;

            //レスポンスをパースする
            public static RoleplayCategorylistResponse ParseResult(ApiResult result)
            {
                if (result == null || !result.isSuccess) return null;

                try
                {
                    var response                    = new RoleplayCategorylistResponse();
                    response.responseCode           = (int)result.responseCode;

                    int cnt                         = 1;

                    // Reading starts at index 1, and the category array is the only top-level
                    // element read.
                    List<JsonData> categoryList = result.responseData[cnt++].OfType<JsonData>().ToList();

                    foreach (var jsonData in categoryList)
                    {
                        int datCnt              = 0;
                        var category            = new CategoryInfo();
                        category.categoryId     = (int)jsonData[datCnt++];
                        category.subCategoryId  = (int)jsonData[datCnt++];
                        category.orderNo        = (int)jsonData[datCnt++];
                        response.categoryLists.Add(category);
                    }
                    response.responseRawData = result.responseRawData;
                    return response;
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        #endregion

        [Serializable]
        public partial class RoleplayEndResponse
        {
            /// <summary>
            /// Status code, defaulting to 0 until assigned.
            /// </summary>
            public int responseCode              = 0;
        }
    }
}
