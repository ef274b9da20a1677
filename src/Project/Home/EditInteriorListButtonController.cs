/*
 * Drives the interior edit list's controls: six category tabs, a sort dropdown, a reusable row of
 * sub-tab buttons and a fixed list of my-set cells. Start wires every tab to TabButton_OnClick and
 * builds the sub-tab pool and the my-set cells once. It then resets the sort type and opens the
 * NewItem tab when new furniture exists, otherwise Furniture. Each tab click restyles all tabs,
 * then shows the my-set list, loads the new-item table directly, or starts LoadSubTabButton, which
 * fills the pooled sub-tabs from a classification list. Sub-tab and sort choices go to the
 * InteriorListController on the same object, which rebuilds the item table.
 */
using System.Collections;
using System.Collections.Generic;
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Project.Common.PlayData;

namespace Project.Home
{
    /// <summary>
    /// The four classification lists below feed the Furniture, Sundries, Wall and Rug tabs. Each
    /// list's order is the sub-tab order. No list may be longer than m_subTabMax, because each
    /// entry takes one pooled button; Sundries, the longest, has exactly 8.
    /// </summary>
    public class EditInteriorListButtonController : PrefabObjectBase
    {
        //家具
        List<Project.Common.InteriorData.Classification> furnitures = new List<Project.Common.InteriorData.Classification>(){
            Project.Common.InteriorData.Classification.Table,
            Project.Common.InteriorData.Classification.Chair,
            Project.Common.InteriorData.Classification.ShelfCloset,
            Project.Common.InteriorData.Classification.Electronics,
            Project.Common.InteriorData.Classification.Proof,
            Project.Common.InteriorData.Classification.Bed,
            Project.Common.InteriorData.Classification.FurnitureOthers
        };
        //小物
        List<Project.Common.InteriorData.Classification> sundries = new List<Project.Common.InteriorData.Classification>(){
            Project.Common.InteriorData.Classification.Ornament,
            Project.Common.InteriorData.Classification.Food,
            Project.Common.InteriorData.Classification.Plants,
            Project.Common.InteriorData.Classification.Clothing,
            Project.Common.InteriorData.Classification.Music,
            Project.Common.InteriorData.Classification.SportsOutdoor,
            Project.Common.InteriorData.Classification.Toy,
            Project.Common.InteriorData.Classification.OthersOther
        };
        //壁
        List<Project.Common.InteriorData.Classification> walls = new List<Project.Common.InteriorData.Classification>(){
            Project.Common.InteriorData.Classification.Window,
            Project.Common.InteriorData.Classification.Door,
            Project.Common.InteriorData.Classification.Wallpaper,
            Project.Common.InteriorData.Classification.WallAppliances,
            Project.Common.InteriorData.Classification.WallGoods,
            Project.Common.InteriorData.Classification.WallOther
        };
        //敷物
        List<Project.Common.InteriorData.Classification> rugs = new List<Project.Common.InteriorData.Classification>(){
            Project.Common.InteriorData.Classification.Rugs,
            Project.Common.InteriorData.Classification.FloorPanel
        };

        /// <summary>
        /// Each tab's View is treated as an AbsoluteLayout whose child layouts ButtonStateChange
        /// animates and enables or disables.
        /// </summary>
        [SerializeField] UguiInfoComponent m_newTabButton;
        [SerializeField] UguiInfoComponent m_furnitureTabButton;
        [SerializeField] UguiInfoComponent m_sundriesTabButton;
        [SerializeField] UguiInfoComponent m_wallTabButton;
        [SerializeField] UguiInfoComponent m_rugTabButton;
        [SerializeField] UguiInfoComponent m_mysetTabButton;

        /// <summary>
        /// Option indexes 0 to 4 map to sort types in SortDropdown_OnValueChanged.
        /// </summary>
        [SerializeField] Dropdown m_sortDropdown;

        /// <summary>
        /// Template cloned m_subTabMax times by SubTabCreate; each clone must carry an
        /// InteriorSubButtonControl.
        /// </summary>
        [SerializeField] GameObject m_subTabButton;
        [SerializeField] LayoutUGUIScrollSupport m_subTabGroup;
        [SerializeField] Text m_subTypeText;

        /// <summary>
        /// Item table view, hidden only while the Myset tab is shown.
        /// </summary>
        [SerializeField] UguiInfoComponent m_inventory;

        /// <summary>
        /// Receives the my-set cells; Start adds a vertical layout and a size fitter to its scroll
        /// content.
        /// </summary>
        [SerializeField] LayoutUGUIScrollSupport m_mysetList;
        [SerializeField] GameObject m_mysetNodePrefab;

        List<UguiInfoComponent> m_tabButtons = new List<UguiInfoComponent>();

        /// <summary>
        /// Sub-tab buttons are created once and reused for every tab; buttons a tab does not need
        /// are only deactivated.
        /// </summary>
        List<GameObject> m_subTabButtonList = new List<GameObject>();
        /// <summary>
        /// Pool size. It must be at least the length of the longest classification list, or
        /// SubTabEnable indexes past the end of m_subTabButtonList.
        /// </summary>
        int m_subTabMax = 8;

        private Project.Common.InteriorData.Category nowTab;

        void Start()
        {
            // Each lambda passes its own tab's category, so one handler serves all six tabs.
            m_newTabButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => {
                TabButton_OnClick(Project.Common.InteriorData.Category.NewItem);
            });
            m_furnitureTabButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => {
                TabButton_OnClick(Project.Common.InteriorData.Category.Furniture);
            });
            m_sundriesTabButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => {
                TabButton_OnClick(Project.Common.InteriorData.Category.Sundries);
            });
            m_wallTabButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => {
                TabButton_OnClick(Project.Common.InteriorData.Category.Wall);
            });
            m_rugTabButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => {
                TabButton_OnClick(Project.Common.InteriorData.Category.Rug);
            });
            m_mysetTabButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => {
                TabButton_OnClick(Project.Common.InteriorData.Category.Myset);
            });

            m_sortDropdown.onValueChanged.AddListener(SortDropdown_OnValueChanged);

            // Buttons are added in category order. OnClick marks button i as selected when i
            // equals (int)type, so this order must match the integer values of Category; for
            // example, Furniture only highlights if (int)Category.Furniture is 1.
            m_tabButtons.Add(m_newTabButton);
            m_tabButtons.Add(m_furnitureTabButton);
            m_tabButtons.Add(m_sundriesTabButton);
            m_tabButtons.Add(m_wallTabButton);
            m_tabButtons.Add(m_rugTabButton);
            m_tabButtons.Add(m_mysetTabButton);

            // サブタブに表示される項目名の初期化
            m_subTypeText.text = string.Empty;

            //スクロール設定
            var subScroll = m_subTabGroup.gameObject.GetComponent<ScrollRectEx>();
            var mysetScroll = m_mysetList.gameObject.GetComponent<ScrollRectEx>();
            m_mysetList.gameObject.GetComponent<ScrollRectEx>().horizontal = false;
            // Both lists scroll only vertically and hide their scrollbars when the content fits.
            subScroll.horizontal = false;
            mysetScroll.horizontal = false;
            subScroll.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;
            mysetScroll.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;

            // Stacks the my-set cells top to bottom with a 10 px gap and a 10 px left pad. Child
            // width and height are not controlled, so each cell keeps its prefab size.
            var layout_group = m_mysetList.gameObject.GetComponent<ScrollRectEx>().content.gameObject.AddComponent<VerticalLayoutGroup>();
            layout_group.padding.left = 10;
            layout_group.spacing = 10.0f;
            layout_group.childAlignment = TextAnchor.UpperLeft;
            layout_group.childControlWidth = false;
            layout_group.childControlHeight = false;
            layout_group.childForceExpandWidth = false;
            layout_group.childForceExpandHeight = false;
            // Grows the content height to its preferred size, so the scroll range follows the
            // number of cells.
            var contents_fitter = m_mysetList.gameObject.GetComponent<ScrollRectEx>().content.gameObject.AddComponent<ContentSizeFitter>();
            contents_fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            // Must run before the first OnClick below, whose LoadSubTabButton coroutine indexes
            // m_subTabButtonList.
            SubTabCreate();
            LoadMysetList();

            // The shared sort type is reset to DEFAULT whenever this controller starts.
            Project.Common.PlayData.Instance.isSortType = Project.Common.PlayData.SortType.DEFAULT;

            // OnClick is called directly rather than through TabButton_OnClick, so no select sound
            // plays when the screen opens.
            if(HomeManager.Instance().isInventoryApiData.isNewHaveFurnitures.Count > 0) {
                OnClick(Project.Common.InteriorData.Category.NewItem);
            } else {
                OnClick(Project.Common.InteriorData.Category.Furniture);
            }

        }

        /// <summary>
        /// クリック時
        /// </summary>
        public void TabButton_OnClick(Project.Common.InteriorData.Category type)
        {
            Project.Common.SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.ButtonSelect);
            OnClick(type);
        }

        private void OnClick(Project.Common.InteriorData.Category type)
        {
            // Drops any selected item before the list content changes.
            ShopEditManager.Instance.ClearSelectedItem();
            // タブの状態を変更
            for(int i = 0; i < m_tabButtons.Count; ++i) {
                // Every tab is restyled on each click: the chosen one is set to selected and all
                // others are released.
                ButtonStateChange(m_tabButtons[i].View as AbsoluteLayout, i == (int)type);
            }

            // マイセットの場合マイセットリストを表示してインベントリを非表示、新規の場合はサブタブとマイセットリストを非表示、それ以外はサブタブを読み込む
            if(type == Project.Common.InteriorData.Category.Myset) {
                // Myset swaps the inventory for the my-set list; no table data is loaded.
                m_mysetList.GetComponent<UguiInfoComponent>().View.enabled = true;
                m_inventory.View.enabled = false;
            } else if(type == Project.Common.InteriorData.Category.NewItem) {
                // NewItem loads its table without sub-tabs, so the sub-type label is cleared and
                // the sub-tab row is hidden.
                GetComponent<InteriorListController>().SetupTableData_Category();
                m_subTypeText.text = "";
                m_subTabGroup.GetComponent<UguiInfoComponent>().View.enabled = false;
                m_mysetList.GetComponent<UguiInfoComponent>().View.enabled = false;
                m_inventory.View.enabled = true;
            } else {
                // The other categories build their sub-tabs in a coroutine.
                StartCoroutine(LoadSubTabButton(type));
            }

        }

        /// <summary>
        /// Each child's enabled flag records the previous selection. A selected tab's non-push
        /// children are disabled, so on a later click a disabled child marks the tab that was
        /// selected, and only that tab plays the off animation. For this reason the animation check
        /// must run before enabled is rewritten. Example: Furniture is selected and Wall is
        /// clicked; Furniture's disabled children play go_bot_off_k01 and are re-enabled, while the
        /// untouched tabs play nothing.
        /// </summary>
        private void ButtonStateChange(AbsoluteLayout tabLayout, bool isSelect)
        {
            // タブのレイヤーの全レイアウトの状態を変更
            for(int i = 0; i < tabLayout.viewCount; i++) {
                var buttonLayout = tabLayout[i];
                if(buttonLayout is AbsoluteLayout) {
                    if(isSelect) {
                        buttonLayout.StartAnimGoStop("go_bot_decide_k01", "st_bot_decide_k01");
                    } else if(!buttonLayout.enabled) {
                        buttonLayout.StartAnimGoStop("go_bot_off_k01", "st_bot_off_k01");
                    }
                }

                // プッシュ領域だけタッチ不可にしない
                if(buttonLayout.ID.Contains("push")) continue;

                // On the selected tab, all children except those whose ID contains "push" are
                // disabled; they are enabled again when the tab is released.
                buttonLayout.enabled = !isSelect;
            }
        }

        private IEnumerator LoadSubTabButton(Project.Common.InteriorData.Category tabType)
        {
            // Defers the rebuild to the frame after the click.
            yield return null;

            // サブタブを空にする
            SubTabDisable();

            List<Project.Common.InteriorData.Classification> typeList = new List<Project.Common.InteriorData.Classification>();

            // Myset and NewItem add nothing here and leave typeList empty; from OnClick, only the
            // four list tabs reach this method.
            switch(tabType) {
                case Project.Common.InteriorData.Category.NewItem:
                    Debug.Log("新規タブが押された");
                    break;
                case Project.Common.InteriorData.Category.Furniture:
                    typeList.AddRange(furnitures);
                    break;
                case Project.Common.InteriorData.Category.Sundries:
                    typeList.AddRange(sundries);
                    break;
                case Project.Common.InteriorData.Category.Wall:
                    typeList.AddRange(walls);
                    break;
                case Project.Common.InteriorData.Category.Rug:
                    typeList.AddRange(rugs);
                    break;
            }

            // Also starts the first button's OcClick coroutine, giving each tab a default
            // sub-category.
            SubTabEnable(typeList);
            m_subTabGroup.GetComponent<UguiInfoComponent>().View.enabled = true;
            m_mysetList.GetComponent<UguiInfoComponent>().View.enabled = false;
            m_inventory.View.enabled = true;
        }

        /// <summary>
        /// Creates a fixed five cells numbered 1 to 5 (i + 1); each cell looks up its own saved set
        /// by that number. SetParent with false keeps the prefab's local layout under the scroll
        /// content.
        /// </summary>
        private void LoadMysetList()
        {
            // マイセットカウント
            int count = 5;

            //ScrollViewに各要素を追加
            for(int i = 0; i < count; ++i) {
                // Prefabを生成し、Transformを取得
                GameObject obj = UnityEngine.Object.Instantiate(m_mysetNodePrefab);
                // リストの子要素として追加
                obj.transform.SetParent(m_mysetList.ScrollContent, false);
                obj.GetComponent<EditMysetDataCell>().SetupMysetCell(i + 1);
            }
        }

        /// <summary>
        /// ドロップダウンリストで選択した時
        /// </summary>
        public void SortDropdown_OnValueChanged(int value)
        {
            Project.Common.SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.ButtonSelect);
            // Maps the option index to a sort type. An index outside 0 to 4 keeps the previous
            // type, but ChangeSortKey is still called.
            switch(value) {
                case 0:
                    PlayData.Instance.isSortType = PlayData.SortType.DEFAULT;
                    break;
                case 1:
                    PlayData.Instance.isSortType = PlayData.SortType.RARITY_ASC;
                    break;
                case 2:
                    PlayData.Instance.isSortType = PlayData.SortType.RARITY_DESC;
                    break;
                case 3:
                    PlayData.Instance.isSortType = PlayData.SortType.POSSESSION_ASC;
                    break;
                case 4:
                    PlayData.Instance.isSortType = PlayData.SortType.POSSESSION_DESC;
                    break;
            }

            // The list controller is told only after the shared sort type has been set.
            GetComponent<InteriorListController>().ChangeSortKey();

            // Destroys any child named "Dropdown List", the object the UI Dropdown creates while
            // expanded. Destroy is deferred to the end of the frame, so removing the child inside
            // this loop does not disturb the enumeration.
            foreach(Transform n in m_sortDropdown.transform) {
                Debug.Log(n.gameObject.name);
                if(n.gameObject.name.Equals("Dropdown List")) {
                    GameObject.Destroy(n.gameObject);
                }
            }
        }

        /// <summary>
        /// テキストにサブタイプ名を表示する。
        /// </summary>
        /// <param name="inClassification">Classification.</param>
        private void SetText(Project.Common.InteriorData.Classification inClassification)
        {
            m_subTypeText.text = Project.Common.InteriorData.InteriorFormat.GetClassificationName(inClassification);
        }

        private void SubTabCreate()
        {
            m_subTabGroup.BeginAddView();
            for(int i = 0; i < m_subTabMax; i++) {
                // Each clone is added horizontally at its prefab size, set to unit scale and
                // hidden until SubTabEnable activates it.
                GameObject button = Object.Instantiate(m_subTabButton);
                RectTransform rectTransform = button.transform as RectTransform;

                m_subTabGroup.AddViewH(button, rectTransform.sizeDelta.x, rectTransform.sizeDelta.y);

                button.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                button.SetActive(false);
                m_subTabButtonList.Add(button);
            }
            m_subTabGroup.EndAddView();
        }

        /// <summary>
        /// Activates one pooled button per classification in list order and gives each the
        /// ClassificationSort callback. Example: Rug has 2 entries, so buttons 0 and 1 show and
        /// buttons 2 to 7 are hidden. Sundries has 8, so tabIndex reaches m_subTabMax and the hide
        /// loop is skipped. An empty list activates and selects nothing.
        /// </summary>
        private void SubTabEnable(List<Project.Common.InteriorData.Classification> targetList)
        {
            int tabIndex = 0;

            foreach(var data in targetList) {
                m_subTabButtonList[tabIndex].SetActive(true);
                m_subTabButtonList[tabIndex].GetComponent<InteriorSubButtonControl>().SetUp(data,
                    ClassificationSort);

                if(tabIndex == 0) {
                    // Only the first button is clicked from code.
                    StartCoroutine(m_subTabButtonList[tabIndex].GetComponent<InteriorSubButtonControl>().OcClick(data));
                }

                tabIndex++;
            }

            if(tabIndex != m_subTabMax) {
                for(int i = tabIndex; i < m_subTabMax; i++) {
                    if(m_subTabButtonList[i].activeSelf)
                        m_subTabButtonList[i].SetActive(false);
                }
            }
        }

        private void SubTabDisable()
        {
            for(int i = 0; i < m_subTabButtonList.Count; ++i) {
                // SetSelect is called on every pooled button, inactive ones included, before the
                // row is hidden.
                m_subTabButtonList[i].GetComponent<InteriorSubButtonControl>().SetSelect();
                if(m_subTabButtonList[i].activeSelf) {
                    m_subTabButtonList[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Callback given to each sub-tab button. It clears the selection, shows the classification
        /// name, then reloads the table filtered to that classification.
        /// </summary>
        public void ClassificationSort(Project.Common.InteriorData.Classification key)
        {
            ShopEditManager.Instance.ClearSelectedItem();
            SetText(key);
            GetComponent<InteriorListController>().SetupTableData_Classification(key);
        }
    }
}
