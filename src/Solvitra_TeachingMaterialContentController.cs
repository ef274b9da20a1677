/*
 * Drives one collapsible teaching-material row in a Unity list: a header with name, end date and
 * optional lock cover, and a body of unit rows built from a prefab. Callers fill the header with
 * SetData or SetData2, set the popup title with SetTeachingMaterialName, and then either supply
 * units directly with SetUnitData or call SetID so OpenCloseChange2 can fetch them on first open.
 * Opening and closing animate the body's layout spacing frame by frame, resize this row, and
 * relayout the parent list. A busy flag keeps a second tap from starting a competing animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using static Project.Common.WebApiManager;
using System;
using UnityEngine.Events;

public class IOSVersion
{
  /// <summary>
  /// Returns no build number; callers get null.
  /// </summary>
  public static string GetBuildNumber ()
  {
    return null;
  }

  /// <summary>
  /// Reports 10 on every call, with no platform query.
  /// </summary>
  public static float GetSystemVersion ()
  {
    return 10;
  }
}

public class Solvitra_TeachingMaterialContentController : MonoBehaviour
{
  /// <summary>
  /// 教材名称
  /// </summary>
  [SerializeField]
  Text m_buttonText;
  /// <summary>
  /// 教材到期日
  /// </summary>
  [SerializeField]
  Text m_buttonEndDateText;
  /// <summary>
  /// ダウンロードボタン
  /// </summary>
  [SerializeField]
  Button m_okButton;

  [SerializeField]
  GameObject m_arraowIconDown;
  [SerializeField]
  GameObject m_arraowIconUp;
  [SerializeField]
  Image m_bg_Image;
  [SerializeField]
  Sprite m_bg_Open;
  [SerializeField]
  Sprite m_bg_Close;

  [SerializeField]
  RectTransform m_rectTransform;
  /// <summary>
  /// Collapsed size, captured in Start; Close restores it exactly and Open grows from it.
  /// </summary>
  Vector2 sizeDelta;
  [SerializeField]
  VerticalLayoutGroup m_unitContentLayoutGroup;

  /// <summary>
  /// Negative spacing while closed pulls the unit rows up onto each other; open spacing is
  /// maxSpace.
  /// </summary>
  int minSpace = -129;
  int maxSpace = 1;

  /// <summary>
  /// Spacing change per frame: from -129 the open steps are -104, -79, -54, -29, -4, 21, and 21 is
  /// clamped to 1, so an open takes six frames, and a close takes the same.
  /// </summary>
  int openCloseSpd = 25;

  [SerializeField]
  GameObject m_unitPrefab;

  /// <summary>
  /// Kept until replaced, because the SetData methods ignore a null action instead of clearing it.
  /// </summary>
  UnityAction m_okAction;
  [SerializeField]
  GameObject m_lockCover;
  [SerializeField]
  Text m_lockText;

  /// <summary>
  /// Every date string is parsed exactly against this pattern; any other shape counts as
  /// unparsable.
  /// </summary>
  const string dateFormatSql = "yyyy-MM-dd HH:mm:ss";

  /// <summary>
  /// Reads the header label, which the SetData methods fill; the popup name set by
  /// SetTeachingMaterialName is a separate field.
  /// </summary>
  public string TeachingMaterialName
  {
    get
    {
      return this.m_buttonText.text;
    }
  }

  public virtual void Start ()
  {
    m_bg_Image.sprite = m_bg_Close;
    if (m_okButton != null)
    {
      m_okButton.onClick.AddListener (() =>
      {
        this.OkButton ();
      });
    }

    // Must run before any open or close, since both size the row relative to this captured value.
    sizeDelta = m_rectTransform.sizeDelta;
    m_unitContentLayoutGroup.spacing = minSpace;
  }

  /// <summary>
  /// Used only as the first line of the unit confirmation popup text.
  /// </summary>
  string teachingMaterialName;

  public void SetTeachingMaterialName (OrganizationLoginAddUnitListResponse.AffiliationClass inData)
  {
    teachingMaterialName = inData.affiliationName;
  }

  public void SetTeachingMaterialName2 (OrganizationLoginAddUnitListResponse2.AffiliationClass2 inData,bool isOrganization = false)
  {
    if (isOrganization)
    {
      teachingMaterialName = inData.OrganizationName;

    }
    else
    {
      teachingMaterialName = inData.affiliationName;

    }
  }
		
  public void SetTeachingMaterialName (string name)
  {
    teachingMaterialName = name;
  }
		
  /// <summary>
  /// Shows the cover only when startTime parses and lies in the future by local clock; an
  /// unparsable or past time leaves the row unlocked.
  /// </summary>
  public void SetLock (string startTime)
  {
    var islock = false;
    DateTime startDate;
    var isStartDate = DateTime.TryParseExact (startTime, dateFormatSql, null, System.Globalization.DateTimeStyles.None, out startDate);

    if (isStartDate)
    {
      Debug.Log (string.Format ("DateTime.Now:{0} > startDate:{1}", DateTime.Now, startDate));
      if (DateTime.Now < startDate)
      {
        islock = true;
      }
    }
	
    if (islock)
    {
      m_lockCover.SetActive (true);
      // Only the date part is shown, so a start at 09:00 on some day displays that day alone.
      m_lockText.text = string.Format ("{0}年{1}月{2}日からご利用いただけます", startDate.Year, startDate.Month, startDate.Day);
    }
    else
    {
      m_lockCover.SetActive (false);
    }
  }

  /// <summary>
  /// Feeds the extra height added when an open finishes.
  /// </summary>
  int unitContentNum;

  /// <summary>
  /// Stays null until a unit list with at least one entry is built; both opens stop early on null,
  /// so a close never sees it null.
  /// </summary>
  RectTransform unitContentLastIndexRectTransform;

  /// <summary>
  /// Appends one row per unit without removing rows already there, so calling it again adds
  /// duplicates.
  /// </summary>
  public void SetUnitData (OrganizationLoginAddUnitListResponse.TeachingMaterialClass teachingMaterialdata)
  {
    unitContentNum = teachingMaterialdata.unitDatas.Count;
    for (int i = 0; i < teachingMaterialdata.unitDatas.Count; i++)
    {
      var data = teachingMaterialdata.unitDatas [i];
      var obj = GameObject.Instantiate<GameObject> (m_unitPrefab);
      obj.transform.SetParent (m_unitContentLayoutGroup.transform, false);
      var unitContent = obj.GetComponent<Solvitra_TeachingMaterialUnitContentController> ();
      // data is declared inside the loop, so each row's callback keeps its own unit.
      unitContent.SetData (data.unitTitle, () =>
        {
          var popup = PopupManager.GetSolvitra_OkCancelSmallPopup ().GetComponent<Solvitra_PopupTeachingMaterialConfirm> ();

          // Confirming releases the popup, requests the download scene, stores the unit id and
          // zeroes the three continuation ids; cancelling only releases the popup.
          popup.DataRepair ("教材選択", teachingMaterialName + "\n" + data.unitTitle, "この教材の内容を学びますか？", () =>
            {
              PopupManager.ReleasePopupSolvitra_OkCancelSmall ();
              SceneChanger.LoadScene (SceneChanger.Scene.Download, SceneChanger.TransType.Loading);
              PlayData.Instance.unitID = data.unitId;
              PlayData.Instance.continuationTeachingMaterialsId = 0;
              PlayData.Instance.continuationUnitId = 0;
              PlayData.Instance.continuationContentsId = 0;
            }, () =>
            {
              PopupManager.ReleasePopupSolvitra_OkCancelSmall ();

            });

          popup.PopupExpansion ();
        });

      // Only the final row is marked as the end and remembered, since its position sets the open
      // height.
      if (i == teachingMaterialdata.unitDatas.Count - 1)
      {
        unitContent.SetEndContent ();
        unitContentLastIndexRectTransform = obj.GetComponent<RectTransform> ();
      }
    }
  }


  /// <summary>
  /// Builds the same rows, but a tap only shows a notice that the material cannot be downloaded on
  /// this device.
  /// </summary>
  public void SetUnitData (MaterialUnitListResponse teachingMaterialdata)
  {
    unitContentNum = teachingMaterialdata.unitDatas.Count;
    for (int i = 0; i < teachingMaterialdata.unitDatas.Count; i++)
    {
      var data = teachingMaterialdata.unitDatas [i];
      var obj = GameObject.Instantiate<GameObject> (m_unitPrefab);
      obj.transform.SetParent (m_unitContentLayoutGroup.transform, false);
      var unitContent = obj.GetComponent<Solvitra_TeachingMaterialUnitContentController> ();
      unitContent.SetData (data.unitTitle, () =>
        {
          Project.Common.PopupManager.GetSolvitra_OkMediumPopup ().GetComponent<Solvitra_PopupController> ().DataRepair ("教材選択", "教材をダウンロードできません", "この教材はご利用の端末に対応しておりません。iOSもしくはAndroid端末にアプリをインストールしてご利用ください。",()=> {
            Project.Common.PopupManager.ReleasePopupSolvitra_OkMedium();
          });
        });

      if (i == teachingMaterialdata.unitDatas.Count - 1)
      {
        unitContent.SetEndContent ();
        unitContentLastIndexRectTransform = obj.GetComponent<RectTransform> ();
      }
    }
  }

  public void SetData (OrganizationLoginAddUnitListResponse.AffiliationClass inData, UnityAction okAction = null)
  {
    this.m_buttonText.text = inData.affiliationName;
    if (okAction != null)
    {
      this.m_okAction = okAction;
    }
  }

  /// <summary>
  /// A null inData leaves the header text unchanged while still taking a non-null action.
  /// </summary>
  public void SetData2 (OrganizationLoginAddUnitListResponse2.AffiliationClass2 inData, UnityAction okAction = null , bool isOrganization = false)
  {
    if (inData != null)
    {
      if (isOrganization)
      {
        this.m_buttonText.text = inData.OrganizationName;
      }
      else
      {
        this.m_buttonText.text = inData.affiliationName;
      }
    }

    if (okAction != null)
    {
      this.m_okAction = okAction;
    }
  }

  /// <summary>
  /// The end label shows the earlier of the two parsed dates, or whichever one parses; if the
  /// affiliation ends before the material, its date is shown.
  /// </summary>
  public void SetData (string name,string materialEndDate,string affiliationEndDate, UnityAction okAction = null)
  {
    this.m_buttonText.text = name;
    
    DateTime materialEndDT;
    bool isMaterialEndDT = DateTime.TryParseExact (materialEndDate, dateFormatSql, null, System.Globalization.DateTimeStyles.None, out materialEndDT);

    if (isMaterialEndDT)
    {
      DateTime affiliationEndDT;
      bool isAffiliationEndDT = DateTime.TryParseExact (affiliationEndDate, dateFormatSql, null, System.Globalization.DateTimeStyles.None, out affiliationEndDT);

      if (isAffiliationEndDT)
      {
        DateTime endDate = materialEndDT > affiliationEndDT ? affiliationEndDT : materialEndDT;
        this.m_buttonEndDateText.text = string.Format ("{0}年{1}月{2}日まで", endDate.Year, endDate.Month, endDate.Day);
      }
      else
      {
        this.m_buttonEndDateText.text = string.Format ("{0}年{1}月{2}日まで", materialEndDT.Year, materialEndDT.Month, materialEndDT.Day);
      }

    }
    else
    {
      DateTime affiliationEndDT;
      bool isAffiliationEndDT = DateTime.TryParseExact (affiliationEndDate, dateFormatSql, null, System.Globalization.DateTimeStyles.None, out affiliationEndDT);

      if (isAffiliationEndDT)
      {
        this.m_buttonEndDateText.text = string.Format ("{0}年{1}月{2}日まで", affiliationEndDT.Year, affiliationEndDT.Month, affiliationEndDT.Day);
      }
      else
      {
        // With neither date parsable the label is hidden rather than left blank.
        this.m_buttonEndDateText.gameObject.SetActive (false);
      }
    }
				

    if (okAction != null)
    {
      this.m_okAction = okAction;
    }
  }

  int m_affiliationId;
  int m_materialId;

  /// <summary>
  /// Must be called before OpenCloseChange2's first open, because the unit list request uses these
  /// ids.
  /// </summary>
  public void SetID (int materialId, int affiliationId)
  {
    m_materialId = materialId;
    m_affiliationId = affiliationId;
  }

  void OkButton ()
  {
    if (m_okAction != null)
    {
      this.m_okAction.Invoke ();
    }
  }

  /// <summary>
  /// Set at the start of each animation, so the next tap already picks the other direction.
  /// </summary>
  bool isOpen;

  /// <summary>
  /// Set while an animation or fetch runs; both toggle methods return at once while it is true.
  /// </summary>
  bool isOpeningorClosing;

	
  /// <summary>
  /// Toggles using units already supplied through SetUnitData; verticalLayoutGroup is the enclosing
  /// list, relaid each frame so rows below follow, and contentUpdateAction runs once when the
  /// animation ends.
  /// </summary>
  public void OpenCloseChange (VerticalLayoutGroup verticalLayoutGroup, Action contentUpdateAction)
  {
    if (isOpeningorClosing)
      return;

    if (!isOpen)
    {
      StartCoroutine (Open ());
    }
    else
    {		
      StartCoroutine (Close ());
    }

    IEnumerator Open ()
    {
      // With no unit rows there is nothing to measure, so the row stays closed.
      if (unitContentLastIndexRectTransform == null)
        yield break;
      isOpeningorClosing = true;
      m_arraowIconDown.SetActive (false);
      m_arraowIconUp.SetActive (true);
      m_bg_Image.sprite = m_bg_Open;
      isOpen = true;
      // The 1000-frame cap only bounds the loop; the clamp below ends it after six frames.
      for (int i = 0; i < 1000; i++)
      {
        m_unitContentLayoutGroup.spacing += openCloseSpd;
        // Subtracting the last row's local y grows the height as that row moves further below the
        // origin.
        m_rectTransform.sizeDelta = new Vector2 (sizeDelta.x, sizeDelta.y - unitContentLastIndexRectTransform.localPosition.y);

        if (m_unitContentLayoutGroup.spacing > maxSpace)
        {
          m_unitContentLayoutGroup.spacing = maxSpace;
          // Final height tweak grows by 6 per unit from -38; with 5 units it is -8, with 7 it is
          // +4.
          int height = -38 + unitContentNum * 6;
          m_rectTransform.sizeDelta = new Vector2 (sizeDelta.x, sizeDelta.y - unitContentLastIndexRectTransform.localPosition.y + height);
          verticalLayoutGroup.CalculateLayoutInputVertical ();
          verticalLayoutGroup.SetLayoutVertical ();
          contentUpdateAction ();
          isOpeningorClosing = false;
          isOpen = true;
          yield break;
        }
        verticalLayoutGroup.SetLayoutVertical ();
        yield return null;
      }
    }

    IEnumerator Close ()
    {
      isOpeningorClosing = true;
      m_arraowIconDown.SetActive (true);
      m_arraowIconUp.SetActive (false);
      m_bg_Image.sprite = m_bg_Close;
      isOpen = false;
      for (int i = 0; i < 1000; i++)
      {
        m_unitContentLayoutGroup.spacing -= openCloseSpd;
        m_rectTransform.sizeDelta = new Vector2 (sizeDelta.x, sizeDelta.y - unitContentLastIndexRectTransform.localPosition.y);

        // From 1 the close steps reach -149 on the sixth frame, which is clamped to -129 and
        // restores the collapsed size.
        if (m_unitContentLayoutGroup.spacing < minSpace)
        {
          m_unitContentLayoutGroup.spacing = minSpace;
          m_rectTransform.sizeDelta = sizeDelta;
          verticalLayoutGroup.CalculateLayoutInputVertical ();
          verticalLayoutGroup.SetLayoutVertical ();
          contentUpdateAction ();
          isOpeningorClosing = false;
          isOpen = false;
          yield break;
        }
        verticalLayoutGroup.SetLayoutVertical ();
        yield return null;
      }
    }
  }

  /// <summary>
  /// Same toggle, but the first open fetches the unit list from the web API before animating.
  /// </summary>
  public void OpenCloseChange2 (VerticalLayoutGroup verticalLayoutGroup, Action contentUpdateAction)
  {
    if (isOpeningorClosing)
      return;

    if (!isOpen)
    {
      StartCoroutine (Open2 ());
    }
    else
    {
      StartCoroutine (Close2 ());
    }

    IEnumerator Open2 ()
    {
      isOpeningorClosing = true;
      // The success callback sets this flag, so later opens reuse the rows built from the first
      // response.
      if (!isUnitListConnectFinish)
      {
        var isError = false;
        var materialUnitListResponse = new MaterialUnitListResponse ();
        yield return WebApiManager.Instance.MaterialUnitList (m_materialId, m_affiliationId, (res, apiRet) =>
          {
            materialUnitListResponse = res;
            isUnitListConnectFinish = true;
          }, (error) =>
          {
            isError = true;
          });

        // On error the busy flag is cleared and the row stays closed, so the next tap tries the
        // request again.
        if (isError)
        {
          isOpeningorClosing = false;
          yield break;
        }
        else
        {
          SetUnitData (materialUnitListResponse);
        }
      }
      // With no unit rows there is nothing to measure, so the row stays closed.
      if (unitContentLastIndexRectTransform == null)
      {
        isOpeningorClosing = false;
        yield break;
      }
      m_arraowIconDown.SetActive (false);
      m_arraowIconUp.SetActive (true);
      m_bg_Image.sprite = m_bg_Open;
      isOpen = true;
      for (int i = 0; i < 1000; i++)
      {
        m_unitContentLayoutGroup.spacing += openCloseSpd;
        m_rectTransform.sizeDelta = new Vector2 (sizeDelta.x, sizeDelta.y - unitContentLastIndexRectTransform.localPosition.y);

        if (m_unitContentLayoutGroup.spacing > maxSpace)
        {
          m_unitContentLayoutGroup.spacing = maxSpace;
          int height = -38 + unitContentNum * 6;
          m_rectTransform.sizeDelta = new Vector2 (sizeDelta.x, sizeDelta.y - unitContentLastIndexRectTransform.localPosition.y + height);
          verticalLayoutGroup.CalculateLayoutInputVertical ();
          verticalLayoutGroup.SetLayoutVertical ();
          contentUpdateAction ();
          isOpeningorClosing = false;
          isOpen = true;
          yield break;
        }
        verticalLayoutGroup.SetLayoutVertical ();
        yield return null;
      }
    }

    IEnumerator Close2 ()
    {
      isOpeningorClosing = true;
      m_arraowIconDown.SetActive (true);
      m_arraowIconUp.SetActive (false);
      m_bg_Image.sprite = m_bg_Close;
      isOpen = false;
      for (int i = 0; i < 1000; i++)
      {
        m_unitContentLayoutGroup.spacing -= openCloseSpd;
        m_rectTransform.sizeDelta = new Vector2 (sizeDelta.x, sizeDelta.y - unitContentLastIndexRectTransform.localPosition.y);

        if (m_unitContentLayoutGroup.spacing < minSpace)
        {
          m_unitContentLayoutGroup.spacing = minSpace;
          m_rectTransform.sizeDelta = sizeDelta;
          verticalLayoutGroup.CalculateLayoutInputVertical ();
          verticalLayoutGroup.SetLayoutVertical ();
          contentUpdateAction ();
          isOpeningorClosing = false;
          isOpen = false;
          yield break;
        }
        verticalLayoutGroup.SetLayoutVertical ();
        yield return null;
      }
    }
  }

  /// <summary>
  /// Set only by a successful unit list response; it is never reset in this class.
  /// </summary>
  bool isUnitListConnectFinish;


}
