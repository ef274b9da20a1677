/*
 * Loads a vocabulary game's data from four text assets and then serves question voice playback and
 * card text. Init reads, in order, the score parameters, the word list, the question parameters
 * and the question rows, filling isParameter, isWordInfos, isQuestionParameter and QuestionList.
 * It picks the organization or general asset for each stage from PlayData.Instance.isOrganization,
 * and each stage runs only if every earlier one left isError false. ChkPara then validates the
 * questions. Any failure, or an empty question list, dumps the loaded data to the log and makes
 * Init return false. GetCarutaText reads isWordInfos afterwards.
 */
using BestHTTP;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Project.Common;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Project.VocabularyGame
{

	/// <summary>
	/// Scoring values filled from the first line of the parameter asset. Init then rewrites the
	/// bonus points in both play modes and also scales the base point in general play, so after
	/// Init these no longer hold the raw file values.
	/// </summary>
	public class Parameter
	{
		public int isBasePoint = 0;//基礎点数
		public int isBonusPoint = 0;//ボーナス点数
		public int isBonusPoint2 = 0;//ボーナス点数2
		public float isBaseTime = 0;//ボーナス時間
		public float isBaseTime2 = 0;//ボーナス時間2
		/// <summary>
		/// Set by Init's general branch from the level magnification; stays 1.0 in organization
		/// play.
		/// </summary>
		public float isLevalData = 1.0f;			//レベル補正
		/// <summary>
		/// Default combo bonus; Init's general branch overwrites it with 200 times isLevalData,
		/// rounded.
		/// </summary>
		public int isComboBase = 200;			//コンボボーナス
	}
	/// <summary>
	/// One row of the word asset, stored in isWordInfos under isId.
	/// </summary>
	public class WordInfo {
		public int isId = 0;
		public string isString = "";
		public string isVoiceTextString = "";//単語の音声（テキスト）
		public string isVoiceTextFileString = "";//単語の音声（ファイル）
	}
    /// <summary>
    /// The defaults of 1 for the two flags hold only until Init's question-parameter stage, which
    /// sets each flag to 0 when its field is missing or not a number.
    /// </summary>
    public class QuestionParameter
    {
        public float isTime = 0;//制限時間
        public float isPercent = 0;//ノルマ
        public int isQuestionShuffle = 1; // 1 = 有効（シャッフル）／0 = 無効
        public int isPictureMode = 1;   // 1 = 有効（瞬間タッチ改）／0 = 無効（瞬間タッチ）
    }
    /// <summary>
    /// One row of the question asset; isSelect must not exceed isIncorrect.Count + 1, which is
    /// checked both while the row is read and again in ChkPara.
    /// </summary>
    public class Question
    {
        public int IsNo = 0;//問題番号
        public int isSelect = 0;//選択肢数
        public int isCorrect = 0;//正解ID
        public string isString = "";//問題文字列
        public string isVoiceText = "";//音声（文字）
        public string isVoiceFile = "";//音声（ファイル）
        public List<int> isIncorrect = new List<int>();//不正解ID

    }
    public class VocabularyDataManager : MonoBehaviour
	{
		/// <summary>
		/// Upper bound that ChkPara applies to each question's isSelect.
		/// </summary>
		private const int QUESTION_COUNT = 10;					//出題数
		/// <summary>
		/// Choice count above which ChkIds uses the tighter TEXT_COUNT_LIMIT_1 length limit.
		/// </summary>
		private const int CHOICE_COUNT = 5;                     //選択ボタン数

		private const int TEXT_COUNT_LIMIT_1 = 10;              // AL優先。Eng = 10 文字数
		private const int TEXT_COUNT_LIMIT_2 = 20;              // 通常 = 20 文字数
		/// <summary>
		/// Level magnifications below this are raised to it, so the level correction never drops
		/// under 1.0.
		/// </summary>
		private const int LEVEL_LIMIT = 100;                    // レベル補正上限値
		private const float LEVEL_LIMIT_RATE = 0.01f;           // レベル補正倍率
        private const int CLEAR_PERCENT_LIMIT_MAX = 100;		// ノルマ値

		private const int CLEAR_PERCENT_LIMIT_MIN = 0;          // ノルマ値 最小
		private const int TOUCH_PARA_CNT = 3;                   // touchParaの項目数

        public Parameter isParameter = new Parameter();
		/// <summary>
		/// Word id to word, filled by Init's word stage; when an id repeats, the first row with
		/// that id is kept.
		/// </summary>
		public Dictionary<int, WordInfo> isWordInfos = new Dictionary<int, WordInfo>();
        public QuestionParameter isQuestionParameter = new QuestionParameter();
		/// <summary>
		/// Questions in file order, read until the first short line or the first error.
		/// </summary>
		public List<Question> QuestionList = new List<Question>();
		/// <summary>
		/// Holds the message of the last failure that set one. The catch blocks, a missing asset in
		/// most stages and the choice-count checks leave it unchanged, so after such a failure it
		/// still reads "Error" or an earlier message.
		/// </summary>
		public string errorMessage = "Error";

        /// <summary>
        /// Returns true only when all four stages parsed without error, ChkPara passed and at least
        /// one question was read. It appends to isWordInfos and QuestionList without clearing them
        /// first.
        /// </summary>
        public bool Init()
		{
			bool isError = false;
            // Selects the asset bundle for the current game id before any of the Get lookups
            // below.
            DataManager.Instance.SetLightningGameAssetBundle(PlayData.Instance.PlayGameInfo.smallItem.id);

            //パラメータ
            try
            {
                TextAsset textAsset = null;
                // Organization play reads the ORG variant of each asset; the same split repeats in
                // every stage and in PlayMp3Sound.
                if (PlayData.Instance.isOrganization)
                {
                    textAsset = DataManager.Instance.GetLightningGameParameterORG(PlayData.Instance.PlayGameInfo.smallItem.id);
                    Debug.Log("textAsset Para : " + textAsset.text);
                }
                else
                {
                    textAsset = DataManager.Instance.GetLightningGameParameter(PlayData.Instance.PlayGameInfo.smallItem.id);
                    Debug.Log("textAsset Para : " + textAsset.text);
                }
                if (textAsset != null)
				{
					StringReader reader = new StringReader(textAsset.text);
					// Peek:次の文字数を取得
					if (reader.Peek() > -1)
					{
						// Only the first line is read; it holds isBasePoint, isBonusPoint,
						// isBonusPoint2, isBaseTime and isBaseTime2 as comma-separated values, in
						// that order.
						var line = reader.ReadLine();
						string[] splitStr ={ "," };
						string[] splitString = line.Split(splitStr, StringSplitOptions.None);
						Debug.Log("splitString " + splitString.Length);
						// A line with fewer than five fields parses nothing and sets no error,
						// leaving all five values at their default of 0.
						if (splitString.Length >= 5)
						{
							int cnt = 0;
							Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
							// A failed parse records an error, but parsing goes on through the
							// remaining fields, so errorMessage ends up naming the last field that
							// failed.
							if (Int32.TryParse(splitString[cnt], out isParameter.isBasePoint))
							{
								Debug.Log("基礎得点の取得に成功");
							}
							else
							{
								isError = true;
								errorMessage = "基礎点数の取得に失敗しました";
								Debug.Log(errorMessage);
							}

							++cnt;
							Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
							if (Int32.TryParse(splitString[cnt], out isParameter.isBonusPoint))
							{
								Debug.Log("ボーナス点数の取得に成功");
							}
							else
							{
								isError = true;
								errorMessage = "ボーナス点数の取得に失敗しました";
								Debug.Log(errorMessage);
							}
							++cnt;
							Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
							if (Int32.TryParse(splitString[cnt], out isParameter.isBonusPoint2))
							{
								Debug.Log("ボーナス点数_2 の取得に成功");
							}
							else
							{
								isError = true;
								errorMessage = "ボーナス点数_2 の取得に失敗しました";
								Debug.Log(errorMessage);
							}

							++cnt;
							Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
							if (float.TryParse(splitString[cnt], out isParameter.isBaseTime))
							{
								Debug.Log("ボーナス時間の取得に成功");
							}
							else
							{
								isError = true;
								errorMessage = "ボーナス時間の取得に失敗しました";
								Debug.Log(errorMessage);
							}

							++cnt;
							Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
							if (float.TryParse(splitString[cnt], out isParameter.isBaseTime2))
							{
								Debug.Log("ボーナス時間_2 の取得に成功");
							}
							else
							{
								isError = true;
								errorMessage = "ボーナス時間_2 の取得に失敗しました";
								Debug.Log(errorMessage);
							}
							++cnt;
						}
					}

					// Organization play turns both bonus values into the amount above the base
					// point, with no level scaling; for example, base 10 and bonus 30 give bonus
					// 20.
					if(PlayData.Instance.isOrganization)
					{
						Debug.Log("団体Before: 基礎点数: " + isParameter.isBasePoint + ", ボーナス点1: " + isParameter.isBonusPoint + ", ボーナス点2: " + isParameter.isBonusPoint2);
						int baseCnt = isParameter.isBasePoint;
						isParameter.isBonusPoint = isParameter.isBonusPoint - baseCnt;
						isParameter.isBonusPoint2 = isParameter.isBonusPoint2 - baseCnt;
						Debug.Log("団体After: 基礎点数: " + isParameter.isBasePoint + ", ボーナス点1: " + isParameter.isBonusPoint + ", ボーナス点2: " + isParameter.isBonusPoint2);
					}
					else
					{
						// レベル補正
						int baseCnt = isParameter.isBasePoint;
						int lvData = (int)PlayData.Instance.MiniGameStart.levelMagnification;
						Debug.Log("レベル倍率: " + lvData + ", レベル上限: " + LEVEL_LIMIT + ", レベル補正: " + isParameter.isLevalData);
						Debug.Log("一般Before: 基礎点数: " + isParameter.isBasePoint + ", ボーナス点1: " + isParameter.isBonusPoint + ", ボーナス点2: " + isParameter.isBonusPoint2 + ", コンボ: " + isParameter.isComboBase);
						// Raising values below LEVEL_LIMIT keeps isLevalData at 1.0 or more; for
						// example, 80 becomes 100 (1.0) while 150 stays 150 (1.5).
						if (lvData < LEVEL_LIMIT)
						{
							lvData = LEVEL_LIMIT;
						}

						isParameter.isLevalData = lvData * LEVEL_LIMIT_RATE;
						// Adding 0.5 before the int cast rounds half up for non-negative values;
						// for example, base 7 at 1.5 gives (int)(10.5 + 0.5) = 11.
						isParameter.isBasePoint = (int)((isParameter.isBasePoint * isParameter.isLevalData) + 0.5f);

						// Each bonus is first made relative to the unscaled base saved in baseCnt
						// and then scaled; for example, bonus 30 with base 10 at 1.5 gives
						// (int)(20 × 1.5 + 0.5) = 30.
						int tempBonus = isParameter.isBonusPoint - baseCnt;
						isParameter.isBonusPoint = (int)((tempBonus * isParameter.isLevalData) + 0.5f);
						int tempBonus2 = isParameter.isBonusPoint2 - baseCnt;
						isParameter.isBonusPoint2 = (int)((tempBonus2 * isParameter.isLevalData) + 0.5f);

						// The combo bonus is scaled from the literal 200, not from the current
						// isComboBase value.
						isParameter.isComboBase = (int)((200 * isParameter.isLevalData) + 0.5f);

						Debug.Log("レベル補正: " + isParameter.isLevalData + ", 基礎点数: " + isParameter.isBasePoint + ", ボーナス点1: " + isParameter.isBonusPoint + ", ボーナス点2: " + isParameter.isBonusPoint2 + ", コンボボーナス: " + isParameter.isComboBase);
					}
				}
				else
				{
					isError = true;
				}
            }
			catch
			{
				// Any exception in this stage only sets isError; its details are discarded and
				// errorMessage is not updated.
				isError = true;
			}

			if (isError)
			{
				Debug.Log("読込エラー: " + isError);
			}

			//単語
			if (!isError)
			{
				try
				{
                    //単語
                    TextAsset textAsset = null;
                    if (PlayData.Instance.isOrganization)
                    {
                        textAsset = DataManager.Instance.GetLightningGameWordInfosORG(PlayData.Instance.PlayGameInfo.smallItem.id);
                        Debug.Log("textAsset Word : " + textAsset.text);
                    }
                    else
                    {
                        textAsset = DataManager.Instance.GetLightningGameWordInfos(PlayData.Instance.PlayGameInfo.smallItem.id);
                        Debug.Log("textAsset Word : " + textAsset.text);
                    }

                    if (textAsset != null)
					{
						// Maps each word text to its id so that a second id with the same text can
						// be rejected below.
						Dictionary<string,int> tempWords = new Dictionary<string, int>();

                        StringReader reader = new StringReader(textAsset.text);

						// Peek:次の文字数を取得
						while (reader.Peek() > -1)
						{
							// A line with fewer than four fields leaves this WordInfo at its
							// defaults (id 0, empty text), and it still reaches the duplicate
							// checks below.
							WordInfo wordInfo = new WordInfo();
							string line = reader.ReadLine();

							// Fields are split on the quote-comma-quote sequence, so each line is
							// read as quoted values such as "1","apple","apple","a01".
							string[] splitStr = { "\",\"" };
							string[] splitString = line.Split(splitStr, StringSplitOptions.None);
							Debug.Log("splitString " + splitString.Length);
							if (splitString.Length >= 4)
							{
								int cnt = 0, maxdiv = 0;
								Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
								// Drops the opening quote of the first field; a one-character
								// field is left as it is, so a lone quote fails the id parse.
								if( splitString[0].Length > 1 ){
									splitString[0] = splitString[0].Substring(1);
								}
							
								if (Int32.TryParse(splitString[cnt], out wordInfo.isId))
								{
									Debug.Log("ID の取得に成功");
								}
								else
								{
									isError = true;
									errorMessage = "ID の取得に失敗しました";
									Debug.Log(errorMessage);
								}

								++cnt;

								Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
								// Empty word text is an error, and the check below then stops
								// reading.
								if (String.IsNullOrEmpty(splitString[cnt]))
								{
									isError = true;
									errorMessage = "文字列が空です";
									Debug.Log(errorMessage);
								}
								else
								{
									wordInfo.isString = splitString[cnt];
								}
								
								++cnt;
								Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
								// The voice text and voice file fields are stored as read, with no
								// emptiness check.
								wordInfo.isVoiceTextString = splitString[cnt];
								++cnt;
								Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
								wordInfo.isVoiceTextFileString = splitString[cnt];
								++cnt;
							}

							// Any error on this line ends the loop; words added from earlier lines
							// stay in isWordInfos.
							if (isError )
							{
								Debug.Log("エラーが発生したので終了" + isError);
								break;
							}

							// A repeated id is skipped silently and the first row for it is kept,
							// while a new id whose text is already in use is an error.
							if (!isWordInfos.ContainsKey(wordInfo.isId) ) {
								if (tempWords.ContainsKey(wordInfo.isString))
								{
									errorMessage = "同じ文字列が存在します";
									Debug.Log(errorMessage);
									isError = true;
									break;
								}
								
								tempWords.Add(wordInfo.isString, wordInfo.isId);
								isWordInfos.Add(wordInfo.isId, wordInfo);
							}
						}

					}
					else
					{
						isError = true;
					}
				}
				catch
				{
					isError = true;
				}
			}

			// The question-parameter stage runs only when both earlier stages succeeded.
			if (isError)
			{
				Debug.Log("問題パラメータにエラー");
			}
			else
			{
				try
				{
                    //問題パラメータ
                    TextAsset textAsset = null;
                    if (PlayData.Instance.isOrganization)
                    {
                        textAsset = DataManager.Instance.GetLightningGameQuestionParameterORG(PlayData.Instance.PlayGameInfo.smallItem.id);
                        Debug.Log("textAsset : " + textAsset.text);
                    }
                    else
                    {
                        textAsset = DataManager.Instance.GetLightningGameQuestionParameter(PlayData.Instance.PlayGameInfo.smallItem.id);
                        Debug.Log("textAsset : " + textAsset.text);
                    }

                    if (textAsset != null)
					{
						StringReader reader = new StringReader(textAsset.text);

						// Peek:次の文字数を取得
						if (reader.Peek() > -1)
						{
							// Only the first line is read; for example, "30","80","1" gives isTime
							// 30, isPercent 80, isQuestionShuffle 1 and, with no fourth field,
							// isPictureMode 0.
							string line = reader.ReadLine();

							string[] splitStr = { "\",\"" };
							string[] splitString = line.Split(splitStr, StringSplitOptions.None);
							Debug.Log("splitString line シャッフル: " + line);  
							Debug.Log("splitString " + splitString.Length);
                            // The time, percent and shuffle fields are required; the picture-mode
                            // field may be absent.
                            if (splitString.Length >= 3)
							{
								int cnt = 0;
                                Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
                                if (splitString[0].Length > 1)
                                {
                                    splitString[0] = splitString[0].Substring(1);
                                }
                                // Strips trailing quotes from the last field, which is the shuffle
                                // flag or, when present, the picture-mode flag.
                                splitString[splitString.Length - 1] = splitString[splitString.Length - 1].TrimEnd('"');
                                if (float.TryParse(splitString[cnt], out isQuestionParameter.isTime))
								{
									Debug.Log("単体制限時間の取得に成功");
								}
								else
								{
									isError = true;
									errorMessage = "単体制限時間の取得に失敗しました";
									Debug.Log(errorMessage);
								}

								++cnt;

								Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
								if (float.TryParse(splitString[cnt], out isQuestionParameter.isPercent))
								{

									// The percent must lie between 0 and 100 inclusive; for
									// example, 100 passes and 100.5 fails.
									if (isQuestionParameter.isPercent < CLEAR_PERCENT_LIMIT_MIN)
									{
										isError = true;
										errorMessage = "ノルマ値が " + CLEAR_PERCENT_LIMIT_MIN + " より小さいです: " + isQuestionParameter.isPercent;

										Debug.Log(errorMessage);
									}
									else if (isQuestionParameter.isPercent > CLEAR_PERCENT_LIMIT_MAX)
									{
										isError = true;
										errorMessage = "ノルマ値が " + CLEAR_PERCENT_LIMIT_MAX + " より大きいです: " + isQuestionParameter.isPercent;

										Debug.Log(errorMessage);
									}
									else
									{
										Debug.Log("ノルマ値の取得に成功: " + isQuestionParameter.isPercent);
									}
								}
								else
								{
									isError = true;
									errorMessage = "ノルマ値の取得に失敗しました";
									Debug.Log(errorMessage);
								}

								// 出題順シャッフルフラグ取得
								++cnt;
								Debug.Log("splitString c: " + cnt + ": " + splitString[cnt] + ": 出題順シャッフルフラグ");
								// An empty or non-numeric shuffle field turns shuffling off
								// instead of failing, while a numeric value is stored as it is, so
								// any non-zero value is logged as enabled.
								if (String.IsNullOrEmpty(splitString[cnt]))
								{
									isQuestionParameter.isQuestionShuffle = 0;
									Debug.Log("データ無し: シャッフル無効として処理: " + isQuestionParameter.isQuestionShuffle);
								}
								else if (Int32.TryParse(splitString[cnt], out isQuestionParameter.isQuestionShuffle))
								{
									Debug.Log("取得に成功: データシャッフル" + (isQuestionParameter.isQuestionShuffle == 0 ? "無効" : "有効"));
									// 0 = 無効／1 = 有効
								}
								else
								{
									isQuestionParameter.isQuestionShuffle = 0;
									Debug.Log("取得に失敗: シャッフル無効として処理: " + isQuestionParameter.isQuestionShuffle);
								}

								// 瞬間タッチ改フラグ取得
								++cnt;
								// A missing or non-numeric picture-mode field selects 0 rather
								// than raising an error.
								if (cnt >= splitString.Length)
								{
									 isQuestionParameter.isPictureMode = 0;
									Debug.Log("データ無し: 瞬間タッチとして処理: " + isQuestionParameter.isPictureMode);
								}
								else
								{
									Debug.Log("splitString c: " + cnt + ": " + splitString[cnt] + ": 瞬間タッチ改フラグ");
									if (Int32.TryParse(splitString[cnt], out isQuestionParameter.isPictureMode))
									{
										Debug.Log("取得に成功: 瞬間タッチ改フラグ" + (isQuestionParameter.isPictureMode == 0 ? "無効" : "有効"));
										// 0 = 無効／1 = 有効
									}
									else
									{
										isQuestionParameter.isPictureMode = 0;
										Debug.Log("取得に失敗: 瞬間タッチとして処理: " + isQuestionParameter.isPictureMode);
									}
								}
							}
							else
							{
								isError = true;
								errorMessage = "必要なデータが不足しています。";
								Debug.Log(errorMessage + "lightning_touch_para.csv のデータを確認してください。");
							}
						}
					}
					else
					{
						isError = true;
						errorMessage = "TextAsset データが存在しません";
						Debug.Log(errorMessage);
					}
                }
				catch
				{
					isError = true;
				}
			}

			if (!isError)
			{
				try
				{
                    //問題
                    TextAsset textAsset = null;
                    if (PlayData.Instance.isOrganization)
                    {
                        textAsset = DataManager.Instance.GetLightningGameQuestionsORG(PlayData.Instance.PlayGameInfo.smallItem.id);
                        Debug.Log("textAsset : " + textAsset.text);
                    }
                    else
                    {
                        textAsset = DataManager.Instance.GetLightningGameQuestions(PlayData.Instance.PlayGameInfo.smallItem.id);
                        Debug.Log("textAsset : " + textAsset.text);
                    }

                    if (textAsset != null)
					{
						StringReader reader = new StringReader(textAsset.text);

						// Peek:次の文字数を取得
						while (reader.Peek() > -1)
						{
							// Each line is one question: number, text, voice text, voice file,
							// choice count and correct id, followed by the incorrect ids.
							Question question = new Question();

							var line = reader.ReadLine();
							string[] splitStr = { "\",\"" };
							string[] splitString = line.Split(splitStr, StringSplitOptions.None);
							Debug.Log("splitString " + splitString.Length);
							// The first line with fewer than seven fields ends reading without an
							// error, so any lines after it are ignored.
							if (splitString.Length < 7)
							{
								//最後まで来たら終了
								break;
							}
							// Trimming the trailing quotes from the last field and the opening
							// quote from the first lets the numeric fields at either end parse.
							splitString[splitString.Length - 1] = splitString[splitString.Length - 1].TrimEnd('"');

							int cnt = 0;
							if (splitString[0].Length > 1)
							{
								splitString[0] = splitString[0].Substring(1);
							}
							Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);

							// A parse failure sets isError but the row is still read to its end;
							// the check after the incorrect-id loop then stops the loop before the
							// row is added.
							if (Int32.TryParse(splitString[cnt], out question.IsNo))
							{
								Debug.Log("問題番号の取得に成功");
							}
							else
							{
								isError = true;
								errorMessage = "問題番号の取得に失敗しました";
								Debug.Log(errorMessage);
							}

							++cnt;
							Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
							question.isString = splitString[cnt];
							++cnt;
							Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
							question.isVoiceText = splitString[cnt];
							++cnt;
							Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
							question.isVoiceFile = splitString[cnt];
							++cnt;
							Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
							if (Int32.TryParse(splitString[cnt], out question.isSelect))
							{
								Debug.Log("選択肢数の取得に成功");
							}
							else
							{
								isError = true;
								errorMessage = "選択肢数の取得に失敗しました";
								Debug.Log(errorMessage);
							}

							++cnt;
							Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
							if (Int32.TryParse(splitString[cnt], out question.isCorrect))
							{
								Debug.Log("正解ID の取得に成功");
							}
							else
							{
								isError = true;
								errorMessage = "正解ID の取得に失敗しました";
								Debug.Log(errorMessage);
							}

							++cnt;
							Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
							// Reads at most 26 incorrect IDs, stopping at the first empty or
							// non-numeric field; a row ending before 26 fields stops at its last
							// field.
							for (int i = cnt + 26; cnt < i && cnt < splitString.Length; ++cnt)
							{

								Debug.Log(" splitString[cnt] : " + splitString[cnt]);
								if (String.IsNullOrEmpty(splitString[cnt]))
								{
									Debug.Log(" splitString[cnt] NULL: " + splitString[cnt]);
									break;
								}
								int result = 0;
								if (!Int32.TryParse(splitString[cnt], out result))
								{
									break;
								}

								question.isIncorrect.Add(result);
							}

							++cnt;
							// A question needs at least isSelect - 1 incorrect ids; for example,
							// isSelect 5 needs four. A row with fewer is an error that ends
							// reading.
							if (question.isSelect > (question.isIncorrect.Count + 1))
							{
								isError = true;
							}

							// The row is added only when neither this check nor any earlier parse
							// in it failed.
							if (isError)
							{
								break;
							}

							QuestionList.Add(question);
						}
					}
					else
					{
						isError = true;
					}
				}
				catch
				{
					Debug.Log(" Try 1 NULL: ");
					// Any exception in this stage sets isError without touching errorMessage.
					isError = true;
				}
			}

			if (!isError)
			{
				// ChkPara runs only on fully loaded data, and its result replaces isError.
				isError = ChkPara();
			}


			// Every failure path writes the loaded data to the log through ExceptionOccurred
			// before returning false.
			if (isError)
			{
				Debug.Log("ErrorChk");
				ExceptionOccurred();
				return false;
			}

			// Loading zero questions also counts as failure, for example when the first question
			// line has fewer than seven fields.
			if (QuestionList.Count == 0)
			{
				Debug.Log("isQuestions.Count");
				ExceptionOccurred();
				return false;
			}

			return true;
		}

		/// <summary>
		/// Writes the parameters, every word and every question with its incorrect ids to the log;
		/// it changes no state.
		/// </summary>
		private void ExceptionOccurred()
		{
			Debug.Log("isParameter : " + isParameter.isBasePoint + ":" + isParameter.isBaseTime + ":" + isParameter.isBaseTime2 + isParameter.isBonusPoint + ":" + isParameter.isBonusPoint);

			foreach (var tempWord in isWordInfos)
			{
				Debug.Log("W " + tempWord.Value.isId + ": " + tempWord.Value.isString + ":" + tempWord.Value.isVoiceTextFileString + ":" + tempWord.Value.isVoiceTextString);
			}

			Debug.Log("QuestionParameter : " + isQuestionParameter.isPercent + ":" + isQuestionParameter.isTime);

			for (int i = 0; i < QuestionList.Count; i++)
			{

				Debug.Log("Q " + QuestionList[i].IsNo + ";" + QuestionList[i].isCorrect + ":" + QuestionList[i].isSelect + ":" + QuestionList[i].isSelect + ":" + QuestionList[i].isString + ":" + QuestionList[i].isVoiceFile + ";" + QuestionList[i].isVoiceText);
				{
					string debugStr = "In ";
					for (int j = 0; j < QuestionList[i].isIncorrect.Count; j++)
					{
						debugStr = debugStr + QuestionList[i].isIncorrect[j] + ":";
					}

					Debug.Log(debugStr);
				}
			}
		}

		/// <summary>
		/// Writes the same dump as ExceptionOccurred, then returns true at the first question whose
		/// isSelect exceeds QUESTION_COUNT or isIncorrect.Count + 1. Only the first of these cases
		/// sets errorMessage.
		/// </summary>
		private bool ChkPara()
		{
			bool isError = false;

			Debug.Log("ChkPara");
			Debug.Log("isParameter : " + isParameter.isBasePoint + ":" + isParameter.isBaseTime + ":" + isParameter.isBaseTime2 + isParameter.isBonusPoint + ":" + isParameter.isBonusPoint);

			foreach (var tempWord in isWordInfos)
			{
				Debug.Log("W " + tempWord.Value.isId + ": " + tempWord.Value.isString + ":" + tempWord.Value.isVoiceTextFileString + ":" + tempWord.Value.isVoiceTextString);
			}

			Debug.Log("QuestionParameter : " + isQuestionParameter.isPercent + ":" + isQuestionParameter.isTime);

			for (int i = 0; i < QuestionList.Count; i++)
			{

				Debug.Log("Q " + QuestionList[i].IsNo + ";" + QuestionList[i].isCorrect + ":" + QuestionList[i].isSelect + ":" + QuestionList[i].isSelect + ":" + QuestionList[i].isString + ":" + QuestionList[i].isVoiceFile + ";" + QuestionList[i].isVoiceText);
				{
					string debugStr = "In ";
					for (int j = 0; j < QuestionList[i].isIncorrect.Count; j++)
					{
						debugStr = debugStr + QuestionList[i].isIncorrect[j] + ":";
					}

					Debug.Log(debugStr);
				}
			}

			for (int i = 0; i < QuestionList.Count; i++)
			{
				if (QuestionList[i].isSelect > QUESTION_COUNT)
				{
					//問題数エラー
					errorMessage = "問題数が " + QUESTION_COUNT + " より大きいです";
					Debug.Log(errorMessage);
					Debug.Log("ChkPara 1" + QuestionList[i].isSelect);
					isError = true;
					break;
				}

				if (QuestionList[i].isSelect > (QuestionList[i].isIncorrect.Count + 1))
				{
					//問題数エラー
					Debug.Log("ChkPara 2" + QuestionList[i].isIncorrect.Count + 1);
					isError = true;
					break;
				}

				if (isError)
				{
					break;
				}
			}

			return isError;
		}

		/// <summary>
		/// Returns true (an error) when inId has no word, or when the word's text is too long for
		/// the choice count len. Once len exceeds CHOICE_COUNT the limit is TEXT_COUNT_LIMIT_1
		/// characters, otherwise TEXT_COUNT_LIMIT_2. For example, len 6 with a 12-character word
		/// fails, while len 5 allows up to 20. A missing id leaves errorMessage unchanged.
		/// </summary>
		private bool ChkIds(int inId, int len)
		{
			Debug.Log("パラメータIDチェック開始");

			bool isError = false;

			if (isWordInfos.ContainsKey(inId))
			{

				if (len > CHOICE_COUNT)
				{
					if (isWordInfos[inId].isString.Length > TEXT_COUNT_LIMIT_1)
					{
						isError = true;
						errorMessage = "文字数が " + TEXT_COUNT_LIMIT_1 + " より大きいデータがあります";
						Debug.Log(errorMessage + ", [" + inId + "] " + isWordInfos[inId].isString);
					}

				}
				else if (isWordInfos[inId].isString.Length > TEXT_COUNT_LIMIT_2)
				{
					isError = true;
					errorMessage = "文字数が " + TEXT_COUNT_LIMIT_2 + " より大きいデータがあります";
					Debug.Log(errorMessage + ", [" + inId + "] " + isWordInfos[inId].isString);
				}

			}
			else
			{
				isError = true;
			}

			return isError;
		}

        /// <summary>
        /// Coroutine that yields VoiceManager.PlayVoice with the question's voice text. The
        /// callback given to it runs PlayMp3Sound and passes that outcome to result. The clip name
        /// is isVoiceFile when it is set; otherwise it is built from the question number, so IsNo 3
        /// gives "q_3_w_0".
        /// </summary>
        public IEnumerator PlayQuestionVoice(Question question, AudioSource audioSource, Action<bool> result)
        {
            Debug.Log("LDataManager: 指定なし「" + question.isVoiceText + "」で音声作成");

            string fileName = "";
            if (!String.IsNullOrEmpty(question.isVoiceFile))
            {
                fileName = question.isVoiceFile;
            }
            else
            {
                fileName = "q_" + question.IsNo + "_w_0";
            }

            yield return VoiceManager.PlayVoice(PlayData.Instance.GetSampleVoiceActor(), question.isVoiceText, audioSource, null, () =>
            {
                result.Invoke(PlayMp3Sound(audioSource, fileName));
            });
        }

        /// <summary>
        /// Looks up fileName in the organization or general clip source for the current game id.
        /// When found, the clip is played once at PlayData's voice volume and the method returns
        /// true; otherwise it returns false. In both cases the name and the outcome go to
        /// VoiceManager.SetDebugValue.
        /// </summary>
        private bool PlayMp3Sound(AudioSource audioSource, string fileName)
        {
            bool isResult;

            AudioClip recivedClip = null;
            if (PlayData.Instance.isOrganization)
            {
                recivedClip = DataManager.Instance.GetLightningAudioClip(fileName, PlayData.Instance.PlayGameInfo.smallItem.id);
                Debug.Log("LDataManager: 指定あり: 団体");
            }
            else
            {
                recivedClip = DataManager.Instance.GetLightningAudioClipNomal(fileName, PlayData.Instance.PlayGameInfo.smallItem.id);
                Debug.Log("LDataManager: 指定あり: 一般");
            }

            if (recivedClip != null)
            {
                audioSource.volume = PlayData.Instance.VolumeVoice;
                audioSource.PlayOneShot(recivedClip, 1.0f);
                Debug.Log("LDataManager: 音声データあり: " + recivedClip.name);
                isResult = true;
            }
            else
            {
                Debug.Log("LDataManager: 音声ファイルのAssetBundleがない");
                isResult = false;

                // debug用 オーディオファイルが無い場合重要なのでメッセージ
                Debug.Log("音声ファイル「" + fileName + "」が見つかりませんでした");
            }

            VoiceManager.SetDebugValue(fileName, isResult);
            return isResult;
        }

        /// <summary>
        /// Returns the word text for inId, or an empty string when that id was not loaded.
        /// </summary>
        public string GetCarutaText(int inId)
		{
			string result = "";
			if (isWordInfos.ContainsKey(inId))
			{
				result = isWordInfos[inId].isString;
			}

			return result;
		}
	}


}
