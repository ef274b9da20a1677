/*
 * Wires a popup's QR-code login and guest login buttons to callbacks supplied from outside, then
 * lowers the panel by a fixed offset when it starts. The click handlers read the stored callbacks
 * at click time, so callbacks may be set before or after Start.
 */
using System;
using Project.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// ログイン画面ポップアップ
/// </summary>
public class LoginPopUp : Solvitra_PopupController
{
    /// <summary>
    /// QRコードログインボタン
    /// </summary>
    [SerializeField]
    private Button m_QRLoginButton;

    /// <summary>
    /// QRコード読み込み時のアクション
    /// </summary>
    private Action m_QRcodeLogin;

    /// <summary>
    /// ゲストログインボタン
    /// </summary>
    [SerializeField] 
    private Button m_GuestLoginButton;

    /// <summary>
    /// ゲストログインボタン押下時のアクション
    /// </summary>
    private Action m_GuestLogin;

    private bool _isClose;
    
    /// <summary>
    /// ポップアップ
    /// </summary>
    [SerializeField] 
    private RectTransform m_Pop;
    /// <summary>
    /// Amount, in world-space units, that Start subtracts from the panel's y position.
    /// </summary>
    private readonly float m_PopPosY = 10f;

    public Action SetOnClickQRcodeLogin(Action action)
    {
        return m_QRcodeLogin = action;
    }

    public Action GuestLogin { set => m_GuestLogin = value; }

    public override void Start()
    {
        base.Start();
        SetOkNotClose();
        m_QRLoginButton.onClick.RemoveAllListeners();
        // Runtime listeners are cleared first so the QR button fires only this handler; a click
        // with no callback set does nothing.
        m_QRLoginButton.onClick.AddListener(() => { m_QRcodeLogin?.Invoke(); });
        m_GuestLoginButton.onClick.AddListener(OnClickGuestLogin);

        if (SceneManager.GetActiveScene().name == Project.Common.SceneChanger.Scene.AccountManagement.ToString())
        {
            m_Pop.position = new Vector3(m_Pop.position.x, m_Pop.position.y - m_PopPosY);
        }
        else
        {
            m_Pop.position =
                new Vector3(m_Pop.position.x, m_Pop.position.y - m_PopPosY);
        }
    }

    
    private void OnClickGuestLogin()
    {
        m_GuestLogin?.Invoke();
    }
}
