/*
 * Drives a map screen where the player picks one of their owned stores, the bank or the guild,
 * then confirms with OK or leaves with Back. Start copies shop names from the home API data, finds
 * the footer and building widgets by path, wires every button, and sets the layout animations to
 * the variant for the number of stores owned. Store, bank and guild clicks record the choice in
 * m_selectedStoreNo and m_selectType through ChangeSelectButtonState, which switches the highlight
 * and effect animations. OkButton_OnClick then reads that shared state to switch store or jump
 * pages, while Back calls GoToHome.
 */
using Cysharp.Threading.Tasks;
using Project.Common;
using System.Collections.Generic;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Project.Home
{
    public class MapButtonController : PrefabObjectBase
    {
        private UguiInfoComponent m_footerSet;
        private LayoutUGUIButton m_okButton;
        private LayoutUGUIButton m_backButton;
        private Text m_storeNameText;
        private Text m_explainText;
        private LayoutUGUIButton m_bankButton;
        /// <summary>
        /// Bank building layout set in the Inspector; it is only played into its in-animation when
        /// the bank becomes selected and is never reset by this class.
        /// </summary>
        [SerializeField] private UguiInfoComponent m_bankAnim;
        /// <summary>
        /// Found by path in Start; its children loop while the bank is selected and are set to
        /// "non" otherwise.
        /// </summary>
        private UguiInfoComponent m_bankEffect;
        private LayoutUGUIButton m_guildButton;
        [SerializeField] private UguiInfoComponent m_guildAnim;
        private UguiInfoComponent m_guildEffect;

        /// <summary>
        /// Indexed by store number minus one; only the entry for the selected store gets its
        /// in-animation.
        /// </summary>
        [SerializeField] private List<UguiInfoComponent> m_storeAnimList;
        /// <summary>
        /// Button index i is wired to store number i + 1 in Start, and that number reads
        /// myShopNameList at index i, so the name list needs at least as many entries as there are
        /// buttons.
        /// </summary>
        [SerializeField] private List<UguiInfoComponent> m_myStoreButtonList;

        /// <summary>
        /// Per-store selection cursors indexed by store number minus one; the selected one loops
        /// and the rest show "non".
        /// </summary>
        [SerializeField] private List<UguiInfoComponent> m_ChoiceCursorList;

        /// <summary>
        /// Cursors marking the store currently shown on HOME (PlayData isStoreNo); set once in
        /// Start and not changed by later selection.
        /// </summary>
        [SerializeField] private List<UguiInfoComponent> m_CursorList;
        /// <summary>
        /// Store is 0, so until a button is clicked m_selectType holds its default of Store.
        /// </summary>
        enum SelectType
        {
            Store = 0,
            Bank,
            Guild
        };

        /// <summary>
        /// Shop names in API order; position k holds the name for store number k + 1.
        /// </summary>
        List<string> myShopNameList = new List<string>();

        /// <summary>
        /// 1-based store number last chosen; it starts as the current store and is written to
        /// PlayData only when OK confirms a Store selection.
        /// </summary>
        private int m_selectedStoreNo;
        private SelectType m_selectType;

        void Start()
        {
            myShopNameList.Clear();
            var shopList = HomeManager.Instance().isHomeApiControer.shopDataList;
            for (int i = 0; i < shopList.Count; i++)
            {
                myShopNameList.Add(shopList[i].shopName);
            }

            // Each Find path is a child name in the prefab hierarchy; if a child is renamed, Find
            // returns null and the GetComponent call throws.
            m_footerSet = gameObject.transform.Find("map_footer_set (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
            m_okButton = gameObject.transform.Find("map_footer_set (AbsoluteLayout)/bt_ok (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
            m_backButton = gameObject.transform.Find("map_footer_set (AbsoluteLayout)/bt_back (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
            m_explainText = gameObject.transform.Find("map_footer_set (AbsoluteLayout)/txt_explain (TextView)").GetComponent<Text>();
            m_storeNameText = gameObject.transform.Find("map_footer_set (AbsoluteLayout)/txt_store_name (TextView)").GetComponent<Text>();
            m_bankButton = gameObject.transform.Find("bt_bank (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
            m_bankEffect = gameObject.transform.Find("bank_ef (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
            m_guildButton = gameObject.transform.Find("bt_guild (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
            m_guildEffect = gameObject.transform.Find("guild_ef (AbsoluteLayout)").GetComponent<UguiInfoComponent>();

            for (int i = 0; i < m_myStoreButtonList.Count; i++)
            {
                // Copying i into a local inside the loop gives each lambda its own number;
                // capturing i directly would hand every button the loop's final value. Button
                // index 0 becomes store 1 and index 2 becomes store 3.
                int shopNo = i + 1;
                m_myStoreButtonList[i].GetComponent<LayoutUGUIButton>().onClick.AddListener(() => MyShopButton_OnClick(shopNo));
            }

            m_bankButton.onClick.AddListener(() => BankButton_OnClick());
            m_guildButton.onClick.AddListener(() => GuildButton_OnClick());
            m_okButton.onClick.AddListener(() => OkButton_OnClick());
            m_backButton.onClick.AddListener(() => BackButton_OnClick());

            // The footer gets the k01 variant separately from the possession-specific pass below.
            m_footerSet.View.StartAnimGoStop("st_wait_k01", "st_stop_k01");

            //全てのレイアウトオブジェクトのアニメーションを所持店舗数に合わせる
            string checkStoreNum = PlayData.Instance.isStorePossession.ToString("00");
            // The possession count is formatted to two digits, so owning 3 stores plays
            // "st_wait_k03" then "st_stop_k03" on every direct child view of the layout root.
            AbsoluteLayout root = this.GetComponent<LayoutUGUIRuntime>().Layout.Root;
            for (int i = 0; i < root.viewCount; i++)
            {
                root[i].StartAnimGoStop("st_wait_k" + checkStoreNum, "st_stop_k" + checkStoreNum);
            }

            // OK starts disabled because the initial selection is the store already shown;
            // clicking another store, the bank or the guild enables it.
            m_okButton.SetValid(false);

            //拡張ショップボタンギミックのみ例外で説明文を分岐
            if (PlayData.Instance.isStorePossession == 1)
            {
                m_explainText.text = "店舗は増やすことができます。";
            }
            else
            {
                m_explainText.text = "どの店舗へ移動しますか？";
            }

            //店舗移動カーソルの開閉
            for (int i = 0; i < m_CursorList.Count; i++)
            {
                //今以外ならカーソルをオフ
                AbsoluteLayout layoutCursor = m_CursorList[i].View as AbsoluteLayout;
                // isStoreNo is 1-based and the list is 0-based: with store 2 shown, only index 1
                // plays "01" and every other cursor plays "non".
                if (i == PlayData.Instance.isStoreNo - 1)
                {
                    for (int j = 0; j < layoutCursor.viewCount; j++)
                    {
                        layoutCursor[j].StartAnimGoStop("01");
                    }
                }
                else
                {
                    for (int j = 0; j < layoutCursor.viewCount; j++)
                    {
                        layoutCursor[j].StartAnimGoStop("non");
                    }
                }

            }

            //銀行エフェクトをオフにしておく
            AbsoluteLayout layoutBankEffect = m_bankEffect.View as AbsoluteLayout;
            // Both effects start hidden because only the current store is selected when the screen
            // opens.
            for (int j = 0; j < layoutBankEffect.viewCount; j++)
            {
                layoutBankEffect[j].StartAnimGoStop("non");
            }

            //ギルドエフェクトをオフにしておく
            AbsoluteLayout layoutGuildEffect = m_guildEffect.View as AbsoluteLayout;
            for (int j = 0; j < layoutGuildEffect.viewCount; j++)
            {
                layoutGuildEffect[j].StartAnimGoStop("non");
            }

            //デフォルトショップの名前と情報を追加しておく
            m_storeNameText.text = PlayData.Instance.isStoreName;

            // Seeding the selection with the current store before ChangeSelectStoreAnimation makes
            // that store's in-animation and choice cursor play on open.
            m_selectedStoreNo = PlayData.Instance.isStoreNo;
            ChangeSelectStoreAnimation();
        }

        /// <summary>
        /// お店ボタンを押した時の処理
        /// </summary>
        /// <param name="storeNo"></param>
        private void MyShopButton_OnClick(int storeNo)
        {
            // storeNo is 1-based as wired in Start. Choosing the store already shown leaves OK
            // disabled and any other store enables it; the name shown comes from
            // myShopNameList[storeNo - 1].
            Debug.Log("STORE " + storeNo);

            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            //表示中以外の店舗なら確定ボタンを押せるように
            m_okButton.SetValid(storeNo != PlayData.Instance.isStoreNo);

            //テキスト欄を編集
            m_storeNameText.text = myShopNameList[storeNo - 1];

            // Must be set before ChangeSelectButtonState, which reads m_selectedStoreNo to decide
            // which store to highlight.
            m_selectedStoreNo = storeNo;

            ChangeSelectButtonState(SelectType.Store);

            // The explanation tells whether OK would switch HOME to this store or whether it is
            // already the one shown.
            if (PlayData.Instance.isStoreNo != storeNo)
            {
                m_explainText.text = "この店舗を「HOME」で表示する。";
            }
            else
            {
                m_explainText.text = "「HOME」で表示中の店舗です。";
            }
        }
        /// <summary>
        /// 銀行ボタンを押した時の処理
        /// </summary>
        private void BankButton_OnClick()
        {

            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            m_storeNameText.text = "銀行";
            m_explainText.text = "ここに移動しますか？";

            // OK is enabled unconditionally for the bank, unlike a store, where it depends on the
            // store number.
            m_okButton.SetValid(true);

            // m_selectedStoreNo is left as it was, so it still holds the last store number if the
            // player goes back to a store.
            ChangeSelectButtonState(SelectType.Bank);
        }

        /// <summary>
        /// ギルドボタンを押した時の処理
        /// </summary>
        private void GuildButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            m_storeNameText.text = "ギルド";
            m_explainText.text = "ここに移動しますか？";

            m_okButton.SetValid(true);

            ChangeSelectButtonState(SelectType.Guild);
        }

        /// <summary>
        /// OKボタン
        /// </summary>
        private void OkButton_OnClick()
        {
            Debug.Log("OKボタン押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            

            // Dispatches on the last selection type; m_selectedStoreNo is used only in the Store
            // case.
            switch (m_selectType)
            {
                case SelectType.Store:
                    {
                        // ShopEditManager's interior flag is cleared only when the chosen number
                        // differs from the shown store.
                        if (PlayData.Instance.isStoreNo != m_selectedStoreNo)
                        {
                            ShopEditManager.Instance.isInterior = false;
                        }
                        // PlayData is updated before GoToHome runs, so anything GoToHome triggers
                        // sees the new store number.
                        PlayData.Instance.isStoreNo = m_selectedStoreNo;
                        ExitAnimation();
                        HomeManager.Instance().GoToHome();
                    }
                    break;
                case SelectType.Bank:
                    {
                        // Bank and Guild jump pages directly without ExitAnimation, so the footer
                        // out-animation plays only on the Store path and on Back.
                        HomeManager.Instance().PageJump(HomeManager.PageType.Purchase);
                    }
                    break;
                case SelectType.Guild:
                    {
                        HomeManager.Instance().PageJump(HomeManager.PageType.Guild);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// バックボタン
        /// </summary>
        private void BackButton_OnClick()
        {
            Debug.Log("Backボタン押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            ExitAnimation();
            HomeManager.Instance().GoToHome();
        }

        /// <summary>
        /// 銀行に関するエフェクトの再生停止など
        /// </summary>
        /// <param name="isActive"></param>
        private void BankEffectSetting(bool isActive)
        {
            // The building's in-animation plays only on activation; deactivation leaves it as it
            // is and just stops the effect.
            if (isActive)
            {
                AbsoluteLayout layoutAnim = m_bankAnim.View as AbsoluteLayout;
                for (int j = 0; j < layoutAnim.viewCount; j++)
                {
                    layoutAnim[j].StartAnimGoStop("go_in_anim", "st_in_anim");
                }
            }

            // Every child of the effect layout loops over frames 0 to 39 while active, or is set
            // to "non" when inactive.
            AbsoluteLayout layout = m_bankEffect.View as AbsoluteLayout;
            for (int j = 0; j < layout.viewCount; j++)
            {
                ViewBase view = layout[j];
 
                if (isActive)
                {
                    //再生時
                    view.StartAnimLoopFrame(0, 39);
                }
                else if (!isActive)
                {
                    //停止時
                    view.StartAnimGoStop("non");
                }
            }
        }

        /// <summary>
        /// ギルド時に関するエフェクトの再生停止など
        /// </summary>
        /// <param name="isActive"></param>
        private void GuildEffectSetting(bool isActive)
        {
            // Same steps as BankEffectSetting, applied to the guild building and its effect.
            if (isActive)
            {
                AbsoluteLayout layoutAnim = m_guildAnim.View as AbsoluteLayout;
                for (int j = 0; j < layoutAnim.viewCount; j++)
                {
                    layoutAnim[j].StartAnimGoStop("go_in_anim", "st_in_anim");
                }
            }

            AbsoluteLayout layout = m_guildEffect.View as AbsoluteLayout;
            for (int j = 0; j < layout.viewCount; j++)
            {
                ViewBase view = layout[j];

                if (isActive)
                {
                    //再生時
                    view.StartAnimLoopFrame(0, 39);
                }
                else if (!isActive)
                {
                    //停止時
                    view.StartAnimGoStop("non");
                }
            }
        }

        /// <summary>
        /// 選択中状態が変わったとき
        /// </summary>
        private void ChangeSelectButtonState(SelectType type)
        {
            // Stored first because OkButton_OnClick reads m_selectType later. Each case shows one
            // highlight group and turns the other two off.
            m_selectType = type;

            switch (m_selectType)
            {
                case SelectType.Store:
                    ChangeSelectStoreAnimation();
                    BankEffectSetting(false);
                    GuildEffectSetting(false);
                    break;
                // Picking bank or guild clears the store choice cursors but keeps
                // m_selectedStoreNo.
                case SelectType.Bank:
                    ChangeSelectStoreAnimation(false);
                    BankEffectSetting(true);
                    GuildEffectSetting(false);
                    break;
                case SelectType.Guild:
                    ChangeSelectStoreAnimation(false);
                    BankEffectSetting(false);
                    GuildEffectSetting(true);
                    break;
                default:
                    break;
            }

        }


        /// <summary>
        /// 選択中状態が変わったときに店舗の選択エフェクトを変える
        /// </summary>
        private void ChangeSelectStoreAnimation(bool isActive = true)
        {
            // With true, only the selected store plays its in-animation, and other store
            // animations are not reset here; every choice cursor is set, looping the selected one
            // and "non" for the rest. With false, every choice cursor is set to "non".
            if (isActive)
            {
                for (int i = 0; i < m_storeAnimList.Count; i++)
                {
                    AbsoluteLayout layoutAnim = m_storeAnimList[i].View as AbsoluteLayout;
                    // Example: m_selectedStoreNo 3 matches index 2 in both m_storeAnimList and
                    // m_ChoiceCursorList.
                    if (i == m_selectedStoreNo -1)
                    {
                        for (int j = 0; j < layoutAnim.viewCount; j++)
                        {
                            layoutAnim[j].StartAnimGoStop("go_in_anim", "st_in_anim");
                        }
                    }
                }
                for (int i = 0; i < m_ChoiceCursorList.Count; i++)
                {
                    AbsoluteLayout layoutAnim = m_ChoiceCursorList[i].View as AbsoluteLayout;
                    if (i == m_selectedStoreNo -1)
                    {
                        for (int j = 0; j < layoutAnim.viewCount; j++)
                        {
                            layoutAnim[j].StartAnimLoopFrame(0, 39);
                        }
                    }
                    else
                    {
                        for (int j = 0; j < layoutAnim.viewCount; j++)
                        {
                            layoutAnim[j].StartAnimGoStop("non");
                        }
                    }
                }
            }
            else if (!isActive)
            {
                for (int i = 0; i < m_ChoiceCursorList.Count; i++)
                {
                    AbsoluteLayout layoutAnim = m_ChoiceCursorList[i].View as AbsoluteLayout;
                    for (int j = 0; j < layoutAnim.viewCount; j++)
                    {
                        layoutAnim[j].StartAnimGoStop("non");
                    }
                }
            }

            

        }

        

        /// <summary>
        /// Plays the footer's out pair; callers run it just before GoToHome so the footer leaves as
        /// the page changes.
        /// </summary>
        private void ExitAnimation()
        {
            m_footerSet.View.StartAnimGoStop("go_out_k01", "st_out_k01");
        }
    }
}
