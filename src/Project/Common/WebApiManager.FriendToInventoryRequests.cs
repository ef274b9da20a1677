#pragma warning disable 0168, 0414

namespace Project.Common
{
	public partial class WebApiManager : UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// Sends the user code as a one-element JSON array, so a code of "A1" becomes ["A1"].
		/// Because this is an iterator method, nothing is built or sent until the returned
		/// IEnumerator is actually run, for example by StartCoroutine. Calling the method alone
		/// does no work.
		/// </summary>
		public System.Collections.IEnumerator FriendJoin(
			string usercode, 
			System.Action<FriendJoinResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			// The request body is a positional JSON array with no field names, so the order of
			// entries here is the only thing that identifies each value.
			object[] data = new object[]
			{
				usercode,
			};
			// Both locals start null and are set only if Connect invokes the lambda. If it never
			// does, ParseResult below receives null.
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// Yielding the nested IEnumerator makes the coroutine wait for Connect to finish
			// before resuming, so the lines below see whatever the lambda stored. The seven true
			// flags and the false given to ErrorHandler are identical in every method in this
			// file.
			yield return Connect(
				g_ServerUri + "/api/friend/join", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			// Parsing runs once Connect has returned, whether or not the lambda was called.
			FriendJoinResponse response = FriendJoinResponse.ParseResult(apiResult);
			// The null-conditional call only skips delivery when no result callback was given. The
			// request and the parse still happen.
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Follows the same flow as FriendJoin with one string argument, but posts to
		/// /api/friend/line and parses into FriendLineResponse.
		/// </summary>
		public System.Collections.IEnumerator FriendLine(
			string usercode, 
			System.Action<FriendLineResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			// A single string, sent as ["code"].
			object[] data = new object[]
			{
				usercode,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/friend/line", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			FriendLineResponse response = FriendLineResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// inPage is serialized as a JSON number, so page 2 gives the body [2].
		/// </summary>
		public System.Collections.IEnumerator FriendList(
			int inPage, 
			System.Action<FriendListResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			// The page is the only element, so the server reads it from index 0.
			object[] data = new object[]
			{
				inPage,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/friend/list", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			FriendListResponse response = FriendListResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Uses the same /api/friend/list path as FriendList but sends no page, so the body is the
		/// empty array []. Both methods parse into FriendListResponse, so callers handle one type
		/// either way.
		/// </summary>
		public System.Collections.IEnumerator FriendListStart(
			System.Action<FriendListResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			// The empty initializer still serializes to a real array, [], rather than being left
			// out.
			object[] data = new object[]
			{
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/friend/list", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			FriendListResponse response = FriendListResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Sends one string identifier to /api/friend/randjoin. The response class is spelled
		/// FriendRandjoinResponse, with a lowercase j.
		/// </summary>
		public System.Collections.IEnumerator FriendRandJoin(
			string engUserID, 
			System.Action<FriendRandjoinResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			// engUserID is a string, so it goes out quoted.
			object[] data = new object[]
			{
				engUserID,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/friend/randjoin", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			FriendRandjoinResponse response = FriendRandjoinResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Unlike FriendJoin, usercode here is an int, so it is sent as a JSON number such as
		/// [12345], not as a quoted string.
		/// </summary>
		public System.Collections.IEnumerator FriendRelease(
			int usercode, 
			System.Action<FriendReleaseResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			object[] data = new object[]
			{
				usercode,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/friend/release", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			FriendReleaseResponse response = FriendReleaseResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Takes no arguments and posts the empty array [] to /api/gacha/list.
		/// </summary>
		public System.Collections.IEnumerator GachaList(
			System.Action<GachaListResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			object[] data = new object[]
			{
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/gacha/list", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			GachaListResponse response = GachaListResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Sends two ints in a fixed order. With gachaID 7 and playType 1, the body is [7,1].
		/// </summary>
		public System.Collections.IEnumerator GachaPlay(
			int gachaID, 
			int playType, 
			System.Action<GachaPlayResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			// Swapping these two entries would send the play type where the gacha id is expected,
			// since nothing names them.
			object[] data = new object[]
			{
				gachaID,
				playType,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/gacha/play", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			GachaPlayResponse response = GachaPlayResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// The guild name is sent exactly as given. Length and character rules are not checked on
		/// this side.
		/// </summary>
		public System.Collections.IEnumerator GuildCreate(
			string guildName, 
			System.Action<GuildCreateResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			object[] data = new object[]
			{
				guildName,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/guild/create", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			GuildCreateResponse response = GuildCreateResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Sends the int guild id as [id] to /api/guild/info.
		/// </summary>
		public System.Collections.IEnumerator GuildInfo(
			int guildId, 
			System.Action<GuildInfoResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			object[] data = new object[]
			{
				guildId,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/guild/info", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			GuildInfoResponse response = GuildInfoResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Joins by a string guild code, while GuildInfo and GuildLeave take an int guild id. The
		/// code is therefore serialized as a quoted string.
		/// </summary>
		public System.Collections.IEnumerator GuildJoin(
			string guildCode, 
			System.Action<GuildJoinResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			object[] data = new object[]
			{
				guildCode,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/guild/join", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			GuildJoinResponse response = GuildJoinResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Sends the int guild id to /api/guild/leave. The response is delivered only through the
		/// result callback.
		/// </summary>
		public System.Collections.IEnumerator GuildLeave(
			int guildId, 
			System.Action<GuildLeaveResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			object[] data = new object[]
			{
				guildId,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/guild/leave", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			GuildLeaveResponse response = GuildLeaveResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Takes no arguments and sends [] to /api/guild/list.
		/// </summary>
		public System.Collections.IEnumerator GuildList(
			System.Action<GuildListResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			object[] data = new object[]
			{
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/guild/list", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			GuildListResponse response = GuildListResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// The page number comes before the guild id, so page 1 of guild 40 sends [1,40]. GuildTop
		/// uses the same two-argument order.
		/// </summary>
		public System.Collections.IEnumerator GuildMember(
			int pageNo, 
			int guildId, 
			System.Action<GuildMemberResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			// Order here must match the page-then-guild order of the parameters.
			object[] data = new object[]
			{
				pageNo,
				guildId,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/guild/member", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			GuildMemberResponse response = GuildMemberResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Sends the guild id alone to /api/guild/mission.
		/// </summary>
		public System.Collections.IEnumerator GuildMission(
			int guildId, 
			System.Action<GuildMissionResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			object[] data = new object[]
			{
				guildId,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/guild/mission", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			GuildMissionResponse response = GuildMissionResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Posts guild id, mission id and reward token, in that order, to
		/// /api/guild/mission_reward. For guild 40 and mission 3, the body is [40,3,token], with
		/// the token as a quoted string.
		/// </summary>
		public System.Collections.IEnumerator GuildMissionReward(
			int guildId, 
			int missionId, 
			string rewardToken, 
			System.Action<GuildMissionRewardResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			// rewardToken is passed through unchanged and may be null, in which case LitJson
			// writes null at index 2.
			object[] data = new object[]
			{
				guildId,
				missionId,
				rewardToken,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/guild/mission_reward", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			GuildMissionRewardResponse response = GuildMissionRewardResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Takes a request object instead of separate parameters and flattens it into twelve
		/// positional values.
		/// </summary>
		public System.Collections.IEnumerator GuildQuestEnd(
			GuildQuestEndRequest request,
			System.Action<GuildQuestEndResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			// All twelve fields are read from request when the iterator first runs, not when
			// GuildQuestEnd is called, so changes made to request before the coroutine starts are
			// included. A null request throws NullReferenceException here, before Connect is
			// reached.
			object[] data = new object[]
			{
				request.guildId,
				request.questId,
				request.shareId,
				request.playType,
				request.lpt,
				request.skipPart,
				request.pronunciation,
				request.impression,
				request.fluency,
				request.talkScore,
				request.phonemeList,
				request.failedList,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/guild/quest_end", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			GuildQuestEndResponse response = GuildQuestEndResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// The guild id is not a parameter. It is read from PlayData.Instance.isGuildId when this
		/// array is built, so whatever value that property holds at that moment is sent.
		/// </summary>
		public System.Collections.IEnumerator GuildQuestRetire(
			RetireRequest questRetire, 
			System.Action<GuildQuestRetireResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			// After the shared guild id come four values from questRetire in the order id, lpt,
			// retirePart, failedList. A null questRetire throws before any request is made.
			object[] data = new object[]
			{
				PlayData.Instance.isGuildId,
				questRetire.id,
				questRetire.lpt,
				questRetire.retirePart,
				questRetire.failedList,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/guild/quest_retire", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			GuildQuestRetireResponse response = GuildQuestRetireResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// isTestPlay is an int, not a bool, so it is serialized as a JSON number rather than true
		/// or false.
		/// </summary>
		public System.Collections.IEnumerator GuildQuestStart(
			int guildId, 
			int questId, 
			int shareId, 
			int isTestPlay, 
			System.Action<GuildQuestStartResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			// Four ints in the order guild, quest, share, test-play flag. For example,
			// [40,12,0,1].
			object[] data = new object[]
			{
				guildId,
				questId,
				shareId,
				isTestPlay,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/guild/quest_start", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			GuildQuestStartResponse response = GuildQuestStartResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Sends guild id, quest id and an int playResult, in that order, to /api/guild/testplay.
		/// </summary>
		public System.Collections.IEnumerator GuildTestPlay(
			int guildId, 
			int questId, 
			int playResult, 
			System.Action<GuildTestPlayResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			// playResult is last, so it is read from index 2 of the array.
			object[] data = new object[]
			{
				guildId,
				questId,
				playResult,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/guild/testplay", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			GuildTestPlayResponse response = GuildTestPlayResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Takes no arguments and sends [] to /api/guild/tmp_pass.
		/// </summary>
		public System.Collections.IEnumerator GuildTmpPass(
			System.Action<GuildTmpPassResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			object[] data = new object[]
			{
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/guild/tmp_pass", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			GuildTmpPassResponse response = GuildTmpPassResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Has the same page-then-guild argument order as GuildMember but posts to /api/guild/top.
		/// </summary>
		public System.Collections.IEnumerator GuildTop(
			int pageNo, 
			int guildId, 
			System.Action<GuildTopResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			// Page number first, guild id second.
			object[] data = new object[]
			{
				pageNo,
				guildId,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/guild/top", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			GuildTopResponse response = GuildTopResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Sends the guild id alone to /api/guild/unapproved.
		/// </summary>
		public System.Collections.IEnumerator GuildUnapproved(
			int guildId, 
			System.Action<GuildUnapprovedResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			object[] data = new object[]
			{
				guildId,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/guild/unapproved", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			GuildUnapprovedResponse response = GuildUnapprovedResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Takes no arguments and sends [] to /api/guild/official.
		/// </summary>
		public System.Collections.IEnumerator OfficialGuild(
			System.Action<OfficialGuildResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			object[] data = new object[]
			{
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/guild/official", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			OfficialGuildResponse response = OfficialGuildResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Posts to /api/guild/offjoin. The path does not follow the method name, so a search for
		/// "official" will not find it.
		/// </summary>
		public System.Collections.IEnumerator OfficialGuildJoin(
			int guildId, 
			System.Action<OfficialGuildJoinResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			// The guild id is sent as a bare number, as in GuildInfo.
			object[] data = new object[]
			{
				guildId,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/guild/offjoin", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			OfficialGuildJoinResponse response = OfficialGuildJoinResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Sends the int inShop as the only element to /api/home/shop.
		/// </summary>
		public System.Collections.IEnumerator HomeShop(
			int inShop, 
			System.Action<HomeShopResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			object[] data = new object[]
			{
				inShop,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/home/shop", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			HomeShopResponse response = HomeShopResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Sends one int userId to /api/home/shoplist, so callers can name which user's shops to
		/// list.
		/// </summary>
		public System.Collections.IEnumerator HomeShopList(
			int userId, 
			System.Action<HomeShopListResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			object[] data = new object[]
			{
				userId,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/home/shoplist", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			HomeShopListResponse response = HomeShopListResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Sends the shop number followed by the new name, so shop 2 named "Cafe" gives [2,"Cafe"].
		/// </summary>
		public System.Collections.IEnumerator HomeShopName(
			int inShop, 
			string inShopName, 
			System.Action<HomeShopNameResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			// The int shop number must stay first and the string name second.
			object[] data = new object[]
			{
				inShop,
				inShopName,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/home/shopname", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			HomeShopNameResponse response = HomeShopNameResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Sends userId then storeNo to /api/home/viewmode. For example, [100,3].
		/// </summary>
		public System.Collections.IEnumerator HomeViewMode(
			int userId, 
			int storeNo, 
			System.Action<HomeViewModeResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			object[] data = new object[]
			{
				userId,
				storeNo,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/home/viewmode", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			HomeViewModeResponse response = HomeViewModeResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// Takes no arguments and sends [] to /api/inventory/amount, then parses into
		/// InventoryAmountResponse.
		/// </summary>
		public System.Collections.IEnumerator InventoryAmount(
			System.Action<InventoryAmountResponse, ApiConnection> result, 
			System.Action<WebApiManager.Error> errorHandler = null
		)
		{
			object[] data = new object[]
			{
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect(
				g_ServerUri + "/api/inventory/amount", 
				BestHTTP.JSON.LitJson.JsonMapper.ToJson(data), 
				true, true, true, true, true, true, true,
				(ret, connection) => { apiResult = ret; apiConnection = connection; },
				new ErrorHandler(errorHandler, false)
			);
			// Parsing happens after Connect finishes, whether or not the lambda set apiResult.
			InventoryAmountResponse response = InventoryAmountResponse.ParseResult(apiResult);
			// The connection is passed along with the response, so callers can inspect it as well.
			result?.Invoke(response, apiConnection);
		}
	}
}
