/*
 * Shows an error popup for the subscribed account. Start wires the OK and confirmation buttons and
 * fills the text from DataManager's account-error entry at font size 27. OptionSetting adds a
 * half-transparent black backdrop. OK closes the popup and, when IsReturnTitle is set in the
 * inspector, also loads the Boot scene. The confirmation button opens the subscription deep link
 * through WebApiManager and leaves the popup open. Restore and restore-help listeners are added
 * only when PurchaseCheckPopup receives an action, and each of those buttons is skipped if its
 * reference is null.
 */
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Project.Common;

namespace Project.Title
{
    public class SubscribedAccountErrorDialog : PrefabObjectBase
    {
        #region OptionData References
        [SerializeField]
        public UguiInfoComponent m_parent = default;
        [SerializeField]
        public UguiInfoComponent m_buttonConfirmation = default;
        [SerializeField]
        public UguiInfoComponent m_buttonOK = default;
        /// <summary>
        /// リストアボタン
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_buttonRestore = default;
        /// <summary>
        /// リストアのヘルプボタン
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_buttonHelp = default;
        [SerializeField]
        public Text m_explain1Text = default;
        /// <summary>
        /// 閉じるボタン押下時、タイトルに戻る
        /// </summary>
        [SerializeField]
        public bool IsReturnTitle = false;
        #endregion
        private const int FONT_SIZE = 27;

        void Start()
        {
            m_parent.View.StartAnimGoStop("st_wait_k01", "st_stop");
            // OKボタンにイベントリスナー登録
            m_buttonOK.GetComponent<LayoutUGUIButton>().onClick.AddListener(OKButton_OnClick);
            // 確認するボタンにイベントリスナー登録
            m_buttonConfirmation.GetComponent<LayoutUGUIButton>().onClick.AddListener(ConfirmationButton_OnClick);
            // Called with no action, so Start leaves the restore and help buttons without
            // listeners.
            PurchaseCheckPopup();

            FadeManager.ReleaseConnectObject();
        }

        /// <summary>
        /// 各画面特有処理
        /// </summary>
        public override void OptionSetting()
        {
            base.OptionSetting();

            // 背景画像設定
            GameObject objImage = new GameObject();
            objImage.SetParent(gameObject, false);
            objImage.transform.SetAsFirstSibling();
            objImage.name = "blackFilter";
            var image = objImage.AddComponent<Image>();
            image.color = new Color(0, 0, 0, 0.5f);
            RectTransform rectTransform = objImage.GetComponent<RectTransform>();
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
        }

        /// <summary>
        /// 課金状態確認の画面
        /// </summary>
        public void PurchaseCheckPopup( UnityAction reStore = null)
        {
            if (reStore != null)
            {
                // Unlike PurchaseCheck, the restore and help references are optional here: a null
                // one is skipped rather than dereferenced.
                if (m_buttonRestore != null)
                {
                    // リストアボタンにイベントリスナー登録
                    m_buttonRestore.GetComponent<LayoutUGUIButton>().onClick.AddListener(reStore);
                }
                if (m_buttonHelp != null)
                {
                    // リストアのヘルプボタンにイベントリスナー登録
                    m_buttonHelp.GetComponent<LayoutUGUIButton>().onClick.AddListener(HelpRestoreDialog);
                }
                
            }

            // Font size and text are both reapplied on every call, overriding the prefab values.
            m_explain1Text.fontSize = FONT_SIZE;
            m_explain1Text.text = DataManager.Instance.GetSubscriptionCancel(DataManager.PurchaseCheckType.AccountErrorDialog).text;
        }

        /// <summary>
        /// OKボタン処理
        /// </summary>
        private void OKButton_OnClick()
        {
            Debug.Log("OKボタン押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            m_parent.View.StartAnimGoStop("go_out", "st_out");
            if (IsReturnTitle)
            {
                // The scene load is requested before Destroy; the popup's own removal is still
                // scheduled 0.1 s later.
                SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
            }
            Destroy(gameObject, 0.1f);
        }

        /// <summary>
        /// 確認するボタン処理
        /// </summary>
        private void ConfirmationButton_OnClick()
        {
            Debug.Log("確認ボタン押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            // No out animation or Destroy follows, so the popup stays open after the link is
            // opened.
            WebApiManager.Instance.JumpSubscriptionDeepLink();
        }

        /// <summary>
        /// リストアヘルプ画面呼び出し
        /// </summary>
        private void HelpRestoreDialog()
        {
            Debug.Log("リストアのヘルプ押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            // Opens the shared middle popup with a Support title and the restore help text,
            // passing ReleasePopupM along as its callback.
            PopupManager.GetPopupMiddle().GetComponent<PopupM_Controller>().OkPopup(PopupM_Controller.TitleType.Support, PopupManager.ReleasePopupM, DataManager.Instance.GetSubscriptionCancel(DataManager.PurchaseCheckType.RestoreText).text);
        }
    }
}
