/*
 * Builds the news list screen, with one cell per entry in the news API data of StudyHomeController
 * or HomeManager, chosen by PlayData.isOrganization. Start sets the header and adds a vertical
 * layout and size fitter to the scroll content. It then hands Entry and Exit to the same
 * controller as fade callbacks, measures the visible area and creates the cells with that area.
 * Each scroll re-measures the area and has every cell check its visibility again.
 */
using Project.Common;
using Project.StudyHome;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// @file NewsController.cs
    /// @brif おしらせ画面
    /// </summary>
    public class NewsController : PrefabObjectBase
    {
        /// <summary>
        /// 画面タイトル用テキスト
        /// </summary>
        [SerializeField] private Text m_headerText;

        /// <summary>
        /// スクロールビュー
        /// </summary>
        [SerializeField] private ScrollRectEx m_scrollArea;

        /// <summary>
        /// おしらせ1件のセルのプレハブ
        /// </summary>
        [SerializeField] private GameObject m_newsCellPrefab;

        /// <summary>
        /// スクロールビューの描画範囲の矩形情報
        /// </summary>
        private Rect m_viewAreaRect;

        /// <summary>
        /// Start
        /// </summary>
        private void Start()
        {
            // 画面タイトルの設定
            this.m_headerText.text = "過去30件までのお知らせです。";

            // スクロールビューのスクロールイベントの登録
            this.m_scrollArea.onValueChanged.AddListener(this.ScrollArea_OnValueChanged);
            
            // スクロールビューのコンテンツにコンポーネントセット
            VerticalLayoutGroup verticalLayout = this.m_scrollArea.content.gameObject.AddComponent<VerticalLayoutGroup>();
            // The layout drives each cell's width and leaves its height to the cell; nothing is
            // stretched.
            verticalLayout.childControlWidth = true;
            verticalLayout.childControlHeight = false;
            verticalLayout.childForceExpandWidth = false;
            verticalLayout.childForceExpandHeight = false;
            // The content grows to the preferred height of the stacked cells, so the scroll range
            // follows the number of news entries.
            this.m_scrollArea.content.gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            if (PlayData.Instance.isOrganization)
            {
                StudyHomeController.Instance().SetFadeInAction(Entry);
                StudyHomeController.Instance().SetFadeOutAction(Exit);
            }
            else
            {
                HomeManager.Instance().SetFadeInAction(Entry);
                HomeManager.Instance().SetFadeOutAction(Exit);
            }
            // Measured before the cells are created because each cell uses this rect during setup.
            this.m_viewAreaRect = this.m_scrollArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);
            // おしらせ情報のセル生成
            if (PlayData.Instance.isOrganization)
            {
                foreach (var news in StudyHomeController.Instance().isNewsApiData.newsList)
                {
                    var newsCell = GameObject.Instantiate(this.m_newsCellPrefab);
                    // false keeps the prefab's local layout values instead of preserving its world
                    // position.
                    newsCell.transform.SetParent(this.m_scrollArea.content, false);
                    newsCell.GetComponent<NewsDataCell>().SetupNewsInfo(news, this.m_viewAreaRect);
                }
            }
            else
            {
                foreach (var news in HomeManager.Instance().isNewsApiData.newsList)
                {
                    var newsCell = GameObject.Instantiate(this.m_newsCellPrefab);
                    newsCell.transform.SetParent(this.m_scrollArea.content, false);
                    newsCell.GetComponent<NewsDataCell>().SetupNewsInfo(news, this.m_viewAreaRect);
                }
            }

        }

        /// <summary>
        /// Registered as the fade-in action; plays "st_wait" and "st_stop" on the scroll area's
        /// parent view.
        /// </summary>
        public void Entry()
        {
            this.m_scrollArea.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("st_wait","st_stop");
        }
        /// <summary>
        /// Registered as the fade-out action; plays "go_out" and "st_out" on the same parent view.
        /// </summary>
        public void Exit()
        {
            this.m_scrollArea.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_out", "st_out");

        }

        /// <summary>
        /// スクロールビューの値が変更された時に呼ばれるメソッド
        /// </summary>
        public void ScrollArea_OnValueChanged(Vector2 value)
        {
            // Re-measured on every scroll event, and each cell receives the fresh rect.
            this.m_viewAreaRect = this.m_scrollArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);

            // スクロールビューの座標が変更されたので可視状態チェック
            for (int childCounter = 0; childCounter < this.m_scrollArea.content.childCount; childCounter++)
            {
                // Every child of the content must carry NewsDataCell, or GetComponent returns null
                // here.
                this.m_scrollArea.content.GetChild(childCounter).GetComponent<NewsDataCell>().VisibleCheck(this.m_viewAreaRect);
            }
        }
    }
}
