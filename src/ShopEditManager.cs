/*
 * Plain C# singleton shared by the edit screens. The interior controller and, through detailInfo,
 * the detail panel are assigned from outside, and this class forwards work to them. It tracks the
 * selected furniture and its map ID. For saving, it turns the controller's diff of added and
 * removed furniture into [uniqueId, count] pairs for the items held in the inventory.
 * isInteriorController must be set before the setup, save and add calls, and the detail panel must
 * be set before any selection change.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Project.Common;
using Project.Home;
using ToolSystem.Gfx;
using ToolSystem.Component;

/// <summary>
/// ショップ編集 のマネージャークラス
/// </summary>
public class ShopEditManager {
    // シングルトン
    private static ShopEditManager m_instance;
    /// <summary>
    /// 移動中かのフラグ
    /// </summary>
    public bool isInterior;
    /// <summary>
    /// InteriorContlloer
    /// </summary>
    public InteriorController isInteriorController;
    /// <summary>
    /// インテリアビュー
    /// </summary>
    public InteriorViewController isInteriorViewController;

    /// <summary>
    /// 選択中のアイテム
    /// </summary>
    public Project.Common.Item m_selectedItem = new Project.Common.Item();

    /// <summary>
    /// 選択中のIDかどうか
    /// </summary>
    public int m_selectedItemIdOnMap = -1;

    /// <summary>
    /// This field can only be written through detailInfo, and ShopItemDetailInfo assigns itself
    /// there in its Start.
    /// </summary>
    private ShopItemDetailInfo m_detailInfo;

    private int m_bkItemId;

    private string m_SelectedFloorName = string.Empty;
    private string m_SelectedWallName = string.Empty;

    /// <summary>
    /// シングルトン
    /// </summary>
    public static ShopEditManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                // The instance is created on first access and kept in a static field, so its
                // values carry over between edit sessions unless they are reset.
                m_instance = new ShopEditManager();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// 家具詳細
    /// </summary>
    public ShopItemDetailInfo detailInfo
    {
        set
        {
            m_detailInfo = value;
        }
    }

    /// <summary>
    /// インテリアのブロック
    /// </summary>
    public class Diff
    {
        /// <summary>
        /// Diff holds the layout string plus the added and removed pieces, each an interior ID
        /// string with a count; ShopSaveSetup reads it from the controller's save result.
        /// </summary>
        public string isInteriors = "";
        public List<Item> isAdds = new List<Item>();
        public List<Item> isDells = new List<Item>();
        public class Item
        {
            public string isInteriorID;
            public int isCnt;
        }
    }

    /// <summary>
    /// リセット
    /// </summary>
    public void ShopSetup()
    {
        // The no-save path of the end-edit popup calls this behind its page transition, which
        // discards the unsaved layout.
        this.isInteriorController.ResetFurniture();    
    }

    /// <summary>
    /// セーブ設定
    /// </summary>
    /// <returns></returns>
    public Save ShopSaveSetup()
    {
        Save isSave = new Save();
        InteriorController.Save isSaves = this.isInteriorController.SetFurniture();
        List<Project.Common.Item> haveList = Project.Home.HomeManager.Instance().isInventoryApiData.isHaveFurnitures;
        Dictionary<string, Item> haveData = new Dictionary<string, Item>();

        for (var i = 0; i < haveList.Count; i++) {
            // Keys are item IDs as strings so they match the diff's interior IDs, and
            // Dictionary.Add throws if two held entries share an itemId.
            haveData.Add(haveList[i].itemId.ToString(), haveList[i]);
        }

        isSave.isInteriors = isSaves.isDiff.isInteriors;
        var isAdds = new int[isSaves.isDiff.isAdds.Count][];
        var isAddsSort = 0;

        for (var i = 0; i < isSaves.isDiff.isAdds.Count; i++) {
            if (haveData.ContainsKey(isSaves.isDiff.isAdds[i].isInteriorID)) {
                // Each skipped ID shifts later entries down one slot: for adds A, X, B with X not
                // held, A goes to slot 0, B to slot 1, and slot 2 stays null.
                isAdds[i - isAddsSort] = new int[] { haveData[isSaves.isDiff.isAdds[i].isInteriorID].uniqueId, isSaves.isDiff.isAdds[i].isCnt };
            } else {
                isAddsSort++;
            }
        }
        if (isAddsSort > 0) {
            // For example, 5 adds with 2 unknown give a 3-slot array, copied from the first 3
            // slots of isAdds, where the known items were packed.
            isSave.isAdds = new int[isSaves.isDiff.isAdds.Count - isAddsSort][];
            for (var i = 0; i < isSave.isAdds.Length; i++) {
                isSave.isAdds[i] = isAdds[i];
            }
        } else {
            // When nothing is skipped the array is used as it is, and an empty diff gives a
            // zero-length array rather than null.
            isSave.isAdds = isAdds;
        }

        var isDells = new int[isSaves.isDiff.isDells.Count][];
        var isDellsSort = 0;

        // Removed pieces go through the same packing and trimming as added ones.
        for (var i = 0; i < isSaves.isDiff.isDells.Count; i++) {
            if (haveData.ContainsKey(isSaves.isDiff.isDells[i].isInteriorID)) {
                isDells[i - isDellsSort] = new int[] { haveData[isSaves.isDiff.isDells[i].isInteriorID].uniqueId, isSaves.isDiff.isDells[i].isCnt };
            } else {
                isDellsSort++;
            }
        }
        if (isDellsSort > 0) {
            isSave.isDells = new int[isSaves.isDiff.isDells.Count - isDellsSort][];
            for (var i = 0; i < isSave.isDells.Length; i++) {
                isSave.isDells[i] = isDells[i];
            }
        } else {
            isSave.isDells = isDells;
        }

        // The floor grid count and the score pass straight through from the controller's save
        // result.
        isSave.isFloorGredNum = isSaves.isFloorGredNum;
        isSave.isScore = isSaves.isScore;
        return isSave;
    }

    /// <summary>
    /// インテリアのブロック
    /// </summary>
    public class Save
    {
        public string isInteriors = "";
        public int[][] isAdds;
        public int[][] isDells;
        public int isFloorGredNum;
        public int isScore;
    }

    #region 選択している家具の情報周り

    /// <summary>
    /// 選択しているアイテムをセットする
    /// </summary>
    /// <param name="item">名前など選択しているItemの情報</param>
    public void SetSelectedItem(Project.Common.Item item) {
        this.m_selectedItem = item;
    }

    /// <summary>
    /// 選択しているアイテムを取得する
    /// </summary>
    /// <returns>名前など選択しているItemの情報</returns>
    public Project.Common.Item GetSelectedItem() {
        // The field starts as a fresh empty Item and is cleared to one, so it is not null unless a
        // caller passes null to SetSelectedItem.
        return this.m_selectedItem;
    }

    /// <summary>
    /// 選択情報をクリアする
    /// </summary>
    public void ClearSelectedItem() {
        // 参照から外せればいいので新しくクラスの実体を作る
        this.m_selectedItem = new Project.Common.Item();
    }

    /// <summary>
    /// 選択中のMapに表示しているアイテムのID
    /// </summary>
    public int SelectedItemIdOnMap {
        get {
            return m_selectedItemIdOnMap;
        }
    }

    /// <summary>
    /// インテリアビューの呼び出し
    /// </summary>
    /// <param name="itemId"></param>
    public void InteriroViewEvent(int itemId) {
        // The ID is stored before the lookup, so it is kept even when no interior data is found
        // and the panel is left unchanged.
        m_selectedItemIdOnMap = itemId;

        Project.Common.InteriorData.InteriorFormat data =
            Project.Common.InteriorManager.Instance.FindForItemID(itemId.ToString());

        if (data != null) {
            this.m_detailInfo.Setup(data.interiorName_eng, data.interiorName_jpn);

            bool is_direction = data.DirectionEnable();

            // Turning requires DirectionEnable; a pedestal item (isPedestal 1) also needs the
            // controller's rotation check, and if that check fails the turn button is disabled.
            if (data.DirectionEnable() && data.isPedestal == 1)
            {
                if (!Instance.isInteriorController.isInteriorView.ChkRotationFurniture(data))
                {
                    is_direction = false;
                }
            }

            this.m_detailInfo.TurnButton(is_direction);
            // This runs after Setup, which enables the put-away button, so wallpaper and floor
            // panels end up with it disabled.
            if (data.classification == Project.Common.InteriorData.Classification.Wallpaper) {
                // 壁紙なのでしまうボタンを押させたくない
                m_detailInfo.SimauButton(false);
            } else if (data.classification == Project.Common.InteriorData.Classification.FloorPanel) {
                // 床紙なのでしまうボタンを押させたくない
                m_detailInfo.SimauButton(false);
            }
        }
    }

    /// <summary>
    /// 家具の選択を解除し、ダイアログを初期状態にする
    /// </summary>
    public void ResetSelectData() {
        // -1 marks no selection, and Setup with empty names shows the placeholder and disables
        // both buttons.
        m_selectedItemIdOnMap = -1;
        m_detailInfo.Setup("", "");
    }

    /// <summary>
    /// 新しくショップに家具を設置する
    /// </summary>
    /// <param name="itemId"></param>
    public bool AddNewFurniture(string itemId) {
        return this.isInteriorController.AddNewFurniture(itemId);
    }

    /// <summary>
    /// 現在選んでいる床紙の名前を取得/設定
    /// </summary>
    public string SelectedFloor {
        get {
            return m_SelectedFloorName;
        }
        set {
            m_SelectedFloorName = value;
        }
    }

    /// <summary>
    /// 現在選んでいる壁紙の名前を取得/設定
    /// </summary>
    public string SelectedWall {
        get {
            return m_SelectedWallName;
        }
        set {
            m_SelectedWallName = value;
        }
    }

    public int SelectedBackUpItemId {
        get {
            return m_bkItemId;
        }
        set {
            m_bkItemId = value;
        }
    }

    /// <summary>
    /// ItemIDで指定した家具が、所持アイテムにいくつ認識されているかを取得
    /// </summary>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public int GetNumHaveFurnitures(int itemId) {
        // Only the first matching entry counts: entries for itemId 5 holding 3 and then 2 return
        // 3, and no match returns 0.
        var furn = Project.Home.HomeManager.Instance().isInventoryApiData.isHaveFurnitures.Where(key => key.itemId == itemId);
        int num = 0;
        foreach (var f in furn) {
            num = f.num;
            break;
        }
        return num;
    }

    /// <summary>
    /// ItemIDで指定した家具の所持数を加算する
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="num"></param>
    public void AddHaveFurnitures(int itemId, int num) {
        // No cap is applied here; the put-away handler checks the 99 limit before calling.
        var allFurn = Project.Home.HomeManager.Instance().isInventoryApiData.isHaveFurnitures.Where(key => key.itemId == itemId);
        foreach (var f in allFurn) {
            f.num += num;
        }
        var newFurn = Project.Home.HomeManager.Instance().isInventoryApiData.isNewHaveFurnitures.Where(key => key.itemId == itemId);
        foreach (var f in newFurn) {
            f.num += num;
        }
    }
    
    /// <summary>
    /// ItemIDで指定した家具の所持数を減算する
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="num"></param>
    public void SubHaveFurnitures(int itemId, int num) {
        var allFurn = Project.Home.HomeManager.Instance().isInventoryApiData.isHaveFurnitures.Where(key => key.itemId == itemId);
        foreach (var f in allFurn) {
            f.num -= num;
            // Each entry floors at zero, so 2 minus 5 leaves 0 rather than -3.
            if (f.num < 0) {
                f.num = 0;
            }
        }
        var newFurn = Project.Home.HomeManager.Instance().isInventoryApiData.isNewHaveFurnitures.Where(key => key.itemId == itemId);
        foreach (var f in newFurn) {
            f.num -= num;
            if (f.num < 0) {
                f.num = 0;
            }
        }
    }

    #endregion
}
