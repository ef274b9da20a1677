/*
 * Shows a contact-support popup. OptionSetting places a half-transparent black layer behind the
 * popup's content. The close button plays the out animation and destroys the popup. The contact
 * button opens the device's mail app through a mailto URL. The mail is pre-filled with a subject,
 * the template from PlayData, and a block with the user code, app version, device model and OS;
 * the organization name and ID are added when one is stored. Start fills the explanation text from
 * the ContactExplain field.
 */
using UnityEngine;
using UnityEngine.UI;
using ToolSystem;
using ToolSystem.Gfx;
using Project.Common;

namespace Project.Title
{
    public class InquiryStart : PrefabObjectBase
    {
        #region OptionData References
        [SerializeField]
        public UguiInfoComponent m_parent = default;
        [SerializeField]
        public LayoutUGUIButton m_closeButton = default;
        [SerializeField]
        public LayoutUGUIButton m_contactButton = default;
        [SerializeField]
        public Text m_explainText = default;
        #endregion Editor References

        public override void OptionSetting()
        {
            base.OptionSetting();

            // 背景画像設定
            GameObject objImage = new GameObject();
            objImage.SetParent(gameObject, false);
            // As first sibling it is drawn before, and so behind, every other child of the popup.
            objImage.transform.SetAsFirstSibling();
            objImage.name = "blackFilter";
            var image = objImage.AddComponent<Image>();
            image.color = new Color(0, 0, 0, 0.5f);
            RectTransform rectTransform = objImage.GetComponent<RectTransform>();
            // Anchors spanning 0 to 1 with zero offsets stretch the layer to exactly the popup's
            // own rectangle.
            rectTransform.anchorMin = new Vector2(0, 0);
            rectTransform.anchorMax = new Vector2(1, 1);
            rectTransform.offsetMin = new Vector2(0, 0);
            rectTransform.offsetMax = new Vector2(0, 0);

        }
        /// <summary>
        /// 最初に一度だけ実行されます。
        /// </summary>
        private void Start()
        {
            // 閉じるボタン
            m_closeButton.onClick.AddListener(CloseButton_OnClick);

            // お問い合わせボタン
            m_contactButton.onClick.AddListener(Inquiry);
            // Adds 40 along X on top of whatever X the prefab gives the contact button.
            m_contactButton.GetComponent<UguiInfoComponent>().View.X += 40;

            m_explainText.text = ContactExplain;

            m_parent.View.StartAnimGoStop("st_wait_k01", "st_stop");
        }

        /// <summary>
        /// [閉じる]ボタンの処理
        /// </summary>
        private void CloseButton_OnClick()
        {
            Debug.Log("閉じる押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            m_parent.View.StartAnimGoStop("go_out", "st_out");
            // Destruction waits 0.1 s, so the out animation started above has that long to play
            // before the object goes.
            Destroy(gameObject, 0.1f);
        }

        /// <summary>
        /// [お問い合わせ]ボタンの処理
        /// </summary>
        private void Inquiry()
        {
            Debug.Log("お問い合わせ押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            MailerStart();
        }

        /// <summary>
        /// メーラーを開いて問い合わせメールを送信する。
        /// </summary>
        private void MailerStart()
        {
            string addresses = "support@helpdesk.example";
            string subject = "BRINENEX Study Assist(旧：おもてなCityへようこそ！)アプリ";//件名

            string devicename = SystemInfo.deviceModel;
            string template = PlayData.Instance.MAIL_TEMPLATE;
            string body;
            // A null or empty organization name drops the organization name and ID lines;
            // otherwise both sit between the app version and device lines.
            if (string.IsNullOrEmpty(PlayData.Instance.MailOrganizationName))
            {
                // The five newlines leave blank lines under the template for the user's own text,
                // above the ---- separator and the info block.
                body = template
                        + "\n\n\n\n\n"
                        + "----\nお客様の情報\n"
                        + "ユーザーコード：" + PlayData.Instance.UserCode + "\n"
                        + "アプリバージョン：" + PlayData.GetAppVersion() + "\n"
                        + "端末：" + devicename + " " + SystemInfo.operatingSystem;
            }
            else
            {
                body = template
                        + "\n\n\n\n\n"
                        + "----\nお客様の情報\n"
                        + "ユーザーコード：" + PlayData.Instance.UserCode + "\n"
                        + "アプリバージョン：" + PlayData.GetAppVersion() + "\n"
                        + "団体名：" + PlayData.Instance.MailOrganizationName + "\n"
                        + "団体ID：" + PlayData.Instance.MailOrganizationID + "\n"
                        + "端末：" + devicename + " " + SystemInfo.operatingSystem;
            }

            // EscapeDataString percent-encodes subject and body so spaces, newlines and non-ASCII
            // text survive inside the URL; for example a newline becomes %0A and a space %20.
            // OpenURL hands the mailto link to the OS, which opens the mail app.
            Application.OpenURL("mailto:" + addresses + "?subject="
                            + System.Uri.EscapeDataString(subject)
                            + "&body="
                            + System.Uri.EscapeDataString(body));
        }

        #region 変数
        /// <summary>
        /// Shown in m_explainText by Start; each empty "" piece yields a blank line between
        /// paragraphs.
        /// </summary>
        readonly string ContactExplain = "サポートセンターへのお問い合わせは、"
                            + "\n" + "下記の「お問い合わせ」ボタンを押してください。"
                            + "\n" + ""
                            + "\n" + "端末のメールアプリが起動します。"
                            + "\n" + "本文中に記載されているユーザーコードは消さずに、"
                            + "\n" + "お問い合わせ内容をご記入ください。"
                            + "\n" + ""
                            + "\n" + ""
                            + "\n" + "＜注意事項＞"
                            + "\n" + "お問い合わせ内容によっては、お時間をいただく場合がございます。"
                            + "\n" + "普段ご使用になられているメールアドレスで送信してください。"
                            + "\n" + "PCメールからの受信を可能な状態にしてください。"
                            + "\n" + "ドメイン「@helpdesk.example」のメール受信許可設定をお願いします。"
                            + "\n" + ""
                            + "\n" + "＜せいとのみなさんへ＞"
                            + "\n" + "アプリでおかしなことがあったら、せんせいにそうだんして、おといあわせをしてください。";

        readonly string MailBody = "以下に、「お問い合わせの内容」をできるだけ詳細にご記入ください。"
                                    + "なお、下記に記載されております「お客様の情報」は消さないでください。";
        #endregion

    }
}
