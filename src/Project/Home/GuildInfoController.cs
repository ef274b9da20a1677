/*
 * Shows the guild's management URL, login ID and temporary password, and lets the user copy each
 * one to the clipboard or ask for a new temporary password. Start wires the four buttons and fills
 * the texts from PlayData and the guild API data held by HomeManager. It then picks the
 * explanation text and which controls to hide, depending on whether a guild was just created and
 * whether a temporary password already exists. Every button press goes through
 * GuildInfoButton_OnClick. A copy action exports the text, then plays its effect once the user
 * confirms the popup. A reissue goes through an OK/Cancel popup to a coroutine that calls the API
 * and refreshes the screen on success.
 */
using System.Collections;
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// ギルド情報 / Guildinformation
    /// </summary>
    public class GuildInfoController : PrefabObjectBase
    {
        /// <summary> ボタン種類 / button type</summary>
        public enum ButtonType
        {
            /// <summary>
            /// Each value matches one of the four buttons wired in Start and one case in
            /// GuildInfoButton_OnClick.
            /// </summary>
            urlCopy,
            loginIdCopy,
            passCopy,
            reissue,
        }

        /// <summary> 背景 / background</summary>
        [SerializeField]
        private UguiInfoComponent m_base;

        /// <summary>  / Heading sentence</summary>
        [SerializeField]
        private Text m_explainText;

        /// <summary> ギルド URLテキスト / Guild URL text</summary>
        [SerializeField]
        private Text m_guildUrlText;

        /// <summary> ログインIDテキスト / login ID text</summary>
        [SerializeField]
        private Text m_loginIdText;

        /// <summary> 仮パスワード / temporary password</summary>
        [SerializeField]
        private Text m_tempPasswordText;

        /// <summary> ギルド URLコピー演出 / Guild URL copy production</summary>
        [SerializeField]
        private UguiInfoComponent m_guildUrlCopyEffect;

        /// <summary> ログインIDコピー演出 / Login ID copy production</summary>
        [SerializeField]
        private UguiInfoComponent m_loginIdCopyEffect;

        /// <summary> 仮パスワードコピー演出 / temporary password copy production</summary>
        [SerializeField]
        private UguiInfoComponent m_tempPasswordCopyEffect;

        /// <summary> ギルド URLコピーボタン / Guild URL copy button</summary>
        [SerializeField]
        private LayoutUGUIButton m_urlCopyButton;

        /// <summary> ログインIDコピーボタン / login ID copy button</summary>
        [SerializeField]
        private LayoutUGUIButton m_loginIdCopyButton;

        /// <summary> 仮パスワードコピーボタン / temporary password copy button</summary>
        [SerializeField]
        private LayoutUGUIButton m_tempPasswordCopyButton;

        /// <summary> 仮パスワード再発行ボタン / temporary password reissue button</summary>
        [SerializeField]
        private LayoutUGUIButton m_reissueButton;

        /// <summary>  / temporary password</summary>
        [SerializeField]
        private System.Collections.Generic.List<UguiInfoComponent> m_tempPasswordList;

        /// <summary>
        /// 開始
        /// Start
        /// </summary>
        private void Start()
        {
            // The back button only plays the exit animation through Exit.
            HomeManager.Instance().SetBackButtonEvent(Exit);

            // Each lambda captures its own enum constant, so one handler serves all four buttons.
            m_urlCopyButton.onClick.AddListener(() => { GuildInfoButton_OnClick(ButtonType.urlCopy); });
            m_loginIdCopyButton.onClick.AddListener(() => { GuildInfoButton_OnClick(ButtonType.loginIdCopy); });
            m_tempPasswordCopyButton.onClick.AddListener(() => { GuildInfoButton_OnClick(ButtonType.passCopy); });
            m_reissueButton.onClick.AddListener(() => { GuildInfoButton_OnClick(ButtonType.reissue); });

            m_guildUrlText.text = PlayData.Instance.GetGuildURL();
            m_loginIdText.text = HomeManager.Instance().isGuildApiData.loginId;
            // This value stays on screen for a newly created guild; the other branch below sets
            // the text again.
            m_tempPasswordText.text = PlayData.Instance.tempPassword;

            if (PlayData.Instance.isGuildCreate)
            {
                m_explainText.text = "新しいギルドを作成しました。" +
                                     "\nパソコンまたはタブレット等で、下記のURLにアクセスし、" +
                                     "\nログインID・仮パスワードでログインしてください。";

                // For a newly created guild the reissue button's view is switched off rather than
                // disabled.
                m_reissueButton.GetComponent<UguiInfoComponent>().View.enabled = false;
            }
            else
            {
                m_explainText.text = "ギルドマスター画面へログインする為のパスワードを" +
                                     "\n紛失してしまった場合、「仮パスワード再発行」ボタンで" +
                                     "\n再発行することが出来ます。";

                // If a temporary password exists, it is shown and reissue is made invalid.
                // Otherwise the text is cleared and every row in m_tempPasswordList is hidden
                // until ReissueTempPassword shows them again.
                if (!string.IsNullOrEmpty(PlayData.Instance.tempPassword))
                {
                    m_tempPasswordText.text = PlayData.Instance.tempPassword;
                    m_reissueButton.SetValid(false);
                }
                else
                {
                    m_tempPasswordText.text = "";
                    foreach (var infoComp in m_tempPasswordList)
                    {
                        infoComp.View.enabled = false;
                    }
                }
            }

            // This check runs after both branches, so it applies to new and existing guilds alike.
            // Text containing 取得済み hides both the copy button and the reissue button.
            if (m_tempPasswordText.text.Contains("取得済み"))
            {
                m_tempPasswordCopyButton.GetComponent<UguiInfoComponent>().View.enabled = false;
                m_reissueButton.GetComponent<UguiInfoComponent>().View.enabled = false;
            }

            // Each copy effect starts on its "non" animation; CopyEffect later switches it to
            // "go_in" and "st_in".
            m_guildUrlCopyEffect.View.StartAnimGoStop("non");
            m_loginIdCopyEffect.View.StartAnimGoStop("non");
            m_tempPasswordCopyEffect.View.StartAnimGoStop("non");
            
            // Entry runs last, so the base animation starts on fully populated texts.
            Entry();
        }

        /// <summary>
        /// 開始
        /// </summary>
        public void Entry()
        {
            // Passes the wait animation and the stop animation names to the base view.
            m_base.View.StartAnimGoStop("st_wait_k01", "st_stop");
        }

        /// <summary>
        /// 終了
        /// </summary>
        public void Exit()
        {
            m_base.View.StartAnimGoStop("go_out", "st_out");
        }

        /// <summary>
        /// ボタンが押された
        /// </summary>
        public void GuildInfoButton_OnClick(ButtonType type)
        {
            // The select sound plays for every button before the switch.
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            switch (type)
            {
                case ButtonType.urlCopy:
                    // Copies whatever text is on screen, so it reflects the last value set by
                    // Start or by a reissue.
                    ClipBoard.ExportString(m_guildUrlText.text);
                    // The effect runs only when the user presses OK; CopyEffect also releases this
                    // popup.
                    HomeManager.Instance().ShowOkPopup("ギルド管理画面URLをコピーしました。", () => {CopyEffect(m_guildUrlCopyEffect);});
                    break;

                case ButtonType.loginIdCopy:
                    ClipBoard.ExportString(m_loginIdText.text);
                    HomeManager.Instance().ShowOkPopup("ログインIDをコピーしました。", () => {CopyEffect(m_loginIdCopyEffect);});
                    break;

                case ButtonType.passCopy:
                    ClipBoard.ExportString(m_tempPasswordText.text);
                    HomeManager.Instance().ShowOkPopup("仮パスワードをコピーしました。",  () => {CopyEffect(m_tempPasswordCopyEffect);});
                    break;

                case ButtonType.reissue:
                    // OK starts the reissue coroutine through OkAction, while Cancel only releases
                    // the popup.
                    HomeManager.Instance().ShowOkCancelPopup("仮パスワードを再発行しますか？" , OkAction , PopupManager.ReleasePopup);
                    
                    break;
            }
        }

        /// <summary>
        /// コピーを行う
        /// </summary>
        /// <param name="infoComp"></param>
        private void CopyEffect(UguiInfoComponent infoComp)
        {
            // Closes the confirmation popup before the effect animation plays.
            HomeManager.Instance().ReleasePopup();
            infoComp.View.StartAnimGoStop("go_in" , "st_in");
        }
        
        /// <summary>
        /// Wraps the coroutine start so it fits the parameterless callback the popup expects.
        /// </summary>
        private void OkAction() => StartCoroutine(ReissueTempPassword());

        /// <summary>
        /// 仮パスワード再発行
        /// </summary>
        private IEnumerator ReissueTempPassword()
        {
            // Waits for the request to finish; its outcome is read afterwards from isSuccess.
            yield return HomeManager.Instance().isGuildApiData.GuildTmpPass();
            
            // When the request fails, this method shows nothing and releases no popup.
            if (HomeManager.Instance().isGuildApiData.isSuccess)
            {
                HomeManager.Instance().ReleasePopup();
                
                // Waits one frame between releasing the confirmation popup and opening the result
                // popup.
                yield return null;
                
                HomeManager.Instance().ShowOkPopup("仮パスワードを再発行しました。");
                // The new password is read from PlayData.Instance.tempPassword, not from the API
                // data object.
                m_tempPasswordText.text = PlayData.Instance.tempPassword;

                // Shows the password rows again that Start hid when no temporary password existed.
                foreach (var infoComp in m_tempPasswordList)
                {
                    infoComp.View.enabled = true;
                }

                // Leaves reissue invalid, the same state Start sets when a password already
                // exists.
                m_reissueButton.SetValid(false);
            }
        }
    }
}
