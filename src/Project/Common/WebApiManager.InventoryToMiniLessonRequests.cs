/*
 * Wraps server endpoints for inventory, LetsWrite, teaching materials, mini-games and mini-lessons
 * as Unity coroutines on the partial WebApiManager. Each request method packs its arguments into a
 * positional object array and serializes it to a JSON array with LitJson. It then yields on
 * Connect with g_ServerUri plus an endpoint path, seven bool flags and a lambda that copies the
 * ApiResult and ApiConnection into locals. Once Connect finishes, the matching response type's
 * ParseResult builds a typed response, and the optional result callback receives it with the
 * connection. LetsWriteGameEnd and the Material methods also show an unknown-error popup when the
 * call reports success but parsing yields null.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using BestHTTP.JSON.LitJson;

namespace Project.Common
{
	public partial class WebApiManager : MonoBehaviour
	{
		/////////////////
		// インベントリ //
		/////////////////

		public IEnumerator InventoryCollection(Action<InventoryCollectionResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			// An empty array serializes to the JSON body [], so this endpoint still gets a body.
			// The body is a JSON array in every method here, so element order in each data array
			// decides which value sits at which index.
			object[] data = new object[]{};		// リクエスト情報
			// Both locals stay null unless Connect invokes the capture lambda. In that case
			// ParseResult receives null and the callback can receive a null connection.
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// Yielding the Connect coroutine suspends this method until the request completes, and
			// the lambda's assignments are visible only after that. Parsing must therefore come
			// after this line. The possibly null errorHandler is wrapped in a new ErrorHandler and
			// is not called here.
			yield return this.Connect(g_ServerUri + "/api/inventory/collection", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			// Parsing runs whether the request succeeded or not. What comes back for a failed or
			// null result is decided inside each response type's ParseResult.
			InventoryCollectionResponse response = InventoryCollectionResponse.ParseResult(apiResult);
			// The callback is optional. When it is given, it runs even if response is null, so
			// callers must null-check the response themselves.
			if (result != null)
				result(response, apiConnection);
		}

		/// <summary>
		/// inItemUniqueID and inStoreNo go to indexes 0 and 1; for example, 42 and 3 send the body
		/// [42,3].
		/// </summary>
		public IEnumerator InventoryExpand(int inItemUniqueID, int inStoreNo, Action<InventoryExpandResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			object[] data = new object[]{ inItemUniqueID, inStoreNo };		// リクエスト情報
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/inventory/expand", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			InventoryExpandResponse response = InventoryExpandResponse.ParseResult(apiResult);
			if (result != null)
				result(response, apiConnection);
		}

		/// <summary>
		/// Takes no arguments and sends [] to the furnlist endpoint.
		/// </summary>
		public IEnumerator InventoryFurnList(Action<InventoryFurnListResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			object[] data = new object[]{};		// リクエスト情報
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/inventory/furnlist", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			InventoryFurnListResponse response = InventoryFurnListResponse.ParseResult(apiResult);
			if (result != null)
				result(response, apiConnection);
		}

		// アイテム解析補助
		private static Item AnalysisItem(Item item)
		{
			// Splits the decimal digits of itemId by integer division. For itemId 123456789,
			// category is 123456789 / 100000000 = 1 and classification is 123456789 / 1000000 =
			// 123, which still carries the category digit. Rarity is (123456789 / 10000) % 10 =
			// 12345 % 10 = 5, the single digit in the ten-thousands place.
			item.category = Mathf.FloorToInt(item.itemId / 100000000);		// アイテムカテゴリID
			item.classification = Mathf.FloorToInt(item.itemId / 1000000);	// アイテム分類ID
			item.rarity = Mathf.FloorToInt((item.itemId / 10000) % 10);		// レア度

			// アイテム情報取得
			item.itemName = DataManager.Instance.GetItemName(item.itemId);
			// Name and description come from the DataManager singleton keyed by the full itemId,
			// so it must be initialized before any item is analysed.
			item.description = DataManager.Instance.GetItemDescription(item.itemId);

			// Returns the item after its derived fields and texts are filled in, so a caller can
			// chain or reassign it.
			return item;
		}

		/// <summary>
		/// Takes no arguments and sends [] to the list endpoint.
		/// </summary>
		public IEnumerator InventoryList(Action<InventoryListResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			object[] data = new object[]{};		// リクエスト情報
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/inventory/list", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			InventoryListResponse response = InventoryListResponse.ParseResult(apiResult);
			if (result != null)
				result(response, apiConnection);
		}

		/// <summary>
		/// mySetNo is the only element; the same one-element body shape is used by the read request
		/// below.
		/// </summary>
		public IEnumerator InventoryMySetDelete(int mySetNo, Action<InventoryMySetDeleteResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			object[] data = new object[]{ mySetNo };		// リクエスト情報
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/inventory/myset_delete", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			InventoryMySetDeleteResponse response = InventoryMySetDeleteResponse.ParseResult(apiResult);
			if (result != null)
				result(response, apiConnection);
		}

		/// <summary>
		/// Sends the same [mySetNo] body as the delete request, but to myset_read with its own
		/// response type.
		/// </summary>
		public IEnumerator InventoryMySetRead(int mySetNo, Action<InventoryMySetReadResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			object[] data = new object[]{ mySetNo };		// リクエスト情報
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/inventory/myset_read", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			InventoryMySetReadResponse response = InventoryMySetReadResponse.ParseResult(apiResult);
			if (result != null)
				result(response, apiConnection);
		}

		public IEnumerator InventoryMySetSave(int mySetNo, string mySetName, string interiorData, Action<InventoryMySetSaveResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			// Both strings are serialized as JSON strings in positions 1 and 2. interiorData is
			// passed through unchanged, so any structure it holds must already be encoded by the
			// caller.
			object[] data = new object[]{ mySetNo, mySetName, interiorData };		// リクエスト情報
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/inventory/myset_save", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			InventoryMySetSaveResponse response = InventoryMySetSaveResponse.ParseResult(apiResult);
			if (result != null)
				result(response, apiConnection);
		}

		/// <summary>
		/// Sends only the item's unique ID, as a one-element array.
		/// </summary>
		public IEnumerator InventoryNewShop(int inItemUniqueID, Action<InventoryNewShopResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			object[] data = new object[]{ inItemUniqueID };		// リクエスト情報
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/inventory/newshop", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			InventoryNewShopResponse response = InventoryNewShopResponse.ParseResult(apiResult);
			if (result != null)
				result(response, apiConnection);
		}

		/// <summary>
		/// Sends only the item's unique ID, as a one-element array, to the recovery endpoint.
		/// </summary>
		public IEnumerator InventoryRecovery(int uniqueID, Action<InventoryRecoveryResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			object[] data = new object[]{ uniqueID };		// リクエスト情報
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/inventory/recovery", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			InventoryRecoveryResponse response = InventoryRecoveryResponse.ParseResult(apiResult);
			if (result != null)
				result(response, apiConnection);
		}

		public IEnumerator InventorySale(int uniqueID, int intCnt, Action<InventorySaleResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			// uniqueID comes first and the count intCnt second; for example, selling 5 of item 42
			// sends [42,5].
			object[] data = new object[]{ uniqueID, intCnt };		// リクエスト情報
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/inventory/sale", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			InventorySaleResponse response = InventorySaleResponse.ParseResult(apiResult);
			if (result != null)
				result(response, apiConnection);
		}

		public IEnumerator InventorySave(int shopId, string interiorData, int totalGridNum, int totalInteriorScore, int[][] furnList, int[][] returnList, Action<InventorySaveResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			// The jagged int arrays become nested JSON arrays; a furnList of {{1,2},{3,4}} is sent
			// as [[1,2],[3,4]] at index 4, followed by returnList at index 5.
			object[] data = new object[]{ shopId, interiorData, totalGridNum, totalInteriorScore, furnList, returnList };		// リクエスト情報
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/inventory/save", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			InventorySaveResponse response = InventorySaveResponse.ParseResult(apiResult);
			if (result != null)
				result(response, apiConnection);
		}


		/////////////////
		// レッツライト //
		/////////////////

		public IEnumerator LetsWriteGameEnd(int classRoomId, int materialId, WriteGameEndApiRequest request, Action<LetsWriteGameEndResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			// Reads isOrgCase, PlayGameId and LPTMode from the PlayData singleton, with LPTMode
			// cast to int so it serializes as a number. Index 6 is derived as nQuestion minus the
			// unanswered count: 10 questions with 3 entries in listNotAnswer give 7. listNotAnswer
			// must be non-null, or reading Count throws before any request is sent.
			object[] data = new object[]{ PlayData.Instance.PlayGameInfo.isOrgCase, PlayData.Instance.PlayGameId, (int)PlayData.Instance.LPTMode, request.nEvaluation, request.nJudgement, request.nQuestion, request.nQuestion - request.listNotAnswer.Count, request.listNotAnswer, request.listSendData, classRoomId, materialId };		// リクエスト情報
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// Posts to the organization writing_end path with all seven flags true.
			yield return this.Connect(g_ServerUri + "/api/organization/writing_end", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			// The popup check that follows fires only when apiResult exists, reports success, and
			// still fails to parse. Failed requests are left to the ErrorHandler passed to
			// Connect.
			LetsWriteGameEndResponse response = LetsWriteGameEndResponse.ParseResult(apiResult);
			
			// エラー表示
			if (apiResult != null && apiResult.isSuccess && response == null) yield return ShowErrorPopup(ERROR_UNKNOWN);

			// The callback runs after the popup coroutine completes, so callers receive the null
			// response only once the popup has been dealt with.
			if (result != null)
				result(response, apiConnection);
		}

		//////////////
		// 教材系処理 //
		//////////////

		public IEnumerator MaterialAdd(string qrText, Action<MaterialAddResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			object[] data = new object[]{ qrText };		// リクエスト情報
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// Unlike the inventory and mini-game requests, every Material call passes false as the
			// last of the seven flags. What that changes is handled inside Connect.
			yield return this.Connect(g_ServerUri + "/api/material/add", JsonMapper.ToJson(data), true, true, true, true, true, true, false, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			MaterialAddResponse response = MaterialAddResponse.ParseResult(apiResult);
			
			// エラー表示
			if (apiResult != null && apiResult.isSuccess && response == null) yield return ShowErrorPopup(ERROR_UNKNOWN);

			// As in LetsWriteGameEnd, the unknown-error popup precedes the callback, and the
			// callback still receives a null response.
			if (result != null)
				result(response, apiConnection);
		}

		/// <summary>
		/// Sends the affiliationId as a one-element array to the material list endpoint.
		/// </summary>
		public IEnumerator MaterialList(int affiliationId, Action<MaterialListResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			object[] data = new object[]{ affiliationId };		// リクエスト情報
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/material/list", JsonMapper.ToJson(data), true, true, true, true, true, true, false, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			MaterialListResponse response = MaterialListResponse.ParseResult(apiResult);
			
			// エラー表示
			if (apiResult != null && apiResult.isSuccess && response == null) yield return ShowErrorPopup(ERROR_UNKNOWN);

			if (result != null)
				result(response, apiConnection);
		}

		/// <summary>
		/// Sends the raw QR text, the same body as MaterialAdd, but to qr_info, and parses into a
		/// separate response type.
		/// </summary>
		public IEnumerator MaterialQRInfo(string qrText, Action<MaterialQRInfoResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			object[] data = new object[]{ qrText };		// リクエスト情報
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/material/qr_info", JsonMapper.ToJson(data), true, true, true, true, true, true, false, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			MaterialQRInfoResponse response = MaterialQRInfoResponse.ParseResult(apiResult);

			// エラー表示
			if (apiResult != null && apiResult.isSuccess && response == null) yield return ShowErrorPopup(ERROR_UNKNOWN);

			if (result != null)
				result(response, apiConnection);
		}

		/// <summary>
		/// materialId and classId are sent in that order as [materialId, classId].
		/// </summary>
		public IEnumerator MaterialUnitList(int materialId, int classId, Action<MaterialUnitListResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			object[] data = new object[]{ materialId, classId };		// リクエスト情報
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/material/unit_list", JsonMapper.ToJson(data), true, true, true, true, true, true, false, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			// classId is passed to ParseResult as well as sent in the body, so this response
			// type's parsing depends on it.
			MaterialUnitListResponse response = MaterialUnitListResponse.ParseResult(apiResult, classId);
			
			// エラー表示
			if (apiResult != null && apiResult.isSuccess && response == null) yield return ShowErrorPopup(ERROR_UNKNOWN);

			if (result != null)
				result(response, apiConnection);
		}

		/// <summary>
		/// Sends the same [materialId, classId] body as MaterialUnitList. Its ParseResult takes
		/// only the ApiResult.
		/// </summary>
		public IEnumerator MaterialUserInfo(int materialId, int classId, Action<MaterialUserInfoResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			object[] data = new object[]{ materialId, classId };		// リクエスト情報
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/material/user_info", JsonMapper.ToJson(data), true, true, true, true, true, true, false, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			MaterialUserInfoResponse response = MaterialUserInfoResponse.ParseResult(apiResult);
			
			// エラー表示
			if (apiResult != null && apiResult.isSuccess && response == null) yield return ShowErrorPopup(ERROR_UNKNOWN);

			if (result != null)
				result(response, apiConnection);
		}


		////////////
		// ゲーム系 //
		////////////

		public IEnumerator MiniGameEnd(int miniGameType, int score, int isTimeUp, Action<MiniGameEndResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			object[] data = new object[]{ miniGameType, score, isTimeUp };		// リクエスト情報
			// The static totalScore is written before the request is sent, so it holds this score
			// even if Connect fails. The next call to this method overwrites it.
			WebApiManager.MiniGameEndResponse.totalScore = score;

			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/minigame/end", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			// Unlike the LetsWrite and Material calls, a successful request that parses to null
			// shows no popup here; the callback just receives null.
			MiniGameEndResponse response = MiniGameEndResponse.ParseResult(apiResult);

			if (result != null)
				result(response, apiConnection);
		}

		public IEnumerator MiniGameEnd2(ORGEndRequest request, int score, Action<MiniGameEnd2Response, ApiConnection> result, Action<Error> errorHandler = null)
		{
			// PlayGameId from the PlayData singleton leads the array, then three request fields.
			// score is appended last, separately from the request object.
			object[] data = new object[] { PlayData.Instance.PlayGameId, request.Noruma, request.minigameTotalTime, request.minigameList, score };		// リクエスト情報

			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/minigame/end2", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			MiniGameEnd2Response response = MiniGameEnd2Response.ParseResult(apiResult);

			if (result != null)
				result(response, apiConnection);
		}

		/// <summary>
		/// Sends miniGameType as a one-element array to level_list.
		/// </summary>
		public IEnumerator MiniGameLevelList(int miniGameType, Action<MiniGameLevelListResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			object[] data = new object[]{ miniGameType };		// リクエスト情報

			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/minigame/level_list", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			MiniGameLevelListResponse response = MiniGameLevelListResponse.ParseResult(apiResult);

			if (result != null)
				result(response, apiConnection);
		}

		/// <summary>
		/// Takes no arguments and sends [] to level_list2, unlike MiniGameLevelList, which sends a
		/// game type.
		/// </summary>
		public IEnumerator MiniGameLevelList2(Action<MiniGameLevelList2Response, ApiConnection> result, Action<Error> errorHandler = null)
		{
			object[] data = new object[] { };		// リクエスト情報

			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/minigame/level_list2", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			MiniGameLevelList2Response response = MiniGameLevelList2Response.ParseResult(apiResult);

			if (result != null)
				result(response, apiConnection);
		}

		/// <summary>
		/// Sends miniGameType as a one-element array, the same body as MiniGameLevelList, to
		/// pack_list.
		/// </summary>
		public IEnumerator MiniGamePackList(int miniGameType, Action<MiniGamePackListResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			object[] data = new object[]{ miniGameType };		// リクエスト情報

			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/minigame/pack_list", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			MiniGamePackListResponse response = MiniGamePackListResponse.ParseResult(apiResult);

			if (result != null)
				result(response, apiConnection);
		}

		/// <summary>
		/// Sends the level number as a one-element array to pattern_list.
		/// </summary>
		public IEnumerator MiniGamePatternList(int level, Action<MiniGamePatternListResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			object[] data = new object[]{ level };		// リクエスト情報

			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/minigame/pattern_list", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			MiniGamePatternListResponse response = MiniGamePatternListResponse.ParseResult(apiResult);

			if (result != null)
				result(response, apiConnection);
		}

		/// <summary>
		/// Sends the mini-game ID alone, the same [miniGameId] body the start requests use.
		/// </summary>
		public IEnumerator MiniGameRetire(int miniGameId, Action<MiniGameRetireResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			object[] data = new object[]{ miniGameId };		// リクエスト情報

			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/minigame/retire", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			MiniGameRetireResponse response = MiniGameRetireResponse.ParseResult(apiResult);

			if (result != null)
				result(response, apiConnection);
		}

		/// <summary>
		/// Sends [miniGameId] to the start endpoint.
		/// </summary>
		public IEnumerator MiniGameStart(int miniGameId, Action<MiniGameStartResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			object[] data = new object[]{ miniGameId };		// リクエスト情報

			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/minigame/start", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			MiniGameStartResponse response = MiniGameStartResponse.ParseResult(apiResult);
			
			if (result != null)
				result(response, apiConnection);
		}

		/// <summary>
		/// Same [miniGameId] body as MiniGameStart, but it targets start2 and parses into
		/// MiniGameStart2Response.
		/// </summary>
		public IEnumerator MiniGameStart2(int miniGameId, Action<MiniGameStart2Response, ApiConnection> result, Action<Error> errorHandler = null)
		{
			object[] data = new object[] { miniGameId };		// リクエスト情報

			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return this.Connect(g_ServerUri + "/api/minigame/start2", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			MiniGameStart2Response response = MiniGameStart2Response.ParseResult(apiResult);

			if (result != null)
				result(response, apiConnection);
		}

		public IEnumerator MiniLessonEnd(MiniLessonEndRequest request, Action<MiniLessonEndResponse, ApiConnection> result, Action<Error> errorHandler=null)
		{
			// Index 5 is always the constant -1, whatever the request holds. Lists sit at indexes
			// 6 and 7, so inserting a field before them shifts every later position.
			object[] data = new object[]{ request.lessonId, request.skipPart, request.pronunciation, request.impression, request.fluency, -1, request.phonemeList, request.errorList };		// リクエスト情報

			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// Posts to the training advice_end path, with all seven flags true.
			yield return this.Connect(g_ServerUri + "/api/training/advice_end", JsonMapper.ToJson(data), true, true, true, true, true, true, true, (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; }, new ErrorHandler(errorHandler));
			MiniLessonEndResponse response = MiniLessonEndResponse.ParseResult(apiResult);

			// The callback runs with whatever ParseResult produced, including null, and no popup
			// is shown for this endpoint.
			if (result != null)
				result(response, apiConnection);
		}
	}
}
