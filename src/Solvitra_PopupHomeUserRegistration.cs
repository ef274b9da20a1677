/*
 * Popup for choosing a user name. The OK button stays disabled until the input field holds text,
 * and a random button fills the field from a fixed list of names. Pressing OK copies the field
 * into Nickname. The OK press also goes through the base close coroutine, whose callback comes
 * from DataRepair or OkAction.
 */
using UnityEngine;
using UnityEngine.UI;

public class Solvitra_PopupHomeUserRegistration : Solvitra_PopupController
{
    [SerializeField] private InputField m_usernameInputfield;
    [SerializeField] private Button m_randomButton;

    /// <summary>
    /// Stays null until OK is pressed.
    /// </summary>
    private string m_nickname;

    private string[] randomNameList = new string[]
    {
        "ジェイコブ",
        "ソフィア",
        "メイソン",
        "エマ",
        "イーサン",
        "イザベラ",
        "ノア",
        "オリビア",
        "ウィリアム",
        "アヴァ",
        "リアム",
        "エミリー",
        "ジェイデン",
        "アビゲイル",
        "マイケル",
        "ミア",
        "アレクサンダー",
        "マディソン",
        "エイデン",
        "エリザベス",
    };

    public string Nickname { get { return m_nickname; } }

    /// <summary>
    /// OK is enabled only after the field changes to a non-empty value; this listener runs after
    /// the base class's OK close listener.
    /// </summary>
    public override void Start()
    {
        base.Start();

        //InputFieldが空ならOKボタン非アクティブ
        m_okButton.onClick.AddListener(OkButton_OnClick);
        m_randomButton.onClick.AddListener(RandomButton_OnClick);
        m_usernameInputfield.onValueChanged.AddListener(InputField_OnValueChanged);
        m_okButton.interactable = false;
    }

    /// <summary>
    /// InputFieldの値が変更したら押される
    /// </summary>
    /// <param name="value">新しいInputFieldの値</param>
    private void InputField_OnValueChanged(string value)
    {
        bool isInteractable = true;

        if (string.IsNullOrEmpty(m_usernameInputfield.text))
        {
            isInteractable = false;
        }

        m_okButton.interactable = isInteractable;
    }

    private void OkButton_OnClick()
    {
        m_nickname = m_usernameInputfield.text;
    }

    public void RandomButton_OnClick()
    {
        Debug.Log("Random押下");
        // Random.Range with ints excludes the upper bound, so indexes 0 to 19 cover all 20 names;
        // setting the text raises onValueChanged, which enables OK.
        m_usernameInputfield.text = randomNameList[Random.Range(0, 20)];
    }
}
