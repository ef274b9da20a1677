/*
 * Shows a subscription cancellation dialog, with text from DataManager's PurchaseCancel entry at
 * font size 27 and line spacing 0.6. OK opens the subscription deep link and then closes the
 * dialog, while cancel only closes it. Both paths start the "go_out" animation and destroy the
 * object 0.1 seconds later.
 */
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

namespace Project.Title
{
    /// <summary>
    /// 解約画面(課金情報のロード失敗)
    /// </summary>
    public class PurchaseCancel : PrefabObjectBase
    {
        [SerializeField]
        public UguiInfoComponent m_parent = null;

        [SerializeField]
        public UguiInfoComponent m_buttonOK = null;

        [SerializeField]
        public UguiInfoComponent m_buttonCancel = null;

        [SerializeField]
        public Text m_explain1Text = null;

        private const int FONT_SIZE = 27;
        /// <summary>
        /// Unity's lineSpacing is a multiplier of the font's normal spacing, so 0.6 draws lines
        /// closer together than normal.
        /// </summary>
        private const float FONT_LINE_SPACING = 0.6f;

        private void Start() {
            // ボタンの登録
            m_buttonCancel.GetComponent<LayoutUGUIButton>().onClick.AddListener(CancelButton_OnClick);
            m_buttonOK.GetComponent<LayoutUGUIButton>().onClick.AddListener(OkButton_OnClick);

            m_explain1Text.fontSize = FONT_SIZE;
            m_explain1Text.lineSpacing = FONT_LINE_SPACING;
            m_explain1Text.text = DataManager.Instance.GetSubscriptionCancel(DataManager.PurchaseCheckType.PurchaseCancel).text;

            // 初期化時に画面を見えなくして
            m_parent.View.StartAnimGoStop("st_wait_k01", "st_stop");

            // コネクト削除
            FadeManager.ReleaseConnectObject();
        }

        /// <summary>
        /// 描画前の初期設定
        /// </summary>
        public override void OptionSetting()
        {
            // Adds the same half-transparent black backdrop as the other dialogs. As the first
            // child it sits behind the content, and it is stretched to fill the dialog.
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
        /// キャンセルボタン押下
        /// </summary>
        private void CancelButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            m_parent.View.StartAnimGoStop("go_out", "st_out");
            Destroy(this.gameObject, 0.1f);
        }

        /// <summary>
        /// OKボタン押下
        /// </summary>
        private void OkButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // Unlike NotExpireDialog, the deep link is requested before the out animation and the
            // delayed destroy.
            WebApiManager.Instance.JumpSubscriptionDeepLink();
            m_parent.View.StartAnimGoStop("go_out", "st_out");
            Destroy(this.gameObject, 0.1f);
        }
    }
}
