/*
 * Confirmation panel for registering an organization: DataRepair stores the body text and the OK
 * and cancel actions, and Start wires the OK and close buttons to call whichever action is stored
 * at click time, so DataRepair may run before or after Start.
 */
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 団体登録の確認ポップアップ
/// </summary>
public class Solvitra_OrganizationRegistConfirm : MonoBehaviour
{
    [SerializeField]
    private Button m_closeButton;

    [SerializeField]
    protected Text m_bodyText;

    [SerializeField]
    private Button m_okButton;

    [SerializeField]
    private GameObject m_update;

    [SerializeField]
    private Text m_update_text;

    private UnityAction m_okAction;
    private UnityAction m_cancelAction;

    /// <summary>
    /// 初期化処理
    /// </summary>
    void Start()
    {
        if (m_okButton != null)
        {
            m_okButton.onClick.AddListener(() =>
            {
                if (m_okAction != null)
                {
                    m_okAction.Invoke();
                }
            });
        }

        if (m_closeButton != null)
        {
            m_closeButton.onClick.AddListener(() =>
            {
                if (m_cancelAction != null)
                {
                    m_cancelAction.Invoke();
                }
            });
        }
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    public void DataRepair(string bodyText = null, UnityAction okAction = null, UnityAction cancelAction = null)
    {
        // Null arguments leave the previous value in place, so an action can be replaced but not
        // cleared here; the text goes to both body labels.
        if (bodyText != null)
        {
            m_bodyText.text = bodyText;
            m_update_text.text = bodyText;
        }

        if (okAction != null)
        {
            m_okAction = okAction;
        }

        if (cancelAction != null)
        {
            m_cancelAction = cancelAction;
        }
    }
}
