/*
 * Fills one news cell and opens the full text when the cell is tapped. SetupNewsInfo sets the
 * title, date and banner, adds an unread badge for new items, and runs the visibility check. A tap
 * waits one frame and clones the cell. RemoveComponent then strips the clone of its badge,
 * outlines and button, and the clone and full text go to a popup.
 */
using System.Collections;
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    public class NewsDataCell : PrefabObjectBase
    {
        /// <summary>
        /// おしらせ種別
        /// </summary>
        public enum newsBannerType
        {
            /// <summary>
            /// The values match news.newsType; the banner animation name uses the value minus one.
            /// </summary>
            infomation = 1,
            eventinfo = 2,
            update = 3,
            maintenance = 4,
            important = 5
        }

        /// <summary>
        /// セルのボタンで表示するおしらせ全文を保持
        /// </summary>
        private string m_newsText = string.Empty;
        
        /// <summary>
        /// セルのボタン
        /// </summary>
        [SerializeField] private UguiInfoComponent m_cellButton;

        /// <summary>
        /// バナー
        /// </summary>
        [SerializeField] private UguiInfoComponent m_newsBanner;

        /// <summary>
        /// 更新タイトルテキスト
        /// </summary>
        [SerializeField] private Text m_title;

        /// <summary>
        /// おしらせ更新日テキスト
        /// </summary>
        [SerializeField] private Text m_day;

        /// <summary>
        /// Badge prefab, instantiated only for news marked isNew.
        /// </summary>
        [SerializeField] 
        private GameObject m_unreadBatchPrefab;
        
        /// <summary>
        /// Marker for the badge position; its view is disabled once setup is done.
        /// </summary>
        [SerializeField] 
        private GameObject m_dummyObj;
        
        /// <summary>
        /// 未読<New>バッジ
        /// </summary>
        private GameObject m_newIcon;

        /// <summary>
        /// Start
        /// </summary>
        private void Start()
        {
        }

        /// <summary>
        /// おしらせ情報のセットアップ
        /// </summary>
        /// <param name="news"></param>
        public void SetupNewsInfo(News news, Rect rect)
        {
            this.m_cellButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(this.CellButton_OnClick);
            
            // Backslashes become "¥" in the title and the full text, but not in the date.
            this.m_title.text = news.newsTitle.Replace(@"\", "¥");
            this.m_day.text = news.updateDate;
            this.m_newsText = news.newsText.Replace(@"\", "¥");
            // newsType 1 = お知らせ 2 = イベント情報 3 = アップデート 4 = メンテナンス 5 = 重要

            var absolute = this.m_newsBanner.View as AbsoluteLayout;
            for (int i = 0; i < absolute.viewCount; i++)
            {
                // The state name is newsType minus one in two digits, applied to every banner
                // child: type 3 plays "02" and type 1 plays "00".
                absolute[i].StartAnimGoStop((news.newsType - 1).ToString("00"));    
            }
            
            // 未読アイコン 
            if (news.isNew)
            {
                this.m_newIcon = Instantiate(m_unreadBatchPrefab);
                this.m_newIcon.transform.SetParent(m_cellButton.transform,false);
                // The badge is parented under the button and placed at the dummy's position.
                this.m_newIcon.GetComponent<CommonPartsController>().SetPos(this.m_dummyObj);
            }

            // The dummy view is disabled whether or not a badge was added.
            this.m_dummyObj.GetComponent<UguiInfoComponent>().View.enabled = false;
            
            this.VisibleCheck(rect);
        }

        /// <summary>
        /// セルのボタンが押された時に呼ばれるメソッド
        /// </summary>
        public void CellButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            this.StartCoroutine(CellCopy());


        }

        /// <summary>
        /// Waits one frame, then copies the whole cell as shown, children included, to display
        /// inside the popup.
        /// </summary>
        private IEnumerator CellCopy()
        {
            yield return null;
            GameObject obj = Instantiate(this.gameObject);
            // Stripping affects only the clone; the cell in the list keeps its badge, outlines and
            // button.
            obj.GetComponent<NewsDataCell>().RemoveComponent();
            if (PlayData.Instance.isOrganization)
            {
                // The close callback releases the large popup.
                PopupManager.GetPopupLarge().GetComponent<PopupL_Controller>().NewsPopup(m_newsText,obj,()=>
                {
                    PopupManager.ReleasePopup();
                });
            }
            else
            {
                HomeManager.Instance().ShowNewsPopup(m_newsText, obj);
            }
        }

        public void RemoveComponent()
        {
            // The badge is found by its instantiated name as a direct child of the button.
            Transform removeObj = m_cellButton.transform.Find("oth_tbl_badge_layout_root(Clone)");
            if (removeObj!= null)
            {
                Destroy(removeObj.gameObject);
            }
            // The View is checked for null before it is disabled.
            if (m_dummyObj.GetComponent<UguiInfoComponent>().View != null)
            {
                m_dummyObj.GetComponent<UguiInfoComponent>().View.enabled = false;
            }
            Destroy(m_title.GetComponent<Outline>());
            Destroy(m_day.GetComponent<Outline>());
            // Without the button, tapping the copy inside the popup does not open another popup.
            Destroy(m_cellButton.GetComponent<LayoutUGUIButton>());
        }
    }
}
