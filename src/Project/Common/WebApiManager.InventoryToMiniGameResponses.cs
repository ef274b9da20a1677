/*
 * Turns successful ApiResult payloads for the inventory, teaching-material and mini-game endpoints
 * into typed response objects nested in WebApiManager. Each static ParseResult reads
 * result.responseData as a positional JSON array. It skips element 0 and walks the later elements
 * with a running index, so the order of reads must match the element order of the payload exactly.
 * A null result, a failed call or any exception while reading yields null after logging, so
 * callers must null-check what they get back. Nested arrays such as user info, currency, rewards
 * and materials are read the same way, by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.JSON.LitJson;
using UnityEngine;

namespace Project.Common
{
	/// <summary>
	/// WebApiモジュールで使用するAPIリクエスト結果
	/// </summary>
#pragma warning disable IDE1006
	public partial class WebApiManager : MonoBehaviour
	{
		/// <summary>インベントリ更新レスポンス</summary>
		public partial class InventoryNewShopResponse
		{
			/// <summary>
			/// Holds only the raw response text and stays empty until something assigns it.
			/// </summary>
			public string responseRawData = string.Empty;
			public InventoryNewShopResponse()
			{
			}
		}

		/// <summary>インベントリスタミナ回復レスポンス</summary>
		[System.Serializable]
		public class InventoryRecoveryResponse
		{
			public int responseCode;
			/// <summary>
			/// Created up front so ParseResult can assign its members directly without creating the
			/// object first.
			/// </summary>
			public ResponseUserInfo responseUserInfo	= new ResponseUserInfo();
			public string responseRawData = "";
			/// <summary>
			/// Expects responseData[1] to be an array whose first six entries are level, battery,
			/// maxBattery, batteryDate, nowExp and maxExp, with a currency array at position 6.
			/// Returns null when the call failed or when any entry is missing or not an int,
			/// because the casts and indexers throw and the catch logs the exception and swallows
			/// it.
			/// </summary>
			public static InventoryRecoveryResponse ParseResult(ApiResult result)
			{
				if (result == null || !result.isSuccess)
				{
					return null;
				}

				// Every cast and index below can throw on a short or mistyped payload, and the
				// catch turns any such failure into a logged null.
				try
				{
					var recovery = new InventoryRecoveryResponse()
					{
						responseCode = (int)result.responseCode.Value
					};

					var idx = 1;
					var userInfoDataList = result.responseData[idx++].OfType<JsonData>().ToList();

					var idx2 = 0;
					recovery.responseUserInfo.level		= (int)userInfoDataList[idx2++];
					recovery.responseUserInfo.battery	= (int)userInfoDataList[idx2++];
					recovery.responseUserInfo.maxBattery= (int)userInfoDataList[idx2++];
					recovery.responseUserInfo.batteryDate	= (int)userInfoDataList[idx2++];
					recovery.responseUserInfo.nowExp		= (int)userInfoDataList[idx2++];
					recovery.responseUserInfo.maxExp		= (int)userInfoDataList[idx2++];

					// Position 6 of the user-info array is itself an array; a JSON null here makes
					// OfType throw, which ends the parse with null.
					var currencyList = userInfoDataList[idx2++].OfType<JsonData>().ToList();
					// Currency reading starts at 1, so entry 0 is ignored and entries 1, 2 and 3
					// become material, gold and iinePoint; an array with fewer than four entries
					// throws and the parse returns null.
					int idx3=1;
					recovery.responseUserInfo.currency.material	= (int)currencyList[idx3++];
					recovery.responseUserInfo.currency.gold		= (int)currencyList[idx3++];
					recovery.responseUserInfo.currency.iinePoint= (int)currencyList[idx3++];
			
					recovery.responseRawData = result.responseRawData;
					return recovery;
				}
				catch (Exception e)
				{
					Debug.LogError(e);
					return null;
				}
			}
			public InventoryRecoveryResponse()
			{
			}
		}

		/// <summary>インベントリ獲得結果レスポンス</summary>
		[System.Serializable]
		public class InventorySaleResponse
		{
			public int responseCode;
			public int userLevel;
			public int nowStamina;
			public int maxStamina;
			public int lastStaminaTimestamp;
			public int nowExp;
			public int maxExp;
			
			public int materiaPoint;
			public int goldPoint;
			public int howNicePoint;

			public string responseRawData = "";
	
			/// <summary>
			/// Reads the same user-info layout as InventoryRecoveryResponse but flattens it into
			/// top-level fields, indexing responseData[1] directly rather than copying it into a
			/// list first.
			/// </summary>
			public static InventorySaleResponse ParseResult(ApiResult result)
			{
				if (result == null || !result.isSuccess)
				{
					return null;
				}

				try
				{
					var sale = new InventorySaleResponse();
					sale.responseCode = (int)result.responseCode.Value;

					// idx stays at 1 for every read, and only idx2 moves through the user-info
					// array, reaching the currency array at position 6.
					var idx = 1;
					var idx2 = 0;
					sale.userLevel = (int)result.responseData[idx][idx2++];
					sale.nowStamina = (int)result.responseData[idx][idx2++];
					sale.maxStamina = (int)result.responseData[idx][idx2++];
					sale.lastStaminaTimestamp = (int)result.responseData[idx][idx2++];
					sale.nowExp = (int)result.responseData[idx][idx2++];
					sale.maxExp = (int)result.responseData[idx][idx2++];

					var idx3 = 0;
					// Walks the currency array by position: entry 0 is ignored, entries 1 to 3
					// fill the three point fields, and any later entries match no case. Unlike the
					// recovery parser, a short array does not throw here; missing points simply
					// stay 0.
					foreach (var currencyObj in result.responseData[idx][idx2++].OfType<JsonData>())
					{
						switch (idx3)
						{
							// Position 0 is consumed without storing anything, and idx3 still
							// advances below.
							case 0:
							{
							}
							break;
							case 1:
							{
								sale.materiaPoint = (int)currencyObj;
							}
							break;
							case 2:
							{
								sale.goldPoint= (int)currencyObj;
							}
							break;
							case 3:
							{
								sale.howNicePoint= (int)currencyObj;
							}
							break;
						}
						// Advancing after the switch maps each element to the next case in turn.
						idx3++;
					}

					sale.responseRawData = result.responseRawData;


					return sale;
				}
				catch (Exception e)
				{
					Debug.LogError(e);
					return null;
				}
			}
		}

		/// <summary>インベントリ保存レスポンス</summary>
		[System.Serializable]
		public class InventorySaveResponse
		{
			public int responseCode;
			public string responseRawData = "";

			/// <summary>
			/// Only the status code and raw text are taken and responseData is never read, so the
			/// shape of the payload does not affect the outcome.
			/// </summary>
			public static InventorySaveResponse ParseResult(ApiResult result)
			{
				if (result == null || !result.isSuccess)
				{
					return null;
				}

				try
				{
					var save = new InventorySaveResponse()
					{
						responseCode = (int)result.responseCode.Value,
						responseRawData = result.responseRawData
					};
					return save;
				}
				catch (Exception e)
				{
					Debug.LogError(e);
					return null;
				}
			}
		}

		[Serializable]
		public class LetsWriteGameEndResponse
		{
			public int responseCode;
			public string responseRawData = "";

			/// <summary>
			/// Works like InventorySaveResponse.ParseResult: it keeps the status code and raw text
			/// and reads no payload elements.
			/// </summary>
			public static LetsWriteGameEndResponse ParseResult(ApiResult result)
			{
				if (result == null || !result.isSuccess)
				{
					return null;
				}

				try
				{
					var response = new LetsWriteGameEndResponse()
					{
						responseCode = (int)result.responseCode.Value,
						responseRawData = result.responseRawData
					};

					return response;
				}
				catch (Exception e)
				{
					Debug.LogError(e);
					return null;
				}
			}
		}
		
		/// <summary>
		/// ゲームに関するAPIリクエストで送信するJSONデータ
		/// </summary>
		public class WriteGameEndApiRequest
		{
			public int nJudgement;
			public int nQuestion;
			public int nAnswer;
			/// <summary>
			/// Starts at -1 rather than 0, so a request whose evaluation was never set can be told
			/// apart from one set to 0.
			/// </summary>
			public int nEvaluation = -1;
			/// <summary>
			/// Both lists are created up front so callers can Add entries straight away; each entry
			/// is an untyped object array.
			/// </summary>
			public List<object[]> listNotAnswer = new List<object[]>();
			public List<object[]> listSendData = new List<object[]>();
		}


		/// <summary>
		/// マテリアル購読開始レスポンス取得用
		/// </summary>
		[Serializable]
		public class MaterialAddResponse
		{
			public int responseCode;
			/// <summary>
			/// Stays null, not empty, when the server sends an empty affiliation array, so readers
			/// must check for null.
			/// </summary>
			public List<AccountLoginResponse.AffiliationData> affiliationList;
			public string responseRawData = "";
			/// <summary>
			/// Reads responseData[1] as an array of affiliations. Each one is a positional array of
			/// id, name, start time and limit time, followed at position 4 by a nested array of
			/// teaching materials.
			/// </summary>
			public static MaterialAddResponse ParseResult(ApiResult result)
			{
				if (result == null || !result.isSuccess)
				{
					return null;
				}

				try
				{
					MaterialAddResponse add = new MaterialAddResponse();
					add.responseCode = (int)result.responseCode.Value;

					int idx = 1;
					List<JsonData> jsonAffiliationList = result.responseData[idx++].OfType<JsonData>().ToList();

					if (jsonAffiliationList.Count > 0) // 登録元組織リストになければ処理しない
					{
						add.affiliationList = new List<AccountLoginResponse.AffiliationData>();
						foreach (JsonData jsonAffiliationData in jsonAffiliationList)
						{
							int i = 0;
							AccountLoginResponse.AffiliationData affiliationData = new AccountLoginResponse.AffiliationData();
							affiliationData.id = (int)jsonAffiliationData[i++];
							affiliationData.affiliationName = (string)jsonAffiliationData[i++];
							// A JSON null gives a null start time. A string that does not match
							// yyyy-MM-dd HH:mm:ss exactly also gives null instead of throwing,
							// because TryParseExact is used here with a null provider, which means
							// the current culture.
							affiliationData.startTime = jsonAffiliationData[i] != null ? DateTime.TryParseExact((string)jsonAffiliationData[i], "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out DateTime startDt) ? startDt : (DateTime?)null : null;
							// The index moves on a separate line because the ternary reads
							// position i twice and must not shift between those reads.
							++i;
							affiliationData.limitTime = jsonAffiliationData[i] != null ? DateTime.TryParseExact((string)jsonAffiliationData[i], "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out DateTime limitDt) ? limitDt : (DateTime?)null : null;
							++i;
							// Position 4 holds the material array; a JSON null there makes OfType
							// throw and the whole parse returns null.
							List<JsonData> jsonTeachingMaterialList = jsonAffiliationData[i++].OfType<JsonData>().ToList(); // 教材リスト
							if (jsonTeachingMaterialList.Count > 0)
							{
								// Like affiliationList, this stays null when an affiliation has no
								// materials.
								affiliationData.teachingMaterialClassList = new List<AccountLoginResponse.TeachingMaterialClass>();
								foreach (JsonData jsonTeachingMaterialData in jsonTeachingMaterialList)
								{
									int j = 0;
									AccountLoginResponse.TeachingMaterialClass teachingMaterialClass = new AccountLoginResponse.TeachingMaterialClass();
									// Each material is id, name and fontType, then start and limit
									// times at positions 3 and 4, parsed by the same date rules as
									// the affiliation.
									teachingMaterialClass.teachingMaterialID = (int)jsonTeachingMaterialData[j++];
									teachingMaterialClass.teachingMaterialName = (string)jsonTeachingMaterialData[j++];
									teachingMaterialClass.fontType = (int)jsonTeachingMaterialData[j++];
									teachingMaterialClass.startTime = jsonTeachingMaterialData[j] != null ? DateTime.TryParseExact((string)jsonTeachingMaterialData[j], "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out DateTime materialStartDt) ? materialStartDt : (DateTime?)null : null;
									++j;
									teachingMaterialClass.limitTime = jsonTeachingMaterialData[j] != null ? DateTime.TryParseExact((string)jsonTeachingMaterialData[j], "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out DateTime materialLimitDt) ? materialLimitDt : (DateTime?)null : null;

									affiliationData.teachingMaterialClassList.Add(teachingMaterialClass);
								}
							}
							add.affiliationList.Add(affiliationData);
						}
					}

					return add;
				}
				catch (Exception e)
				{
					Debug.LogError(e);
					return null;
				}
			}
		}

		/// <summary>
		/// 【〇】マテリアル登録済み教材一覧取得レスポンス
		/// </summary>
		[Serializable]
		public class MaterialListResponse
		{
			public int responseCode;
			/// <summary>
			/// Null, not empty, when the server returns no materials.
			/// </summary>
			public List<AccountLoginResponse.TeachingMaterialClass> materialClassList;
			public string responseRawData = "";

			/// <summary>
			/// Reads responseData[1] as a flat material array, using the same five-position layout
			/// and date rules as the materials nested in MaterialAddResponse.
			/// </summary>
			public static MaterialListResponse ParseResult(ApiResult result)
			{
				if (result == null || !result.isSuccess)
				{
					return null;
				}

				try
				{
					var addlist = new MaterialListResponse();
					addlist.responseCode = (int)result.responseCode.Value;
					
					int idx = 1;
					List<JsonData> jsonTeachingMaterialList = result.responseData[idx++].OfType<JsonData>().ToList();

					if (jsonTeachingMaterialList.Count > 0)
					{
						addlist.materialClassList = new List<AccountLoginResponse.TeachingMaterialClass>();
						foreach (JsonData jsonTeachingMaterialData in jsonTeachingMaterialList)
						{
							int i = 0;
							AccountLoginResponse.TeachingMaterialClass MaterialData = new AccountLoginResponse.TeachingMaterialClass();
							MaterialData.teachingMaterialID = (int)jsonTeachingMaterialData[i++];
							MaterialData.teachingMaterialName = (string)jsonTeachingMaterialData[i++];
							MaterialData.fontType = (int)jsonTeachingMaterialData[i++];
							MaterialData.startTime = jsonTeachingMaterialData[i] != null ? DateTime.TryParseExact((string)jsonTeachingMaterialData[i], "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out DateTime startDt) ? startDt : (DateTime?)null : null;
							++i;
							MaterialData.limitTime = jsonTeachingMaterialData[i] != null ? DateTime.TryParseExact((string)jsonTeachingMaterialData[i], "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out DateTime limitDt) ? limitDt : (DateTime?)null : null;

							addlist.materialClassList.Add(MaterialData);
						}
					}

					addlist.responseRawData = result.responseRawData;

					return addlist;
				}
				catch (Exception e)
				{
					Debug.LogError(e);
					return null;
				}
			}
		}

		/// <summary>
		/// 【○】マテリアル教材QRコード情報取得レスポンス
		/// </summary>
		[Serializable]
		public class MaterialQRInfoResponse
		{
			public int responseCode;
			public int affiliationId;
			public string affiliationName;
			/// <summary>
			/// Times stay as raw strings here, unlike the DateTime? fields filled by the other
			/// material parsers; a JSON null becomes a null string.
			/// </summary>
			public string startTime;
			public string endTime;
			public List<TeachingMaterialClass> teachingMaterialClassList;
			public string responseRawData = "";

			/// <summary>
			/// Reads the affiliation id, name, start and end straight from responseData positions 1
			/// to 4, and the material array from position 5, instead of from a nested affiliation
			/// array.
			/// </summary>
			public static MaterialQRInfoResponse ParseResult(ApiResult result)
			{
				if (result == null || !result.isSuccess)
				{
					return null;
				}

				try
				{
					var qrinfo = new MaterialQRInfoResponse();
					qrinfo.responseCode = (int)result.responseCode.Value;

					int idx = 1;
					qrinfo.affiliationId = (int)result.responseData[idx++];
					qrinfo.affiliationName = (string)result.responseData[idx++];
					// The ternary maps a JSON null to a null string without casting the element.
					qrinfo.startTime = result.responseData[idx] != null ? (string)result.responseData[idx] : null;
					++idx;
					qrinfo.endTime = result.responseData[idx] != null ? (string)result.responseData[idx] : null;
					++idx;

					List<JsonData> jsonTeachingMaterialList = result.responseData[idx++].OfType<JsonData>().ToList();
					
					if (jsonTeachingMaterialList.Count > 0)
					{
						qrinfo.teachingMaterialClassList = new List<TeachingMaterialClass>();
						foreach (JsonData jsonTeachingMaterialData in jsonTeachingMaterialList)
						{
							int i = 0;
							TeachingMaterialClass QRdata = new TeachingMaterialClass();
							QRdata.teachingMaterialID = (int)jsonTeachingMaterialData[i++];
							QRdata.teachingMaterialName = (string)jsonTeachingMaterialData[i++];
							QRdata.fontType = (int)jsonTeachingMaterialData[i++];
							QRdata.startTime = jsonTeachingMaterialData[i] != null ? (string)jsonTeachingMaterialData[i] : null;
							++i;
							QRdata.endTime = jsonTeachingMaterialData[i] != null ? (string)jsonTeachingMaterialData[i] : null;
							++i;

							qrinfo.teachingMaterialClassList.Add(QRdata);
						}
					}

					qrinfo.responseRawData = result.responseRawData;

					return qrinfo;

				}
				catch (Exception e)
				{
					Debug.LogError(e);
					return null;
				}
			}

			/// <summary>
			/// A material type local to this response that holds times as strings. It is separate
			/// from AccountLoginResponse.TeachingMaterialClass, which the other material parsers
			/// use.
			/// </summary>
			public class TeachingMaterialClass
			{
				public int teachingMaterialID;
				public string teachingMaterialName;
				public int fontType;
				public string startTime;
				public string endTime;
			}
		}

		/// <summary>
		/// 【〇】マテリアル単元リスト取得レスポンス
		/// </summary>
		[Serializable]
		public class MaterialUnitListResponse
		{
			public int responseCode;
			/// <summary>
			/// Created up front, so it is empty rather than null when the server sends no units.
			/// </summary>
			public List<UnitData> unitDatas				= new List<UnitData>();
			public int contentsFlg;
			public int childrenFlg;
			public int affiliationID;
			/// <summary>
			/// Both stay 0 when the response omits the trailing elements.
			/// </summary>
			public int nextClassScheduleUnitID;
			public int nextClassScheduleLessonID;
			public string responseRawData				= "";

			public class UnitData
			{
				public int unitId;
				public string unitTitle;
				public string unitSubTitle;
			}

			/// <summary>
			/// Reads three ints from positions 1 to 3 and the unit array from position 4, then up
			/// to two optional ints after it. For example, a responseData of count 6 fills
			/// nextClassScheduleUnitID from position 5 and leaves the lesson ID at 0.
			/// </summary>
			public static MaterialUnitListResponse ParseResult(ApiResult result, int classId)
			{
				if (result == null || !result.isSuccess)
				{
					return null;
				}

				try
				{
					var unitlist = new MaterialUnitListResponse();

					unitlist.responseCode = (int)result.responseCode.Value;

					int idx = 1;
					unitlist.contentsFlg = (int)result.responseData[idx++];
					unitlist.childrenFlg = (int)result.responseData[idx++];
					unitlist.affiliationID = (int)result.responseData[idx++];
					
					List<JsonData> jsonTeachingMaterialList = result.responseData[idx++].OfType<JsonData>().ToList();

					// Each unit is a three-entry array of id, title and subtitle; extra entries
					// are ignored, and a shorter array throws.
					foreach (JsonData jsonTeachingMaterialData in jsonTeachingMaterialList)
					{
						int i = 0;
						UnitData class1Data = new UnitData();

						class1Data.unitId = (int)jsonTeachingMaterialData[i++];
						class1Data.unitTitle = (string)jsonTeachingMaterialData[i++];
						class1Data.unitSubTitle = (string)jsonTeachingMaterialData[i++];

						unitlist.unitDatas.Add(class1Data);
					}
					// idx is 5 once the unit array is read, so these checks read positions 5 and 6
					// only when the array is long enough, which keeps shorter payloads parseable.
					if (result.responseData.Count > idx)
					{
						unitlist.nextClassScheduleUnitID = (int)result.responseData[idx++];// 次回レッスンの単元大項目ID
					}
					if (result.responseData.Count > idx)
					{
						unitlist.nextClassScheduleLessonID = (int)result.responseData[idx++];// 次回レッスンの単元小項目ID
					}
					unitlist.responseRawData = result.responseRawData;

					return unitlist;
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogError(e);
					return null;
				}
			}
		}

		/// <summary>
		/// 【〇】マテリアルユーザ情報取得レスポンス
		/// </summary>
		[Serializable]
		public class MaterialUserInfoResponse
		{
			public int responseCode;
			public string userName;
			public string studentCode;
			public string nickName;
			public string organizationName;
			public int eternalFlag;
			public int exTicketNum;
			public int normalTicketNum;
			public int normalTicketMaxNum;
			public string recoveryText;
			public int myCharacterId;
			public string responseRawData = "";
			/// <summary>
			/// Reads nine fixed positions, 1 to 9, holding names, flags, ticket counts and the
			/// recovery text, which leaves idx at 10.
			/// </summary>
			public static MaterialUserInfoResponse ParseResult(ApiResult result)
			{
				if (result == null || !result.isSuccess)
				{
					return null;
				}

				try
				{
					var userinfo = new MaterialUserInfoResponse();
					userinfo.responseCode = (int)result.responseCode.Value;

					int idx = 1;
					userinfo.userName = (string)result.responseData[idx++];
					userinfo.studentCode = (string)result.responseData[idx++];
					userinfo.nickName = (string)result.responseData[idx++];
					userinfo.organizationName = (string)result.responseData[idx++];
					userinfo.eternalFlag = (int)result.responseData[idx++];
					userinfo.exTicketNum = (int)result.responseData[idx++];
					userinfo.normalTicketNum = (int)result.responseData[idx++];
					userinfo.normalTicketMaxNum = (int)result.responseData[idx++];
					userinfo.recoveryText = (string)result.responseData[idx++];

					// Count >= 11 guarantees that position 10 exists, and a JSON null there leaves
					// myCharacterId at 0 instead of failing the cast.
					if (result.responseData.Count >= 11 && result.responseData[idx] != null)
					{
						userinfo.myCharacterId = (int)result.responseData[idx++];        // コーチャンキャラID
					}

					userinfo.responseRawData = result.responseRawData;

					return userinfo;
				}
				catch (Exception e)
				{
					Debug.LogError(e);
					return null;
				}
			}
		}

		/// <summary>
		/// ミニゲームのレベル一覧取得
		/// </summary>
		[System.Serializable]
		public partial class MiniGameLevelListResponse
		{
			public int responseCode;
		}

		/// <summary>
		/// ミニゲーム終了レスポンス
		/// </summary>
		[Serializable]
		public class MiniGameEndResponse
		{
			public int responseCode;
			public MiniGameEnd miniGameEnd = new MiniGameEnd();
			public string responseRawData = "";
			/// <summary>
			/// Static, so it is shared by every instance and must be set before ParseResult runs;
			/// each parsed response copies whatever value it holds at that moment.
			/// </summary>
			public static int totalScore;
			/// <summary>
			/// Layout after position 0: 1 high-score flag, 2 score-ranking array or null, 3 reward
			/// array, 4 exp gained, 5 level-up flag, 6 level-up array, 7 user-info array. Every
			/// position must be present, and only position 2 may be a JSON null.
			/// </summary>
			public static MiniGameEndResponse ParseResult(ApiResult result)
			{
				if (result == null || !result.isSuccess)
				{
					return null;
				}

				try
				{
					var response = new MiniGameEndResponse()
					{
						responseCode = (int)result.responseCode.Value
					};

					response.miniGameEnd.totalScore = totalScore;
					int idx = 1;
					response.miniGameEnd.isHighScoreUpdate = (int)result.responseData[idx++];
					var scoreInfoList = result.responseData[idx++];
					// A missing ranking becomes three zero-score rows ranked 1, 2 and 3, because i
					// runs from 1 to 3.
					if (scoreInfoList is null)
					{
						for (int i = 1; i < 4; ++i)
						{
							var scoreInfo = new MiniGameScoreInfo();
							scoreInfo.rank = i;
							scoreInfo.score = 0;
							scoreInfo.isThisTime = 0;
							response.miniGameEnd.scoreInfoList.Add(scoreInfo);
						}
					}
					else
					{
						// Each ranking row is rank, score and isThisTime, and the list keeps the
						// server's order.
						foreach(var info in scoreInfoList.OfType<JsonData>())
						{
							int j = 0;
							var scoreInfo = new MiniGameScoreInfo();
							scoreInfo.rank = (int)info[j++];
							scoreInfo.score = (int)info[j++];
							scoreInfo.isThisTime = (int)info[j++];
							response.miniGameEnd.scoreInfoList.Add(scoreInfo);
						}
					}
					var rewardList = result.responseData[idx++].OfType<JsonData>().ToList();

					// An empty reward array leaves reward's fields as they were, while a non-empty
					// one must hold all five values or the parse fails.
					if (rewardList.Count > 0)
					{
						int i = 0;

						response.miniGameEnd.reward.itemType = (int)rewardList[i++];
						response.miniGameEnd.reward.itemId = (int)rewardList[i++];
						response.miniGameEnd.reward.itemNum = (int)rewardList[i++];
						response.miniGameEnd.reward.pointType = (int)rewardList[i++];
						response.miniGameEnd.reward.pointNum = (int)rewardList[i++];
					}
					
					response.miniGameEnd.getExp = (int)result.responseData[idx++];
					response.miniGameEnd.isLevelUp = (int)result.responseData[idx++];

					var levelUpRewardList = result.responseData[idx++].OfType<JsonData>().ToList();

					// levelUpReward is assigned only when this array is non-empty. Positions 0 and
					// 1 are baseLevel and updateLevel, and position 2 is an array of five-value
					// rewards.
					if (levelUpRewardList.Count > 0)
					{
						int i = 0;

						var levelUpReward = new LevelUpReward();
						levelUpReward.baseLevel = (int)levelUpRewardList[i++];
						levelUpReward.updateLevel = (int)levelUpRewardList[i++];

						// The nested reward array goes through OfType, so a JSON null there throws
						// and the parse returns null.
						foreach (var info in levelUpRewardList[i++].OfType<JsonData>())
						{
							int j = 0;
							var reward = new Reward();

							reward.itemType = (int)info[j++];
							reward.itemId = (int)info[j++];
							reward.itemNum = (int)info[j++];
							reward.pointType = (int)info[j++];
							reward.pointNum = (int)info[j++];

							levelUpReward.rewardList.Add(reward);
						}

						response.miniGameEnd.levelUpReward = levelUpReward;
					}

					// The user-info block uses the same layout as InventoryRecoveryResponse: six
					// ints, then a currency array.
					var userInfoData = result.responseData[idx++].OfType<JsonData>().ToList();
					{
						int i = 0;

						response.miniGameEnd.userInfo.level = (int)userInfoData[i++];
						response.miniGameEnd.userInfo.battery = (int)userInfoData[i++];
						response.miniGameEnd.userInfo.maxBattery = (int)userInfoData[i++];
						response.miniGameEnd.userInfo.batteryDate = (int)userInfoData[i++];
						response.miniGameEnd.userInfo.nowExp = (int)userInfoData[i++];
						response.miniGameEnd.userInfo.maxExp = (int)userInfoData[i++];
						var currencyList = userInfoData[i++].OfType<JsonData>().ToList();
						{
							// Starts at 1, skipping currency entry 0 as the inventory parsers do.
							int j = 1;
							response.miniGameEnd.userInfo.currency.material = (int)currencyList[j++];
							response.miniGameEnd.userInfo.currency.gold = (int)currencyList[j++];
							response.miniGameEnd.userInfo.currency.iinePoint = (int)currencyList[j++];
						}
					}

					response.responseRawData = result.responseRawData;
					return response;
				}
				catch (Exception exp)
				{
					UnityEngine.Debug.LogError(exp);
					return null;
				}
			}
		}

		[System.Serializable]
		public class MiniGameEnd2Response
		{
			public int responseCode;
			public MiniGameEnd miniGameEnd = new MiniGameEnd();
			public string responseRawData = "";
			/// <summary>
			/// Uses the same trailing layout as MiniGameEndResponse, preceded by eight result
			/// values at positions 1 to 8. That moves everything else up by eight: the high-score
			/// flag is at 9, the ranking at 10, the reward at 11, and so on through user info at
			/// 15. No static score is copied here.
			/// </summary>
			public static MiniGameEnd2Response ParseResult(ApiResult result)
			{
				if (result == null || !result.isSuccess)
				{
					return null;
				}

				try
				{
					var response = new MiniGameEnd2Response()
					{
						responseCode = (int)result.responseCode.Value
					};
					int idx = 1;
					response.miniGameEnd.middleItemName = (string)result.responseData[idx++];
					response.miniGameEnd.questionsNum = (int)result.responseData[idx++];
					response.miniGameEnd.correctNum = (int)result.responseData[idx++];
					response.miniGameEnd.accuracy = (int)result.responseData[idx++];
					response.miniGameEnd.averageTime = (int)result.responseData[idx++];
					response.miniGameEnd.bestAverageTime = (int)result.responseData[idx++];
					response.miniGameEnd.bestTime = (int)result.responseData[idx++];
					response.miniGameEnd.judgement = (int)result.responseData[idx++];
					response.miniGameEnd.isHighScoreUpdate = (int)result.responseData[idx++];
					var scoreInfoList = result.responseData[idx++];
					// Uses the same null handling as MiniGameEndResponse with the branches
					// swapped: a present array is read row by row, and a JSON null yields three
					// zero rows ranked 1 to 3.
					if (scoreInfoList is not null)
					{
						UnityEngine.Debug.Log("List ;" + scoreInfoList);
						foreach (var info in scoreInfoList.OfType<JsonData>())
						{
							int j = 0;
							var scoreInfo = new MiniGameScoreInfo();
							scoreInfo.rank = (int)info[j++];
							scoreInfo.score = (int)info[j++];
							scoreInfo.isThisTime = (int)info[j++];
							response.miniGameEnd.scoreInfoList.Add(scoreInfo);
						}
					}
					else
					{
						for (int i = 1; i < 4; ++i)
						{
							var scoreInfo = new MiniGameScoreInfo();
							scoreInfo.rank = i;
							scoreInfo.score = 0;
							scoreInfo.isThisTime = 0;
							response.miniGameEnd.scoreInfoList.Add(scoreInfo);
						}
					}
					var rewardList = result.responseData[idx++].OfType<JsonData>().ToList();

					if (rewardList.Count > 0)
					{
						int i = 0;

						response.miniGameEnd.reward.itemType = (int)rewardList[i++];
						response.miniGameEnd.reward.itemId = (int)rewardList[i++];
						response.miniGameEnd.reward.itemNum = (int)rewardList[i++];
						response.miniGameEnd.reward.pointType = (int)rewardList[i++];
						response.miniGameEnd.reward.pointNum = (int)rewardList[i++];
					}

					response.miniGameEnd.getExp = (int)result.responseData[idx++];
					response.miniGameEnd.isLevelUp = (int)result.responseData[idx++];

					// Level-up data is read as in MiniGameEndResponse, and an empty array leaves
					// levelUpReward unassigned.
					var levelUpRewardList = result.responseData[idx++].OfType<JsonData>().ToList();

					if (levelUpRewardList.Count > 0)
					{
						int i = 0;

						var levelUpReward = new LevelUpReward();
						levelUpReward.baseLevel = (int)levelUpRewardList[i++];
						levelUpReward.updateLevel = (int)levelUpRewardList[i++];

						foreach (var info in levelUpRewardList[i++].OfType<JsonData>())
						{
							int j = 0;
							var reward = new Reward();

							reward.itemType = (int)info[j++];
							reward.itemId = (int)info[j++];
							reward.itemNum = (int)info[j++];
							reward.pointType = (int)info[j++];
							reward.pointNum = (int)info[j++];

							levelUpReward.rewardList.Add(reward);
						}

						response.miniGameEnd.levelUpReward = levelUpReward;
					}

					var userInfoData = result.responseData[idx++].OfType<JsonData>().ToList();
					{
						int i = 0;

						response.miniGameEnd.userInfo.level = (int)userInfoData[i++];
						response.miniGameEnd.userInfo.battery = (int)userInfoData[i++];
						response.miniGameEnd.userInfo.maxBattery = (int)userInfoData[i++];
						response.miniGameEnd.userInfo.batteryDate = (int)userInfoData[i++];
						response.miniGameEnd.userInfo.nowExp = (int)userInfoData[i++];
						response.miniGameEnd.userInfo.maxExp = (int)userInfoData[i++];
						var currencyList = userInfoData[i++].OfType<JsonData>().ToList();
						{
							// Currency entry 0 is skipped here too, so entries 1 to 3 map to
							// material, gold and iinePoint.
							int j = 1;
							response.miniGameEnd.userInfo.currency.material = (int)currencyList[j++];
							response.miniGameEnd.userInfo.currency.gold = (int)currencyList[j++];
							response.miniGameEnd.userInfo.currency.iinePoint = (int)currencyList[j++];
						}
					}

					response.responseRawData = result.responseRawData;
					return response;
				}
				catch (Exception exp)
				{
					UnityEngine.Debug.LogError(exp);
					return null;
				}
			}
		}
	}
#pragma warning restore IDE1006
}
