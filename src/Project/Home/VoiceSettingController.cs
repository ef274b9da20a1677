/*
 * Builds the settings panel for the sample voice. Start finds child controls by path, sets the
 * explanation text, and then either adds an AudioSource for a paid account or covers the panel
 * with a dim filter and a lock prefab. UpdateLoad waits for the layout, copies
 * PlayData.OptionVoiceType and OptionVoiceSpeed into the toggles, and only then attaches
 * listeners. Each toggle change plays a select sound, refreshes the toggle animations and writes
 * the chosen index back to PlayData.
 */
using Project.Common;
using UnityEngine;
using UnityEngine.UI;
using ToolSystem.Gfx;
using System.Collections.Generic;

namespace Project.Home
{
	public class VoiceSettingController : Project.Common.PrefabObjectBase
	{
		/// <summary>
		/// The member order defines the integers stored in OptionVoiceType (Woman 0, Male 1,
		/// Children 2). UpdateLoad casts by this order and the type handler writes the same
		/// numbers, so reordering would break the mapping.
		/// </summary>
		private enum VoiceType
		{
			Woman,
			Male,
			Children,
		}

		/// <summary>
		/// Normal 0 and Slowly 1 match the values written to OptionVoiceSpeed.
		/// </summary>
		private enum PlaySpeed
		{
			Normal,
			Slowly,
		}

		private LayoutUGUIButton m_voicePlayButton = null;
		private LayoutUGUIToggle m_voiceTypeToggle1 = null;
		private LayoutUGUIToggle m_voiceTypeToggle2 = null;
		private LayoutUGUIToggle m_voiceTypeToggle3 = null;

		private LayoutUGUIToggle m_voiceSpeedToggle1 = null;
		private LayoutUGUIToggle m_voiceSpeedToggle2 = null;

		private Text m_explain = null;

		private readonly string Explain = "ゲーム中の各種モードで再生される「お手本」の設定を変更します。";

		private void	Start()
		{
			// Transform.Find returns null when a path does not match, and GetComponent then
			// throws, so these paths must match the prefab hierarchy.
			this.m_voicePlayButton = this.gameObject.transform.Find("bt_voice (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
			this.m_voiceTypeToggle1 = this.gameObject.transform.Find("tglgr_check_type (AbsoluteLayout)/tgl_check1 (AbsoluteLayout)").GetComponent<LayoutUGUIToggle>();
			this.m_voiceTypeToggle2 = this.gameObject.transform.Find("tglgr_check_type (AbsoluteLayout)/tgl_check2 (AbsoluteLayout)").GetComponent<LayoutUGUIToggle>();
			this.m_voiceTypeToggle3 = this.gameObject.transform.Find("tglgr_check_type (AbsoluteLayout)/tgl_check3 (AbsoluteLayout)").GetComponent<LayoutUGUIToggle>();
			this.m_voiceSpeedToggle1 = this.gameObject.transform.Find("tglgr_check_speed (AbsoluteLayout)/tgl_check1 (AbsoluteLayout)").GetComponent<LayoutUGUIToggle>();
			this.m_voiceSpeedToggle2 = this.gameObject.transform.Find("tglgr_check_speed (AbsoluteLayout)/tgl_check2 (AbsoluteLayout)").GetComponent<LayoutUGUIToggle>();
			this.m_explain = this.gameObject.transform.Find("txt_explain1 (TextView)").GetComponent<Text>();

			this.m_voicePlayButton.onClick.AddListener( this.VoicePlayButton_OnClick );
			this.m_explain.text = this.Explain;
            var isNotBilling = false;
            if (PlayData.Instance.isOrganization == true)
            {
                isNotBilling = true;
            }else if (HomeManager.Instance().isSettingApiData.isSettingInfo.isBilling == true)
            {
                isNotBilling = true;
            }

            if (isNotBilling == true)
            { 
                isNotBilling = IsChromeOrgCheck();
            }

            isNotBilling = false;
            // From here the branch depends only on IsPaidAccount. True adds the AudioSource that
            // VoicePlayButton_OnClick plays through; false dims and locks the panel.
            if (PlayData.Instance.IsPaidAccount == true)
            {
                isNotBilling = true;
            }

            if (isNotBilling == true)
            {
                this.gameObject.AddComponent<AudioSource>();
            }
            else
            {
                //黒フィルタを追加
                GameObject blackfilter = new GameObject();
                // Passing false keeps local values, so the anchors and offsets below are relative
                // to this panel.
                blackfilter.transform.SetParent(this.transform, false); 
                blackfilter.name = "blackFilter";
                var img = blackfilter.AddComponent<Image>();
                img.color = new Color(0f, 0f, 0f, 0.3f);
               
                // Anchors 0 to 1 stretch the filter over the parent. The final offsetMax of (-35,
                // -25) then pulls the right edge in by 35 units and the top edge down by 25.
                var rtrans = blackfilter.GetComponent<RectTransform>();
                rtrans.anchorMin = new Vector2(0f,0f);
                rtrans.anchorMax = new Vector2(1f,1f);
                rtrans.offsetMin = new Vector2(0f, 0f);
                rtrans.offsetMax = new Vector2(0f, 0f);
                //wideをhighにそろえる
                rtrans.offsetMin = new Vector2(0f, 0f);
                rtrans.offsetMax = new Vector2(-35f, -25f);
                // As the last sibling it draws over the existing controls, and as an Image, whose
                // raycastTarget defaults to true, it also catches clicks aimed at the controls
                // beneath.
                blackfilter.transform.SetAsLastSibling();

                //錠前を追加
                GameObject gj = ResourceAccessor.GetCommonPrefab("oth_tbl_lock_layout_root", transform);
                LayoutUGUIRuntime layout = gj.GetComponent<LayoutUGUIRuntime>();
                layout.Layout.Root.StartAllAnimGoStop("01");
                var rtrans2 = gj.GetComponent<RectTransform>();
                rtrans2.anchoredPosition = new Vector2(257f, 172f);
                // Placed last after the filter, so the lock draws above the dimming.
                gj.transform.SetAsLastSibling();


            }


            StartCoroutine(this.UpdateLoad());
		}

		/// <summary>
		/// Polls once per frame until the layout is ready, because the toggle states and animations
		/// need it in place.
		/// </summary>
		private System.Collections.IEnumerator UpdateLoad()
		{
			LayoutUGUIRuntime layoutRuntime = this.GetComponent<LayoutUGUIRuntime>();
			while (layoutRuntime.IsReady == false) yield return null;

			// Example: an OptionVoiceType of 1 casts to Male, so only the second toggle is
			// switched on. A value outside 0 to 2 leaves all three off.
			VoiceType type = (VoiceType)PlayData.Instance.OptionVoiceType;
			this.m_voiceTypeToggle1.Toggle.isOn = (type == VoiceType.Woman) ? true : false;
			this.m_voiceTypeToggle2.Toggle.isOn = (type == VoiceType.Male) ? true : false;
			this.m_voiceTypeToggle3.Toggle.isOn = (type == VoiceType.Children) ? true : false;

			PlaySpeed speed = (PlaySpeed)PlayData.Instance.OptionVoiceSpeed;
			this.m_voiceSpeedToggle1.Toggle.isOn = (speed == PlaySpeed.Normal) ? true : false;
			this.m_voiceSpeedToggle2.Toggle.isOn = (speed == PlaySpeed.Slowly) ? true : false;

			// Listeners are attached only after isOn is set, so the initial state neither plays
			// the select sound nor writes back to PlayData.
			this.m_voiceTypeToggle1.onValueChanged.AddListener(VoiceTypeToggle_OnValuechanged);
			this.m_voiceTypeToggle2.onValueChanged.AddListener(VoiceTypeToggle_OnValuechanged);
			this.m_voiceTypeToggle3.onValueChanged.AddListener(VoiceTypeToggle_OnValuechanged);
			this.m_voiceSpeedToggle1.onValueChanged.AddListener(VoiceSpeedToggle_OnValueChanged);
			this.m_voiceSpeedToggle2.onValueChanged.AddListener(VoiceSpeedToggle_OnValueChanged);
			StartCoroutine(this.ToggleAnimUpdate());
		}

		/// <summary>
		/// Waits one frame before reading isOn, so when a handler starts it the animations show the
		/// toggles' state after that change has settled.
		/// </summary>
		private System.Collections.IEnumerator ToggleAnimUpdate()
		{
			yield return null;

			string onCommand = "st_bot_on_k01";
			string offCommand = "st_bot_off_k01";
			List<LayoutUGUIToggle> toggleList = new List<LayoutUGUIToggle>() {
					this.m_voiceTypeToggle1, this.m_voiceTypeToggle2, this.m_voiceTypeToggle3,
					this.m_voiceSpeedToggle1, this.m_voiceSpeedToggle2 };

			for(int i=0;i<toggleList.Count;i++)
			{
				string command = (toggleList[i].Toggle.isOn) ? onCommand : offCommand;
				// Plays the on or off command on every child view of the toggle's layout.
				AbsoluteLayout layout = toggleList[i].gameObject.GetComponent<UguiInfoComponent>().View as AbsoluteLayout;
				for(int j=0;j<layout.viewCount;j++)
				{
					layout[j].StartAnimGoStop(command);
				}
			}
		}

		/// <summary>
		/// Playback is allowed for organization users or when the settings data has isBilling set.
		/// It speaks a fixed sentence with PlayData's sample voice actor through this object's
		/// AudioSource.
		/// </summary>
		private void VoicePlayButton_OnClick()
		{
             var isNotBilling = false;
             if (PlayData.Instance.isOrganization == true)
             {
                 isNotBilling = true;
             }else if (HomeManager.Instance().isSettingApiData.isSettingInfo.isBilling == true)
             {
                 isNotBilling = true;
             }

            if (isNotBilling == true)
            {
                StartCoroutine(VoiceManager.PlayVoice(PlayData.Instance.GetSampleVoiceActor(), "You are studying English with BRINENEX", this.gameObject.GetComponent<AudioSource>()));
            }
           
           
        }

		/// <summary>
		/// The bool argument is ignored and the toggles are read in order, so the first one that is
		/// on decides the value. If none is on, the stored option is left unchanged.
		/// </summary>
		private void VoiceTypeToggle_OnValuechanged( bool value )
		{
			SoundManager.Instance.PlaySE( SoundManager.AudioData.ButtonSelect, false );
			StartCoroutine(this.ToggleAnimUpdate());
			if (this.m_voiceTypeToggle1.Toggle.isOn)
			{
				PlayData.Instance.OptionVoiceType = 0;
			}
			else if (this.m_voiceTypeToggle2.Toggle.isOn)
			{
				PlayData.Instance.OptionVoiceType = 1;
			}
			else if (this.m_voiceTypeToggle3.Toggle.isOn)
			{
				PlayData.Instance.OptionVoiceType = 2;
			}
		}

		/// <summary>
		/// Works like the type handler, choosing between the two speed values.
		/// </summary>
		private void VoiceSpeedToggle_OnValueChanged( bool value )
		{
			SoundManager.Instance.PlaySE( SoundManager.AudioData.ButtonSelect, false );
			StartCoroutine(this.ToggleAnimUpdate());
			if (this.m_voiceSpeedToggle1.Toggle.isOn)
			{
				PlayData.Instance.OptionVoiceSpeed = 0;
			}
			else if (this.m_voiceSpeedToggle2.Toggle.isOn)
			{
				PlayData.Instance.OptionVoiceSpeed = 1;
			}
		}
        
        /// <summary>
        /// Always returns true.
        /// </summary>
        private bool IsChromeOrgCheck()
        {
            return true;
        }
	}
}
