/*
 * Shows one inventory item as a list cell and runs the use flow when its button is pressed.
 * ItemSetup fills the labels and count. A button press locks HomeManager.isClick and starts
 * UseItem, which opens a confirmation or store-selection popup and waits until no popup remains.
 * It then acts by item ID, using a request on HomeManager's InventoryApiData for two of the cases.
 * The local count m_num drops by one on each successful use, and the button is disabled once it
 * reaches zero.
 */
using Project.Common;
using System.Collections;
using System.Collections.Generic;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    public class InventoryDataCell : PrefabObjectBase
    {
        [SerializeField]
        private ImageEx m_itemImage;
        [SerializeField]
        private Text m_itemName;
        [SerializeField]
        private Text m_itemDescription;
        [SerializeField]
        private LayoutUGUIButton m_useButton;
        [SerializeField]
        private Text m_itemNum;



        /// <summary>
        /// m_uniqueID is what the requests send, while m_itemID chooses the use branch and is what
        /// ChargePopupUseCheck matches.
        /// </summary>
        private int m_uniqueID = -1;
        private int m_itemID = -1;
        private int m_num;
        /// <summary>
        /// Set true when UseItem starts and cleared by Close or by the store-selection callback;
        /// after the popups close it decides whether the use goes ahead.
        /// </summary>
        private bool isContinue=false;

        /// <summary>
        /// The zero-count check here reads m_num, so ItemSetup must run before Start for it to see
        /// the real count; ItemSetup itself never changes the button's validity.
        /// </summary>
        private void Start()
        {
            m_useButton.onClick.AddListener(UseButton_OnClick);
            if (m_num <= 0)
            {
                m_useButton.SetValid(false);
            }
        }

        public void ItemSetup(Item item)
        {
            m_uniqueID = item.uniqueId;
            m_itemID = item.itemId;
            m_num = item.num;
            m_itemImage.sprite = DataManager.Instance.GetThumbnail((int)ThumbnailPrefabType.Items, item.itemId, 0);
            m_itemName.text = item.itemName;
            m_itemDescription.text = item.description;
            m_itemNum.text = m_num.ToString();
        }
        public void UseButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // The isClick flag on HomeManager blocks a second use while UseItem runs; UseItem
            // clears it on every path when it ends.
            if (!HomeManager.Instance().isClick)
            {
                HomeManager.Instance().isClick = true;
                StartCoroutine(UseItem());
            }
        }

        //リーズ用のストア選択ポップアップで使用確認から呼ばれる
        public bool ChargePopupUseCheck(int inItemID)
        {
            // Lowers this cell's count by one and returns true only when inItemID equals this
            // cell's item ID; any other ID leaves the cell unchanged and returns false.
            bool useFlag = false;
            if (m_itemID == inItemID)
            {
                m_num--;
                m_itemNum.text = m_num.ToString();
                if (m_num <= 0)
                {
                    m_useButton.SetValid(false);
                }
                useFlag = true;
            }
            return useFlag;
        }

        /// <summary>
        /// OK leaves isContinue true so the use proceeds, whereas Close clears it.
        /// </summary>
        private void OK()
        {
            HomeManager.Instance().ReleasePopup();
        }
        private void Close()
        {
            HomeManager.Instance().ReleasePopup();
            isContinue = false;
        }

        private IEnumerator UseItem()
        {
            Debug.Log(m_itemName?.ToString() + "を使用する");
            isContinue = true;
            string message = string.Empty;
              
            // Only three item-ID cases open a popup; any other ID shows nothing here.
            if (m_itemID < 20000)
            {
                message = string.Format("「{0}」\nを使用しますか？", m_itemName.text);
                HomeManager.Instance().ShowOkCancelPopup(message, OK, Close);
            }
            else if(m_itemID == 20010)
            {
                message = string.Format("「{0}」\nを使用しますか？", m_itemName.text);
                HomeManager.Instance().ShowOkCancelPopup(message, OK, Close);
            }
            //リーズアイテム
            else if (m_itemID == 30010)
            {
                PopupManager.GetPopupStoreSelect().GetComponent<PopupStoreSelect>().SetupReformRequest(
                    m_uniqueID,
                    ()=> {
                        isContinue = false;
                    }
                    );
            }   
            // Waits until no popup is open at all; if no branch above opened one, the loop ends at
            // once.
            while (HomeManager.Instance().IsExistPopUp())
            {
                yield return null;
            }
            // For an ID that matched no branch, isContinue is still true but no case below
            // matches, so only isClick is reset.
            if (isContinue)
            {   
                //チャージ
                if (m_itemID < 20000)
                {
                    // The reported charge is the change in isStamina across the request; for
                    // example, 40 before and 70 after reports 30.
                    int prevBattery = PlayData.Instance.isStamina;
                    yield return HomeManager.Instance().isInventoryApiData.InventoryRecovery(m_uniqueID);
                    if (HomeManager.Instance().isInventoryApiData.isSuccess)
                    {
                        message = "バッテリーを " + (PlayData.Instance.isStamina - prevBattery).ToString() + " チャージしました。";
                        m_num--;
                        m_itemNum.text = m_num.ToString();
                        if (m_num <= 0)
                        {
                            m_useButton.SetValid(false);
                        }
                        HomeManager.Instance().ShowOkPopup(message);
                        HomeManager.Instance().SetHeaderInfo();
                    }
                }
                else if(m_itemID == 20010)
                {
                    yield return HomeManager.Instance().isInventoryApiData.InventroryNewShop(m_uniqueID);
                    if (HomeManager.Instance().isInventoryApiData.isSuccess)
                    {
                        //個数--
                        m_num--;
                        m_itemNum.text = m_num.ToString();
                        if (m_num <= 0)
                        {
                            m_useButton.SetValid(false);
                        }
                        // The store count is raised locally after success; for example, 2 becomes
                        // 3, and the message names store 3.
                        PlayData.Instance.isStorePossession++;

                        message = string.Format("MAPに{0}号店をオープンしました。",PlayData.Instance.isStorePossession);
                        HomeManager.Instance().ShowOkPopup(message);
                    }

                }//リーズアイテム
                else if (m_itemID == 30010 && HomeManager.Instance().isInventoryApiData.isSuccess)
                {
                    // This case relies on the shared isSuccess flag as left by the last request
                    // that ran, since no request is made here; it also lowers the count and clears
                    // ShopEditManager's isInterior.
                    HomeManager.Instance().GetPopupSmall().GetComponent<PopupS_Controller>().OkPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, "店舗をリフォームしました。", () =>
                    {
                        HomeManager.Instance().ReleasePopupS();
                    },false);
                    //個数--
                    m_num--;
                    m_itemNum.text = m_num.ToString();
                    if (m_num <= 0)
                    {
                        m_useButton.SetValid(false);
                    }
                    ShopEditManager.Instance.isInterior = false;
                }

            }
            // Runs on every path, including failures and cancels, so the next click is accepted.
            HomeManager.Instance().isClick = false;
        }
    }
}
