/*
 * Debug panel that sets three score ratios and a flag in PlayData from three sliders and a toggle.
 * Start hooks up every control first and only then resets the PlayData values and sets the
 * controls, so any change those assignments cause runs through the same handlers. Each slider
 * handler shows the value times 100, truncated to a whole number, and stores the value truncated
 * to two decimals. Closing only destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

/// <summary>
/// デバッグでスコアの値を編集するクラス
/// </summary>
public class DebugScore : MonoBehaviour {
    /// <summary>
    /// 正しく発音した割合を入力するスライダー
    /// </summary>
    [SerializeField] private Slider m_pronunciationSlider;
    /// <summary>
    /// 印象的な発音をした割合を入力するスライダー
    /// </summary>
    [SerializeField] private Slider m_impressionSlider;
    /// <summary>
    /// 流暢に発音した割合を入力するスライダー
    /// </summary>
    [SerializeField] private Slider m_fluencySlider;
    /// <summary>
    /// 隠れた才能を持っているかを切り替えるトグル
    /// </summary>
    [SerializeField] private Toggle m_hiddenChoice;
    /// <summary>
    /// 閉じるボタン
    /// </summary>
    [SerializeField] private Button m_closeButton;
    /// <summary>
    /// 初期化
    /// </summary>
    private void Start () {
        //スライダー変更時の登録
        m_pronunciationSlider.onValueChanged.AddListener(PronunciationSlider_OnValueChanged);

        //スライダー変更時の登録
        m_impressionSlider.onValueChanged.AddListener(ImpressionSlider_OnValueChanged);

        //スライダー変更時の登録
        m_fluencySlider.onValueChanged.AddListener(FluencySlider_OnValueChanged);

        //トグル変更時の登録
        m_hiddenChoice.onValueChanged.AddListener(HiddenChoice_OnValueChanged);

        //閉じるボタン押下時の登録
        m_closeButton.onClick.AddListener(CloseButton_OnClick);

        //初期値
        PlayData.Instance.DebugPronunciation = 100;
        PlayData.Instance.DebugImpression = 100;
        PlayData.Instance.DebugFluency = 100;
        PlayData.Instance.DebugHiddenChoice = false;

        // Toggle.isOn also notifies only on a real change, and PlayData was already set to false
        // above.
        m_hiddenChoice.isOn = false;

        // Slider.value clamps to the slider's range and raises onValueChanged only when the value
        // actually changes, so a slider already at this value does not refresh its label here.
        m_pronunciationSlider.value = PlayData.Instance.DebugPronunciation;
        m_impressionSlider.value = PlayData.Instance.DebugImpression;
        m_fluencySlider.value = PlayData.Instance.DebugFluency;

        //文字のシャドウが効かないので、スクリプトでつける
        Text[] texts = transform.GetComponentsInChildren<Text>(true);
        foreach(Text text in texts)
        {
            Outline shadow = text.gameObject.AddComponent<Outline>();
            shadow.effectColor = text.color;
            shadow.effectDistance = new Vector2(0.5f, -0.5f);
        }
    }

    /// <summary>
    /// 発音の割合が変更されたときの処理
    /// </summary>
    public void PronunciationSlider_OnValueChanged(float value) {
        // Each call looks up a child named ValueText under the slider; if the name does not match,
        // Find returns null and the call throws.
        m_pronunciationSlider.transform.Find("ValueText").GetComponent<Text>().text = System.Math.Truncate(value * 100d).ToString();
        // This truncates rather than rounds: 0.678 shows "67" and stores 0.67, and 0.999 stores
        // 0.99.
        PlayData.Instance.DebugPronunciation = (float)(System.Math.Truncate(value * 100d) / 100d);
    }

    /// <summary>
    /// 印象の割合が変更されたときの処理
    /// </summary>
    public void ImpressionSlider_OnValueChanged(float value) {
        m_impressionSlider.transform.Find("ValueText").GetComponent<Text>().text = System.Math.Truncate(value * 100d).ToString();
        PlayData.Instance.DebugImpression = (float)(System.Math.Truncate(value * 100d) / 100d);
    }

    /// <summary>
    /// 流暢さの割合が変更されたときの処理
    /// </summary>
    public void FluencySlider_OnValueChanged(float value) {
        m_fluencySlider.transform.Find("ValueText").GetComponent<Text>().text = System.Math.Truncate(value * 100d).ToString();
        PlayData.Instance.DebugFluency = (float)(System.Math.Truncate(value * 100d) / 100d);
    }

    /// <summary>
    /// 隠れた才能を持っているかの判定が変更されたときの処理
    /// </summary>
    public void HiddenChoice_OnValueChanged(bool value) {
        PlayData.Instance.DebugHiddenChoice = value;
    }

    /// <summary>
    /// 閉じるボタンを押したときの処理
    /// </summary>
    public void CloseButton_OnClick() {
        // No PlayData value is reset here, so the last settings stay in effect after closing.
        Destroy(gameObject);
    }
}
