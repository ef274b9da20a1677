/*
 * Runs a three-tab inventory panel with interior, item and icon tabs. Start hooks each tab button
 * to TabButton_OnClick, sets the item area up as a vertical list and the icon area as a
 * four-column grid, then opens the interior tab. OnClick updates how every tab button looks and
 * starts the LoadTabList coroutine. That coroutine plays the close and open animations, builds the
 * list cells the first time a list is shown, stores the tab in nowTab and calls
 * HomeManager.LoadEnd. nowTab decides which list panel must close before the next one opens, and
 * m_interiorListObj is closed whenever another tab is chosen.
 */
namespace Project.Home {
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using ToolSystem;
    using Project.Common;
    using UnityEngine.Events;
    using ToolSystem.Gfx;

    public class InventoryTabButtonControl : PrefabObjectBase
    {
        private HomeManager m_homeManager;
        /// <summary>
        /// Last tab loaded by LoadTabList. It starts as interiorTab, the enum's zero value, and is
        /// read to decide whether the other list panel must play its close animation first.
        /// </summary>
        private TabType nowTab;

        /// <summary>
        /// Created by LoadTabList when the interior tab opens and null before that; OnClick closes
        /// its list when any other tab is chosen.
        /// </summary>
        private GameObject m_interiorListObj;

        /// <summary>
        /// The values 0, 1 and 2 are used as indexes into m_tabButtonList, so their order must
        /// match the Add order in Start.
        /// </summary>
        public enum TabType
        {
            interiorTab,
            itemTab,
            iconTab
        }

        [SerializeField]
        private UguiInfoComponent m_interiorTab = null;
        [SerializeField]
        private UguiInfoComponent m_itemTab = null;
        [SerializeField]
        private UguiInfoComponent m_iconTab = null;

        [SerializeField]
        private UguiInfoComponent m_itemScrollArea = null;
        [SerializeField]
        private UguiInfoComponent m_iconScrollArea = null;

        /// <summary> TabButtonリスト </summary>
        private List<UguiInfoComponent> m_tabButtonList = new List<UguiInfoComponent>();

        void Start()
        {
            m_homeManager = HomeManager.Instance();

            // Each listener passes a fixed TabType, so each button always reports its own tab.
            m_interiorTab.GetComponent<LayoutUGUIButton>().onClick.AddListener(delegate
            {
                TabButton_OnClick(TabType.interiorTab);
            });
            m_itemTab.GetComponent<LayoutUGUIButton>().onClick.AddListener(delegate
            {
                TabButton_OnClick(TabType.itemTab);
            });
            m_iconTab.GetComponent<LayoutUGUIButton>().onClick.AddListener(delegate
            {
                TabButton_OnClick(TabType.iconTab);
            });

            // Added in TabType order, so that index i in OnClick is the button for tab value i.
            m_tabButtonList.Add(m_interiorTab);
            m_tabButtonList.Add(m_itemTab);
            m_tabButtonList.Add(m_iconTab);

            //スクロールビュー設定
            ScrollRectEx scrollEx = m_itemScrollArea.GetComponent<ScrollRectEx>();
            // Item list scrolls only vertically. The layout group does not resize or stretch its
            // children, so every cell keeps its prefab size.
            scrollEx.horizontal = false;
            scrollEx.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;
            VerticalLayoutGroup verticalGroup = scrollEx.content.gameObject.AddComponent<VerticalLayoutGroup>();
            verticalGroup.childControlWidth = false;
            verticalGroup.childControlHeight = false;
            verticalGroup.childForceExpandWidth = false;
            verticalGroup.childForceExpandHeight = false;

            scrollEx = m_iconScrollArea.GetComponent<ScrollRectEx>();
            scrollEx.horizontal = false;
            scrollEx.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;
            // Icon grid uses 178×178 cells with 5 padding on the left and top, filled row by row
            // from the upper left, four to a row; for example, 9 icons make 3 rows, the last
            // holding one.
            GridLayoutGroup gridGroup = scrollEx.content.gameObject.AddComponent<GridLayoutGroup>();
            gridGroup.padding.left = 5;
            gridGroup.padding.top = 5;
            gridGroup.cellSize = new Vector2(178, 178);
            gridGroup.startCorner = GridLayoutGroup.Corner.UpperLeft;
            gridGroup.startAxis = GridLayoutGroup.Axis.Horizontal; //横開始
            gridGroup.childAlignment = TextAnchor.UpperLeft;
            gridGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            gridGroup.constraintCount = 4; //一行の個数
            // The size fitter sets the content height to the grid's preferred height, which gives
            // the scroll view its scrollable range.
            scrollEx.content.gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            // Calls OnClick instead of TabButton_OnClick, so the first tab opens without the
            // button sound. The item panel's close animation then starts it from its hidden state.
            OnClick(TabType.interiorTab);
            m_itemScrollArea.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_out", "st_out");
            isReady = true;
        }

        /// <summary>
        /// タブボタン押下時の処理
        /// </summary>
        /// <param name="type"></param>
        public void TabButton_OnClick(TabType type)
        {
            // The sound plays only for presses by the user; OnClick alone is silent.
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            OnClick(type);
        }

        public void OnClick(TabType type)
        {
            if(type != TabType.interiorTab)
            {
                if(m_interiorListObj != null)
                    m_interiorListObj.GetComponent<InteriorButtonControl>().CloseList();
            }

            // Only the button whose index equals (int)type is shown as selected, and the rest are
            // shown as off.
            for (int i = 0; i < m_tabButtonList.Count; i++)
            {
                ButtonStateChange(m_tabButtonList[i].View as AbsoluteLayout, i == (int)type);
            }

            StartCoroutine(LoadTabList(type));
        }

        private IEnumerator LoadTabList(TabType type)
        {
            // The item and icon layouts both play frame "00", "01" or "02" to match the chosen
            // tab's index.
            AbsoluteLayout itemAbs = m_itemScrollArea.View as AbsoluteLayout;
            AbsoluteLayout iconAbs = m_iconScrollArea.View as AbsoluteLayout;

            switch (type)
            {
                case TabType.interiorTab:
                    // Loads the interior list prefab under this object and opens it, replacing the
                    // stored reference.
                    m_interiorListObj = ResourceAccessor.GetPrefab(Constant.ResourceId.OTH_EDIT_LIST_TAB_LAYOUT_ROOT, transform);
                    m_interiorListObj.GetComponent<InteriorButtonControl>().OpenList();

                    //ListContentの部分閉じる
                    m_itemScrollArea.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_out", "st_out");
                    // Waits one frame at a time until the item panel's close animation ends, and
                    // only then switches the layouts to frame "00".
                    while (m_itemScrollArea.transform.parent.GetComponent<UguiInfoComponent>().View.IsPlaying())
                        yield return null;

                    itemAbs.StartAnimGoStop("00");
                    iconAbs.StartAnimGoStop("00");

                    break;
                case TabType.itemTab:
                    // The icon panel is closed first only when coming from the icon tab; from any
                    // other tab the item layouts switch at once.
                    if (nowTab == TabType.iconTab)
                    {
                        //ListContentの部分閉じる
                        m_iconScrollArea.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_out", "st_out");
                        while (m_iconScrollArea.transform.parent.GetComponent<UguiInfoComponent>().View.IsPlaying())
                            yield return null;
                    }

                    itemAbs.StartAnimGoStop("01");
                    iconAbs.StartAnimGoStop("01");

                    //ListContentの部分出す
                    m_itemScrollArea.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_in", Constant.AnimFrameName.STOP);

                    //Item所持アイテム
                    RectTransform content = m_itemScrollArea.GetComponent<ScrollRectEx>().content;
                    // Cells are built only while the content is empty, so the list is made on the
                    // first visit and reused afterwards. Setting verticalNormalizedPosition to 1
                    // scrolls it back to the top.
                    if (content.childCount <= 0)
                    {
                        //スクロールビューの位置を戻す
                        content.parent.GetComponent<ScrollRectEx>().verticalNormalizedPosition = 1;

                        foreach (Item item in m_homeManager.isInventoryApiData.isHaveItems)
                        {
                            GameObject gm = ResourceAccessor.GetCommonPrefab(Constant.ResourceId.OTH_INVENTORY_ITEM_LIST_LAYOUT_ROOT, content);
                            InventoryDataCell idc = gm.GetComponent<InventoryDataCell>();
                            idc.ItemSetup(item);
                        }
                    }
                    break;

                case TabType.iconTab:
                    if (nowTab == TabType.itemTab)
                    {
                        //ListContentの部分閉じる
                        m_itemScrollArea.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_out", "st_out");
                        while (m_itemScrollArea.transform.parent.GetComponent<UguiInfoComponent>().View.IsPlaying())
                            yield return null;
                    }

                    itemAbs.StartAnimGoStop("02");
                    iconAbs.StartAnimGoStop("02");

                    //ListContentの部分出す
                    m_iconScrollArea.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_in", Constant.AnimFrameName.STOP);

                    //Icon所持アイテム
                    RectTransform contentIcon = m_iconScrollArea.GetComponent<ScrollRectEx>().content;
                    if (contentIcon.childCount <= 0)
                    {
                        //スクロールビューの位置を戻す
                        contentIcon.parent.GetComponent<ScrollRectEx>().verticalNormalizedPosition = 1;

                        // Cell ids count from 1 in list order, so the third owned icon gets id 3.
                        int id = 1;
                        foreach (Item item in m_homeManager.isInventoryApiData.isHaveIcons)
                        {
                            GameObject gm = ResourceAccessor.GetCommonPrefab(Constant.ResourceId.OTH_INVENTORY_ICON_LIST_LAYOUT_ROOT, contentIcon);
                            PopupIconCellController iconCell = gm.GetComponent<PopupIconCellController>();
                            iconCell.SetUp(id, item, PopupIconCellController.CellType.Inventory);
                            id++;
                        }
                    }
                    break;
            }
            // nowTab is set only after the animations and cell building, so the next call compares
            // against the tab that is now showing.
            nowTab = type;
            m_homeManager.LoadEnd();
        }

        /// <summary>
        /// Each AbsoluteLayout child of the tab plays the decide animation when selected and the
        /// off animation otherwise. Every child whose ID lacks "push" is disabled while its tab is
        /// selected and enabled otherwise, so the selected tab cannot be pressed again.
        /// </summary>
        private void ButtonStateChange(AbsoluteLayout tabLayout, bool isSelect)
        {
            for (int i = 0; i < tabLayout.viewCount; i++)
            {
                ViewBase child = tabLayout[i];

                //表示しているものをタッチ不可
                if (child is AbsoluteLayout)
                {
                    //表示しているボタンを点滅させる
                    if (isSelect)
                    {
                        child.StartAnimGoStop(Constant.AnimFrameName.GO_BOT_DECIDE_K01, Constant.AnimFrameName.ST_BOT_DECIDE_K01);
                    }
                    else
                    {
                        child.StartAnimGoStop(Constant.AnimFrameName.GO_BOT_OFF_K01, Constant.AnimFrameName.ST_BOT_OFF_K01);
                    }
                }

                if (!child.ID.Contains("push")) {
                    child.enabled = !isSelect;
                }                
            }
        }
    }
}
