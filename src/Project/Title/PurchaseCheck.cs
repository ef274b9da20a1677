/*
 * Shows the subscription status popup. Start plays the wait animation, wires the cancel and
 * unsubscribe buttons, and fills the explanation text from the stored expiry date. OptionSetting
 * adds a half-transparent black backdrop behind the content. The text is a DataManager format
 * string, chosen by whether PlayData marks an in-app purchase, with the formatted expiry inserted.
 * The unsubscribe button spawns the cancellation popup under the main canvas and closes this one;
 * the restore and help buttons get listeners only when a restore action is passed in.
 */
using System;
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Project.Common;

namespace Project.Title
{
    public class PurchaseCheck : PrefabObjectBase
    {
        #region OptionData References
        [SerializeField]
        public UguiInfoComponent m_parent = default;
        [SerializeField]
        public UguiInfoComponent m_buttonPurchaseCancel = default;
        [SerializeField]
        public UguiInfoComponent m_buttonCancel = default;
        [SerializeField]
        public UguiInfoComponent m_buttonRestore = default;
        [SerializeField]
        public UguiInfoComponent m_buttonHelp = default;
        [SerializeField]
        public Text m_explain1Text = default;
        [SerializeField]
        public GameObject m_PurchaseCancelPopup = default;
        #endregion

        void Start()
        {
            m_parent.View.StartAnimGoStop("st_wait_k01", "st_stop");

            // キャンセルボタンにイベントリスナー登録
            m_buttonCancel.GetComponent<LayoutUGUIButton>().onClick.AddListener(CancelButton_OnClick);

            // 解約するボタンにイベントリスナー登録
            m_buttonPurchaseCancel.GetComponent<LayoutUGUIButton>().onClick.AddListener(PurchaseCancelButton_OnClick);
            // Called without a restore action, so from here the restore and help buttons receive
            // no listeners.
            PurchaseCheckPopup(PlayData.Instance.m_dateIapExpire);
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
        public void PurchaseCheckPopup(DateTime? updateTime, UnityAction reStore = null)
        {
            // Each call with a non-null action adds listeners again; UnityEvent keeps them all, so
            // two calls register the action twice.
            if (reStore != null)
            {
                // リストアボタンにイベントリスナー登録
                m_buttonRestore.GetComponent<LayoutUGUIButton>().onClick.AddListener(reStore);

                // リストアのヘルプボタンにイベントリスナー登録
                m_buttonHelp.GetComponent<LayoutUGUIButton>().onClick.AddListener(HelpRestoreDialog);
            }

            // Stays empty when there is no expiry date, so the dialog text's {0} is replaced by
            // nothing.
            string updateTimeText = "";
            // 契約期限表記
            if (updateTime.HasValue)
            {
                // The PeriodText format receives year, month, day, hour and minute as {0} to {4},
                // so its placeholders choose which parts appear.
                updateTimeText = String.Format(DataManager.Instance.GetSubscriptionCancel(DataManager.PurchaseCheckType.PeriodText).text, updateTime.Value.Year, updateTime.Value.Month, updateTime.Value.Day, updateTime.Value.Hour, updateTime.Value.Minute);
            }
            string format = "";
            if (PlayData.Instance.isIAP)
            {
                format = DataManager.Instance.GetSubscriptionCancel(DataManager.PurchaseCheckType.ContractDialogText).text;
            }
            else
            {
                format = DataManager.Instance.GetSubscriptionCancel(DataManager.PurchaseCheckType.NoContractDialogText).text;
            }
            // The chosen dialog format receives the expiry string as {0}.
            m_explain1Text.text = string.Format(format, updateTimeText);
            return;
        }

        /// <summary>
        /// キャンセルボタン処理
        /// </summary>
        private void CancelButton_OnClick()
        {
            Debug.Log("キャンセルボタン押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            m_parent.View.StartAnimGoStop("go_out", "st_out");
            Destroy(gameObject, 0.1f);
        }

        /// <summary>
        /// サブスク解約ボタン押下処理
        /// </summary>
        private void PurchaseCancelButton_OnClick()
        {
            Debug.Log("解約ボタン押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            GameObject backDialog = Instantiate(m_PurchaseCancelPopup);
            // GameObject.Find returns null when nothing sits at the path uGuiCanvas/Main, so
            // placing the new popup depends on that hierarchy existing.
            backDialog.SetParent(GameObject.Find("uGuiCanvas/Main"), false);
            Debug.Log(backDialog.transform.name);
            m_parent.View.StartAnimGoStop("go_out", "st_out");
            // This popup is removed 0.1 s later while the cancellation popup stays.
            Destroy(gameObject, 0.1f);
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
