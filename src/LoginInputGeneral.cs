/*
 * Runs the password step of account registration and login. Start wires the back, copy and login
 * buttons, sets the password field's background and hooks two input events. Update swaps that
 * background to the error image while the length is out of range, and OnValidateInput filters
 * characters as they are typed. A login press that passes the 8 to 32 character check sets _isPush
 * and starts AuthRegist. AuthRegist calls WebApiManager.AccountRegist, then either saves a
 * UserData record or fills PlayData from the response before loading the next scene.
 */
using Project.Common;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class LoginInputGeneral : MonoBehaviour
{
    /// <summary>ID表示InputFied</summary>
    [SerializeField] InputField _idInputFied = null;
    /// <summary>PW表示InputFied</summary>
    [SerializeField] InputField _pwInputFied = null;
    /// <summary>PWのInputField(背景画像変更の為 InputFieldを押してもイベントが反応しないようにします)</summary>
    [SerializeField] Image _pwInputFiedImage = null;
    /// <summary>戻るボタン</summary>
    [SerializeField] Button _backBtn = null;
    /// <summary>IDコピーボタン</summary>
    [SerializeField] Button _copyBtn = null;
    /// <summary>ログインボタン</summary>
    [SerializeField] Button _loginBtn = null;
    /// <summary>InputField背景</summary>
    [SerializeField] Sprite _defaultInput = null;
    /// <summary>InputFieldエラー背景</summary>
    [SerializeField] Sprite _errorInput = null;
    /// <summary>InputFieldエラーのテキストオブジェクト</summary>
    [SerializeField] GameObject _validationErrorText = null;


    // 多重押し防止用のフラグ
    bool _isPush = false;

    // Use this for initialization
    void Start()
    {
        // 戻りボタンを押したら別のシーンに遷移
        _backBtn.onClick.AddListener
        (() =>
        {
            //押下判定
            if (_isPush) return;
            // Left set because a scene load follows.
            _isPush = true;
            
            // アカウント登録画面に遷移
            SceneChanger.LoadScene(PlayData.Instance.bRegistrationScene ? SceneChanger.Scene.AccountRegistration : SceneChanger.Scene.AccountSelect, SceneChanger.TransType.Base);
        }
        );

        // IDコピーボタンを押したらIDをコピー
        _copyBtn.onClick.AddListener
         (() =>
         {
             //クリップボードコピー
             GUIUtility.systemCopyBuffer = _idInputFied.text;
         }
        );

        // ログインボタンを押ししたら別のシーンに遷移
        _loginBtn.onClick.AddListener
        (() =>
        {
            //押下判定
            if (_isPush)
            {
                return;
            }

            //入力値チェック　8文字未満、32文字超はNG
            if ((_pwInputFied.text.Length == 0) || ((_pwInputFied.text.Length > 0) && ((_pwInputFied.text.Length < 8) || (_pwInputFied.text.Length > 32))))
            {
                //エラー文言を表示して、処理中断
                _validationErrorText.SetActive(true);                
                return;
            }

            //入力値エラーではない場合

            //エラー文言を非表示
            _validationErrorText.SetActive(false);

            //押下判定
            _isPush = true;

            // 登録処理
            StartCoroutine(AuthRegist());
        }
       );

        //inputFied初期化
        _pwInputFiedImage.sprite = _defaultInput;

        //InputField値変更検知
        _pwInputFied.onValueChanged.AddListener((string text) =>
        {
            //値変更を検知したら、エラー文言を非表示に設定
            _validationErrorText.SetActive(false);            
        });

        //InputField入力検知
        _pwInputFied.onValidateInput += OnValidateInput;
    }

    void Update()
    {
        //inputFied更新
        _pwInputFiedImage.sprite = (_pwInputFied.text.Length > 0) && ((_pwInputFied.text.Length < 8) || (_pwInputFied.text.Length > 32)) ? _errorInput : _defaultInput;
    }


    /// <summary>
    /// パスワードの入力チェック　許可する特殊文字のみ有効
    /// </summary>
    /// <param name="text"></param>
    /// <param name="index"></param>
    /// <param name="addedChar"></param>
    /// <returns></returns>
    char OnValidateInput(string text, int index, char addedChar)
    {
        Debug.LogWarning("入力");
        string inputStr = addedChar.ToString();
        bool isEnableSymbol = false;
        
        switch (inputStr)
        {
            case "「":
            case "」":
            case "#":
            case "%":
            case "*":
            case "+":
            case ",":
            case "-":
            case ".":
            case "/":
            case ":":
            case "=":
            case "?":
            case "@":
            case "[":
            case "]":
            case "_":
            case "{":
            case "}":
            case "~":
                Debug.LogWarning("追加");
                isEnableSymbol = true;
                break;
        }

        if (!isEnableSymbol)
        {
            //半角英数字以外の入力は無効
            if (!char.IsLetterOrDigit(addedChar))
            {
                Debug.LogWarning("削除");
                return '\0';
            }

            // 追加された文字が半角英数字かどうかを正規表現でチェック
            // Each pattern is tested against a single character, so a match means it is exactly an
            // ASCII digit or letter.
            if (!Regex.IsMatch(inputStr, "[0-9]") && !Regex.IsMatch(inputStr, "[a-z]") && !Regex.IsMatch(inputStr, "[A-Z]"))
            {
                Debug.LogWarning("削除");
                return '\0'; // 無効な文字の場合は '\0' を返して入力を無効にする
            }
        }

        // 有効な文字をそのまま返す
        return addedChar;
    }

    /// <summary>
    /// ユーザー登録処理
    /// </summary>
    /// <returns></returns>
    IEnumerator AuthRegist()
    {
        //通信結果(return値用として使用)
        WebApiManager.AccountLoginResponse webApiManagerRespons = null;
        WebApiManager.ApiConnection apiConnection = null;
        WebApiManager.Error webApiManagerError = null;

        // Version numbers and the push token are sent with the password and the server-side terms
        // version.
        int _appVersion = PlayData.GetAppVersion();
        int _dataVersion = PlayData.Instance.DataVersion;
        string _pushToken = PlayData.GetPushToken();

        // Waits for the request coroutine; the success callback keeps the response and connection,
        // and the error callback keeps the error.
        yield return WebApiManager.Instance.AccountRegist(_appVersion,
                                                          _dataVersion,
                                                          _pushToken,
                                                          _pwInputFied.text,
                                                          AssetBundleManager.Instance.isAssetBundleInfoList.termVersionServer,
                                                          (res, apiRet) =>
                                                          {
                                                              webApiManagerRespons = res;
                                                              apiConnection = apiRet;
                                                          },
                                                          (error) => { webApiManagerError = error; });

        //エラーの場合 何もしない
        if (webApiManagerError != null)
        {
            // Any error reported by the call ends the coroutine here, before anything is stored or
            // a scene is loaded.
            yield break;
        }

        //既に登録済みの場合
        if (PlayData.Instance.bRegistrationScene && !string.IsNullOrEmpty(PlayData.Instance.UserCode))
        {
            UserData userData = new UserData();
            userData.UserCode = webApiManagerRespons.userCode;
            userData.LoginStatus = true;
            userData.Password = _pwInputFied.text;
            userData.LoginAccountType = PlayData.LoginAccountType.None.ToString();
            userData.OrganizationName = webApiManagerRespons.organizationName;
            userData.OrganizationID = webApiManagerRespons.organizationID;
            userData.SessionId = webApiManagerRespons.sessionId;
            userData.DeviceID = webApiManagerRespons.devId;

            // The record is set first, then the stored record is read back and written out.
            UserDataSave.Instance.SetUserData(userData, false);
            UserDataSave.Instance.SaveData(UserDataSave.Instance.GetUserData());

            //アカウント管理画面の上でのログインフラグセット
            PlayData.Instance.IsSolvitraFlag = true;

            //アカウント管理画面に遷移
            SceneChanger.LoadScene(SceneChanger.Scene.AccountManagement, SceneChanger.TransType.Loading);
        }
        else
        {
            // Response fields are copied into PlayData only when a response arrived; the
            // assignment after this block stores the response even when it is null.
            if (webApiManagerRespons != null)
            {
                PlayData.Instance.IsLoginID_PW = true;
                PlayData.Instance.LoginStatus = true;
                PlayData.Instance.UserCode = webApiManagerRespons.userCode;
                PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.None.ToString();
                PlayData.Instance.UserID = webApiManagerRespons.userId;
                PlayData.Instance.DeviceID = webApiManagerRespons.devId;
                PlayData.Instance.SessionId = webApiManagerRespons.sessionId;
                PlayData.Instance.SaveAccountID = webApiManagerRespons.userCode;
                PlayData.Instance.MailOrganizationName = webApiManagerRespons.organizationName;
                PlayData.Instance.MailOrganizationID = webApiManagerRespons.organizationID;
                PlayData.Instance.SaveAccountPW = _pwInputFied.text;
            }

            //ユーザ情報をPlayDataにコピー
            PlayData.Instance.accountLoginResponseData = webApiManagerRespons;

            //登録のためにこのアカウントを使用する場合
            if (PlayData.Instance.bRegistrationScene)
            {
                // Registration mode returns to the registration screen; otherwise the entry code
                // screen follows.
                SceneChanger.LoadScene(SceneChanger.Scene.AccountRegistration, SceneChanger.TransType.Loading);
            }
            else
            {
                // エントリーコード入力画面に遷移
                SceneChanger.LoadScene(SceneChanger.Scene.InputEntryCord, SceneChanger.TransType.Loading);
            }
        }

        // Cleared after the scene load has been requested.
        _isPush = false;
    }
}
