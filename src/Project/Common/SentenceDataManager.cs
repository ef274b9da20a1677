/*
 * Loads the sentence game data from CSV text assets through DataManager and keeps it in a scene
 * singleton taken from the uGuiCanvas object. GetImageIdList reads the image ID column.
 * GetSelectWordInfoList parses the whole word CSV into per-key word lists on the first miss.
 * GetQuestionInfoByLevel builds the question rows for one level, reading an organisation-specific
 * CSV in organisation play. A missing asset or an exception during parsing shows an error popup
 * whose callback returns to the Home scene.
 */
using System.Collections.Generic;
using UI = UnityEngine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using Zenject;
using ToolSystem.Gfx;
using ToolSystem.Gfx.Param;
using System.IO;

namespace Project.Common
{
    /// <summary>
    /// 画像の単語
    /// </summary>
    public class WordInfo
    {
        /// <summary>
        /// All three fields keep the raw CSV text; imageId and cluster are not turned into numbers.
        /// </summary>
        public string word = "";       //出力単語
        public string imageId = "";    //画像ID
        public string cluster = "";    //正解クラスタID
    }

    /// <summary>
    /// レベルごとの文章構成などのデータ情報
    /// </summary>
    public class QuestionByLevel
    {
        /// <summary>
        /// 提示する文章データ
        /// </summary>
        public struct SpecifiedBlock
        {
            public string word;         // 表示する単語
            /// <summary>
            /// Number before "#" in the paired column; 0 when it is not an integer.
            /// </summary>
            public int selectWordID;    // 単語選択肢ID
            /// <summary>
            /// True only when the paired column is split by "#" into two parts and the second is
            /// exactly "Fixed", as in "12#Fixed".
            /// </summary>
            public bool isLock;         // ロック中のパーツ？
        }

        /// <summary>
        /// 解答欄表示データ
        /// </summary>
        public struct AnswerBlock
        {
            public string word;         // 表示する単語
            public int selectWordID;    // 単語選択肢ID
            /// <summary>
            /// Number after ":" in an answer field; "apple#3:5" gives selectWordID 3 and correctID
            /// 5.
            /// </summary>
            public int correctID;       // 表示する文章データ配列のID
        }
        /// <summary>
        /// Taken from the second column when the first holds an ID of 20000000 or more, otherwise
        /// from the first.
        /// </summary>
        public int group;

        /// <summary>
        /// Stays 0 unless the first column is 20000000 or more.
        /// </summary>
        public int id;

        /// <summary>
        /// 出題文章(日本語)
        /// </summary>
        public string question = "";

        /// <summary>
        /// ヒント-回答時に提示するヒント文(日本語)
        /// </summary>
        public string comment = "";

        /// <summary>
        /// 解答欄+選択肢
        /// </summary>
        public List<SpecifiedBlock> specifiedList = new List<SpecifiedBlock>();

        /// <summary>
        /// 回答表示欄
        /// </summary>
        public List<AnswerBlock> answerList = new List<AnswerBlock>();
    }

    /// <summary>
    ///  写真授業のデータ管理スクリプト
    /// </summary>
    public class SentenceDataManager : MonoBehaviour
    {
        /// <summary>
        /// Null until the first read that finds the CSV.
        /// </summary>
        private List<string> m_imageIdList; //画像IDのリスト
        /// <summary>
        /// Filled for every key in the word CSV at once when a key is first missed.
        /// </summary>
        private Dictionary<int, List<WordInfo>> m_selectWordDict = new Dictionary<int, List<WordInfo>>(); // 画像IDによって表示する単語データ
        /// <summary>
        /// Holds only levels loaded outside organisation play.
        /// </summary>
        private Dictionary<int, List<QuestionByLevel>> m_questionByLevelDict = new Dictionary<int, List<QuestionByLevel>>(); // レベルによって出題する文章データ

        //唯一のこのクラスのインスタンスです。
        private static SentenceDataManager instance;

        /// <summary>
        /// 写真授業のデータ管理クラスのインスタンスを取得する
        /// </summary>
        public static SentenceDataManager Instance()
        {
            if (instance == null)
            {
                // Requires an active object named uGuiCanvas carrying this component; the result
                // is kept for every later call.
                instance = GameObject.Find("uGuiCanvas").GetComponent<SentenceDataManager>();
            }
            return instance;
        }

        /// <summary>
        /// 画像IDのバンドルデータを返す
        /// </summary>
        /// <returns>画像IDのバンドルデータ</returns>
        public List<string> GetImageIdList()
        {
            if (m_imageIdList == null)
            {
                try
                {
                    // 画像IDが入ったCSVデータ取得
                    TextAsset csv = DataManager.Instance.GetSentenceGameImageIdList();
                    if (csv != null)
                    {
                        List<string[]> csvData = new List<string[]>();
                        StringReader sr = new StringReader(csv.text);
                        string[] splitdata = { "," };
                        while (sr.Peek() > -1)
                        {
                            string line = sr.ReadLine();
                            string[] csvArray = line.Split(splitdata, System.StringSplitOptions.None);
                            csvData.Add(csvArray);
                        }
                        m_imageIdList = new List<string>();
                        for (int i = 0; i < csvData.Count; i++)
                        {
                            // Only the first column of each row is kept, as text; a blank line
                            // adds an empty string.
                            m_imageIdList.Add(csvData[i][0]);
                        }
                    }
                    else
                    {
                        ExceptionOccurred();
                    }
                }
                catch
                {
                    ExceptionOccurred();
                }
            }
            return m_imageIdList;
        }


        /// <summary>
        /// 指定した画像と紐づけられた単語データ
        /// </summary>
        /// <returns>単語データのリスト</returns>
        public List<WordInfo> GetSelectWordInfoList(int id)
        {
            List<WordInfo> list = null;
            // A key absent from the CSV is never cached, so each request for it parses the whole
            // CSV again and returns null with no popup.
            if(m_selectWordDict.TryGetValue(id,out list))
            {
                return list;
            }

            try
            {
                // 単語アソートCSVデータ取得
                TextAsset csv = DataManager.Instance.GetSentenceGameSelectWord();
                if (csv != null)
                {
                    List<string[]> csvData = new List<string[]>();
                    StringReader sr = new StringReader(csv.text);
                    string[] splitdata = { "," };
                    while (sr.Peek() > -1)
                    {
                        string line = sr.ReadLine();
                        string[] csvArray = line.Split(splitdata, System.StringSplitOptions.None);
                        csvData.Add(csvArray);
                    }

                    for (int i = 0; i < csvData.Count; i++)
                    {
                        List<WordInfo> wordInfo = new List<WordInfo>();
                        int key = 0;
                        // Column 0 is the key. Words sit in triples of word, image ID and cluster
                        // at columns 1, 4, 7, 10 and 13, so a row holds at most five words.
                        // Example: "8,dog,31,2" gives key 8 with one word dog, image 31, cluster
                        // 2.
                        for (int j = 0; j < csvData[i].Length; j++)
                        {
                            if (j == 0)
                            {
                                // keyId
                                int.TryParse(csvData[i][j], out key);
                            }
                            else if(j==1 || j==4 || j==7 || j==10 || j==13)
                            {
                                // An empty word skips its triple; a triple cut off by the end of
                                // the row throws and shows the error popup.
                                if(!string.IsNullOrEmpty(csvData[i][j]))
                                {
                                    var info = new WordInfo();
                                    // 単語
                                    info.word = csvData[i][j];

                                    // 画像ID
                                    info.imageId = csvData[i][j + 1];

                                    // クラスタID
                                    info.cluster = csvData[i][j + 2];

                                    wordInfo.Add(info);
                                }
                            }
                        }
                        // A key that is already cached is replaced with the newly parsed entry.
                        m_selectWordDict[key] = wordInfo;
                    }

                    m_selectWordDict.TryGetValue(id, out list);
                }
                else
                {
                    ExceptionOccurred();
                }
            }
            catch
            {
                ExceptionOccurred();
            }

            return list;
        }


        /// <summary>
        /// 指定したレベルの出題文章データ
        /// </summary>
        /// <returns>出題文章データのリスト</returns>
        public List<QuestionByLevel> GetQuestionInfoByLevel(int level)
        {
            List<QuestionByLevel> questionInfo = null;
            // Outside organisation play a cached level returns at once; organisation play reads
            // the CSV on every call.
            if (!PlayData.Instance.isOrganization && m_questionByLevelDict.TryGetValue(level, out questionInfo))
            {
                return questionInfo;
            }

            try
            {
                // レベル文章アソートCSVデータ取得
                TextAsset csv = null;
                if (PlayData.Instance.isOrganization)
                {
                    // Organisation play uses the CSV for this level and the current small item.
                    csv = DataManager.Instance.GetSentenceGameQuestionByLevelORG(level, PlayData.Instance.PlayGameInfo.smallItem.id);
                }
                else
                {
                    csv = DataManager.Instance.GetSentenceGameQuestionByLevel(level);
                }

                if (csv != null)
                {
                    List<string[]> csvData = new List<string[]>();
                    StringReader sr = new StringReader(csv.text);
                    while (sr.Peek() > -1)
                    {
                        string line = sr.ReadLine();
                        // Fields are split on "," including the quotes, so a comma inside a quoted
                        // field does not break the field. The first field keeps its leading
                        // quote, which is removed at j == 0; the last field's closing quote is removed here.
                        string[] csvArray = line.Split(new[] { "\",\"" }, System.StringSplitOptions.None);
                        string lastField = csvArray[csvArray.Length - 1];
                        if (lastField.EndsWith("\""))
                        {
                            csvArray[csvArray.Length - 1] = lastField.Substring(0, lastField.Length - 1);
                        }
                        csvData.Add(csvArray);
                    }

                    var tmpQestionLevel = new List<QuestionByLevel>();
                    for (int i = 0; i < csvData.Count; i++)
                    {
                        QuestionByLevel q = new QuestionByLevel();

                        // Becomes 1 when the first column holds an ID, shifting every later column
                        // index by one.
                        int membercheck = 0;

                        for (int j = 0; j < csvData[i].Length; j++)
                        {
                            Debug.Log(" QuestionByLevel " + j.ToString() + "/" + csvData[i][j]);
                            // group id
                            if (j == 0)
                            {
                                csvData[i][j] = csvData[i][j].Replace("\"", "");
                                int.TryParse(csvData[i][j], out q.group);
                                // A first column of 20000000 or more is the question ID, and the
                                // group follows it. Example: "20000001","3","Q",... gives id
                                // 20000001 and group 3. j is advanced here and again by the loop,
                                // so the question is read at column 2 = 1 + membercheck.
                                if (q.group >= 20000000)
                                {
                                    q.id = q.group;
                                    j++;

                                    int.TryParse(csvData[i][j], out q.group);
                                    membercheck++;
                                }
                            }


                            // 問題文
                            else if (j == (1 + membercheck))
                            {
                                q.question = csvData[i][j];
                                continue;
                            }

                            // 空欄になる文
                            else if (j == (2 + membercheck))
                            {
                                q.comment = csvData[i][j];
                                continue;
                            }
                            // 指定ブロック
                            else if (j == (3 + membercheck))
                            {
                                // Ten pairs over twenty columns: a word, then its select word ID
                                // with an optional "#Fixed". Pairs with an empty word are dropped.
                                // The columns these pairs span match no branch as j moves on.
                                for (int k = j; k < (j + 20); k += 2)
                                {
                                    var b = new QuestionByLevel.SpecifiedBlock();
                                    b.word = csvData[i][k];
                                    var s = csvData[i][k + 1].Split('#');
                                    // "12" gives ID 12 unlocked and "12#Fixed" gives ID 12 locked;
                                    // a field with more than one "#" leaves ID 0 and unlocked.
                                    if(s.Length == 1)
                                    {
                                        int.TryParse(s[0], out b.selectWordID);
                                    }
                                    else if(s.Length == 2)
                                    {
                                        int.TryParse(s[0], out b.selectWordID);
                                        b.isLock = (s[1] == "Fixed");
                                    }

                                    if (b.word != "")
                                    {
                                        q.specifiedList.Add(b);
                                    }
                                }
                            }
                            // 解答ブロック-正解ブロック
                            else if (j == (23 + membercheck) )
                            {
                                // An empty first answer field skips the whole answer block.
                                // Otherwise twelve fields from column 23 + membercheck are read,
                                // so a shorter row throws and shows the error popup.
                                if(!string.IsNullOrEmpty(csvData[i][j]))
                                {
                                    for (int k = j; k < (j + 12); k++)
                                    {
                                        var b = new QuestionByLevel.AnswerBlock();
                                        // 解答欄の文字をどうするか(CSV項目追加する前だったらオプションタグが付属してる)
                                        var s = csvData[i][k].Split('#');
                                        // A plain field is the word only. "apple#3:5" gives word
                                        // apple, selectWordID 3 and correctID 5. A tag without
                                        // exactly one ":" keeps only the word.
                                        if (s.Length == 1)
                                        {
                                            b.word = s[0];
                                        }
                                        else if(s.Length == 2)
                                        {
                                            b.word = s[0];
                                            s = s[1].Split(':');
                                            if(s.Length == 2)
                                            {
                                                int.TryParse(s[0], out b.selectWordID);
                                                int.TryParse(s[1], out b.correctID);
                                            }
                                        }


                                        // Empty words are dropped, so answerList may hold fewer
                                        // than twelve blocks.
                                        if (b.word != "")
                                        {
                                            q.answerList.Add(b);
                                        }
                                    }
                                }

                            }
                        }
                        // Each row becomes one question, in CSV order.
                        tmpQestionLevel.Add(q);
                    }

                    // The list is cached by level only, so organisation lessons, whose data
                    // also depends on the small item id, are not cached.
                    if (PlayData.Instance.isOrganization)
                    {
                        questionInfo = tmpQestionLevel;
                    }
                    else
                    {
                        // Add cannot meet an existing key here, because the level was checked
                        // absent at the start of the call.
                        m_questionByLevelDict.Add(level,tmpQestionLevel);

                        m_questionByLevelDict.TryGetValue(level, out questionInfo);
                    }
                }
                else
                {
                    // A missing CSV returns null after showing the popup, and nothing is cached,
                    // so the next call reads again.
                    ExceptionOccurred();
                }
            }
            catch
            {
                ExceptionOccurred();
            }
            return questionInfo;
        }

        /// <summary>
        /// 例外が発生した時の処理
        /// </summary>
        private void ExceptionOccurred()
        {
            //エラーポップアップ
            PopupManager.ShowErrorPopup("データの取得に失敗しました。", () =>
            {
                // In the popup callback, the current game category is stored in isPageTop and then
                // the Home scene is loaded with the loading transition.
                PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;
                SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
            });
        }
    }
}
