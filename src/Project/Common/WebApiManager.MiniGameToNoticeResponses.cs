/*
 * Converts successful ApiResult replies for mini games, mini lessons, missions, achievement and
 * mission rewards and notices into typed response objects. Every ParseResult returns null at once
 * when the result is null or not successful, then copies result.responseCode. Those that read
 * result.responseData treat it as a positional JSON array starting at index 1, so element 0 is
 * never read here. Inner arrays are walked with running indices that advance one per field, so the
 * order of assignments must match the server's field order exactly. Any exception while reading is
 * logged with Debug.LogError and ends in a null return; on success the raw text is kept in
 * responseRawData.
 */
using BestHTTP;
using BestHTTP.JSON.LitJson;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Project.Common {

	public partial class WebApiManager : MonoBehaviour {

		#region レスポンス
		/// <summary>
		/// ミニゲーム一覧レスポンス取得.
		/// </summary>
		public partial class MiniGameLevelListResponse {
			/// <summary>
			/// One entry per element of responseData[1], in the server's order; stays empty when
			/// that array is empty.
			/// </summary>
			public List<MiniGameInfo> miniGameList = new List<MiniGameInfo>();
			public string responseRawData = "";

			/// <summary>
			/// Reads responseData[1] as an array of per-game arrays laid out as id, level, rule
			/// text, battery, gold, a reward array and a premium-lock flag that is true only for
			/// exactly 1.
			/// </summary>
			public static MiniGameLevelListResponse ParseResult(ApiResult result) {
				if (result == null || !result.isSuccess) return null;

				try {
					// responseCodeの取得
					var response = new MiniGameLevelListResponse();

					response.responseCode = (int)result.responseCode;

					int i = 1;
					// i++ yields 1 here, so the list comes from responseData[1]; i is left at 2,
					// but nothing further is read from it.
					foreach (JsonData miniGameResponse in result.responseData[i++].OfType<JsonData>()) {
						int j = 0;
						var miniGameInfo = new MiniGameInfo();
						miniGameInfo.miniGameId = (int)miniGameResponse[j++];
						miniGameInfo.level = (int)miniGameResponse[j++];
						miniGameInfo.ruleName = (string)miniGameResponse[j++];
						// Turns each literal backslash followed by n in the sent text into a real
						// newline, so text sent as A\nB shows on two lines.
						miniGameInfo.ruleName = miniGameInfo.ruleName.Replace("\\n", "\n");
						miniGameInfo.battery = (int)miniGameResponse[j++];
						miniGameInfo.gold = (int)miniGameResponse[j++];
						// ほしーもん獲得有無
						var reward = miniGameResponse[j++].OfType<JsonData>().ToList();
						// The reward is copied only when its array has exactly five elements (item
						// type, item id, item count, point type, point count); an empty or
						// other-sized array leaves reward unchanged.
						if (reward.Count == 5) {
							int k = 0;
							miniGameInfo.reward.itemType = (int)reward[k++];
							miniGameInfo.reward.itemId = (int)reward[k++];
							miniGameInfo.reward.itemNum = (int)reward[k++];
							miniGameInfo.reward.pointType = (int)reward[k++];
							miniGameInfo.reward.pointNum = (int)reward[k++];
						}
						// プレミアムロック
						miniGameInfo.isPremiumLock = (int)miniGameResponse[j++] == 1;

						response.miniGameList.Add(miniGameInfo);
					}

					// ログ用のレスポンス情報
					response.responseRawData = result.responseRawData;

					return response;

				} catch (Exception e) {
					// Any exception while reading, from responseData or an inner array, is logged
					// and the method falls through to return null, the same value an unsuccessful
					// result gives.
					Debug.LogError(e);
				}
				return null;
			}
		}


		/// <summary>
		/// ミニゲーム一覧２レスポンス取得.
		/// </summary>
		[Serializable]
		public class MiniGameLevelList2Response {
			public int responseCode;
			/// <summary>
			/// Built from responseData[1]; each entry carries only a level and rule text.
			/// </summary>
			public List<MiniGameLevelInfo> miniGameList = new List<MiniGameLevelInfo>();
			public string responseRawData = "";

			/// <summary>
			/// Each inner array here is just two elements: level, then rule text.
			/// </summary>
			public static MiniGameLevelList2Response ParseResult(ApiResult result) {
				if (result == null || !result.isSuccess) return null;

				try {
					// responseCodeの取得
					var response = new MiniGameLevelList2Response();

					response.responseCode = (int)result.responseCode;

					int i = 1;
					foreach (JsonData miniGameResponse in result.responseData[i++].OfType<JsonData>()) {
						int j = 0;
						var miniGameInfo = new MiniGameLevelInfo();
						miniGameInfo.level = (int)miniGameResponse[j++];
						// id mirrors level, as no separate id is read, so two entries with the
						// same level share an id.
						miniGameInfo.id = miniGameInfo.level;
						miniGameInfo.ruleName = (string)miniGameResponse[j++];
						miniGameInfo.ruleName = miniGameInfo.ruleName.Replace("\\n", "\n");
						response.miniGameList.Add(miniGameInfo);
					}

					// ログ用のレスポンス情報
					response.responseRawData = result.responseRawData;

					return response;

				} catch (Exception e) {
					Debug.LogError(e);
				}
				return null;
			}
		}


		/// <summary>
		/// ミニゲームパック一覧レスポンス取得.
		/// </summary>
		[Serializable]
		public class MiniGamePackListResponse {
			public int responseCode;
			/// <summary>
			/// Built from responseData[1]; unlike the plain game list, entries carry no gold field
			/// but add clear and unlock flags.
			/// </summary>
			public List<MiniGamePackInfo> miniGameList = new List<MiniGamePackInfo>();
			public string responseRawData = "";

			/// <summary>
			/// Each pack array is id, level, rule text, battery, a reward array, a clear flag and
			/// an unlock flag.
			/// </summary>
			public static MiniGamePackListResponse ParseResult(ApiResult result) {
				if (result == null || !result.isSuccess) return null;

				try {
					// responseCodeの取得
					var response = new MiniGamePackListResponse();

					response.responseCode = (int)result.responseCode;

					int i = 1;
					foreach (JsonData miniGameResponse in result.responseData[i++].OfType<JsonData>()) {
						int j = 0;
						var miniGameInfo = new MiniGamePackInfo();
						miniGameInfo.miniGamePackID = (int)miniGameResponse[j++];
						miniGameInfo.level = (int)miniGameResponse[j++];
						miniGameInfo.ruleName = (string)miniGameResponse[j++];
						miniGameInfo.ruleName = miniGameInfo.ruleName.Replace("\\n", "\n");
						miniGameInfo.battery = (int)miniGameResponse[j++];
						// ほしーもん獲得有無
						var reward = miniGameResponse[j++].OfType<JsonData>().ToList();
						// Same five-element rule as the game list: any other size leaves reward
						// unchanged.
						if (reward.Count == 5) {
							int k = 0;
							miniGameInfo.reward.itemType = (int)reward[k++];
							miniGameInfo.reward.itemId = (int)reward[k++];
							miniGameInfo.reward.itemNum = (int)reward[k++];
							miniGameInfo.reward.pointType = (int)reward[k++];
							miniGameInfo.reward.pointNum = (int)reward[k++];
						}

						// クリアフラグ
						miniGameInfo.isClear = (int)miniGameResponse[j++] != 0;
						// アンロックフラグ
						miniGameInfo.isUnLock = (int)miniGameResponse[j++] != 0;

						// The clear and unlock flags just above treat any non-zero value as true,
						// unlike the premium-lock flags in this file, which need exactly 1; a sent
						// 2 reads as cleared here.
						response.miniGameList.Add(miniGameInfo);
					}

					// ログ用のレスポンス情報
					response.responseRawData = result.responseRawData;

					return response;

				} catch (Exception e) {
					Debug.LogError(e);
				}
				return null;
			}
		}


		/// <summary>
		/// ミニゲームパターン一覧レスポンス取得.
		/// </summary>
		[Serializable]
		public class MiniGamePatternListResponse {
			public int responseCode;
			public List<MiniGamePatternInfo> miniGameList = new List<MiniGamePatternInfo>();
			public string responseRawData = "";

			public static MiniGamePatternListResponse ParseResult(ApiResult result) {
				if (result == null || !result.isSuccess) return null;

				try {
					// responseCodeの取得
					var response = new MiniGamePatternListResponse();

					response.responseCode = (int)result.responseCode;

					int i = 1;
					// Each pattern array is id, level, rule text and a premium-lock flag; the flag
					// is true only for exactly 1, so 0 or 2 both give false.
					foreach (JsonData miniGameResponse in result.responseData[i++].OfType<JsonData>()) {
						int j = 0;
						var miniGameInfo = new MiniGamePatternInfo();
						miniGameInfo.miniGamePatternID = (int)miniGameResponse[j++];
						miniGameInfo.level = (int)miniGameResponse[j++];
						miniGameInfo.ruleName = (string)miniGameResponse[j++];
						miniGameInfo.ruleName = miniGameInfo.ruleName.Replace("\\n", "\n");

						// プレミアムロック
						miniGameInfo.isPremiumLock = (int)miniGameResponse[j++] == 1;

						response.miniGameList.Add(miniGameInfo);
					}

					// ログ用のレスポンス情報
					response.responseRawData = result.responseRawData;

					return response;

				} catch (Exception e) {
					Debug.LogError(e);
				}
				return null;
			}
		}

		/// <summary>
		/// ミニゲーム開始レスポンス取得.
		/// </summary>
		[Serializable]
		public class MiniGameStartResponse {
			public int responseCode;
			public MiniGameStart minigameStart = new MiniGameStart();
			public string responseRawData = "";

			public static MiniGameStartResponse ParseResult(ApiResult result) {
				if (result == null || !result.isSuccess) return null;

				try {
					var response = new MiniGameStartResponse();
					response.responseCode = (int)result.responseCode;

					int i = 1;
					// responseData[1] is the magnification, [2] the penalty seconds and [3] the
					// time limit, read in that order as i climbs; magni is divided by 100f, a
					// float, so the fraction survives, whereas integer division would give 1 for
					// 150.
					int magni = (int)result.responseData[i++];
					// The server sends the magnification in hundredths, as the lightning games'
					// level does: 150 gives 1.5.
					response.minigameStart.levelMagnification = magni / 100f;
					response.minigameStart.penaltySec = (int)result.responseData[i++];
					response.minigameStart.limitTime = (int)result.responseData[i++];

					// ログ用のレスポンス情報
					response.responseRawData = result.responseRawData;

					return response;

				} catch (Exception e) {
					Debug.LogError(e);
				}
				return null;
			}
		}

		/// <summary>
		/// ミニゲーム開始２レスポンス取得.
		/// </summary>
		[Serializable]
		public class MiniGameStart2Response {
			public int responseCode;
			public MiniGameStart minigameStart = new MiniGameStart();
			public string responseRawData = "";

			public static MiniGameStart2Response ParseResult(ApiResult result) {
				if (result == null || !result.isSuccess) return null;

				try {
					var response = new MiniGameStart2Response();
					response.responseCode = (int)result.responseCode;

					int i = 1;
					int magni = (int)result.responseData[i++];
					// Stores the integer as sent with no division, so 150 stays 150 here; only
					// responseData[1] is read, so penaltySec and limitTime keep the values
					// MiniGameStart was created with.
					response.minigameStart.levelMagnification = magni;

					// ログ用のレスポンス情報
					response.responseRawData = result.responseRawData;

					return response;

				} catch (Exception e) {
					Debug.LogError(e);
				}
				return null;
			}
		}

		/// <summary>
		/// ミニゲーム中断レスポンス取得.
		/// </summary>
		[Serializable]
		public class MiniGameRetireResponse {
			public int responseCode;
			public ResponseUserInfo responseUserInfo = new ResponseUserInfo();
			public string responseRawData = "";

			public static MiniGameRetireResponse ParseResult(ApiResult result) {
				if (result == null || !result.isSuccess) return null;

				try {
					// responseCodeの取得
					var response = new MiniGameRetireResponse { responseCode = (int)result.responseCode };

					int i = 1;
					// responseData[1] is the user-info array: level, battery, max battery, battery
					// date, current exp, max exp, then a nested currency array.
					var responseUserInfo = result.responseData[i++].OfType<JsonData>().ToList();
					int j = 0;
					response.responseUserInfo.level = (int)responseUserInfo[j++];
					response.responseUserInfo.battery = (int)responseUserInfo[j++];
					response.responseUserInfo.maxBattery = (int)responseUserInfo[j++];
					response.responseUserInfo.batteryDate = (int)responseUserInfo[j++];
					response.responseUserInfo.nowExp = (int)responseUserInfo[j++];
					response.responseUserInfo.maxExp = (int)responseUserInfo[j++];
					var currency = responseUserInfo[j++].OfType<JsonData>().ToList();
					// The currency array is read from index 1, so its element 0 is never read;
					// material, gold and iinePoint come from elements 1, 2 and 3.
					int l = 1;
					response.responseUserInfo.currency.material = (int)currency[l++];
					response.responseUserInfo.currency.gold = (int)currency[l++];
					response.responseUserInfo.currency.iinePoint = (int)currency[l++];

					// ログ用のレスポンス情報
					response.responseRawData = result.responseRawData;

					return response;

				} catch (Exception e) {
					Debug.LogError(e);
				}
				return null;
			}
		}

		/// <summary>
		/// ミニレッスン一覧レスポンス取得.
		/// </summary>
		[Serializable]
		public class MiniLessonListResponse {
			public int responseCode;
			public List<LessonInfo> lessonList = new List<LessonInfo>();
			public string responseRawData = "";

			public static MiniLessonListResponse ParseResult(ApiResult result) {
				if (result == null || !result.isSuccess) return null;

				try {
					// responseCodeの取得
					var response = new MiniLessonListResponse();

					response.responseCode = (int)result.responseCode;

					int i = 1;
					int libI = 1;
					// responseData[1] holds one array per lesson: id, genre, name, comment, list
					// order, genre order, level, clear flag, first-clear reward, constant reward
					// and premium-lock flag.
					foreach (JsonData lessonResponse in result.responseData[i++].OfType<JsonData>()) {
						int j = 0;
						var lessonInfo = new LessonInfo();
						lessonInfo.lessonId = (int)lessonResponse[j++];
						lessonInfo.genreId = (int)lessonResponse[j++];
						JsonData data = lessonResponse[j++];
						// The name is copied only when its element is not null; otherwise
						// lessonName keeps its initial value.
						if (data != null) {
							lessonInfo.lessonName = (string)data;
						}
						lessonInfo.comment = (string)lessonResponse[j++];
						// Same escaped-newline conversion as the rule texts, applied to the lesson
						// comment.
						lessonInfo.comment = lessonInfo.comment.Replace("\\n", "\n");
						lessonInfo.listOrder = (int)lessonResponse[j++];
						// smallItemNo copies listOrder, so both hold the same number.
						lessonInfo.smallItemNo = lessonInfo.listOrder;
						lessonInfo.genreOrder = (int)lessonResponse[j++];
						lessonInfo.level = (int)lessonResponse[j++];
						// True only when the flag is exactly 1.
						lessonInfo.isClear = (int)lessonResponse[j++] == 1;
						// 初回クリアのほしーもん.
						var reward = lessonResponse[j++].OfType<JsonData>().ToList();
						// The first-clear and constant rewards are two separate arrays, in that
						// order; each is copied only when it has exactly five elements, else that
						// reward is left unchanged.
						if (reward.Count == 5) {
							int k = 0;
							lessonInfo.FirstReward.itemType = (int)reward[k++];
							lessonInfo.FirstReward.itemId = (int)reward[k++];
							lessonInfo.FirstReward.itemNum = (int)reward[k++];
							lessonInfo.FirstReward.pointType = (int)reward[k++];
							lessonInfo.FirstReward.pointNum = (int)reward[k++];
						}
						// 定常のほしーもん.
						var reward2 = lessonResponse[j++].OfType<JsonData>().ToList();
						if (reward2.Count == 5) {
							int k = 0;
							lessonInfo.ConstantReward.itemType = (int)reward2[k++];
							lessonInfo.ConstantReward.itemId = (int)reward2[k++];
							lessonInfo.ConstantReward.itemNum = (int)reward2[k++];
							lessonInfo.ConstantReward.pointType = (int)reward2[k++];
							lessonInfo.ConstantReward.pointNum = (int)reward2[k++];
						}
						// Premium lock is the last field of a lesson entry and is true only for 1.
						lessonInfo.isPremiumLock = (int)lessonResponse[j++] == 1;

						response.lessonList.Add(lessonInfo);
						libI++;
					}

					// ログ用のレスポンス情報
					response.responseRawData = result.responseRawData;

					return response;

				} catch (Exception e) {
					Debug.LogError(e);
				}
				return null;
			}
		}

		/// <summary>
		/// ミニレッスン開始レスポンス取得.
		/// </summary>
		[Serializable]
		public class MiniLessonStartResponse {
			public int responseCode;
			public bool isKJE = false;
			public string responseRawData = "";

			public static MiniLessonStartResponse ParseResult(ApiResult result) {
				if (result == null || !result.isSuccess) return null;

				try {
					// responseCodeの取得
					var response = new MiniLessonStartResponse();

					response.responseCode = (int)result.responseCode;

					int i = 1;
					// responseData[1] is a flag; isKJE is true only when it equals 1 and stays
					// false for any other number.
					response.isKJE = (int)result.responseData[i++] == 1;

					// ログ用のレスポンス情報
					response.responseRawData = result.responseRawData;

					return response;

				} catch (Exception e) {
					Debug.LogError(e);
				}
				return null;
			}
		}

		/// <summary>
		/// ミニレッスン終了レスポンス取得.
		/// </summary>
		[Serializable]
		public class MiniLessonEndResponse {
			public int responseCode;
			public StudyEnd miniLessonEnd = new StudyEnd();
			public string responseRawData = "";

			public static MiniLessonEndResponse ParseResult(ApiResult result) {
				if (result == null || !result.isSuccess) return null;

				try {
					// responseCodeの取得
					var response = new MiniLessonEndResponse();

					response.responseCode = (int)result.responseCode;

					int i = 1;
					// responseData[1] to [6] are the small item number, its name, the
					// pronunciation, impression and fluency evaluations and the judgement, read
					// strictly in that order.
					response.miniLessonEnd.smallItemNo = (int)result.responseData[i++];
					response.miniLessonEnd.smallItemName = (string)result.responseData[i++];
					response.miniLessonEnd.pronunciationEval = (int)result.responseData[i++];
					response.miniLessonEnd.impressionEval = (int)result.responseData[i++];
					response.miniLessonEnd.fluencyEval = (int)result.responseData[i++];
					response.miniLessonEnd.judgement = (int)result.responseData[i++];

					// ほしーもん獲得有無
					var reward = result.responseData[i++].OfType<JsonData>().ToList();
					// The acquired reward at responseData[7] is read as the five reward fields in
					// order when the array is non-empty; an empty array leaves reward unchanged.
					if (reward.Count >0) {
						int k = 0;
						response.miniLessonEnd.reward.itemType = (int)reward[k++];
						response.miniLessonEnd.reward.itemId = (int)reward[k++];
						response.miniLessonEnd.reward.itemNum = (int)reward[k++];
						response.miniLessonEnd.reward.pointType = (int)reward[k++];
						response.miniLessonEnd.reward.pointNum = (int)reward[k++];
					}

					// responseData[8] is the gained exp and [9] the level-up value, which is kept
					// as an int rather than turned into a bool.
					response.miniLessonEnd.getExp = (int)result.responseData[i++];
					response.miniLessonEnd.isLevelUp = (int)result.responseData[i++];
					// responseData[10] is the level-up block: base level, new level, then an array
					// of five-field reward arrays. When the block is empty, levelUpReward is not
					// assigned here.
					var reward2 = result.responseData[i++].OfType<JsonData>().ToList();
					if(reward2.Count>0) {
						int k = 0;
						var levelUpReward = new LevelUpReward();
						levelUpReward.baseLevel = (int)reward2[k++];
						levelUpReward.updateLevel = (int)reward2[k++];
						// Each inner reward array becomes one Reward, appended to rewardList in
						// the order sent.
						foreach (JsonData result2 in reward2[k++].OfType<JsonData>()) {
							int j = 0;
							var reward3 = new Reward();
							reward3.itemType = (int)result2[j++];
							reward3.itemId = (int)result2[j++];
							reward3.itemNum = (int)result2[j++];
							reward3.pointType = (int)result2[j++];
							reward3.pointNum = (int)result2[j++];

							levelUpReward.rewardList.Add(reward3);
						}
						response.miniLessonEnd.levelUpReward = levelUpReward;
					}

					// responseData[11] uses the same user-info layout as the retire and reward
					// responses: six numbers, then a currency array.
					var userInfo = result.responseData[i++].OfType<JsonData>().ToList();
					int l = 0;
					response.miniLessonEnd.userInfo.level = (int)userInfo[l++];
					response.miniLessonEnd.userInfo.battery = (int)userInfo[l++];
					response.miniLessonEnd.userInfo.maxBattery = (int)userInfo[l++];
					response.miniLessonEnd.userInfo.batteryDate = (int)userInfo[l++];
					response.miniLessonEnd.userInfo.nowExp = (int)userInfo[l++];
					response.miniLessonEnd.userInfo.maxExp = (int)userInfo[l++];
					var userInfoCurrency = userInfo[l++].OfType<JsonData>().ToList();
					// As in the other user-info readers, currency starts at index 1, so element 0
					// is not read.
					int n = 1;
					response.miniLessonEnd.userInfo.currency.material = (int)userInfoCurrency[n++];
					response.miniLessonEnd.userInfo.currency.gold = (int)userInfoCurrency[n++];
					response.miniLessonEnd.userInfo.currency.iinePoint = (int)userInfoCurrency[n++];
					
					// ログ用のレスポンス情報
					response.responseRawData = result.responseRawData;

					return response;

				} catch (Exception e) {
					Debug.LogError(e);
				}
				return null;
			}
		}

		/// <summary>
		/// ミニレッスン中断レスポンス取得.
		/// </summary>
		[Serializable]
		public class MiniLessonRetireResponse {
			public int responseCode;
			public ResponseUserInfo responseUserInfo = new ResponseUserInfo();
			public string responseRawData = "";

			/// <summary>
			/// Reads no element of responseData, so responseUserInfo is returned as constructed;
			/// only responseCode and the raw text come from the result.
			/// </summary>
			public static MiniLessonRetireResponse ParseResult(ApiResult result) {
				if (result == null || !result.isSuccess) return null;

				try {
					// responseCodeの取得
					var response = new MiniLessonRetireResponse { responseCode = (int)result.responseCode };


					// ログ用のレスポンス情報
					response.responseRawData = result.responseRawData;

					return response;

				} catch (Exception e) {
					Debug.LogError(e);
				}
				return null;
			}
		}

		/// <summary>
		/// 実績報酬受取レスポンス情報取得
		/// </summary>
		[Serializable]
		public class AchieveRewardResponse {
			public int responseCode;
			public ResponseUserInfo responseUserInfo = new ResponseUserInfo();
			public string responseRawData = string.Empty;
			/// <summary>
			/// Same layout as the mini-game retire parser: responseData[1] is the user info with
			/// its nested currency array, read from index 1.
			/// </summary>
			public static AchieveRewardResponse ParseResult(ApiResult result) {
				if (result == null || !result.isSuccess) return null;
				try {
					var response = new AchieveRewardResponse { responseCode = (int)result.responseCode };
					int i = 1;
					var responseUserInfo = result.responseData[i++].OfType<JsonData>().ToList();
					int j = 0;
					response.responseUserInfo.level = (int)responseUserInfo[j++];
					response.responseUserInfo.battery = (int)responseUserInfo[j++];
					response.responseUserInfo.maxBattery = (int)responseUserInfo[j++];
					response.responseUserInfo.batteryDate = (int)responseUserInfo[j++];
					response.responseUserInfo.nowExp = (int)responseUserInfo[j++];
					response.responseUserInfo.maxExp = (int)responseUserInfo[j++];
					var currency = responseUserInfo[j++].OfType<JsonData>().ToList();
					int l = 1;
					response.responseUserInfo.currency.material = (int)currency[l++];
					response.responseUserInfo.currency.gold = (int)currency[l++];
					response.responseUserInfo.currency.iinePoint = (int)currency[l++];

					// ログ用のレスポンス情報
					response.responseRawData = result.responseRawData;
					return response;
				} catch (Exception e) {
					Debug.LogError(e);
				}
				return null;
			}
		}

		/// <summary>
		/// ミッション情報レスポンス取得
		/// </summary>
		[Serializable]
		public class MissionListResponse {
			/// <summary>
			/// Filled from responseData[1], one entry per daily mission.
			/// </summary>
			public List<DailyList> dailyLists = new List<DailyList>();
			/// <summary>
			/// Filled from responseData[2], one entry per achievement.
			/// </summary>
			public List<AchieveList> achievementLists = new List<AchieveList>();
			/// <summary>
			/// One daily mission: number, id, text, category, status, progress as molecule over
			/// denominator, a reward and a token string.
			/// </summary>
			public class DailyList {
				public int dailyMissionNo;
				public int missionId;
				public string missionContent;
				public int contentCategory;
				public int status;
				/// <summary>
				/// molecule and denominator stay 0 unless the progress array has exactly two
				/// elements.
				/// </summary>
				public int molecule;
				public int denominator;
				public Reward reward = new Reward();
				/// <summary>
				/// Read from the last element of each daily entry; achievement entries have no
				/// token.
				/// </summary>
				public string rewardToken;
			}
			public class AchieveList {
				public int achieveId;
				public string achieveContent;
				public int status;
				public int molecule;
				public int denominator;
				public Reward reward = new Reward();
			}
			public int responseCode;
			public string responseRawData = "";
			public static MissionListResponse ParseResult(ApiResult result) {
				if (result == null || !result.isSuccess) return null;

				try {
					// responseCodeの取得
					var response = new MissionListResponse();
					response.responseCode = (int)result.responseCode;
					int i = 1;
					// j is shared by both loops and reset to 0 at the start of each entry.
					int j;
					// The daily list is responseData[1]; i then moves to 2 for the achievement
					// list, so the two arrays must come in that order.
					foreach (JsonData dailyList in result.responseData[i++].OfType<JsonData>().ToList()) {
						string TAG = "1";
						bool b = dailyList.IsArray;
						// Each entry is logged with whether it is an array and its JSON text
						// before any field is read, so the entry being parsed when an exception
						// occurs is the last one in the log.
						Debug.Log($"{TAG}{b.ToString()}{dailyList.ToJson()}");
						j = 0;
						var missionListDaily = new DailyList();
						missionListDaily.dailyMissionNo = (int)dailyList[j++];
						missionListDaily.missionId = (int)dailyList[j++];
						missionListDaily.missionContent = (string)dailyList[j++];
						missionListDaily.missionContent = missionListDaily.missionContent.Replace("\\n", "\n");
						missionListDaily.contentCategory = (int)dailyList[j++];
						missionListDaily.status = (int)dailyList[j++];
						var missionDaily = dailyList[j++].OfType<JsonData>().ToList();
						// The progress pair is read only with exactly two elements, e.g. [3, 5]
						// gives molecule 3 and denominator 5; any other size leaves both at 0.
						if (missionDaily.Count == 2) {
							int k = 0;
							missionListDaily.molecule = (int)missionDaily[k++];
							missionListDaily.denominator = (int)missionDaily[k++];
						}
						var reward = dailyList[j++].OfType<JsonData>().ToList();
						if (reward.Count == 5) {
							int k = 0;
							missionListDaily.reward.itemType = (int)reward[k++];
							missionListDaily.reward.itemId = (int)reward[k++];
							missionListDaily.reward.itemNum = (int)reward[k++];
							missionListDaily.reward.pointType = (int)reward[k++];
							missionListDaily.reward.pointNum = (int)reward[k++];
						}
						// The token is the element after the reward array.
						missionListDaily.rewardToken = (string)dailyList[j++];
						response.dailyLists.Add(missionListDaily);
					}
					// Achievement entries lack the daily number, mission id and category fields,
					// so their layout is id, text, status, progress pair and reward.
					foreach (JsonData achieveList in result.responseData[i++].OfType<JsonData>().ToList()) {
						string TAG = "1";
						bool b = achieveList.IsArray;
						Debug.Log($"{TAG}{b.ToString()}{achieveList.ToJson()}");
						j = 0;
						var missionListAchieve = new AchieveList();
						missionListAchieve.achieveId = (int)achieveList[j++];
						missionListAchieve.achieveContent = (string)achieveList[j++];
						missionListAchieve.achieveContent = missionListAchieve.achieveContent.Replace("\\n", "\n");
						missionListAchieve.status = (int)achieveList[j++];
						var missionDaily = achieveList[j++].OfType<JsonData>().ToList();
						if (missionDaily.Count == 2) {
							int k = 0;
							missionListAchieve.molecule = (int)missionDaily[k++];
							missionListAchieve.denominator = (int)missionDaily[k++];
						}
						var reward = achieveList[j++].OfType<JsonData>().ToList();
						if (reward.Count == 5) {
							int k = 0;
							missionListAchieve.reward.itemType = (int)reward[k++];
							missionListAchieve.reward.itemId = (int)reward[k++];
							missionListAchieve.reward.itemNum = (int)reward[k++];
							missionListAchieve.reward.pointType = (int)reward[k++];
							missionListAchieve.reward.pointNum = (int)reward[k++];
						}
						response.achievementLists.Add(missionListAchieve);
					}
					// ログ用のレスポンス情報
					response.responseRawData = result.responseRawData;

					return response;

				} catch (Exception e) {
					Debug.LogError(e);
				}
				return null;
			}
		}

		/// <summary>
		/// ミッション報酬受取レスポンス取得.
		/// </summary>
		[Serializable]
		public class MissionRewardResponse {
			public int responseCode;
			public ResponseUserInfo responseUserInfo = new ResponseUserInfo();
			public string responseRawData = string.Empty;
			/// <summary>
			/// Same user-info layout as the achievement reward and retire parsers, with currency
			/// read from index 1.
			/// </summary>
			public static MissionRewardResponse ParseResult(ApiResult result) {
				if (result == null || !result.isSuccess) return null;
				try {
					var response = new MissionRewardResponse { responseCode = (int)result.responseCode };
					int i = 1;
					var responseUserInfo = result.responseData[i++].OfType<JsonData>().ToList();
					int j = 0;
					response.responseUserInfo.level = (int)responseUserInfo[j++];
					response.responseUserInfo.battery = (int)responseUserInfo[j++];
					response.responseUserInfo.maxBattery = (int)responseUserInfo[j++];
					response.responseUserInfo.batteryDate = (int)responseUserInfo[j++];
					response.responseUserInfo.nowExp = (int)responseUserInfo[j++];
					response.responseUserInfo.maxExp = (int)responseUserInfo[j++];
					var currency = responseUserInfo[j++].OfType<JsonData>().ToList();
					int l = 1;
					response.responseUserInfo.currency.material = (int)currency[l++];
					response.responseUserInfo.currency.gold = (int)currency[l++];
					response.responseUserInfo.currency.iinePoint = (int)currency[l++];

					// ログ用のレスポンス情報
					response.responseRawData = result.responseRawData;
					return response;
				} catch (Exception e) {
					Debug.LogError(e);
				}
				return null;
			}
		}

		/// <summary>
		/// おしらせ一覧取得レスポンス取得
		/// </summary>
		[Serializable]
		public partial class NoticeListResponse {
			public int responseCode;
			public int maxPage;
			public int pageNo;
			/// <summary>
			/// responseData[1] is the page count, [2] the current page and [3] the array of notices
			/// for that page.
			/// </summary>
			public static NoticeListResponse ParseResult(ApiResult result) {
				if (result == null || !result.isSuccess) return null;

				try {
					// responseCodeの取得
					var response = new NoticeListResponse();
					response.responseCode = (int)result.responseCode;
					// Ensures the list exists before entries are added to it.
					if (response.noticeLists == null) response.noticeLists = new List<NoticeList>();
					int i = 1;
					response.maxPage = (int)result.responseData[i++];
					response.pageNo = (int)result.responseData[i++];
					foreach (JsonData noticeList in result.responseData[i++].OfType<JsonData>()) {
						int j = 0;
						var notice = new NoticeList();
						// Each notice array is id, type, title, body, posting start date, new
						// flag, teacher flag, group-student flag and an end date that may be null;
						// the flags stay ints, and title and body get no newline conversion.
						notice.noticeId = (int)noticeList[j++];
						notice.type = (int)noticeList[j++];
						notice.title = (string)noticeList[j++];
						notice.body = (string)noticeList[j++];
						notice.postingStartDate = (int)noticeList[j++];
						notice.newFlg = (int)noticeList[j++];
						notice.teacherNoticeFlg = (int)noticeList[j++];
						notice.groupStudentNoticeFlg = (int)noticeList[j++];
						var endDate = noticeList[j++];
						// The (object) cast makes this a plain reference test; a null end-date
						// element gives a null endDate, and any other element is cast to int.
						notice.endDate = (object)endDate != null ? (int?)(int)endDate : null;
						response.noticeLists.Add(notice);
					}

					// ログ用のレスポンス情報
					response.responseRawData = result.responseRawData;

					return response;

				} catch (Exception e) {
					Debug.LogError(e);
				}
				return null;
			}
		}
		#endregion
	}
}
