/*
 * Runs the teaching material selection screen. Start wires the cancel, add and continue buttons,
 * sets the layout and title for the login type, and starts two coroutines. ChangeStudentCode asks
 * for a student code and nickname when the login data requires them. It sends each value to the
 * account API and closes the popup only when every value it sent succeeded. ShowClass sorts the
 * user's classes, picks the current one and fills the scroll list with that class's unexpired
 * materials. Switching class may refetch materials and then restarts ShowClass. Choosing a
 * material copies its organization, class, material and font IDs into the PlayData singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Project.Common;
using UnityEngine;
using UnityEngine.UI;

public class TeachingMaterialListController : MonoBehaviour
{
    [SerializeField]
    private Button m_materialAddButton;

    [SerializeField]
    private Button m_envContinueButton;

    [SerializeField]
    private Button m_cancelButton;

    [SerializeField]
    private Button m_classChangeButton;

    /// <summary>
    /// SetContinueButton moves this button up or down depending on whether the continue button is
    /// shown.
    /// </summary>
    [SerializeField]
    private RectTransform m_envClassChangeButtonRect;

    [SerializeField]
    private Text m_classChangeButtonText;

    [SerializeField]
    private Transform m_scrollContent;

    [SerializeField]
    private ContentSizeFitter m_envContentSizeFitter;

    [SerializeField]
    private VerticalLayoutGroup m_envScrollContentLayoutGroup;

    /// <summary>
    /// SetContinueButton sets this scroll area's y position and height so that it fills the space
    /// left by the continue button.
    /// </summary>
    [SerializeField]
    private RectTransform m_envScrollContentRect;

    [SerializeField]
    private GameObject m_noMaterialText;

    [SerializeField]
    private GameObject m_envListButtonPrefab;

    [SerializeField]
    private GameObject m_listButtonPrefab;

    [SerializeField]
    private VerticalLayoutGroup m_envListVerticalLayoutGroup;

    /// <summary>
    /// Shown once by SnackBarShow after a material has been added, when the PlayData flag asks for
    /// it.
    /// </summary>
    [SerializeField]
    private Solvitra_TeachingMaterialSnackBarController m_snackBar;

    [SerializeField]
    private Text m_title;

    /// <summary>
    /// Title used when the login account type is None; EnvTitle is used for every other type.
    /// </summary>
    private readonly string GeneralTitle = "オープンコンテンツ 教材選択";

    private readonly string EnvTitle = "教材選択";

    /// <summary>
    /// Added in Start; OpenMaterialAddQR uses it for the camera permission check before opening the
    /// QR scene.
    /// </summary>
    private RuntimePermissionController isRuntimePermissionController;

    /// <summary>
    /// Stops a second group-mode confirmation popup from opening while one is shown.
    /// ClassMaterialLogin sets it, and only that popup's cancel action clears it.
    /// </summary>
    private bool m_isLoginWait = false;

    // Start is called before the first frame update
    private void Start()
    {
        // The component is added first so that it exists before any add-button click reaches
        // OpenMaterialAddQR.
        isRuntimePermissionController = gameObject.AddComponent<RuntimePermissionController>();
        StartCoroutine(ChangeStudentCode());
        SetButton();
        StartCoroutine(ShowClass());
        // SetButton has already run, so the buttons hidden here keep their listeners. The title
        // null check is made only on the non-None branch.
        if (PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.None.ToString())
        {
            m_materialAddButton.gameObject.SetActive(false);
            m_envContinueButton.gameObject.SetActive(false);
            m_envClassChangeButtonRect.gameObject.SetActive(true);
            m_title.text = GeneralTitle;
        }
        else
        {
            if (m_title != null)
            {
                m_title.text = EnvTitle;
            }
        }
    }

    /// <summary>
    /// Runs only when both the Solvitra flag and the forced-input flag are set. It waits for any
    /// scene change, then shows a popup that stays up until the API accepts the entered values or
    /// the user goes back to Boot.
    /// </summary>
    private IEnumerator ChangeStudentCode()
    {
        if (!PlayData.Instance.IsSolvitraFlag)
        {
            yield break;
        }
        if (!PlayData.Instance.IsForcedInput)
        {
            yield break;
        }

        bool studentCodeUpdateFlg = false;
        bool nickNameUpdateFlg = false;

        // プレイヤー情報取得
        WebApiManager.AccountLoginResponse accountData = PlayData.Instance.accountLoginResponseData;

        Debug.Log(string.Format("生徒コード入力強制フラグ:{0} && 生徒コード登録済みフラグ:{1}", accountData.isStudentCodeInput, accountData.isClassCode));
        Debug.Log(string.Format("ニックネーム入力強制フラグ:{0} && ニックネーム登録済みフラグ:{1}", accountData.isNickNameInput, accountData.isClass));
        // && binds tighter than ||, so the popup is skipped when both values are already non-null,
        // or when each field is either not required or already registered. Example: code not
        // required and nickname registered means it is skipped.
        if (accountData.studentCode != null && accountData.nickName != null || (!accountData.isStudentCodeInput || accountData.isClassCode) && (!accountData.isNickNameInput || accountData.isClass))
        {
            yield break;
        }

        // A black filter covers the screen while the scene transition finishes and for a further
        // 0.3 seconds, then it is removed before the popup appears.
        GameObject filter = PopupManager.GetSolvitra_BlackFilter(transform.parent);

        while (SceneController.Instance.isChangeScene)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.3f);

        Destroy(filter);

        // The flag is cleared before the popup opens, so it is not forced again while this flag
        // stays false.
        PlayData.Instance.IsForcedInput = false;

        Solvitra_StudentCodeChangeController pop = PopupManager.GetSolvitra_MyPageStudentCodeChangePopup(transform.parent).GetComponent<Solvitra_StudentCodeChangeController>();
        pop.SetOkNotClose();
        pop.SetValue(null, accountData.studentCode, accountData.nickName, true);
        // Shared between the nested OK handler and its coroutine. inputState becomes 1 when either
        // field passes the length check. It goes back to 0 when a required field fails.
        int inputState = 0;
        string studentCode = "";
        string nickName = "";
        bool isApiStudentCodeSuccess = false;
        bool isApiNickNameSuccess = false;
        bool inputOverFlg = false;

        // Each field counts as valid only at 1 to 10 characters. An invalid field sets its
        // over-length mark, and if the login data requires that field the whole submission is
        // blocked. Example: an 11-character code with isStudentCodeInput true blocks sending, even
        // if the nickname is valid.
        void okButtonClick()
        {
            studentCodeUpdateFlg = false;
            nickNameUpdateFlg = false;
            inputOverFlg = false;
            studentCode = pop.InputFieldStudentCode;
            if (studentCode.Length > 0 && studentCode.Length <= 10)
            {
                studentCodeUpdateFlg = true;
                pop.IsInputOverStudentCode = false;
                inputState = 1;
            }
            else
            {
                studentCodeUpdateFlg = false;
                pop.IsInputOverStudentCode = true;
                if (accountData.isStudentCodeInput)
                {
                    inputOverFlg = true;
                }
            }

            nickName = pop.InputFieldNickName;
            if (nickName.Length > 0 && nickName.Length <= 10)
            {
                nickNameUpdateFlg = true;
                pop.IsInputOverNickName = false;
                inputState = 1;
            }
            else
            {
                nickNameUpdateFlg = false;
                pop.IsInputOverNickName = true;
                if (accountData.isNickNameInput)
                {
                    inputOverFlg = true;
                }
            }

            if (inputOverFlg)
            {
                inputState = 0;
            }

            if (inputState != 0)
            {
                // Only fields that passed the check are sent. A field that failed but is optional
                // is left out of the API calls.
                StartCoroutine(TurnEvent2());

                IEnumerator TurnEvent2()
                {
                    pop.IsNGStudentCode = false;
                    pop.IsNGNickName = false;
                    isApiStudentCodeSuccess = false;
                    isApiNickNameSuccess = false;
                    if (studentCodeUpdateFlg)
                    {
                        // The code call runs to completion before the name call starts. Only error
                        // code "-10000" sets the NG flag; any other error sets neither flag, so the
                        // popup stays open without a mark.
                        yield return StartCoroutine(AccountAddCode(studentCode, () => { pop.IsNGStudentCode = true; }, () => { isApiStudentCodeSuccess = true; }));
                    }
                    if (nickNameUpdateFlg)
                    {
                        yield return StartCoroutine(AccountAddName(nickName, () => { pop.IsNGNickName = true; }, () => { isApiNickNameSuccess = true; }));
                    }

                    // Both NG flags and both success flags are cleared at the start of each
                    // attempt, so only this submission's results decide: a failure, or a sent
                    // value that did not succeed, keeps the popup open.
                    if (!(pop.IsNGStudentCode || pop.IsNGNickName) && (!studentCodeUpdateFlg || isApiStudentCodeSuccess) && (!nickNameUpdateFlg || isApiNickNameSuccess))
                    {
                        bool isWait = false;
                        // After the entry popup closes, a completion popup with the code group
                        // visible is placed under uGuiCanvas. Either its first Button or a Button
                        // added to its Image child dismisses it, and the loop waits for that.
                        yield return pop.CloseAnim();
                        GameObject prefab = Resources.Load<GameObject>("Prefabs/UI/solvitra_group_login_comp_popup");
                        GameObject popup = Instantiate(prefab, GameObject.Find("uGuiCanvas").transform);
                        popup.transform.Find("regist_comp_pop/group").gameObject.SetActive(false);
                        popup.transform.Find("regist_comp_pop/codeGroup").gameObject.SetActive(true);
                        popup.GetComponentInChildren<Button>().onClick.AddListener(delegate
                        {
                            Destroy(popup);
                            isWait = true;
                        });
                        Button decideButton = popup.transform.Find("Image").gameObject.AddComponent<Button>();
                        decideButton.transition = Selectable.Transition.None;
                        decideButton.onClick.AddListener(delegate
                        {
                            Destroy(popup);
                            isWait = true;
                        });
                        while (!isWait)
                        {
                            yield return null;
                        }

                        // The entry popup is released only after the completion popup has been
                        // dismissed.
                        pop.Release();
                    }
                }
            }
        }

        // Hooks the OK action to okButtonClick and the back action to BackClick. BackClick is a
        // local function, so it can be named here before its declaration.
        pop.DataRepair("ユーザー情報の登録", null, null, () => { okButtonClick(); }, () => { BackClick(); }, null, null);

        void BackClick()
        {
            // Going back abandons input: the popup is released and the app returns to the Boot
            // scene.
            pop.Release();
            SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Loading);
        }
    }

    /// <summary>
    /// Waits for the account API call to finish, then reports through the callbacks. Success means
    /// no error object came back. An error with code "-10000" calls errorAction, and every other
    /// error calls neither callback.
    /// </summary>
    private static IEnumerator AccountAddCode(string studentCode, Action errorAction, Action successAction)
    {
        WebApiManager.AccountAddCodeResponse webApiManagerRespons = null;
        WebApiManager.ApiConnection apiConnection = null;
        WebApiManager.Error webApiManagerError = null;

        yield return WebApiManager.Instance.AccountAddCode(studentCode, (res, apiRet) =>
             {
                 webApiManagerRespons = res;
                 apiConnection = apiRet;
             }, (error) =>
             {
                 webApiManagerError = error;
             });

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
    /// Works the same way as AccountAddCode, but for the nickname call. Only error code "-10000"
    /// calls errorAction.
    /// </summary>
    private static IEnumerator AccountAddName(string nickName, Action errorAction, Action successAction)
    {
        WebApiManager.AccountAddNameResponse webApiManagerRespons = null;
        WebApiManager.ApiConnection apiConnection = null;
        WebApiManager.Error webApiManagerError = null;

        yield return WebApiManager.Instance.AccountAddName(nickName, (res, apiRet) =>
             {
                 webApiManagerRespons = res;
                 apiConnection = apiRet;
             }, (error) =>
             {
                 webApiManagerError = error;
             });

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
    /// Each setter removes old listeners before adding its own, so calling SetButton again does not
    /// stack handlers.
    /// </summary>
    private void SetButton()
    {
        SetCancelButton();
        SetMaterialAddButton();
        SetContinueButton();

        void SetCancelButton()
        {
            m_cancelButton.onClick.RemoveAllListeners();
            m_cancelButton.onClick.AddListener(() =>
            {
                SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
            });
        }

        void SetMaterialAddButton()
        {
            m_materialAddButton.onClick.RemoveAllListeners();
            m_materialAddButton.onClick.AddListener(() =>
            {
                StartCoroutine(OpenMaterialAddQR());
            });
        }

        void SetContinueButton()
        {
            // Outside Solvitra mode the continue button, scroll area and class button keep their
            // designed layout.
            if (!PlayData.Instance.IsSolvitraFlag)
            {
                return;
            }
            // Continuing needs all three saved IDs to be non-zero. If any one is 0, the continue
            // button is hidden.
            if (PlayData.Instance.continuationTeachingMaterialsId != 0
                && PlayData.Instance.continuationUnitId != 0
                && PlayData.Instance.continuationContentsId != 0)
            {
                m_envContinueButton.onClick.RemoveAllListeners();
                m_envContinueButton.onClick.AddListener(() =>
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.Download, SceneChanger.TransType.Loading);
                });
                m_envScrollContentLayoutGroup.padding.top = 0;
                var pos = m_envScrollContentRect.anchoredPosition;
                pos.y = -440;
                m_envScrollContentRect.anchoredPosition = pos;
                var size = m_envScrollContentRect.sizeDelta;
                size.y = 858;
                m_envScrollContentRect.sizeDelta = size;
                var pos2 = m_envClassChangeButtonRect.anchoredPosition;
                pos2.y = -296;
                m_envClassChangeButtonRect.anchoredPosition = pos2;
            }
            else
            {
                // Without the continue button, the scroll area moves up 48 units (-440 to -392)
                // and grows by 48 (858 to 906). The class-change button moves up the same 48 (-296
                // to -248).
                m_envContinueButton.gameObject.SetActive(false);
                m_envScrollContentLayoutGroup.padding.top = 0;
                var pos = m_envScrollContentRect.anchoredPosition;
                pos.y = -392;
                m_envScrollContentRect.anchoredPosition = pos;
                var size = m_envScrollContentRect.sizeDelta;
                size.y = 906;
                m_envScrollContentRect.sizeDelta = size;
                var pos2 = m_envClassChangeButtonRect.anchoredPosition;
                pos2.y = -248;
                m_envClassChangeButtonRect.anchoredPosition = pos2;
            }
        }
    }

    /// <summary>
    /// If the permission check calls its callback, the user goes to the Title scene instead of the
    /// QR scanner. Otherwise the MaterialAddQR scene loads.
    /// </summary>
    private IEnumerator OpenMaterialAddQR()
    {
        var isBrake = false;
        yield return isRuntimePermissionController.CheckPermissionCamera(() =>
        {
            isBrake = true;
        });

        if (isBrake)
        {
            SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Base);
            yield break;
        }

        SceneChanger.LoadScene(SceneChanger.Scene.MaterialAddQR, SceneChanger.TransType.Loading);
    }

    /// <summary>
    /// Rebuilds the class selector and material list from the login response in PlayData.
    /// ClassChange starts it again after switching class. Each run replaces the button listener and
    /// the list items, so repeated runs do not pile up.
    /// </summary>
    private IEnumerator ShowClass()
    {
        List<WebApiManager.AccountLoginResponse.AffiliationData> affiliationList = new List<WebApiManager.AccountLoginResponse.AffiliationData>();
        WebApiManager.AccountLoginResponse.AffiliationData currentAffiliation = new WebApiManager.AccountLoginResponse.AffiliationData();

        // Returns false, and stops ShowClass, when there is no class list or the sorted list is
        // empty. In both cases it shows the no-class text and the no-material text.
        bool ShowInit()
        {
            WebApiManager.AccountLoginResponse responseData = PlayData.Instance.accountLoginResponseData;
            if (responseData.affiliationList == null)
            {
                m_classChangeButtonText.text = "クラスがありません";
                m_noMaterialText.SetActive(true);
                return false;
            }

            affiliationList = responseData.affiliationList;
            SortClassList();

            if (affiliationList.Any())
            {
                // If the saved current ID is not in the sorted list, the first entry becomes
                // current and its ID is written back to PlayData.
                var current = affiliationList.FirstOrDefault(x => x.id == PlayData.Instance.CurrentAffiliationID);
                if (current != null)
                {
                    currentAffiliation = current;
                }
                else
                {
                    PlayData.Instance.CurrentAffiliationID = affiliationList[0].id;
                    currentAffiliation = affiliationList[0];
                }

                m_classChangeButtonText.text = currentAffiliation.affiliationName;
                Debug.Log("選択中の所属：" + PlayData.Instance.CurrentAffiliationID + "," + currentAffiliation.affiliationName);
            }
            else
            {
                m_classChangeButtonText.text = "クラスがありません";
                m_noMaterialText.SetActive(true);
                return false;
            }

            return true;
        }

        // Builds a new order: classes with no time limit first, newest id first, then unexpired
        // limited classes. Limited classes are ordered by latest limit, then by id. Expired
        // classes are dropped. Example: ids 3 and 5 with no limit, 7 with a future limit and 2
        // with a past limit give 5, 3, 7.
        void SortClassList()
        {
            var noLimitList = new List<WebApiManager.AccountLoginResponse.AffiliationData>();
            var limitTimeList = new List<WebApiManager.AccountLoginResponse.AffiliationData>();

            foreach (var item in affiliationList)
            {
                if (item.limitTime != null)
                {
                    // A limit equal to the current time still counts as unexpired.
                    if (!(DateTime.Now > item.limitTime))
                    {
                        limitTimeList.Add(item);
                    }
                }
                else
                {
                    noLimitList.Add(item);
                }
            }

            var retNoLimitList = noLimitList.OrderByDescending(x => x.id).ToList();
            limitTimeList = limitTimeList.OrderByDescending(x => x.limitTime).ThenByDescending(x => x.id).ToList();
            retNoLimitList.AddRange(limitTimeList);

            affiliationList = retNoLimitList;
        }

        void SetClassChangeButton()
        {
            m_classChangeButton.onClick.RemoveAllListeners();
            m_classChangeButton.onClick.AddListener(ClassChange);
        }

        // The class popup's callback works only when a different class is picked. Picking the
        // current class just closes the popup.
        void ClassChange()
        {
            GameObject popupObj = PopupManager.GetClassChangePopup(null);
            var comp = popupObj.GetComponent<PopupClassChange>();
            comp.DataRepair(null, null, null, delegate { PopupManager.ReleasePopup_ClassChange(); }, null, null, null);
            comp.PopupDataRepair(affiliationList, (int affiliationId) =>
            {
                IEnumerator TurnEvent()
                {
                    var data = affiliationList.FirstOrDefault(x => x.id == affiliationId);
                    if (PlayData.Instance.CurrentAffiliationID != affiliationId)
                    {
                        if (data != null)
                        {
                            // Materials are refetched only for a class whose start time has
                            // passed. The new list is stored on the matching entry in PlayData's
                            // login response, which the restarted ShowClass reads. A failed fetch
                            // is ignored, and the stored list stays as it was.
                            if (data.startTime != null && data.startTime < System.DateTime.Now)
                            {
                                yield return WebApiManager.Instance.MaterialList(affiliationId, (res, apiRet) =>
                                {
                                    var modifyAffiliation = PlayData.Instance.accountLoginResponseData.affiliationList.FirstOrDefault(x => x.id == affiliationId);
                                    if (modifyAffiliation != null)
                                    {
                                        modifyAffiliation.teachingMaterialClassList = res.materialClassList;
                                    }
                                }, _ => { });
                            }
                        }
                        PlayData.Instance.CurrentAffiliationID = affiliationId;
                        // The restart happens before the popup finishes closing, so the list is
                        // rebuilt behind the closing animation.
                        StartCoroutine(ShowClass());
                    }

                    yield return comp.CloseAnim();
                    PopupManager.ReleasePopup_ClassChange();
                }

                StartCoroutine(TurnEvent());
            });
        }

        void ShowList()
        {
            var materialList = currentAffiliation.teachingMaterialClassList;

            // Unity's Destroy takes effect at the end of the frame, so the old items are removed
            // after the new ones are added this frame.
            foreach (Transform tmp in m_scrollContent)
            {
                Destroy(tmp.gameObject);
            }

            if (materialList != null && materialList.Count > 0)
            {
                for (int i = 0; i < materialList.Count; i++)
                {
                    // Materials whose limit time has passed get no list item. The no-material text
                    // is hidden whenever the list is non-empty, even if every item was skipped.
                    if (materialList[i].limitTime != null && System.DateTime.Now > materialList[i].limitTime)
                    {
                        continue;
                    }

                    // The prefab depends on Solvitra mode: one prefab for Solvitra mode and
                    // another for other modes.
                    GameObject obj = Instantiate(PlayData.Instance.IsSolvitraFlag ? m_envListButtonPrefab : m_listButtonPrefab);
                    obj.transform.SetParent(m_scrollContent, false);
                    var comp = obj.GetComponent<TeachingMaterialListContentController>();
                    // The copy gives each click handler its own index. The loop variable i is
                    // shared by every iteration of a for loop.
                    var index = i;
                    comp.SetData(materialList[index].teachingMaterialName, materialList[index].startTime, materialList[index].limitTime, currentAffiliation.startTime, currentAffiliation.limitTime,
                        delegate
                        {
                            ClassMaterialSet(index, comp);
                        });
                }

                m_noMaterialText.SetActive(false);
            }
            else
            {
                m_noMaterialText.SetActive(true);
            }

            // In Solvitra mode a click stores the selection through the static method and toggles
            // the item open or closed. The layout callback resizes the content. Other modes go
            // through the group-mode confirmation.
            void ClassMaterialSet(int index, TeachingMaterialListContentController comp)
            {
                if (PlayData.Instance.IsSolvitraFlag)
                {
                    // The class name is given so that the static method is called. The local
                    // function of the same name would also release a popup and clear the list.
                    TeachingMaterialListController.ClassMaterialSetPlayData(currentAffiliation, materialList[index]);
                    comp.OpenCloseChange(materialList[index].teachingMaterialID, materialList[index].teachingMaterialName, currentAffiliation.id, m_envListVerticalLayoutGroup,  () => m_envContentSizeFitter.SetLayoutVertical());
                }
                else
                {
                    ClassMaterialLogin(currentAffiliation, materialList[index]);
                }
            }
        }

        // Waits until no scene change is in progress, then clears the flag before showing the
        // snack bar, so it appears once.
        IEnumerator SnackBarShow()
        {
            if (!PlayData.Instance.IsMaterialAddSnackBar)
            {
                yield break;
            }

            while (SceneController.Instance.isChangeScene)
            {
                yield return null;
            }
            PlayData.Instance.IsMaterialAddSnackBar = false;
            yield return m_snackBar.Show();
        }

        void ClassMaterialLogin(WebApiManager.AccountLoginResponse.AffiliationData data, WebApiManager.AccountLoginResponse.TeachingMaterialClass materialdata)
        {
            if (m_isLoginWait)
            {
                return;
            }
            m_isLoginWait = true;
            var retMsg = "";
            // A negative font type is stored back as 0 on the material object itself.
            if (materialdata.fontType <= -1)
            {
                materialdata.fontType = 0;
            }

            // OK stores the selection, marks the session as an organization session and loads the
            // Download scene. Cancel releases the popup and allows another attempt. retMsg adds
            // nothing to the message here.
            PopupManager.GetOkCancelPopupSmall(
                PlayData.Instance.accountLoginResponseData.organizationName + "\n" + data.affiliationName + "\nGROUP MODE を開始します。" + retMsg,
                () =>
                {
                    ClassMaterialSetPlayData(data, materialdata);
                    PlayData.Instance.isOrganization = true;
                    SceneChanger.LoadScene(SceneChanger.Scene.Download, SceneChanger.TransType.Loading);
                },
                () =>
                {
                    PopupManager.ReleasePopup();
                    m_isLoginWait = false;
                });
        }

        // Besides copying the IDs, it releases the current popup and clears the material list.
        // Unlike the static version, it neither clamps the font type nor sets isOrganization.
        void ClassMaterialSetPlayData(WebApiManager.AccountLoginResponse.AffiliationData data, WebApiManager.AccountLoginResponse.TeachingMaterialClass materialdata)
        {
            PopupManager.ReleasePopup();
            PlayData.Instance.isOrganizationID = PlayData.Instance.accountLoginResponseData.organizationID;
            PlayData.Instance.isAffiliationID = data.id;
            PlayData.Instance.affiliationName = data.affiliationName;
            PlayData.Instance.isTeachingMaterialsID = materialdata.teachingMaterialID;
            PlayData.Instance.fontID = materialdata.fontType;
            Debug.Log("フォントID＝" + materialdata.fontType);
            Debug.Log("教材ID＝" + PlayData.Instance.isTeachingMaterialsID);
            foreach (Transform tmp in m_scrollContent.transform)
            {
                Destroy(tmp.gameObject);
            }
        }

        // Setup order: the class must resolve before the button and list use currentAffiliation.
        // The snack bar comes last, after the list is built.
        if (!ShowInit())
        {
            yield break;
        }
        SetClassChangeButton();
        ShowList();
        yield return SnackBarShow();
    }

    /// <summary>
    /// Used by Solvitra-mode item clicks. It makes a negative font type 0 on the material, copies
    /// the organization, class, material and font IDs into PlayData, and marks the session as an
    /// organization session.
    /// </summary>
    internal static void ClassMaterialSetPlayData(WebApiManager.AccountLoginResponse.AffiliationData data, WebApiManager.AccountLoginResponse.TeachingMaterialClass materialdata)
    {
        if (materialdata.fontType <= -1)
        {
            materialdata.fontType = 0;
        }

        PlayData.Instance.isOrganizationID = PlayData.Instance.accountLoginResponseData.organizationID;
        PlayData.Instance.isAffiliationID = data.id;
        PlayData.Instance.affiliationName = data.affiliationName;
        PlayData.Instance.isTeachingMaterialsID = materialdata.teachingMaterialID;
        PlayData.Instance.fontID = materialdata.fontType;
        Debug.Log("PlayData.Instance.fontID:" + materialdata.fontType);
        Debug.Log("教材ID＝" + PlayData.Instance.isTeachingMaterialsID);
        PlayData.Instance.isOrganization = true;
    }
}
