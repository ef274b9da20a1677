/*
 * Configures one menu-row button for a MenuType and routes its clicks to a page. SetRole stores
 * the type, then either shows a separate handover-password button or plays a label animation named
 * by the enum's integer value. It then resizes the label image one frame later. Both buttons share
 * one click handler. The handler plays a sound and branches on PlayData's organization flag:
 * organization users jump through StudyHomeController, others through HomeManager. The policy
 * entry opens an external page instead, guarded by a countdown that Update decrements.
 */
using System.Collections;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Project.Home
{
    using StudyHome = Project.StudyHome.StudyHomeController;

    /// <summary>
    /// メニューに乗っけるボタンの処理
    /// </summary>
    public class MenuCellButtonController : Common.PrefabObjectBase {

        [SerializeField]
        LayoutUGUIButton m_button;

        [SerializeField]
        UguiInfoComponent m_buttonLabel;

        /// <summary>
        /// Integer values pick the label animation, so order matters: profile is 0, contact is 7,
        /// terms is forced to 10, policy is 11, and so on up to handoverPassword at 20. The
        /// lowercase help (5) and Help (18) are distinct values, and only Help and Help_2 are
        /// routed on click.
        /// </summary>
        public enum MenuType
        {
            profile, config, micSens, vocabulary, sentence, help, repair,
            contact, terms = 10, policy, purchase, takeover,illustration, search,license, Faq,Help,Help_2,handoverPassword,
        }

        private MenuType m_menuType;


        void Start()
        {
            m_button.onClick.AddListener(MenuButton_OnClick);
            // The handover button reuses the same handler, so it still dispatches on m_menuType.
            // It only navigates when SetRole was given handoverPassword and the user is in
            // organization mode.
            m_handover_password_button.onClick.AddListener(MenuButton_OnClick);
        }

        /// <summary>
        /// Call this before the button is clicked. Until then m_menuType is profile (0), which
        /// falls through to the default case and does nothing.
        /// </summary>
        public void SetRole(MenuType type)
        {
            m_menuType = type;
            if (m_menuType == MenuType.handoverPassword)
            {
                m_handover_password_button.gameObject.SetActive(true);
            }
            else
            {
                // The enum value becomes a two-digit animation name. For example, contact (7)
                // plays "07", and policy (11) plays "11".
                int textNumber = (int)m_menuType;
                m_buttonLabel.View.StartAnimGoStop(textNumber.ToString("00"));
            }
            StartCoroutine(LabelSizeUpdate());
        }

        IEnumerator LabelSizeUpdate()
        {
            // The layout is refreshed and one frame is waited so the image set by the newly
            // started label animation is in place before SetNativeSize reads its size.
            Canvas.ForceUpdateCanvases();           
            yield return null;  //　1フレーム後に行う指定が必要
            m_buttonLabel.GetComponent<RawImageEx>().SetNativeSize();
        }

        /// <summary>
        /// Seconds left before the policy page may be opened again. It is set to 1 on open and
        /// counts down in Update until it is no longer positive.
        /// </summary>
        float isPrivCnt;
        private void Update()
        {
            if(isPrivCnt > 0)
            {
                isPrivCnt -= Time.deltaTime;
            }
        }

        public void MenuButton_OnClick()
        {
            Common.SoundManager.Instance.PlaySE(Common.SoundManager.AudioData.ButtonSelect);
            Debug.Log(m_menuType + "ボタン押下");
            // Organization users go through StudyHomeController and have no purchase entry. Other
            // users go through HomeManager and have no handover-password entry.
            if (Project.Common.PlayData.Instance.isOrganization)
            {
                switch (m_menuType)
                {
                    case MenuType.config:
                        StudyHome.Instance().PageJump(StudyHome.Status.OPTION);
                        break;
                    case MenuType.micSens:
                        StudyHome.Instance().PageJump(StudyHome.Status.MicSetting);
                        break;
                    case MenuType.contact:
                        StudyHome.Instance().PageJump(StudyHome.Status.Contact);
                        break;
                    case MenuType.terms:
                        StudyHome.Instance().PageJump(StudyHome.Status.Terms);
                        break;
                    case MenuType.policy:
                        // A second tap within one second returns early, so the external page is
                        // not opened twice.
                        if (isPrivCnt > 0)
                        {
                            return;
                        }
                        Application.OpenURL("https://www.brinenex.co.jp/priv/");
                        isPrivCnt = 1.0f;
                        break;
                    case MenuType.license:
                        StudyHome.Instance().PageJump(StudyHome.Status.License);
                        break;
                    case MenuType.Help:
                    case MenuType.Help_2:
                        StudyHome.Instance().PageJump(StudyHome.Status.Help);
                        break;
                    case MenuType.handoverPassword:
                        StudyHome.Instance().PageJump(StudyHome.Status.HandOverPassword);
                        break;
                    // Types with no page here, such as profile, vocabulary, purchase or search,
                    // ignore the click after the sound plays.
                    default:
                        break;
                }

            }
            else
            {
                // Page mapping for non-organization users. It mirrors the branch above but adds
                // purchase and drops handoverPassword.
                switch (m_menuType)
                {
                    case MenuType.config:
                        HomeManager.Instance().PageJump(HomeManager.PageType.Option);
                        break;
                    case MenuType.micSens:
                        HomeManager.Instance().PageJump(HomeManager.PageType.MicSetting);
                        break;
                    case MenuType.contact:
                        HomeManager.Instance().PageJump(HomeManager.PageType.Contact);
                        break;
                    case MenuType.terms:
                        HomeManager.Instance().PageJump(HomeManager.PageType.Terms);
                        break;
                    case MenuType.policy:
                        if (isPrivCnt > 0)
                        {
                            return;
                        }
                        Application.OpenURL("https://www.brinenex.co.jp/priv/");
                        isPrivCnt = 1.0f;
                        break;
                    case MenuType.purchase:
                        HomeManager.Instance().PageJump(HomeManager.PageType.Purchase);
                        break;
                    case MenuType.license:
                        HomeManager.Instance().PageJump(HomeManager.PageType.License);
                        break;
                    case MenuType.Help:
                    case MenuType.Help_2:
                        HomeManager.Instance().PageJump(HomeManager.PageType.Help);
                        break;
                    default:
                        break;
                }
            }
        }

        private void PurchaseButton()
        {
            HomeManager.Instance().PageJump(HomeManager.PageType.Purchase);
        }

        [SerializeField] private Button m_handover_password_button;
    }
}
