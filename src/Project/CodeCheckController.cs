/*
 * Drives the account-confirmation screen of organization registration. Start picks the title,
 * explanation and button labels from PlayData flags, choosing among three paths: a login by ID and
 * password, a shared terminal and a dedicated terminal. Callers fill in the organization and
 * affiliation names with the setters, switch the text table layout with SetViewType and show or
 * hide it with SetView. ChangeButtonEnable shows either the register button or the start button
 * and wires both cancel buttons to a scene change. PlayData.Instance is read both in Start and
 * when a cancel button is clicked, so its flags at click time decide the target scene.
 */
using UnityEngine;
using ToolSystem.Gfx;
using UnityEngine.UI;
using Project.Common;

namespace Project
{
    namespace OrganizationRegist
    {
        public class CodeCheckController : PrefabObjectBase
        {
            [SerializeField]
            private Text m_explain;
            [SerializeField]
            private Text m_titleText;
            [SerializeField]
            private LayoutUGUIButton m_registButton;
            [SerializeField]
            private LayoutUGUIButton m_startButton;
            [SerializeField]
            private Button m_okButton;
            [SerializeField]
            private Button m_cancelButton;
            [SerializeField]
            private LayoutUGUIButton m_cancelButton2;
            [SerializeField]
            private ToolSystem.Gfx.UguiInfoComponent m_textTable;
            [SerializeField]
            private GameObject m_infoPanel;
            [SerializeField]
            private Text m_organizationTitleText;
            [SerializeField]
            private Text m_organizationText;
            [SerializeField]
            private Text m_affiliationTitleText;
            [SerializeField]
            private Text m_affiliationText;
            [SerializeField]
            private GameObject m_sharedQRObj;
            [SerializeField]
            private Text m_sharedExplain;
            [SerializeField]
            private Text m_startBtnText;
            /// <summary>
            /// Both this property and StartOnClick return the OK button's click event, so a
            /// listener added through either runs on the same click; neither touches m_registButton
            /// or m_startButton.
            /// </summary>
            public UnityEngine.Events.UnityEvent RegistOnClick { get { return m_okButton.onClick; } }
            public UnityEngine.Events.UnityEvent StartOnClick { get { return m_okButton.onClick; } }
            /// <summary>
            /// Shows one of the register and start buttons by enabling its view and disabling the
            /// other's. Listeners are only added here and never removed, so each call adds one more
            /// handler to each cancel button.
            /// </summary>
            public void ChangeButtonEnable(bool isRegist)
            {
                if (isRegist)
                {
                    m_registButton.GetComponent<ToolSystem.Gfx.UguiInfoComponent>().View.enabled = true;
                    m_startButton.GetComponent<ToolSystem.Gfx.UguiInfoComponent>().View.enabled = false;
                }
                else
                {
                    m_registButton.GetComponent<ToolSystem.Gfx.UguiInfoComponent>().View.enabled = false;
                    m_startButton.GetComponent<ToolSystem.Gfx.UguiInfoComponent>().View.enabled = true;
                }

                // The target scene is chosen at click time. After an ID/password login it is
                // webSerch when bRegistrationScene is set and start otherwise. Without that login
                // it is login when isRegist was true at the time of this call, and start
                // otherwise.
                m_cancelButton.onClick.AddListener(() =>
                {
                    if (PlayData.Instance.IsLoginID_PW)
                    {
                        SceneChanger.LoadScene(PlayData.Instance.bRegistrationScene ? SceneChanger.Scene.webSerch : SceneChanger.Scene.start, SceneChanger.TransType.Base);
                    }
                    else
                    {
                        SceneChanger.LoadScene(isRegist ? SceneChanger.Scene.login : SceneChanger.Scene.start, SceneChanger.TransType.Base);
                    }
                });

                // The second cancel button uses the same scene choice as the first.
                m_cancelButton2.onClick.AddListener(() =>
                {
                    if (PlayData.Instance.IsLoginID_PW)
                    {
                        SceneChanger.LoadScene(PlayData.Instance.bRegistrationScene ? SceneChanger.Scene.webSerch : SceneChanger.Scene.start, SceneChanger.TransType.Base);
                    }
                    else
                    {
                        SceneChanger.LoadScene(isRegist ? SceneChanger.Scene.login : SceneChanger.Scene.start, SceneChanger.TransType.Base);
                    }
                });
            }

            /// <summary>
            /// Empties both name texts so that no value from an earlier use stays visible before
            /// the setters run.
            /// </summary>
            public override void OptionSetting()
            {
                m_organizationText.text = "";
                m_affiliationText.text = "";
            }

            public void SetOrganizationName(string name)
            {
                m_organizationText.text = name;
            }
            public void SetAffiliationName(string name)
            {
                m_affiliationText.text = name;
            }

            /// <summary>
            /// Organization plays layout animation "00" and also clears the affiliation name, while
            /// OrganizationAffilation plays "01"; any other value changes nothing. The as cast
            /// gives null, and the call throws, if the text table's view is not an AbsoluteLayout.
            /// </summary>
            public void SetViewType(ViewType viewType)
            {
                switch (viewType)
                {
                    case ViewType.Organization:
                        (m_textTable.View as ToolSystem.Gfx.AbsoluteLayout).StartAllAnimGoStop("00");
                        m_affiliationText.text = "";
                        break;
                    case ViewType.OrganizationAffilation:
                        (m_textTable.View as ToolSystem.Gfx.AbsoluteLayout).StartAllAnimGoStop("01");
                        break;
                    default:
                        break;
                }
            }

            /// <summary>
            /// Shows or hides the whole text table by enabling or disabling its view.
            /// </summary>
            public void SetView(bool isDisp)
            {
                m_textTable.View.enabled = isDisp;
            }

            private void Start()
            {
                // The affiliation title and text start hidden in every branch below, and nothing
                // in this class shows them again.
                m_affiliationText.gameObject.SetActive(false);
                m_affiliationTitleText.gameObject.SetActive(false);
                if (PlayData.Instance.IsLoginID_PW)
                {
                    // ここに来るのはは、端末IDがないけどIDとPWでログインした場合のみ
                    if (PlayData.Instance.isAccountConfirmDedicatedTerminal)
                    {
                        // 共有端末タイプじゃない
                        m_sharedQRObj.SetActive(false);
                        // This is a dedicated-terminal account after an ID/password login, so it
                        // gets organization and school titles. The explanation and button label
                        // are set only for the registration scene and otherwise keep what they
                        // already held.
                        m_organizationTitleText.text = "団体名";
                        m_affiliationTitleText.text = "学校";
                        if (PlayData.Instance.bRegistrationScene)
                        {
                            m_explain.text = "アカウントを登録します。" + System.Environment.NewLine + "よろしければ登録ボタンを押してください。";
                            m_startBtnText.text = "登録";
                        }
                    }
                    else
                    {
                        // 共有端末タイプ
                        m_sharedQRObj.SetActive(true);
                        // On a shared terminal the QR area is shown and the screen reads as a
                        // finished login with a start label; the title texts are left unchanged.
                        m_startBtnText.text = "開始";
                        m_titleText.text = "ログイン完了";
                    }
                }
                else
                {
                    // A QR result with no organization or affiliation code but with a login ID is
                    // treated like the shared-terminal case. Every other result, including one
                    // with all three fields empty, takes the dedicated-terminal path.
                    if (string.IsNullOrEmpty(PlayData.Instance.isQRReaderControllerReadResult.organizationCode) &&
                     string.IsNullOrEmpty(PlayData.Instance.isQRReaderControllerReadResult.affiliationCode) &&
                     !string.IsNullOrEmpty(PlayData.Instance.isQRReaderControllerReadResult.loginId))
                    {
                        m_sharedQRObj.SetActive(true);
                        m_startBtnText.text = "開始";
                        m_titleText.text = "ログイン完了";
                    }
                    else
                    {
                        // 専用端末
                        if (PlayData.Instance.bRegistrationScene)
                        {
                            // On a dedicated terminal the explanation asks for the register button
                            // in the registration scene and for the OK button otherwise, and the
                            // button label matches.
                            m_explain.text = "アカウントを登録します。" + System.Environment.NewLine + "よろしければ登録ボタンを押してください。";
                            m_startBtnText.text = "登録";
                        }
                        else
                        {
                            m_explain.text = "アカウントを登録します。" + System.Environment.NewLine + "よろしければOKボタンを押してください。";
                            m_startBtnText.text = "OK";
                        }
                        m_sharedQRObj.SetActive(false);
                        m_organizationTitleText.text = "学校/団体名";
                        m_affiliationTitleText.text = "学年";
                        m_titleText.text = "アカウント確認";
                    }
                }
                // This runs after all branches, so when the flag is set its organization and
                // school titles replace any titles chosen above.
                if (PlayData.Instance.IsSolvitraFlag)
                {
                    m_organizationTitleText.text = "団体名";
                    m_affiliationTitleText.text = "学校";
                }

                // The line spacing of both explanation texts is set to 1 in every branch.
                m_explain.lineSpacing = 1.00f;
                m_sharedExplain.lineSpacing = 1.00f;
            }

            /// <summary>
            /// The layout choice for SetViewType: organization only, or organization with
            /// affiliation.
            /// </summary>
            public enum ViewType
            {
                Organization,
                OrganizationAffilation,
            }
        }
    }
}
