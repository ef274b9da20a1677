/*
 * Builds a debug screen where a tester assembles SayIt questions from cached pack files and then
 * starts the SayIt scene with them. Start scans the cache folder for pack IDs, and LoadData pairs
 * each ID with dictionary IDs taken from two parallel arrays. The pack dropdown's change handler
 * fills the dictionary dropdown from that map. Both dropdown handlers and the add button read the
 * selected pack and dictionary text through GetDetailData and split it into fields. Added
 * questions collect in m_questInfo, which a pack change or the reset button clears and the start
 * button hands to PlayData before the scene change.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;


public class TestSayItSelect : MonoBehaviour
{
    //------------------------------------------
    // 変数
    //------------------------------------------
    [SerializeField] private Dropdown m_packDropDown;       // 問題セットプルダウン
    [SerializeField] private Dropdown m_dictDropDown;       // 辞書プルダウン
    [SerializeField] private Button m_addButton;            // 追加ボタン
    [SerializeField] private Button m_resetButton;          // リセットボタン
    [SerializeField] private Button m_startButton;          // スタートボタン
    [SerializeField] private Button m_backButton;           // バックボタン
    [SerializeField] private Text m_questDetailText;        // 選択中の問題リスト
    /// <summary>
    /// Both dropdown handlers write to indexes 0 to 2 (type, Japanese, English), so the array needs
    /// at least three entries.
    /// </summary>
    [SerializeField] private Text[] m_detailText;           // 現在選択中の詳細情報

    /// <summary>
    /// Filled once in Start from cache file names in scan order, and the pack dropdown options are
    /// built in the same order, so a dropdown index maps straight into this list.
    /// </summary>
    private List<int> m_packList = new List<int>();                           // 対象の問題IDリストIDのリスト
    /// <summary>
    /// After LoadData this has a key for every ID in m_packList; a pack with no match in the tables
    /// maps to an empty list.
    /// </summary>
    private Dictionary<int, List<int>> isDatas = new Dictionary<int, List<int>>();             // リストID毎の辞書のリスト
    /// <summary>
    /// Shared by the button handlers: add appends to it, reset clears it, and start passes this
    /// same object to PlayData.
    /// </summary>
    private QuestionInfo m_questInfo = new QuestionInfo();                       // 問題情報

    /// <summary>
    /// LoadData reads this in parallel with dictId: entry j here is paired with entry j of dictId,
    /// and only the first dictId.Length entries are ever compared.
    /// </summary>
    private int[] packId = { 1311, 1321, 1331, 1341, // SayIt問題 Repeat
                             1411, 1421, 1431, 1441, // SayIt問題 Dictation
                             1811, 1821, 1831, 1841, // SayIt問題 Dictation(Presentation)
                             1741                    // Speech Date
    };                   // 問題ID

    /// <summary>
    /// The pairing with packId follows position, not the group comments: packId[1] 1321 gets 1311,
    /// packId[4] 1411 gets 6411, and packId[7] 1441 gets 1311.
    /// </summary>
    private int[] dictId = { 4311, 1311, 1741, 7311, // Repeat
                             6411, 5411, // Dictation
                             1311,       // Dictation(Presentation)
                             1311,       // Speech Date
    };                   // 辞書ID


    //------------------------------------------
    // 関数
    //------------------------------------------
    // Startで一度だけ処理する
    void Start()
    {
        //------------------------------------------
        // ボタンに対してリスナーを設定
        //------------------------------------------
        m_addButton.onClick.AddListener(AddButton_OnClick);
        m_resetButton.onClick.AddListener(ResetButton_OnClick);
        m_startButton.onClick.AddListener(StartButton_OnClick);
        m_backButton.onClick.AddListener(BackButton_OnClick);

        //------------------------------------------
        // SayItからダウンロードした問題一覧を作成
        //------------------------------------------
        List<string> options;
        string path = FileUtil.GetCachePath();                  // 保存先のパス取得
        DirectoryInfo d = new DirectoryInfo(path);              // Cacheディレクトリにアクセス
        FileInfo[] filePass = d.GetFiles();                     // Cacheディレクトリ内のファイルを格納する配列を取得
        foreach (FileInfo pass in filePass)
        {
            // Contains matches the prefix anywhere in the name, but the cut below lands right
            // after it only when the name starts with "sayit_".
            if (pass.Name.Contains("sayit_"))
            {
                // Takes the six characters starting at index 6, which follow a leading
                // six-character prefix. A shorter name makes Substring throw, and int.Parse throws
                // on anything that is not numeric.
                string listId = pass.Name.Substring(6, 6);      // 必要な部分の文字列を抜き出し
                m_packList.Add(int.Parse(listId));              // List<int>にListIDを格納する
            }
        }

        // Must run after the scan, because it builds one isDatas entry for each collected ID.
        LoadData();

        //------------------------------------------
        // セットされた問題語彙集のリストを表示
        //------------------------------------------
        options = m_packList.ConvertAll(x => x.ToString());     // 問題ID(string)に型を変更する
        m_packDropDown.AddOptions(options);                     // 文字列を要素追加
        // The listener is attached after AddOptions, so filling the options does not run it. The
        // dictionary dropdown gets its options only when this handler runs.
        m_packDropDown.onValueChanged.AddListener(PackIdDropDown_OnValueChanged);
        m_packDropDown.RefreshShownValue();                     // m_packDropDown.captionTextにoptions[0]の文字列をセット

        // プルダウンで「辞書」が変更時に呼ばれるイベントを設定
        m_dictDropDown.onValueChanged.AddListener(DictIdDropDown_OnValueChanged);
        m_dictDropDown.RefreshShownValue();

        //------------------------------------------
        // 全てのテキストに黒枠を追加
        //------------------------------------------
        foreach (Text item in FindObjectsOfType(typeof(Text)))
        {
            // Each active Text gets an Outline in its own color, offset half a unit to the right
            // and down. Texts created after Start are not covered.
            Outline outline = item.gameObject.AddComponent<Outline>();
            outline.effectColor = item.color;
            outline.effectDistance = new Vector2(0.5f, -0.5f);
        }
    }

    //------------------------------------------
    // 追加ボタン
    //------------------------------------------
    void AddButton_OnClick()
    {
        // テキストに問題IDが設定されているか確認する
        if (!string.IsNullOrEmpty(m_packDropDown.captionText.text))
        {
            // 対象のファイルが存在するかチェック
            if (File.Exists(AssetBundleCacheManager.GetPath("sayit_" + m_packDropDown.captionText.text)))
            {
                // テキストに辞書IDが設定されているか確認する
                if (!string.IsNullOrEmpty(m_dictDropDown.captionText.text))
                {
                    // Each guard above shows its own popup on failure. A question is built only
                    // when all of them pass.
                    string data = GetDetailData(m_packDropDown.captionText.text,
                                                m_dictDropDown.captionText.text);
                    
                    if (!string.IsNullOrEmpty(data))
                    {
                        // Splits on the three characters quote-comma-quote, so the text
                        // "a","b","c","d" gives the fields "a, b, c and d" with the outer quotes
                        // left on the ends. Fields 2 and 3 must exist, or the indexing below
                        // throws.
                        string[] detail = data.Split(new string[] { "\",\"" }, 
                                                         System.StringSplitOptions.None);

                        Project.Common.Question question = new Project.Common.Question();
                        // The third character of the pack ID picks the branch. For 1311 it is 1,
                        // so the dictionary ID becomes imageId; for 1321 it is 2, so the Japanese
                        // field becomes the question text.
                        int type = int.Parse(m_packDropDown.captionText.text.Substring(2, 1));
                        switch (type)
                        {
                            // 音声に差し替え
                            case 1: // SayItSelect
                            case 7: // SpeechData
                            case 8: // Dictation
                                question.imageId = int.Parse(m_dictDropDown.captionText.text);
                                break;

                            // テキスト表示
                            default:
                                question.questionText = "テストプレイ問題\n"
                                                        + detail[2];
                                break;
                        }

                        // Set in every branch, along with the hint built from the English field.
                        question.dictionaryId = int.Parse(m_dictDropDown.captionText.text);
                        question.hintText = "テストプレイ用答え\n"
                                            + detail[3];

                        // Nothing checks for repeats, so adding twice with the same selection
                        // stores two identical questions and logs both.
                        m_questInfo.questionList.Add(question);

                        // 日
                        m_questDetailText.text += "----------\n";
                        m_questDetailText.text += "日本語：" + detail[2] + "\n";

                        // 英
                        m_questDetailText.text += "英語：" + detail[3] + "\n";
                    }
                    else
                    {
                        ShowPopup("詳細データが見つかりませんでした");
                    }
                }
                else
                {
                    ShowPopup("辞書を選択してください");
                }
            }
            else
            {
                ShowPopup("Directory Error");
            }
        }
        else
        {
            ShowPopup("Text Error");
        }
    }

    void ResetButton_OnClick()
    {
        // Restores the header line that the add button appends entries under, and empties the
        // shared question list.
        m_questDetailText.text = "問題リスト\n";
        m_questInfo.questionList.Clear();
    }

    //------------------------------------------
    // スタートボタン
    //------------------------------------------
    void StartButton_OnClick()
    {
        // The same caption is parsed again below, once for its third digit and once as the whole
        // item ID.
        string textStr = m_packDropDown.captionText.text;

        // 問題が登録されているか確認
        if (m_questInfo.questionList.Count > 0)
        {
            if (!string.IsNullOrEmpty(textStr))
            {
                // 対象のファイルが存在するかチェック
                if (File.Exists(AssetBundleCacheManager.GetPath("sayit_" + textStr)))
                {
                    PlayData.Instance.isSayItDebug = true;                                          // デバッグ用
                    PlayData.Instance.SelectedCategory = PlayData.Category.Training;                // トレーニングを設定
                    PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.SayIt;           // SayItを設定
                    int type = int.Parse(textStr.Substring(2, 1));
                    // Casts the third digit of the pack ID straight to SayItType, the same digit
                    // that AddButton_OnClick branches on.
                    PlayData.Instance.SelectedSayItType = (PlayData.SayItType)type;                 // SayItの種類をセット
                    PlayData.Instance.SelectedSayItMode = PlayData.SayItMode.Quiz;                  // 現在はクイズモードでの開始しかなく、固定する
                    PlayData.Instance.questNameDebug = textStr;                                     // 選択したパック名を設定 

                    // 問題数をセット
                    m_questInfo.questionNum = m_questInfo.questionList.Count;
                    // ゲーム情報に問題をセット
                    PlayData.Instance.PlayGameInfo.questionInfo = m_questInfo;

                    // ゲーム情報に問題IDをセット
                    SmallItem smallItem = new SmallItem();
                    // int.Parse needs a purely numeric caption; pack options come from ints
                    // converted to strings.
                    smallItem.id = int.Parse(m_packDropDown.captionText.text);
                    PlayData.Instance.SetPlayGameInfo(smallItem);

                    SceneChanger.LoadScene(SceneChanger.Scene.SayIt, SceneChanger.TransType.Base);  // SayItへ
                }
                else
                {
                    ShowPopup("Directory Error");
                }
            }
            else
            {
                ShowPopup("Text Error");
            }
        }
        else
        {
            ShowPopup("問題を追加してください");
        }
    }

    //------------------------------------------
    // バックボタン
    //------------------------------------------
    void BackButton_OnClick()
    {
        SceneChanger.LoadScene(SceneChanger.Scene.Debug, SceneChanger.TransType.Base);      // デバッグシーンに戻る
    }

    //------------------------------------------
    // プルダウン切り替え
    //------------------------------------------
    void PackIdDropDown_OnValueChanged(int value)
    {
        // 「辞書」ドロップダウンを更新
        m_dictDropDown.ClearOptions(); // ドロップダウンの項目(Option)をクリアする
        // Clears the collected questions on every pack change, so the list only holds questions
        // built under the current pack.
        ResetButton_OnClick();
        // value is the dropdown index, valid for m_packList because the options were built from it
        // in the same order. isDatas has the key because LoadData added every listed ID.
        int packId = m_packList[value];                                 // 選択したパックを取得
        List<string> options = isDatas[packId].ConvertAll(x => x.ToString());
        m_dictDropDown.AddOptions(options);
        // Updates the caption, which the lookup below reads in place of the index.
        m_dictDropDown.RefreshShownValue();

        // 現在選択されている値を辞書プルダウンの初期値にして、第一回目のデータ参照が行われるようにする
        if (!string.IsNullOrEmpty(m_dictDropDown.captionText.text))                 // 確認した値が空でなければ参照する
        {
            string data = GetDetailData(m_packDropDown.captionText.text,
                                        m_dictDropDown.captionText.text);

            if (!string.IsNullOrEmpty(data))
            {
                string[] detail = data.Split(new string[] { "\",\"" },
                                                 System.StringSplitOptions.None);
                int type = int.Parse(m_packDropDown.captionText.text.Substring(2, 1));
                m_detailText[0].text = "SayIt：" + ((PlayData.SayItType)type).ToString();         // 種類
                m_detailText[1].text = "日本語：" + detail[2];
                m_detailText[2].text = "英語：" + detail[3];
            }
            else
            {
                // Both not-found cases blank the two text lines, so Japanese and English from an
                // earlier selection do not remain.
                m_detailText[0].text = "問題の詳細が見つかりませんでした";
                m_detailText[1].text = string.Empty;
                m_detailText[2].text = string.Empty;
            }
        }
        else
        {
            m_detailText[0].text = "辞書が見つかりませんでした";
            m_detailText[1].text = string.Empty;
            m_detailText[2].text = string.Empty;
        }
    }

    /// <summary>
    /// Reads the captions rather than value; by the time this runs, the dropdown has already
    /// refreshed its caption to the new option.
    /// </summary>
    void DictIdDropDown_OnValueChanged(int value)
    {
        // 確認する辞書を更新
        string data = GetDetailData(m_packDropDown.captionText.text,
                                    m_dictDropDown.captionText.text);

        if (!string.IsNullOrEmpty(data))
        {
            string[] detail = data.Split(new string[] { "\",\"" }, System.StringSplitOptions.None);
            int type = int.Parse(m_packDropDown.captionText.text.Substring(2, 1));
            m_detailText[0].text = "SayIt：" + ((PlayData.SayItType)type).ToString();         // 種類
            m_detailText[1].text = "日本語：" + detail[2];
            m_detailText[2].text = "英語：" + detail[3];
        }
        else
        {
            m_detailText[0].text = "問題の詳細が見つかりませんでした";
            m_detailText[1].text = string.Empty;
            m_detailText[2].text = string.Empty;
        }
    }

    //------------------------------------------
    // 問題詳細情報を取得する
    //------------------------------------------
     private string GetDetailData(string inPackID, string inDictID)
     {
        // Starts empty, so a missing text asset yields an empty string, which every caller treats
        // as not found.
        string returnData = string.Empty;
        // int.Parse throws on an empty or non-numeric caption, so both arguments must be numeric
        // IDs.
        int packID = int.Parse(inPackID);
        int dictID = int.Parse(inDictID);

        TextAsset sayItText = DataManager.Instance.GetSayItText(packID, dictID);
        if (sayItText != null)
        {
            returnData = sayItText.text;
        }

        return returnData;
     }

    private void ShowPopup(string explain)
    {
        // Opens the small popup with an OK button whose callback releases it, so each message
        // stays until the user dismisses it.
        PopupManager.GetPopupSmall().GetComponent<PopupS_Controller>()
                    .OkPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal,
                                explain, () => { PopupManager.ReleasePopupS(); });
    }

    //------------------------------------------
    // 表示させる問題とそれに合う辞書を一つのリストにする
    //------------------------------------------
    private void LoadData()
    {
        // Produces one key for each collected pack ID, in scan order.
        for (int i = 0; i < m_packList.Count; i++)                                 // キーの数だけ回す
        {
            int packId = m_packList[i];                                 // 対象の問題IDを設定
            List<int> dictIDs = new List<int>();                        // 対象の辞書IDのリスト
            // The loop is bounded by dictId.Length, which is eight, so packId entries from index 8
            // on (1811 through 1741) are never compared.
            for (int j = 0; j < dictId.Length; j++)    // 辞書数だけ回す
            {
                if (this.packId[j] == packId)      // 辞書と問題を探る
                {
                    dictIDs.Add(dictId[j]);           // 辞書IDのリストに追加
                }
            }
            // Dictionary.Add throws if the same pack ID was collected from two files.
            isDatas.Add(packId, dictIDs);           // キー毎の辞書のリストを格納
        }
    }
}
