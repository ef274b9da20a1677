/*
 * Loads a game's settings and question data from four text assets and provides voice playback and
 * word lookup for the questions. Init reads, in order, a comma-separated scoring row, a table of
 * words, a row of per-question settings and a list of questions. Each stage runs only if every
 * earlier stage succeeded, since one shared error flag gates them all. Organization play uses
 * separate asset getters and keeps the raw points, while general play scales them by the player's
 * level. After loading, ChkPara validates the questions; on failure the loaded state is logged and
 * Init returns false.
 */
using System.Collections;
using System.Collections.Generic;
using Project.Common;
using UnityEngine;

namespace Project.LightningGame
{
    //読み込んだテキストを格納させるクラス
    public class Parameter
    {
        /// <summary>
        /// Taken from the first field of the scoring row. In general play Init replaces it with the
        /// level-scaled value, rounded to the nearest integer.
        /// </summary>
        public int isBasePoint; // 基礎点数（正解出題数倍率適用後）
        /// <summary>
        /// Read as an absolute score, then Init turns it into its difference from the base point;
        /// general play also scales that difference by the level correction.
        /// </summary>
        public int isBonusPoint; // ボーナス点数（正解出題数倍率適用後）
        public int isBonusPoint2; // ボーナス点数_2（正解出題数倍率適用後）
        /// <summary>
        /// Parsed from the fourth field of the scoring row; Init never rescales either time value.
        /// </summary>
        public float isBaseTime; // ボーナス時間
        public float isBaseTime2; // ボーナス時間_2
        /// <summary>
        /// Stays 1.0 in organization play; general play sets it to the level multiplier times 0.01,
        /// with the multiplier raised to at least 100 first.
        /// </summary>
        public float isLevalData = 1.0f; // レベル補正値
        /// <summary>
        /// Keeps 200 in organization play; general play replaces it with 200 times the level
        /// correction, rounded.
        /// </summary>
        public int isComboBase = 200; // コンボボーナス（レベル補正適用後）
    }
    //読み込んだテキストを格納させるクラス
    public class WordInfo
    {
        /// <summary>
        /// Key of isWordInfos, parsed from the first quoted field after its opening quote is
        /// stripped.
        /// </summary>
        public int isId;
        /// <summary>
        /// Must be non-empty and must differ from the text of every word already accepted, or Init
        /// fails.
        /// </summary>
        public string isString = "";
        public string isVoiceTextString = "";
        public string isVoiceTextFileString = "";
    }

    /// <summary>
    /// Settings taken from the single row of the per-question settings asset.
    /// </summary>
    public class QuestionParameter
    {
        /// <summary>
        /// Parsed as a float from the first field of the settings row.
        /// </summary>
        public float isTime; //制限時間
        /// <summary>
        /// Must lie between 0 and 100 inclusive, or Init fails with a range message.
        /// </summary>
        public float isPercent; //ノルマ
        /// <summary>
        /// Defaults to 1, but Init sets it to 0 when the field is empty or not an integer. Any
        /// nonzero value is logged as enabled.
        /// </summary>
        public int isQuestionShuffle = 1; //出題順をシャッフルするかのデータ
        /// <summary>
        /// Defaults to 1, but Init sets it to 0 when the row has no fourth field or that field does
        /// not parse.
        /// </summary>
        public int isPictureMode = 1; //瞬間タッチの印になる絵のモード
    }
        
    /// <summary>
    /// One row of the question list. Its field order is number, text, voice text, voice file,
    /// choice count, correct ID, then incorrect IDs.
    /// </summary>
    public class Question
    {
        /// <summary>
        /// Also used to build the fallback voice file name q_&lt;IsNo&gt;_w_0 when isVoiceFile is
        /// empty.
        /// </summary>
        public int IsNo;
        /// <summary>
        /// Number of choices. Loading rejects values larger than the incorrect-ID count plus one,
        /// and ChkPara also rejects values above 10.
        /// </summary>
        public int isSelect;
        public int isCorrect;
        public string isString = "";
        public string isVoiceText = "";
        public string isVoiceFile = "";
        /// <summary>
        /// Filled with at most 26 IDs, read in file order until the first empty or non-numeric
        /// field.
        /// </summary>
        public List<int> isIncorrect = new List<int>();
    }

    /// <summary>
    /// Unity component whose public containers are filled by Init and then read by game code
    /// through GetCarutaText and PlayQuestionVoice.
    /// </summary>
    public class LightningDataManager : MonoBehaviour
    {
        /// <summary>
        /// Upper bound that ChkPara applies to every question's isSelect.
        /// </summary>
        private const int QUESTION_COUNT = 10;
        /// <summary>
        /// Threshold in ChkIds: with more choices than this, the tighter text length limit applies.
        /// </summary>
        private const int CHOICE_COUNT = 5;
        private const int TEXT_COUNT_LIMIT_1 = 10;
        private const int TEXT_COUNT_LIMIT_2 = 20;
        /// <summary>
        /// A level multiplier below this is raised to it, so the level correction is never below
        /// 1.0.
        /// </summary>
        private const int LEVEL_LIMIT = 100;
        private const float LEVEL_LIMIT_RATE = 0.01f;
        private const int CLEAR_PERCENT_LIMIT_MAX = 100;
        private const int CLEAR_PERCENT_LIMIT_MIN = 0;
        private const int TOUCH_PARA_CNT = 3;//csvの行

        /// <summary>
        /// Filled from the scoring asset; in organization play the bonus points end up as
        /// differences from the base point.
        /// </summary>
        public Parameter isParameter = new Parameter();
        /// <summary>
        /// Keyed by word ID. Only the first row for each ID is kept; later rows with the same ID
        /// are skipped without error.
        /// </summary>
        public Dictionary<int, WordInfo> isWordInfos = new Dictionary<int, WordInfo>();
        public QuestionParameter isQuestionParameter = new QuestionParameter();
        /// <summary>
        /// Questions in file order. Rows read before a failing row stay here even when Init returns
        /// false.
        /// </summary>
        public List<Question> isQuestions = new List<Question>();

        /// <summary>
        /// Overwritten by each failure that sets a message, so it holds the last one. It stays
        /// unchanged for exceptions and for null assets in the first two stages.
        /// </summary>
        public string errorMessage = "Error";

        /// <summary>
        /// Returns true only when all four assets load without error, ChkPara passes and at least
        /// one question was read. It appends to isWordInfos and isQuestions without clearing them
        /// first.
        /// </summary>
        public bool Init()
        {
            // Shared by all four stages; once it is set, every later stage is skipped and the
            // method ends in the failure path.
            bool errChk = false;
            // Selects the asset bundle for the current item ID before any of the getters below
            // read from it.
            DataManager.Instance.SetLightningGameAssetBundle(PlayData.Instance.PlayGameInfo.smallItem.id);
            //number-parameter.csvの読み込み
            try
            {
                TextAsset textAssetPara = null; // TextAseetの宣言
                // Organization play uses the ORG getters here and in each of the later stages.
                if (PlayData.Instance.isOrganization)
                {
                    textAssetPara = DataManager.Instance.GetLightningGameParameterORG(PlayData.Instance.PlayGameInfo.smallItem.id); //アセットをロード
                    Debug.Log("textAsset Para : " + textAssetPara.text);
                }
                else
                {    
                    textAssetPara = DataManager.Instance.GetLightningGameParameter(PlayData.Instance.PlayGameInfo.smallItem.id); //アセットをロード
                    Debug.Log("textAsset Para : " + textAssetPara.text);
                }
                if (textAssetPara != null)
                {
                    // Only the first line is read, because the scoring asset is a single
                    // comma-separated row.
                    System.IO.StringReader reader = new System.IO.StringReader(textAssetPara.text);
                    if (reader.Peek() > -1)//一行目
                    {
                        string line = reader.ReadLine();
                        string[] splitString = line.Split(new string[] { "," }, System.StringSplitOptions.None);
                        Debug.Log("splitString " + splitString.Length);
                        // With fewer than five fields nothing is parsed and no error is raised, so
                        // the fields keep their zero defaults and the level adjustment below still
                        // runs on them.
                        if (splitString.Length >= 5)
                        {
                            // A failed parse sets the error flag but parsing continues, so
                            // errorMessage ends up naming the last field that failed.
                            int c = 0;
                            

                            Debug.Log("splitString c " + c + ":" + splitString[c]);
                            if (int.TryParse(splitString[c], out isParameter.isBasePoint) == true)
                            {
                                Debug.Log("基礎得点の取得に成功");
                            }
                            else
                            {
                                errChk = true;
                                errorMessage = "基礎点数の取得に失敗しました";
                                Debug.Log(errorMessage);
                            }
                            c++;
                            Debug.Log("splitString c " + c + ":" + splitString[c]);
                            if (int.TryParse(splitString[c], out isParameter.isBonusPoint) == true)
                            {
                                Debug.Log("ボーナス点数の取得に成功");
                            }
                            else
                            {
                                errChk = true;
                                errorMessage = "ボーナス点数の取得に失敗しました";
                                Debug.Log(errorMessage);
                            }
                            c++;
                            Debug.Log("splitString c " + c + ":" + splitString[c]);
                            if (int.TryParse(splitString[c], out isParameter.isBonusPoint2) == true)
                            {
                                Debug.Log("ボーナス点数_2 の取得に成功");
                            }
                            else
                            {
                                errChk = true;
                                errorMessage = "ボーナス点数_2 の取得に失敗しました";
                                Debug.Log(errorMessage);
                            }
                            c++;
                            Debug.Log("splitString c " + c + ":" + splitString[c]);
                            if (float.TryParse(splitString[c], out isParameter.isBaseTime) == true)
                            {
                                Debug.Log("ボーナス時間の取得に成功");
                            }
                            else
                            {
                                errChk = true;
                                errorMessage = "ボーナス時間の取得に失敗しました";
                                Debug.Log(errorMessage);
                            }
                            c++;
                            Debug.Log("splitString c " + c + ":" + splitString[c]);
                            if (float.TryParse(splitString[c], out isParameter.isBaseTime2) == true)
                            {
                                Debug.Log("ボーナス時間_2 の取得に成功");
                            }
                            else
                            {
                                errChk = true;
                                errorMessage = "ボーナス時間_2 の取得に失敗しました";
                                Debug.Log(errorMessage);
                            }
                            c++;
                        }
                    }
                    //レベル補正
                    if (PlayData.Instance.isOrganization)
                    {
                        //団体
                        Debug.Log("団体Before: " +
                            "基礎点数: " + isParameter.isBasePoint +
                            ", ボーナス点1: " + isParameter.isBonusPoint +
                            ", ボーナス点2: " + isParameter.isBonusPoint2
                        );
                        // Organization play only converts both bonuses into differences from the
                        // base point. For example, base 100 and bonus 150 give a bonus of 50, and
                        // nothing is scaled.
                        int tempPoint = isParameter.isBasePoint;
                        
                        isParameter.isBonusPoint = isParameter.isBonusPoint - tempPoint;//差分に変更
                        isParameter.isBonusPoint2 = isParameter.isBonusPoint2 - tempPoint;//差分に変更
                        Debug.Log("団体After: " +
                            "基礎点数: " + isParameter.isBasePoint +
                            ", ボーナス点1: " + isParameter.isBonusPoint +
                            ", ボーナス点2: " + isParameter.isBonusPoint2
                        );
                    }
                    else
                    {
                        //一般
                        int tempPoint = isParameter.isBasePoint;
                        // The level multiplier is truncated to an integer before the lower-limit
                        // check.
                        int tempLevelMagnification = (int)PlayData.Instance.MiniGameStart.levelMagnification;
                        Debug.Log("レベル倍率: " + tempLevelMagnification +
                            ", レベル上限: " + LEVEL_LIMIT +
                            ", レベル補正: " + isParameter.isLevalData
                        );
                        Debug.Log("一般Before: " +
                            "基礎点数: " + isParameter.isBasePoint +
                            ", ボーナス点1: " + isParameter.isBonusPoint +
                            ", ボーナス点2: " + isParameter.isBonusPoint2 +
                            ", コンボ: " + isParameter.isComboBase
                        );
                        //<情報>レベル100以下の場合は100で計算する
                        if (tempLevelMagnification < LEVEL_LIMIT)
                        {
                            // For example, a multiplier of 80 becomes 100, giving a correction of
                            // 1.0; a multiplier of 150 is kept and gives 1.5.
                            tempLevelMagnification = LEVEL_LIMIT;
                        }
                        // Multiplies by 0.01, so a multiplier of 100 becomes 1.0 and 150 becomes
                        // 1.5.
                        isParameter.isLevalData = tempLevelMagnification * (LEVEL_LIMIT_RATE);
                        
                        //基礎点数
                        isParameter.isBasePoint = (int)((float)(isParameter.isBasePoint * isParameter.isLevalData) + 0.5f);
                        //ボーナス点1
                        int tempBonusPoint = isParameter.isBonusPoint - tempPoint;//差分を取る
                        // Each value is scaled and then rounded by adding 0.5 and truncating. For
                        // example, with base 100, bonus 150 and correction 1.5, the base becomes
                        // 150 and the bonus difference of 50 becomes 75.
                        isParameter.isBonusPoint = (int)((float)(tempBonusPoint * isParameter.isLevalData) + 0.5f);
                        //ボーナス点2
                        int tempBonusPoint2 = isParameter.isBonusPoint2 - tempPoint;//差分を取る
                        // Uses the same difference-then-scale rule as the first bonus, measured
                        // against the unscaled base point saved in tempPoint.
                        isParameter.isBonusPoint2 = (int)((float)(tempBonusPoint2 * isParameter.isLevalData) + 0.5f);
                        //コンボボーナス
                        isParameter.isComboBase = (int)((float)(200 * isParameter.isLevalData) + 0.5f);
                        
                        Debug.Log("レベル補正: " + (isParameter.isLevalData) +
                            ", 基礎点数: " + isParameter.isBasePoint +
                            ", ボーナス点1: " + isParameter.isBonusPoint +
                            ", ボーナス点2: " + isParameter.isBonusPoint2  +
                            ", コンボボーナス: " + isParameter.isComboBase
                        );
                    }
                }
                else
                {
                    // A null asset sets the error without changing errorMessage.
                    errChk = true;
                }
            }
            catch
            {
                // Any exception in this stage also sets the error and leaves errorMessage
                // unchanged.
                errChk = true;
            }
            if (errChk)
            {
                Debug.Log("読込エラー: " + errChk);
            }
            else
            {
                //number-word.csvの読み込み
                try
                {
                    TextAsset textAssetWord = null; // TextAseetの宣言
                    if (PlayData.Instance.isOrganization)
                    {
                        textAssetWord = DataManager.Instance.GetLightningGameWordInfosORG(PlayData.Instance.PlayGameInfo.smallItem.id); //アセットをロード
                        Debug.Log("textAsset Word : " + textAssetWord.text);
                    }
                    else
                    {    
                        textAssetWord = DataManager.Instance.GetLightningGameWordInfos(PlayData.Instance.PlayGameInfo.smallItem.id); //アセットをロード
                        Debug.Log("textAsset Word : " + textAssetWord.text);
                    }

                    if (textAssetWord != null)
                    {
                        // Maps each accepted word text to its ID, so the same text cannot appear
                        // under two different IDs.
                        Dictionary<string, int> dummyCheck = new Dictionary<string, int>();
                        System.IO.StringReader reader = new System.IO.StringReader(textAssetWord.text);
                        while (reader.Peek() > -1)
                        {
                            
                            WordInfo info = new WordInfo();
                            string line = reader.ReadLine();
                            // Fields are split on quote-comma-quote, so each row is expected as
                            // quoted values. The opening quote of the first field is removed
                            // below.
                            string[] splitString = line.Split(new string[] { "\",\"" }, System.StringSplitOptions.None);
                            Debug.Log("splitString " + splitString.Length);
                            // A row with fewer than four fields leaves info at its defaults, ID 0
                            // and empty text, and that info still reaches the ID and text checks
                            // below.
                            if (splitString.Length >= 4)
                            {
                                int c = 0;
                                Debug.Log("splitString c " + c + ":" + splitString[c]);

                                // Removes the opening quote; a field of one character is left as
                                // it is.
                                if (splitString[0].Length > 1)
                                {
                                    splitString[0] = splitString[0].Substring(1);
                                }

                                if (int.TryParse(splitString[c], out info.isId) == true)
                                {
                                    Debug.Log("ID の取得に成功");
                                }
                                else
                                {
                                    errChk = true;
                                    errorMessage = "ID の取得に失敗しました";
                                    Debug.Log(errorMessage);
                                }
                                c++;
                                Debug.Log("splitString c " + c + ":" + splitString[c]);
                                // Empty word text is an error and leaves isString at its default.
                                if (string.IsNullOrEmpty(splitString[c]))
                                {
                                    errChk = true;
                                    errorMessage = "文字列が空です";
                                    Debug.Log(errorMessage);
                                }
                                else
                                {
                                    info.isString = splitString[c];
                                }
                                c++;
                                Debug.Log("splitString c " + c + ":" + splitString[c]);
                                info.isVoiceTextString = splitString[c];
                                c++;
                                Debug.Log("splitString c " + c + ":" + splitString[c]);
                                info.isVoiceTextFileString = splitString[c];
                                c++;
                            }
                            //ここに来たらループを抜ける
                            if (errChk == true)
                            {
                                // Stops at the first bad row; the flag also keeps the two question
                                // stages from running.
                                Debug.Log("エラーが発生したので終了" + errChk);
                                break;
                            }

                            // A repeated ID is skipped silently and the first row for that ID is
                            // kept.
                            if (isWordInfos.ContainsKey(info.isId) == false)
                            {
                                // The same text under a new ID is an error and ends the word
                                // stage.
                                if (dummyCheck.ContainsKey(info.isString) == true)
                                {
                                    errorMessage = "同じ文字列が存在します";
                                    Debug.Log(errorMessage);
                                    errChk = true;
                                    break;
                                }
                                dummyCheck.Add(info.isString, info.isId);
                                isWordInfos.Add(info.isId, info);
                            }
                        }
                    }
                    else
                    {
                        // A null word asset fails the stage without setting a message.
                        errChk = true;
                    }
                }
                catch
                {
                    errChk = true;
                }
            }

            if (errChk)
            {
                Debug.Log("問題パラメータにエラー");
            }
            else
            {
                //number-question.csvの読み込み
                try
                {
                    TextAsset textAsset = null; // TextAseetの宣言
                    if (PlayData.Instance.isOrganization)
                    {
                        textAsset = DataManager.Instance.GetLightningGameQuestionParameterORG(PlayData.Instance.PlayGameInfo.smallItem.id); //アセットをロード
                        Debug.Log("textAsset : " + textAsset.text);
                    }
                    else
                    {    
                        textAsset = DataManager.Instance.GetLightningGameQuestionParameter(PlayData.Instance.PlayGameInfo.smallItem.id); //アセットをロード
                        Debug.Log("textAsset : " + textAsset.text);
                    }
                    if (textAsset != null)
                    {
                        // Only the first line is read; the settings asset holds one row.
                        System.IO.StringReader reader = new System.IO.StringReader(textAsset.text);
                        if (reader.Peek() > -1)//一行目
                        {
                            string line = reader.ReadLine();
                            // Uses the same quote-comma-quote split as the word table.
                            string[] splitString = line.Split(new string[] { "\",\"" }, System.StringSplitOptions.None);
                            Debug.Log("splitString line シャッフル: " + line);
                            Debug.Log("splitString " + splitString.Length);
                            // Fewer than three fields fails with the missing-data message, and
                            // nothing is parsed.
                            if (splitString.Length >= 3)
                            {
                                int c = 0;
                                Debug.Log("splitString c " + c + ":" + splitString[c]);

                                if (splitString[0].Length > 1)
                                {
                                    splitString[0] = splitString[0].Substring(1);
                                }

                                // Removes the closing quote from whichever field is last. In a
                                // three-field row that is the shuffle flag; in a four-field row it
                                // is the picture mode.
                                splitString[splitString.Length - 1] = splitString[splitString.Length - 1].TrimEnd('"');

                                if (float.TryParse(splitString[c], out isQuestionParameter.isTime) == true)
                                {
                                    Debug.Log("単体制限時間の取得に成功");
                                }
                                else
                                {
                                    errChk = true;
                                    errorMessage = "単体制限時間の取得に失敗しました";
                                    Debug.Log(errorMessage);
                                }
                                c++;
                                Debug.Log("splitString c " + c + ":" + splitString[c]);
                                // The value is parsed first and then checked against the range 0
                                // to 100. For example, 80 passes, while -1 or 120 fails with a
                                // range message.
                                if (float.TryParse(splitString[c], out isQuestionParameter.isPercent) == true)
                                {
                                    if(isQuestionParameter.isPercent < CLEAR_PERCENT_LIMIT_MIN)
                                    {
                                        errChk = true;
                                        errorMessage = "ノルマ値が " + CLEAR_PERCENT_LIMIT_MIN + " より小さいです: " + isQuestionParameter.isPercent;
                                        Debug.Log(errorMessage);
                                    }
                                    else if (isQuestionParameter.isPercent > CLEAR_PERCENT_LIMIT_MAX)
                                    {
                                        errChk = true;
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
                                    errChk = true;
                                    errorMessage = "ノルマ値の取得に失敗しました";
                                    Debug.Log(errorMessage);
                                }
                                c++;

                                Debug.Log("splitString c: " + c + ": " + splitString[c] + ": " + "出題順シャッフルフラグ");
                                // Only a missing third field's text is treated as empty here; the
                                // row already has at least three fields.
                                if (string.IsNullOrEmpty(splitString[c]))
                                {
                                    // データ配列の 3番目にデータが存在しない場合は対応しない・・シャッフル無効として処理する
                                    isQuestionParameter.isQuestionShuffle = 0;
                                    Debug.Log("データ無し: シャッフル無効として処理: " + isQuestionParameter.isQuestionShuffle);
                                }
                                else if (int.TryParse(splitString[c], out isQuestionParameter.isQuestionShuffle) == true)
                                {
                                    Debug.Log("取得に成功: データシャッフル" + ((isQuestionParameter.isQuestionShuffle == 0) ? "無効" : "有効"));
                                }
                                else
                                {  // csv から値を取得できなかった場合
                                    // An unparseable shuffle value disables shuffling instead of
                                    // failing the load.
                                    isQuestionParameter.isQuestionShuffle = 0;
                                    Debug.Log("取得に失敗: シャッフル無効として処理: " + isQuestionParameter.isQuestionShuffle);
                                }

                                // 瞬間タッチ改
                                c++;
                                // A three-field row has no picture mode column, so mode 0 is used.
                                if(c >= splitString.Length)
                                {
                                    // データ配列の 4番目にデータが存在しない場合は非対応
                                    // ・・昔からのゲームなのでCSV が昔のまま。
                                    // 瞬間タッチ改でない場合(昔の瞬間タッチの場合)は、povot が中心になるようにする。
                                    isQuestionParameter.isPictureMode = 0 ; // 旧瞬間タッチにする。
                                    Debug.Log("データ無し: 瞬間タッチとして処理: " + isQuestionParameter.isPictureMode );
                                }
                                else {
                                    Debug.Log("splitString c: " + c + ": " + splitString[c] + ": " + "瞬間タッチ改フラグ");
                                    // A present but unparseable picture mode falls back to 0
                                    // instead of failing.
                                    if (int.TryParse(splitString[c], out isQuestionParameter.isPictureMode) == true)
                                    {
                                        Debug.Log("取得に成功: 瞬間タッチ改フラグ" + ((isQuestionParameter.isPictureMode == 0) ? "無効" : "有効"));
                                    }
                                    else
                                    {  // csv から値を取得できなかった場合
                                        isQuestionParameter.isPictureMode = 0; // 旧瞬間タッチにする。
                                        Debug.Log("取得に失敗: 瞬間タッチとして処理: " + isQuestionParameter.isPictureMode);
                                    }
                                }                                  
                            }
                            else
                            {
                                // This is the only failure in the settings stage with a message
                                // that points at the data file.
                                errChk = true;
                                errorMessage = "必要なデータが不足しています。";
                                Debug.Log(errorMessage + "lightning_touch_para.csv のデータを確認してください。");
                            }
                        }
                    }

                    else
                    {
                        // A null settings asset fails the stage and sets a message, unlike the
                        // first two stages.
                        errChk = true;
                        errorMessage = "TextAsset データが存在しません";
                        Debug.Log(errorMessage);
                    }
                }

                catch
                {
                    // Any exception here sets the error with errorMessage unchanged.
                    errChk = true;
                }
            }

            if (errChk == false)
            {
                try
                {
                    TextAsset textAsset = null; // TextAseetの宣言
                    if (PlayData.Instance.isOrganization)
                    {
                        textAsset = DataManager.Instance.GetLightningGameQuestionsORG(PlayData.Instance.PlayGameInfo.smallItem.id); //アセットをロード
                        Debug.Log("textAsset : " + textAsset.text);
                    }
                    else
                    {    
                        textAsset = DataManager.Instance.GetLightningGameQuestions(PlayData.Instance.PlayGameInfo.smallItem.id); //アセットをロード
                        Debug.Log("textAsset : " + textAsset.text);
                    }
                    if (textAsset != null)
                    {
                        System.IO.StringReader reader = new System.IO.StringReader(textAsset.text);
                        // Reads line by line until the text ends, or until a short or failing row
                        // stops it.
                        while (reader.Peek() > -1)
                        {
                            Question info = new Question();
                            string line = reader.ReadLine();
                            string[] splitString = line.Split(new string[] { "\",\"" }, System.StringSplitOptions.None);

                            Debug.Log("splitString " + splitString.Length);

                            // A line with fewer than seven fields ends the list without error, so
                            // a blank line stops reading and any rows after it are ignored.
                            if (splitString.Length < 7)
                            {
                                break;
                            }
                            // Removes the closing quote from the last field before any field is
                            // parsed.
                            splitString[splitString.Length - 1] = splitString[splitString.Length - 1].TrimEnd('"');
                            int cnt = 0;

                            // Removes the opening quote from the question number field.
                            if (splitString[0].Length > 1)
                            {
                                splitString[0] = splitString[0].Substring(1);
                            }

                            Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);

                            // A failed number, choice count or correct ID parse sets the error,
                            // but the row is still completed before the check at the end.
                            if (int.TryParse(splitString[cnt], out info.IsNo) == true)
                            {
                                Debug.Log("問題番号の取得に成功");
                            }
                            else
                            {
                                errChk = true;
                                errorMessage = "問題番号の取得に失敗しました";
                                Debug.Log(errorMessage);
                            }
                            cnt++;
                            Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
                            // Text and voice fields are stored exactly as split, with no further
                            // validation.
                            info.isString = splitString[cnt];
                            cnt++;
                            Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
                            info.isVoiceText = splitString[cnt];
                            cnt++;
                            Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
                            info.isVoiceFile = splitString[cnt];
                            cnt++;

                            Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
                            if (int.TryParse(splitString[cnt], out info.isSelect) == true)
                            {
                                Debug.Log("選択肢数の取得に成功");
                            }
                            else
                            {
                                errChk = true;
                                errorMessage = "選択肢数の取得に失敗しました";
                                Debug.Log(errorMessage);
                            }
                            cnt++;
                            Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);
                            if (int.TryParse(splitString[cnt], out info.isCorrect) == true)
                            {
                                Debug.Log("正解ID の取得に成功");
                            }
                            else
                            {
                                errChk = true;
                                errorMessage = "正解ID の取得に失敗しました";
                                Debug.Log(errorMessage);
                            }
                            cnt++;
                            Debug.Log("splitString c " + cnt + ":" + splitString[cnt]);

                            // At most 26 incorrect-choice IDs are read, starting after the correct
                            // ID. Reading stops at the first empty or non-numeric field, so any
                            // IDs after a gap are ignored. A row that is shorter than the 26-field
                            // window stops at its last field.
                            for (int n = cnt + 26; cnt < n && cnt < splitString.Length; cnt++)
                            {
                                Debug.Log(" splitString[cnt] : " + splitString[cnt]);
                                if (string.IsNullOrEmpty(splitString[cnt]) == true)
                                {
                                    Debug.Log(" splitString[cnt] NULL: " + splitString[cnt]);
                                    break;
                                }
                                int a = 0;
                                bool parseChk = int.TryParse(splitString[cnt], out a);
                                if (parseChk == false)
                                {
                                    // 不正解で数値以外になったら出力を中止
                                    break;
                                }
                                info.isIncorrect.Add(a);

                            }
                            cnt++;
                            // csv の対応出題数に対して足りなければ例外へ
                            if (info.isSelect > (info.isIncorrect.Count + 1))
                            {
                                // A question needs at least isSelect minus 1 incorrect IDs. For
                                // example, isSelect 5 with three IDs gives 5 > 4 and fails,
                                // without setting errorMessage.
                                errChk = true;
                            }
                            if (errChk == true)
                            {
                                // The first bad question ends the stage before it is added, but
                                // earlier questions remain in the list.
                                break;
                            }
                            // The question is added only after all of its fields and its
                            // incorrect-ID count have passed.
                            isQuestions.Add(info);
                        }
                    }
                    else
                    {
                        errChk = true;
                    }
                }
                catch
                {
                    // Any exception while reading questions sets the error with errorMessage
                    // unchanged.
                    Debug.Log(" Try 1 NULL: ");
                    errChk = true;
                }
            }

            if (errChk == false)
            {
                // Runs only when all four loads succeeded. ChkPara returns true on error, which is
                // the opposite of Init's own result.
                errChk = ChkPara();
            }

            if (errChk)
            {
                Debug.Log("ErrorChk");
                // Logs the data loaded so far before failing; the containers are not cleared.
                ExceptionOccurred();
                return (false);
            }

            // An empty question asset, or one whose first line has fewer than seven fields, yields
            // no questions and fails here.
            if (isQuestions.Count == 0)
            {
                // 問題がなければエラー
                Debug.Log("isQuestions.Count");
                ExceptionOccurred();
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// 例外発生時に読み込んだパラメータをログ出力する
        /// </summary>
        private void ExceptionOccurred()
        {
            // Only writes the loaded state to the log and does not change any data.
            Debug.Log(
                "isParameter : " +
                isParameter.isBasePoint + ":" +
                isParameter.isBaseTime + ":" +
                isParameter.isBaseTime2 +
                isParameter.isBonusPoint + ":" +
                isParameter.isBonusPoint
            );
            // Logs one line per loaded word: its ID, text, voice file name and voice text.
            foreach (KeyValuePair<int, WordInfo> item in isWordInfos)
            {
                Debug.Log(
                    "W " +
                    item.Value.isId + ": " +
                    item.Value.isString + ":" +
                    item.Value.isVoiceTextFileString + ":" +
                    item.Value.isVoiceTextString
                );
            }
            Debug.Log(
                "QuestionParameter : " +
                isQuestionParameter.isPercent + ":" + 
                isQuestionParameter.isTime
            );
            // For each question, logs the scalar fields on one line and the incorrect IDs on a
            // second line.
            for (int i = 0; i < isQuestions.Count; i++)
            {
                Debug.Log(
                    "Q " +
                    isQuestions[i].IsNo + ";" +
                    isQuestions[i].isCorrect + ":" +
                    isQuestions[i].isSelect + ":" +
                    isQuestions[i].isSelect + ":" +
                    isQuestions[i].isString + ":" +
                    isQuestions[i].isVoiceFile + ";" + 
                    isQuestions[i].isVoiceText
                );
                string tempString = "In ";
                for (int j = 0; j < isQuestions[i].isIncorrect.Count; j++)
                {
                    tempString += (isQuestions[i].isIncorrect[j] + ":");
                }
                Debug.Log(tempString);
            }
        }

        /// <summary>
        /// データチェック
        /// </summary>
        /// <returns></returns>
        private bool ChkPara()
        {
            // Returns true when any question fails a check, so a false result means the data is
            // valid.
            bool errChk = false;

            Debug.Log("ChkPara");

            // Logs the same data as ExceptionOccurred, so every validation run also writes the
            // loaded state to the log.
            Debug.Log(
                "isParameter : " +
                isParameter.isBasePoint + ":" +
                isParameter.isBaseTime + ":" +
                isParameter.isBaseTime2 +
                isParameter.isBonusPoint + ":" +
                isParameter.isBonusPoint
            );
            foreach (KeyValuePair<int, WordInfo> item in isWordInfos)
            {
                Debug.Log(
                    "W " +
                    item.Value.isId + ": " +
                    item.Value.isString + ":" +
                    item.Value.isVoiceTextFileString + ":" +
                    item.Value.isVoiceTextString
                );
            }
            Debug.Log(
                "QuestionParameter : " +
                isQuestionParameter.isPercent + ":" +
                isQuestionParameter.isTime 
            );
            for (int i = 0; i < isQuestions.Count; i++)
            {
                Debug.Log(
                    "Q " +
                    isQuestions[i].IsNo + ";" +
                    isQuestions[i].isCorrect + ":" +
                    isQuestions[i].isSelect + ":" +
                    isQuestions[i].isSelect + ":" +
                    isQuestions[i].isString + ":" +
                    isQuestions[i].isVoiceFile + ";" +
                    isQuestions[i].isVoiceText
                );
                string tempString = "In ";
                for (int j = 0; j < isQuestions[i].isIncorrect.Count; j++)
                {
                    tempString += (isQuestions[i].isIncorrect[j] + ":");
                }
                Debug.Log(tempString);
            }

            // Stops at the first failing question. Only the over-10 case sets errorMessage.
            for (int i = 0; i < isQuestions.Count; i++)
            {
                //数字
                if (isQuestions[i].isSelect > QUESTION_COUNT)
                {
                    errorMessage = "問題数が " + QUESTION_COUNT + " より大きいです";
                    Debug.Log(errorMessage);
                    Debug.Log("ChkPara 1" + isQuestions[i].isSelect.ToString());
                    errChk = true;
                    break;
                }
                
                // Repeats the choice-count check from loading, for example isSelect 4 with two
                // incorrect IDs gives 4 > 3.
                if (isQuestions[i].isSelect > isQuestions[i].isIncorrect.Count + 1)
                {
                    //ファイルにエラーあり
                    Debug.Log("ChkPara 2" + isQuestions[i].isIncorrect.Count.ToString() + 1.ToString());
                    errChk = true;
                    break;
                }
                if (errChk == true)
                {
                    break;
                }
            }
            return (errChk);
        }

        /// <summary>
        /// Returns true when inId is not in isWordInfos, or when its text is too long for the
        /// choice count len. With more than 5 choices the limit is 10 characters, otherwise it is
        /// 20. For example, len 6 with a 12-character word fails, while len 5 with the same word
        /// passes.
        /// </summary>
        private bool ChkIds(int inId, int len)
        {
            Debug.Log("パラメータIDチェック開始");
            bool errChk = false;
            if (isWordInfos.ContainsKey(inId) == true)
            {
                if (len > CHOICE_COUNT)
                {
                    if (isWordInfos[inId].isString.Length > TEXT_COUNT_LIMIT_1)
                    {
                        errChk = true;
                        errorMessage = "文字数が " + TEXT_COUNT_LIMIT_1 + " より大きいデータがあります";
                        Debug.Log(errorMessage + ", [" + inId + "] " + isWordInfos[inId].isString);
                    }
                }
                else
                {
                    if (isWordInfos[inId].isString.Length > TEXT_COUNT_LIMIT_2)
                    {
                        errChk = true;
                        errorMessage = "文字数が " + TEXT_COUNT_LIMIT_2 + " より大きいデータがあります";
                        Debug.Log(errorMessage + ", [" + inId + "] " + isWordInfos[inId].isString);
                    }
                }
            }
            else
            {
                errChk = true;
            }
            return (errChk);
        }

        

        /// <summary>
        /// Coroutine that yields VoiceManager.PlayVoice for the question's voice text and sample
        /// voice actor. It passes a callback that plays the file clip and reports through result
        /// whether a clip was found.
        /// </summary>
        public IEnumerator PlayQuestionVoice(Question question, AudioSource audioSource, System.Action<bool> result)
        {
            Debug.Log("LDataManager: Chromeプレイ: " + PlayData.IsChromeBook() + ", Android団体: " + PlayData.IsAndroidOrganization() + ", ファイル名: " + question.isVoiceFile + ", VoiceText: " + question.isVoiceText);
            string fileName = "";
            // The file name falls back to q_<IsNo>_w_0 when none is given; for example, question 3
            // gives q_3_w_0.
            if (!string.IsNullOrEmpty(question.isVoiceFile))
            {
                fileName = question.isVoiceFile;
            }
            else
            {
                fileName = "q_" + question.IsNo + "_w_0";
            }
            // The file name is chosen before this call, so the callback only has to look up and
            // play the clip.
            yield return VoiceManager.PlayVoice(PlayData.Instance.GetSampleVoiceActor(), question.isVoiceText, audioSource , null, () => 
            {
                //  mp3 再生
                result.Invoke( PlayMp3Sound(audioSource, fileName));
                return;
            });
        }

        /// <summary>
        /// Returns true when a clip is found in the bundle and played, and false when no clip is
        /// found.
        /// </summary>
        private bool PlayMp3Sound(AudioSource audioSource , string fileName)
        {
            bool isChk;
            AudioClip clip = null;

            // mp3再生用のコード 引数の fileName 取得とアセットバンドルの取得・デフォルトでは直接的には実行されない
            // ・・Voice.プロんこが再生された後に実行される。・・awake や・start 時には入らない
            if (PlayData.Instance.isOrganization)
            {

                // Organization and general play read clips through different getters, keyed by
                // file name and the current item ID.
                clip = DataManager.Instance.GetLightningAudioClip(fileName, PlayData.Instance.PlayGameInfo.smallItem.id);
                Debug.Log("LDataManager: 指定あり: 団体");
            }
            else
            {
                clip = DataManager.Instance.GetLightningAudioClipNomal(fileName, PlayData.Instance.PlayGameInfo.smallItem.id);
                Debug.Log("LDataManager: 指定あり: 一般");
            }

            if (clip != null)
            {
                // <01> 音源再生

                audioSource.volume = PlayData.Instance.VolumeVoice;
                // The source volume is set to the voice volume setting, and PlayOneShot uses a
                // scale of 1.0, so that setting alone sets the loudness.
                audioSource.PlayOneShot(clip, 1.0f);

                
                Debug.Log("LDataManager: 音声データあり: " + clip.name);
                isChk = true;
            }
            else
            {
                Debug.Log("LDataManager: 音声ファイルのAssetBundleがない");
                isChk = false;
            }
            // Records the file name and whether it played with VoiceManager, in both outcomes.
            VoiceManager.SetDebugValue(fileName, isChk);

            return isChk;
        }


        /// <summary>
        /// Returns the word text for an ID, or an empty string when the ID is not in isWordInfos.
        /// </summary>
        public string GetCarutaText(int inId)
        {
            string tempStr = "";
            if (isWordInfos.ContainsKey(inId) == true)
            {
                tempStr = isWordInfos[inId].isString;
            }
            return (tempStr);
        }
    }
}
