/*
 * Shows the push notification and voice data sending switches. Start seeds both toggles from
 * PlayData, registers the handlers after seeding, and plays a state animation on each toggle's
 * views. The push switch is sent to the settings API of StudyHomeController or HomeManager, chosen
 * by PlayData.isOrganization, and stored after isSuccess. The voice data switch is written to
 * PlayData directly, with no request.
 */
using System.Collections;
using Project.Common;
using Project.StudyHome;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// @file OtherSettingController.cs
    /// @brif その他設定Cellクラス
    /// </summary>
    public class OtherSettingController : PrefabObjectBase
    {
        /// <summary>
        /// プッシュ通知設定のON/OFF切り替えトグル
        /// </summary>
        private LayoutUGUIToggle m_pushNotificationToggle = null;

        /// <summary>
        /// 音声データの送信の有無切り替えトグル
        /// </summary>
        private LayoutUGUIToggle m_VoiceDataToggle = null;

        private void Start()
        {
            this.m_pushNotificationToggle = this.gameObject.transform.Find("tgl_swc2 (AbsoluteLayout)").GetComponent<LayoutUGUIToggle>();
            this.m_VoiceDataToggle = this.gameObject.transform.Find("tgl_swc3 (AbsoluteLayout)").GetComponent<LayoutUGUIToggle>();
            // The push toggle maps directly to its flag. The voice data toggle is inverted, so
            // isOn means sending is off.
            this.m_pushNotificationToggle.Toggle.isOn = PlayData.Instance.isPushNotification;
            this.m_VoiceDataToggle.Toggle.isOn = !PlayData.Instance.isVoiceDataSend;
            Debug.Log(PlayData.Instance.isVoiceDataSend);

            this.m_pushNotificationToggle.onValueChanged.AddListener(this.PushNotification_OnValueChanged);
            this.m_VoiceDataToggle.onValueChanged.AddListener(this.VoiceData_OnValueChanged);
            
            // On the push toggle, an enabled flag plays "st_bot_off_k01"; the voice data toggle
            // below uses the opposite mapping.
            string states = PlayData.Instance.isPushNotification ? "st_bot_off_k01" : "st_bot_on_k01";
            var absolute = this.m_pushNotificationToggle.gameObject.GetComponent<UguiInfoComponent>().View as AbsoluteLayout;
            for (int i = 0; i < absolute.viewCount; i++)
            {
                absolute[i].StartAnimGoStop(states);
            }

            states = PlayData.Instance.isVoiceDataSend ? "st_bot_on_k01" : "st_bot_off_k01";
            absolute = this.m_VoiceDataToggle.gameObject.GetComponent<UguiInfoComponent>().View as AbsoluteLayout;
            for (int i = 0; i < absolute.viewCount; i++)
            {
                absolute[i].StartAnimGoStop(states);    
            }
        }
        
        /// <summary>
        /// プッシュ通知設定のトグル押下時処理
        /// </summary>
        /// <param name="value">値</param>
        private void PushNotification_OnValueChanged(bool value)
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // Reads isOn from the toggle, which equals value when this handler runs.
            this.StartCoroutine(this.PushNotificationCoroutine(this.m_pushNotificationToggle.Toggle.isOn));
        }

        private IEnumerator PushNotificationCoroutine(bool isUse)
        {
            // Unlike the microphone settings, on sends 1 and off sends 0, and PlayData stores
            // isUse unchanged.
            int isUseParam = (isUse) ? 1 : 0;
            if (PlayData.Instance.isOrganization) 
            {
                // isPushNotification changes only if the request reports isSuccess; otherwise it
                // keeps its previous value.
                yield return StudyHomeController.Instance().isSettingApiData.SettingPush(isUseParam);
                if (StudyHomeController.Instance().isSettingApiData.isSuccess) {
                    PlayData.Instance.isPushNotification = isUse;
                }
            }
            else
            {
                yield return HomeManager.Instance().isSettingApiData.SettingPush(isUseParam);
                if (HomeManager.Instance().isSettingApiData.isSuccess) {
                    PlayData.Instance.isPushNotification = isUse;
                }
            }
        }
        
        /// <summary>
        /// 音声データの送信の有無のトグル押下時処理
        /// </summary>
        /// <param name="value">値</param>
        private void VoiceData_OnValueChanged(bool value)
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // Stored at once with no request; turning the toggle on sets isVoiceDataSend to false.
            PlayData.Instance.isVoiceDataSend = !this.m_VoiceDataToggle.Toggle.isOn;
            Debug.Log(PlayData.Instance.isVoiceDataSend);
        }
    }
}
