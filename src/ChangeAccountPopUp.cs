/*
 * Popup offering QR login, logout and account management buttons, each forwarding its click to a
 * caller-supplied action set through the write-only properties. The listeners read the stored
 * field at click time, so actions can be assigned before or after Start, and an unassigned one
 * makes its button do nothing.
 */
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

public class ChangeAccountPopUp : Solvitra_PopupController
{
    [SerializeField]
    private Button _qrLoginBtn;
    [SerializeField]
    private Button _logOUtBtn;

    [SerializeField]
    private Button _accountManagementButton;

    private System.Action _qrLoginAction;

    private System.Action _loginOutAction;

    private System.Action _accountManagement;


    public System.Action QRLoginAction
    {
        set => _qrLoginAction = value;
    }

    public System.Action LoginOutAction
    {
        set => _loginOutAction = value;
    }

    public System.Action AccountManagement
    {
        set => _accountManagement = value;
    }

    public override void Start()
    {
        base.Start();
        SetOkNotClose();
        _qrLoginBtn.onClick.AddListener(() =>
        {
            _qrLoginAction?.Invoke();
        });
        
        _logOUtBtn.onClick.AddListener(() =>
        {
            _loginOutAction?.Invoke();
        });
        
        _accountManagementButton.onClick.AddListener(() =>
        {
            _accountManagement?.Invoke();
        });
    }
}
