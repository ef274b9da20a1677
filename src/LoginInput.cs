/*
 * Drives the ID and password login screen. Start shows the input panel, sets the title and button
 * texts for registration or login from PlayData.Instance.bRegistrationScene, and wires three
 * buttons. All three buttons share _isPush, so only one action runs at a time. Login hides the
 * panel, checks that both fields are filled, then runs AccountLogin, which waits for
 * WebApiManager.AccountLogin_IDPW and then clears _isPush.
 */
using Project.Common;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoginInput : MonoBehaviour
{
    [SerializeField, Header("IDのInputField")] InputField _idInputFied = null;
    [SerializeField, Header("PWのInputField")] InputField _pwInputFied = null;
    [SerializeField, Header("表示panel")] GameObject _panel = null;
    [SerializeField, Header("エラー表示panel")] GameObject _errorPanel = null;
    [SerializeField, Header("エラー表示文言")] GameObject _errorMessage = null;
    [SerializeField, Header("戻るボタン")] Button _backBtn = null;
    [SerializeField, Header("ログインボタン")] Button _loginBtn = null;
    [SerializeField, Header("IDを忘れたボタン")] Button _messageBtn = null;
    [SerializeField, Header("InputFiedエラー画像")] Sprite _errorInput = null;
    [SerializeField, Header("タイトルバーの文言")] Text _titleBarText = null;
    [SerializeField, Header("ログインボタンの文言")] Text _loginBtnText = null;

    /// <summary>多重押し防止用フラグ</summary>
    bool _isPush = false;

    // Use this for initialization
    void Start()
    {
        //========================
        //画面表示初期化
        //========================
        _panel.SetActive(true);
        _errorPanel.SetActive(false);
        _errorMessage.SetActive(false);

        //アカウント登録画面かアカウントログイン画面で表示内容を分岐
        if (PlayData.Instance.bRegistrationScene)
        {
            _titleBarText.text = "ID・パスワードで登録";
            _loginBtnText.text = "確認へ";
        }
        else
        {
            _titleBarText.text = "ID・パスワードでログイン";
            _loginBtnText.text = "ログイン";
        }

        //========================
        //ボタンイベント登録
        //========================
        //戻るボタン
        _backBtn.onClick.AddListener(() =>
        {
            // The back button sets _isPush and leaves it set, since a scene load follows.
            if (_isPush) return;
            _isPush = true;
            // Returns to the registration screen in registration mode, otherwise to account
            // selection.
            SceneChanger.LoadScene(PlayData.Instance.bRegistrationScene ? SceneChanger.Scene.AccountRegistration : SceneChanger.Scene.AccountSelect, SceneChanger.TransType.Base);
        }
        );

        //ログインボタン
        _loginBtn.onClick.AddListener(() =>
        {
            if (_isPush) return;
            _isPush = true;

            //表示更新
            _panel.SetActive(false);

            //未入力エラー
            if (string.IsNullOrEmpty(_idInputFied.text) || string.IsNullOrEmpty(_pwInputFied.text))
            {
                // Both fields get the error image even when only one of them is empty.
                _idInputFied.GetComponent<Image>().sprite = _errorInput;
                _pwInputFied.GetComponent<Image>().sprite = _errorInput;
                _errorPanel.SetActive(true);
                _errorMessage.SetActive(true);
                // Clearing the flag lets the user correct the input and press again.
                _isPush = false;
                return;
            }

            StartCoroutine(AccountLogin());
        }
       );

        //IDを忘れたボタン
        _messageBtn.onClick.AddListener(() =>
        {
            if (_isPush) return;
            _isPush = true;

            var popup = PopupManager.GetSolvitra_PW_FrogetPopUp(null);
            var forgotPopup = popup.GetComponent<Solvitra_PopupController>();
            // Each of the two popup callbacks releases the popup and clears _isPush so the buttons
            // work again.
            forgotPopup.DataRepair(null, null, null,
              () =>
              {
                  forgotPopup.Release();
                  _isPush = false;
              },
              () =>
              {
                  forgotPopup.Release();
                  _isPush = false;
              },
              null, null
              );
        }
        );

    }

    /// <summary>
    /// アカウント認証し画面遷移処理
    /// </summary>
    IEnumerator AccountLogin()
    {
        //アカウント認証
        yield return WebApiManager.Instance.AccountLogin_IDPW(_idInputFied.text, _pwInputFied.text, true);     

        // The flag is cleared once the call's coroutine finishes, whatever it returned.
        _isPush = false;        
    }
}
