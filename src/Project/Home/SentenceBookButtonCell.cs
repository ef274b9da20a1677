/*
 * Fills one category button inside the category popup and sends its click on. The popup controller
 * calls Setup right after instantiating the cell, before Unity runs Start, so Setup only stores
 * the category and raises isStandby. Start wires up the UI, and a coroutine waits for that flag
 * before writing the label. A click passes the category to whichever book screens are open and
 * then closes the popup.
 */
using Project.Common;
using System.Collections;
using System.Collections.Generic;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    public class SentenceBookButtonCell : Project.Common.PrefabObjectBase
    {
        private LayoutUGUIButton m_categoryButton;
        private Text m_categoryNameText;

        /// <summary>
        /// Stays Non until Setup runs, and the click handler forwards whatever value is held here.
        /// </summary>
        private SentenceData.Category m_category = SentenceData.Category.Non;

        /// <summary>
        /// Set only by Setup and polled every frame by UpdateLoad, so a cell that never gets Setup
        /// keeps an empty label.
        /// </summary>
        private bool isStandby;

        // Use this for initialization
        void Start()
        {
            m_categoryButton = this.gameObject.transform.Find("bt_sentence_l (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();

            //カテゴリ名
            m_categoryNameText = this.gameObject.transform.Find("bt_sentence_l (AbsoluteLayout)/sentence_fnt_l (AbsoluteLayout)/txt_scene (TextView)").GetComponent<Text>();
            m_categoryNameText.text = string.Empty;

            //カテゴリードボタン
            m_categoryButton.onClick.AddListener(CategoryButton_OnClick);

            StartCoroutine(UpdateLoad());
        }

        private IEnumerator UpdateLoad()
        {
            // リソースの準備が出来るまで待つ
            while (!this.isStandby)
            {
                yield return null;
            }

            //カテゴリ名の更新
            m_categoryNameText.text = SentenceData.GetCategoryName(m_category);

            // アウトラインの作成
            Outline outline = m_categoryNameText.gameObject.AddComponent<Outline>();
            // The outline uses the text's own color with a half-unit offset, so it thickens the
            // glyphs rather than drawing a contrasting border.
            outline.effectColor = m_categoryNameText.color;
            outline.effectDistance = new Vector2(0.5f, -0.5f);
        }

        public void Setup(SentenceData.Category category)
        {
            m_category = category;

            isStandby = true;
        }

        private void CategoryButton_OnClick()
        {
            Debug.Log("カテゴリボタン押下:" + SentenceData.GetCategoryName(m_category));
            SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.ButtonSelect);

            //文のインスタンス生成
            GameObject instance = GameObject.Find("root_sentence_book_layout_root(Clone)");
            if (instance != null)
            {
                SentenceBookController controller = instance.GetComponent<SentenceBookController>();
                if (controller != null) { controller.OpenSentence(m_category); }
            }

            //伝え方のインスタンス生成
            GameObject instance2 = GameObject.Find("root_sayit_book_layout_root(Clone)");
            if (instance2 != null)
            {
                SayItBookController controller = instance2.GetComponent<SayItBookController>();
                if (controller != null) { controller.CreateSentenceCategoryNode(m_category); }
            }

            //フィルター
            GameObject parent = GameObject.Find("root_sentence_pop_layout_root(Clone)") ?? this.gameObject;
            if (parent != null)
            {
                SentenceBookButtonController parentController = parent.GetComponent<SentenceBookButtonController>();
                if (parentController != null) { parentController.CancelButton_OnClick(); }
            }
        }
    }
}
