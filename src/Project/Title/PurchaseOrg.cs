/*
 * Shows the message for purchases made through an organization. Start sets the text from
 * DataManager's organization entry with a fixed size and line spacing, and wires the OK button.
 * OptionSetting places a half-black, full-size layer behind the content. OK plays the select
 * sound, runs the out animation and destroys the popup after 0.1 s.
 */
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

namespace Project.Title
{
    /// <summary>
    /// 団体申込みの場合の購入処理
    /// </summary>
    public class PurchaseOrg : PrefabObjectBase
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
        /// <summary>
        /// Text.lineSpacing is a multiplier, so 0.6 packs lines at 60 percent of the font's normal
        /// spacing.
        /// </summary>
        const float FONT_LINE_SPACING = 0.6f;

        void Start()
        {
            m_parent.View.StartAnimGoStop("st_wait_k01", "st_stop");

            // OKボタンにイベントリスナー登録
            m_buttonOK.GetComponent<LayoutUGUIButton>().onClick.AddListener(OKButton_OnClick);

            m_explain1Text.text = DataManager.Instance.GetSubscriptionCancel(DataManager.PurchaseCheckType.OrganizationText).text;
            m_explain1Text.fontSize = FONT_SIZE;
            // Set in Start, size and spacing override whatever the prefab stores.
            m_explain1Text.lineSpacing = FONT_LINE_SPACING;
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
            // Black at alpha 0.5 dims the screen under the popup by half.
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
