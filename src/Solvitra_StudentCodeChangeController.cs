/*
 * Controls a popup for editing a user name, a student code and a nickname. SetValue fills the
 * fields, shows only the input areas that apply and sizes the background to the number of visible
 * areas. In normal mode the visible areas come from the login response flags in PlayData; in
 * compulsion mode only the values still missing are shown. The error flags are set from outside
 * through the properties, and Update redraws each field every frame from them, enlarging the
 * background once for the first error. Typing into the student code field is limited to ASCII
 * letters and digits.
 */
using System.Text.RegularExpressions;
using Project.Common;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ユーザー名変更ポップアップコントローラー
/// </summary>
public class Solvitra_StudentCodeChangeController : Solvitra_PopupController
{
    //ポップアップ背景
    [SerializeField] private RectTransform _bodyRect;
    //ユーザー名変更項目
    [SerializeField] private GameObject _inputAreaUseName;
    //生徒番号
    [SerializeField] private GameObject _inputAreaStudentCode;
    //ニックネーム
    [SerializeField] private GameObject _inputAreaNickName;
    
    //ユーザー名入力フィールド
    [SerializeField] private InputField _inputFieldUserName;
    //生徒番号入力フィールド
    [SerializeField] private InputField _inputFieldStudentCode;
    //ニックネーム入力フィールド
    [SerializeField] private InputField _inputFieldNickName;

    //ユーザー名エラーテキスト背景
    [SerializeField] private GameObject _errorTextUserName;
    //生徒番号エラーテキスト背景
    [SerializeField] private GameObject _errorTextStudentCode;
    //ニックネームエラーテキスト背景
    [SerializeField] private GameObject _errorTextNickName;

    //ユーザー名入力フィールド背景
    [SerializeField] private Image _inputFieldImageUserName;
    //生徒番号フィールド背景
    [SerializeField] private Image _inputFieldImageStudentCode;
    //ニックネーム入力フィールド背景
    [SerializeField] private Image _inputFieldImageNickName;
    
    //入力フィールド背景スプライト
    [SerializeField] private Sprite[] _inputfieldSprites;
    
    //ユーザー名タイトルテキスト
    [SerializeField] private Text _userNameTitleText;
    
    //ユーザー名エラーテキスト
    [SerializeField] private Text _errorTextUserNameText;
    //生徒番号エラーテキスト
    [SerializeField] private Text _errorTextStudentCodeText;
    //ニックネームエラーテキスト
    [SerializeField] private Text _errorTextNickNameText;

    //背景の大きさ変更用配列用途
    private int settingNum = -1;
    /// <summary>
    /// Background heights for one, two and three visible areas, indexed by settingNum. settingNum
    /// starts at -1 and is incremented once per shown area, so user name plus student code gives
    /// index 1 and height 525.
    /// </summary>
    private readonly int[] settingNums = new int[] { 328, 525, 720 };

    //変更できない文字が入力された時の背景の大きさ
    private int settingErrorSize = 40;
    //変更できない文字が入力された
    private bool _isInputOverUserName;
    private bool _isInputOverStudentCode;
    private bool _isInputOverNickName;
    
    //不適切な文字が入力された
    private bool _isNGUserName;
    private bool _isNGStudentCode;
    private bool _isNGNickName;

    /// <summary>
    /// Current field text, including anything typed after SetValue.
    /// </summary>
    public string InputFieldUserNameText => _inputFieldUserName.text;
    public string InputFieldStudentCode => _inputFieldStudentCode.text;
    public string InputFieldNickName => _inputFieldNickName.text;
    
    /// <summary>
    /// 変更できない文字エラー
    /// </summary>
    public bool IsInputOverUserName
    {
        // Write-only; Update reads the flag every frame, so setting it true shows the error on the
        // next frame.
        set => _isInputOverUserName = value;
    }
    public bool IsInputOverStudentCode
    {
        set => _isInputOverStudentCode = value;
    }

    public bool IsInputOverNickName
    {
        set => _isInputOverNickName = value;
    }
    
    /// <summary>
    /// 不適切な文字エラー
    /// </summary>
    public bool IsNGUserName {
        get => _isNGUserName;
        set => _isNGUserName = value;
    }
    public bool IsNGStudentCode {
        get => _isNGStudentCode;
        set => _isNGStudentCode = value;
    }
    public bool IsNGNickName {
        get => _isNGNickName;
        set => _isNGNickName = value;
    }
    
    public void SetValue(string userName,string studentCode,string nickName,bool isCompulsion = false)
    {
        // 入力項目に応じた大きさに変更
        void SetBodySize()
        {
            Vector2 size = _bodyRect.sizeDelta;
            // A null userName hides the user name area and does not add to the count.
            if (userName != null)
            {
                _inputAreaUseName.SetActive(true);
                // When the user name is the only field, the title shows the character limit
                // instead of the field label; Update picks its error message by the same
                // condition.
                if (!PlayData.Instance.accountLoginResponseData.isStudentCode && !PlayData.Instance.accountLoginResponseData.isNickName)
                {
                    _userNameTitleText.text = "10文字以内";
                }
                else
                {
                    _userNameTitleText.text = "ユーザー名";
                }
                settingNum++;
            }
            else
            {
                _inputAreaUseName.SetActive(false);
            }
            // In normal mode the student code and nickname areas follow the account's
            // isStudentCode and isNickName flags, regardless of the passed values.
            if (PlayData.Instance.accountLoginResponseData.isStudentCode)
            {
                _inputAreaStudentCode.SetActive(true);
                settingNum++;
            }
            else
            {
                _inputAreaStudentCode.SetActive(false);
            }
            if (PlayData.Instance.accountLoginResponseData.isNickName)
            {
                _inputAreaNickName.SetActive(true);
                settingNum++;
            }
            else
            {
                _inputAreaNickName.SetActive(false);
            }

            // Example: with user name, student code and nickname all shown, settingNum rises from
            // -1 to 2, giving height 720.
            size.y = settingNums[settingNum];
            _bodyRect.sizeDelta = size;
        }

        void SetBodySizeCompulsion()
        {
            Vector2 size = _bodyRect.sizeDelta;
            if (userName != null)
            {
                _inputAreaUseName.SetActive(true);
                settingNum++;
            }
            else
            {
                _inputAreaUseName.SetActive(false);
            }
            // In compulsion mode an area is shown only if its input is enabled and no value was
            // passed, so only missing items are asked for; for example, a passed nickname hides
            // the nickname area.
            if (PlayData.Instance.accountLoginResponseData.isStudentCodeInput && studentCode == null)
            {
                _inputAreaStudentCode.SetActive(true);
                settingNum++;
            }
            else
            {
                _inputAreaStudentCode.SetActive(false);
            }
            if (PlayData.Instance.accountLoginResponseData.isNickNameInput && nickName == null)
            {
                _inputAreaNickName.SetActive(true);
                settingNum++;
            }
            else
            {
                _inputAreaNickName.SetActive(false);
            }

            size.y = settingNums[settingNum];
            _bodyRect.sizeDelta = size;
        }

        _inputFieldUserName.text = userName;
        _inputFieldStudentCode.text = studentCode;
        _inputFieldNickName.text = nickName;

        // settingNum is not reset before either sizing routine, so a second SetValue call keeps
        // counting from the first call's total.
        if (!isCompulsion)
        {
            SetBodySize();
        }
        else
        {
            SetBodySizeCompulsion();
        }
        
        // Only the student code field gets the character filter, and it is added with += on each
        // SetValue call.
        _inputFieldStudentCode.onValidateInput += OnValidateInput;
    }

    /// <summary>
    /// デバッグ用
    /// 背景の大きさ変更
    /// </summary>
    public void DebugSizeChange(bool isDebugOn,int index)
    {
        if (!isDebugOn)
        {
            return;
        }
        
        Vector2 size = _bodyRect.sizeDelta;
        // Index 0 to 3 picks which of the student code and nickname areas show, and the height
        // comes from settingNums by how many areas are visible. The user name area is not touched,
        // and any other index only rewrites the current size.
        switch (index)
        {
            case 0:
                _inputAreaStudentCode.SetActive(false);
                _inputAreaNickName.SetActive(false);
                size.y = settingNums[0];
                break;
            case 1: 
                _inputAreaStudentCode.SetActive(true);
                _inputAreaNickName.SetActive(false);
                size.y = settingNums[1];
                break;
            case 2:
                _inputAreaStudentCode.SetActive(false);
                _inputAreaNickName.SetActive(true);
                size.y = settingNums[1];
                break;
            case 3: 
                _inputAreaStudentCode.SetActive(true);
                _inputAreaNickName.SetActive(true);
                size.y =  settingNums[2];
                break;
        }

        _bodyRect.sizeDelta = size;
    }

    /// <summary>
    /// 入力できる文字を指定
    /// 半角英数字のみ
    /// </summary>
    /// <param name="text"></param>
    /// <param name="index"></param>
    /// <param name="addedChar"></param>
    /// <returns></returns>
    private char OnValidateInput(string text, int index, char addedChar)
    {
        Debug.LogWarning($"入力:{addedChar}");
        // char.IsLetterOrDigit also accepts non-ASCII letters and digits, such as kana or
        // full-width digits, so the regex checks below narrow the result to ASCII.
        if (char.IsLetterOrDigit(addedChar) == false)
        {
            Debug.LogWarning($"削除:{addedChar}");
            // Returning '\0' tells the InputField to drop the typed character; for example, '-' is
            // rejected here.
            return '\0';
        }
 
        string addedCharStr = addedChar.ToString();
        // Example: 'A' and '7' pass, while a full-width letter passes IsLetterOrDigit but matches
        // none of the three ranges and is dropped.
        if (Regex.IsMatch(addedCharStr, "[0-9]") == false && Regex.IsMatch(addedCharStr, "[a-z]") == false && Regex.IsMatch(addedCharStr, "[A-Z]") == false)
        {
            Debug.LogWarning($"削除:{addedChar}");
            return '\0';
        }
 
        return addedChar;
    }

    /// <summary>
    /// For each field the checks run in priority order: the input-over flag, then the NG-word flag,
    /// then focus, then idle. Sprite index 2 marks an error, 1 marks focus and 0 marks idle.
    /// </summary>
    public void Update()
    {
        //ユーザー名
        if (_isInputOverUserName)
        {
            _errorTextUserName.SetActive(true);
            _inputFieldImageUserName.sprite = _inputfieldSprites[2];
            ErrorSize();
            // The limit message is used only when the user name is the sole field, matching the
            // title set in SetValue.
            if (!PlayData.Instance.accountLoginResponseData.isStudentCode && !PlayData.Instance.accountLoginResponseData.isNickName)
            {
                _errorTextUserNameText.text = "※10文字以内にしてください";
            }
            else
            {
                _errorTextUserNameText.text = "※正しく入力してください";
            }
        }
        else if (_isNGUserName)
        {
            _errorTextUserName.SetActive(true);
            _inputFieldImageUserName.sprite = _inputfieldSprites[2];
            ErrorSize();
            // The NG-word message comes from MultilingualString, prefixed with the same mark as
            // the fixed messages.
            _errorTextUserNameText.text = "※" + MultilingualString.GetString(MultilingualString.StringType.error_auth_ngword);
        }
        else if (_inputFieldUserName.isFocused)
        {
            _errorTextUserName.SetActive(false);
            _inputFieldImageUserName.sprite = _inputfieldSprites[1];
        }
        else
        {
            _errorTextUserName.SetActive(false);
            _inputFieldImageUserName.sprite = _inputfieldSprites[0];
        }
        
        //生徒番号
        if (_isInputOverStudentCode)
        {
            // Student code and nickname use the same priority order, with one fixed message for
            // the input-over flag.
            _errorTextStudentCode.SetActive(true);
            _inputFieldImageStudentCode.sprite = _inputfieldSprites[2];
            ErrorSize();
            _errorTextStudentCodeText.text = "※正しく入力してください";
        }
        else if (_isNGStudentCode)
        {
            _errorTextStudentCode.SetActive(true);
            _inputFieldImageStudentCode.sprite = _inputfieldSprites[2];
            ErrorSize();
            _errorTextStudentCodeText.text = "※" + MultilingualString.GetString(MultilingualString.StringType.error_auth_ngword);
        }
        else if (_inputFieldStudentCode.isFocused)
        {
            _errorTextStudentCode.SetActive(false);
            _inputFieldImageStudentCode.sprite = _inputfieldSprites[1];
        }
        else
        {
            _errorTextStudentCode.SetActive(false);
            _inputFieldImageStudentCode.sprite = _inputfieldSprites[0];
        }
        
        //ニックネーム
        if (_isInputOverNickName)
        {
            _errorTextNickName.SetActive(true);
            _inputFieldImageNickName.sprite = _inputfieldSprites[2];
            ErrorSize();
            _errorTextNickNameText.text = "※正しく入力してください";
        }
        else if (_isNGNickName)
        {
            _errorTextNickName.SetActive(true);
            _inputFieldImageNickName.sprite = _inputfieldSprites[2];
            ErrorSize();
            _errorTextNickNameText.text = "※" + MultilingualString.GetString(MultilingualString.StringType.error_auth_ngword);
        }
        else if (_inputFieldNickName.isFocused)
        {
            _errorTextNickName.SetActive(false);
            _inputFieldImageNickName.sprite = _inputfieldSprites[1];
        }
        else
        {
            _errorTextNickName.SetActive(false);
            _inputFieldImageNickName.sprite = _inputfieldSprites[0];
        }
        
    }

    /// <summary>
    /// エラー表示で背景の大きさを変更
    /// </summary>
    void ErrorSize()
    {
        // isError makes the 40-unit growth happen once: later errors in any field, and repeated
        // calls each frame, return here, so two fields in error still add only 40.
        if (isError)
        {
            return;
        }
        Vector2 size = _bodyRect.sizeDelta;
        // Example: a background 525 high becomes 565 on the first error.
        size.y += settingErrorSize;
        _bodyRect.sizeDelta = size;
        isError = true;
    }

    private bool isError;
}
