/*
 * Home-screen header that shows level, stamina, experience, material and gold from the shared play
 * data. Start adds gauge controllers to the stamina and experience frames, hooks up the battery
 * button, fills the values through UpdateHeaderInfo and plays the open animation. OpenHeader and
 * CloseHeader animate every absolute-layout view of the header and are guarded by isHeaderOpen, so
 * a repeated call in the same state does nothing. UpdateHeaderInfo can run again when play data
 * changes, but only after Start has created the gauge controllers.
 */
using UnityEngine;
using UnityEngine.UI;

using ToolSystem;
using ToolSystem.Gfx;
using Project.Common;

namespace Project.Home
{
    public class HeaderController : PrefabObjectBase
    {
        [SerializeField] public LayoutUGUINumber       m_level;
        [SerializeField] public LayoutUGUINumber       m_staminaNow;
        [SerializeField] public LayoutUGUINumber       m_staminaMax;
        [SerializeField] public LayoutUGUINumber       m_expNow;
        [SerializeField] public LayoutUGUINumber       m_expMax;
        [SerializeField] public Text                   m_material;
        [SerializeField] public Text                   m_gold;
        [SerializeField] public LayoutUGUIButton       m_batteryButton;
        [SerializeField] public UguiInfoComponent      m_batteryBar;
        [SerializeField] public UguiInfoComponent      m_expBar;

        /// <summary>
        /// Records the direction of the last animation played; it starts false so the OpenHeader
        /// call in Start actually runs.
        /// </summary>
        private bool isHeaderOpen = false;
        GaugeController m_staminaGaugeCtrl;
        GaugeController m_expGaugeCtrl;



        private void Start()
        {
            // Added at runtime to frames found by path, so these paths must match the header's
            // layout hierarchy.
            m_staminaGaugeCtrl = transform.Find("oth_header_base (AbsoluteLayout)/frm_stamina (AbsoluteLayout)").gameObject.AddComponent<GaugeController>();
            m_expGaugeCtrl     = transform.Find("oth_header_base (AbsoluteLayout)/frm_exp (AbsoluteLayout)").gameObject.AddComponent<GaugeController>();
            //バッテリー充電
            m_batteryButton.onClick.AddListener(BatteryChargeButton_OnClick);

            m_staminaGaugeCtrl.SetupGauge(false);
            m_staminaGaugeCtrl.SetupGauge(false);

            UpdateHeaderInfo();
            OpenHeader();
        }


        /// <summary>
        /// ヘッダーが開いていなかったら
        /// </summary>
        public void OpenHeader()
        {
            if(!isHeaderOpen)
            {
                HeaderAnimation(true);
            }
        }


        /// <summary>
        /// ヘッダーが開いていたら
        /// </summary>
        public void CloseHeader()
        {
            if(isHeaderOpen)
            {
                HeaderAnimation(false);
            }
        }

        
        /// <summary>
        /// ヘッダアニメーション
        /// </summary>
        private void HeaderAnimation(bool isOpen)
        {
            var layout = GetComponent<LayoutUGUIRuntime>().Layout.Root;
            for(int i=0; i<layout.viewCount; ++i)
            {
                var v = layout[i];
                // Only absolute-layout views receive the animation; every other view type is
                // skipped.
                if(!(v is AbsoluteLayout)) continue;
                if(isOpen)
                {
                    v.StartAnimGoStop("st_wait_k01", "st_stop");
                }
                else
                {
                    v.StartAnimGoStop("go_out", "st_out");
                }
            }
            // Updated after the loop, even when the layout has no views to animate.
            isHeaderOpen = isOpen;
        }

        
        /// <summary>
        /// ヘッダー情報を更新
        /// </summary>
        public void UpdateHeaderInfo()
        {
            //レベル
            m_level.SetNumber(PlayData.Instance.isLevel);

            //スタミナ
            m_staminaNow.SetNumber(PlayData.Instance.isStamina);
            m_staminaMax.SetNumber(PlayData.Instance.isStaminaMax);
            //スタミナ量ゲージ
            float staminaGauge = (float)PlayData.Instance.isStamina / (float)PlayData.Instance.isStaminaMax;
            m_staminaGaugeCtrl.SetValue(staminaGauge);
            //スタミナが0ならバーは表示しない
            m_batteryBar.View.enabled = (PlayData.Instance.isStamina > 0);

            //経験値
            m_expNow.SetNumber(PlayData.Instance.isExp);
            m_expMax.SetNumber(PlayData.Instance.isExpMax);
            //経験値ゲージ
            float expGauge = (float)PlayData.Instance.isExp / (float)PlayData.Instance.isExpMax;
            m_expGaugeCtrl.SetValue(expGauge);
            //経験値が0ならバーを表示しない
            m_expBar.View.enabled = (PlayData.Instance.isExp > 0);

            // N0 adds group separators and drops decimals, so 1234567 shows as 1,234,567 in a
            // culture that uses commas.
            m_material.text = PlayData.Instance.isMaterial.ToString("N0");
            m_gold.text = PlayData.Instance.isMoney.ToString("N0");
        }


        /// <summary>
        /// バッテリー充電ボタン押下時
        /// </summary>
        public void BatteryChargeButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            //ヘッダーのポップアップ削除
            HomeManager.Instance().ReleasePopup();
            //バッテリーチャージポップアップへ遷移
            PopupManager.GetPopupCharge(null);
        }
    }
}
