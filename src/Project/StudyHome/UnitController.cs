/*
 * Displays one row of the unit list. SetlItem stores the unit data, the child flag, a count and a
 * tap callback, and Start uses them to fill the title and icons, so SetlItem must be called before
 * Start runs. A tap plays a sound and passes the stored unit back to the callback.
 */
namespace Project.StudyHome
{
	using UnityEngine;
	using UnityEngine.UI;
	using ToolSystem.Gfx;
	using Project.Common;
	using static Project.Common.WebApiManager;
	using UnityEngine.Events;

	public class UnitController : PrefabObjectBase
	{
		#region Fields
		/// <summary>タイトル</summary>
		[SerializeField]
		private Text titleText;

		/// <summary>子ユニットアイコン</summary>
		[SerializeField]
		private UguiInfoComponent childIcon;

		/// <summary>考えるアイコン</summary>
		[SerializeField]
		private UguiInfoComponent cmpIcon;

		/// <summary>アイテムボタン</summary>
		[SerializeField]
		private UguiInfoComponent cellButton;
		OrganizationUnitListResponse.UnitList unitList;

		int isCunt;
		bool isChild;

		private UnityAction<OrganizationUnitListResponse.UnitList> onTap;
		#endregion


		#region 内部
		private void Start()
		{
			cellButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(OnClick);

			//子ユニット
			if (null != unitList)
			{
				// Without unit data, the title and icons keep their prefab state.
				titleText.text = unitList.unitTitle;

				cmpIcon.View.StartAnimGoStop("non");

				if (isChild)
				{
					// Integer division picks the icon animation in steps of 20. A count of 45
					// gives 2, which plays as "02", and counts from 0 to 19 give "00".
					int anim = isCunt / 20;
					childIcon.View.StartAnimGoStop(anim.ToString("00"));
				}
				else
				{
					childIcon.View.StartAnimGoStop("non");
				}
			}
		}
		#endregion


		#region public
		public void SetlItem(OrganizationUnitListResponse.UnitList inUnitList, bool inChild,int inCunt, UnityAction<OrganizationUnitListResponse.UnitList> inOnTap)
		{
			unitList = inUnitList;
			isChild = inChild;
			isCunt = inCunt;
			onTap = inOnTap;
		}

		/// <summary>
		/// クリック
		/// </summary>
		public void OnClick()
		{
			SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

			// When no callback was set, a tap only plays the sound.
			if (onTap != null) onTap(unitList);
		}
		#endregion
	}
}
