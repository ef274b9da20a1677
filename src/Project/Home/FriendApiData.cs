/*
 * Wraps the friend-related WebApiManager requests as coroutines and leaves their results in public
 * fields for the caller to read after yielding. Each request method resets isSuccess, yields the
 * WebApiManager call, and catches the response or the error in locals through two callbacks. It
 * then sets isSuccess from responseCode 0 and copies the values it needs. Because every request
 * writes the same fields, they hold the result of the latest call. When PlayData.isConnectDebug is
 * set, each method waits one frame and returns without touching any field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Project.Common;

/// <summary>
/// 友達リストデータ
/// ・友達リストAPI
/// ・ユーザコード存在チェックAPI
/// ・友達登録API
/// </summary>

namespace Project.Home
{
    /// <summary>
    /// The activity cell reaches this instance through HomeManager.Instance().isFriendApiData and
    /// reads isSuccess, iinePoint and iineBonusCount right after yielding SendIine.
    /// </summary>
    public class FriendApiData : MonoBehaviour
    {
        // 友達リスト一覧
        public int       isMaxPageNo = 0;
        /// <summary>
        /// friendNum and friendMax are stored as the server sends them; nothing here checks one
        /// against the other.
        /// </summary>
        public int       friendNum   = 0;
        public int       friendMax   = 0;
        /// <summary>
        /// Rebuilt by every FriendList call, including failed ones, which leave it empty.
        /// </summary>
        public List<FriendData> friendListData  = new List<FriendData>();

        // PIC UP対象ユーザ
        public List<FriendData> picupFriendListData = new List<FriendData>();

        // 活動日記
        public List<FriendData> activityListData = new List<FriendData>();
        /// <summary>
        /// The page requested when FriendList runs with isStart false; after a response it holds
        /// the page number the server returned.
        /// </summary>
        public int isPageNo = 1;

        // いいね
        public int iinePoint = 0;
        /// <summary>
        /// Filled from the like response's bonus and remnantNum, and left at their old values when
        /// no response arrives.
        /// </summary>
        public int iineBonusCount = 0;

        // 入力されたユーザコード
        public string nickName = "";
        /// <summary>
        /// Written by FriendList from the list response, while nickName above comes from
        /// ExistFriendCode.
        /// </summary>
        public string userCode = "";

        /// <summary>
        /// Set to false at the start of every request and true only when a response has
        /// responseCode 0, so an error leaves it false. The debug shortcut skips the reset, so it
        /// keeps the previous value.
        /// </summary>
        public bool isSuccess = false;

        /// <summary>
        /// Written only when an error arrives, so after a successful call it can still hold an
        /// earlier request's message.
        /// </summary>
        public string errorMessage = "";

        // 友達リスト一覧
        public IEnumerator FriendList(bool isStart = true)
        {
            if(PlayData.Instance.isConnectDebug)
            {
                yield return null;
                yield break;
            }

            WebApiManager.FriendListResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection       apiConnection       = null;
            WebApiManager.Error               webApiManagerError  = null;
            isSuccess = false;
            // With isStart true, FriendListStart sends no page number, and its response also
            // refills the pick-up and activity lists. With false, only page isPageNo of the friend
            // list is fetched.
            if(isStart)
            {
                yield return WebApiManager.Instance.FriendListStart((WebApiManager.FriendListResponse res, WebApiManager.ApiConnection apiRet) =>
                {
                    webApiManagerRespons = res;
                    apiConnection        = apiRet;
                },
                (WebApiManager.Error error) =>
                {
                    webApiManagerError = error;
                });
            }
            else
            {
                yield return WebApiManager.Instance.FriendList(isPageNo, (WebApiManager.FriendListResponse res, WebApiManager.ApiConnection apiRet) =>
                {
                    webApiManagerRespons = res;
                    apiConnection        = apiRet;
                },
                (WebApiManager.Error error) =>
                {
                    webApiManagerError = error;
                });
            }
            // Cleared before the null check, so a failed request leaves an empty friend list while
            // the pick-up and activity lists keep their previous content.
            friendListData.Clear();
            if (webApiManagerRespons != null)
            {
                isSuccess   = (webApiManagerRespons.responseCode == 0) ? true : false;
                // The page number the server reports overwrites the one that was requested.
                isPageNo    = webApiManagerRespons.pageNo;
                isMaxPageNo = webApiManagerRespons.maxPage;
                friendNum   = webApiManagerRespons.friendNum;
                friendMax   = webApiManagerRespons.friendMax;
                friendListData.Clear();
                foreach(WebApiManager.FriendListResponse.FriendList friend in webApiManagerRespons.friendLists)
                {
                    // Friend entries carry icon, id, level and name; activityText and day are set
                    // to empty strings, not null.
                    FriendData data = new FriendData()
                    {
                        userIconId   = friend.iconId,
                        userIconNum  = friend.iconNum,
                        friendUserId = friend.ID,
                        level        = friend.level,
                        nickName     = friend.nikname,
                        activityText = string.Empty,
                        day          = string.Empty,
                        infotype     = FriendData.InfoType.Friend
                    };
                    friendListData.Add(data);
                }
                if (isStart)
                {
                    // ピックアップ
                    picupFriendListData.Clear();
                    // Pick-up entries are the only ones built here with encUserId filled in.
                    foreach (WebApiManager.FriendListResponse.FriendList friend in webApiManagerRespons.picupUserLists)
                    {
                        FriendData data = new FriendData()
                        {
                            userIconId   = friend.iconId,
                            userIconNum  = friend.iconNum,
                            friendUserId = friend.ID,
                            encUserId    = friend.encUserID,
                            level        = friend.level,
                            nickName     = friend.nikname,
                            activityText = string.Empty,
                            day          = string.Empty,
                            infotype     = FriendData.InfoType.Picup
                        };
                        picupFriendListData.Add(data);
                    }
                    // 活動日記
                    activityListData.Clear();
                    foreach (WebApiManager.FriendListResponse.ActivityList activity in webApiManagerRespons.activityLists)
                    {
                        // The server timestamp goes through GetLocalDateTime and is then formatted
                        // as yyyy/MM/dd HH:mm for the cell's date label.
                        System.DateTime utc = ToolSystem.Utility.GetLocalDateTime(activity.timestamp);
                        // Activity entries carry the like status and count that the cell switches
                        // on, plus the activityId that SendIine later sends; no friendUserId is
                        // set.
                        FriendData data = new FriendData()
                        {
                            userIconId   = 0,
                            activityId   = activity.ID,
                            level        = 0,
                            nickName     = activity.nikname,
                            activityText = activity.activityBody,
                            day          = utc.ToString("yyyy/MM/dd HH:mm"),
                            iineStatus   = activity.status,
                            iineCount    = activity.num,
                            infotype     = FriendData.InfoType.None
                        };
                        activityListData.Add(data);
                    }
                }
                // Copied on every response, for both the start request and paged requests.
                userCode = webApiManagerRespons.userCode;
            }
            // An error only sets errorMessage; isSuccess stays false from the reset above.
            if (webApiManagerError != null)
            {
                errorMessage = webApiManagerError.errorMessage;
            }
        }

        /// <summary>
        /// フレンドコードの存在チェック
        /// </summary>
        /// <param name="inputCode">入力されたフレンドキー</param>
        /// <returns></returns>
        public IEnumerator ExistFriendCode(string inputCode)
        {
            if (Common.PlayData.Instance.isConnectDebug)
            {
                yield return null;
                yield break;
            }

            WebApiManager.FriendInputResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection       apiConnection        = null;
            WebApiManager.Error               webApiManagerError   = null;
            isSuccess = false;
            yield return WebApiManager.Instance.FriendInput(inputCode, (WebApiManager.FriendInputResponse res, WebApiManager.ApiConnection apiRet) =>
            {
                webApiManagerRespons = res;
                apiConnection        = apiRet;
            },
            (WebApiManager.Error error) =>
            {
                webApiManagerError = error;
            });

            if (webApiManagerRespons != null)
            {
                isSuccess     = (webApiManagerRespons.responseCode == 0) ? true : false;
                // nickName is overwritten by any response, even one whose responseCode is not 0.
                nickName      = webApiManagerRespons.nikname;
            }
            if (webApiManagerError != null)
            {
                // コード"-30002"はID見つからない異常（エラーではない）
                if (webApiManagerError.errorCode.Equals("-30002"))
                {
                    Debug.Log("見つからない");
                }else if (webApiManagerError.errorCode.Equals("-30003"))
                {
                    Debug.Log("既に登録済み：" + webApiManagerError.errorMessage);
                }
                else
                {
                    Debug.Log("その他のエラ－：" + webApiManagerError.errorMessage);
                }
                errorMessage = webApiManagerError.errorMessage;
            }
        }

        // フレンド登録
        public IEnumerator AddFriend(string userCode)
        {
            if (Common.PlayData.Instance.isConnectDebug)
            {
                yield return null;
                yield break;
            }

            WebApiManager.FriendJoinResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection       apiConnection       = null;
            WebApiManager.Error               webApiManagerError  = null;
            isSuccess = false;
            // Sends the user code as given through FriendJoin, whereas JoinFriend below goes
            // through FriendRandJoin with an encrypted user code.
            yield return WebApiManager.Instance.FriendJoin(userCode, (WebApiManager.FriendJoinResponse res, WebApiManager.ApiConnection apiRet) =>
            {
                webApiManagerRespons = res;
                apiConnection        = apiRet;
            },
            (WebApiManager.Error error) =>
            {
                webApiManagerError = error;
            });

            if (webApiManagerRespons != null)
            {
                // Only the response code is read; the caller learns nothing else from a successful
                // join.
                isSuccess = (webApiManagerRespons.responseCode == 0) ? true : false;
            }
            if (webApiManagerError != null)
            {
                Debug.Log("登録失敗");
                errorMessage = webApiManagerError.errorMessage;
            }
        }

        // フレンド解除
        public IEnumerator ReleaseFriend(int friendUserId)
        {
            if (Common.PlayData.Instance.isConnectDebug)
            {
                yield return null;
                yield break;
            }

            WebApiManager.FriendReleaseResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection         apiConnection        = null;
            WebApiManager.Error                 webApiManagerError   = null;
            isSuccess = false;
            // Takes the numeric id, as stored in friendUserId on friend list entries.
            yield return WebApiManager.Instance.FriendRelease(friendUserId, (WebApiManager.FriendReleaseResponse res, WebApiManager.ApiConnection apiRet) =>
            {
                webApiManagerRespons = res;
                apiConnection        = apiRet;
            },
            (WebApiManager.Error error) =>
            {
                webApiManagerError = error;
            });

            if (webApiManagerRespons != null)
            {
                // isSuccess is the only result; the friend list is not refreshed here, so callers
                // must run FriendList again to see the change.
                isSuccess = (webApiManagerRespons.responseCode == 0) ? true : false;
            }
            if (webApiManagerError != null)
            {
                Debug.Log("解除失敗");
                errorMessage = webApiManagerError.errorMessage;
            }
        }

        // いいね送信
        public IEnumerator SendIine(int activityId)
        {
            if (Common.PlayData.Instance.isConnectDebug)
            {
                yield return null;
                yield break;
            }

            WebApiManager.FriendIineResponse webApiManagerResponse = null;
            WebApiManager.ApiConnection      apiConnection         = null;
            WebApiManager.Error              webApiManagerError    = null;
            isSuccess = false;
            // activityId is the id stored on activity entries by FriendList.
            yield return WebApiManager.Instance.FriendIine(activityId, (WebApiManager.FriendIineResponse res, WebApiManager.ApiConnection apiRet) =>
            {
                webApiManagerResponse = res;
                apiConnection         = apiRet;
            },
            (WebApiManager.Error error) =>
            {
                webApiManagerError = error;
            });

            if (webApiManagerResponse != null)
            {
                isSuccess      = (webApiManagerResponse.responseCode == 0) ? true : false;
                // bonus and remnantNum become the points and remaining count the cell shows in its
                // popup; a bonus of 0 makes the cell show its short message.
                iinePoint      = webApiManagerResponse.bonus;
                iineBonusCount = webApiManagerResponse.remnantNum;
            }
            if (webApiManagerError != null)
            {
                errorMessage = webApiManagerError.errorMessage;
            }
        }

        /// <summary>
        /// 友達登録
        /// </summary>
        /// <param name="encUserCode">暗号化ユーザーID</param>
        /// <returns></returns>
        public IEnumerator JoinFriend(string encUserCode)
        {
            if (Common.PlayData.Instance.isConnectDebug)
            {
                yield return null;
                yield break;
            }

            WebApiManager.FriendRandjoinResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection          apiConnection        = null;
            WebApiManager.Error                  webApiManagerError   = null;
            isSuccess = false;
            // Unlike AddFriend, this passes the encrypted code, the kind of value held in
            // encUserId on pick-up entries.
            yield return WebApiManager.Instance.FriendRandJoin(encUserCode, (WebApiManager.FriendRandjoinResponse res, WebApiManager.ApiConnection apiRet) =>
            {
                webApiManagerRespons = res;
                apiConnection        = apiRet;
            },
            (WebApiManager.Error error) =>
            {
                webApiManagerError = error;
            });

            if (webApiManagerRespons != null)
            {
                // As in the other requests, a non-zero responseCode gives isSuccess false without
                // setting errorMessage.
                isSuccess = (webApiManagerRespons.responseCode == 0) ? true : false;
            }
            if (webApiManagerError != null)
            {
                Debug.Log("登録失敗");
                errorMessage = webApiManagerError.errorMessage;
            }
        }

    }
}
