/*
 * Binds a list-cell button to one of two affiliation record types and, on press, plays the select
 * sound and hands the stored record to the caller's callback. SetRole stores the first type and
 * SetRole2 the second, and SetRole2 also switches the click path to it. Start wires the click
 * handler.
 */
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Project.Common
{
	public class BtCellButtonController : PrefabObjectBase
	{
		[SerializeField] private LayoutUGUIButton m_button;
		[SerializeField] private Text buttonLabel;
		WebApiManager.OrganizationLoginResponse.AffiliationClass data;
		UnityAction<WebApiManager.OrganizationLoginResponse.AffiliationClass> buttonEvent;

		WebApiManager.OrganizationLoginResponse2.AffiliationClass2 data2;
		UnityAction<WebApiManager.OrganizationLoginResponse2.AffiliationClass2> buttonEvent2;
		/// <summary>
		/// Set only by SetRole2. While false, a click sends data through buttonEvent.
		/// </summary>
		bool isOrganizationSelect = false;


		void Start()
		{
			m_button.onClick.AddListener(HelpButton_OnClick);
		}

		public void SetRole(WebApiManager.OrganizationLoginResponse.AffiliationClass inData, UnityAction<WebApiManager.OrganizationLoginResponse.AffiliationClass> inButtonEvent)
		{
			data = inData;
			buttonEvent = inButtonEvent;
			// A negative fontId is set to 0 in the stored record before the label is filled. For
			// example, -1 becomes 0.
			if (data.fontId <= -1)
			{
				data.fontId = 0;
				Debug.Log("えら");
            }
			buttonLabel.text = data.affiliationName;
		}

		public void SetRole2(WebApiManager.OrganizationLoginResponse2.AffiliationClass2 inData, UnityAction<WebApiManager.OrganizationLoginResponse2.AffiliationClass2> inButtonEvent, bool isOrganization)
		{
			data2 = inData;
			buttonEvent2 = inButtonEvent;
			isOrganizationSelect = true;
			// isOrganization picks the label field: OrganizationName when true, affiliationName
			// otherwise. The callback gets the same record either way.
			if (isOrganization == true)
			{
				buttonLabel.text = data2.OrganizationName;
			}
			else
			{
				buttonLabel.text = data2.affiliationName;
			}
		}


		public void HelpButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            if (isOrganizationSelect == false)
			{
				buttonEvent(data);
			}
			else
			{
				buttonEvent2(data2);
			}
		}

	}
}
