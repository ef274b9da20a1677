/*
 * Wraps each inventory request of WebApiManager in a coroutine that callers yield on, then copies
 * the reply into public fields of this component for the caller to read afterwards. Every request
 * follows the same steps: clear isSuccess, then yield the WebApiManager coroutine with one
 * callback that keeps the response and one that keeps the error. After that it sets isSuccess from
 * a responseCode of zero and copies the wanted response fields. isSuccess and responseUserInfo are
 * shared by all methods, so a caller must read them right after its own yield and before starting
 * another request. Most methods only wait one frame when PlayData.Instance.isConnectDebug is set,
 * while InventroryExpand, InventroryNewShop and InventoryCollection always send their request.
 */
using Project.Common;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Project.Common.WebApiManager;

namespace Project.Home
{
    /// <summary>
    /// Component that holds the last inventory state fetched from the server; each list field is
    /// replaced wholesale by the request that fills it, never merged.
    /// </summary>
    public class InventoryApiData : MonoBehaviour
    {
        /// <summary>
        /// Filled by both InventroryList and InventroryFurnList; the field then refers to the
        /// response's own list object.
        /// </summary>
        public List<Item> isHaveFurnitures = new List<Item>();
        /// <summary>
        /// InventroryList fills this from the reply's isNewHaveFurnitures, but InventroryFurnList
        /// fills it from isNewItems, so its content depends on which of the two ran last.
        /// </summary>
        public List<Item> isNewHaveFurnitures = new List<Item>();
        public List<Item> isHaveItems = new List<Item>();
        public List<Item> isBatteryItems = new List<Item>();
        public List<Item> isHaveIcons = new List<Item>();
        /// <summary>
        /// Set directly from the reply by InventroryFurnList, and rebuilt from copied entries by
        /// InventroryMySetSave.
        /// </summary>
        public List<MySet> isMySets = new List<MySet>();
        /// <summary>
        /// Holds the whole reply of the last InventroryMySetRead, not just its set list.
        /// </summary>
        public InventoryMySetReadResponse isReadMySets = new InventoryMySetReadResponse();
        /// <summary>
        /// Replaced only by a successful InventoryCollection, with each entry's category already
        /// filled in from InteriorManager.
        /// </summary>
        public List<CollectionData> isCollectionDatas = new List<CollectionData>();

        /// <summary>
        /// needMaterial and haveMaterial are written only by InventoryAmount.
        /// </summary>
        public int needMaterial;
        public int haveMaterial;

        /// <summary>
        /// InventorySell and InventoryRecovery start from a fresh object, so after a call this
        /// holds either that call's user stats or its errorCode and errorMessage, never data from
        /// an earlier call.
        /// </summary>
        public ResponseUserInfo responseUserInfo = new ResponseUserInfo();

        /// <summary>
        /// Reset to false at the start of every request that is actually sent; it becomes true only
        /// when a response arrived with responseCode 0, so an error with no response leaves it
        /// false.
        /// </summary>
        public bool isSuccess;
        public IEnumerator InventroryList()
        {
            // Debug-connection mode waits one frame and touches no field, so isSuccess keeps
            // whatever the previous call left in it.
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {

                InventoryListResponse response = null;
                ApiConnection WMnotUsedApiRet = null;
                Error webApiManagerError = null;
                isSuccess = false;

                // The coroutine resumes only once the WebApiManager request has finished; the
                // lambdas just capture whichever result it reports into the locals above.
                yield return WebApiManager.Instance.InventoryList(
                    (InventoryListResponse res, ApiConnection apiRet) =>
                    {
                        response = res;
                        WMnotUsedApiRet = apiRet;
                    },
                    (Error error) =>
                    {
                        webApiManagerError = error;
                    }
                );
                // With no response, every field keeps its old value.
                if (response != null)
                {
                    // A nonzero responseCode still overwrites the lists below, because they are
                    // copied whether or not isSuccess is true.
                    isSuccess = (response.responseCode == 0);
                    isHaveFurnitures = response.isHaveFurnitures;
                    isNewHaveFurnitures = response.isNewHaveFurnitures;
                    isHaveItems = response.isHaveItems;
                    isHaveIcons = response.isHaveIcons;
                    
                }
            }
        }


        public IEnumerator InventroryFurnList()
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {

                InventoryFurnListResponse response = null;
                ApiConnection WMnotUsedApiRet = null;
                Error webApiManagerError = null;
                isSuccess = false;

                yield return WebApiManager.Instance.InventoryFurnList(
                    (InventoryFurnListResponse res, ApiConnection apiRet) =>
                    {
                        response = res;
                        WMnotUsedApiRet = apiRet;
                    },
                    (Error error) =>
                    {
                        webApiManagerError = error;
                    }
                );
                if (response != null)
                {
                    isSuccess = (response.responseCode == 0);
                    isHaveFurnitures = response.isHaveFurnitures;
                    // The reply names this list isNewItems, unlike the isNewHaveFurnitures field
                    // used by InventroryList.
                    isNewHaveFurnitures = response.isNewItems;
                    isMySets = response.isMySets;

                }
            }
        }


        public IEnumerator InventoryAmount()
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {

                InventoryAmountResponse response = null;
                ApiConnection WMnotUsedApiRet = null;
                Error webApiManagerError = null;
                isSuccess = false;

                yield return WebApiManager.Instance.InventoryAmount(
                    (InventoryAmountResponse res, ApiConnection apiRet) =>
                    {
                        response = res;
                        WMnotUsedApiRet = apiRet;
                    },
                    (Error error) =>
                    {
                        webApiManagerError = error;
                    }
                );
                if (response != null)
                {
                    isSuccess = (response.responseCode == 0);
                    // The battery items and both material counts arrive together in the same
                    // reply.
                    isBatteryItems = response.isBatteryItems;
                    needMaterial = response.needMaterial;
                    haveMaterial = response.haveMaterial;
                }
            }
        }

        /// <summary>
        /// Sells num of the item with this uniqueId, then flattens the reply's user stats into
        /// responseUserInfo and pushes them into PlayData.
        /// </summary>
        public IEnumerator InventorySell(int uniqueId, int num)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {

                InventorySaleResponse response = null;
                ApiConnection WMnotUsedApiRet = null;
                Error webApiManagerError = null;
                isSuccess = false;
                // A fresh object here keeps stats or error text from a previous call from
                // lingering.
                responseUserInfo = new ResponseUserInfo();

                yield return WebApiManager.Instance.InventorySale(
                    uniqueId,
                    num,
                    (InventorySaleResponse res, ApiConnection apiRet) =>
                    {
                        response = res;
                        WMnotUsedApiRet = apiRet;
                    },
                    (Error error) =>
                    {
                        webApiManagerError = error;
                    }
                );
                if (response != null)
                {
                    isSuccess = (response.responseCode == 0);
                    //レスポンス
                    responseUserInfo.level = response.userLevel;
                    // The reply's flat fields are renamed into ResponseUserInfo: nowStamina and
                    // maxStamina become battery and maxBattery, lastStaminaTimestamp becomes
                    // batteryDate, and the three point values go into currency.
                    responseUserInfo.battery = response.nowStamina;
                    responseUserInfo.maxBattery = response.maxStamina;
                    responseUserInfo.batteryDate = response.lastStaminaTimestamp;
                    responseUserInfo.nowExp = response.nowExp;
                    responseUserInfo.maxExp = response.maxExp;
                    responseUserInfo.currency.material = response.materiaPoint;
                    responseUserInfo.currency.gold = response.goldPoint;
                    responseUserInfo.currency.iinePoint = response.howNicePoint;

                    // PlayData is updated whenever a response arrived, even when responseCode is
                    // nonzero.
                    PlayData.Instance.ResponseDataToPlayData(responseUserInfo);
                }
                
                // On the error path with no response, responseUserInfo holds only errorCode and
                // errorMessage, and every other field keeps its default.
                if (webApiManagerError != null)
                {
                    responseUserInfo.errorCode = webApiManagerError.errorCode;
                    responseUserInfo.errorMessage = webApiManagerError.errorMessage;
                }
            }
        }

        /// <summary>
        /// Unlike InventorySell, the recovery reply already carries a ResponseUserInfo, which is
        /// used as it is.
        /// </summary>
        public IEnumerator InventoryRecovery(int uniqueId)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {

                InventoryRecoveryResponse response = null;
                ApiConnection WMnotUsedApiRet = null;
                Error webApiManagerError = null;
                isSuccess = false;
                responseUserInfo = new ResponseUserInfo();

                yield return WebApiManager.Instance.InventoryRecovery(
                    uniqueId,
                    (InventoryRecoveryResponse res, ApiConnection apiRet) =>
                    {
                        response = res;
                        WMnotUsedApiRet = apiRet;
                    },
                    (Error error) =>
                    {
                        webApiManagerError = error;
                    }
                );
                if (response != null)
                {
                    isSuccess = (response.responseCode == 0);
                    // This replaces the fresh object made above, so any error fields written below
                    // land on the reply's object instead.
                    responseUserInfo = response.responseUserInfo;

                    PlayData.Instance.ResponseDataToPlayData(responseUserInfo);
                }

                if (webApiManagerError != null)
                {
                    responseUserInfo.errorCode = webApiManagerError.errorCode;
                    responseUserInfo.errorMessage = webApiManagerError.errorMessage;
                }
            }
        }
        /// <summary>
        /// Sends the shop layout and its lists through unchanged; only isSuccess reflects the
        /// outcome.
        /// </summary>
        public IEnumerator InventrorySave(int shopId, string interiorData, int totalGridNum, int totalInteriorScore, int[][] furnList, int[][] returnList)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {

                InventorySaveResponse response = null;
                ApiConnection WMnotUsedApiRet = null;
                Error webApiManagerError = null;
                isSuccess = false;

                yield return WebApiManager.Instance.InventorySave(
                    shopId,
                    interiorData,
                    totalGridNum,
                    totalInteriorScore,
                    furnList,
                    returnList,
                    (InventorySaveResponse res, ApiConnection apiRet) =>
                    {
                        response = res;
                        WMnotUsedApiRet = apiRet;
                    },
                    (Error error) =>
                    {
                        webApiManagerError = error;
                    }
                );
                if (response != null)
                {
                    isSuccess = (response.responseCode == 0);
                }
            }
        }
        /// <summary>
        /// The reply carries the full list of saved sets after the save, which becomes the new
        /// isMySets.
        /// </summary>
        public IEnumerator InventroryMySetSave(int mySetNo, string mySetName, string interiorData)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {

                InventoryMySetSaveResponse response = null;
                ApiConnection WMnotUsedApiRet = null;
                Error webApiManagerError = null;
                isSuccess = false;

                yield return WebApiManager.Instance.InventoryMySetSave(
                    mySetNo,
                    mySetName,
                    interiorData,
                    (InventoryMySetSaveResponse res, ApiConnection apiRet) =>
                    {
                        response = res;
                        WMnotUsedApiRet = apiRet;
                    },
                    (Error error) =>
                    {
                        webApiManagerError = error;
                    }
                );
                if (response != null)
                {
                    isSuccess = (response.responseCode == 0);

                    // Each entry is copied into a new MySet with only its number, name and
                    // interior data; for example, a reply with three sets yields three new
                    // objects, and any other MySet fields stay at their defaults.
                    var nowMySetDatas = new List<MySet>();
                    foreach (var data in response.isMySets)
                    {
                        var d = new MySet
                        {
                            mySetNo = data.mySetNo,
                            mySetName = data.mySetName,
                            interiorData = data.interiorData,
                        };
                        nowMySetDatas.Add(d);
                    }
                    isMySets = nowMySetDatas;
                }
            }
        }
        public IEnumerator InventroryMySetRead(int mySetNo)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {

                InventoryMySetReadResponse response = null;
                ApiConnection WMnotUsedApiRet = null;
                Error webApiManagerError = null;
                isSuccess = false;

                yield return WebApiManager.Instance.InventoryMySetRead(
                    mySetNo,
                    (InventoryMySetReadResponse res, ApiConnection apiRet) =>
                    {
                        response = res;
                        WMnotUsedApiRet = apiRet;
                    },
                    (Error error) =>
                    {
                        webApiManagerError = error;
                    }
                );
                if (response != null)
                {
                    isSuccess = (response.responseCode == 0);
                    // The whole reply object is kept, not a copy.
                    isReadMySets = response;
                    }
            }
        }

        /// <summary>
        /// isMySets is not changed here, so it still lists the deleted set until InventroryFurnList
        /// or InventroryMySetSave replaces it.
        /// </summary>
        public IEnumerator InventroryMySetDelete(int mySetNo)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {

                InventoryMySetDeleteResponse response = null;
                ApiConnection WMnotUsedApiRet = null;
                Error webApiManagerError = null;
                isSuccess = false;

                yield return WebApiManager.Instance.InventoryMySetDelete(
                    mySetNo,
                    (InventoryMySetDeleteResponse res, ApiConnection apiRet) =>
                    {
                        response = res;
                        WMnotUsedApiRet = apiRet;
                    },
                    (Error error) =>
                    {
                        webApiManagerError = error;
                    }
                );
                if (response != null)
                {
                    isSuccess = (response.responseCode == 0);
                    

                }
            }
        }

        /// <summary>
        /// Has no debug-connection branch, so the request is always sent; only isSuccess is set
        /// from the reply.
        /// </summary>
        public IEnumerator InventroryExpand(int ItemUniqueID, int StoreNo)
        {

            InventoryExpandResponse response = null;
            ApiConnection WMnotUsedApiRet = null;
            Error webApiManagerError = null;
            isSuccess = false;

            yield return WebApiManager.Instance.InventoryExpand(
                ItemUniqueID,
                StoreNo,
                (InventoryExpandResponse res, ApiConnection apiRet) =>
                {
                    response = res;
                    WMnotUsedApiRet = apiRet;
                },
                (Error error) =>
                {
                    webApiManagerError = error;
                }
            );
            if (response != null)
            {
                isSuccess = (response.responseCode == 0);

            }
        }

        /// <summary>
        /// Always sends the request; the caller updates its own counts based on isSuccess.
        /// </summary>
        public IEnumerator InventroryNewShop(int ItemUniqueID)
        {

            InventoryNewShopResponse response = null;
            ApiConnection WMnotUsedApiRet = null;
            Error webApiManagerError = null;
            isSuccess = false;

            yield return WebApiManager.Instance.InventoryNewShop(
                ItemUniqueID,
                (InventoryNewShopResponse res, ApiConnection apiRet) =>
                {
                    response = res;
                    WMnotUsedApiRet = apiRet;
                },
                (Error error) =>
                {
                    webApiManagerError = error;
                }
            );
            if (response != null)
            {
                isSuccess = (response.responseCode == 0);

            }
        }


        /// <summary>
        /// Always sends the request, and on success fills in each entry's category before
        /// publishing the list.
        /// </summary>
        public IEnumerator InventoryCollection()
        {

            InventoryCollectionResponse response = null;
            ApiConnection WMnotUsedApiRet = null;
            Error webApiManagerError = null;
            isSuccess = false;

            yield return WebApiManager.Instance.InventoryCollection(
                (InventoryCollectionResponse res, ApiConnection apiRet) =>
                {
                    response = res;
                    WMnotUsedApiRet = apiRet;
                },
                (Error error) =>
                {
                    webApiManagerError = error;
                }
            );
            if (response != null)
            {
                isSuccess = (response.responseCode == 0);
                if (isSuccess)
                {
                    foreach (var value in response.m_collectionList)
                    {
                        // Items are looked up by their id as a string; when one is found, its
                        // category is written onto the response entry itself.
                        var formatItem = InteriorManager.Instance.FindForItemID(value.id.ToString());
                        if (formatItem !=null)
                        {
                            value.category = formatItem.category;
                        }
                        else
                        {
                            // An id that InteriorManager does not know is only logged, and the
                            // entry stays in the list with the category it came with.
                            Debug.Log(value.id.ToString() + "のデータが無い");
                        }
                    }

                    // Assigned after the loop so callers only ever see entries whose categories
                    // are already patched.
                    isCollectionDatas = response.m_collectionList;
                }

            }
        }
    }
}
