/*
 * Drives one banner in a five-slot gacha carousel. m_posNumber (0 to 4) is the banner's slot, and
 * slot 2 is the centre. Only there is the detail button touchable and the popup set plays its
 * in-animation and then loops; every other slot plays the out-animation. SetUp must run before
 * Start, which reads the slot and jumps the layout animations to that slot's frames. LoopLeft and
 * LoopRight move the banner one slot by playing a five-frame span of the layout animation. When a
 * banner wraps past either end, it takes the sortNumber and GachaItem passed in and refreshes its
 * title, end time, thumbnail and animations.
 */
using System;
using System.Collections;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

namespace Project.Home
{
	public class GachaListData : PrefabObjectBase
	{
		[SerializeField]
		public LayoutUGUIButton m_detailButton = null;

		[SerializeField]
		public UguiInfoComponent m_popupSetObject = null;

		[SerializeField]
		public ImageEx m_bannerImageObj = null;

		[SerializeField]
		public UguiInfoComponent m_endTimeObj = null;

		[SerializeField]
		public Text m_gachaTitleText = null;

		[SerializeField]
		public UguiInfoComponent m_guildBonusObject = null;

		private AbsoluteLayout m_absoluteLayout;

		private int m_posNumber;

		private bool m_guildBonus;

		private int m_sortNumber;

		private GachaItem m_gachaItem;

		private Coroutine m_inAnimCoroutine;

		private const int GACHA_VIEW_MAX = 5;

		private void Start()
		{
			// Read once in Start, so later loops keep the guild bonus state from that moment.
			m_guildBonus = HomeManager.Instance().isGachaApiData.isGuildBonus;
			m_detailButton.onClick.AddListener(DetailButton_OnClick);
			UpdateLoad();
		}

		private void UpdateLoad()
		{
			m_absoluteLayout = GetComponent<LayoutUGUIRuntime>().Layout.Root;
			if (m_posNumber != 0)
			{
				// Each slot is five frames apart, so slot 2 jumps to frames 9 to 10; slot 0 stays
				// at the start frame.
				int restFrame = m_posNumber * 5;
				for (int i = 0; i < m_absoluteLayout.viewCount; i++)
				{
					ViewBase viewBase = m_absoluteLayout[i];
					if (viewBase is AbsoluteLayout)
					{
						viewBase.StartAnimGoStopFrame(restFrame - 1, restFrame);
					}
				}
			}
			TouchEnabled(m_posNumber == 2);
			SetThumbnail();
			PopupCheck();
			m_guildBonusObject.View.enabled = m_guildBonus;
		}

		private void UpdateInfo(GachaItem gachaData)
		{
			m_gachaItem = gachaData;
			m_gachaTitleText.text = m_gachaItem.gachaName;
			// An endTime of 0 means the gacha has no end, so the label is hidden.
			if (m_gachaItem.endTime != 0)
			{
				SetEndTime();
			}
			else
			{
				m_endTimeObj.View.enabled = false;
			}
			TouchEnabled(m_posNumber == 2);
			SetThumbnail();
			PopupCheck();
		}

		public void SetUp(int posNumber, int sortNumber, GachaItem gachaItem)
		{
			m_posNumber = posNumber;
			m_sortNumber = sortNumber;
			m_gachaItem = gachaItem;
			m_gachaTitleText.text = m_gachaItem.gachaName;
			if (m_gachaItem.endTime != 0)
			{
				SetEndTime();
			}
			else
			{
				m_endTimeObj.View.enabled = false;
			}
		}

		private void SetEndTime()
		{
			m_endTimeObj.View.enabled = true;
			DateTime localDateTime = ToolSystem.Utility.GetLocalDateTime(m_gachaItem.endTime);
			// Shows year/month/day on the first line and hour:minute with "まで" on the second.
			string text = $"{localDateTime.Year:0000}/{localDateTime.Month:00}/{localDateTime.Day:00}\n{localDateTime.Hour:00}:{localDateTime.Minute:00} まで";
			// Found by a fixed child path, so renaming those children breaks this lookup.
			Text termText = m_endTimeObj.gameObject.transform.Find("f_s_termbase (AbsoluteLayout)/txt_B_term (TextView)").GetComponent<Text>();
			termText.lineSpacing = 0.6f;
			termText.text = text;
		}

		private void PopupCheck()
		{
			// Stops an in-animation that is still running, so it cannot start its loop after the
			// banner has left the centre.
			if (m_inAnimCoroutine != null)
			{
				StopCoroutine(m_inAnimCoroutine);
				m_inAnimCoroutine = null;
			}
			if (m_posNumber == 2)
			{
				m_inAnimCoroutine = StartCoroutine(InAnimation());
			}
			else
			{
				OutAnimation();
			}
		}

		private void SetThumbnail()
		{
			Sprite factorySeries = DataManager.Instance.GetFactorySeries(m_gachaItem.imageID);
			if (factorySeries == null)
			{
				// With no sprite for imageID, type 1, 2 and 3 fall back to 10000, 20000 and 30000;
				// any other type asks for id 0.
				int defaultImageId = 0;
				switch (m_gachaItem.type)
				{
				case 1:
					defaultImageId = 10000;
					break;
				case 2:
					defaultImageId = 20000;
					break;
				case 3:
					defaultImageId = 30000;
					break;
				}
				factorySeries = DataManager.Instance.GetFactorySeries(defaultImageId);
			}
			m_bannerImageObj.sprite = factorySeries;
		}

		private IEnumerator InAnimation()
		{
			AbsoluteLayout abs = m_popupSetObject.View as AbsoluteLayout;
			for (int i = 0; i < abs.viewCount; i++)
			{
				abs[i].StartAnimGoStop("go_in_k01", "st_in_k01");
			}
			// Waits until every child view finishes the in-animation before starting the loop.
			while (abs.IsPlayingAll())
			{
				yield return null;
			}
			for (int j = 0; j < abs.viewCount; j++)
			{
				abs[j].StartAnimLoop("logo_k01", "loen_k01");
			}
		}

		private void OutAnimation()
		{
			AbsoluteLayout absoluteLayout = m_popupSetObject.View as AbsoluteLayout;
			for (int i = 0; i < absoluteLayout.viewCount; i++)
			{
				absoluteLayout[i].StartAnimGoStop("go_out_k01", "st_out_k01");
			}
		}

		private void DetailButton_OnClick()
		{
			SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
			// Opens the lineup popup only when GachaTopButtonController allows touch, its button
			// state is true, and no popup is already open.
			if (UnityEngine.Object.FindObjectOfType<GachaTopButtonController>().GetTouchPermission() && UnityEngine.Object.FindObjectOfType<GachaTopButtonController>().GetButtonState() && !HomeManager.Instance().IsExistPopUp())
			{
				HomeManager.Instance().GetPopupLarge().GetComponent<PopupL_Controller>().GachaLineupPopup(m_gachaItem.itemID, delegate
				{
					// On close, unused assets are unloaded and garbage is collected before the
					// popup is released.
					Resources.UnloadUnusedAssets();
					GC.Collect();
					HomeManager.Instance().ReleasePopup();
				});
			}
		}

		public void LoopLeft(int sortNumber, GachaItem gachaData)
		{
			if (m_posNumber != 0)
			{
				// Moving left from slot 2 plays frames 31 to 35 and ends in slot 1.
				int startFrame = 41 - m_posNumber * 5;
				int animFrameMax = startFrame + 4;
				for (int i = 0; i < m_absoluteLayout.viewCount; i++)
				{
					ViewBase viewBase = m_absoluteLayout[i];
					if (viewBase is AbsoluteLayout)
					{
						viewBase.StartAnimGoStopFrame(startFrame, animFrameMax);
					}
				}
				m_posNumber--;
			}
			else if (m_posNumber == 0)
			{
				m_posNumber = 4;
				// Wrapping from slot 0 to slot 4 plays frames 16 to 20 and loads the new gacha
				// into this banner.
				int startFrame = 36 - m_posNumber * 5;
				int animFrameMax = startFrame + 4;
				for (int j = 0; j < m_absoluteLayout.viewCount; j++)
				{
					ViewBase viewBase = m_absoluteLayout[j];
					if (viewBase is AbsoluteLayout)
					{
						viewBase.StartAnimGoStopFrame(startFrame, animFrameMax);
					}
				}
				m_sortNumber = sortNumber;
				UpdateInfo(gachaData);
			}
			// After every move, the centre check runs again so only the banner now in slot 2
			// animates in and accepts touch.
			PopupCheck();
			TouchEnabled(m_posNumber == 2);
		}

		public void LoopRight(int sortNumber, GachaItem gachaData)
		{
			if (m_posNumber != 4)
			{
				// Moving right from slot 1 plays frames 6 to 10 and ends in slot 2.
				int startFrame = 1 + m_posNumber * 5;
				int animFrameMax = startFrame + 4;
				for (int i = 0; i < m_absoluteLayout.viewCount; i++)
				{
					ViewBase viewBase = m_absoluteLayout[i];
					if (viewBase is AbsoluteLayout)
					{
						viewBase.StartAnimGoStopFrame(startFrame, animFrameMax);
					}
				}
				m_posNumber++;
			}
			else if (m_posNumber == 4)
			{
				m_posNumber = 0;
				// Wrapping from slot 4 to slot 0 jumps straight to frame 1 with no transition,
				// then loads the new gacha.
				int startFrame = 1;
				int animFrameMax = 1;
				for (int j = 0; j < m_absoluteLayout.viewCount; j++)
				{
					ViewBase viewBase = m_absoluteLayout[j];
					if (viewBase is AbsoluteLayout)
					{
						viewBase.StartAnimGoStopFrame(startFrame, animFrameMax);
					}
				}
				m_sortNumber = sortNumber;
				UpdateInfo(gachaData);
			}
			PopupCheck();
			TouchEnabled(m_posNumber == 2);
		}

		public int GetSortNumber()
		{
			return m_sortNumber;
		}

		public int GetPosNumber()
		{
			return m_posNumber;
		}

		public GachaItem GetGachaData()
		{
			return m_gachaItem;
		}

		private void TouchEnabled(bool state)
		{
			m_detailButton.SetValid(state, true);
		}
	}
}
