/*
 * Drives the footer buttons of the shop renovation screen: add furniture, end, back, put and
 * clear-all. Each click plays the select sound, then acts only while m_onClick is false. The
 * coroutines hold that flag for their whole run, so a second click during an animation or popup
 * only plays the sound. Selection, owned counts and placement go through ShopEditManager.Instance,
 * and the list and detail panel transitions go through the EditHeaderController on the parent
 * transform. Update keeps the put button enabled only while the selected item has stock and is not
 * the floor or wall already in place.
 */
using System.Collections;
using System.Collections.Generic;
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;

namespace Project.Home
{
    /// <summary>
    /// リノベーション：フッターのボタン処理管理クラス
    /// </summary>
    public class EditFooterButtonController : PrefabObjectBase
    {
        [SerializeField]
        private UguiInfoComponent m_interiorAddButton = null;

        [SerializeField]
        private UguiInfoComponent m_endButton = null;

        [SerializeField]
        private UguiInfoComponent m_backButton = null;

        [SerializeField]
        private UguiInfoComponent m_putButton = null;

        [SerializeField]
        private UguiInfoComponent m_cleanUpButton = null;

        /// <summary>
        /// Set true when the clear-all confirmation opens and set back to false only by Close, so
        /// once the popup is gone it tells whether the player confirmed.
        /// </summary>
        bool isExistCode = false;

        //ボタン処理中フラグ
        bool m_onClick = false;

        /// <summary>
        /// Wires each button to its handler and starts with put disabled until Update finds a
        /// selected item with stock. The footer base image is made a raycast target so pointer
        /// events on the footer background hit it.
        /// </summary>
        private void Start()
        {
            m_interiorAddButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(InteriorAddButton_OnClick);
            m_endButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(EndButton_OnClick);
            m_backButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(BackButton_OnClick);
            m_putButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(PutButton_OnClick);
            m_cleanUpButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(CreanUpButton_OnClick);
            m_putButton.GetComponent<LayoutUGUIButton>().SetValid(false);
            gameObject.transform.Find("oth_tab_footer_base (AbsoluteLayout)/oth_tab_footer_base (ImageView)").GetComponent<RawImageEx>().raycastTarget = true;
        }

        private void Update()
        {

            // Reacts only when the selection changes, by comparing against the backed-up id. For
            // example, switching from id 5 to id 12 with num 0 disables put, and later frames skip
            // this until the id changes again. InterioListEntry resets the backup to 0, so this
            // check runs again after the list opens.
            if (ShopEditManager.Instance.SelectedBackUpItemId != ShopEditManager.Instance.GetSelectedItem().itemId)
            {
                ShopEditManager.Instance.SelectedBackUpItemId = ShopEditManager.Instance.GetSelectedItem().itemId;
                m_putButton.GetComponent<LayoutUGUIButton>().SetValid(ShopEditManager.Instance.GetSelectedItem().num > 0);
            }

            // The floor and wall ids are kept as strings, so the selected id is converted to text
            // to compare. If it matches the piece in place, put is forced off every frame,
            // overriding the stock check above.
            if (ShopEditManager.Instance.SelectedFloor.Equals(ShopEditManager.Instance.GetSelectedItem().itemId.ToString()))
            {
                m_putButton.GetComponent<LayoutUGUIButton>().SetValid(false);
                return;
            }
            else if (ShopEditManager.Instance.SelectedWall.Equals(ShopEditManager.Instance.GetSelectedItem().itemId.ToString()))
            {
                m_putButton.GetComponent<LayoutUGUIButton>().SetValid(false);
                return;
            }
        }

        /// <summary>
        /// 家具追加ボタン押下処理
        /// </summary>
        public void InteriorAddButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // The sound plays even while an earlier coroutine is still running; only the action is
            // skipped.
            if (!m_onClick)
            { StartCoroutine(InteriorAddButton()); }
        }

        IEnumerator InteriorAddButton()
        {
            m_onClick = true;
            //起動した時直前に操作されている家具を配置完了状態にする
            ShopEditManager.Instance.isInteriorController.AddConfirmFurniture();
            ShopEditManager.Instance.ResetSelectData();

            //編集リストを表示する
            yield return transform.parent.GetComponent<EditHeaderController>().InterioListEntry();
            // Add and end stay hidden while the list is open; PutButton_OnClickEnumerator or
            // BackButton shows them again after InteriorListExit.
            m_interiorAddButton.View.enabled = false;
            m_endButton.View.enabled = false;
            // Puts the room view in EditLock while the list is shown; put and back return it to
            // Edit.
            ShopEditManager.Instance.isInteriorController.isInteriorView.SetView(InteriorView.Edit.EditLock);
            m_onClick = false;
        }

        /// <summary>
        /// 終了ボタン処理
        /// </summary>
        public void EndButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            Debug.Log("終了ボタン押下");

            // Commits the piece being moved and clears the selection before taking the snapshot,
            // so an unplaced drag is counted in the comparison.
            if (!m_onClick)
			{
                ShopEditManager.Instance.isInteriorController.AddConfirmFurniture();
                ShopEditManager.Instance.ResetSelectData();
                // ViewToMapTemps writes the current room into the temp map, and its serialized
                // form is compared with the saved map to detect edits.
                ShopEditManager.Instance.isInteriorController.isInteriorView.ViewToMapTemps();
                string tempData = ShopEditManager.Instance.isInteriorController.isInteriorView.isMapDataTemp.GetMapData();
                string mapData = ShopEditManager.Instance.isInteriorController.isInteriorView.isMapData.GetMapData();

                Debug.Log("Temp:" + tempData);
                Debug.Log("Data:" + mapData);

                // With no changes, the fade-out plays the exit animation and the page returns to
                // Home. Otherwise the root_edit_base_layout_root prefab is created under
                // uGuiCanvas and no page jump happens here.
                if (tempData.Equals(mapData))
                {
                    HomeManager.Instance().SetFadeOutAction(() => { transform.parent.GetComponent<EditHeaderController>().RenovationAnimation(false); });
                    HomeManager.Instance().PageJump(HomeManager.PageType.Home);
                }
                else
                {
                    ResourceAccessor.GetPrefab("root_edit_base_layout_root", GameObject.Find("uGuiCanvas").transform);
                }
            }
        }

        IEnumerator InteriorEndButton()
        {
            yield return null;
        }

        /// <summary>
        /// 配置ボタン押下処理
        /// </summary>
        public void PutButton_OnClick()
		{
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            if (!m_onClick)
            { StartCoroutine(PutButton_OnClickEnumerator());}
        }

        IEnumerator PutButton_OnClickEnumerator()
        {
            m_onClick = true;

            // Set when an item other than a floor or wall cannot be placed, so the selection is
            // dropped before the list closes.
            bool isNotSpace = false;

            int selectID = ShopEditManager.Instance.GetSelectedItem().itemId;
            // An id of 0 or less means nothing is selected; in that case the coroutine only clears
            // m_onClick and the list stays open.
            if (selectID > 0)
            {
                // With no stock left the selection is cleared before placing; selectID was read
                // first, so the old id is still used below.
                if (ShopEditManager.Instance.GetSelectedItem().num == 0)
                {
                    ShopEditManager.Instance.ResetSelectData();
                }

                //直前のボタンイベントをリセットする
                ShopEditManager.Instance.isInteriorController.isInteriorView.SetView(InteriorView.Edit.Edit);

                // Waits at least one frame, then keeps waiting until the move controller's isGrid
                // is null, so the switch to Edit has settled before a new piece is added.
                do
                {
                    yield return null;
                } while (ShopEditManager.Instance.isInteriorController.isInteriorView.isInteriorMoveController.isGrid != null);

				// An item not found as an InteriorFormat is not placed, but the list still closes
				// below.
				if (InteriorManager.Instance.FindForItemID(selectID.ToString()) is InteriorData.InteriorFormat format)
				{
                    if (format.classification == InteriorData.Classification.FloorPanel)
					{
                        // The current floor object's name holds its item id, so picking the same
                        // floor again does nothing. On a swap, for example floor 3 replaced by 8,
                        // one of item 8 is taken from stock and one of item 3 is returned. If the
                        // name is not a number, nothing is returned.
                        string beforeId = ShopEditManager.Instance.isInteriorController.isInteriorView.isFloor.gameObject.name;

                        if (!selectID.ToString().Equals(beforeId) && ShopEditManager.Instance.AddNewFurniture(selectID.ToString()))
                        {
                            ShopEditManager.Instance.SubHaveFurnitures(selectID, 1);

                            int lastHaveId = 0;
                            if (int.TryParse(beforeId, out lastHaveId))
                                ShopEditManager.Instance.AddHaveFurnitures(lastHaveId, 1);

                            m_putButton.GetComponent<LayoutUGUIButton>().SetValid(ShopEditManager.Instance.GetSelectedItem().num > 0);
                        }
                    }
                    else if (format.classification == InteriorData.Classification.Wallpaper)
					{
                        // Same swap as for floors, with the wall object's name as the previous id.
                        string beforeId = ShopEditManager.Instance.isInteriorController.isInteriorView.isWall.gameObject.name;

                        if (!selectID.ToString().Equals(beforeId) && ShopEditManager.Instance.AddNewFurniture(selectID.ToString()))
                        {
                            ShopEditManager.Instance.SubHaveFurnitures(selectID, 1);

                            int lastHaveId = 0;
                            if (int.TryParse(beforeId, out lastHaveId))
                                ShopEditManager.Instance.AddHaveFurnitures(lastHaveId, 1);

                            m_putButton.GetComponent<LayoutUGUIButton>().SetValid(ShopEditManager.Instance.GetSelectedItem().num > 0);
                        }
                    }
					else
					{
                        // Other items are added as new pieces; when AddNewFurniture returns false,
                        // it is treated as no free space and a popup is shown.
                        if (ShopEditManager.Instance.AddNewFurniture(selectID.ToString()))
                        {
                            ShopEditManager.Instance.SubHaveFurnitures(selectID, 1);
                            ShopEditManager.Instance.InteriroViewEvent(selectID);
                            m_putButton.GetComponent<LayoutUGUIButton>().SetValid(ShopEditManager.Instance.GetSelectedItem().num > 0);
                        }
                        else
                        {
                            isNotSpace = true;
                            HomeManager.Instance().GetPopupSmall().GetComponent<PopupS_Controller>().OkPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, "家具をおくスペースがありません\n店舗を整理してください。", () => { HomeManager.Instance().ReleasePopupS(); }, false);
                        }
					}
                }

                if (isNotSpace)
                    ShopEditManager.Instance.ResetSelectData();

                //家具リストに戻る
                yield return transform.parent.GetComponent<EditHeaderController>().InteriorListExit();
                // Add and end are shown again only on the path that had a selection.
                m_interiorAddButton.View.enabled = true;
                m_endButton.View.enabled = true;

            }
            m_onClick = false;
        }

        /// <summary>
        /// キャンセルボタン押下処理
        /// </summary>
        public void BackButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            if (!m_onClick)
            { StartCoroutine(BackButton()); }
        }
        /// <summary>
        /// Cancels the current pick: drops the selection, closes the list, shows add and end again
        /// and returns the view to Edit, holding m_onClick for the whole run.
        /// </summary>
        IEnumerator BackButton()
        {
            m_onClick = true;
            //ドラッグ中の家具をリストの場所に破棄する
            ShopEditManager.Instance.ResetSelectData();

            //家具リストに戻る
            yield return transform.parent.GetComponent<EditHeaderController>().InteriorListExit();
            m_interiorAddButton.View.enabled = true;
            m_endButton.View.enabled = true;
            ShopEditManager.Instance.isInteriorController.isInteriorView.SetView(InteriorView.Edit.Edit);

            m_onClick = false;
        }

        /// <summary>
        /// 全部片付けるボタン押下処理
        /// </summary>
        public void CreanUpButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // Commits and deselects before the confirmation so the moved piece is included in what
            // gets cleared.
            if (!m_onClick)
			{
                Debug.Log("すべて片付けるボタン押下");
                ShopEditManager.Instance.isInteriorController.AddConfirmFurniture();
                ShopEditManager.Instance.ResetSelectData();
                StartCoroutine(CreanUp());
            }
        }

        /// <summary>
        /// Confirm handler: closes the popup and leaves isExistCode true, so CreanUp goes on to
        /// clear.
        /// </summary>
        void OK()
        {
            HomeManager.Instance().ReleasePopup();
        }

        /// <summary>
        /// Cancel handler: closes the popup and clears isExistCode, so CreanUp stops.
        /// </summary>
        void Close()
        {
            HomeManager.Instance().ReleasePopup();
            isExistCode = false;
        }

        IEnumerator CreanUp()
        {
            m_onClick = true;
            isExistCode = true;

            var text = "全ての家具を片付けますか？";
            HomeManager.Instance().ShowOkCancelPopup(text, OK, Close);

            // Polls each frame until no popup remains; by then OK or Close has set isExistCode.
            while (HomeManager.Instance().IsExistPopUp())
                yield return null;

            if (isExistCode)
            {
                // Checks every item before anything is cleared. If any item's placed count plus
                // its owned count would exceed 99, for example 5 placed and 96 owned giving 101,
                // nothing is cleared and a limit popup is shown instead.
                List<Item> furnitureData = ShopEditManager.Instance.isInteriorController.ChkClearFurniture();
                bool isOwnError = false;

                for (int i = 0; i < furnitureData.Count; i++)
                {
                    Item data = furnitureData[i];
                    if (data.num + ShopEditManager.Instance.GetNumHaveFurnitures(data.itemId) > 99)
                        isOwnError = true;
                }

                if (isOwnError)
                {
                    HomeManager.Instance().ShowOkPopup("家具の所持数が上限に達しています。\n※INVENTORYから家具を売却してください。", null, false, false);

                    while (HomeManager.Instance().IsExistPopUp())
                        yield return null;
                }
                else
                {
                    // Removes all placed furniture and adds each returned count back to owned
                    // stock.
                    List<Item> clearData = ShopEditManager.Instance.isInteriorController.ClearFurniture();

                    for (int i = 0; i < clearData.Count; i++)
                        ShopEditManager.Instance.AddHaveFurnitures(clearData[i].itemId, clearData[i].num);
                }

                // m_onClick is released on both outcomes, and only after any popup has closed.
                m_onClick = false;
            }
            else
                m_onClick = false;
        }
    }
}
