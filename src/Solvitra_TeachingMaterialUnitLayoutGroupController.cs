/*
 * Builds and animates an expandable list of units for one teaching material.
 * SetTeachingMaterialName or SetTeachingMaterialName2 stores the heading that each row's confirm
 * popup shows. SetUnitData creates one row per unit; confirming a row stores its unit ID and loads
 * the download scene. OpenCloseChange animates the layout spacing between minSpace and maxSpace.
 * OpenCloseChange2 animates the rect height between 0 and a fixed height. Both flip the shared
 * isOpen flag.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using static Project.Common.WebApiManager;
using System.Collections;
using UnityEngine.Events;

/// <summary>
/// エンビジョン教材・ユニット選択　レイアウトグループコントローラー
/// 40-1-1-7
/// </summary>
public class Solvitra_TeachingMaterialUnitLayoutGroupController : MonoBehaviour
{
	[SerializeField] private GameObject m_unitPrefab;                   //ユニットのプレハブ
	[SerializeField] private VerticalLayoutGroup m_verticalLayoutGroup; //垂直形式のレイアウトグループ
	[SerializeField] private RectTransform m_rectTransform;             //サーズ

	private bool isOpen = false;                                        //開いているか判定
	private bool isOpeningorClosing = false;                            //開閉中か判定

	/// <summary>
	/// OpenCloseChange uses this range and step. From -200, eight steps of 25 reach 0, and the
	/// ninth step goes past 1 and is clamped to 1, so opening takes nine frames.
	/// </summary>
	private int minSpace = -200;                                        //最小Space幅
	private int maxSpace = 1;                                           //最大Space幅
	private int openCloseSpd = 25;                                      //開閉速度

	// 精査中 40-1-1-16
	private Vector2 sizeDelta;                                          //サイズ
	private int unitcontentNum;                                         //教材ユニット数
	// 精査中 40-1-1-23
	private string teachingMaterialName;                                //教材名

	//初期化
	private void Start()
	{
		// The list starts collapsed, with negative spacing at minSpace.
		m_verticalLayoutGroup.spacing = minSpace;


		// 精査中 40-1-1-24
		if (m_rectTransform != null)
		{
			// Vector2 is a struct, so this caches a copy. OpenCloseChange2 edits the copy and
			// writes it back, so its first animation starts from the size seen at Start.
			sizeDelta = m_rectTransform.sizeDelta;
		}
	}

	/// <summary>
	/// 教材名を設定
	/// 40-1-1-30
	/// </summary>
	/// <param name="inData"></param>
	public void SetTeachingMaterialName(OrganizationLoginAddUnitListResponse.AffiliationClass inData)
	{
		teachingMaterialName = inData.affiliationName;
	}


	/// <summary>
	/// 教材名を設定
	/// </summary>
	/// <param name="inData"></param>
	public void SetTeachingMaterialName2(OrganizationLoginAddUnitListResponse2.AffiliationClass2 inData, bool isOrganization = false)
	{
		// isOrganization chooses OrganizationName as the heading instead of affiliationName.
		if(isOrganization == true)
		{
			teachingMaterialName = inData.OrganizationName;
		}
		else
		{
			teachingMaterialName = inData.affiliationName;
		}
	}

	/// <summary>
	/// ユニットを追加
	///    40-1-1-19
	/// </summary>
	/// <param name="teachingMaterialdata"></param>
	public void SetUnitData(OrganizationLoginAddUnitListResponse.TeachingMaterialClass teachingMaterialdata)
	{
		// Creates one row per entry in unitDatas; an empty list creates no rows.
		for (int unit = 0; unit < teachingMaterialdata.unitDatas.Count; unit++)
		{
			// Declared inside the loop, so each row's lambda captures its own unit.
			var unitData = teachingMaterialdata.unitDatas[unit];
			GameObject unitObj = Instantiate(m_unitPrefab);
			unitObj.transform.SetParent(this.transform, false);
			var unitCont = unitObj.GetComponent<Solvitra_TeachingMaterialUnitContentController>();
			unitCont.SetData(unitData.unitTitle, () =>
			{
                Solvitra_PopupTeachingMaterialConfirm popup = PopupManager.GetSolvitra_OkCancelSmallPopup().GetComponent<Solvitra_PopupTeachingMaterialConfirm>();
                // The popup body shows the material name and the unit title on two lines.
                popup.DataRepair("教材選択", teachingMaterialName + "\n" + unitData.unitTitle, "この教材の内容を学びますか？",
                    () =>
                    {
                       //OKボタンを押したとき
                       PopupManager.ReleasePopupSolvitra_OkCancelSmall();

                       SceneChanger.LoadScene(SceneChanger.Scene.Download, SceneChanger.TransType.Loading);
                       // Confirming stores the chosen unit's ID in PlayData and requests the
                       // download scene.
                       PlayData.Instance.unitID = unitData.unitId;
                   }, () =>
                    {
                        //CancelButtonを押したとき
                        PopupManager.ReleasePopupSolvitra_OkCancelSmall();

                    });
                popup.PopupExpansion();
            });
			// Only the last row gets the bottom background.
			if (unit == teachingMaterialdata.unitDatas.Count - 1)
			{
				unitCont.SetEndContent();
			}

		}
	}


	/// <summary>
	/// 開閉
	/// 40-1-1-13
	/// </summary>
	/// <param name="verticalLayoutGroup"></param>
	public void OpenCloseChange(VerticalLayoutGroup verticalLayoutGroup)
	{
		//ユニットのレイアウトグループに対して行なう
		if (isOpeningorClosing == true)
			return;

		// The guard above ignores calls while an animation runs, so a tap during an animation does
		// nothing.
		if (isOpen == false)
		{
			StartCoroutine(Open());
		}
		else
		{
			StartCoroutine(Close());
		}

		//空いてたら開く処理
		IEnumerator Open()
		{
			isOpeningorClosing = true;

			// The count of 1000 is an upper bound on frames; the loop normally ends at the clamp.
			for (int i = 0; i < 1000; i++)
			{
				m_verticalLayoutGroup.spacing += openCloseSpd;
				if (m_verticalLayoutGroup.spacing > maxSpace)
				{
					m_verticalLayoutGroup.spacing = maxSpace;
					// Layout is recomputed on the group passed in as the argument, not on
					// m_verticalLayoutGroup.
					verticalLayoutGroup.SetLayoutVertical();
					isOpeningorClosing = false;
					// The state flags change only after the clamp, so isOpen reflects the finished
					// state.
					isOpen = true;
					yield break;
				}
				verticalLayoutGroup.SetLayoutVertical();
				yield return null;
			}
		}

		//開いてたら閉じる処理
		IEnumerator Close()
		{
			isOpeningorClosing = true;

			for (int i = 0; i < 1000; i++)
			{
				// Closing mirrors opening: nine steps of 25 bring the spacing from 1 past -200,
				// and it is clamped to minSpace.
				m_verticalLayoutGroup.spacing -= openCloseSpd;
				if (m_verticalLayoutGroup.spacing < minSpace)
				{
					m_verticalLayoutGroup.spacing = minSpace;
					verticalLayoutGroup.SetLayoutVertical();
					isOpeningorClosing = false;
					isOpen = false;

					yield break;
				}
				verticalLayoutGroup.SetLayoutVertical();
				yield return null;
			}
		}
	}

	/// <summary>
	/// 開閉
	/// 40-1-1-40
	/// </summary>
	/// <param name="verticalLayoutGroup"></param>
	public void OpenCloseChange2(VerticalLayoutGroup verticalLayoutGroup)
	{
		//ユニットのレイアウトグループに対して行なう
		if (isOpen == false)
		{
			StartCoroutine(Open());
			// Unlike OpenCloseChange, this flips isOpen as soon as the coroutine starts, not when
			// it ends.
			isOpen = true;
			Debug.Log("Open");
		}
		else
		{
			StartCoroutine(Close());
			isOpen = false;
			Debug.Log("Close");
		}

		//開いてたら閉じる処理
		IEnumerator Close()
		{
			for (int i = 0; i < 1000; i++)
			{
				// Shrinks the cached height by 40 each frame and clamps it at 0.
				sizeDelta.y -= 40f;
				if (sizeDelta.y < 0)
				{
					sizeDelta.y = 0;
					m_rectTransform.sizeDelta = sizeDelta;
					verticalLayoutGroup.SetLayoutVertical();
					yield break;
				}
				m_rectTransform.sizeDelta = sizeDelta;
				verticalLayoutGroup.SetLayoutVertical();
				yield return null;
			}
		}

		//空いてたら開く処理
		IEnumerator Open()
		{
			const int _contentHeight = 128;
			const int _currentUnitContentNum = 3;
			const int _paddingNum = 30;
			// The target height is fixed at 128 * 3 + 30 = 414. From a height of 0, ten steps of
			// 40 reach 400, and the eleventh reaches 440 and is clamped to 414.
			int height = (_contentHeight * _currentUnitContentNum) + _paddingNum;

			for (int i = 0; i < 1000; i++)
			{
				sizeDelta.y += 40f;
				if (sizeDelta.y > height)
				{
					sizeDelta.y = height;
					m_rectTransform.sizeDelta = sizeDelta;
					verticalLayoutGroup.SetLayoutVertical();
					yield break;
				}
				m_rectTransform.sizeDelta = sizeDelta;
				verticalLayoutGroup.SetLayoutVertical();
				yield return null;
			}
		}
	}

	/// <summary>
	/// 非対応端末の案内を表示
	/// </summary>
	internal static void ShowUnsupportedDevicePopup()
	{
		// Shows an OK-only medium popup whose OK button releases it. The method is static, so it
		// needs no instance.
		PopupManager.GetSolvitra_OkMediumPopup(null).GetComponent<Solvitra_PopupController>().DataRepair("教材選択", "教材をダウンロードできません", "この教材はご利用の端末に対応しておりません。iOSもしくはAndroid端末にアプリをインストールしてご利用ください。",
			() =>
			{
				//OKボタンを押したとき
				PopupManager.ReleasePopupSolvitra_OkMedium();
			}, null, null, null);
	}
}
