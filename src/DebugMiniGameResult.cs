/*
 * Builds a debug summary of the per-question statistics in PlayData when the panel starts. Each
 * question becomes its own text block, followed by one totals block, and each block is added as a
 * new Text under the scroll view's content. Every Text beneath this object then gets an outline
 * drawn in its own colour. The retry button reloads the Result scene, and the close button
 * destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using UnityEngine.Events;

public class DebugMiniGameResult : MonoBehaviour {
    [SerializeField]
    private Button m_retryButton   = default;
    [SerializeField]
    private Button m_closeButton   = default;
    [SerializeField]
    private ScrollRect m_statisticsList = default;

    /// <summary>
    /// 開始時コールバック
    /// </summary>
    void Start() {
        // Listeners are added once, in Start, so each click runs its handler once.
        m_retryButton.onClick.AddListener(RetryButton_OnClick);
        m_closeButton.onClick.AddListener(CloseButton_OnClick);

        // With an empty list no text is built, and only the outline pass below runs.
        if(PlayData.Instance.statisticsList.Count > 0) {
            int i = 1;
            int totalMissCount   = 0;
            float totalAnswerTime = 0.0f;
            float totalRate       = 0.0f;
            string str = "";
            foreach(Statistics statistics in PlayData.Instance.statisticsList) {
                // Reset for each question so that each AddText call gets only that question's
                // block.
                str = "";

                str += "-------------- " + i.ToString() + "問目 --------------\n";
                str += "問題文: " + statistics.question + "\n";
                str += "不正解数: " + statistics.missCount.ToString() + "\n";
                // The bracketed figure adds 10 per miss to the time: answerTime 12.5 with
                // missCount 2 shows "12.5  (32.5)".
                str += "掛かった時間: " + statistics.answerTime.ToString() + "  (" + (statistics.answerTime + (statistics.missCount * 10)).ToString() + ")\n";
                str += "スコア:" + statistics.score.ToString();

                // A score of 0 is labelled as a timeout.
                if(statistics.score == 0) {
                    str += " (時間切れ)";
                }

                str += "\n";

                ++i;
                totalMissCount   += statistics.missCount;
                totalAnswerTime  += statistics.answerTime;
                // Running total of the bracketed per-question figure, used for the second average
                // below.
                totalRate        += statistics.answerTime +(statistics.missCount * 10);

                AddText(str);
            }

            str = "--------------------------------------\n";
            // The correct-answer line shows the number of statistics entries minus one.
            str += "正解数: " + (PlayData.Instance.statisticsList.Count - 1).ToString() + "\n";
            str += "不正解合計: " + totalMissCount.ToString() + "\n";
            // Both averages divide by the full entry count. For times 10, 20 and 30 with no
            // misses, both print 20.
            str += "1問当たりの平均時間: " + (totalAnswerTime / PlayData.Instance.statisticsList.Count).ToString() + "  (" + (totalRate / PlayData.Instance.statisticsList.Count).ToString() + ")\n";
            str += "※()内は不正解数 x 10を加算して計算した値\n";
            
            AddText(str);
            Debug.Log(totalAnswerTime);
            Debug.Log(totalRate);
        }
        
        // Passing true includes inactive Texts. An outline offset by half a unit in the text's own
        // colour thickens the glyphs.
        foreach(Text text in transform.GetComponentsInChildren<Text>(true)) {
            var outline = text.gameObject.AddComponent<Outline>();
            outline.effectColor = text.color;
            outline.effectDistance = new Vector2(0.5f, -0.5f);
        }
    }

    /// <summary>
    /// 実行時コールバック
    /// </summary>
    void Update() {
    }

    /// <summary>
    /// リトライボタン
    /// </summary>
    public void RetryButton_OnClick() {
        SceneChanger.LoadScene(SceneChanger.Scene.Result, SceneChanger.TransType.Base);
    }

    /// <summary>
    /// 閉じるボタン
    /// </summary>
    public void CloseButton_OnClick() {
        Destroy(gameObject);
    }

    /// <summary>
    /// Creates one 663x260 text block from the message and parents it under the scroll view's
    /// content.
    /// </summary>
    private void AddText(string message) {
        var   resultObj  = new GameObject();
        var   rectTrans  = resultObj.AddComponent<RectTransform>();
        rectTrans.sizeDelta = new Vector2(663, 260);
        var   text       = resultObj.AddComponent<Text>();
        var   content    = m_statisticsList.content;
        // Passing false keeps local values, so the block is laid out relative to the content
        // rather than keeping a world position.
        text.transform.SetParent(content,false);
        text.color = new Color(255, 255, 255, 1);
        text.font   = Resources.Load<Font>("Font/FOT-UDKakugo/FOT-UDKakugo_SmallPr6-R");
        text.fontSize = 25;
        text.lineSpacing = 0.9f;
        text.text = message;
    }
}
