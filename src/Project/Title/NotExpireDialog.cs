/*
 * Shows a subscription cancellation dialog whose text comes from DataManager's NotExpireText
 * entry. Start wires the cancel and confirmation buttons and calls PurchaseCheckPopup without a
 * restore action. The restore and help buttons are wired only when a caller passes one.
 * Confirmation closes the dialog and opens the subscription deep link, while cancel only closes
 * it.
 */
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Project.Common;

namespace Project.Title
{
    /// <summary>
    /// 解約画面(課金映像をブロック・継続)
    /// </summary>
    public class NotExpireDialog : PrefabObjectBase
    {
        [SerializeField]
        public UguiInfoComponent m_parent = null;

        [SerializeField]
        public UguiInfoComponent m_buttonConfirmation = null;

        [SerializeField]
        public UguiInfoComponent m_buttonCancel = null;

        [SerializeField]
        public UguiInfoComponent m_buttonRestore = null;

        [SerializeField]
        public UguiInfoComponent m_buttonHelp = null;

        [SerializeField]
        public Text m_explain1Text = null;

        /// <summary>
        /// PurchaseCheckPopup applies this font size to the explanation text on every call.
        /// </summary>
        private const int FONT_SIZE = 27;

        /// <summary>
        /// Start calls PurchaseCheckPopup with no argument, so after Start alone the restore and
        /// help buttons have no listeners from this class.
        /// </summary>
        private void Start() {
            // 初期化時に画面を見えなくして
            m_parent.View.StartAnimGoStop("st_wait_k01", "st_stop");

            // ボタンの登録
            m_buttonCancel.GetComponent<LayoutUGUIButton>().onClick.AddListener(CancelButton_OnClick);
            m_buttonConfirmation.GetComponent<LayoutUGUIButton>().onClick.AddListener(ConfirmationButton_OnClick);

            PurchaseCheckPopup();

            // コネクト削除
            FadeManager.ReleaseConnectObject();
        }

        /// <summary>
        /// 描画前の初期設定
        /// </summary>
        public override void OptionSetting()
        {
            // Adds the same half-transparent black backdrop as the other popups. As the first
            // child it lies under the buttons and text, and 0 to 1 anchors with zero offsets
            // stretch it over the whole dialog.
            base.OptionSetting();

            // 生成したGameObject
            GameObject go = new GameObject();

            // 親を設定
            go.SetParent(this.gameObject, false);
            
            // 親の一番上に持ってくる
            go.transform.SetAsFirstSibling();

            // 名前の設定
            go.name = "blackFilter";

            // Imageを追加
            Image image = go.AddComponent<Image>();

            // 背景を黒に設定
            image.color = new Color(0,0,0, 0.5f);

            // rectTを取得
            RectTransform rectT = go.GetComponent<RectTransform>();

            // アンカーを設定
            rectT.anchorMin = new Vector2(0, 0);
            rectT.anchorMax = new Vector2(1, 1);

            // オフセットを設定
            rectT.offsetMin = new Vector2(0, 0);
            rectT.offsetMax = new Vector2(0, 0);
        }

        /// <summary>
        /// A non-null reStore is added to the restore button, and the help button then opens the
        /// restore help. Each such call adds these listeners again, so two calls make one click run
        /// both, and the text is reloaded on every call.
        /// </summary>
        public void PurchaseCheckPopup(UnityAction reStore = null)
        {
            if (reStore != null) {
                // リストアボタンの登録
                m_buttonRestore.GetComponent<LayoutUGUIButton>().onClick.AddListener(reStore);
                m_buttonHelp.GetComponent<LayoutUGUIButton>().onClick.AddListener( () =>
                {
                    HelpRestoreDialog();
                });
            }

            m_explain1Text.fontSize = FONT_SIZE;
            m_explain1Text.text = DataManager.Instance.GetSubscriptionCancel(DataManager.PurchaseCheckType.NotExpireText).text;
        }

        /// <summary>
        /// キャンセルボタン押下
        /// </summary>
        private void CancelButton_OnClick()
        {
            Debug.Log("OKボタン押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            m_parent.View.StartAnimGoStop("go_out", "st_out");
            Destroy(this.gameObject, 0.1f);
        }

        /// <summary>
        /// 解約希望ボタン押下
        /// </summary>
        private void ConfirmationButton_OnClick()
        {
            Debug.Log("確認ボタン押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            m_parent.View.StartAnimGoStop("go_out", "st_out");
            // Destroy only schedules removal after 0.1 seconds, so the deep link call below still
            // runs within this handler.
            Destroy(this.gameObject, 0.1f);
            WebApiManager.Instance.JumpSubscriptionDeepLink();
        }

        /// <summary>
        /// リストアのヘルプボタン押下
        /// </summary>
        private void HelpRestoreDialog()
        {
            Debug.Log("リストアのヘルプ押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // Opens a middle popup titled Support showing the RestoreText entry, and its OK
            // handler releases that popup.
            PopupManager.GetPopupMiddle(null).GetComponent<PopupM_Controller>().OkPopup(PopupM_Controller.TitleType.Support,
                    PopupManager.ReleasePopupM, DataManager.Instance.GetSubscriptionCancel(DataManager.PurchaseCheckType.RestoreText).text, false);
        }
    }
}
