/*
 * Runs one my-set slot in the edit screen: its name field and its delete, overwrite and apply
 * buttons. SetupMysetCell binds the cell to a slot number, using the saved set from the inventory
 * data or a placeholder with delete and apply disabled. Each button starts a coroutine that shows
 * an OK/Cancel popup and waits until no popup remains. It then continues only if Close did not
 * clear isExistCode. m_onClick blocks a second operation while one is running, and each coroutine
 * clears it at its end.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    public class EditMysetDataCell : PrefabObjectBase
    {
        [SerializeField] LayoutUGUIButton m_deleteButton;
        [SerializeField] LayoutUGUIButton m_overwriteButton;
        [SerializeField] LayoutUGUIButton m_applyButton;
        [SerializeField] InputField m_mysetName;

        /// <summary>
        /// Either the server's set for this slot or a new placeholder. Used for popup texts and to
        /// restore the name after a failed save.
        /// </summary>
        MySet m_mysetInfo;
        public int m_mysetIndex;

        /// <summary>
        /// Set to true when a confirm popup opens and cleared only by Close, so once the popup is
        /// gone a true value means OK was chosen.
        /// </summary>
        bool isExistCode = false;
        /// <summary>
        /// True while a confirm-and-request coroutine runs; the button handlers ignore clicks
        /// meanwhile.
        /// </summary>
        bool m_onClick = false;

        void Start()
        {
            m_deleteButton.onClick.AddListener(DeleteButton_OnClick);
            m_overwriteButton.onClick.AddListener(OverwriteButton_OnClick);
            m_applyButton.onClick.AddListener(ApplyButton_OnClick);
            m_mysetName.gameObject.AddComponent<InputFieldSurrogate>();

            // 入力フィールドのアウトラインを設定
            Outline outline = m_mysetName.gameObject.AddComponent<Outline>();
            // The outline colour follows the Text component on the same object, offset half a unit
            // right and down.
            outline.effectColor = m_mysetName.GetComponent<Text>().color;
            outline.effectDistance = new Vector2(0.5f, -0.5f);
        }

        /// <summary>
        /// マイセットセルの初期化
        /// </summary>
        public void SetupMysetCell(int mySetIndex)
        {
            m_mysetIndex = mySetIndex;
            // Finds this slot by mySetNo; if several match, only the first is used.
            var set = HomeManager.Instance().isInventoryApiData.isMySets.Where(a => a.mySetNo == m_mysetIndex).ToList();

            if(set.Count > 0) {
                m_mysetInfo = set[0];
                m_mysetName.text = m_mysetInfo.mySetName;
            } else {
                // With no saved set, the name becomes "マイセット" plus the slot number; for example,
                // slot 3 gets マイセット3.
                m_mysetName.text = "マイセット" + mySetIndex;

                m_mysetInfo = new MySet();
                m_mysetInfo.mySetNo = mySetIndex;
                m_mysetInfo.mySetName = m_mysetName.text;

                //セットされている事が確認できない限りボタンを無効にする
                m_deleteButton.SetValid(false);
                m_applyButton.SetValid(false);
            }
        }

        public void DeleteButton_OnClick()
        {
            Project.Common.SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.ButtonSelect);
            Debug.Log(m_mysetIndex + " 削除");

            // The sound and log still happen when the click is ignored.
            if(!m_onClick) {
                StartCoroutine(MySetDeleteResponce(m_mysetIndex));
            }
        }

        public void OverwriteButton_OnClick()
        {
            Project.Common.SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.ButtonSelect);
            Debug.Log(m_mysetIndex + " 上書き");

            if(!m_onClick) {
                // マイセット名空チェック
                if(m_mysetName.text.Equals("")) {
                    HomeManager.Instance().ShowOkPopup("マイセット名を入力してください。", null);
                    return;
                }

                // インテリアクラスのメモリ解放する前に現在のインテリアデータを保存する。
                ShopEditManager.Instance.isInteriorController.isInteriorView.ViewToMapTemps();

                //インテリアデータの取得
                string inInteriorData = ShopEditManager.Instance.isInteriorController.isInteriorView.isMapDataTemp.GetMapData();
                //もし、データが無ければ抜ける
                if(string.IsNullOrEmpty(inInteriorData)) {
                    // An empty map means there is nothing to save, so no popup or request follows.
                    m_onClick = false;
                    return;
                }

                // The full name is passed on; only the popup text uses a shortened form.
                StartCoroutine(OverwriteResponce(m_mysetIndex, m_mysetName.text, inInteriorData));
            }
        }

        public void ApplyButton_OnClick()
        {
            Project.Common.SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.ButtonSelect);
            Debug.Log(m_mysetIndex + " 適用");

            if(!m_onClick) {
                StartCoroutine(MySetApplyResponce(m_mysetIndex));
            }
        }

        private void OK()
        {
            // Only closes the popup and leaves isExistCode unchanged, which the coroutines read as
            // confirmation. It also serves as the close callback for the result popups.
            HomeManager.Instance().ReleasePopup();
        }

        private void Close()
        {
            HomeManager.Instance().ReleasePopup();
            // Clearing isExistCode marks the dialog as cancelled.
            isExistCode = false;
        }

        private IEnumerator OverwriteResponce(int mySetNo, string mySetName, string interiorData)
        {
            m_onClick = true;
            isExistCode = true;

            var wkName = "";
            // Names over 15 characters are cut for the popup text; a 20-character name shows its
            // first 15 characters plus an ellipsis.
            if(mySetName.Length > 15) {
                wkName = mySetName.Substring(0, 15) + "…";
            } else {
                wkName = mySetName;
            }

            var text = string.Format("編集中の配置を\n「{0}」\nに「上書き」登録しますか？\n※登録中の配置は上書きされます。", wkName);
            HomeManager.Instance().ShowOkCancelPopup(text, OK, Close);

            while(HomeManager.Instance().IsExistPopUp()) {
                yield return null;
            }

            if(isExistCode) {
                // Saves with the full name. isSuccess is read after the request coroutine
                // finishes.
                yield return HomeManager.Instance().isInventoryApiData.InventroryMySetSave(mySetNo, mySetName, interiorData);

                if(HomeManager.Instance().isInventoryApiData.isSuccess) {
                    HomeManager.Instance().ShowOkPopup("編集中の配置を\n「" + wkName + "」\nに登録しました。", OK);

                    while(HomeManager.Instance().IsExistPopUp()) {
                        yield return null;
                    }

                    // Rereads the slot from isMySets after the save. If found, the cell adopts it
                    // and enables delete and apply.
                    var set = HomeManager.Instance().isInventoryApiData.isMySets.Where(a => a.mySetNo == m_mysetIndex).ToList();

                    if(set.Count > 0) {
                        m_mysetInfo = set[0];
                        m_mysetName.text = m_mysetInfo.mySetName;

                        m_deleteButton.SetValid(true);
                        m_applyButton.SetValid(true);
                    }
                } else {
                    // On failure, the field reverts to the last known name.
                    m_mysetName.text = m_mysetInfo.mySetName;
                }
            }

            m_onClick = false;
        }

        private IEnumerator MySetDeleteResponce(int mySetNo)
        {
            m_onClick = true;
            isExistCode = true;

            var text = string.Format("登録している「{0}」\nを削除しますか？", m_mysetInfo.mySetName);
            HomeManager.Instance().ShowOkCancelPopup(text, OK, Close);

            while(HomeManager.Instance().IsExistPopUp()) {
                yield return null;
            }

            if(isExistCode) {
                yield return HomeManager.Instance().isInventoryApiData.InventroryMySetDelete(mySetNo);

                if(HomeManager.Instance().isInventoryApiData.isSuccess) {
                    // This result popup is not awaited. The field is reset to the placeholder and
                    // delete and apply are disabled at once.
                    HomeManager.Instance().ShowOkPopup("「" + m_mysetInfo.mySetName + "」\nを削除しました。");

                    m_mysetName.text = "マイセット" + m_mysetIndex;

                    //セットされている事が確認できない限りボタンを無効にする
                    m_deleteButton.SetValid(false);
                    m_applyButton.SetValid(false);
                }
            }

            m_onClick = false;
        }

        private IEnumerator MySetApplyResponce(int mySetNo)
        {
            m_onClick = true;
            isExistCode = true;

            var text = string.Format("「{0}」\nの配置にきりかえますか？\n※編集中の場合、配置は上書きされます。", m_mysetInfo.mySetName);
            HomeManager.Instance().ShowOkCancelPopup(text, OK, Close);

            while(HomeManager.Instance().IsExistPopUp()) {
                yield return null;
            }

            if(isExistCode) {
                //配置をクリアした時に戻る家具で所持数が上限を超えないか確認する
                var delList = ShopEditManager.Instance.isInteriorController.ChkClearFurniture();
                var isMaxHave = false;
                for(var i = 0; i < delList.Count; ++i) {
                    var item = delList[i];
                    if((item.num + ShopEditManager.Instance.GetNumHaveFurnitures(item.itemId)) > 99) {
                        isMaxHave = true;
                    }
                }

                if(isMaxHave) {
                    HomeManager.Instance().ShowOkPopup("家具の所持数が上限に達しているため\n適用できませんでした。\n※INVENTORYから家具を売却してください。");
                    while(HomeManager.Instance().IsExistPopUp()) {
                        yield return null;
                    }
                } else {
                    //一時的データを生成するためのマップデータ
                    yield return HomeManager.Instance().isInventoryApiData.InventroryMySetRead(mySetNo);

                    if(HomeManager.Instance().isInventoryApiData.isSuccess) {
                        var readData = HomeManager.Instance().isInventoryApiData.isReadMySets;
                        //mapDataTempに格納
                        ShopEditManager.Instance.isInteriorController.isInteriorView.isMapDataTemp.SetMapData(readData.interiorData, PlayData.Instance.isStoreExtension);

                        InteriorView.ItemLists wkLists = null;
                        // Order matters here. Furniture from the cleared layout goes back to stock
                        // first, so SetCellsToMapsTemp places the new layout from the full
                        // holdings. Used items are then subtracted and unused ones added back.
                        var isReturnDelList = ShopEditManager.Instance.isInteriorController.ClearFurniture();
                        for(var i = 0; i < isReturnDelList.Count; ++i) {

                            //捨てていた家具を持ってる数に戻す
                            ShopEditManager.Instance.AddHaveFurnitures(isReturnDelList[i].itemId, isReturnDelList[i].num);
                        }
                        //isMapDataTempを配置し保持してる家具に反映させる
                        wkLists = ShopEditManager.Instance.isInteriorController.isInteriorView.SetCellsToMapsTemp(HomeManager.Instance().isInventoryApiData.isHaveFurnitures);
                        for(var i = 0; i < wkLists.isUseds.Count; ++i) {
                            //マイセットの家具を配置したので使ったアイテムを減らす
                            ShopEditManager.Instance.SubHaveFurnitures(wkLists.isUseds[i].itemId, wkLists.isUseds[i].num);
                        }
                        for(var i = 0; i < wkLists.isUnuseds.Count; ++i) {
                            //使わなかった家具を持ってる家具に戻す
                            ShopEditManager.Instance.AddHaveFurnitures(wkLists.isUnuseds[i].itemId, wkLists.isUnuseds[i].num);
                        }

                        // 選択中の床と壁の名前を設定
                        ShopEditManager.Instance.SelectedFloor = ShopEditManager.Instance.isInteriorController.isInteriorView.isFloor.gameObject.name;
                        ShopEditManager.Instance.SelectedWall = ShopEditManager.Instance.isInteriorController.isInteriorView.isWall.gameObject.name;

                        // isUsed only chooses the message; the stock changes above are made in
                        // both cases.
                        if(wkLists.isUsed) {
                            HomeManager.Instance().ShowOkPopup("配置できない家具があったため\n適用できませんでした。");
                        } else {
                            HomeManager.Instance().ShowOkPopup("「" + m_mysetInfo.mySetName + "」\nの配置を適用しました。");
                        }
                    }
                }
            }

            m_onClick = false;
        }
    }
}
