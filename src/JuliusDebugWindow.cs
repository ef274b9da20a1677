/*
 * Debug overlay for the Julius speech recognizer. Every frame, Update pulls status and
 * dictionaries from JuliusManager and per-answer and total scores from PlayData into the labels,
 * and keeps the window drawn above its siblings. SetResult, called from outside, formats one
 * recognition result into the result and compare labels. The buttons forward to JuliusManager, and
 * the close button toggles the window between its full height and a 30-unit strip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using static Project.Common.ScenarioData;

/// <summary>
/// Juliusデバッグウィンドウ
/// </summary>
public class JuliusDebugWindow : MonoBehaviour
{
    /// <summary>
    /// Most label properties below are write-only; Status, the dictionaries, choice answer, skip
    /// and all score labels are overwritten by Update every frame, while Judge, Total, Result and
    /// Compare keep whatever was last set.
    /// </summary>
    [SerializeField]
    Text StatusText;
    /// <summary>
    /// ステータス
    /// </summary>
    public string Status { set { StatusText.text = value; } }

    [SerializeField]
    Text LoadDictionaryText;
    /// <summary>
    /// 読み込み辞書
    /// </summary>
    public List<string> LoadDictionary {
        set
        {
            var txt = "";
            foreach (var dict in value)
            {
                txt = txt + dict + "\n";
            }

            LoadDictionaryText.text = txt.TrimEnd('\n');
        }
    }

    [SerializeField]
    Text EnableDictionaryText;
    /// <summary>
    /// 有効辞書
    /// </summary>
    public string EnableDictionary
    {
        set { EnableDictionaryText.text = value; }
        get { return EnableDictionaryText.text; }
    }
   
    [SerializeField]
    Text JudgeText;
    /// <summary>
    /// 判定
    /// </summary>
    public string Judge { set { JudgeText.text = value; } }

    [SerializeField]
    Text SkipText;
    /// <summary>
    /// スキップ判定
    /// </summary>
    public string Skip { set { SkipText.text = value; } }

    [SerializeField]
    Text ChoiceAnswerText;
    /// <summary>
    /// 選択回答判定
    /// </summary>
    public string ChoiceAnswer { set { ChoiceAnswerText.text = value; } }


    [SerializeField]
    Text ProunciationText;
    /// <summary>
    /// 発音評価
    /// </summary>
    public string Prounciation { set { ProunciationText.text = value; } }

    [SerializeField]
    Text ImpressionText;
    /// <summary>
    /// 印象評価
    /// </summary>
    public string Impression { set { ImpressionText.text = value; } }

    [SerializeField]
    Text FluencyText;
    /// <summary>
    /// 流暢性評価
    /// </summary>
    public string Fluency { set { FluencyText.text = value; } }

    [SerializeField]
    Text TotalProunciationText;
    /// <summary>
    /// 発音評価
    /// </summary>
    public string TotalProunciation { set { TotalProunciationText.text = value; } }

    [SerializeField]
    Text TotalImpressionText;
    /// <summary>
    /// 印象評価
    /// </summary>
    public string TotalImpression { set { TotalImpressionText.text = value; } }

    [SerializeField]
    Text TotalFluencyText;
    /// <summary>
    /// 流暢性評価
    /// </summary>
    public string TotalFluency { set { TotalFluencyText.text = value; } }


    [SerializeField]
    Text TotalScoreText;
    /// <summary>
    /// 総得点
    /// </summary>
    public string TotalScore { set { TotalScoreText.text = value; } }

    [SerializeField]
    Text TotalText;
    /// <summary>
    /// 総得点
    /// </summary>
    public string Total { set { TotalText.text = value; } }

    [SerializeField]
    Text ResultText;
    /// <summary>
    /// 結果
    /// </summary>
    public string Result { set { ResultText.text = value; } }
    
    [SerializeField]
    Text CompareText;
    /// <summary>
    /// 比較
    /// </summary>
    public string Compare { set { CompareText.text = value; } }

    bool m_isSuccess;
    /// <summary>
    /// 成功フラグ
    /// </summary>
    public bool IsSuccess { set { m_isSuccess = value; } }

    [SerializeField]
    Button StartButton;

    [SerializeField]
    Button StopButton;

    [SerializeField]
    Button EnableButton;

    [SerializeField]
    Button DisableButton;

    [SerializeField]
    Button CloseButton;

    /// <summary>
    /// Set from outside; while it is null, the choice-answer label shows an empty string.
    /// </summary>
    ScenarioDetails m_juliusChoiceDetails;
    public ScenarioDetails JuliusDetails { set{ m_juliusChoiceDetails = value; }}

    /// <summary>
    /// True while the window is collapsed to its 30-unit strip; m_bkHeight holds the full height to
    /// restore.
    /// </summary>
    bool m_isClose = false;
    float m_bkHeight = 0;

    /// <summary>
    /// 初期化処理
    /// </summary>
    void Start()
    {
        Status = "";    // ステータス

        EnableDictionary = "";      // 有効辞書
        Judge = "";                 // 判定
        ChoiceAnswer = "";      // 選択回答判定
        Prounciation = "0";         // 発音評価
        Impression = "0";           // 印象評価
        Fluency = "0";              // 流暢性評価
        TotalProunciation = "0";    // 発音評価計
        TotalImpression = "0";      // 印象評価計
        TotalFluency = "0";         // 流暢性評価計
        TotalScore = "0";           // 総得点

        // 位置変更
        transform.localPosition = new Vector3(0, GetComponent<RectTransform>().sizeDelta.y / 3.5f, 0);
        transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // タップイベント追加
        StartButton.onClick.AddListener(StartButton_OnClick);
        StopButton.onClick.AddListener(StopButton_OnClick);
        EnableButton.onClick.AddListener(EnableButton_OnClick);
        DisableButton.onClick.AddListener(DisableButton_OnClick);
        CloseButton.onClick.AddListener(CloseButton_OnClick);
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    void Update()
    {
        // 最前面に表示
        transform.SetAsLastSibling();

        // ステータス表示
        Status = JuliusManager.GetStatus().ToString();

        // 有効辞書表示
        EnableDictionary = JuliusManager.Instance.GetEnableDictionary;

        // 読み込み辞書表示
        LoadDictionary = JuliusManager.Instance.GetLoadDictionarys;

        // 選択回答判定
        ChoiceAnswer = m_juliusChoiceDetails != null ? m_juliusChoiceDetails.JuliusText : "" ;

        // スキップ判定
        Skip = (PlayData.Instance.GameResult.skipPart > 0) ? "Skip" : "-";

        // 発音(tmp)
        Prounciation = PlayData.Instance.Pronunciation.ToString();

        // 印象(tmp)
        Impression = PlayData.Instance.Impression.ToString();

        // 流暢性(tmp)
        Fluency = PlayData.Instance.Fluency.ToString();

        // 総得点計算
        TotalProunciation = PlayData.Instance.GameResult.pronunciationScore.ToString();
        TotalImpression = PlayData.Instance.GameResult.impressionScore.ToString();
        TotalFluency = PlayData.Instance.GameResult.fluencyScore.ToString();
        TotalScore = PlayData.Instance.GameResult.talkScore.ToString();

        // 位置補正
        ResultText.transform.localPosition = new Vector3(ResultText.transform.localPosition.x,
            -(ResultText.GetComponent<RectTransform>().sizeDelta.y / 2), 0);
    }

    /// <summary>
    /// 閉じるボタンがクリックされたとき
    /// </summary>
    public void CloseButton_OnClick()
    {
        // Toggles between collapsed and full height; the y shift is half the height change, so
        // with a vertically centred pivot the top edge stays in place.
        var rect = GetComponent<RectTransform>();

        if (m_isClose)
        {
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, m_bkHeight);
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - ((m_bkHeight - 30) / 2), 0);
            CloseButton.GetComponentInChildren<Text>().text = "▲";
        }
        else
        {
            // The full height is saved before shrinking so that expanding restores it, e.g. 630 is
            // stored, the window moves up by 300 and becomes 30 tall, and expanding moves it back
            // down by 300.
            m_bkHeight = rect.sizeDelta.y;
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + ((m_bkHeight - 30) / 2), 0);
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, 30);
            CloseButton.GetComponentInChildren<Text>().text = "▼";
        }

        m_isClose = !m_isClose;
    }

    /// <summary>
    /// 認識結果をセット
    /// </summary>
    /// <param name="result">認識結果</param>
    public void SetResult(JuliusResult result)
    {
        // Builds the result text in order: five event timestamps, then the string, phoneme
        // sequence and score for each Pass1 entry, then the same for each Pass2 entry.
        string msg = "";

        // ==============================
        // 出力結果
        // ==============================
        msg = "出力結果：\n";
        msg += "聞き取り準備完了: " + result.GetEventTime(JuliusResult.EventTime.SpeechReady);
        msg += "\n";
        msg += "入力音声処理開始: " + result.GetEventTime(JuliusResult.EventTime.SpeechStart);
        msg += "\n";
        msg += "入力音声処理終了: " + result.GetEventTime(JuliusResult.EventTime.SpeechStop);
        msg += "\n";
        msg += "音声認識開始　　: " + result.GetEventTime(JuliusResult.EventTime.RecStart);
        msg += "\n";
        msg += "音声認識終了　　: " + result.GetEventTime(JuliusResult.EventTime.RecEnd);
        msg += "\n";

        // Pass1 - 認識結果
        msg += "\n";
        List<JuliusResult.PassData> pass1Data = result.isPass1;

        // An empty pass list adds nothing here, leaving only the blank separator line for that
        // pass.
        for (int i = 0; i < pass1Data.Count; i++)
        {
            msg += "Pass1 - " + i + "\n";
            msg += " 文字列： " + pass1Data[i].GetStrResult();
            msg += "\n";
            msg += " 音素列： " + pass1Data[i].GetPhonomeResult();
            msg += "\n";
            msg += " スコア： " + pass1Data[i].GetConfidenceResult();
            msg += "\n";
        }

        // Pass2 - 認識結果
        msg += "\n";
        List<JuliusResult.PassData> pass2Data = result.isPass2;

        for (int i = 0; i < pass2Data.Count; i++)
        {
            msg += "Pass2 - " + i + "\n";
            msg += " 文字列： " + pass2Data[i].GetStrResult();
            msg += "\n";
            msg += " 音素列： " + pass2Data[i].GetPhonomeResult();
            msg += "\n";
            msg += " スコア： " + pass2Data[i].GetConfidenceResult();
            msg += "\n";
        }

        // TrimEnd removes the trailing newlines left by the last entry.
        Result = msg.TrimEnd();

        // ==============================
        // 比較
        // ==============================
        var compList = result.GetCompareList();
        string compareStr = "";
        foreach (string compare in compList)
        {
            compareStr += compare;
        }
        Compare = compareStr;
    }

    /// <summary>
    /// Startボタンがクリックされたとき
    /// </summary>
    public void StartButton_OnClick()
    {
        JuliusManager.Instance.StartJulius(false);
    }

    /// <summary>
    /// Stopボタンがクリックされたとき
    /// </summary>
    public void StopButton_OnClick()
    {
        JuliusManager.Instance.Stop(false);
        JuliusManager.Instance.Exit();
    }

    /// <summary>
    /// Enableボタンがクリックされたとき
    /// </summary>
    public void EnableButton_OnClick()
    {
        JuliusManager.Instance.EnableDictionary(EnableDictionary);
    }

    /// <summary>
    /// Disableボタンがクリックされたとき
    /// </summary>
    public void DisableButton_OnClick()
    {
        JuliusManager.Instance.DisableDictionary(EnableDictionary);
    }
}
