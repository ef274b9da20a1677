/*
 * Help menu button that either opens a how-to-play popup for its assigned help type or, for the
 * FAQ type, opens the FAQ page. SetRole stores the type and switches the label by playing an
 * animation named after the type's number. For FAQ, a cooldown of one second, counted down in
 * Update, blocks repeated page openings.
 */
using UnityEngine;
using UnityEngine.UI;

using ToolSystem.Gfx;
using Project.Common;

namespace Project.Home
{
    /// <summary>
    /// ヘルプセルボタン操作
    /// </summary>
    public class HelpCellButtonController : PrefabObjectBase
    {
        [SerializeField] private LayoutUGUIButton       m_button;
        [SerializeField] private UguiInfoComponent      m_buttonLabel;
        /// <summary>
        /// Set by SetRole; until then it holds the enum's default value.
        /// </summary>
        PlayData.HelpType                               m_helpType;

        // FAQページ連打防止
        float m_fOpenURLCnt = 0.0f;                  // URL開ける間隔 すぐ開けないように
        const float OPEN_URL_WAIT_TIME = 1.0f;       // ボタン押下で開ける

        #region " Unity standard methods "

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            m_button.onClick.AddListener(HelpButton_OnClick);
        }

        /// <summary>
        /// 更新
        /// </summary>
        private void Update()
        {
            // URLの間隔
            OpenUrlWait();
        }
        #endregion


        #region " 内部処理 "
        
        void OpenUrlWait()
        {
            // Stops at zero or below so the counter stays put while no cooldown is running.
            if( m_fOpenURLCnt <= 0 )
            {
                return;
            }
            // Counts down by frame time, so a value of 1.0 reaches zero after about one second of
            // frames.
            m_fOpenURLCnt -= Time.deltaTime;
        }
        #endregion


        #region" パブリック処理 "

        /// <summary>
        /// ボタンの種類によってラベルを置き換える
        /// </summary>
        public void SetRole(PlayData.HelpType type)
        {
            m_helpType = type;
            
            Debug.Log(((int)m_helpType).ToString("00"));
            // The label animation is named by the type's integer padded to two digits; a value of
            // 3 plays "03".
            m_buttonLabel.View.StartAnimGoStop(((int)m_helpType).ToString("00"));
        }


        /// <summary>
        /// ヘルプ（チュートリアル等）ボタン押下
        /// </summary>
        public void HelpButton_OnClick()
        {
            // 通常の時の処理
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // チュートリアルだったら
            if(m_helpType != PlayData.HelpType.FAQ)
            {
               PopupManager.GetHowToPlayPopup(m_helpType, null);
            }
            // FAQだったら
            else
            {
                // A press during the cooldown is ignored, though the button sound above has
                // already played.
                if( m_fOpenURLCnt > 0 )
                {
                    return;
                }
                WebApiManager.Instance.JumpFaqPage();
                m_fOpenURLCnt = OPEN_URL_WAIT_TIME;    // FAQページをリンクボタン押したらしばらく押せないように する
            }
        }

        #endregion
    }
}
