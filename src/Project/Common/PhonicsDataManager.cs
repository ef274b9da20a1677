/*
 * Loads phonics data and answer-word tables from CSV text assets and serves them through a scene
 * singleton taken from the uGuiCanvas object. LoadPhonicsData must run first. It builds the
 * phonics list, the merged probability table and three ID maps, and creates the per-level answer
 * cache that GetCorrectAnswer reads. The two answer loaders keep only words whose every phonics ID
 * has an image in the phonics-to-image map. A missing CSV or an exception while loading goes to
 * ExceptionOccurred, which shows an error popup that leads back to the Home scene.
 */
using System.Collections.Generic;
using System.Linq;
using UI = UnityEngine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using Zenject;
using ToolSystem.Gfx;
using ToolSystem.Gfx.Param;
using System.IO;
using static ToolSystem.Asset.AssetBundleManager;
using DarkTonic.MasterAudio;

namespace Project.Common
{
    /// <summary>
    /// フォニックスデータ
    /// </summary>
    public class PhonicsData
    {
        /// <summary>
        /// Column 0 of the phonics CSV. It is the key of m_PhonicsIDToImageID and the value
        /// PlayPhonicsVoice matches, and the voice clip is requested by this ID as text.
        /// </summary>
        public int phonicsId; //フォニックスID
        public int imageId; //画像ID
        public string phonicsWord = ""; //フォニックス文字
        /// <summary>
        /// Column 3 of the phonics CSV; rows that share an image ID have this value summed into one
        /// PhonicsProbabilityData entry.
        /// </summary>
        public float probability = 0; //出題確率
        public string rule = ""; //発音ルール
        public string voiceText = ""; //音声発音テキスト
        public string fileName = ""; //フォニックス音声名
    }

    /// <summary>
    /// フォニックス出題確率データ
    /// </summary>
    public class PhonicsProbabilityData
    {
        /// <summary>
        /// One entry per image ID, holding the summed probability of all phonics rows with that
        /// image; an entry is only created once a row with a nonzero probability is seen.
        /// </summary>
        public int imageId = 0; //画像ID
        public float probability = 0; //出題確率
    }


    /// <summary>
    /// 正解単語のデータクラス
    /// </summary>
    public class CorrectWord
    {
        /// <summary>
        /// Set only when the first CSV column parses as an integer; otherwise it stays 0 and the
        /// word is read from that first column.
        /// </summary>
        public int id;

        /// <summary>
        /// 出題グループ
        /// </summary>
        public int group;

        /// <summary>
        /// 単語分類番号
        /// </summary>
        public int wordFormat;


        /// <summary>
        /// 単語文字
        /// </summary>
        public string word = "";

        /// <summary>
        /// 意味日本語文字
        /// </summary>
        public string jpWord = "";

        /// <summary>
        /// フォニックスIDリスト
        /// </summary>
        public List<int> phonicsIdList = new List<int>();
    }




    /// <summary>
    ///  フォニックスのデータ管理スクリプト&画像ID管理スクリプト
    /// </summary>
    public class PhonicsDataManager : MonoBehaviour
    {
        //フォニックスデータリスト
        private List<PhonicsData> m_phonicsDataList;

        //フォニックス出題確率データリスト
        private List<PhonicsProbabilityData> m_phonicsProbabilityDataList;

        //フォニックス出題確率全体データ
        private float m_phonicsProbabilityAllSum;

        //画像IDに紐づくフォニックス単一文字
        private Dictionary<int, string> m_ImageIDToWord;

        //フォニックスIDから画像ID
        private Dictionary<int, int> m_PhonicsIDToImageID;

        //フォニックス単語から画像ID
        private Dictionary<string, int> m_WordToImageID;

        //全正解単語リスト
        private List<CorrectWord> allCorrectAnswer = null;

        /// <summary>
        /// レベルごと
        /// </summary>
        Dictionary<int, List<CorrectWord>> levelCorrectAnswer = null;

        //唯一のこのクラスのインスタンスです。
        private static PhonicsDataManager instance;

        /// <summary>
        /// フォニックスのデータ管理クラスのインスタンスを取得する
        /// </summary>
        /// <returns>
        /// インスタンス
        /// </returns>
        public static PhonicsDataManager Instance()
        {
            // Requires an active object named uGuiCanvas carrying this component; the first result
            // is kept in the static field for every later call.
            if (instance == null)
            {
                instance = GameObject.Find("uGuiCanvas").GetComponent<PhonicsDataManager>();
            }
            return instance;
        }

        /// <summary>
        /// フォニックスにまつわるデータ一覧を返す
        /// </summary>
        /// <returns>m_phonicsDataList</returns>
        public List<PhonicsData> GetPhonicsDataList()
        {
            // Null until LoadPhonicsData has read the phonics CSV.
            return m_phonicsDataList;
        }

        /// <summary>
        /// 指定したレベル用の正解が入っているリスト
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public List<CorrectWord> GetCorrectAnswer(int level)
        {
            int dummy = 0;
            List<CorrectWord> list = null;
            // levelCorrectAnswer is created by LoadPhonicsData, so that must have run, because
            // this lookup sits outside the try block. A cached level, even one holding an empty
            // list, is returned without reading the CSV again.
            if(levelCorrectAnswer.TryGetValue(level,out list))
            {
                return list;
            }

            // Stays null when the CSV is missing or parsing throws, so the caller gets null while
            // the error popup is shown.
            List<CorrectWord> res = null;

            try
            {

                list = new List<CorrectWord>();
                // 取得したCSVデータ
                TextAsset csv = null;
                // Organisation play takes the answer CSV for this level and the current small
                // item; otherwise the CSV depends on the level only.
                if (PlayData.Instance.isOrganization)
                {
                    csv = DataManager.Instance.GetMiniGameLevelAnswerORG(level, PlayData.Instance.PlayGameInfo.smallItem.id);
                }
                else
                {
                    csv = DataManager.Instance.GetMiniGameLevelAnswer(level);
                }


                if (csv != null)
                {
                    List<string[]> csvData = new List<string[]>();
                    StringReader sr = new StringReader(csv.text);
                    string[] splitdata = { "," };
                    // Peek returns -1 only at the end of the text, so every line becomes a row. A
                    // blank line gives a one-field row, which throws when the later columns are
                    // read and ends in the error popup.
                    while (sr.Peek() > -1)
                    {
                        string line = sr.ReadLine();
                        string[] csvArray = line.Split(splitdata, System.StringSplitOptions.None);
                        csvData.Add(csvArray);
                    }
                    for (int i = 0; i < csvData.Count; i++)
                    {

                        CorrectWord info = new CorrectWord();
                        int num = 0;

                        //ID
                        Debug.Log(" CorrectWord " + i.ToString()+"/"+csvData[i][num]);
                        // Column order is ID, word, Japanese meaning, group, word format, then
                        // phonics IDs. When column 0 is not an integer, num stays 0 and every
                        // field shifts left by one: "cat,neko,1,2,5,7," reads word cat, meaning
                        // neko, group 1, format 2 and no ID.
                        if (int.TryParse(csvData[i][num], out dummy))
                        {
                            info.id = dummy;
                            num++;
                        }


                        //単語
                        info.word = csvData[i][num].ToLower();
                        num++;

                        //意味(文章)
                        info.jpWord = csvData[i][num];
                        num++;

                        //グループ
                        int.TryParse(csvData[i][num], out info.group);
                        num++;

                        //単語分類番号
                        int.TryParse(csvData[i][num], out info.wordFormat);
                        // A group or word format that is not an integer is stored as 0, because
                        // TryParse writes 0 on failure.
                        num++;

                        //フォニックスID
                        int phonicsId = 0;
                        // Reads from the first phonics column up to, but not including, the last
                        // column. In the example above the split gives seven fields ending in an
                        // empty one, so the IDs 5 and 7 are kept. A field that does not parse is
                        // added as 0.
                        for (int j = num; j < csvData[i].Length - 1; j++)
                        {
                            int.TryParse(csvData[i][j], out phonicsId);
                            info.phonicsIdList.Add(phonicsId);
                        }
                        list.Add(info);
                    }

                    int dummy2 = 0;
                    // Drops every word holding a phonics ID that has no entry in
                    // m_PhonicsIDToImageID, so each ID in a kept word resolves through
                    // GetPhonicsIDToImageID. A word with an empty ID list has nothing to check and
                    // is kept.
                    list.RemoveAll(x => 
                    {
                        for (int i = 0; i < x.phonicsIdList.Count; i++)
                        {
                            if(!m_PhonicsIDToImageID.TryGetValue(x.phonicsIdList[i], out dummy2))
                            {
                                return true;
                            }
                        }
                        return false;
                    });


                    // The level is cached even when no word survives the filter, so later calls
                    // get an empty list and no popup. A copy is stored, so the local list is not
                    // the cached one.
                    levelCorrectAnswer[level] = new List<CorrectWord>(list);

                    res = levelCorrectAnswer[level];
                }
                else
                {
                    // A missing CSV shows the popup and caches nothing, so the next call for this
                    // level reads again.
                    ExceptionOccurred();
                }
            }
            catch
            {
                ExceptionOccurred();
            }

            return res;
        }


        /// <summary>
        /// Parses the all-answers CSV once and caches it. Its columns are ID, word, meaning and
        /// then phonics IDs, with no group or format columns, so group and wordFormat stay 0 in
        /// these words.
        /// </summary>
        public List<CorrectWord> GetAllCorrectAnswer()
        {
            int dummy = 0;
            // A non-null list is returned as it is. A missing CSV or an empty result leaves the
            // field null, so the next call reads the CSV again.
            if(allCorrectAnswer != null)
            {
                return allCorrectAnswer;
            }
            try
            {

                // 取得したCSVデータ
                TextAsset csv = DataManager.Instance.GetMiniGameAllAnswer();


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

                    allCorrectAnswer = new List<CorrectWord>();
                    for (int i = 0; i < csvData.Count; i++)
                    {

                        CorrectWord info = new CorrectWord();
                        int num = 0;

                        //ID
                        if (int.TryParse(csvData[i][num], out dummy))
                        {
                            info.id = dummy;
                            num++;
                        }



                        //単語
                        info.word = csvData[i][num].ToLower();
                        num++;

                        //意味(文章)
                        info.jpWord = csvData[i][num];
                        num++;

                        //フォニックスID
                        int phonicsId = 0;
                        // As in GetCorrectAnswer, the last column is not read as a phonics ID, and
                        // a field that does not parse is added as 0.
                        for (int j = num; j < csvData[i].Length - 1; j++)
                        {
                            int.TryParse(csvData[i][j], out phonicsId);
                            info.phonicsIdList.Add(phonicsId);
                        }

                        allCorrectAnswer.Add(info);
                    }

                    // An empty CSV counts as a failure: the field goes back to null and the popup
                    // is shown. The filter runs only on a non-empty list, and a list it empties is
                    // still cached.
                    if(allCorrectAnswer.Count > 0)
                    {
                        int dummy2 = 0;
                        allCorrectAnswer.RemoveAll(x =>
                        {
                            for (int i = 0; i < x.phonicsIdList.Count; i++)
                            {
                                if (!m_PhonicsIDToImageID.TryGetValue(x.phonicsIdList[i], out dummy2))
                                {
                                    return true;
                                }
                            }
                            return false;
                        });
                    }
                    else
                    {
                        allCorrectAnswer = null;
                        ExceptionOccurred();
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
            return allCorrectAnswer;
        }

        /// <summary>
        /// フォニックスの音を再生する
        /// </summary>
        /// <param name="phonicsId">フォニックスID</param>
        public void PlayPhonicsVoice(int phonicsId, AudioSource audioSource)
        {
            try
            {
                // Takes the first entry with this phonics ID. An unknown ID plays nothing and
                // shows no popup.
                List<PhonicsData> list = m_phonicsDataList.Where(x => x.phonicsId.Equals(phonicsId)).ToList();
                if (list.Count > 0)
                {
                    AudioClip clip = DataManager.Instance.GetPhonicsAudioClip(list[0].phonicsId.ToString());

                    if (clip != null)
                    {
                        // PlayOneShot with scale 1.0 plays at the source volume, which is reset
                        // from the voice volume setting on each call.
                        audioSource.volume = PlayData.Instance.VolumeVoice;
                        audioSource.PlayOneShot(clip, 1.0f);
                    }
                    else
                    {
                        Debug.Log("音声ファイルのAssetBundleがない");
                    }
                }
            }
            catch
            {
                // Any exception here shows the data error popup and sends the player to Home.
                // Calling before LoadPhonicsData is one such case, since the list is then null.
                ExceptionOccurred();
            }
        }

        /// <summary>
        /// ファイル名で検索
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="audioSource"></param>
        public void PlayVoice(string filename, AudioSource audioSource)
        {
            // Unlike PlayPhonicsVoice, this finds the clip by file name and has no try block, so
            // an exception reaches the caller; a null or empty name does nothing.
            if (!string.IsNullOrEmpty(filename))
            {
                AudioClip clip = DataManager.Instance.GetPhonicsVoiceAudioClip(filename);

                if (clip != null)
                {
                    audioSource.volume = PlayData.Instance.VolumeVoice;
                    audioSource.PlayOneShot(clip, 1.0f);
                }
                else
                {
                    Debug.Log("音声ファイルのAssetBundleがない");
                }
            }
        }

        /// <summary>
        /// フォニックスのデータを読み取る
        /// </summary>
        /// <returns>読み取り成功:true/読み取り失敗:false</returns>
        public bool LoadPhonicsData()
        {
            bool bLoadSuccess = false;

            try
            {
                // アルファベットの発音記号CSV読み取り
                TextAsset csv = DataManager.Instance.GetMiniGameAlphabetPhonics();

                if (csv != null)
                {
                    // Every table and the per-level answer cache are created anew, so calling this
                    // again drops earlier answer lists and restarts the probability sum at 0.
                    m_phonicsDataList = new List<PhonicsData>();
                    m_phonicsProbabilityDataList = new List<PhonicsProbabilityData>();
                    m_ImageIDToWord = new Dictionary<int, string>();
                    m_PhonicsIDToImageID = new Dictionary<int, int>();
                    m_WordToImageID = new Dictionary<string, int>();
                    levelCorrectAnswer = new Dictionary<int, List<CorrectWord>>();
                    m_phonicsProbabilityAllSum = 0;
                    List<string[]> phonicsCsvData = new List<string[]>();
                    StringReader sr = new StringReader(csv.text);
                    string[] splitdata = { "," };
                    while (sr.Peek() > -1)
                    {
                        string line = sr.ReadLine();
                        string[] csvArray = line.Split(splitdata, System.StringSplitOptions.None);
                        phonicsCsvData.Add(csvArray);
                    }
                    // Each row needs seven columns: phonics ID, image ID, phonics text,
                    // probability, rule, voice text and file name. A shorter row throws, which
                    // shows the popup and returns false.
                    for (int i = 0; i < phonicsCsvData.Count; i++)
                    {
                        PhonicsData phonicsData = new PhonicsData();
                        int.TryParse(phonicsCsvData[i][0], out phonicsData.phonicsId);
                        int.TryParse(phonicsCsvData[i][1], out phonicsData.imageId);
                        phonicsData.phonicsWord = phonicsCsvData[i][2];
                        float.TryParse(phonicsCsvData[i][3], out phonicsData.probability);

                        phonicsData.rule = phonicsCsvData[i][4];
                        phonicsData.voiceText = phonicsCsvData[i][5];
                        phonicsData.fileName = phonicsCsvData[i][6];

                        string dummy;
                        // An image ID must map to one phonics text only. On a conflict the popup
                        // is shown and reading stops. Rows read before it stay in the tables, and
                        // the result then depends only on whether any rows were read.
                        if (m_ImageIDToWord.TryGetValue(phonicsData.imageId, out dummy) && m_ImageIDToWord[phonicsData.imageId] != phonicsData.phonicsWord)
                        {
                            Debug.Log("文字と画像が一致していません" + phonicsData.phonicsWord);
                            ExceptionOccurred();
                            break;
                        }

                        //画像ID⇔フォニックス文字の辞書
                        m_WordToImageID[phonicsData.phonicsWord] = phonicsData.imageId;

                        //フォニックスソングで使用
                        m_PhonicsIDToImageID[phonicsData.phonicsId] = phonicsData.imageId;

                        //画像IDからフォニックス単独文字の辞書
                        m_ImageIDToWord[phonicsData.imageId] = phonicsData.phonicsWord;


                        //重複したイメージＩＤは同じ確率を足し合わせる
                        bool bAdd = false;
                        // In the word and phonics ID maps just filled, a later row overwrites an
                        // earlier one, so a repeated text or ID keeps the image ID of its last
                        // row. Here rows sharing an image ID are merged into one probability
                        // entry.
                        for (int j = 0; j < m_phonicsProbabilityDataList.Count; j++)
                        {
                            if (m_phonicsProbabilityDataList[j].imageId == phonicsData.imageId)
                            {
                                bAdd = true;
                                // Example: rows for image 5 with 0.2 and then 0.3 leave one entry
                                // of 0.5, and the total sum grows by 0.5.
                                m_phonicsProbabilityDataList[j].probability += phonicsData.probability;
                            }
                        }

                        //イメージIDの出題確率の合計を計算する
                        m_phonicsProbabilityAllSum += phonicsData.probability;

                        //重複したイメージがなく確率が０でなければ追加する
                        if (!bAdd && phonicsData.probability != 0)
                        {
                            // A zero-probability row creates no entry, but a later nonzero row
                            // with the same image ID creates it then. Zero rows add nothing to the
                            // sum.
                            PhonicsProbabilityData data = new PhonicsProbabilityData();
                            data.imageId = phonicsData.imageId;
                            data.probability = phonicsData.probability;

                            m_phonicsProbabilityDataList.Add(data);
                        }


                        // Every parsed row is kept in the phonics list, zero probability included.
                        m_phonicsDataList.Add(phonicsData);
                    }


                    // A CSV with no rows counts as a failure and returns false.
                    if (m_phonicsDataList.Count > 0)
                    {
                        // Sorted ascending by summed probability, so GetPhonicsProbabilityDataList
                        // gives the least likely image first.
                        m_phonicsProbabilityDataList = m_phonicsProbabilityDataList.OrderBy(x => x.probability).ToList();
                        bLoadSuccess = true;
                    }
                    else
                    {
                        ExceptionOccurred();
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

            return bLoadSuccess;
        }

        /// <summary>
        /// 画像IDからフォニックスの文字を返す
        /// </summary>
        /// <param name="imageId">画像ID</param>
        /// <returns>m_ImageIDToWord[imageId]</returns>
        public string GetImageIDToWord(int imageId)
        {
            string word = "";
            // Reads the map built by LoadPhonicsData; before that load the map is null and this
            // call throws.
            m_ImageIDToWord.TryGetValue(imageId, out word);
            return word;
        }

        /// <summary>
        /// フォニックスIDから画像IDを返す
        /// </summary>
        /// <param name="id">フォニックスID</param>
        /// <returns>m_PhonicsIDToImageID[id]</returns>
        public int GetPhonicsIDToImageID(int id)
        {
            int imageId = -1;
            m_PhonicsIDToImageID.TryGetValue(id, out imageId);
            return imageId;
        }

        /// <summary>
        /// フォニックスの文字から画像IDを返す
        /// </summary>
        /// <param name="word">フォニックス文字</param>
        /// <returns>m_WordToImageID[phonicsWord]</returns>
        public int GetWordToImageID(string word)
        {
            int imageId = -1;
            // Keys are the phonics text exactly as in column 2 of the phonics CSV and are matched
            // case-sensitively, while answer words are lower-cased when loaded.
            m_WordToImageID.TryGetValue(word, out imageId);
            return imageId;
        }

        /// <summary>
        /// フォニックスの出題確率(リスト)を取得する
        /// </summary>
        /// <returns>出題確率リスト</returns>
        public List<PhonicsProbabilityData> GetPhonicsProbabilityDataList()
        {
            // Merged per image ID and sorted ascending by LoadPhonicsData.
            return m_phonicsProbabilityDataList;
        }

        /// <summary>
        /// フォニックスの出題確率(全体数)を取得する
        /// </summary>
        /// <returns>出題確率全体数値</returns>
        public float GetPhonicsProbabilityAllSum()
        {
            // Sum of every row's probability, equal to the sum of all entries; for example,
            // entries 0.5 and 1.5 give 2, so their shares are 0.25 and 0.75.
            return m_phonicsProbabilityAllSum;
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
