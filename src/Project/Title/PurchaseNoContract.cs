/*
 * Shows a popup for a user with no subscription contract. Start plays the wait animation, wires
 * the OK button, and sets the text from DataManager's no-contract entry at font size 27.
 * OptionSetting adds a half-transparent black layer that fills the popup behind its content. OK
 * plays the select sound, starts the out animation and destroys the popup 0.1 s later.
 */
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

namespace Project.Title
{
    public class PurchaseNoContract : PrefabObjectBase
    {
        #region OptionData References
        [SerializeField]
        public UguiInfoComponent m_parent = default;
        [SerializeField]
        public UguiInfoComponent m_buttonOK = default;
        [SerializeField]
        public Text m_explain1Text = default;
        #endregion

        const int FONT_SIZE = 27;

        void Start()
        {
            m_parent.View.StartAnimGoStop("st_wait_k01", "st_stop");

            // OKボタンにイベントリスナー登録
            m_buttonOK.GetComponent<LayoutUGUIButton>().onClick.AddListener(OKButton_OnClick);

            m_explain1Text.text = DataManager.Instance.GetSubscriptionCancel(DataManager.PurchaseCheckType.NoContractDialogText).text;
            // Set after the text in Start, this overrides any font size stored in the prefab.
            m_explain1Text.fontSize = FONT_SIZE;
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
            // First sibling, so the dimming layer is drawn behind the popup's content.
            objImage.transform.SetAsFirstSibling();
            objImage.name = "blackFilter";
            var image = objImage.AddComponent<Image>();
            // Black at alpha 0.5 dims whatever lies under the popup by half.
            image.color = new Color(0, 0, 0, 0.5f);
            RectTransform rectTransform = objImage.GetComponent<RectTransform>();
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
        }

        /// <summary>
        /// OKボタン処理
        /// </summary>
        private void OKButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            m_parent.View.StartAnimGoStop("go_out", "st_out");
            Destroy(gameObject, 0.1f);
        }
    }
}
