/*
 * Runs the interior screen's top tab bar: five main tabs each select a category, and a fixed pool
 * of eight sub-tab buttons is relabelled with that category's classifications. Selecting a main
 * tab restyles the tab buttons, hides and resets the pool, fills it from one of four
 * classification lists, and auto-clicks the first sub-tab. That click comes back through
 * ClassificationSort, which sets the label text and asks the InteriorListController on the same
 * GameObject to refilter. The sort dropdown writes a sort type into PlayData, closes its popup,
 * locks the EventSystem and requests a re-sort. Update unlocks input after more than one second.
 * Start must run before any OnClick, because it builds the tab list and the sub-tab pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ToolSystem.Gfx;
using Project.Common;
using Cysharp.Threading.Tasks;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Project.Home
{

    /// <summary>
    /// インテリア画面の上部タブ制御クラス
    /// </summary>
    public class InteriorButtonControl : PrefabObjectBase
    {
        /// <summary>家具のリスト</summary>
        private List<InteriorData.Classification> furnitures = new List<InteriorData.Classification>(){
            InteriorData.Classification.Table,
            InteriorData.Classification.Chair,
            InteriorData.Classification.ShelfCloset,
            InteriorData.Classification.Electronics,
            InteriorData.Classification.Proof,
            InteriorData.Classification.Bed,
            InteriorData.Classification.FurnitureOthers
        };
        /// <summary>小物のリスト</summary>
        private List<InteriorData.Classification> sundries = new List<InteriorData.Classification>(){
            InteriorData.Classification.Ornament,
            InteriorData.Classification.Food,
            InteriorData.Classification.Plants,
            InteriorData.Classification.Clothing,
            InteriorData.Classification.Music,
            InteriorData.Classification.SportsOutdoor,
            InteriorData.Classification.Toy,
            InteriorData.Classification.OthersOther
        };
        /// <summary>壁紙のリスト</summary>
        private List<InteriorData.Classification> walls = new List<InteriorData.Classification>(){
            InteriorData.Classification.Window,
            InteriorData.Classification.Door,
            InteriorData.Classification.Wallpaper,
            InteriorData.Classification.WallAppliances,
            InteriorData.Classification.WallGoods,
            InteriorData.Classification.WallOther
        };
        /// <summary>ラグマットのリスト</summary>
        private List<InteriorData.Classification> rugs = new List<InteriorData.Classification>(){
            InteriorData.Classification.Rugs,
            InteriorData.Classification.FloorPanel
        };

        /// <summary>インテリアリスト</summary>
        [SerializeField]
        private UguiInfoComponent m_interiorList;

        /// <summary>新規タブボタン</summary>
        [SerializeField]
        private UguiInfoComponent m_newTabButton;
        /// <summary>家具タブボタン</summary>
        [SerializeField]
        private UguiInfoComponent m_furnitureTabButton;
        /// <summary>小物タブボタン</summary>
        [SerializeField]
        private UguiInfoComponent m_sundriesTabButton;
        /// <summary>壁紙タブボタン</summary>
        [SerializeField]
        private UguiInfoComponent m_wallTabButton;
        /// <summary>ラグマットタブボタン</summary>
        [SerializeField]
        private UguiInfoComponent m_rugTabButton;
        /// <summary>ソートリスト</summary>
        [SerializeField]
        private Dropdown m_sortDropdown;

        /// <summary>サブタブボタンのグループ</summary>
        [SerializeField]
        private LayoutUGUIScrollSupport m_subTabGroup;
        /// <summary>サブタブ内テキスト</summary>
        [SerializeField]
        private Text m_subTypeText;

        /// <summary>タブボタンのリスト</summary>
        private List<UguiInfoComponent> m_tabButtonList = new List<UguiInfoComponent>();
        /// <summary>サブタブボタンのリスト</summary>
        private List<GameObject> m_subTabButtonList = new List<GameObject>();

        /// <summary>サブタブボタンの最大数（gfxを変更したら追記）</summary>
        private int m_subTabMax = 8;

        /// <summary>インテリアリストが開いているか</summary>
        private bool isOpen = false;

        /// <summary>ソートタブを開いたか</summary>
        private bool isSort = false;
        /// <summary>ソート時間</summary>
        private float sortCount = 0;


        /// <summary>
        /// Registers listeners, fills m_tabButtonList, builds the sub-tab pool and then selects an
        /// initial tab. The selection comes last because OnClick and LoadSubTabButton index into
        /// the lists filled here.
        /// </summary>
        private void Start()
        {
            //各タブボタンのリスナーを登録
            m_newTabButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { TabButton_OnClick(InteriorData.Category.NewItem); });
            // Each lambda captures a fixed category, so every button always reports the same tab
            // regardless of current state.
            m_furnitureTabButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { TabButton_OnClick(InteriorData.Category.Furniture); });
            m_sundriesTabButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { TabButton_OnClick(InteriorData.Category.Sundries); });
            m_wallTabButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { TabButton_OnClick(InteriorData.Category.Wall); });
            m_rugTabButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { TabButton_OnClick(InteriorData.Category.Rug); });
            // The dropdown passes the zero-based index of the chosen option, which
            // SortDropdown_OnValueChanged maps to a sort type.
            m_sortDropdown.onValueChanged.AddListener(SortDropdown_OnValueChanged);

            //タブボタンのリストを登録
            m_tabButtonList.Add(m_newTabButton);
            // Insertion order matters: OnClick highlights the button whose list index equals
            // (int)type. The order New, Furniture, Sundries, Wall, Rug must therefore follow the
            // numeric values of InteriorData.Category.
            m_tabButtonList.Add(m_furnitureTabButton);
            m_tabButtonList.Add(m_sundriesTabButton);
            m_tabButtonList.Add(m_wallTabButton);
            m_tabButtonList.Add(m_rugTabButton);

            //Y座標調節（コード編集側にて）
            this.transform.localPosition = new Vector3(0, 18, 0);

            //サブタブ初期設定
            m_subTypeText.text = string.Empty;
            // The sub-tab strip scrolls only vertically. AutoHide shows the scrollbar only when
            // the content overflows the viewport.
            m_subTabGroup.gameObject.GetComponent<ScrollRectEx>().horizontal = false;
            m_subTabGroup.gameObject.GetComponent<ScrollRectEx>().verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;
            // Creates the eight pooled buttons before the first OnClick. With an empty pool,
            // SubTabEnable would index past the end of m_subTabButtonList.
            SubTabCreate();

            //ソート初期設定
            PlayData.Instance.isSortType = PlayData.SortType.DEFAULT;

            //インベントリに新規装飾品が1つでも増えているか
            if (HomeManager.Instance().isInventoryApiData.isNewHaveFurnitures.Count > 0)
            {
                //しているなら新規タブ表示
                OnClick(InteriorData.Category.NewItem);
            }
            else
            {
                //していない場合、初回読み込み時のみ家具タブ表示
                OnClick(InteriorData.Category.Furniture);
            }
        }
        /// <summary>
        /// Polls the input lock that the Sort coroutine sets. Sort disables the EventSystem, and
        /// this method re-enables it once the timer passes one second.
        /// </summary>
        private void Update()
        {
            if (isSort)
            {
                // Time.deltaTime accumulates real frame time, so the delay is about one second
                // whatever the frame rate.
                sortCount += Time.deltaTime;
                // Both conditions must hold. If the EventSystem was already re-enabled elsewhere,
                // isSort stays true and sortCount keeps growing. Any later disabling is then
                // undone on the next frame.
                if (sortCount > 1 && !FindObjectOfType<EventSystem>().enabled)
                {
                    // Clearing isSort and resetting sortCount ends this lock, so the next sort
                    // starts its one-second count from zero.
                    FindObjectOfType<EventSystem>().enabled = true;
                    isSort = false;
                    sortCount = 0;
                }
            }
        }

        /// <summary>
        /// インテリアリストを開く
        /// </summary>
        public void OpenList()
        {
            // Setting isOpen lets CloseList know an open animation has played.
            m_interiorList.View.StartAnimGoStop("st_wait_k01", "st_stop");
            isOpen = true;
        }
        /// <summary>
        /// インテリアリストを閉じる
        /// </summary>
        public void CloseList()
        {
            // The guard stops the out animation from replaying when the list is already closed.
            // Two CloseList calls in a row animate only once.
            if (isOpen)
            {
                m_interiorList.View.StartAnimGoStop("go_out", "st_out");
                isOpen = false;
            }
        }

        /// <summary>
        /// タブボタンを押した
        /// </summary>
        /// <param name="type">インテリアのタブ</param>
        public void TabButton_OnClick(InteriorData.Category type)
        {
            // 汎用SE再生処理
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // The sound is played only on user clicks. Start calls OnClick directly, so the
            // initial tab selection is silent.
            OnClick(type);
        }

        /// <summary>
        /// Selects a main tab. It restyles all five buttons, loads category data only for NewItem,
        /// and then repopulates the sub-tab pool for the chosen category.
        /// </summary>
        public void OnClick(InteriorData.Category type)
        {
            //押されたボタンの状態を整える
            for (int i = 0; i < m_tabButtonList.Count; i++)
            {
                // Exactly one button is selected per call. For example, a category whose numeric
                // value is 2 selects the third button added in Start (m_sundriesTabButton), and
                // the other four are deselected.
                ButtonStateChange(m_tabButtonList[i].View as AbsoluteLayout, (i == (int)type) ? true : false);
            }

            //新規タブ押したらInteriorListControllerに渡す
            if (type == InteriorData.Category.NewItem)
            {
                // NewItem has no sub-tabs, so the list is loaded by category here and the label is
                // cleared. Other categories get their data from the first sub-tab's automatic
                // click in SubTabEnable.
                this.GetComponent<InteriorListController>().SetupTableData_Category();
                m_subTypeText.text = string.Empty;
            }

            //サブタブ開放
            LoadSubTabButton(type);
        }

        /// <summary>
        /// 引数のレイアウト内のボタンの状態を反映する
        /// </summary>
        /// <param name="tabLayout">タブのボタン</param>
        /// <param name="isSelect">選択されているか</param>
        void ButtonStateChange(AbsoluteLayout tabLayout, bool isSelect)
        {
            // Walks every child view of the tab layout. Animation and enabled state are handled
            // per child.
            for (int i = 0; i < tabLayout.viewCount; i++)
            {
                ViewBase tab = tabLayout[i];
                // Only nested AbsoluteLayout children play animations. Other children only have
                // their enabled flag updated below.
                if (tab is AbsoluteLayout)
                {
                    //選択されているならアニメーション再生
                    if (isSelect)
                    {
                        tab.StartAnimGoStop("go_bot_decide_k01", "st_bot_decide_k01");
                    }
                    //選択されておらず、引数のレイアウトが非表示なら
                    else if (!tab.enabled)
                    {
                        tab.StartAnimGoStop("go_bot_off_k01", "st_bot_off_k01");
                    }
                }
                //ネームタグが"push"を含んでいないなら
                if (!tab.ID.Contains("push"))
                {
                    // Children whose ID contains "push" keep their enabled state. All other
                    // children are disabled while the tab is selected and enabled otherwise.
                    tab.enabled = !isSelect;
                }
            }
        }

        /// <summary>
        /// サブタブボタンを開く
        /// </summary>
        /// <param name="tabType">タブの種類</param>
        private void LoadSubTabButton(InteriorData.Category tabType)
        {
            //サブタブボタンを初期化
            SubTabDisable();

            // Stays empty for NewItem and for any unlisted category. SubTabEnable then leaves
            // every pooled button hidden.
            List<InteriorData.Classification> targetList = new List<InteriorData.Classification>();

            //ボタンタイプごとに払い出す
            switch (tabType)
            {
                case InteriorData.Category.NewItem:
                    Debug.Log("新規タブが押された");
                    break;
                case InteriorData.Category.Furniture:
                    targetList.AddRange(furnitures);
                    break;
                case InteriorData.Category.Sundries:
                    // Sundries has eight entries, exactly m_subTabMax. A longer list would index
                    // past the pool in SubTabEnable.
                    targetList.AddRange(sundries);
                    break;
                case InteriorData.Category.Wall:
                    targetList.AddRange(walls);
                    break;
                case InteriorData.Category.Rug:
                    // Rug yields two classifications, so two pooled buttons are shown and six stay
                    // hidden.
                    targetList.AddRange(rugs);
                    break;
                default:
                    break;
            }

            //使用するサブボタンを表示
            SubTabEnable(targetList);

        }

        #region ソート機能
        /// <summary>
        /// ソート選択肢が押された
        /// </summary>
        /// <param name="value">押された順番</param>
        public void SortDropdown_OnValueChanged(int value)
        {
            // 汎用SE再生処理
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // Maps the option index to a sort type. An index outside 0 to 4 leaves the previous
            // sort type in place, but the re-sort below still runs.
            switch (value)
            {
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
            // The sort runs as a coroutine so it can wait one frame after removing the popup.
            StartCoroutine(Sort());
        }

        /// <summary>
        /// コルーチンで並び替え
        /// </summary>
        /// <returns></returns>
        IEnumerator Sort()
        {
            // Destroys the "Dropdown List" child, which is the popup object a Unity Dropdown
            // creates while it is open. This closes the popup without waiting for the dropdown's
            // own close.
            foreach (Transform child in m_sortDropdown.transform)
            {
                Debug.Log(child.gameObject.name);
                if (child.gameObject.name.Equals("Dropdown List"))
                {
                    Destroy(child.gameObject);
                }
            }
            // Destroy takes effect at the end of the frame, so waiting one frame ensures the popup
            // is gone before input is locked and the list re-sorts.
            yield return null;
            // Blocks all UI input. Update re-enables it once more than one second has passed with
            // isSort set.
            FindObjectOfType<EventSystem>().enabled = false;
            isSort = true;
            // Runs after isSortType has been written in SortDropdown_OnValueChanged, so the list
            // controller is asked to re-sort only once the new key is set.
            this.GetComponent<InteriorListController>().ChangeSortKey();
        }

        #endregion

        #region サブタブ機能
        /// <summary>
        /// サブタブのテキストを変更
        /// </summary>
        /// <param name="inClassification">テキストに反映する情報</param>
        private void SetText(InteriorData.Classification inClassification)
        {
            // Shows the classification's display name in the sub-tab header.
            m_subTypeText.text = InteriorData.InteriorFormat.GetClassificationName(inClassification);
        }

        /// <summary>
        /// サブタブボタンを生成
        /// </summary>
        private void SubTabCreate()
        {
            //使用するボタンを認識させる
            m_subTabGroup.BeginAddView();
            // The pool is created once and reused for every category, so its size caps how many
            // classifications one category can show.
            for (int i = 0; i < m_subTabMax; i++)
            {
                GameObject tempButton = ResourceAccessor.GetCommonPrefab("oth_bt_tab_s_list_layout_root", null);
                RectTransform tempRect = tempButton.transform as RectTransform;
                // Each button is laid out horizontally using the prefab's own width and height
                // from its sizeDelta.
                m_subTabGroup.AddViewH(tempButton, tempRect.sizeDelta.x, tempRect.sizeDelta.y);
                // Scale is forced to 1 after the button is added to the layout.
                tempButton.transform.localScale = new Vector3(1, 1, 1);
                // Every pooled button starts hidden and is only shown by SubTabEnable.
                tempButton.SetActive(false);
                m_subTabButtonList.Add(tempButton);
            }
            m_subTabGroup.EndAddView();
        }

        /// <summary>
        /// サブタブボタンを使用状態にする
        /// </summary>
        /// <param name="targetList">使用するボタンタイプのリスト</param>
        private void SubTabEnable(List<InteriorData.Classification> targetList)
        {
            // Serves both as the pool index for the next button and, after the loop, as the count
            // of buttons in use.
            int active = 0;

            //該当するリストの数だけボタンの情報を書く
            foreach (InteriorData.Classification type in targetList)
            {
                m_subTabButtonList[active].SetActive(true);
                // Each pooled button receives its classification and ClassificationSort as the
                // callback its clicks invoke.
                m_subTabButtonList[active].GetComponent<InteriorSubButtonControl>().SetUp(type, ClassificationSort);

                //先頭を開く
                if (active == 0)
                {
                    // Auto-selects the first classification so the list is loaded without a user
                    // click. This works because SubTabDisable cleared every isSelected flag, and
                    // otherwise OcClick would exit at once.
                    StartCoroutine(m_subTabButtonList[active].GetComponent<InteriorSubButtonControl>().OcClick(type));
                }
                active++;
            }

            //ボタンの数が最大に満たないなら
            if (active != m_subTabMax)
            {
                //ボタンを走査
                for (int i = active; i < m_subTabMax; i++)
                {
                    //表示されていたら
                    if (m_subTabButtonList[i].activeSelf)
                    {
                        // Hides pool entries beyond the used count. For Rug, indexes 2 to 7 are
                        // hidden.
                        m_subTabButtonList[i].SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// サブタブボタンを初期化
        /// </summary>
        private void SubTabDisable()
        {
            //ボタンを走査
            for (int i = 0; i < m_subTabButtonList.Count; i++)
            {
                //選択状態解除
                m_subTabButtonList[i].GetComponent<InteriorSubButtonControl>().SetSelect();
                //表示されていたら
                if (m_subTabButtonList[i].activeSelf)
                {
                    // Only currently visible buttons are deactivated. Hidden ones are left as they
                    // are.
                    m_subTabButtonList[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// サブタブを押してリストの更新
        /// </summary>
        /// <param name="key">分類</param>
        public void ClassificationSort(InteriorData.Classification key)
        {
            SetText(key);
            // Uses the InteriorListController on this GameObject, so both components must sit on
            // the same object.
            this.GetComponent<InteriorListController>().SetupTableData_Classification(key);
        }
        #endregion
    }
}
