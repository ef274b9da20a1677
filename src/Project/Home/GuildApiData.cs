/*
 * Wraps the guild web API calls as coroutines and stores each result either in this component's
 * public fields or in the PlayData singleton. Each method clears isSuccess, yields on the matching
 * WebApiManager request, and captures the response through the success callback. It then sets
 * isSuccess by comparing responseCode with ErrorCode.Success and copies the payload. Callers such
 * as the guild screens run a method with yield return and read isSuccess and the fields right
 * afterwards. All methods share isSuccess, so only the most recent call's outcome is kept. When
 * PlayData.isConnectDebug is set, most methods only wait one frame and touch no field.
 */
using System.Collections;
using System.Collections.Generic;
using Project.Common;
using UnityEngine;
using static Project.Common.WebApiManager;

namespace Project.Home
{
    public class GuildApiData : MonoBehaviour
    {
        /// <summary>
        /// Replaced wholesale by GuildList whenever a response arrives, so it holds whatever list
        /// the last response carried.
        /// </summary>
        public List<Guild> guildList = new List<Guild>();
        public List<Guild> officialGuildList = new List<Guild>();
        /// <summary>
        /// Overwritten by GuildTop with the response's guildTop for the requested page and guild.
        /// </summary>
        public GuildTopInfo guildTop = new GuildTopInfo();
        /// <summary>
        /// Overwritten by GuildMember with the response's guildMemberInfo.
        /// </summary>
        public GuildMemberInfo guildMembers = new GuildMemberInfo();

        /// <summary>
        /// Written by GuildJoin, OfficialGuildJoin and GuildQuestRetire from the server's guildId;
        /// GuildCodeController copies it into PlayData.isGuildId after a join.
        /// </summary>
        public int guildId;

        /// <summary>
        /// Set from the response of GuildCreate and of GuildInfo, whichever ran last.
        /// </summary>
        public string loginId = "";

        public List<GuildQuest> unconfirmedGuildQuestList = new List<GuildQuest>();
        public List<GuildMission> guildMissionList = new List<GuildMission>();

        /// <summary>
        /// Shared result flag for every request below: false from the start of a call until a
        /// response with ErrorCode.Success arrives, and left unchanged by the debug-mode path.
        /// </summary>
        public bool isSuccess;

        //ギルド一覧を取得
        public IEnumerator GuildList()
        {
            // In debug-connection mode no request is sent; the method waits one frame and leaves
            // isSuccess and the fields as they were.
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {
                GuildListResponse res = null;
                ApiConnection apiRet = null;
                Error error = null;

                // Cleared before the request so that an error callback or a missing response
                // leaves the flag false rather than carrying over an earlier success.
                isSuccess = false;
                // The yield waits for the request's enumerator; the code reads res straight
                // afterwards, so it relies on the callback having run by the time that enumerator
                // finishes.
                yield return WebApiManager.Instance.GuildList((GuildListResponse response, ApiConnection apiResult) =>
                {
                    res = response;
                    apiRet = apiResult;
                }, (Error err) =>
                {
                    error = err;
                });
                // res stays null when only the error callback fired; then isSuccess remains false
                // and guildList keeps its previous contents.
                if (res != null)
                {
                    // The payload on the next line is copied even when responseCode is not
                    // Success, so callers should check isSuccess before trusting it.
                    isSuccess = res.responseCode == (int)ErrorCode.Success;
                    guildList = res.guildList;
                }
            }
        }

        //ギルドトップを取得
        public IEnumerator GuildTop(int pageNo, int guildId)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {
                GuildTopResponse res = null;
                ApiConnection apiRet = null;
                Error error = null;

                isSuccess = false;
                // pageNo and guildId are passed through unchanged; paging is handled by the
                // server.
                yield return WebApiManager.Instance.GuildTop(pageNo, guildId, (GuildTopResponse response, ApiConnection apiResult) =>
                {
                    res = response;
                    apiRet = apiResult;
                }, (Error err) =>
                {
                    error = err;
                });
                if (res != null)
                {
                    isSuccess = res.responseCode == (int)ErrorCode.Success;
                    guildTop = res.guildTop;
                }
            }
        }

        //ギルドのメンバー情報を取得
        public IEnumerator GuildMember(int pageNo, int guildId)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {
                GuildMemberResponse res = null;
                ApiConnection apiRet = null;
                Error error = null;

                isSuccess = false;
                yield return WebApiManager.Instance.GuildMember(pageNo, guildId, (GuildMemberResponse response, ApiConnection apiResult) =>
                {
                    res = response;
                    apiRet = apiResult;
                }, (Error err) =>
                {
                    error = err;
                });
                if (res != null)
                {
                    isSuccess = res.responseCode == (int)ErrorCode.Success;
                    guildMembers = res.guildMemberInfo;
                }
            }
        }

        //ギルドを作成
        public IEnumerator GuildCreate(string guildName)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {
                GuildCreateResponse res = null;
                ApiConnection apiRet = null;
                Error error = null;

                isSuccess = false;
                yield return WebApiManager.Instance.GuildCreate(guildName, (GuildCreateResponse response, ApiConnection apiResult) =>
                {
                    res = response;
                    apiRet = apiResult;
                }, (Error err) =>
                {
                    error = err;
                });

                if (res != null)
                {
                    isSuccess = res.responseCode == (int)ErrorCode.Success;
                    // On success the login ID stays on this component while the temporary password
                    // goes to PlayData, the same field GuildTmpPass writes.
                    loginId = res.loginId;
                    PlayData.Instance.tempPassword = res.tempPassword;
                }
            }
        }

        //ギルドに参加
        public IEnumerator GuildJoin(string guildCode)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {
                GuildJoinResponse res = null;
                ApiConnection apiRet = null;
                Error error = null;

                isSuccess = false;
                yield return WebApiManager.Instance.GuildJoin(guildCode, (GuildJoinResponse response, ApiConnection apiResult) =>
                {
                    res = response;
                    apiRet = apiResult;
                }, (Error err) =>
                {
                    error = err;
                });

                if (res != null)
                {
                    isSuccess = res.responseCode == (int)ErrorCode.Success;
                    // The method has no parameter named guildId, so this assignment updates the
                    // field that GuildCodeController later reads.
                    guildId = res.guildId;
                }
            }
        }

        //オフィシャルギルド一覧を取得
        public IEnumerator OfficialGuild()
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {
                OfficialGuildResponse res = null;
                ApiConnection apiRet = null;
                Error error = null;

                isSuccess = false;
                yield return WebApiManager.Instance.OfficialGuild((OfficialGuildResponse response, ApiConnection apiResult) =>
                {
                    res = response;
                    apiRet = apiResult;
                }, (Error err) =>
                {
                    error = err;
                });
                if (res != null)
                {
                    isSuccess = res.responseCode == (int)ErrorCode.Success;
                    // Kept separate from guildList so the official list and the regular list can
                    // be shown independently.
                    officialGuildList = res.officialGuildList;
                }
            }
        }

        //オフィシャルギルドに参加
        public IEnumerator OfficialGuildJoin(int selectedGuildId)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {
                OfficialGuildJoinResponse res = null;
                ApiConnection apiRet = null;
                Error error = null;

                isSuccess = false;
                yield return WebApiManager.Instance.OfficialGuildJoin(selectedGuildId, (OfficialGuildJoinResponse response, ApiConnection apiResult) =>
                {
                    res = response;
                    apiRet = apiResult;
                }, (Error err) =>
                {
                    error = err;
                });

                if (res != null)
                {
                    isSuccess = res.responseCode == (int)ErrorCode.Success;
                    // The server's guildId is stored rather than selectedGuildId, so the field
                    // reflects what the server confirmed.
                    guildId = res.guildId;
                }
            }
        }

        //ギルドから脱退
        public IEnumerator GuildLeave(int guildId)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {
                GuildLeaveResponse res = null;
                ApiConnection apiRet = null;
                Error error = null;

                isSuccess = false;
                yield return WebApiManager.Instance.GuildLeave(guildId, (GuildLeaveResponse response, ApiConnection apiResult) =>
                {
                    res = response;
                    apiRet = apiResult;
                }, (Error err) =>
                {
                    error = err;
                });

                if (res != null)
                {
                    // Only the result flag is set; guildId and the other fields are left as they
                    // were after leaving.
                    isSuccess = res.responseCode == (int)ErrorCode.Success;

                }
            }
        }

        //ギルド情報を取得
        public IEnumerator GuildInfo(int guildId)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {
                GuildInfoResponse res = null;
                ApiConnection apiRet = null;
                Error error = null;

                isSuccess = false;
                yield return WebApiManager.Instance.GuildInfo(guildId, (GuildInfoResponse response, ApiConnection apiResult) =>
                {
                    res = response;
                    apiRet = apiResult;
                }, (Error err) =>
                {
                    error = err;
                });

                if (res != null)
                {
                    isSuccess = res.responseCode == (int)ErrorCode.Success;
                    // Only loginId is taken from this response.
                    loginId = res.loginId;
                }
            }
        }

        //ギルドクエスト開始
        public IEnumerator GuildQuestStart(int guildId, int questId, int shareId, int playType)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {
                GuildQuestStartResponse res = null;
                ApiConnection apiRet = null;
                Error error = null;

                isSuccess = false;
                yield return WebApiManager.Instance.GuildQuestStart(guildId, questId, shareId, playType, (GuildQuestStartResponse response, ApiConnection apiResult) =>
                {
                    res = response;
                    apiRet = apiResult;
                }, (Error err) =>
                {
                    error = err;
                });
                if (res != null)
                {
                    isSuccess = res.responseCode == (int)ErrorCode.Success;
                    // The started quest's info goes to PlayData rather than to this component, so
                    // other scenes can reach it.
                    PlayData.Instance.guildQuestInfo = res.guildQuestInfo;
                }
            }
        }

        //ギルドクエスト終了
        public IEnumerator GuildQuestEnd()
        {
            // This method has no else branch: in debug-connection mode it waits one frame and then
            // still sends the request below.
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }

            GuildQuestEndResponse res = null;
            ApiConnection apiRet = null;
            Error error = null;

            isSuccess = false;
            // The request body is read from PlayData.GuildQuestEndRequest, so it has to be filled
            // in before this coroutine starts.
            yield return WebApiManager.Instance.GuildQuestEnd(PlayData.Instance.GuildQuestEndRequest, (GuildQuestEndResponse response, ApiConnection apiResult) =>
            {
                res = response;
                apiRet = apiResult;
            }, (Error err) =>
            {
                error = err;
            });
            if (res != null)
            {
                isSuccess = res.responseCode == (int)ErrorCode.Success;
                // The whole end result is kept in PlayData regardless of playType.
                PlayData.Instance.GuildQuestEnd = res.guildQuestEnd;

                // User info is merged into play data only when playType is 0; for any other value
                // only the stored end result changes.
                if (res.guildQuestEnd.playType == 0)
                {
                    //プレイデータを更新
                    PlayData.Instance.ResponseDataToPlayData(res.guildQuestEnd.userInfo);
                }
            }
        }

        //ギルドクエストリタイア
        public IEnumerator GuildQuestRetire(RetireRequest retire)
        {
            // As in GuildQuestEnd, debug mode only adds a one-frame wait before the request.
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }

            GuildQuestRetireResponse res = null;
            ApiConnection apiRet = null;
            Error error = null;

            isSuccess = false;
            // The caller builds the RetireRequest; it is forwarded as is.
            yield return WebApiManager.Instance.GuildQuestRetire(retire, (GuildQuestRetireResponse response, ApiConnection apiResult) =>
            {
                res = response;
                apiRet = apiResult;
            }, (Error err) =>
            {
                error = err;
            });
            if (res != null)
            {
                isSuccess = res.responseCode == (int)ErrorCode.Success;
                // No parameter is named guildId here, so the field is updated from the response.
                guildId = res.guildId;
            }
        }

        //ギルドクエスト使用試験
        public IEnumerator GuildTestPlay(int guildId, int questId, int approve)
        {
            // Same one-frame wait followed by the real request as in GuildQuestEnd.
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }

            GuildTestPlayResponse res = null;
            ApiConnection apiRet = null;
            Error error = null;

            isSuccess = false;
            // guildId, questId and approve are forwarded unchanged as integers.
            yield return WebApiManager.Instance.GuildTestPlay(guildId, questId, approve, (GuildTestPlayResponse response, ApiConnection apiResult) =>
            {
                res = response;
                apiRet = apiResult;
            }, (Error err) =>
            {
                error = err;
            });
            if (res != null)
            {
                isSuccess = res.responseCode == (int)ErrorCode.Success;
                guildId = res.guildId;
            }
        }

        //一時パスワードを確認
        public IEnumerator GuildTmpPass()
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {
                GuildTmpPassResponse res = null;
                ApiConnection apiRet = null;
                Error error = null;

                isSuccess = false;
                yield return WebApiManager.Instance.GuildTmpPass((GuildTmpPassResponse response, ApiConnection apiResult) =>
                {
                    res = response;
                    apiRet = apiResult;
                }, (Error err) =>
                {
                    error = err;
                });

                if (res != null)
                {
                    isSuccess = res.responseCode == (int)ErrorCode.Success;
                    // Overwrites the same PlayData.tempPassword that GuildCreate sets.
                    PlayData.Instance.tempPassword = res.tempPass;
                }
            }
        }

        //未承認のギルドクエストを取得
        public IEnumerator GuildUnapproved(int guildId)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {
                GuildUnapprovedResponse res = null;
                ApiConnection apiRet = null;
                Error error = null;

                isSuccess = false;
                yield return WebApiManager.Instance.GuildUnapproved(guildId, (GuildUnapprovedResponse response, ApiConnection apiResult) =>
                {
                    res = response;
                    apiRet = apiResult;
                }, (Error err) =>
                {
                    error = err;
                });
                if (res != null)
                {
                    isSuccess = res.responseCode == (int)ErrorCode.Success;
                    // The server's unapprovedList is stored under the name
                    // unconfirmedGuildQuestList.
                    unconfirmedGuildQuestList = res.unapprovedList;
                }
            }
        }

        //ギルドミッションを取得
        public IEnumerator GuildMission(int guildId)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {
                GuildMissionResponse res = null;
                ApiConnection apiRet = null;
                Error error = null;

                isSuccess = false;
                yield return WebApiManager.Instance.GuildMission(guildId, (GuildMissionResponse response, ApiConnection apiResult) =>
                {
                    res = response;
                    apiRet = apiResult;
                }, (Error err) =>
                {
                    error = err;
                });

                if (res != null)
                {
                    isSuccess = res.responseCode == (int)ErrorCode.Success;
                    // Replaced wholesale, like the other lists, whenever a response arrives.
                    guildMissionList = res.guildMissionList;
                }
            }
        }

        //ギルドミッション報酬を受け取る
        public IEnumerator GuildMissionReward(int guildId, int missionId, string rewardToken)
        {
            if (PlayData.Instance.isConnectDebug)
            {
                yield return null;
            }
            else
            {
                GuildMissionRewardResponse res = null;
                ApiConnection apiRet = null;
                Error error = null;

                isSuccess = false;
                // rewardToken is passed through unchanged together with the guild and mission IDs.
                yield return WebApiManager.Instance.GuildMissionReward(guildId, missionId, rewardToken, (GuildMissionRewardResponse response, ApiConnection apiResult) =>
                {
                    res = response;
                    apiRet = apiResult;
                }, (Error err) =>
                {
                    error = err;
                });

                if (res != null)
                {
                    isSuccess = res.responseCode == (int)ErrorCode.Success;
                    // Rewards reach the player through the returned user info being applied to
                    // PlayData.
                    PlayData.Instance.ResponseDataToPlayData(res.responseUserInfo);
                }
            }
        }
    }
}
