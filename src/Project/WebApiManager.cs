/*
 * Turns successful Web API replies into the typed response objects nested in WebApiManager; each
 * reply arrives in an ApiResult as a positional JSON array. Each ParseResult returns null for a
 * null or unsuccessful result, then walks responseData with an integer cursor that starts at index
 * 1, casting entries in a fixed order. Nested arrays of affiliations, teaching materials, units,
 * notifications, questions and recommended items are read the same way, each with its own inner
 * cursor. Optional trailing entries are detected by comparing Count with the cursor or with a
 * fixed length. Any exception during indexing or casting is logged and yields null, and two
 * parsers also write a notice ID into the shared PlayData singleton.
 */
using BestHTTP.JSON.LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Project
{
    namespace Common
    {
        public partial class WebApiManager : MonoBehaviour
        {
            public partial class OrganizationDeleteNotifyResponse2
            {
                /// <summary>
                /// 結果情報全体
                /// </summary>
                public string responseRawData = "";
            }
            /// <summary>
            /// Result of a login call that also returns affiliation, teaching-material and
            /// notification data, built only by the ParseResult below in the order the reply lists
            /// its entries. It reuses TeachingMaterialClass and UnitData from
            /// OrganizationLoginAddUnitListResponse, so any change to those classes also changes
            /// what this parser produces.
            /// </summary>
            [Serializable]
            public class OrganizationLoginAddUnitListResponse2
            {
                /// <summary>
                /// レスポンスコード
                /// </summary>
                public int responseCode;

                ///<summary>
                ///ユーザーID
                ///<summary>
                public int userId;

                ///<summary>
                ///セッションID
                ///<summary>
                public string sessionId;

                ///<summary>
                ///バージョンアップフラグ
                ///<summary>
                public int newVerFlg;

                ///<summary>
                ///名前
                ///<summary>
                public string isName;

                /// <summary>
                /// Filled as an int from the entry directly after the name; the parser passes the
                /// value through unchanged and applies no range check.
                /// </summary>
                public int phonemeSendProbability;

                ///<summary>
                ///組織名
                ///<summary>
                public string organizationName;

                ///<summary>
                ///組織ID
                ///<summary>
                public int organizationID;

                ///<summary>
                ///所属名
                ///<summary>
                public string affiliationName;

                ///<summary>
                ///所属ID
                ///<summary>
                public int affiliationID;

                ///<summary>
                ///サブグループ名
                ///<summary>
                public string subGroupName;

                ///<summary>
                ///サブグループID
                ///<summary>
                public int subGroupID;

                ///<summary>
                ///ユーザーコード
                ///<summary>
                public string userCode;

                ///<summary>
                ///デバイスID
                ///<summary>
                public string devId;

                ///<summary>
                ///教材ID
                ///<summary>
                public int teachingMaterialsId;

                ///<summary>
                ///一般モード制御フラグ
                ///<summary>
                public int generalModeControlFlag;

                ///<summary>
                ///KJE音響モデル切り替えフラグ(1:旧音響モデル/0:新音響モデル)
                ///<summary>
                public int kjeAcousticModelFlag;

                ///<summary>
                ///暗号化したAPIキー
                ///<summary>
                public string encryptedApiKey;

                ///<summary>
                ///継続学習中教材ID
                ///<summary>
                public int continuationTeachingMaterialsId;

                ///<summary>
                ///継続学習中ユニットID
                ///<summary>
                public int continuationUnitId;

                ///<summary>
                ///継続学習中コンテンツID
                ///<summary>
                public int continuationContentsId;

                ///<summary>
                ///組織教材リスト
                ///<summary>
                public List<AffiliationClass2> isAffiliations = new List<AffiliationClass2>();

                ///<summary>
                ///未確認お知らせフラグ
                ///<summary>
                public int unreadNotificationFlg;

                ///<summary>
                ///暗号化した、Micorsoft Azure APIキー
                ///<summary>
                public string encryptedAzureTTSApiKey;

                /// <summary>
                ///所属クラス
                /// </summary>
                public class AffiliationClass2
                {
                    /// <summary>
                    ///組織教材名
                    /// </summary>
                    public string OrganizationName;

                    /// <summary>
                    ///組織教材ID
                    /// </summary>
                    public int OrganizationID;

                    /// <summary>
                    ///所属名
                    /// </summary>
                    public string affiliationName;

                    /// <summary>
                    ///所属ID
                    /// </summary>
                    public int affiliationID;

                    /// <summary>
                    ///サブグループ名
                    /// </summary>
                    public string subGroupName;

                    /// <summary>
                    ///サブグループID
                    /// </summary>
                    public int subGroupID;

                    /// <summary>
                    ///(エンビジョン) 教材番号
                    /// </summary>
                    public int teachingMaterialsId;

                    /// <summary>
                    ///UNIO ビジュアルフォントID
                    /// </summary>
                    public int fontId;
                }
                /// <summary>
                ///教材リスト
                /// </summary>
                public List<OrganizationLoginAddUnitListResponse.TeachingMaterialClass> teachingMaterials = new List<OrganizationLoginAddUnitListResponse.TeachingMaterialClass>();

                /// <summary>
                ///お知らせ
                /// </summary>
                public List<WebApiManager.HomeShopResponse.NotificationData> notificationDatas = new List<WebApiManager.HomeShopResponse.NotificationData>();

                /// <summary>
                /// 結果情報全体
                /// </summary>
                public string responseRawData = "";

                /// <summary>
                /// レスポンスJSONを解析
                /// </summary>
                /// <param name="result"></param>
                /// <returns></returns>
                public static OrganizationLoginAddUnitListResponse2 ParseResult(WebApiManager.ApiResult result)
                {

                    // A missing or failed result returns before any parsing, so callers receive
                    // null in two cases: here, and when parsing throws. They must check for null
                    // before using any field.
                    if (result == null || !result.isSuccess)
                    {
                        //エラーの場合nullを返す
                        return null;
                    }

                    // Every index and cast below runs inside this try, so a missing entry or an
                    // unexpected value type ends the whole parse in the catch instead of returning
                    // a partly filled object.
                    try
                    {
                        //結果JSONを生成
                        var res = new OrganizationLoginAddUnitListResponse2();

                        //レスポンスコードを設定
                        res.responseCode = (int)result.responseCode;

                        // Cursor into responseData: index 0 is never read here, and each read
                        // advances the cursor by one, so the order of the statements below is the
                        // wire layout. Traced: 1 userId, 2 sessionId, 3 newVerFlg, 4 isName, 5
                        // phonemeSendProbability, 6 organizationName, 7 organizationID, 8
                        // affiliationName, 9 affiliationID, 10 subGroupName, 11 subGroupID, 12
                        // affiliation array, 13 userCode, 14 devId, 15 teachingMaterialsId, 16
                        // generalModeControlFlag, 17 KJE flag, 18 encrypted key, 19–21
                        // continuation IDs, 22 material array, 23 unread flag, 24 notification, 25
                        // second general-mode flag.
                        int i = 1;

                        //ユーザーIDを設定
                        res.userId = (int)result.responseData[i++];

                        //セッションIDを設定
                        res.sessionId = (string)result.responseData[i++];

                        //バージョンアップフラグを設定
                        res.newVerFlg = (int)result.responseData[i++];

                        //名前を設定
                        res.isName = (string)result.responseData[i++];

                        //発話潜在スコア速報送信対象かどうか 設定
                        res.phonemeSendProbability = (int)result.responseData[i++];

                        //組織名を設定
                        res.organizationName = (string)result.responseData[i++];

                        //組織IDを設定
                        res.organizationID = (int)result.responseData[i++];

                        //所属名を設定
                        res.affiliationName = (string)result.responseData[i++];

                        //所属IDを設定
                        res.affiliationID = (int)result.responseData[i++];

                        //サブグループ名を設定
                        res.subGroupName = (string)result.responseData[i++];

                        //サブグループIDを設定
                        res.subGroupID = (int)result.responseData[i++];

                        //所属クラスを設定
                        foreach (var data in result.responseData[i++].OfType<JsonData>().ToList())
                        {
                            // Per-affiliation cursor. Every affiliation is its own array whose
                            // first six entries are organization name, organization ID,
                            // affiliation name, affiliation ID, sub-group name and sub-group ID,
                            // in that order.
                            var j = 0;
                            //所属クラス
                            var affiliationClass = new AffiliationClass2();

                            //組織教材名を設定
                            affiliationClass.OrganizationName = (string)data[j++];

                            //組織教材IDを設定
                            affiliationClass.OrganizationID = (int)data[j++];

                            //所属名を設定
                            affiliationClass.affiliationName = (string)data[j++];

                            //所属IDを設定
                            affiliationClass.affiliationID = (int)data[j++];

                            //サブグループ名を設定
                            affiliationClass.subGroupName = (string)data[j++];

                            //サブグループIDを設定
                            affiliationClass.subGroupID = (int)data[j++];

                            //教材番号を設定
                            affiliationClass.teachingMaterialsId = 0;
                            // Both optional fields start at 0, and an affiliation array of six
                            // entries keeps these values.
                            affiliationClass.fontId = 0;
                            // A seventh entry carries the teaching-material number and an eighth
                            // the font ID. With 6 entries both stay 0; with 7 the number is read
                            // and fontId becomes -1; with 8 or more both are read and anything
                            // beyond the eighth is ignored.
                            if (data.Count >= 7)
                            {
                                // j is 6 at this point, so this reads the seventh entry and leaves
                                // j at 7 for the font check.
                                affiliationClass.teachingMaterialsId = (int)data[j++];
                                // With j at 7 the test is Count >= 8, which asks whether an eighth
                                // entry exists.
                                if (data.Count >= j + 1)
                                {
                                    // Reads index 7 as the font ID.
                                    affiliationClass.fontId = (int)data[j++];
                                }
                                else
                                {
                                    // -1 marks an affiliation that sent the teaching-material
                                    // number but no font ID, which keeps it distinct from the 0
                                    // left when neither was sent.
                                    affiliationClass.fontId = -1;
                                }
                            }

                            //所属クラス追加
                            res.isAffiliations.Add(affiliationClass);
                        }

                        //ユーザーコードを設定
                        res.userCode = (string)result.responseData[i++];

                        //デバイスIDを設定
                        res.devId = (string)result.responseData[i++];

                        //教材IDを設定
                        res.teachingMaterialsId = (int)result.responseData[i++];

                        //一般モード制御フラグを設定
                        res.generalModeControlFlag = (int)result.responseData[i++];

                        //KJE音響モデル切り替えフラグを設定
                        res.kjeAcousticModelFlag = (int)result.responseData[i++];

                        //暗号化したAPIキーを設定
                        res.encryptedApiKey = (string)result.responseData[i++];

                        //継続学習中教材IDを設定
                        res.continuationTeachingMaterialsId = (int)result.responseData[i++];

                        //継続学習中ユニットIDを設定
                        res.continuationUnitId = (int)result.responseData[i++];

                        //継続学習中コンテンツIDを設定
                        res.continuationContentsId = (int)result.responseData[i++];

                        //教材リストを設定
                        foreach (var data in result.responseData[i++].OfType<JsonData>().ToList())
                        {
                            // Per-material cursor over seven entries: name, ID, contents flag,
                            // children flag, unit array, then the unit ID and lesson ID of the
                            // next class schedule.
                            var j = 0;
                            //教材リスト
                            var teachingMaterialClass = new OrganizationLoginAddUnitListResponse.TeachingMaterialClass();

                            //教材名を設定
                            teachingMaterialClass.teachingMaterialName = (string)data[j++];

                            //教材IDを設定
                            teachingMaterialClass.teachingMaterialID = (int)data[j++];

                            //定的コンテンツ有りフラグを設定
                            teachingMaterialClass.contentsFlg = (int)data[j++];

                            //子供有りフラグを設定
                            teachingMaterialClass.childrenFlg = (int)data[j++];

                            //ユニットリストを設定
                            foreach (var data2 in data[j++].OfType<JsonData>().ToList())
                            {
                                // Each unit is a three-entry array of ID, title and sub-title. In
                                // this parser the sub-title is cast directly, with no replacement
                                // of a null value by an empty string.
                                var k = 0;
                                //ユニットリスト
                                var unitData = new OrganizationLoginAddUnitListResponse.UnitData();

                                //ユニットIDを設定
                                unitData.unitId = (int)data2[k++];

                                //ユニット名を設定
                                unitData.unitTitle = (string)data2[k++];

                                //ユニットサブ名を設定
                                unitData.unitSubTitle = (string)data2[k++];

                                //ユニットリスト追加
                                teachingMaterialClass.unitDatas.Add(unitData);
                            }

                            //次回授業済みスケジュール設定があるユニットIDを設定
                            teachingMaterialClass.nextClassScheduleUnitID = (int)data[j++];
                            //次回授業済みスケジュール設定があるレッスンIDを設定
                            teachingMaterialClass.nextClassScheduleLessonID = (int)data[j++];
                            //教材リスト追加
                            res.teachingMaterials.Add(teachingMaterialClass);
                        }

                        // Index 23 in the traced layout, taken as a plain int.
                        res.unreadNotificationFlg = (int)result.responseData[i++];

                        {
                            // Index 24 holds the field array of a single notification, not a list
                            // of notifications. OfType<JsonData> keeps only non-null JsonData
                            // elements, so a null element is not counted in data.Count and the
                            // elements after it move down one position.
                            var data = result.responseData[i++].OfType<JsonData>().ToList();
                            // An empty array leaves notificationDatas empty, and parsing continues
                            // with the next top-level entry.
                            if (data.Count > 0)
                            {
                                // k walks the notification fields in this order: Type, Title,
                                // Body, DataTime, an optional end time, then the teacher and
                                // group-student notice flags.
                                var k = 0;
                                var notification = new WebApiManager.HomeShopResponse.NotificationData();
                                notification.Type = (int)data[k++];
                                notification.Title = (string)data[k++];
                                notification.Body = (string)data[k++];
                                notification.DataTime = (int)data[k++];
                                // Exactly seven fields puts the end time at index 4 and the flags
                                // at 5 and 6. Any other count is read as the six-field form, with
                                // the flags at 4 and 5. For example, [1, "t", "b", 100, 200, 0, 1]
                                // gives EndDataTime 200, TeacherNoticeFlg 0 and
                                // GroupStudentNoticeFlg 1.
                                if (data.Count == 7)
                                {
                                    var endDate = data[k++];
                                    // A null entry maps to a null EndDataTime; any other entry is
                                    // converted to int?.
                                    notification.EndDataTime = endDate == null ? (int?)null : (int?)endDate;
                                }
                                else
                                {
                                    // In the six-field form no end time is sent, so EndDataTime
                                    // stays null.
                                    notification.EndDataTime = null;
                                }
                                // The flags follow the end time when there is one and DataTime
                                // otherwise, which is why k is used here and not a fixed index.
                                notification.TeacherNoticeFlg = (int)data[k++];
                                notification.GroupStudentNoticeFlg = (int)data[k++];
                                // This is the only notification the parser adds, so
                                // notificationDatas holds zero or one item.
                                res.notificationDatas.Add(notification);
                            }

                            // Index 25 is a second general-mode flag. This assignment replaces the
                            // value read at index 16, so callers see the later entry, and the
                            // reply must hold at least 26 entries for the parse to succeed.
                            res.generalModeControlFlag = (int)result.responseData[i++];

                            //結果情報を設定
                            res.responseRawData = result.responseRawData;

                            // The return sits inside the inner scoping block. The method's only
                            // exits are this return, the early null for a failed call, and the
                            // null from the catch.
                            return res;
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs the exception to the Unity console, keeping the reason for the
                        // failure that the null return alone does not carry.
                        Debug.LogError(e);
                        // Null is also what an unsuccessful call returns, so from the return value
                        // alone callers cannot tell a parse failure from a failed request.
                        return null;
                    }
                }
            }
            /// <summary>
            /// Result of a login call whose layout has no top-level sub-group fields and uses
            /// two-entry affiliations, and which ends with a full notification list and a
            /// last-notice ID. It also owns TeachingMaterialClass and UnitData, which
            /// OrganizationLoginAddUnitListResponse2 reuses for its own materials.
            /// </summary>
            [Serializable]
            public class OrganizationLoginAddUnitListResponse
            {
                /// <summary>
                /// レスポンスコード
                /// </summary>
                public int responseCode;

                ///<summary>
                ///ユーザーID
                ///<summary>
                public int userId;

                ///<summary>
                ///セッションID
                ///<summary>
                public string sessionId;

                ///<summary>
                ///バージョンアップフラグ
                ///<summary>
                public int newVerFlg;

                ///<summary>
                ///名前
                ///<summary>
                public string isName;                

                /// <summary>
                /// Filled as an int from the entry directly after the name, with no range check.
                /// </summary>
                public int phonemeSendProbability;

                ///<summary>
                ///組織名
                ///<summary>
                public string organizationName;

                ///<summary>
                ///組織ID
                ///<summary>
                public int organizationID;

                ///<summary>
                ///所属名
                ///<summary>
                public string affiliationName;

                ///<summary>
                ///所属ID
                ///<summary>
                public int affiliationID;

                ///<summary>
                ///ユーザーコード
                ///<summary>
                public string userCode;

                ///<summary>
                ///デバイスID
                ///<summary>
                public string devId;

                ///<summary>
                ///教材ID
                ///<summary>
                public int teachingMaterialsId;

                ///<summary>
                ///一般モード制御フラグ
                ///<summary>
                public int generalModeControlFlag;

                ///<summary>
                ///KJE音響モデル切り替えフラグ(1:旧音響モデル/0:新音響モデル)
                ///<summary>
                public int kjeAcousticModelFlag;

                ///<summary>
                ///暗号化したAPIキー
                ///<summary>
                public string encryptedApiKey;

                ///<summary>
                ///継続学習中教材ID
                ///<summary>
                public int continuationTeachingMaterialsId;

                ///<summary>
                ///継続学習中ユニットID
                ///<summary>
                public int continuationUnitId;

                ///<summary>
                ///継続学習中コンテンツID
                ///<summary>
                public int continuationContentsId;

                ///<summary>
                ///組織教材リスト
                ///<summary>
                public List<AffiliationClass> isAffiliations = new List<AffiliationClass>();

                ///<summary>
                ///未確認お知らせフラグ
                ///<summary>
                public int unreadNotificationFlg;

                ///<summary>
                ///暗号化した、Micorsoft Azure APIキー
                ///<summary>
                public string encryptedAzureTTSApiKey;

                /// <summary>
                ///所属クラス
                /// </summary>
                public class AffiliationClass
                {
                    /// <summary>
                    ///所属名
                    /// </summary>
                    public string affiliationName;

                    /// <summary>
                    ///所属ID
                    /// </summary>
                    public int affiliationID;

                    /// <summary>
                    ///(エンビジョン) 教材番号
                    /// </summary>
                    public int teachingMaterialsId;

                    /// <summary>
                    ///UNIO ビジュアルフォントID
                    /// </summary>
                    public int fontId;
                }
                /// <summary>
                ///教材リスト
                /// </summary>
                public List<TeachingMaterialClass> teachingMaterials = new List<TeachingMaterialClass>();
                /// <summary>
                ///教材クラス
                /// </summary>
                public class TeachingMaterialClass
                {
                    /// <summary>
                    ///教材名
                    /// </summary>
                    public string teachingMaterialName;

                    /// <summary>
                    ///教材ID
                    /// </summary>
                    public int teachingMaterialID;

                    /// <summary>
                    ///定的コンテンツ有りフラグ
                    /// </summary>
                    public int contentsFlg;

                    /// <summary>
                    ///子供有りフラグ
                    /// </summary>
                    public int childrenFlg;

                    /// <summary>
                    ///ユニットリスト
                    /// </summary>
                    public List<UnitData> unitDatas = new List<UnitData>();

                    /// <summary>
                    ///次回授業済みスケジュール設定があるユニットID
                    /// </summary>
                    public int nextClassScheduleUnitID;

                    /// <summary>
                    ///次回授業済みスケジュール設定があるレッスンID
                    /// </summary>
                    public int nextClassScheduleLessonID;
                }
                /// <summary>
                /// One unit inside a teaching material, built from a three-entry array of ID, title
                /// and sub-title by both login parsers.
                /// </summary>
                public class UnitData
                {
                    /// <summary>
                    ///ユニットID
                    /// </summary>
                    public int unitId;

                    /// <summary>
                    ///ユニット名
                    /// </summary>
                    public string unitTitle;

                    /// <summary>
                    ///ユニットサブ名
                    /// </summary>
                    public string unitSubTitle;
                }
                /// <summary>
                ///お知らせ
                /// </summary>
                public List<WebApiManager.HomeShopResponse.NotificationData> notificationDatas = new List<WebApiManager.HomeShopResponse.NotificationData>();
                /// <summary>
                /// Filled from the notification-list entry near the end of the reply, which may
                /// hold any number of notifications; notificationDatas, by contrast, holds at most
                /// one.
                /// </summary>
                public List<WebApiManager.HomeShopResponse.NotificationData> notificationLists = new List<WebApiManager.HomeShopResponse.NotificationData>();

                /// <summary>
                /// 結果情報全体
                /// </summary>
                public string responseRawData = "";

                /// <summary>
                /// レスポンスJSONを解析
                /// </summary>
                /// <param name="result"></param>
                /// <returns></returns>
                public static OrganizationLoginAddUnitListResponse ParseResult(WebApiManager.ApiResult result)
                {

                    // A null or unsuccessful result returns null at once and touches no shared
                    // state, so PlayData is left alone on failed calls.
                    if (result == null || !result.isSuccess)
                    {
                        //エラーの場合nullを返す
                        return null;
                    }

                    // Index and cast failures anywhere below, including in the nested loops, are
                    // caught as one, so the object is either fully parsed or discarded.
                    try
                    {
                        //結果JSONを生成
                        var res = new OrganizationLoginAddUnitListResponse();

                        //レスポンスコードを設定
                        res.responseCode = (int)result.responseCode;

                        // Cursor from index 1. Traced layout: 1 userId, 2 sessionId, 3 newVerFlg,
                        // 4 isName, 5 phonemeSendProbability, 6 organizationName, 7
                        // organizationID, 8 affiliationName, 9 affiliationID, 10 affiliation
                        // array, 11 userCode, 12 devId, 13 teachingMaterialsId, 14 general-mode
                        // flag, 15 KJE flag, 16 encrypted key, 17–19 continuation IDs, 20 material
                        // array, 21 unread flag, 22 notification, 23 second general-mode flag, 24
                        // notification list, 25 last-notice ID.
                        int i = 1;

                        //ユーザーIDを設定
                        res.userId = (int)result.responseData[i++];

                        //セッションIDを設定
                        res.sessionId = (string)result.responseData[i++];

                        //バージョンアップフラグを設定
                        res.newVerFlg = (int)result.responseData[i++];

                        //名前を設定
                        res.isName = (string)result.responseData[i++];

                        //発話潜在スコア速報送信対象かどうか 設定
                        res.phonemeSendProbability = (int)result.responseData[i++];

                        //組織名を設定
                        res.organizationName = (string)result.responseData[i++];

                        //組織IDを設定
                        res.organizationID = (int)result.responseData[i++];

                        //所属名を設定
                        res.affiliationName = (string)result.responseData[i++];

                        //所属IDを設定
                        res.affiliationID = (int)result.responseData[i++];

                        //所属クラスを設定
                        foreach (var data in result.responseData[i++].OfType<JsonData>().ToList())
                        {
                            // Affiliation cursor; in this layout an affiliation starts with only
                            // its name and ID.
                            var j = 0;
                            //所属クラス
                            var affiliationClass = new AffiliationClass();

                            //所属名を設定
                            affiliationClass.affiliationName = (string)data[j++];

                            //所属IDを設定
                            affiliationClass.affiliationID = (int)data[j++];

                            // Both optional fields default to 0, the values kept when the
                            // affiliation array has just its two required entries.
                            affiliationClass.teachingMaterialsId = 0;
                            affiliationClass.fontId = 0;
                            //教材番号を設定
                            if (data.Count >= 3)
                            {

                                // Index 2 is the teaching-material number, and j becomes 3.
                                // Traced: ["A", 5] keeps 0 and 0; ["A", 5, 12] gives 12 and fontId
                                // -1; ["A", 5, 12, 3] gives 12 and fontId 3.
                                affiliationClass.teachingMaterialsId = (int)data[j++];

                                // Diagnostic log of the array length and the cursor, written for
                                // every affiliation that has three or more entries.
                                Debug.Log("data.Count:" + data.Count.ToString() + "_cnt:" + j.ToString());

                                // With j at 3 this is true only when a fourth entry exists.
                                if (data.Count >= j + 1)
                                {
                                    affiliationClass.fontId = (int)data[j++];
                                    // Logged only when the font ID came from the reply.
                                    Debug.Log("FontIDが存在する:" + affiliationClass.fontId.ToString());
                                }
                                else
                                {
                                    // -1 marks the three-entry form, distinct from the 0 left for
                                    // a two-entry array.
                                    affiliationClass.fontId = -1;
                                }

                                // Logs the final font ID for every affiliation that reached this
                                // branch, whether it came from the reply or was set to -1.
                                Debug.Log("affiliationClass.fontId:" + affiliationClass.fontId.ToString());
                            }
                            //所属クラス追加
                            res.isAffiliations.Add(affiliationClass);
                        }

                        //ユーザーコードを設定
                        res.userCode = (string)result.responseData[i++];

                        //デバイスIDを設定
                        res.devId = (string)result.responseData[i++];

                        //教材IDを設定
                        res.teachingMaterialsId = (int)result.responseData[i++];

                        //一般モード制御フラグを設定
                        res.generalModeControlFlag = (int)result.responseData[i++];

                        //KJE音響モデル切り替えフラグを設定
                        res.kjeAcousticModelFlag = (int)result.responseData[i++];

                        //暗号化したAPIキーを設定
                        res.encryptedApiKey = (string)result.responseData[i++];

                        //継続学習中教材IDを設定
                        res.continuationTeachingMaterialsId = (int)result.responseData[i++];

                        //継続学習中ユニットIDを設定
                        res.continuationUnitId = (int)result.responseData[i++];

                        //継続学習中コンテンツIDを設定
                        res.continuationContentsId = (int)result.responseData[i++];

                        //教材リストを設定
                        foreach (var data in result.responseData[i++].OfType<JsonData>().ToList())
                        {
                            // Material cursor, using the same seven-entry layout as in the other
                            // login parser: name, ID, two flags, unit array and two schedule IDs.
                            var j = 0;
                            //教材リスト
                            var teachingMaterialClass = new TeachingMaterialClass();

                            //教材名を設定
                            teachingMaterialClass.teachingMaterialName = (string)data[j++];

                            //教材IDを設定
                            teachingMaterialClass.teachingMaterialID = (int)data[j++];

                            //定的コンテンツ有りフラグを設定
                            teachingMaterialClass.contentsFlg = (int)data[j++];

                            //子供有りフラグを設定
                            teachingMaterialClass.childrenFlg = (int)data[j++];

                            //ユニットリストを設定
                            foreach (var data2 in data[j++].OfType<JsonData>().ToList())
                            {
                                // Unit cursor over ID, title and sub-title.
                                var k = 0;
                                //ユニットリスト
                                var unitData = new UnitData();

                                //ユニットIDを設定
                                unitData.unitId = (int)data2[k++];

                                //ユニット名を設定
                                unitData.unitTitle = (string)data2[k++];

                                //ユニットサブ名を設定
                                var subTitle = data2[k++];
                                // A null sub-title becomes an empty string, so a null sent in the
                                // reply never reaches unitSubTitle from this parser.
                                unitData.unitSubTitle = subTitle == null ? "" : (string)subTitle;

                                //ユニットリスト追加
                                teachingMaterialClass.unitDatas.Add(unitData);
                            }

                            //次回授業済みスケジュール設定があるユニットIDを設定
                            teachingMaterialClass.nextClassScheduleUnitID = (int)data[j++];
                             //次回授業済みスケジュール設定があるレッスンIDを設定
                            teachingMaterialClass.nextClassScheduleLessonID = (int)data[j++];

                            //教材リスト追加
                            res.teachingMaterials.Add(teachingMaterialClass);
                        }

                        // Index 21 in the traced layout.
                        res.unreadNotificationFlg = (int)result.responseData[i++];

                        {
                            // Index 22 is one notification's field array, read into at most one
                            // NotificationData. OfType<JsonData> drops null elements before Count
                            // is taken, so positions and Count reflect only non-null fields.
                            var data = result.responseData[i++].OfType<JsonData>().ToList();
                            // An empty array adds nothing to notificationDatas, and the cursor has
                            // already moved past it.
                            if (data.Count > 0)
                            {
                                // Field cursor for the single notification, following the same
                                // order as the list entries further down.
                                var k = 0;
                                var notification = new WebApiManager.HomeShopResponse.NotificationData();
                                notification.Type = (int)data[k++];
                                notification.Title = (string)data[k++];
                                notification.Body = (string)data[k++];
                                notification.DataTime = (int)data[k++];
                                // Seven fields put the end time at index 4 and the flags at 5 and
                                // 6. Any other count puts the flags at 4 and 5 and leaves
                                // EndDataTime null.
                                if (data.Count == 7)
                                {
                                    var endDate = data[k++];
                                    // A null end-time entry gives a null EndDataTime; any other
                                    // entry is converted to int?.
                                    notification.EndDataTime = endDate == null ? (int?)null : (int?)endDate;
                                }
                                else
                                {
                                    notification.EndDataTime = null;
                                }
                                notification.TeacherNoticeFlg = (int)data[k++];
                                notification.GroupStudentNoticeFlg = (int)data[k++];
                                // At most one item is ever added to notificationDatas.
                                res.notificationDatas.Add(notification);
                            }

                            // Index 23 replaces the general-mode flag read at index 14, so the
                            // later entry is what callers see.
                            res.generalModeControlFlag = (int)result.responseData[i++];

                            {
                                // Index 24 is an array of notifications, each given as its own
                                // field array and read in order into notificationLists. OfType
                                // skips null elements, so a null element adds no entry.
                                var notificationList = result.responseData[i++].OfType<JsonData>().ToList();
                                // The Count check only guards the loop. An empty list adds
                                // nothing, and the parse continues to the last-notice ID.
                                if (notificationList.Count > 0)
                                {
                                    foreach (var element in notificationList)
                                    {
                                        // A fresh cursor for each notification, using the same
                                        // six- or seven-field rule as the single notification
                                        // above.
                                        var k = 0;
                                        var notification = new WebApiManager.HomeShopResponse.NotificationData();
                                        notification.Type = (int)element[k++];
                                        notification.Title = (string)element[k++];
                                        notification.Body = (string)element[k++];
                                        notification.DataTime = (int)element[k++];
                                        // Seven fields include an end time at index 4; otherwise
                                        // the two flags follow DataTime directly.
                                        if (element.Count == 7)
                                        {
                                            var endDate = element[k++];
                                            notification.EndDataTime = endDate == null ? (int?)null : (int?)endDate;
                                        }
                                        else
                                        {
                                            notification.EndDataTime = null;
                                        }
                                        notification.TeacherNoticeFlg = (int)element[k++];
                                        notification.GroupStudentNoticeFlg = (int)element[k++];
                                        // Items keep the order in which the reply lists them.
                                        res.notificationLists.Add(notification);
                                    }
                                }

                                //お知らせ最終IDが送られてきた場合はPlayDataのLastNoticeIDに入れている
                                if ((int)result.responseData[i] > 0 && PlayData.Instance.LastNoticeID == 0)
                                {
                                    //前回お知らせ確認IDを保存(ここを入れると巡回処理で上手く行かなくなるので、最初の場合のみ初期化するように修正)
                                    PlayData.Instance.LastNoticeID = (int)result.responseData[i];
                                }
                                // The check above reads the last-notice ID at index 25 through
                                // responseData[i] without advancing, so the cursor moves past it
                                // here whether or not the ID was stored. The ID goes into
                                // PlayData.Instance.LastNoticeID only when it is positive and the
                                // stored value is still 0, so the first non-zero ID kept there is
                                // not overwritten by later replies.
                                i++;

                                //結果情報を設定
                                res.responseRawData = result.responseRawData;

                                // Index 25 is the last entry read, so this layout needs at least
                                // 26 entries for the parse to succeed.
                                return res;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs the exception; any exception here also means PlayData was not
                        // updated if the failure came before the last-notice check.
                        Debug.LogError(e);
                        // Null here matches the null from an unsuccessful call.
                        return null;
                    }
                }
            }
            /// <summary>
            /// One recommended item, holding a unit, lesson and contents entry, each as an ID and a
            /// name.
            /// </summary>
            public class RecommendedContentsList
            {
                /// <summary>
                /// Filled from element index 0; the remaining fields take indices 1 to 5 in
                /// declaration order.
                /// </summary>
                public int UnitId;
                public string UnitName;

                public int LessonId;
                public string LessonName;

                public int ContentsId;
                public string ContentsName;
            }
            /// <summary>
            /// Reply that holds the list of recommended contents; unlike the other responses here,
            /// it keeps no raw reply text.
            /// </summary>
            public class OrganizationRecommendedContentsResponse
            {
                /// <summary>
                /// Copied from result.responseCode rather than read from the data array.
                /// </summary>
                public int responseCode;
                /// <summary>
                /// Empty when the reply's array is empty; items keep the order of the reply.
                /// </summary>
                public List<RecommendedContentsList> recommendedContentsList = new List<RecommendedContentsList>();


                /// <summary>
                /// Builds the list from the array at index 1; null for a failed call or any parse
                /// exception.
                /// </summary>
                public static OrganizationRecommendedContentsResponse ParseResult(ApiResult result)
                {
                    // A null or unsuccessful result returns null before anything is read.
                    if (result == null || !result.isSuccess)
                    {
                        //エラーの場合nullを返す
                        return null;
                    }

                    // A failure on any item discards the whole list rather than returning the
                    // items read so far.
                    try
                    {
                        //結果JSONを生成
                        var res = new OrganizationRecommendedContentsResponse();

                        //レスポンスコードを設定
                        res.responseCode = (int)result.responseCode;

                        // Only index 1 is read, because the whole body is one array of six-entry
                        // arrays and the top level needs no cursor. OfType skips null elements, so
                        // a null item produces no entry.
                        foreach (var element in result.responseData[1].OfType<JsonData>())
                        {
                            // Per-item cursor: 0 unit ID, 1 unit name, 2 lesson ID, 3 lesson name,
                            // 4 contents ID, 5 contents name.
                            int i = 0;
                            int unitId = (int)element[i++];
                            string unitName = (string)element[i++];
                            int lessonId = (int)element[i++];
                            string lessonName = (string)element[i++];
                            int contentsId = (int)element[i++];
                            string contentsName = (string)element[i++];

                            // All six values are read into locals first, so a failing read throws
                            // before a partial item is added, and the catch then discards the
                            // list.
                            res.recommendedContentsList.Add(
                                new RecommendedContentsList
                                {
                                    UnitId = unitId,
                                    UnitName = unitName,
                                    LessonId = lessonId,
                                    LessonName = lessonName,
                                    ContentsId = contentsId,
                                    ContentsName = contentsName,
                                });
                        }

                        // The list is returned even when it is empty.
                        return res;
                    }
                    catch (Exception e)
                    {
                        // Logs and returns null, the same result as an unsuccessful call.
                        Debug.LogError(e);
                        return null;
                    }
                }
            }
            /// <summary>
            /// Reply to a registration call, holding a login ID, user code, user ID, session ID and
            /// a flag for saving the login ID.
            /// </summary>
            [Serializable]
            public class OrganizationRegistResponse
            {
                /// <summary>
                /// レスポンスコード
                /// </summary>
                public int responseCode;

                /// <summary>
                /// ログインID
                /// </summary>
                public string loginId;

                /// <summary>
                /// ユーザーコード
                /// </summary>
                public string usercode;

                /// <summary>
                /// ユーザーID
                /// </summary>
                public int userId;

                /// <summary>
                /// セッションID
                /// </summary>
                public string sessionId;

                /// <summary>
                /// ログインを保存するか
                /// </summary>
                public bool isSaveLoginId;

                /// <summary>
                /// 結果情報全体
                /// </summary>
                public string responseRawData = "";

                /// <summary>
                /// Builds the response from five positional entries; null for a failed call or any
                /// parse exception.
                /// </summary>
                public static OrganizationRegistResponse ParseResult(ApiResult result)
                {
                    // A null or unsuccessful result is rejected before any read.
                    if (result == null || !result.isSuccess)
                    {
                        //エラーの場合nullを返す
                        return null;
                    }
                    // Index or cast failures below are caught together, so no partly filled
                    // response is returned.
                    try
                    {
                        //結果JSONを生成
                        var res = new OrganizationRegistResponse();

                        //レスポンスコードを設定
                        res.responseCode = (int)result.responseCode;
                        // Layout: 1 loginId, 2 usercode, 3 userId, 4 sessionId, 5 save flag; index
                        // 0 is not read.
                        int i = 1;

                        //ログインIDを設定
                        res.loginId = (string)result.responseData[i++];

                        //ユーザーコードを設定
                        res.usercode = (string)result.responseData[i++];

                        //ユーザーIDを設定
                        res.userId = (int)result.responseData[i++];

                        //セッションIDを設定
                        res.sessionId = (string)result.responseData[i++];

                        //ログインIDを保存するかを設定
                        res.isSaveLoginId = ((int)result.responseData[i++] == 1) ? true : false;

                        //結果情報を設定
                        res.responseRawData = result.responseRawData;
                        // isSaveLoginId is true only when the entry is exactly 1; 0, 2 or any
                        // other number gives false.
                        return res;
                    }
                    catch (Exception e)
                    {
                        // Logs the exception and returns null, the same result as an unsuccessful
                        // call.
                        Debug.LogError(e);
                        return null;
                    }
                }
            }
            /// <summary>
            /// Same fields and layout as OrganizationRegistResponse, parsed by an identical routine
            /// into its own type.
            /// </summary>
            [Serializable]
            public class OrganizationRegist2Response
            {
                /// <summary>
                /// レスポンスコード
                /// </summary>
                public int responseCode;

                /// <summary>
                /// ログインID
                /// </summary>
                public string loginId;

                /// <summary>
                /// ユーザーコード
                /// </summary>
                public string usercode;

                /// <summary>
                /// ユーザーID
                /// </summary>
                public int userId;

                /// <summary>
                /// セッションID
                /// </summary>
                public string sessionId;

                /// <summary>
                /// ログインを保存するか
                /// </summary>
                public bool isSaveLoginId;

                /// <summary>
                /// 結果情報全体
                /// </summary>
                public string responseRawData = "";

                /// <summary>
                /// Reads the same five entries as OrganizationRegistResponse.ParseResult, in the
                /// same order.
                /// </summary>
                public static OrganizationRegist2Response ParseResult(ApiResult result)
                {
                    // A null or unsuccessful result returns null.
                    if (result == null || !result.isSuccess)
                    {
                        //エラーの場合nullを返す
                        return null;
                    }
                    // Any failure while reading returns null through the catch.
                    try
                    {
                        //結果JSONを生成
                        var res = new OrganizationRegist2Response();

                        //レスポンスコードを設定
                        res.responseCode = (int)result.responseCode;
                        // Layout: 1 loginId, 2 usercode, 3 userId, 4 sessionId, 5 save flag (true
                        // only for 1).
                        int i = 1;

                        //ログインIDを設定
                        res.loginId = (string)result.responseData[i++];

                        //ユーザーコードを設定
                        res.usercode = (string)result.responseData[i++];

                        //ユーザーIDを設定
                        res.userId = (int)result.responseData[i++];

                        //セッションIDを設定
                        res.sessionId = (string)result.responseData[i++];

                        //ログインIDを保存するかを設定
                        res.isSaveLoginId = ((int)result.responseData[i++] == 1) ? true : false;

                        //結果情報を設定
                        res.responseRawData = result.responseRawData;
                        // Returned only when all five entries were read.
                        return res;
                    }
                    catch (Exception e)
                    {
                        // Logs the exception and returns null.
                        Debug.LogError(e);
                        return null;
                    }
                }
            }
            /// <summary>
            /// Reply to a start call: a KJE flag, the question list, two audio switches, and
            /// ticket, eternal and Whisper values that are present only in longer replies.
            /// </summary>
            [Serializable]
            public class OrganizationStartResponse
            {
                /// <summary>
                /// レスポンスコード
                /// </summary>
                public int responseCode;

                /// <summary>
                /// KJEであるか
                /// </summary>
                public bool isKJE;

                /// <summary>
                /// 問題情報
                /// </summary>
                public QuestionInfo questionInfo;

                /// <summary>
                /// マイクブーストするかどうか
                /// </summary>
                public bool isMicBoost;

                /// <summary>
                /// 音声判定を行うかどうか
                /// </summary>
                public bool isVoiceRecognition;

                /// <summary>
                /// 有効チケット数
                /// </summary>
                public int remainingTicket = -1;

                /// <summary>
                /// 有効チケット数
                /// </summary>
                public int exRemainingTicket = -1;

                /// <summary>
                /// 無期限かどうか
                /// </summary>
                public bool eternalFlag;

                /// <summary>
                /// Whisperを使うかどうか
                /// </summary>
                public bool isWhisper;

                /// <summary>
                /// 結果情報全体
                /// </summary>
                public string responseRawData = "";

                /// <summary>
                /// Reads four required entries, then up to four optional ones depending on the
                /// array length.
                /// </summary>
                public static OrganizationStartResponse ParseResult(ApiResult result)
                {
                    // A null or unsuccessful result returns null without creating a QuestionInfo.
                    if (result == null || !result.isSuccess)
                    {
                        //エラーの場合nullを返す
                        return null;
                    }

                    // A failure in the required part or in any question aborts the whole parse.
                    try
                    {
                        //結果JSONを生成
                        var res = new OrganizationStartResponse();

                        //レスポンスコードを設定
                        res.responseCode = (int)result.responseCode;
                        // Required part: 1 KJE flag (true only for 1), 2 question array, 3
                        // mic-boost flag, 4 voice-recognition flag; indices 5 to 8 are optional.
                        int i = 1;

                        //KJEであるかを設定
                        res.isKJE = ((int)result.responseData[i++] == 1);

                        //問題情報を設定
                        res.questionInfo = new QuestionInfo();

                        // Each question is a four-entry array of image ID, question text, hint
                        // text and dictionary ID, appended in reply order to the freshly created
                        // QuestionInfo.
                        foreach (var data in result.responseData[i++].OfType<JsonData>())
                        {
                            // Per-question cursor; each question starts again at index 0.
                            int k = 0;
                            var question = new Question();
                            //イメージIDを設定
                            question.imageId = (int)data[k++];
                            //問題文を設定
                            question.questionText = (string)data[k++];
                            //ヒントを設定
                            question.hintText = (string)data[k++];

                            // The fourth entry is required; a question array with only three
                            // entries fails here and the catch discards the whole result.
                            question.dictionaryId = (int)data[k++];

                            // Questions keep the order in which the reply lists them.
                            res.questionInfo.questionList.Add(question);
                        }

                        //マイクブーストするかどうかを設定
                        res.isMicBoost = ((int)result.responseData[i++] == 1);

                        //音声判定を行うかどうかを設定
                        res.isVoiceRecognition = ((int)result.responseData[i++] == 1);

                        //チケットの枚数を設定
                        res.remainingTicket = result.responseData.Count > i ? (int)result.responseData[i++] : 0;

                        //チケットの枚数を設定
                        res.exRemainingTicket = result.responseData.Count > i ? (int)result.responseData[i++] : 0;

                        //無期限かどうかを設定
                        res.eternalFlag = result.responseData.Count > i ? (int)result.responseData[i++] == 1 : false;

                        //Whisperを使うかどうかを設定
                        res.isWhisper = result.responseData.Count > i ? (int)result.responseData[i++] == 1 : false;

                        //結果情報を設定
                        res.responseRawData = result.responseRawData;

                        // Trailing values are read only while Count is greater than the cursor.
                        // For a reply of 6 entries, remainingTicket reads index 5,
                        // exRemainingTicket becomes 0, and eternalFlag and isWhisper become false.
                        // A parsed result therefore never keeps the -1 initial ticket values
                        // unless the reply itself sends -1.
                        return res;
                    }
                    catch (Exception e)
                    {
                        // Logs the exception and returns null.
                        Debug.LogError(e);
                        return null;
                    }
                }
            }
            /// <summary>
            /// Reply describing ticket limits and recovery: the maximum, the amount recovered, the
            /// recovery week and the recovery time.
            /// </summary>
            [Serializable]
            public class OrganizationTicketInfoResponse
            {
                /// <summary>
                /// レスポンスコード
                /// </summary>
                public int responseCode;

                /// <summary>
                /// 最大チケット数
                /// </summary>
                public int maximum;

                /// <summary>
                /// 回復数
                /// </summary>
                public int recoveryNum;

                /// <summary>
                /// 回復週
                /// </summary>
                public int recoveryWeek;

                /// <summary>
                /// 回復時刻
                /// </summary>
                public string recoveryTime;

                /// <summary>
                /// 結果情報全体
                /// </summary>
                public string responseRawData = "";

                /// <summary>
                /// Reads four required entries after index 0; null for a failed call or any parse
                /// exception.
                /// </summary>
                public static OrganizationTicketInfoResponse ParseResult(ApiResult result)
                {
                    // A null or unsuccessful result returns null.
                    if (result == null || !result.isSuccess)
                    {
                        //エラーの場合nullを返す
                        return null;
                    }

                    // Any exception from a missing entry or a cast goes to the catch.
                    try
                    {
                        //結果JSONを生成
                        var res = new OrganizationTicketInfoResponse();

                        //レスポンスコードを設定
                        res.responseCode = (int)result.responseCode;
                        // Layout: 1 maximum, 2 recoveryNum, 3 recoveryWeek, 4 recoveryTime as a
                        // string; none of them is optional.
                        int i = 1;

                        //最大チケット数を設定
                        res.maximum = (int)result.responseData[i++];

                        //回復数を設定
                        res.recoveryNum = (int)result.responseData[i++];

                        //回復週を設定
                        res.recoveryWeek = (int)result.responseData[i++];

                        //回復時刻を設定
                        res.recoveryTime = (string)result.responseData[i++];

                        //結果情報を設定
                        res.responseRawData = result.responseRawData;

                        // Returned only after all four entries are read.
                        return res;
                    }
                    catch (Exception e)
                    {
                        // Logs the exception and returns null.
                        Debug.LogError(e);
                        return null;
                    }
                }
            }
            /// <summary>
            /// Reply for the unit list: contents and children flags, units, a new-info flag, an
            /// optional notification with a last-notice ID, and optional schedule IDs and
            /// general-mode flag.
            /// </summary>
            [Serializable]
            public class OrganizationUnitListResponse
            {
                /// <summary>
                /// レスポンスコード
                /// </summary>
                public int responseCode;

                /// <summary>
                /// 定的コンテンツ有りフラグ
                /// </summary>
                public int contentsFlg;

                /// <summary>
                /// 子供有りフラグ
                /// </summary>
                public int childrenFlg;

                /// <summary>
                /// ユニットリスト
                /// </summary>
                public List<UnitList> unitLists = new List<UnitList>();

                /// <summary>
                /// お知らせあるかどうか
                /// </summary>
                public bool newInfo;

                /// <summary>
                /// お知らせ情報あるかどうか
                /// </summary>
                public bool noticeInfo;

                /// <summary>
                /// お知らせ
                /// </summary>
                public List<WebApiManager.HomeShopResponse.NotificationData> notificationDatas = new List<WebApiManager.HomeShopResponse.NotificationData>();

                /// <summary>
                /// 次回授業済みスケジュール設定があるユニットID
                /// </summary>
                public int nextClassScheduleUnitID;

                /// <summary>
                /// 次回授業済みスケジュール設定があるレッスンID
                /// </summary>
                public int nextClassScheduleLessonID;

                /// <summary>
                /// 一般モード制御フラグ(1:一般モードをOFF,2:一般モードをONにできるように)
                /// </summary>
                public int generalModeControlFlag = 0;

                /// <summary>
                /// 結果情報全体
                /// </summary>
                public string responseRawData = "";

                /// <summary>
                /// Unit row built from three entries: ID, title and sub-title.
                /// </summary>
                public class UnitList
                {
                    /// <summary>
                    /// ユニットID
                    /// </summary>
                    public int unitId;

                    /// <summary>
                    /// ユニット名
                    /// </summary>
                    public string unitTitle;

                    /// <summary>
                    /// ユニットサブ名
                    /// </summary>
                    public string unitSubTitle;
                }

                /// <summary>
                /// Parses the unit list and may also set PlayData.Instance.LastNoticeID, so calling
                /// it has a side effect beyond building the response.
                /// </summary>
                public static OrganizationUnitListResponse ParseResult(ApiResult result)
                {
                    // A null or unsuccessful result returns null before PlayData is read or
                    // written.
                    if (result == null || !result.isSuccess)
                    {
                        //エラーの場合nullを返す
                        return null;
                    }

                    // A failure anywhere, including in the notification block, returns null; a
                    // last-notice ID already stored by then stays stored.
                    try
                    {
                        //結果JSONを生成
                        var res = new WebApiManager.OrganizationUnitListResponse();

                        //レスポンスコードを設定
                        res.responseCode = (int)result.responseCode;
                        // Layout: 1 contentsFlg, 2 childrenFlg, 3 unit array, 4 new-info flag, 5
                        // notification array; then optionally 6 and 7 schedule IDs and 8
                        // general-mode flag.
                        int i = 1;

                        //定的コンテンツ有りフラグを設定
                        res.contentsFlg = (int)result.responseData[i++];

                        //子供有りフラグを設定
                        res.childrenFlg = (int)result.responseData[i++];

                        //ユニットリストを設定
                        foreach (var data in result.responseData[i++].OfType<JsonData>())
                        {
                            // Per-unit cursor over ID, title and sub-title.
                            var j = 0;
                            //ユニットリスト
                            var unitList = new WebApiManager.OrganizationUnitListResponse.UnitList();

                            //ユニットIDを設定
                            unitList.unitId = (int)data[j++];

                            //ユニット名を設定
                            unitList.unitTitle = (string)data[j++];

                            //ユニットサブ名を設定
                            //エンビジョン場合、ユニットサブタイトルはnullで返すので、nullの場合は空文字にする
                            if (PlayData.Instance.IsSolvitraFlag)
                            {
                                // When PlayData.Instance.IsSolvitraFlag is set, a null sub-title
                                // is stored as an empty string. Because this reads shared
                                // singleton state, the same reply can parse differently depending
                                // on that flag.
                                var subTitle = data[j++];
                                unitList.unitSubTitle = subTitle == null ? "" : (string)subTitle;
                            }
                            else
                            {
                                // With the flag clear, the entry is cast directly with no null
                                // handling.
                                unitList.unitSubTitle = (string)data[j++];
                            }

                            //ユニットリスト追加
                            res.unitLists.Add(unitList);
                        }

                        //お知らせあるかどうかを設定
                        if ((int)result.responseData[i++] != 0)
                        {
                            // Any non-zero value sets newInfo; 0 leaves it false.
                            res.newInfo = true;
                        }

                        {
                            // Index 5 holds one notification's field array. OfType<JsonData> drops
                            // null elements before Count is taken.
                            var data = result.responseData[i++].OfType<JsonData>().ToList();
                            // An empty array means no notification: noticeInfo stays false and no
                            // last-notice ID is read.
                            if (data.Count > 0)
                            {
                                // Field cursor: Type, Title, Body, DataTime, an optional end time,
                                // two flags, then the last-notice ID.
                                int cnt = 0;
                                var notification = new WebApiManager.HomeShopResponse.NotificationData();
                                notification.Type = (int)data[cnt++];
                                notification.Title = (string)data[cnt++];
                                notification.Body = (string)data[cnt++];
                                notification.DataTime = (int)data[cnt++];
                                // An end time is present only with eight or more fields, one more
                                // than in the login parsers, because this array also ends with a
                                // last-notice ID. With eight fields the end time is at 4, the
                                // flags at 5 and 6 and the ID at 7; with seven fields the flags
                                // are at 4 and 5 and the ID at 6.
                                var endDate = data.Count < 8 ? null : data[cnt++];
                                // endDate is null both when the array is short and when the entry
                                // is null, so EndDataTime is null in either case.
                                notification.EndDataTime = endDate == null ? (int?)null : (int?)endDate;
                                notification.TeacherNoticeFlg = (int)data[cnt++];
                                notification.GroupStudentNoticeFlg = (int)data[cnt++];

                                // At most one notification is added by this parser.
                                res.notificationDatas.Add(notification);

                                // Once a notification is read, data[cnt] is the field after the
                                // flags and is taken as the last-notice ID. It is stored only when
                                // positive and the stored ID is still 0. A six-field array has no
                                // such entry, so indexing the list throws and the catch returns
                                // null.
                                res.noticeInfo = true;

                                //お知らせ最終IDが送られてきた場合はPlayDataのLastNoticeIDに入れている
                                if ((int)data[cnt] > 0 && PlayData.Instance.LastNoticeID == 0)
                                {
                                    //前回お知らせ確認IDを保存(ここを入れると巡回処理で上手く行かなくなるので、最初の場合のみ初期化するように修正)
                                    PlayData.Instance.LastNoticeID = (int)data[cnt++];
                                }
                            }
                        }

                        // The schedule IDs are read only when both remain in the reply after the
                        // cursor.
                        if (result.responseData.Count >= i + 2)
                        {
                            //次回授業済みスケジュール設定があるユニットIDを設定
                            res.nextClassScheduleUnitID = (int)result.responseData[i++];

                            //次回授業済みスケジュール設定があるレッスンIDを設定
                            res.nextClassScheduleLessonID = (int)result.responseData[i++];
                        }

                        // The general-mode flag follows the two schedule IDs, so it is read only
                        // when the reply has a ninth entry. Otherwise it keeps its default of 0.
                        if (result.responseData.Count >= 9)
                        {
                            //一般モード制御フラグを設定
                            res.generalModeControlFlag = (int)result.responseData[i++];
                        }

                        //結果情報を設定
                        res.responseRawData = result.responseRawData;

                        // With the cursor at 6 after the notification, a reply of 8 entries fills
                        // both schedule IDs from indices 6 and 7 but not the flag. A reply of 9
                        // entries also fills generalModeControlFlag from index 8, and 7 or fewer
                        // entries leave all three at 0.
                        return res;
                    }
                    catch (Exception e)
                    {
                        // Logs the exception to the Unity console.
                        Debug.LogError(e);
                        // Returns null, the same result as an unsuccessful call.
                        return null;
                    }
                }
            }
            [Serializable]
            public partial class PboxGetResponse
            {
                /// <summary>
                /// レスポンスコード
                /// </summary>
                public int responseCode;
                //素材ポインと
                public int getMateriaPoint;

                //ゴールドポイント
                public int getGoldPoint;
                //レアケースを当たったかのフラグ
                public bool getFlg;
            }

        }
    }
}
