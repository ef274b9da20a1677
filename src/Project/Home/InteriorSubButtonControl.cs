/*
 * Controls one pooled sub-tab button whose prefab holds one LayoutUGUIButton per classification.
 * SetUp stores the classification and the callback, then plays the numbered animation that matches
 * that classification. A click goes through OcClick, which makes the button and its siblings under
 * the same parent act as a radio group. It clears other highlights, highlights the match, hides
 * action marks on list cells, and blocks input for a frame before invoking the callback. GetButton
 * maps the stored classification to a button field, and three "other" classifications share
 * m_otherButton. SetSelect resets every sibling.
 */
using System.Collections;
using ToolSystem.Gfx;
using Project.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Project.Home
{
    /// <summary>
    /// インテリア画面の上部タブ内サブタブ制御クラス
    /// </summary>
    public class InteriorSubButtonControl : PrefabObjectBase
    {
        /// <summary>サブタブボタン</summary>
        [SerializeField] public UguiInfoComponent m_tabButtons;

        /// <summary>
        /// There are twenty-one button fields. Every classification maps to its own field except
        /// FurnitureOthers, OthersOther and WallOther, which all use m_otherButton.
        /// </summary>
        [SerializeField] public LayoutUGUIButton m_tableButton;
        [SerializeField] public LayoutUGUIButton m_chairButton;
        [SerializeField] public LayoutUGUIButton m_shelfButton;
        [SerializeField] public LayoutUGUIButton m_homeAppliancesButton;
        [SerializeField] public LayoutUGUIButton m_illuminationButton;
        [SerializeField] public LayoutUGUIButton m_bedButton;
        [SerializeField] public LayoutUGUIButton m_ornamentButton;
        [SerializeField] public LayoutUGUIButton m_foodButton;
        [SerializeField] public LayoutUGUIButton m_plantButton;
        [SerializeField] public LayoutUGUIButton m_clothingButton;
        [SerializeField] public LayoutUGUIButton m_instrumentButton;
        [SerializeField] public LayoutUGUIButton m_sportsButton;
        [SerializeField] public LayoutUGUIButton m_toyButton;
        [SerializeField] public LayoutUGUIButton m_windowButton;
        [SerializeField] public LayoutUGUIButton m_doorButton;
        [SerializeField] public LayoutUGUIButton m_wallpaperButton;
        [SerializeField] public LayoutUGUIButton m_wallAppliances;
        [SerializeField] public LayoutUGUIButton m_wallSundliesButton;
        [SerializeField] public LayoutUGUIButton m_rugButton;
        [SerializeField] public LayoutUGUIButton m_panelButton;
        [SerializeField] public LayoutUGUIButton m_otherButton;

        /// <summary> サブタブの種類 </summary>
        public InteriorData.Classification m_subTabType;

        /// <summary>サブタブが押された </summary>
        public bool isSelected = false;

        /// <summary> サブタブを押したらソートするメソッド </summary>
        UnityAction<InteriorData.Classification> m_sortAction;

        #region Mono

        /// <summary>
        /// 初期化
        /// </summary>
        void Start()
        {
            //各サブボタンにリスナー登録
            m_tableButton.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.Table); });
            // Each lambda passes a fixed classification, independent of what SetUp stored.
            m_chairButton.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.Chair); });
            m_shelfButton.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.ShelfCloset); });
            m_homeAppliancesButton.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.Electronics); });
            m_illuminationButton.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.Proof); });
            m_bedButton.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.Bed); });
            m_ornamentButton.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.Ornament); });
            m_foodButton.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.Food); });
            m_plantButton.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.Plants); });
            m_clothingButton.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.Clothing); });
            m_instrumentButton.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.Music); });
            m_sportsButton.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.SportsOutdoor); });
            m_toyButton.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.Toy); });
            m_windowButton.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.Window); });
            m_doorButton.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.Door); });
            m_wallpaperButton.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.Wallpaper); });
            m_wallAppliances.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.WallAppliances); });
            m_wallSundliesButton.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.WallGoods); });
            m_rugButton.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.Rugs); });
            m_panelButton.onClick.AddListener(() => { SubTabButton_OcClick(InteriorData.Classification.FloorPanel); });
            // The shared "other" button passes m_subTabType, so it reports whichever "other"
            // classification this instance was set up with.
            m_otherButton.onClick.AddListener(() => { SubTabButton_OcClick(m_subTabType); });
        }

        
        #endregion

        #region Method

        /// <summary>
        /// サブタブボタンの初期化
        /// </summary>
        /// <param name="type">ボタンのタイプ</param>
        public void SetUp(InteriorData.Classification type, UnityAction<InteriorData.Classification> action)
        {
            // Stores the classification that GetButton, OcClick and the "other" button rely on. It
            // must be set before any of them run.
            m_subTabType = type;
            // The callback is invoked in OcClick. It stays null until SetUp is called.
            m_sortAction = action;

            //字をアニメで書き換える
            AbsoluteLayout abLayout = (m_tabButtons.View as AbsoluteLayout);
            // Every child view plays the label as a two-digit string. For example, Chair maps to 1
            // and plays "01", while any "other" classification maps to 20 and plays "20".
            for (int i = 0; i < abLayout.viewCount; i++)
            {
                abLayout[i].StartAnimGoStop((GetAnimLabel(m_subTabType)).ToString("00"));
            }
        }

        /// <summary>
        /// サブタブボタンを押した
        /// </summary>
        /// <param name="type">サブタブタイプ</param>
        public void SubTabButton_OcClick(InteriorData.Classification type)
        {
            // 汎用SE再生処理
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // Plays the selection sound and then runs the selection coroutine. SubTabEnable starts
            // the coroutine directly, so the auto-selected tab is silent.
            StartCoroutine(OcClick(type));
        }

        /// <summary>
        /// サブタブボタンを押した
        /// </summary>
        /// <param name="type">サブタブタイプ</param>
        /// <returns></returns>
        public IEnumerator OcClick(InteriorData.Classification type)
        {
            // An already selected tab ignores further clicks. Because of this, SetSelect must
            // clear the flag before this tab can be reselected.
            if (isSelected)
            {
                yield break;
            }

            Debug.Log(type.ToString() + "のタブが押された");
            // Set before the sibling loop. That loop only clears flags on siblings whose
            // classification differs from type, so this flag stays set.
            this.isSelected = true;

            // Reaches the list's ScrollRectEx by going up three parents and taking child 0. Any
            // change to the prefab hierarchy breaks this lookup.
            ScrollRectEx scrollList = this.transform.parent.parent.parent.GetChild(0).GetComponent<ScrollRectEx>();
            for (int j = 0; j < scrollList.content.childCount; j++)
            {
                for (int k = 0; k < scrollList.content.GetChild(j).childCount; k++)
                {
                    // Every grandchild of the scroll content must carry
                    // ReuseInteriorCellController. If one does not, GetComponent returns null and
                    // the call throws.
                    scrollList.content.GetChild(j).GetChild(k).GetComponent<ReuseInteriorCellController>().HideActionMark();
                }
            }

            // Blocks UI input while the tabs are restyled. Input is re-enabled at the end, one
            // frame later, after the callback has run.
            FindObjectOfType<EventSystem>().enabled = false;
            //ボタンを配置換
            for (int i = 0; i < this.transform.parent.childCount; i++)
            {
                // Every child of the parent must carry this component, or the next line throws.
                InteriorSubButtonControl tempScript = this.transform.parent.GetChild(i).GetComponent<InteriorSubButtonControl>();
                AbsoluteLayout tempTab = tempScript.GetButton().View as AbsoluteLayout;

                //引数（type）とは異なるタブで選択フラグが立っているなら解除
                if (tempScript.m_subTabType != type && tempScript.isSelected == true)
                {
                    tempScript.isSelected = false;
                    tempScript.GetButton().GetComponent<LayoutUGUIButton>().SetValid(true);
                    tempTab.StartAllAnimGoStop("go_bot_off_k01", "st_bot_off_k01");
                }
                //タブ名と引数が同じなら選択状態にする
                if (tempScript.m_subTabType == type)
                {
                    // Matching is done by classification, so the highlighted button is whichever
                    // sibling holds that classification.
                    tempScript.GetButton().GetComponent<LayoutUGUIButton>().SetValid(false, true);
                    tempTab.StartAllAnimGoStop("go_bot_decide_k01", "st_bot_decide_k01");
                }
            }
            // The callback runs one frame after the tabs are restyled.
            yield return null;
            // Throws if SetUp was never called, because m_sortAction is still null.
            this.m_sortAction(type);
            FindObjectOfType<EventSystem>().enabled = true;
        }

        /// <summary>
        /// 使用するボタンのオブジェクトを返す
        /// </summary>
        UguiInfoComponent GetButton()
        {
            // Remains null for any classification not listed below. In that case the GetComponent
            // call in the return statement throws, so m_subTabType must be one of the mapped
            // values.
            LayoutUGUIButton tempButton = null;

            switch (m_subTabType)
            {
                //　家具
                case InteriorData.Classification.Table:
                    tempButton = m_tableButton;
                    break;
                case InteriorData.Classification.Chair:
                    tempButton = m_chairButton;
                    break;
                case InteriorData.Classification.ShelfCloset:
                    tempButton = m_shelfButton;
                    break;
                case InteriorData.Classification.Electronics:
                    tempButton = m_homeAppliancesButton;
                    break;
                case InteriorData.Classification.Proof:
                    tempButton = m_illuminationButton;
                    break;
                case InteriorData.Classification.Bed:
                    tempButton = m_bedButton;
                    break;
                case InteriorData.Classification.FurnitureOthers:
                    // The three "other" classifications share this single button, so only their
                    // animation label tells them apart visually.
                    tempButton = m_otherButton;
                    break;

                //　小物
                case InteriorData.Classification.Ornament:
                    tempButton = m_ornamentButton;
                    break;
                case InteriorData.Classification.Food:
                    tempButton = m_foodButton;
                    break;
                case InteriorData.Classification.Plants:
                    tempButton = m_plantButton;
                    break;
                case InteriorData.Classification.Clothing:
                    tempButton = m_clothingButton;
                    break;
                case InteriorData.Classification.Music:
                    tempButton = m_instrumentButton;
                    break;
                case InteriorData.Classification.SportsOutdoor:
                    tempButton = m_sportsButton;
                    break;
                case InteriorData.Classification.Toy:
                    tempButton = m_toyButton;
                    break;
                case InteriorData.Classification.OthersOther:
                    tempButton = m_otherButton;
                    break;

                //　壁
                case InteriorData.Classification.Window:
                    tempButton = m_windowButton;
                    break;
                case InteriorData.Classification.Door:
                    tempButton = m_doorButton;
                    break;
                case InteriorData.Classification.Wallpaper:
                    tempButton = m_wallpaperButton;
                    break;
                case InteriorData.Classification.WallAppliances:
                    tempButton = m_wallAppliances;
                    break;
                case InteriorData.Classification.WallGoods:
                    tempButton = m_wallSundliesButton;
                    break;
                case InteriorData.Classification.WallOther:
                    tempButton = m_otherButton;
                    break;

                //　床
                case InteriorData.Classification.Rugs:
                    tempButton = m_rugButton;
                    break;
                case InteriorData.Classification.FloorPanel:
                    tempButton = m_panelButton;
                    break;
            }

            // Returns the UguiInfoComponent on the chosen button. Callers use its View as an
            // AbsoluteLayout for animations.
            return tempButton.GetComponent<UguiInfoComponent>();
        }

        /// <summary>
        /// アニメーションラベルの番号を返す
        /// </summary>
        /// <param name="type">サブタブボタン</param>
        private int GetAnimLabel(InteriorData.Classification type)
        {
            // Maps each classification to the animation label that SetUp plays. Numbers 0 to 19
            // are distinct, and 20 is shared.
            int result = 0;

            switch (type)
            {
                // 家具
                case InteriorData.Classification.Table:
                    result = 0;
                    break;
                case InteriorData.Classification.Chair:
                    result = 1;
                    break;
                case InteriorData.Classification.ShelfCloset:
                    result = 2;
                    break;
                case InteriorData.Classification.Electronics:
                    result = 3;
                    break;
                case InteriorData.Classification.Proof:
                    result = 4;
                    break;
                case InteriorData.Classification.Bed:
                    result = 5;
                    break;
                case InteriorData.Classification.FurnitureOthers:
                    // All three "other" classifications and any unlisted value map to 20, so they
                    // play the same label.
                    result = 20;
                    break;

                // 小物
                case InteriorData.Classification.Ornament:
                    result = 6;
                    break;
                case InteriorData.Classification.Food:
                    result = 7;
                    break;
                case InteriorData.Classification.Plants:
                    result = 8;
                    break;
                case InteriorData.Classification.Clothing:
                    result = 9;
                    break;
                case InteriorData.Classification.Music:
                    result = 10;
                    break;
                case InteriorData.Classification.SportsOutdoor:
                    result = 11;
                    break;
                case InteriorData.Classification.Toy:
                    result = 12;
                    break;
                case InteriorData.Classification.OthersOther:
                    result = 20;
                    break;

                // 壁
                case InteriorData.Classification.Window:
                    result = 13;
                    break;
                case InteriorData.Classification.Door:
                    result = 14;
                    break;
                case InteriorData.Classification.Wallpaper:
                    result = 15;
                    break;
                case InteriorData.Classification.WallAppliances:
                    result = 16;
                    break;
                case InteriorData.Classification.WallGoods:
                    result = 17;
                    break;
                case InteriorData.Classification.WallOther:
                    result = 20;
                    break;

                //　床
                case InteriorData.Classification.Rugs:
                    result = 18;
                    break;
                case InteriorData.Classification.FloorPanel:
                    result = 19;
                    break;

                default:
                    // Any classification not named above also gets 20, so SetUp never receives an
                    // unmapped number.
                    result = 20;
                    break;
            }
            return result;
        }

        /// <summary>
        /// 選択状態を解除する
        /// </summary>
        public void SetSelect()
        {
            //ボタンを走査
            for (int i = 0; i < this.transform.parent.childCount; i++)
            {
                // Resets every sibling, including this one. Each child of the parent must carry
                // this component.
                InteriorSubButtonControl tempButton = this.transform.parent.GetChild(i).GetComponent<InteriorSubButtonControl>();

                // Clearing the flag lets OcClick run again for that tab.
                tempButton.isSelected = false;
                AbsoluteLayout tempTab = tempButton.GetButton().View as AbsoluteLayout;
                for (int j = 0; j < tempTab.viewCount; j++)
                {
                    // Every child view of the tab's layout plays the off animation, whether or not
                    // that tab was selected.
                    tempTab[j].StartAnimGoStop("go_bot_off_k01", "st_bot_off_k01");
                }
                // Makes each sibling's button valid again, undoing the SetValid(false, true)
                // applied when a tab was selected.
                tempButton.GetButton().GetComponent<LayoutUGUIButton>().SetValid(true);
            }
        }
        #endregion
    }
}
