/*
 * Opens the device's mail app with a pre-filled inquiry: a fixed recipient and subject, and a body
 * made of PlayData's mail template followed by a block of user details. The view's move-in,
 * move-out and destroy steps only defer to the base class, and SetEnabel switches the send button
 * on or off.
 */
using System.Collections;
using Project.Common;
using UnityEngine;
using UnityEngine.UI;

public class StudyHomeMyPageInquiryView : StudyHomeMyPageViewBase {
    [SerializeField]
    private Button _button;
    private readonly string MailBody = "以下に、「お問い合わせの内容」をできるだけ詳細にご記入ください。なお、下記に記載されております「お客様の情報」は消さないでください。";

    private void Start() {
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(() => OnClick());
    }

    public override IEnumerator InMove() {
        yield return StartCoroutine(base.InMove());
    }

    public override IEnumerator OutMove() {
        yield return StartCoroutine(base.OutMove());
    }

    protected override void SetEnabel(bool isEnable) {
        _button.enabled = isEnable;
    }

    public override void GameObjDestroy() {
        base.GameObjDestroy();
    }

    private void OnClick() {
        string toAdress = "support@helpdesk.example";
        string mailSubject = "BRINENEX Study Assist(旧：おもてなCityへようこそ！)アプリ";
        string deviceModel = SystemInfo.deviceModel;
        string mailBodyBase = PlayData.Instance.MAIL_TEMPLATE;
        string message = "";
        // The organization name and ID are added to the details only when an organization name is
        // set; the user code, app version, device model and OS are always included.
        if (string.IsNullOrEmpty (PlayData.Instance.MailOrganizationName)) {
            message = mailBodyBase
            + "\n\n\n\n\n----\nお客様の情報"
            + "\nユーザーコード："   + PlayData.Instance.UserCode
            + "\nアプリバージョン：" + PlayData.GetAppVersion().ToString()
            + "\n端末：" + deviceModel + " " + SystemInfo.operatingSystem
            ;
        } else {
            message = mailBodyBase
            + "\n\n\n\n\n----\nお客様の情報"
            + "\nユーザーコード："   + PlayData.Instance.UserCode
            + "\nアプリバージョン："   + PlayData.GetAppVersion().ToString()
            + "\n団体名："  + PlayData.Instance.MailOrganizationName
            + "\n団体ID："  + PlayData.Instance.MailOrganizationID
            + "\n端末："    + deviceModel + " " + SystemInfo.operatingSystem
            ;
        }
        // The subject and body are percent-escaped so that line breaks and non-ASCII text survive
        // in the mailto URL; the recipient is inserted as it is.
        string url = string.Format("mailto:" +"{0}?subject={1}&body={2}",
                                        toAdress,
                                        System.Uri.EscapeDataString(mailSubject),
                                        System.Uri.EscapeDataString(message));

        // メール起動
        Application.OpenURL (url);
    }
}
