/*
 * Drives one row of a teaching-material list. SetData fills in the name, an end-date label taken
 * from the earlier of two end dates, and a lock cover showing the later of two future start dates;
 * the row's button passes clicks to the stored okAction. When IsSolvitraFlag is set, the row also
 * opens and closes like an accordion. OpenCloseChange fetches the material's units from the web
 * API once and creates a unit row for each. It then changes the unit layout's spacing a step per
 * frame between minSpace and maxSpace, resizing m_envRect from the height captured in Start.
 * isOpeningorClosing drops taps that arrive while this is running.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TeachingMaterialListContentController : MonoBehaviour
{
    [SerializeField] private Button m_button;
    [SerializeField] private RectTransform m_materialNameTextParent;
    [SerializeField] private Text m_materialNameText;
    [SerializeField] private Text m_endDateText;

    [SerializeField] private GameObject m_envArraowIconDown;
    [SerializeField] private GameObject m_envArraowIconUp;
    [SerializeField] private Image m_envBgImage;
    [SerializeField] private Sprite m_envBgOpen;
    [SerializeField] private Sprite m_envBgClose;
    [SerializeField] private RectTransform m_envRect;
    [SerializeField] private VerticalLayoutGroup m_envUnitContentLayoutGroup;
    [SerializeField] private GameObject m_envUnitPrefab;
    /// <summary>
    /// Spacing change per frame. Opening starts at minSpace -129 and goes -104, -79, -54, -29, -4,
    /// 21; 21 passes maxSpace 1, so the sixth frame clamps it to 1. Closing mirrors this and takes
    /// six steps down from 1 to -149, which is clamped to -129.
    /// </summary>
    private int openCloseSpd = 25;
    private int minSpace = -129;
    private int maxSpace = 1;
    
    [SerializeField] private GameObject m_lockCover;
    [SerializeField] private Text m_lockText;

    /// <summary>
    /// Only replaced when SetData receives a non-null action, so passing null keeps whatever action
    /// was stored before.
    /// </summary>
    private UnityAction m_okAction;
    
    //Envデータ用
    private Vector2 sizeDelta;
    /// <summary>
    /// Set for the whole open or close coroutine, including the network wait, so OpenCloseChange
    /// ignores repeated taps until it clears.
    /// </summary>
    private bool isOpeningorClosing;
    private bool isOpen;
    /// <summary>
    /// Becomes true only in the API success callback, so a failed request leaves it false and the
    /// next open tries the request again.
    /// </summary>
    private bool isUnitListConnectFinish;
    /// <summary>
    /// Unit count from the last response; the open animation uses it to size the final padding
    /// adjustment.
    /// </summary>
    private int unitContentNum;
    /// <summary>
    /// Stays null until a response with at least one unit arrives; opening stops early while it is
    /// null, and both animations measure height from it.
    /// </summary>
    private RectTransform unitContentLastIndexRectTransform;
   
    public void Start()
    {
        void Init()
        {
            if (!Project.Common.PlayData.Instance.IsSolvitraFlag)
            {
                return;
            }
            m_envBgImage.sprite = m_envBgClose;
            // The closed height is captured once here and is the base for all later open and close
            // sizing; it is only taken in the Solvitra edition.
            sizeDelta = m_envRect.sizeDelta;
            // Starts the unit list at the closed spacing, which is the same value the close
            // animation clamps back to.
            m_envUnitContentLayoutGroup.spacing = minSpace;
        }

        void SetOkButton()
        {
            // Registered once. The lambda calls OnClickOkButton, which reads m_okAction on each
            // click, so a later SetData can change the action without adding listeners.
            m_button.onClick.AddListener(() =>
            {
                OnClickOkButton();
            });
        }

        Init();
        SetOkButton();
    }

    /// <summary>
    /// Runs four local steps in order: fill the texts, adjust the layout for long names, store the
    /// action, then apply the lock state.
    /// </summary>
    public void SetData(
        string name, 
        DateTime? startDate, 
        DateTime? endDate, 
        DateTime? affiliationStartDate,
        DateTime? affiliationEndDate,
        UnityAction okAction)
    {
        void SetData()
        {
            //教材名
            m_materialNameText.text = name;

            //期間
            //教材アサインあり、所属企業のアサインあり
            if (endDate != null && affiliationEndDate != null)
            {
                // Shows whichever deadline comes first. For example, a material end of March 31
                // and an affiliation end of February 28 display February 28.
                var endLimitDate = endDate < affiliationEndDate ? endDate : affiliationEndDate;
                m_endDateText.text = String.Format("{0}年{1}月{2}日まで", endLimitDate?.Year, endLimitDate?.Month, endLimitDate?.Day);
             
            }
            //教材アサインあり、所属企業のアサインなし
            else if (endDate != null && affiliationEndDate == null)
            {
                m_endDateText.text = String.Format("{0}年{1}月{2}日まで", endDate?.Year, endDate?.Month, endDate?.Day);
            }
            //教材アサインなし、所属企業のアサインあり
            else if (endDate == null && affiliationEndDate != null)
            {
                m_endDateText.text = String.Format("{0}年{1}月{2}日まで", affiliationEndDate?.Year, affiliationEndDate?.Month, affiliationEndDate?.Day);

            }
            else
            {
                // With neither end date present, the date label is hidden instead of left with
                // stale or empty text.
                m_endDateText.gameObject.SetActive(false);
            }
        }

        void TextPositionAdjust()
        {
            RectTransform textRectTransform = m_materialNameText.GetComponent<RectTransform>();
            // preferredWidth is the width the text wants on a single line, so a value above the
            // rect's width means the name wraps to more lines.
            var preWidth = m_materialNameText.preferredWidth;
            var rectWidth = textRectTransform.rect.width;

            if (Project.Common.PlayData.Instance.IsSolvitraFlag)
            {
                if (preWidth > rectWidth)
                {
                    m_materialNameText.lineSpacing = 0.9f;
                    // For a wrapped name, the text gets a fixed 488 by 88 box with tighter line
                    // spacing, and its parent moves to y 59 so both lines fit.
                    m_materialNameText.GetComponent<RectTransform>().sizeDelta = new Vector2(488, 88);
                    m_materialNameTextParent.anchoredPosition = new Vector2(m_materialNameTextParent.anchoredPosition.x, 59);
                }
            }
            else
            {
                //名前が長文の場合
                if (preWidth > rectWidth)
                {
                    // Outside IsSolvitraFlag, a wrapped name uses a 600 by 97 box at y 9, and the
                    // end-date label moves to y 12 to make room.
                    m_materialNameText.lineSpacing = 0.7f;
                    RectTransform materialNameTextRectTransform = m_materialNameText.GetComponent<RectTransform>();
                    materialNameTextRectTransform.anchoredPosition =
                        new Vector2(materialNameTextRectTransform.anchoredPosition.x, 9);
                    materialNameTextRectTransform.sizeDelta = new Vector2(600, 97);
                    RectTransform endDateTextRectTransform = m_endDateText.GetComponent<RectTransform>();
                    endDateTextRectTransform.anchoredPosition =
                        new Vector2(endDateTextRectTransform.anchoredPosition.x, 12);
                }
            }
        }

        void SetOkButton()
        {
            if (okAction != null)
            {
                m_okAction = okAction;
            }
        }

        //Lock状態設定
        void SetLock()
        {
            //所属企業の開始日 or 教材割り当ての開始日が本日より未来は利用不可
            if (affiliationStartDate > DateTime.Now || startDate > DateTime.Now)
            {
                // Comparing a null date with now yields false, so a missing start never locks the
                // row. The cover appears only when at least one given start date is later than the
                // current time.
                m_lockCover.SetActive(true);
               
                if (startDate != null && affiliationStartDate != null)
                {
                    // The later start wins, because the row is usable only once both have passed.
                    // For example, April 1 and May 1 display May 1.
                    var lockDate = startDate > affiliationStartDate ? startDate : affiliationStartDate;
                    m_lockText.text = String.Format("{0}年{1}月{2}日からご利用いただけます", lockDate?.Year, lockDate?.Month, lockDate?.Day);
                }
                else if (startDate != null)
                {
                    m_lockText.text = String.Format("{0}年{1}月{2}日からご利用いただけます", startDate?.Year, startDate?.Month, startDate?.Day);
                }
                else if (affiliationStartDate != null)
                {
                    m_lockText.text = String.Format("{0}年{1}月{2}日からご利用いただけます", affiliationStartDate?.Year, affiliationStartDate?.Month, affiliationStartDate?.Day);
                }
                else
                {
                    m_lockText.gameObject.SetActive(false);
                }
                // Disabling the Button component stops clicks from reaching OnClickOkButton. The
                // unlocked branch only hides the cover and leaves the button's enabled state as it
                // was.
                m_button.enabled = false;
            }
            else
            {
                m_lockCover.SetActive(false);
            }
        }
        
        SetData();
        TextPositionAdjust();
        SetOkButton();
        SetLock();
    }

    public void OpenCloseChange(int materialId, string materialName, int affiliationId,
        VerticalLayoutGroup verticalLayoutGroup, 
        Action contentUpdateAction)
    {
        // The accordion exists only with IsSolvitraFlag; without it, Start never captured
        // sizeDelta or set the closed spacing.
        if (Project.Common.PlayData.Instance.IsSolvitraFlag == false)
        {
            return;
        }
        if (isOpeningorClosing)
        {
            return;
        }
        // isOpen chooses the direction. It is set at the start of each animation, so it already
        // reflects the target state while frames run.
        if (isOpen)
        {
            StartCoroutine(UnitListContentClose(verticalLayoutGroup, contentUpdateAction));
        }
        else
        {
            StartCoroutine(UnitListContentOpen(materialId, materialName, affiliationId, verticalLayoutGroup, contentUpdateAction));
        }
    }
    /// <summary>
    /// [Solvitra案件 限定]
    /// 選択された教材に紐づくUnitのリストを表示する
    /// </summary>
    /// <returns></returns>
    private IEnumerator UnitListContentOpen(
        int materialId,
        string materialName,
        int affiliationId,
        VerticalLayoutGroup verticalLayoutGroup,
        Action contentUpdateAction)
    {
        // Set before the first yield, so a second tap during the API wait is ignored and two
        // fetches or two sets of unit rows are never started.
        isOpeningorClosing = true;

        //Unitデータを取得する
        if (isUnitListConnectFinish == false)
        {
            //リクエスト通信中
            bool isError = false;
            Project.Common.WebApiManager.MaterialUnitListResponse MaterialUnitListResponse = new Project.Common.WebApiManager.MaterialUnitListResponse();
            // Waits on the request. The success callback stores the response and marks the fetch
            // done; the error callback only raises isError.
            yield return Project.Common.WebApiManager.Instance.MaterialUnitList(materialId, affiliationId,
                (res, apiRet) =>
                {
                    MaterialUnitListResponse = res;
                    isUnitListConnectFinish = true;
                },
                (error) =>
                {
                    isError = true;
                });

            // On failure the row stays closed with its icons and background unchanged, and the
            // fetch flag remains false for a retry.
            if (isError)
            {
                //リクエスト失敗
                isOpeningorClosing = false;
                yield break;
            }

            // Unit rows are built only after the first successful fetch; later opens reuse them
            // and skip the network.
            CreatUnitList(MaterialUnitListResponse, materialName);
        }

        //Unitが無い場合は展開しない
        if (unitContentLastIndexRectTransform == null)
        {
            // An empty unit list leaves nothing to show. Because the fetch still counts as
            // finished, every later open stops here without a new request.
            isOpeningorClosing = false;
            yield break;
        }

        //アイコンの矢印上下切り替え
        m_envArraowIconDown.SetActive(false);
        m_envArraowIconUp.SetActive(true);

        //コンテンツ背景画像切り替え
        m_envBgImage.sprite = m_envBgOpen;

        isOpen = true;

        //Unitリスト展開
        for (int i = 0; i < 1000; ++i)
        {
            // Spacing grows each frame and pushes the unit rows apart; the closed height is then
            // grown by how far the last row sits below its parent's origin.
            m_envUnitContentLayoutGroup.spacing += openCloseSpd;

            //Cncontent
            m_envRect.sizeDelta = new Vector2(sizeDelta.x, sizeDelta.y + -unitContentLastIndexRectTransform.localPosition.y);

            //決定したspacingへ達するならlimitまで開き処理終了
            if (m_envUnitContentLayoutGroup.spacing > maxSpace)
            {
                //Space成形
                m_envUnitContentLayoutGroup.spacing = maxSpace;

                // Final height correction that grows with the unit count: 3 units give -38 + 18 =
                // -20, and 10 units give +22.
                int addAdjustPaddingValue = (-38 + unitContentNum * 6);  
                
                //Cncontent
                m_envRect.sizeDelta = new Vector2(sizeDelta.x, sizeDelta.y + -unitContentLastIndexRectTransform.localPosition.y + addAdjustPaddingValue);
                // Recalculates and applies the outer list's layout at the final size, then calls
                // contentUpdateAction so the caller can refresh its content after this row's
                // height changes.
                verticalLayoutGroup.CalculateLayoutInputVertical();
                verticalLayoutGroup.SetLayoutVertical();
                contentUpdateAction();

                isOpeningorClosing = false;
                isOpen = true;
                //ここまで来たら展開を終了する
                yield break;
            }
            
            //アコーディオン展開アニメーションを実施
            verticalLayoutGroup.SetLayoutVertical();
            
            //フレーム待ち
            yield return null;
        }
    }

    //Unit一覧分のコンテンツを生成する
    private void CreatUnitList(Project.Common.WebApiManager.MaterialUnitListResponse teachingMaterialdata, string materialName)
    {
        // Stored before the rows are created, for the padding calculation in the open animation.
        unitContentNum = teachingMaterialdata.unitDatas.Count;
        for (int i = 0; i < teachingMaterialdata.unitDatas.Count; i++)
        {
            var data = teachingMaterialdata.unitDatas[i];
            //コンテンツ生成
            GameObject content = Instantiate(m_envUnitPrefab);

            //Unit一覧追加
            content.transform.SetParent(m_envUnitContentLayoutGroup.transform, false);

            // Each unit row's click action captures this unit's data and materialName. It runs
            // later, when that row is pressed.
            Solvitra_TeachingMaterialUnitContentController contentCont =
                content.GetComponent<Solvitra_TeachingMaterialUnitContentController>();

            //コンテンツにデータを設定
            contentCont.SetData(data.unitTitle,
                () =>
                {
                    //アサインのあるサービス版ならアサイン削除をしないで教材ダウンロード画面にいく
                    if (Project.Common.PlayData.Instance.IsPaidAccount)
                    {
                        //PopupManager
                        Solvitra_PopupTeachingMaterialConfirm popup = Project.Common.PopupManager.GetSolvitra_OkCancelSmallPopup().
                            GetComponent<Solvitra_PopupTeachingMaterialConfirm>();

                        // Arguments in order are title, the material and unit names on two lines,
                        // the question, the OK action and the cancel action.
                        popup.DataRepair("教材選択",
                            materialName + "\n"+ data.unitTitle,
                            "この教材の内容を学びますか？",
                            () => {
                                // The popup is released before the scene change starts. The chosen
                                // material name and unit id are then written to PlayData, and the
                                // continuation ids are set to 0.
                                Project.Common.PopupManager.ReleasePopupSolvitra_OkCancelSmall();

                                //教材DLへ遷移
                                Project.Common.SceneChanger.LoadScene(Project.Common.SceneChanger.Scene.Download,
                                    Project.Common.SceneChanger.TransType.Loading);

                                //プレイデータに教材名をセットしておく(Download画面で表示させたい)
                                Project.Common.PlayData.Instance.teachingMaterialName = materialName;
                                //プレイデータにUnitIdをセットしておく(Download画面で表示させたい)
                                Project.Common.PlayData.Instance.unitID = data.unitId;
                                //プレイデータにその他続きを見るデータをクリア
                                Project.Common.PlayData.Instance.continuationTeachingMaterialsId = 0;
                                Project.Common.PlayData.Instance.continuationUnitId = 0;
                                Project.Common.PlayData.Instance.continuationContentsId = 0;
                            },
                            () =>
                            {
                                Project.Common.PopupManager.ReleasePopupSolvitra_OkCancelSmall();
                            });     

                        // Displays the popup after its content and callbacks are set.
                        popup.PopupExpansion();
                    }
                    else
                    {
                        //無料版の時は教材DLの代わりにポップアップ
                        TeachingMaterialDownLoadButton();
                    }
                });

            //最後のコンテンツなら終わりを知らせる
            if (i == teachingMaterialdata.unitDatas.Count - 1)
            {
                // Only the last row is marked as the end, and its RectTransform becomes the
                // reference that both animations use for the open height.
                contentCont.SetEndContent();
                unitContentLastIndexRectTransform = content.GetComponent<RectTransform>();
            }
        }
    }

    //❎ContentをOffにする
    private IEnumerator UnitListContentClose(
        VerticalLayoutGroup verticalLayoutGroup,
        Action contentUpdateAction)
    {
        // Icons, background and isOpen switch at once, before the first frame of shrinking.
        isOpeningorClosing = true;

        m_envArraowIconDown.SetActive(true);
        m_envArraowIconUp.SetActive(false);
          
        m_envBgImage.sprite = m_envBgClose;

        isOpen = false;

        for (int i = 0; i < 1000; ++i)
        {
            // Spacing shrinks each frame. The height still follows the last row until spacing
            // passes minSpace, and then it snaps back to the exact sizeDelta captured in Start.
            m_envUnitContentLayoutGroup.spacing -= openCloseSpd;
            
            //Cncontent
            m_envRect.sizeDelta = new Vector2(sizeDelta.x, sizeDelta.y + -unitContentLastIndexRectTransform.localPosition.y);

            //決定したspacingへ達するならlimitまで開き処理終了
            if (m_envUnitContentLayoutGroup.spacing < minSpace)
            {
                //Space成形
                m_envUnitContentLayoutGroup.spacing = minSpace;

                //Cncontent
                m_envRect.sizeDelta = sizeDelta;
                // Same layout refresh and callback as at the end of opening, so the outer list
                // shrinks to match the closed row.
                verticalLayoutGroup.CalculateLayoutInputVertical();
                verticalLayoutGroup.SetLayoutVertical();
                contentUpdateAction();

                isOpeningorClosing = false;
                isOpen = false;
                //ここまで来たら展開を終了する
                yield break;
            }
            
            //アコーディオン展開アニメーションを実施
            verticalLayoutGroup.SetLayoutVertical();
            
            //フレーム待ち
            yield return null;
        }
    }
    /// <summary>
    /// Static, so it uses no row state. It shows a medium OK-only popup whose single callback
    /// releases that popup.
    /// </summary>
    internal static void TeachingMaterialDownLoadButton()
    {
        //PopupManager
        Project.Common.PopupManager.GetSolvitra_OkMediumPopup().GetComponent<Solvitra_PopupController>().DataRepair("教材選択",
            "教材をダウンロードできません",
            "この教材はご利用の端末に対応しておりません。iOSもしくはAndroid端末にアプリをインストールしてご利用ください。",
            () => {
                Project.Common.PopupManager.ReleasePopupSolvitra_OkMedium();
            },null, null, null);
    }


    /// <summary>
    /// ➡Ｏｋボタン処理
    /// </summary>
    private void OnClickOkButton()
    {
        // The select sound plays only outside the Solvitra edition.
        if (Project.Common.PlayData.Instance.IsSolvitraFlag == false)
        {
            Project.Common.SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.ButtonSelect);
        }

        // m_okAction stays null until SetData receives a non-null action, so clicks before then
        // only play the sound.
        if (m_okAction != null)
        {
            m_okAction();
        }
    }
}
