/*
 * Builds and runs the modal popup that lists one button per sentence category. OptionSetting adds
 * a dimming backdrop. Start finds the popup's widgets and turns the scroll content into a vertical
 * stack that grows to fit. A coroutine then waits for the layout runtime before it creates the
 * cells and plays the entry animation. Cancel, pressed here or called by a cell after its click,
 * plays the exit animation and destroys the popup shortly after.
 */
using Project.Common;
using System.Collections;
using System.Collections.Generic;
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    public class SentenceBookButtonController : Project.Common.PrefabObjectBase
    {
        //ボタンセル
        [SerializeField] private GameObject m_buttonCellPrefab;

        //説明文
        private Text m_explainText;
        //キャンセルボタン
        private LayoutUGUIButton m_cancelButton;
        //スクロール
        private ScrollRectEx m_scrollRect;

        //レイアウト
        private LayoutUGUIRuntime m_runtime;

        public override void OptionSetting()
        {
            base.OptionSetting();

            //フィルター追加
            GameObject filter = new GameObject();
            filter.SetParent(this.gameObject, false);
            // As the first sibling, the filter is drawn beneath every other child, and the 0–1
            // anchors with zero offsets stretch it over the whole parent rect; its black at 0.5
            // alpha dims whatever lies behind the popup.
            filter.transform.SetAsFirstSibling();
            filter.name = "blackFilter";

            Image image = filter.AddComponent<Image>();
            image.color = new Color(0.0f, 0.0f, 0.0f, 0.5f);

            RectTransform rect = filter.GetComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
        }

        // Use this for initialization
        void Start()
        {
            m_runtime = this.GetComponent<LayoutUGUIRuntime>();

            //explain_text
            m_explainText = this.gameObject.transform.Find("sentence_popup (AbsoluteLayout)/txt_explain (TextView)").GetComponent<Text>();
            m_explainText.text = "シーンカテゴリを選択してください";
            //bt_cancel
            m_cancelButton = this.gameObject.transform.Find("sentence_popup (AbsoluteLayout)/bt_cancel (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
            m_cancelButton.onClick.AddListener(CancelButton_OnClick);
            //scroll_area
            m_scrollRect = this.gameObject.transform.Find("sentence_popup (AbsoluteLayout)/scroll_area (ScrollView)").GetComponent<ScrollRectEx>();

            // Scrollviewの追加
            m_scrollRect.horizontal = false;
            m_scrollRect.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;

            // VerticalLayoutの追加
            VerticalLayoutGroup verticalLayout = m_scrollRect.content.gameObject.AddComponent<VerticalLayoutGroup>();
            // The bottom padding equals the 105 spacing, so the last cell gets the same gap below
            // it as between cells; the group drives each cell's height but leaves width to the
            // prefab.
            verticalLayout.padding = new RectOffset(0, 0, 0, 105);
            verticalLayout.spacing = 105;
            verticalLayout.childControlHeight = true;
            verticalLayout.childControlWidth = false;
            verticalLayout.childForceExpandHeight = false;
            verticalLayout.childForceExpandWidth = false;

            // フィット処理
            ContentSizeFitter fitter = m_scrollRect.content.gameObject.AddComponent<ContentSizeFitter>();
            fitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            // PreferredSize on the vertical axis resizes the content to the total height of the
            // stacked cells, which gives the scroll rect a range to scroll.
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            StartCoroutine(UpdateLoad());
        }

        private IEnumerator UpdateLoad()
        {
            // リソースの準備が出来るまで待つ
            while (!m_runtime.IsReady)
            {
                yield return null;
            }

            //カテゴリボタンの作成
            int categoryCount = (int)SentenceData.Category.Non;
            for (int i = 0; i < categoryCount; i++)
            {
                GameObject buttonInstance = Instantiate(m_buttonCellPrefab);
                buttonInstance.SetParent(m_scrollRect.content.gameObject, true);
                // Scale is set after parenting, so whatever value SetParent left in localScale is
                // overwritten with one.
                buttonInstance.GetComponent<RectTransform>().localScale = Vector3.one;

                buttonInstance.GetComponent<SentenceBookButtonCell>().Setup((SentenceData.Category)i);
            }

            // UI写真入りのアニメーション開始
            AbsoluteLayout layout = m_runtime.Layout.Root;
            // Only the entries of the root layout that are AbsoluteLayouts get the animation;
            // other view types are skipped.
            for (int i = 0; i < layout.viewCount; i++)
            {
                ViewBase viewBase = layout[i];
                if (viewBase is AbsoluteLayout)
                {
                    viewBase.StartAnimGoStop("st_wait_k01", "st_stop");
                }
            }
        }

        /// <summary>
        /// Public because each category cell calls it after forwarding its choice, which closes the
        /// popup the same way the cancel button does.
        /// </summary>
        public void CancelButton_OnClick()
        {
            Debug.Log("キャンセル押下");
            SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.ButtonSelect);

            // UI写真入りのアニメーション開始
            AbsoluteLayout layout = m_runtime.Layout.Root;
            for (int i = 0; i < layout.viewCount; i++)
            {
                ViewBase viewBase = layout[i];
                if (viewBase is AbsoluteLayout)
                {
                    viewBase.StartAnimGoStop("go_out", "st_out");
                }
            }

            // Destruction is deferred by 0.1 seconds, so the exit animation started above runs
            // only that long before the popup and its cells are removed.
            Destroy(this.gameObject, 0.1f);
        }
    }
}
