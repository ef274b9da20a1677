/*
 * Debug panel that edits two numeric tuning values held in PlayData through two input fields. Init
 * must be called once, after the panel exists. It stores the close callback, runs the open
 * callback, hooks up the fields and the button, and then loads the stored values into the fields,
 * which fires the change handlers. Each later edit is parsed and written straight back to
 * PlayData, and closing runs the callback and then destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

/// <summary>
/// Juliusの音声の認識レベルの値を変更するためのデバッグUI
/// </summary>
public class DebugJuliusVoiceLevelEdit : MonoBehaviour {
    /// <summary>
    /// 音声認識レベルの入力フィールド
    /// </summary>
    [SerializeField] private InputField m_lvInputField;
    /// <summary>
    /// 信頼度の入力フィールド
    /// </summary>
    [SerializeField] private InputField m_zcInputField;
    /// <summary>
    /// 閉じるボタン
    /// </summary>
    [SerializeField] private Button m_closeButton;
    /// <summary>
    /// 閉じた時のコールバック
    /// </summary>
    private System.Action Close_callback;

    /// <summary>
    /// LVの変数の上限値
    /// </summary>
    private const int MAX_LV_VALUE = 32767;
    /// <summary>
    /// LVの変数の最小値(認識レベルの最小)
    /// </summary>
    private const int LV_VALUE = 2;
    /// <summary>
    /// ZCの最小値(信頼度)
    /// </summary>
    private const int ZC_VALUE = 4;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="open_callback">開くときのコールバック</param>
    /// <param name="close_callback">閉じるときのコールバック</param>
    public void Init(System.Action open_callback, System.Action close_callback) {

        Close_callback = close_callback;

        if (open_callback != null) open_callback();

        m_closeButton.onClick.AddListener(CloseButton_OnClick);
        // The text argument is dropped and each handler rereads its own field, so the handler sees
        // the same value either way.
        m_lvInputField.onValueChanged.AddListener(text => LVPointSlider_OnValueChanged());
        m_zcInputField.onValueChanged.AddListener(text => ZCPointSlider_OnValueChanged());

        Debug.Log(m_lvInputField.text == null);
        Debug.Log(PlayData.Instance.DebugJuliusSoundLv.ToString());

        Debug.Log(m_zcInputField.text == null);
        Debug.Log(PlayData.Instance.DebugJuliusSoundZc.ToString());

        // The listeners are attached above first, so assigning the text here fires the handlers
        // once, and a stored LV such as 40000 comes back clamped to 32767.
        m_lvInputField.text = PlayData.Instance.DebugJuliusSoundLv.ToString();
        m_zcInputField.text = PlayData.Instance.DebugJuliusSoundZc.ToString();


        //文字のシャドウが効かないので、スクリプトでつける
        Text[] texts = transform.GetComponentsInChildren<Text>(true);
        // Passing true reaches inactive children too, and each Text gets an Outline in its own
        // colour that thickens the glyphs by half a unit.
        foreach (Text text in texts)
        {
            Outline shadow = text.gameObject.AddComponent<Outline>();
            shadow.effectColor = text.color;
            shadow.effectDistance = new Vector2(0.5f, -0.5f);
        }
    }


    /// <summary>
    /// LVの変数の値を変更されたときの処理
    /// </summary>
    public void LVPointSlider_OnValueChanged() {

        int input;
        // Empty or partial input such as "" or "-" fails to parse and leaves PlayData unchanged.
        if (!int.TryParse(m_lvInputField.text, out input)) return;

        //数値変化
        int value = Mathf.Clamp(input,0, MAX_LV_VALUE);

        PlayData.Instance.DebugJuliusSoundLv = value;
        // Writing the clamped value back makes the field show what was stored, so typing -5
        // displays 0.
        m_lvInputField.text = value.ToString();
    }

    /// <summary>
    /// ZCの値(信頼度)を変更されたときの処理
    /// </summary>
    public void ZCPointSlider_OnValueChanged() {

        int input;
        if (!int.TryParse(m_zcInputField.text, out input)) return;

        // Unlike LV, the parsed value is stored without clamping.
        PlayData.Instance.DebugJuliusSoundZc = input;
    }

    /// <summary>
    /// 閉じるボタンを押したときの処理
    /// </summary>
    public void CloseButton_OnClick() {

        if (Close_callback != null) Close_callback();


        // The callback runs before Destroy, while the panel still exists.
        Destroy(gameObject);
    }
}
