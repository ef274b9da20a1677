/*
 * Drives the study-home my-page screen. On Start it fills the user and ticket panels from PlayData
 * and a user-info request, gives every menu button one shared tap handler, and switches objects
 * between the general (LoginAccountType None) and organization layouts. A tap opens an external
 * page, toggles voice sending, confirms a return to the title scene, opens the user-data edit
 * popup, or swaps to a sub-view through a fade in ChangePage and back through BackTop and
 * ActiveTop. While a sub-view or the popup is open, _isNoPush blocks further menu taps.
 * _delayTimer, counted down in Update, gives a one-second cooldown. materialUserInfoResponse is
 * the cached server user data that both the display and the popup read and update.
 */
using System.Collections;
using static Project.Common.WebApiManager;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using Project.Home;
using System;

public class SutdyHomeMyPageController : MonoBehaviour
{
    /// <summary>
    /// Menu buttons. Each one gets the same tap handler in Start, and ChangeSendBtn restyles the
    /// entry at index 8, so the array needs at least nine entries.
    /// </summary>
    [SerializeField]
    StudyHomeMyPageContent[] _studyHomeMyPageContent = default;

    /// <summary>
    /// Sub-views indexed by the integer value of MyPageButtonType in ChangePage. A null slot makes
    /// that button do nothing, and the array must be long enough for each enum value that reaches
    /// it.
    /// </summary>
    [SerializeField]
    StudyHomeMyPageViewBase[] _changePage = default;

    /// <summary>
    /// Top menu root. It is hidden while a sub-view is shown and shown again by ActiveTop.
    /// </summary>
    [SerializeField]
    GameObject _top = default;

    /// <summary>
    /// Index 0 is used when voice sending is on and index 1 when it is off.
    /// </summary>
    [SerializeField]
    Sprite[] _switchSprites = default;

    [SerializeField]
    Text _affiliationName = default;      // 所属・サイン

    [SerializeField]
    Text[] _regularTicketNum;      // 通常のチケット数

    [SerializeField]
    Image[] _rgularTicket;

    [SerializeField]
    Text _extraTicketNum;                      // 追加のチケット数

    /// <summary>
    /// Entry 0 is active when tickets are eternal or exTicket is zero or less; entry 1 is active
    /// when exTicket is positive and tickets are not eternal.
    /// </summary>
    [SerializeField]
    GameObject[] _ticketArea = default;

    [SerializeField]
    GameObject[] _ticketCounts = default;

    [SerializeField]
    GameObject[] _ticketInfinities = default;

    /// <summary>
    /// Read by TicketUpdate: index 1 when no regular tickets remain, index 2 when full or eternal,
    /// and index 0 for anything in between.
    /// </summary>
    [SerializeField]
    Sprite[] _ticketSprites = default;

    /// <summary>
    /// Paired with _ticketArea by index. Only the pair for the active area is written, together
    /// with the matching _ticketRecovery entry.
    /// </summary>
    [SerializeField]
    Text[] _ticketMax = default;

    [SerializeField]
    Text[] _ticketRecovery = default;

    /// <summary>
    /// Of these three objects, Start shows only _GameSettingNoCharacter, whatever the login type.
    /// </summary>
    [SerializeField]
    GameObject _GameSetting = default;

    [SerializeField]
    GameObject _GameSettingNoCharacter = default;

    [SerializeField]
    GameObject _GameSettingNoCharacterUWP = default;

    /// <summary>
    /// コードではない部分の情報
    /// </summary>
    [SerializeField]
    private Text _userinfo_organizationName = default;

    [SerializeField]
    private RectTransform _userinfo_organizationName_rect = default;

    [SerializeField]
    private Text _accountID = default;

    [SerializeField]
    private RectTransform _userData_rect = default;

    [SerializeField]
    private Text _userData_userNameText = default;      //名前

    [SerializeField]
    private GameObject _userData_studentCodeObj = default;      //生徒コードのオブジェクト

    [SerializeField]
    private Text _userData_studentCodeText = default;      //生徒コードのテキスト

    [SerializeField]
    private GameObject _userData_nickNameObj = default;     //ニックネームのオブジェクト

    [SerializeField]
    private Text _userData_nickNameText = default;          //ニックネームのテキスト

    [SerializeField]
    private GameObject _privacyObj = default;

    [SerializeField]
    private GameObject _privacyGeneralObj = default;

    [SerializeField]
    private GameObject _ticketObj = default;

    [SerializeField]
    private GameObject _avatarGeneralObj = default;

    [SerializeField]
    private GameObject _avatarObj = default;

    [SerializeField]
    private GameObject _generalBg = default;

    [SerializeField]
    private GameObject _organizationBg = default;

    [SerializeField]
    private ScrollRect _scrollRect = default;

    /// <summary>
    /// Anchored Y position and height pairs for the scroll view. Start picks the general pair or
    /// the organization pair by login type.
    /// </summary>
    [SerializeField]
    private float _generalScrollPosY = 0;

    [SerializeField]
    private float _organizationScrollPosY = 0;

    [SerializeField]
    private float _generalScrollHeight = 0;

    [SerializeField]
    private float _organizationScrollHeight = 0;

    /// <summary>
    /// Debug button that cycles _debugUserDataIndex through 0 to 3 to preview which optional
    /// user-data rows are shown.
    /// </summary>
    [SerializeField]
    private Button _debugUserDataChangeButton = default;

    /// <summary>
    /// Its state is passed with _debugUserDataIndex to the edit popup's DebugSizeChange.
    /// </summary>
    [SerializeField]
    private Toggle _debugUserDataDialogChangeToggle = default;

    /// <summary>
    /// デバッグ用。変更できる情報の表示状態
    /// </summary>
    private bool _debugIsStudentCode = false;

    /// <summary>
    /// デバッグ用。変更できる情報の表示状態
    /// </summary>
    private bool _debugIsNickName = false;

    /// <summary>
    /// デバッグ用。生徒コード、ニックネームの変更の必要のある情報の設定状態
    /// </summary>
    private int _debugUserDataIndex = 0;

    /// <summary>
    /// Starts as an empty response. GetFavoriteCharacterList replaces the whole object when it
    /// assigns a fetched list.
    /// </summary>
    public OrganizationFavoriteCharacterListResponse _favoriteCharaDataList =
        new OrganizationFavoriteCharacterListResponse();

    /// <summary>
    /// Sub-view currently open. ChangePage sets it only after loading, and BackTop and ActiveTop
    /// act on it.
    /// </summary>
    private StudyHomeMyPageViewBase _mainView = null;
    /// <summary>
    /// Shared by the Character and Mic sub-views. Start adds it to this GameObject if it is not
    /// already set.
    /// </summary>
    private SettingApiData _settingApiData;
    /// <summary>
    /// Added to this GameObject on the first News tap and reused on later taps.
    /// </summary>
    private NewsApiData _newsApiData;

    /// <summary>
    /// Seconds left in the tap cooldown. Update counts it down, and OnClickHelp, OnClickPrivacy and
    /// ChangePage return early while it is positive.
    /// </summary>
    private float _delayTimer = 0f;
    /// <summary>
    /// True while a sub-view is open or the edit popup is up. The menu handler ignores every tap
    /// while it is set, and only ActiveTop and the popup's close and cancel paths clear it.
    /// </summary>
    private bool _isNoPush = false;

    /// <summary>
    /// Latest user data from the server. GetUserInfo replaces it, the edit popup compares its
    /// inputs against it, and each successful edit writes back into it.
    /// </summary>
    MaterialUserInfoResponse materialUserInfoResponse = new MaterialUserInfoResponse();


    /// <summary>
    /// Called with false when a sub-view opens and with true when the top menu returns.
    /// </summary>
    private Action<bool> _tabChangeActiveAction;

    void Start()
    {
        // Created only when missing, so ChangePage can always use it for the Character and Mic
        // views.
        if (_settingApiData == null)
        {
            _settingApiData = this.gameObject.AddComponent<SettingApiData>();
        }

        // SetName and ChangeSendBtn need no network. GetUserInfo fills the remaining labels and
        // tickets when its request finishes.
        SetName();

        ChangeSendBtn();
        StartCoroutine(GetUserInfo());


        // Favorites are fetched only for organization logins. General logins (type None) keep the
        // empty list.
        if (PlayData.Instance.IsLoginAccountType != PlayData.LoginAccountType.None.ToString())
        {
            //お気に入りキャラリストを取得する
            StartCoroutine(GetFavoriteCharacterList());
        }

        foreach (StudyHomeMyPageContent content in _studyHomeMyPageContent)
        {
            // Taps are dropped while _isNoPush is set. Question, Privacy, Send, LogOut and
            // UserDataChange are handled in place, and any other type opens the matching sub-view.
            content.SetEvent((menuType) =>
            {
                if (_isNoPush)
                {
                    return;
                }

                if (menuType == StudyHomeMyPageContent.MyPageButtonType.Question)
                {
                    OnClickHelp();
                    return;
                }
                else if (menuType == StudyHomeMyPageContent.MyPageButtonType.Privacy)
                {
                    OnClickPrivacy();
                    return;
                }
                else if (menuType == StudyHomeMyPageContent.MyPageButtonType.Send)
                {
                    // The stored preference is flipped first so ChangeSendBtn reads the new value.
                    PlayData.Instance.isVoiceDataSend = !PlayData.Instance.isVoiceDataSend;
                    ChangeSendBtn();
                    return;
                }
                else if (menuType == StudyHomeMyPageContent.MyPageButtonType.LogOut)
                {
                    // Confirmation popup. OK resets the organization state and loads the title
                    // scene with a loading transition, and Cancel only releases the popup.
                    Solvitra_PopupController pop =
                        PopupManager
                            .GetSolvitra_OkCancelSmallBluePopup(transform.parent)
                            .GetComponent<Solvitra_PopupController>();

                    pop.DataRepair(
                        "タイトル画面に戻る",
                        null,
                        "タイトル画面に戻ります。" + Environment.NewLine + "よろしいですか？",
                        new UnityEngine.Events.UnityAction(() =>
                        {
                            PlayData.Instance.InitOrganization();
                            SceneChanger.LoadScene(SceneChanger.Scene.Title,
                                SceneChanger.TransType.Loading);
                        }),
                        new UnityEngine.Events.UnityAction(() =>
                        {
                            pop.Release();
                        }),
                        "OK",
                        "キャンセル");

                    return;
                }
                else if (menuType == StudyHomeMyPageContent.MyPageButtonType.UserDataChange)
                {
                    ChangeStudentCode();
                    return;
                }

                StartCoroutine(ChangePage(menuType));
            });
        }

        // Cycles 0, 1, 2, 3 and back to 0. State 0 hides both optional rows (height 70), 1 shows
        // only the student code and 2 only the nickname (each 101), and 3 shows both (132). The
        // 31-unit steps match ShowUserData.
        _debugUserDataChangeButton.onClick.AddListener(() =>
        {
            _debugUserDataIndex += 1;

            if (_debugUserDataIndex > 3)
            {
                _debugUserDataIndex = 0;
            }

            Vector2 rectSize = _userData_rect.sizeDelta;

            switch (_debugUserDataIndex)
            {
                case 0:
                    _userData_studentCodeObj.SetActive(false);
                    _userData_nickNameObj.SetActive(false);
                    rectSize.y = 70;
                    break;

                case 1:
                    _userData_studentCodeObj.SetActive(true);
                    _userData_nickNameObj.SetActive(false);
                    rectSize.y = 101;
                    break;

                case 2:
                    _userData_studentCodeObj.SetActive(false);
                    _userData_nickNameObj.SetActive(true);
                    rectSize.y = 101;
                    break;

                case 3:
                    _userData_studentCodeObj.SetActive(true);
                    _userData_nickNameObj.SetActive(true);
                    rectSize.y = 132;
                    break;
            }

            _userData_rect.sizeDelta = rectSize;
        });


        // General means no organization login. It picks which privacy, avatar and background
        // objects are shown and hides the ticket panel.
        var isGeneral = PlayData.Instance.IsLoginAccountType
                     == PlayData.LoginAccountType.None.ToString();



        _privacyObj.SetActive(!isGeneral);
        _privacyGeneralObj.SetActive(isGeneral);

        _ticketObj.SetActive(!isGeneral);

        _avatarGeneralObj.SetActive(isGeneral);
        _avatarObj.SetActive(!isGeneral);

        _generalBg.SetActive(isGeneral);
        _organizationBg.SetActive(!isGeneral);

        _GameSetting.SetActive(false);
        _GameSettingNoCharacter.SetActive(true);
        _GameSettingNoCharacterUWP.SetActive(false);

        //個人放送の場合は画面の高さの位置を変更する
        {
            // Skipped if the scroll view has no RectTransform. Otherwise its position and height
            // come from the serialized pair for the login type.
            RectTransform rect = _scrollRect.GetComponent<RectTransform>();

            if (rect != null)
            {
                var pos = rect.anchoredPosition;
                var size = rect.sizeDelta;

                pos.y = isGeneral ? _generalScrollPosY : _organizationScrollPosY;
                size.y = isGeneral ? _generalScrollHeight : _organizationScrollHeight;

                rect.anchoredPosition = pos;
                rect.sizeDelta = size;
            }
        }
    }

    void Update()
    {
        // Counts down only while positive, so a one-second cooldown ends after about one second of
        // frames.
        if (_delayTimer > 0f)
        {
            _delayTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Holds a single callback; a later call replaces the earlier one.
    /// </summary>
    public void SetChangeTabAction(Action<bool> action)
    {
        _tabChangeActiveAction = action;
    }

    void ChangeSendBtn()
    {
        // The sprite and the children named On and Off all follow isVoiceDataSend, so this must
        // run again after every toggle.
        StudyHomeMyPageContent send = _studyHomeMyPageContent[8];
        send.GetComponent<Image>()
            .sprite = PlayData.Instance.isVoiceDataSend ? _switchSprites[0] : _switchSprites[1];
        send.transform.Find("On").gameObject.SetActive(PlayData.Instance.isVoiceDataSend);
        send.transform.Find("Off").gameObject.SetActive(!PlayData.Instance.isVoiceDataSend);
    }

    private IEnumerator ChangePage(StudyHomeMyPageContent.MyPageButtonType menuType)
    {
        // A tap during the cooldown is dropped before _isNoPush is set, so the menu stays usable.
        if (_delayTimer > 0f)
        {
            yield break;
        }

        StudyHomeMyPageViewBase view = _changePage[(int) menuType];

        if (view == null)
        {
            yield break;
        }

        // Set only after a view is found, so an empty slot never locks the menu.
        _isNoPush = true;

        // フェードアウト
        FadeManager.FadeOut();

        // Views are swapped only after the fade-out reports that it is done.
        while (FadeManager.IsFade())
        {
            yield return null;
        }

        _top.SetActive(false);
        view.gameObject.SetActive(true);
        // The back event starts BackTop, which plays the view's exit and returns to the top menu.
        view.SetBackEvent(() => StartCoroutine(BackTop()), true);

        // Per-type loading runs before the fade-in. Character and Mic load settings through the
        // shared _settingApiData, News fetches notices, and Password receives the user code before
        // Init.
        if (menuType == StudyHomeMyPageContent.MyPageButtonType.Character)
        {
            yield return _settingApiData.SettingLoad();
        }
        else if (menuType == StudyHomeMyPageContent.MyPageButtonType.Mic)
        {
            StudyHomeMicSetting _micSetting = view as StudyHomeMicSetting;
            _micSetting.SetAPI(_settingApiData);

            yield return _micSetting.SettingLoad();
        }
        else if (menuType == StudyHomeMyPageContent.MyPageButtonType.News)
        {
            if (_newsApiData == null)
            {
                _newsApiData = this.gameObject.AddComponent<NewsApiData>();
            }

            // The notice request runs as a coroutine on the NewsApiData component, and its list is
            // handed to the view only after the request completes.
            yield return _newsApiData.StartCoroutine(_newsApiData.NoticeList());
            (view as StudyHomeMyPageNewsView).SetNews(_newsApiData.newsList);
        }
        else if (menuType == StudyHomeMyPageContent.MyPageButtonType.Password)
        {
            StudyHomeMyPagePasswordView _passResetView = view as StudyHomeMyPagePasswordView;
            _passResetView.SetAccountID(PlayData.Instance.UserCode);
            _passResetView.Init();
        }


        // _mainView is set only after loading ends, so BackTop and ActiveTop act on the view that
        // was actually opened.
        _mainView = view;
        _tabChangeActiveAction?.Invoke(false);

        // フェードイン
        FadeManager.FadeIn();
        // The fade-in and the view's InMove start together, and this coroutine ends when InMove
        // finishes.
        yield return _mainView.InMove();
    }

    /// <summary>
    /// Undoes ChangePage. It destroys the view's content, hides the view, shows the top menu,
    /// passes true to the tab callback and unlocks taps. It is public, so callers outside this
    /// class can also use it.
    /// </summary>
    public void ActiveTop()
    {
        if (_mainView != null)
        {
            _mainView.GameObjDestroy();
            _mainView.gameObject.SetActive(false);
        }

        _top.SetActive(true);
        _tabChangeActiveAction?.Invoke(true);
        _isNoPush = false;
    }

    private IEnumerator BackTop()
    {
        // Waits for the view's exit animation, then fades out before swapping, so the top menu
        // appears under the fade-in.
        yield return StartCoroutine(_mainView.OutMove());

        // フェードアウト
        FadeManager.FadeOut();

        while (FadeManager.IsFade())
        {
            yield return null;
        }

        ActiveTop();

        // フェードイン
        FadeManager.FadeIn();
    }

    private void OnClickHelp()
    {
        if (_delayTimer > 0f)
        {
            return;
        }

        // Starts the one-second cooldown, so repeated taps do not open the page several times.
        _delayTimer = 1f;

        Application.OpenURL("https://help.example/faq/organization/");
    }

    private void OnClickPrivacy()
    {
        if (_delayTimer > 0f)
        {
            return;
        }

        _delayTimer = 1f;

        Application.OpenURL("https://privacy.example/priv/");
    }

    /// <summary>
    /// Opens the edit popup with OK kept open, so validation marks can be shown. Menu taps stay
    /// blocked until the popup is released by a successful save or by Cancel.
    /// </summary>
    private void ChangeStudentCode()
    {
        _isNoPush = true;

        int inputState = 0;

        Solvitra_StudentCodeChangeController pop =
            PopupManager.GetSolvitra_MyPageStudentCodeChangePopup(this.transform.parent)
                        .GetComponent<Solvitra_StudentCodeChangeController>();

        pop.SetOkNotClose();
        //なぜか保存された情報が残っているのでセーブデータと今見てるだけの情報を一致させるためにセット
        pop.SetValue(materialUserInfoResponse.userName, materialUserInfoResponse.studentCode,
            materialUserInfoResponse.nickName, false);

        pop.DebugSizeChange(_debugUserDataDialogChangeToggle.isOn, _debugUserDataIndex);

        string userName = "";
        string studentCode = "";
        string nickName = "";

        bool userNameUpdateFlg = false;
        bool studentCodeUpdateFlg = false;
        bool nickNameUpdateFlg = false;
        bool inputOverFlg = false;


        // True when neither the student-code row nor the nickname row applies. It only chooses the
        // popup title.
        bool isStudyUser = !PlayData.Instance.accountLoginResponseData.isStudentCode &&
                           !PlayData.Instance.accountLoginResponseData.isNickName;

        pop.DataRepair(
            (isStudyUser ? "アカウント情報の変更" : "生徒コードの変更"),
            null,
            null,
            new UnityEngine.Events.UnityAction(() =>
            {
                // The flags reset on every OK press. The captured strings and inputState carry
                // over between presses.
                userNameUpdateFlg = false;
                studentCodeUpdateFlg = false;
                nickNameUpdateFlg = false;
                inputOverFlg = false;


                // Each field is checked only if it differs from the cached value. A valid value
                // has 1 to 10 characters, so an 11-character name sets the over-length mark and
                // blocks sending.
                if (materialUserInfoResponse.userName != pop.InputFieldUserNameText)
                {
                    userName = pop.InputFieldUserNameText;
                    if (userName.Length > 0 && userName.Length <= 10)
                    {
                        userNameUpdateFlg = true;
                        pop.IsInputOverUserName = false;
                        inputState = 1;
                    }
                    else
                    {
                        userNameUpdateFlg = false;
                        inputOverFlg = true;
                        pop.IsInputOverUserName = true;
                    }
                }

                if (materialUserInfoResponse.studentCode != pop.InputFieldStudentCode)
                {
                    studentCode = pop.InputFieldStudentCode;

                    //生徒コードは未入力可だから-0も可オーケー
                    if ((studentCode.Length > 0 && studentCode.Length <= 10) ||
                        (!PlayData.Instance.accountLoginResponseData.isStudentCodeInput &&
                         studentCode.Length == 0))
                    {
                        studentCodeUpdateFlg = true;
                        pop.IsInputOverStudentCode = false;
                        inputState = 1;
                    }
                    else
                    {
                        studentCodeUpdateFlg = false;
                        inputOverFlg = true;
                        pop.IsInputOverStudentCode = true;
                    }
                }

                if (materialUserInfoResponse.nickName != pop.InputFieldNickName)
                {
                    nickName = pop.InputFieldNickName;

                    // Same rule as the student code: 1 to 10 characters, or empty when
                    // isNickNameInput is false.
                    if ((nickName.Length > 0 && nickName.Length <= 10) ||
                        (!PlayData.Instance.accountLoginResponseData.isNickNameInput &&
                         nickName.Length == 0))
                    {
                        nickNameUpdateFlg = true;
                        pop.IsInputOverNickName = false;
                        inputState = 1;
                    }
                    else
                    {
                        nickNameUpdateFlg = false;
                        inputOverFlg = true;
                        pop.IsInputOverNickName = true;
                    }
                }


                // Any over-length field stops the send, even if other fields are valid. When
                // inputState is still 0, no field changed validly, so OK does nothing.
                if (inputOverFlg)
                {
                    inputState = 0;
                    return;
                }

                if (inputState == 0)
                {
                    return;
                }


                // The requests run one after another: name, then student code, then nickname. Each
                // one runs only if its field changed and passed validation.
                StartCoroutine(SendUserDataChanges());

                IEnumerator SendUserDataChanges()
                {
                    bool isApiUserNameSuccess = false;
                    bool isApiStudentCodeSuccess = false;
                    bool isApiNickNameSuccess = false;

                    // The NG marks are cleared for each attempt and set again by a request's error
                    // callback.
                    pop.IsNGUserName = false;
                    pop.IsNGStudentCode = false;
                    pop.IsNGNickName = false;

                    if (userNameUpdateFlg)
                    {
                        yield return StartCoroutine(CallApiChangeUserName(userName,
                                                        () => { pop.IsNGUserName = true; },
                                                        () => { isApiUserNameSuccess = true; }));
                    }

                    if (studentCodeUpdateFlg)
                    {
                        yield return StartCoroutine(CallApiChangeStudentCode(studentCode,
                                                        () => { pop.IsNGStudentCode = true; },
                                                        () => { isApiStudentCodeSuccess = true; }));
                    }

                    if (nickNameUpdateFlg)
                    {
                        yield return StartCoroutine(CallApiChangeNickName(nickName,
                                                        () => { pop.IsNGNickName = true; },
                                                        () => { isApiNickNameSuccess = true; }));
                    }


                    // Only fields whose request succeeded update their label and the cached
                    // response, so a later OK compares against what the server accepted.
                    if (isApiUserNameSuccess)
                    {
                        _userData_userNameText.text = userName;
                        materialUserInfoResponse.userName = userName;
                    }

                    if (isApiStudentCodeSuccess)
                    {
                        _userData_studentCodeText.text = studentCode;
                        materialUserInfoResponse.studentCode = studentCode;
                    }

                    if (isApiNickNameSuccess)
                    {
                        _userData_nickNameText.text = nickName;
                        materialUserInfoResponse.nickName = nickName;
                    }


                    // The popup plays its close animation and is released only when no request was
                    // marked NG. Otherwise it stays open and taps stay blocked.
                    if (!(pop.IsNGUserName || pop.IsNGStudentCode || pop.IsNGNickName))
                    {
                        yield return pop.CloseAnim();

                        pop.Release();
                        _isNoPush = false;
                    }
                }
            }), new UnityEngine.Events.UnityAction(() =>
            {
                pop.Release();
                _isNoPush = false;
            }),
            null,
            null);
    }

    /// <summary>
    /// Waits for ProfileChangeName, then calls successAction if no error arrived. An error with
    /// code "-10000" calls errorAction, and any other error calls neither.
    /// </summary>
    private IEnumerator CallApiChangeUserName(string name, Action errorAction, Action successAction)
    {
        ProfileChangeNameResponse webApiManagerRespons = null;
        ApiConnection apiConnection = null;
        Error webApiManagerError = null;

        yield return Project.Common.WebApiManager.Instance.ProfileChangeName(name,
            (res, apiRet) =>
            {
                webApiManagerRespons = res;
                apiConnection = apiRet;
            }, (error) => { webApiManagerError = error; }
        );


        if (webApiManagerError != null)
        {
            if (webApiManagerError.errorCode.Equals("-10000"))
            {
                errorAction();
            }
        }
        else
        {
            successAction();
        }
    }

    /// <summary>
    /// Shows the login's user code. If that is empty, it falls back to the name of the affiliation
    /// whose id matches isAffiliationID. Nothing changes when the login data is null.
    /// </summary>
    void SetName()
    {
        if (PlayData.Instance.accountLoginResponseData != null)
        {
            _affiliationName.text = PlayData.Instance.accountLoginResponseData.userCode;

            if (string.IsNullOrEmpty(_affiliationName.text))
            {
                foreach (AccountLoginResponse.AffiliationData aff in
                    PlayData.Instance.accountLoginResponseData.affiliationList)
                {
                    if (aff.id == PlayData.Instance.isAffiliationID)
                    {
                        _affiliationName.text = aff.affiliationName;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Follows the pattern of CallApiChangeUserName using AccountAddCode. Only the "-10000" error
    /// code calls errorAction.
    /// </summary>
    private IEnumerator CallApiChangeStudentCode(string studentCode, Action errorAction,
        Action successAction)
    {
        AccountAddCodeResponse webApiManagerRespons = null;
        ApiConnection apiConnection = null;
        Error webApiManagerError = null;

        yield return Project.Common.WebApiManager.Instance.AccountAddCode(studentCode,
            (res, apiRet) =>
            {
                webApiManagerRespons = res;
                apiConnection = apiRet;
            }, (error) => { webApiManagerError = error; }
        );


        if (webApiManagerError != null)
        {
            if (webApiManagerError.errorCode.Equals("-10000"))
            {
                errorAction();
            }
        }
        else
        {
            successAction();
        }
    }

    /// <summary>
    /// Follows the pattern of CallApiChangeUserName using AccountAddName. Only the "-10000" error
    /// code calls errorAction.
    /// </summary>
    private IEnumerator CallApiChangeNickName(string nickName, Action errorAction, Action successAction)
    {
        AccountAddNameResponse webApiManagerRespons = null;
        ApiConnection apiConnection = null;
        Error webApiManagerError = null;

        yield return WebApiManager.Instance.AccountAddName(nickName,
            (res, apiRet) =>
            {
                webApiManagerRespons = res;
                apiConnection = apiRet;
            }, (error) => { webApiManagerError = error; }
        );


        if (webApiManagerError != null)
        {
            if (webApiManagerError.errorCode.Equals("-10000"))
            {
                errorAction();
            }
        }
        else
        {
            successAction();
        }
    }

    /// <summary>
    /// Reads only PlayData, so SetInfo must update it first. Eternal accounts always use area 0;
    /// otherwise area 0 shows with no extra tickets and area 1 shows with some.
    /// </summary>
    private void TicketUpdate()
    {
        if (PlayData.Instance.isEternal)
        {
            _ticketArea[0].SetActive(true);
            _ticketArea[1].SetActive(false);
        }
        else
        {
            _ticketArea[0].SetActive((PlayData.Instance.exTicket <= 0));
            _ticketArea[1].SetActive((PlayData.Instance.exTicket > 0));
        }

        // activeInHierarchy also requires every parent to be active. If area 0's parent is
        // inactive, the max and recovery text go to index 1.
        if (_ticketArea[0].activeInHierarchy)
        {
            _ticketMax[0].text = PlayData.Instance.ticketMax.ToString();
            _ticketRecovery[0].text = PlayData.Instance.ticketRecoveryText;
        }
        else
        {
            _ticketMax[1].text = PlayData.Instance.ticketMax.ToString();
            _ticketRecovery[1].text = PlayData.Instance.ticketRecoveryText;
        }

        foreach (Text num in _regularTicketNum)
        {
            num.text = PlayData.Instance.remainingTicket.ToString();
        }

        foreach (GameObject num in _ticketCounts)
        {
            num.SetActive(!PlayData.Instance.isEternal);
        }

        foreach (GameObject num in _ticketInfinities)
        {
            num.SetActive(PlayData.Instance.isEternal);
        }


        // Sprite choice: eternal or remaining at or above max uses 2, remaining zero or less uses
        // 1, and anything between uses 0. With max 5, 0 left gives 1, 3 left gives 0 and 5 left
        // gives 2.
        foreach (Image num in _rgularTicket)
        {
            if (PlayData.Instance.isEternal)
            {
                num.sprite = _ticketSprites[2];
            }
            else
            {
                num.sprite = PlayData.Instance.remainingTicket <= 0
                    ? _ticketSprites[1]
                    : PlayData.Instance.remainingTicket >= PlayData.Instance.ticketMax
                        ? _ticketSprites[2]
                        : _ticketSprites[0];
            }
        }

        _extraTicketNum.text = PlayData.Instance.exTicket.ToString();
    }

    /// <summary>
    /// The organization id comes from PlayData.isOrganizationID, and the success callback stores
    /// the response in data.
    /// </summary>
    private IEnumerator GetFavoriteCharacterList()
    {
        OrganizationFavoriteCharacterListResponse data = new OrganizationFavoriteCharacterListResponse();

        yield return Project.Common.WebApiManager.Instance.GetFavoriteCharacterList(
            PlayData.Instance.isOrganizationID,
            (response, connect) =>
            {
                data = response;
            },
            (error) => { }
        );

        // The fetched list becomes the shared list; a failed request gives none and keeps the old one.
        if (data != null)
        {
            _favoriteCharaDataList = data;
        }
    }

    /// <summary>
    /// On error it stops and leaves PlayData and the labels untouched. On success SetInfo copies
    /// the response into PlayData and the labels, then TicketUpdate redraws from PlayData, so the
    /// two must run in that order.
    /// </summary>
    public IEnumerator GetUserInfo()
    {
        Error apiError = null;

        yield return Project.Common.WebApiManager.Instance
                            .MaterialUserInfo(PlayData.Instance.isTeachingMaterialsID,
                                PlayData.Instance.isAffiliationID,
                                (res, apiRet) => { materialUserInfoResponse = res; },
                                (error) => { apiError = error; }
                             );

        if (apiError != null)
        {
            yield break;
        }

        SetInfo();
        TicketUpdate();
    }

    private void SetInfo()
    {
        // Only an eternalFlag of exactly 1 sets isEternal.
        PlayData.Instance.isEternal = materialUserInfoResponse.eternalFlag == 1;
        PlayData.Instance.exTicket = materialUserInfoResponse.exTicketNum;
        PlayData.Instance.remainingTicket = materialUserInfoResponse.normalTicketNum;
        PlayData.Instance.ticketMax = materialUserInfoResponse.normalTicketMaxNum;
        PlayData.Instance.ticketRecoveryText = materialUserInfoResponse.recoveryText;
        PlayData.Instance.MyCharacterId = materialUserInfoResponse.myCharacterId;
        _accountID.text = PlayData.Instance.UserCode;
        _userinfo_organizationName.text = materialUserInfoResponse.organizationName;

        // Badge width grows with the name's length: 50 plus 20 per character, so a 4-character
        // name gives 130.
        int firstWidth = 50;
        int textWidth = 20;

        Vector2 sizeDelta = _userinfo_organizationName_rect.sizeDelta;
        sizeDelta.x = firstWidth + (textWidth * materialUserInfoResponse.organizationName.Length);
        _userinfo_organizationName_rect.sizeDelta = sizeDelta;

        ShowUserData();
    }

    /// <summary>
    /// Height starts at 70 for the name row and grows by 31 for each optional row: 101 with one row
    /// and 132 with both, the same heights as the debug cycle.
    /// </summary>
    private void ShowUserData()
    {
        Vector2 rectSize = _userData_rect.sizeDelta;

        //名前
        _userData_userNameText.text = materialUserInfoResponse.userName;
        rectSize.y = 70;

        //生徒番号
        if (PlayData.Instance.accountLoginResponseData.isStudentCode)
        {
            _userData_studentCodeObj.SetActive(true);
            _userData_studentCodeText.text = materialUserInfoResponse.studentCode;
            rectSize.y += 31;
        }
        else
        {
            _userData_studentCodeObj.SetActive(false);
        }

        if (PlayData.Instance.accountLoginResponseData.isNickName)
        {
            _userData_nickNameObj.SetActive(true);
            _userData_nickNameText.text = materialUserInfoResponse.nickName;
            rectSize.y += 31;
        }
        else
        {
            _userData_nickNameObj.SetActive(false);
        }

        _userData_rect.sizeDelta = rectSize;
    }

    /// <summary>
    /// Maps 0 to 6 to one-character day labels, starting with Sunday at 0. Any other value returns
    /// an empty string.
    /// </summary>
    private string GetRecoveryWeekStr(int week)
    {
        switch (week)
        {
            case 0:
                return "日";
            case 1:
                return "月";
            case 2:
                return "火";
            case 3:
                return "水";
            case 4:
                return "木";
            case 5:
                return "金";
            case 6:
                return "土";
        }

        return "";
    }
}
