/*
 * Lets the player copy the account ID, copy the typed password, and send a new password to the
 * server. Start wires up the buttons, and OnValidateInput filters input one character at a time.
 * Update marks a password outside 8 to 32 characters with the error sprite. Saving checks the same
 * range first; PasswordSave then calls the web API and, on a response, records the password
 * locally. Init clears the field and all messages, and runs when the back button is pressed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class StudyHomeMyPagePasswordView : StudyHomeMyPageViewBase
{
    [SerializeField]
    private Button _accountIDCopyButton = default;
    [SerializeField]
    private Text _accountIDText = default;
    [SerializeField]
    private GameObject _accountIDCopyFinish = default;
    [SerializeField]
    private InputField _passwordInputField = default;
    [SerializeField]
    private Button _passwordCopyButton = default;
    [SerializeField]
    private GameObject _passwordCopyFinish = default;
    [SerializeField]
    private Button _passwordSaveButton = default;
    [SerializeField]
    private GameObject _passwordSaveFinish = default;
    [SerializeField]
    private GameObject _validationErrorText = default;
    [SerializeField]
    private Image _passWordSprite;
    [SerializeField]
    private Sprite _defaultSprite;
    [SerializeField]
    private Sprite _erroSprite;

    public void SetAccountID(string accountID)
    {
        _accountIDText.text = accountID;
    }

    private void Start()
    {
        _accountIDCopyButton.onClick.RemoveAllListeners();
        _accountIDCopyButton.onClick.AddListener(() =>
        {
            StartCoroutine(AccountIDCopy());
        });

        _passwordCopyButton.onClick.RemoveAllListeners();
        _passwordCopyButton.onClick.AddListener(() =>
        {
            StartCoroutine(PasswordCopy());
        });


        _passwordSaveButton.onClick.RemoveAllListeners();
        _passwordSaveButton.onClick.AddListener(() =>
        {
            // Accepts 8 to 32 characters only, so 0, 7 or 33 characters show the error and send
            // nothing.
            if (_passwordInputField.text.Length == 0 || (_passwordInputField.text.Length > 0 && (_passwordInputField.text.Length < 8 || _passwordInputField.text.Length > 32)))
            {
                // The copy notice is hidden so only the error shows.
                _passwordCopyFinish.SetActive(false);
                _validationErrorText.SetActive(true);
                return;
            }

            StartCoroutine(PasswordSave());
        });

        _passwordInputField.onValueChanged.AddListener((string text) =>
        {
            // Any edit hides the saved and error messages from the last attempt.
            PasswordSaveFinishHide();
        });

        _passwordInputField.onValidateInput += OnValidateInput;


        _backButton.onClick.AddListener(() =>
        {
            // Leaving the view clears the field and messages; setting the text to empty also fires
            // onValueChanged.
            Init();
        });
    }

    public void Init()
    {
        _accountIDCopyFinish.SetActive(false);
        _passwordInputField.text = "";
        _passwordCopyFinish.SetActive(false);
        _passwordSaveFinish.SetActive(false);
        _validationErrorText.SetActive(false);

    }

    private void Update()
    {
        // Focusing the field after a save clears the saved and error messages.
        if (_passwordInputField.isFocused && _passwordSaveFinish.activeSelf) {
            _passwordSaveFinish.SetActive(false);
            _validationErrorText.SetActive(false);
        }
        // An empty field keeps the default sprite; only a non-empty length outside 8 to 32 shows
        // the error sprite.
        if (_passwordInputField.text.Length > 0 && (_passwordInputField.text.Length < 8 || _passwordInputField.text.Length > 32))
        {
            _passWordSprite.sprite = _erroSprite;
        }
        else
        {
            _passWordSprite.sprite = _defaultSprite;
        }
    }

    private char OnValidateInput(string text, int index, char addedChar)
    {
        // 入力を確認
        Debug.LogWarning("入力");
        string characte = addedChar.ToString();
        bool canInput = false;
        // The listed symbols, including the full-width brackets 「 and 」, skip the checks below.
        switch(characte)
        {
            case "@":
            case "_":
            case "-":
            case ",":
            case "+":
            case "#":
            case "~":
            case "=":
            case "%":
            case "*":
            case "/":
            case ".":
            case ":":
            case "?":
            case "[":
            case "]":
            case "{":
            case "}":
            case "「":
            case "」":
                Debug.LogWarning("追加");
                canInput = true;
                break;
            default:
                break;
        }

        if (!canInput)
        {
            // 入力文字が数値、アルファベット以外なら消去
            if (!char.IsLetterOrDigit(addedChar))
            {
                Debug.LogWarning("削除");
                // Returning '\0' makes the InputField drop the character.
                return '\0';
            }

            // 入力文字が半角英数字か
            if (!Regex.IsMatch(characte, "[0-9]") && !Regex.IsMatch(characte, "[a-z]") && !Regex.IsMatch(characte, "[A-Z]"))
            {
                // Letters and digits outside ASCII, such as full-width ones, pass IsLetterOrDigit
                // but are removed here.
                Debug.LogWarning("削除");
                return '\0';
            }
        }

        return addedChar;
    }


    private IEnumerator AccountIDCopy()
    {
        Debug.Log($"アカウントIDコピー:{_accountIDText.text}");
        // Copies to the system clipboard and shows the notice for 3 seconds.
        GUIUtility.systemCopyBuffer = _accountIDText.text;

        _accountIDCopyFinish.SetActive(true);

        yield return new WaitForSeconds(3.0f);

        _accountIDCopyFinish.SetActive(false);
        yield break;
    }

    private IEnumerator PasswordCopy()
    {
        Debug.Log("パスワードコピー");
        GUIUtility.systemCopyBuffer = _passwordInputField.text;

        // Copying hides any validation error.
        _validationErrorText.SetActive(false);
        _passwordCopyFinish.SetActive(true);

        yield return new WaitForSeconds(3.0f);

        _passwordCopyFinish.SetActive(false);
        yield break;
    }

    private IEnumerator PasswordSave()
    {
        // The text is read once here, so the stored value matches what was sent even if the field
        // changes while the request is waiting.
        string password = _passwordInputField.text;
        yield return Project.Common.WebApiManager.Instance.AccountPassword(password, (Project.Common.WebApiManager.AccountPasswordResponse res, Project.Common.WebApiManager.ApiConnection apiRet) =>
        {
            // A refused or failed request comes here too, with no response.
            if (res == null)
            {
                return;
            }
            _passwordSaveFinish.SetActive(true);
            // Only a non-null response stores the password and updates the saved user data under
            // the current user code.
            Project.Common.PlayData.Instance.SaveAccountPW = password;
            UserDataSave.Instance.PasswordChange(Project.Common.PlayData.Instance.UserCode);

        }, (Project.Common.WebApiManager.Error error) =>
        {
            // API errors are ignored here, and no message is shown.
            return;
        });
    }

    private void PasswordSaveFinishHide()
    {
        if (_passwordSaveFinish.activeSelf)
        {
            _passwordSaveFinish.SetActive(false);
        }
        if (_validationErrorText.activeSelf)
        {
            _validationErrorText.SetActive(false);
        }
    }
}
