using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Project.Common;
using static Project.Common.InteriorData;
using UnityEngine.EventSystems;

namespace Project.Home
{
	/// <summary>
	/// 内装アイテム表示
	/// </summary>
	public class InteriorView : MonoBehaviour
	{
        /// <summary>
        /// 1グリッドのサイズ
        /// </summary>
        public const float cellSize = 62.5f;

        /// <summary>
        /// 店データ
        /// </summary>
        public MapData isMapData;

        /// <summary>
        /// ビュー親
        /// </summary>
        private RectTransform isBase;

        /// <summary>
        /// ビュー
        /// </summary>
        public RectTransform isSelf;
        /// <summary>
        /// CanvasGroup on the view root, created in Init with full opacity.
        /// </summary>
        private CanvasGroup isSelfCanvasGroup = null;

        /// <summary>
        /// 壁
        /// </summary>
        public RectTransform isWall;

        /// <summary>
        /// 床
        /// </summary>
        public RectTransform isFloor;

        /// <summary>
        /// グリッド線
        /// </summary>
        private RectTransform isGrid;

        /// <summary>
        /// 移動処理
        /// </summary>
        public InteriorMoveController isInteriorMoveController;

        /// <summary>
        /// アセットバンドル消去中フラグ
        /// </summary>
        bool boolCoClearAssetBundle = false;

        /// <summary>
        /// TEMP:店データ
        /// </summary>
        public MapData isMapDataTemp = new MapData();

        /// <summary>
        /// インテリアイベント
        /// </summary>
        /// <param name="setObject"></param>
        public void SetTapEvent(GameObject setObject)
        {
            // Reuses an InteriorEvent already on the object or adds one, so repeated calls leave a
            // single InteriorEvent component on that object.
            InteriorEvent ie = setObject.GetComponent<InteriorEvent>();
            if (ie == null)
            {
                ie = setObject.AddComponent<InteriorEvent>();
            }
            // The first callback handles clicks; the second and third both go to OnDrag, passing
            // false and true for its end flag, the same routing Init gives the view root.
            ie.SetEvent((data) => OnPointerClick(data), (data) => OnDrag(data, false), (data) => OnDrag(data, true));
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="inMapData"></param>
        public void Init(MapData inMapData,RectTransform inBase)
        {
            // Order matters: isMapData must be set before InitCells, SetCellsToMaps and SetGrid
            // read its sizes, and isSelf must exist before anything is parented under it.
            isMapData = inMapData;
            isBase = inBase;

            //------------------------------
            // ビュー作成
            //------------------------------
            isSelf = InterfaceUI.CreateUI(inBase, "View");
            // Routes clicks and drags on the view root into OnPointerClick and OnDrag; the tapped
            // item is found afterwards from the cell under the pointer, not from the object that
            // was hit.
            isSelf.gameObject.AddComponent<InteriorEvent>().SetEvent((data) => OnPointerClick(data), (data) => OnDrag(data, false), (data) => OnDrag(data, true));
            isSelfCanvasGroup = isSelf.gameObject.AddComponent<CanvasGroup>();
            isSelfCanvasGroup.alpha = 1;

            //------------------------------
            // 位置補正
            //------------------------------
            InterfaceRectTransform.SetType(isSelf, InterfaceRectTransformType.MiddleCenter
            , new Vector2(-cellSize * 6, -471.5f), new Vector2(0, 0));

            //------------------------------
            // セル初期化
            //------------------------------
            InitCells();

            //------------------------------
            // マップを配置情報から作成
            //------------------------------
            SetCellsToMaps(true);

            //------------------------------
            // グリッド線表示
            //------------------------------
            SetGrid();

            //------------------------------
            // 移動処理アタッチ
            //------------------------------
            isInteriorMoveController = isSelf.gameObject.AddComponent<InteriorMoveController>();
        }

        /// <summary>
        /// 内装ビュー表示制御
        /// </summary>
        /// <param name="active"></param>
        public void SetSelfView(bool active)
        {
            isSelf.gameObject.SetActive(active);
        }

        /// <summary>
        /// 内装床設定
        /// </summary>
        /// <param name="inInteriorId"></param>
        public void SetFloor(string inInteriorId)
        {
            // Any previous floor is destroyed first, so only one floor object exists; if the
            // sprite cannot be loaded, the old floor is still gone and isFloor stays null.
            DelFloor();

            Sprite baseSprite = DataManager.Instance.GetInterior(inInteriorId,true);
            if (baseSprite != null)
            {
                RectTransform rect = InterfaceUI.CreateUI(isSelf, inInteriorId);

                // The floor spans the expanded width and 14 cells of height; with a height of 875
                // the y offset -437.5 + 437.5 comes to 0, and x is half the width plus
                // GetBaseSizeXStartExp cells.
                Vector2 sizeDetla = new Vector2(cellSize * isMapData.GetBaseSizeXExp(), cellSize * 14);
                InterfaceRectTransform.SetType(rect, InterfaceRectTransformType.MiddleCenter
                    , new Vector2(sizeDetla.x / 2 + cellSize * isMapData.GetBaseSizeXStartExp(), -sizeDetla.y / 2 + 437.5f), sizeDetla);

                // The floor sprite is tiled across the same rect and then scaled up by a fixed
                // factor, so the image becomes larger than its parent rect.
                Image floor = InterfaceUI.CreateImage(rect, "Floor", baseSprite);
                floor.type = Image.Type.Tiled;
                float setDetlaScale = 1.3888888f;
                InterfaceRectTransform.SetType(floor.rectTransform, InterfaceRectTransformType.MiddleCenter, new Vector2(0, 0), rect.sizeDelta);
                floor.rectTransform.localScale = new Vector2(setDetlaScale, setDetlaScale);
                isFloor = rect;

                // Clips the scaled floor image to the floor rect, since the scale above makes the
                // child overflow its parent.
                isFloor.gameObject.AddComponent<RectMask2D>();

                // Moved to first sibling so the floor draws behind the wall, the items and the
                // grid under isSelf.
                isFloor.SetAsFirstSibling();

                // Records the chosen floor id on ShopEditManager, only when the sprite was found.
                ShopEditManager.Instance.SelectedFloor = inInteriorId;
            }
        }

        /// <summary>
        /// 内装床削除
        /// </summary>
        private void DelFloor()
        {
            // Destroys the Sprite objects of the direct children before the floor object itself,
            // then clears isFloor so later calls see no floor.
            if (isFloor!=null)
            {
                foreach (Transform child in isFloor.gameObject.transform)
                {
                    Image img = child.GetComponent<Image>();
                    if (img != null)
                    {
                        Destroy(img.sprite);
                        img.sprite = null;
                    }
                }
                Destroy(isFloor.gameObject);
                isFloor = null;
            }
        }

        /// <summary>
        /// 内装壁設定
        /// </summary>
        /// <param name="inInteriorId"></param>
        private void SetWall(string inInteriorId)
        {
            // Replaces the current wall: one image sized from its sprite plus repeated copies on
            // both sides. The wall's sibling index is placed right after the floor's, so isFloor
            // must already exist.
            DelWall();

            Sprite baseSprite = DataManager.Instance.GetInterior(inInteriorId,true);
            if (baseSprite != null)
            {
                Image image = InterfaceUI.CreateImage(isSelf, inInteriorId, baseSprite);

                // The sprite's pixel size divided by 45 gives the wall size in cells, and sprites
                // shorter than 11 cells are tiled and stretched to 11 cells. Example: a 180 by 360
                // sprite gives 4 by 8 cells, so it becomes tiled at 4 by 11 cells, 250 by 687.5
                // units.
                float sizeX = baseSprite.rect.size.x / 45;
                float sizeY = baseSprite.rect.size.y / 45;
                bool onSetMtd = false;
                if (sizeY < 11)
                {
                    image.type = Image.Type.Tiled;
                    onSetMtd = true;
                    sizeY = 11;
                }
                // The vertical position is half the wall height plus 437.5, the same constant used
                // in the floor's offset.
                Vector2 size = new Vector2(cellSize * sizeX, cellSize * sizeY);
                InterfaceRectTransform.SetType(image.rectTransform, InterfaceRectTransformType.MiddleCenter
                    , new Vector2(size.x / 2, size.y / 2 + 437.5f), size);

                // 最大値として拡張分*3
                int setCunt = (int)(cellSize * isMapData.isExpCunt * 3 / size.x) + 1;

                // Copies go on both sides of the main wall. Example: isExpCunt 2 and a
                // 250-unit-wide wall give (int)(62.5 * 2 * 3 / 250) + 1 = 2 copies per side.
                for (int i = 0; i < setCunt; i++)
                {
                    // Copies named WallRight sit at negative x, one wall width further out for
                    // each i; they are children of the main wall image, so destroying the wall
                    // removes them with it.
                    Image wallR = InterfaceUI.CreateImage(image.rectTransform, "WallRight", baseSprite);
                    InterfaceRectTransform.SetType(wallR.rectTransform, InterfaceRectTransformType.MiddleCenter
                        , new Vector2((-size.x) * (i+1) , 0), size);
                    if (onSetMtd)
                    {
                        wallR.type = Image.Type.Tiled;
                    }
                }

                // Copies named WallLeft sit at positive x; they follow the main wall's tiling so
                // all copies look the same.
                for (int i = 0; i < setCunt; i++)
                {
                    Image wallL = InterfaceUI.CreateImage(image.rectTransform, "WallLeft", baseSprite);
                    InterfaceRectTransform.SetType(wallL.rectTransform, InterfaceRectTransformType.MiddleCenter
                        , new Vector2(size.x *(i+1), 0), size);
                    if (onSetMtd)
                    {
                        wallL.type = Image.Type.Tiled;
                    }
                }

                isWall = image.rectTransform;
                // Keeps the wall directly above the floor in sibling order; SortItem repeats this
                // and then stacks the items after the wall.
                isWall.SetSiblingIndex(isFloor.GetSiblingIndex() + 1);

                ShopEditManager.Instance.SelectedWall = inInteriorId;
            }
        }

        /// <summary>
        /// 内装壁削除
        /// </summary>
        private void DelWall()
        {
            // Destroys the Sprite of the main wall image and of each direct child copy before the
            // wall object, then clears isWall so SetWall and SortItem see no wall.
            if (isWall != null)
            {
                Image img = isWall.gameObject.GetComponent<Image>();
                if (img != null)
                {
                    Destroy(img.sprite);
                    img.sprite = null;
                }
                foreach (Transform child in isWall.gameObject.transform)
                {
                    Image childImg = child.GetComponent<Image>();
                    if (childImg != null)
                    {
                        Destroy(childImg.sprite);
                        childImg.sprite = null;
                    }
                }
                Destroy(isWall.gameObject);
                isWall = null;
            }
        }

        /// <summary>
        /// グリッド線表示
        /// </summary>
        private void SetGrid()
        {
            // Builds the grid overlay once, from Init; it spans the expanded width and 13 rows,
            // matching the 13 rows of isCells.
            RectTransform grid = InterfaceUI.CreateUI(isSelf,"Grid");
            Vector2 size = new Vector2(cellSize *isMapData.GetBaseSizeXExp(), 13 * cellSize);
            InterfaceRectTransform.SetType(grid, InterfaceRectTransformType.MiddleCenter, new Vector2(size.x/2, size.y /2), size);

            Image setTemp = InterfaceUI.CreateImage(grid, "grid", "Textures/040_Home/oth_grid");
            setTemp.type = Image.Type.Tiled;
            setTemp.color = new Color(0.745098f, 0.745098f, 0.745098f, 0.811765f);
            // The tiled image is made twice the grid size and then scaled by half, so it covers
            // the same area while each tile of the texture appears at half size.
            Vector2 sizeSet = new Vector2(grid.sizeDelta.x*2, grid.sizeDelta.y*2);
            InterfaceRectTransform.SetType(setTemp.rectTransform, InterfaceRectTransformType.MiddleCenter, new Vector2(cellSize * isMapData.GetBaseSizeXStartExp(), 0), sizeSet);
            setTemp.rectTransform.localScale = new Vector2(0.5f, 0.5f);

            // A nested Canvas with sortingOrder 5000 keeps the grid above item canvases when
            // override sorting is on; GetSortingOrder stays at or below 1483 for rows 0 to 12.
            Canvas canvas = grid.gameObject.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 5000;
            // Registered in isCanvas with SortOder.Non, so SetUpView's Base branch recomputes its
            // order to 0, while the Edit branch turns override off and relies on the grid being
            // last sibling.
            CanvasItem item = new CanvasItem();
            item.isCanvas = canvas;
            item.isSortOder = SortOder.Non;
            isCanvas.Add(item);

            isGrid = grid;
            // Hidden until SetUpView switches to Edit. SortItem only moves the grid when it
            // exists, so the SortItem call made earlier from Init leaves it alone.
            isGrid.gameObject.SetActive(false);
        }

        //=============================
        // Editerから使うよう
        //=============================
        /// <summary>
        /// 押したPosから縦横のグリッドに変換
        /// </summary>
        /// <param name="inPoint"></param>
        /// <returns></returns>
        public Vector2Int VectorToCell(Vector2 inPoint)
        {
            // Converts a position in isSelf space to a cell, shifting the column left by three per
            // expansion. Example: isExpCunt 1 and x 250 give 250 / 62.5 - 3 = 1; the int cast
            // truncates toward zero, so -0.5 becomes 0.
            Vector2Int point = new Vector2Int();
            point.x = (int)(inPoint.x / cellSize - (3 * isMapData.isExpCunt));
            point.y = (int)(inPoint.y / cellSize);
            return point;
        }

        /// <summary>
        /// セル座標をPos
        /// </summary>
        /// <param name="cellPoint"></param>
        /// <returns></returns>
        private Vector2 CellToVector(Vector2Int cellPoint)
        {
            // Inverse of VectorToCell for whole cells: cell (1, 2) with isExpCunt 1 gives (62.5 *
            // 4, 125) = (250, 125).
            Vector2 point = new Vector2();
            point.x = cellSize * (cellPoint.x + (3 * isMapData.isExpCunt));
            point.y = cellSize * cellPoint.y;
            return point;
        }


        /// <summary>
        /// 範囲チェック
        /// </summary>
        /// <param name="inCntY"></param>
        /// <param name="inCntX"></param>
        /// <param name="inItem"></param>
        /// <returns></returns>
        private bool ChkHitAreaCell(int inCntY, int inCntX, InteriorView.Item inItem)
        {
            // Tests a candidate anchor without changing inItem: the copy receives the new point,
            // which ChkParentInChild needs when an ornament is tested against a pedestal. Returns
            // false when the footprint leaves the allowed rows or columns or covers a cell whose
            // flag for the item's hit level is set.
            InteriorView.Item temp = new InteriorView.Item(inItem);

            temp.isPoint = new Vector2Int(inCntX, inCntY);
            bool isHit = true;

            // The hit size depends on direction, so a rotated item is checked with its rotated
            // footprint.
            Vector2Int setHitDetla = temp.isDataFormat.GetHitSize(temp.isDirection);

            // 家具
            if (temp.isDataFormat.isOrnament == 0)
            {
                // Row limits by category: Furniture, Sundries and Rug use rows 0 to 6, Wall uses 7
                // to 12, and any other category gets limitUp 0, so only a one-row footprint at row
                // 0 passes. Example: a two-row Wall item fits at row 11, top row 12, but not at
                // row 12, top row 13.
                int limitUp = 0;
                int limitDown = 0;
                switch (temp.isDataFormat.category)
                {
                    case Category.Furniture:
                    case Category.Sundries:
                        limitUp = 6;
                        limitDown = 0;
                        break;
                    case Category.Wall:
                        limitUp = 12;
                        limitDown = 7;
                        break;
                    case Category.Rug:
                        limitUp = 6;
                        limitDown = 0;
                        break;
                    default:
                        limitUp = 0;
                        break;
                }

                // 範囲
                if (inCntY + (setHitDetla.y - 1) > limitUp)
                {
                    isHit = false;
                }
                else if (limitDown > inCntY)
                {
                    isHit = false;
                }
                else if ((inCntX + setHitDetla.x) > isMapData.GetBaseSizeXExpPoint())
                {
                    isHit = false;
                }
                else if(inCntX < isMapData.GetBaseSizeXStartExp())
                {
                    isHit = false;
                }
                else
                {
                    // 当たり判定
                    InteriorFormat.HitLevel setHit = InteriorFormat.GetHitLevel(temp.isDataFormat.classification);
                    // Reached only once the footprint lies inside the allowed rows and the columns
                    // GetBaseSizeXStartExp to GetBaseSizeXExpPoint, so every isCells lookup hits
                    // an existing key; the first occupied cell ends both loops.
                    for (int setY = inCntY; setY < (inCntY + setHitDetla.y); setY++)
                    {
                        for (int setX = inCntX; setX < (inCntX + setHitDetla.x); setX++)
                        {
                            if (isCells[setY][setX].isHits[setHit])
                            {
                                isHit = false;
                                break;
                            }
                        }
                        if (!isHit)
                        {
                            break;
                        }
                    }
                }
            }
            //アイテム(飾り付け)
            else
            {
                // Ornaments may reach row 12 during the scan, but the check after the loop pulls
                // the limit back to row 6 unless a pedestal was found under the footprint.
                int limitUp = 12;
                int limitDown = 0;

                // 範囲
                if (inCntY + (setHitDetla.y - 1) > limitUp)
                {
                    isHit = false;
                }
                else if (limitDown > inCntY)
                {
                    isHit = false;
                }
                else if ((inCntX + setHitDetla.x) > isMapData.GetBaseSizeXExpPoint())
                {
                    isHit = false;
                }
                else if (inCntX < isMapData.GetBaseSizeXStartExp())
                {
                    isHit = false;
                }
                else
                {
                    // 当たり判定
                    InteriorFormat.HitLevel setHit = InteriorFormat.GetHitLevel(temp.isDataFormat.classification);
                    // onPedestal is set when a covered cell shows a pedestal image that
                    // ChkParentInChild accepts for the candidate; the scan then stops at once, so
                    // the hit flags of that cell and of the cells after it are not tested.
                    bool onPedestal = false;
                    for (int setY = inCntY; setY < (inCntY + setHitDetla.y); setY++)
                    {
                        for (int setX = inCntX; setX < (inCntX + setHitDetla.x); setX++)
                        {
                            //テーブルチェック
                            for (int j = 0; j < isCells[setY][setX].isImageItems.Count; j++)
                            {
                                if (isCells[setY][setX].isImageItems[j].isDataFormat.isPedestal == 1
                                    && ChkParentInChild(isCells[setY][setX].isImageItems[j], temp))
                                {
                                    onPedestal = true;
                                    break;
                                }
                            }
                            if (onPedestal)
                            {
                                break;
                            }

                            // 当たり判定
                            if (isCells[setY][setX].isHits[setHit])
                            {
                                isHit = false;
                                break;
                            }
                        }

                        if (!isHit || onPedestal)
                        {
                            break;
                        }
                    }

                    // テーブルがなければ置けない
                    if (!onPedestal)
                    {
                        // Without a pedestal the ornament gets the same top-row limit of 6 as
                        // floor furniture.
                        limitUp = 6;
                        if (inCntY + (setHitDetla.y - 1) > limitUp)
                        {
                            isHit = false;
                        }
                    }
                }
            }

            return isHit;
        }

        /// <summary>
        /// アクション
        /// </summary>
        /// <param name="action"></param>
        public void SetTapAction(UnityAction<string> action)
        {
            // Stored callback that OnPointerClick invokes with the interior id of an item picked
            // up in Edit mode.
            tapAction = action;
        }

        /// <summary>
        /// アクション解除
        /// </summary>
        /// <param name="action"></param>
        public void UnSetTapAction(UnityAction action)
        {
            // Stored callback that OnPointerClick invokes when a tap outside the held item ends
            // EditItem.
            untapAction = action;
        }

        /// <summary>
        /// 押下イベント
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerClick(PointerEventData eventData)
        {
            // Only Edit, EditItem and View handle clicks; Non, Base and EditLock ignore them.
            switch (isStatus)
            {
                case Edit.Edit:
                    {
                        // The click is converted into isSelf space so the cell lookup follows the
                        // current pan.
                        Vector2 tapPos = TapToCanvasVector(eventData.position);
                        Vector2Int tap = TapCell(tapPos);
                        // TapCell truncates toward zero, so a negative coordinate is moved one
                        // cell down or left. Example: x = -30 gives (int)(-0.48) = 0, then -1.
                        if (tapPos.x < 0)
                        {
                            tap.x = tap.x - 1;
                        }
                        if (tapPos.y < 0)
                        {
                            tap.y = tap.y - 1;
                        }
                        // ChkToCell returns the topmost item drawn in that cell, or null outside
                        // rows 0 to 12 or for a column with no cell.
                        Item data = ChkToCell(tap);
                        // Nothing is picked up while the move controller already holds an item.
                        if (data != null && isInteriorMoveController.isGrid == null)
                        {
                            // 音
                            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
                            // The controller gets a copy without RectTransform or canvases, so
                            // ClearInterior can destroy the placed objects while the copy stays
                            // usable.
                            Item temp = new Item(data);

                            // バックアップ
                            if (data.isParent == null)
                            {
                                // Backup for SetFurniture: for a root item it is a copy of the
                                // item itself with its original anchor and direction.
                                isBackupPoint.isParent = null;
                                isBackupPoint.isInteriorId = temp.interiorId;
                                isBackupPoint.isStartPoint = temp.isPoint;
                                isBackupPoint.isDirection = temp.isDirection;
                                isBackupPoint.isItem = temp;
                            }
                            else
                            {
                                // 親子関係であれば親データを操作する
                                isBackupPoint.isParent = temp.isParent;
                                // For a child ornament the backup keeps the live parent, so
                                // SetFurniture can clear it later, and a copy of the parent taken
                                // while its isChilds still holds this child, so placing the copy
                                // brings the child back on it.
                                isBackupPoint.isInteriorId = temp.interiorId;
                                isBackupPoint.isStartPoint = temp.isPoint;
                                isBackupPoint.isDirection = temp.isDirection;
                                Item partent = new Item(temp.isParent);
                                isBackupPoint.isItem = partent;
                            }
                            // isStart false marks an item lifted from the map, as opposed to one
                            // just created by AddNewFurniture.
                            isBackupPoint.isStart = false;

                            // 集めたインテリアを削除
                            ClearInterior(data);

                            // Editing開始
                            isInteriorMoveController.Create(isSelf, temp);
                            // Edit becomes EditItem, so the next drag that starts on the held item
                            // moves it instead of panning.
                            isStatus = Edit.EditItem;

                            // The callback is optional; with none set the pickup still happens.
                            if (tapAction != null)
                            {
                                tapAction(data.interiorId);
                            }
                        }
                    }
                    break;
                case Edit.EditItem:
                    Debug.Log("OnPointerClick:" + eventData.pressPosition.ToString() + ":" + eventData.position.ToString());
                    // A press inside the held item's rect arms startPoint so OnDrag moves the
                    // item; any other tap ends editing.
                    if (ChkToView(TapToCanvasVector(eventData.pressPosition)))
                    {
                        startPoint = eventData.pressPosition;
                    }
                    else
                    {
                        //音
                        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

                        //Editing終了
                        startPoint = new Vector2(0, 0);
                        // Commits the held item if its spot passes the checks, otherwise restores
                        // the backup; startPoint is reset first so later drags do not move
                        // anything.
                        SetFurniture();

                        if (untapAction != null)
                        {
                            untapAction();
                        }
                    }
                    break;
                case Edit.View:
                    // m_onClick blocks new taps while a Furniture_OnClickEnumrator coroutine is
                    // still settling the previously held item.
                    if (!m_onClick)
                    {
                        Vector2 tapPos = TapToCanvasVector(eventData.position);
                        Vector2Int tap = TapCell(tapPos);
                        if (tapPos.x < 0)
                        {
                            tap.x = tap.x - 1;
                        }
                        if (tapPos.y < 0)
                        {
                            tap.y = tap.y - 1;
                        }
                        Item data = ChkToCell(tap);
                        if (data != null)
                        {
                            // If an item is already held, the coroutine first puts it back and
                            // then picks up the item at the tapped cell.
                            if (isInteriorMoveController.isGrid != null)
                            {
                                StartCoroutine(Furniture_OnClickEnumrator(tap));
                            }
                            else
                            {
                                // 音
                                SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
                                // Same pickup as in Edit, but isStatus stays View, so drags keep
                                // panning, and the item's name is shown instead of calling
                                // tapAction.
                                Item temp = new Item(data);

                                // バックアップ
                                if (data.isParent == null)
                                {
                                    isBackupPoint.isParent = null;
                                    isBackupPoint.isInteriorId = temp.interiorId;
                                    isBackupPoint.isStartPoint = temp.isPoint;
                                    isBackupPoint.isDirection = temp.isDirection;
                                    isBackupPoint.isItem = temp;
                                }
                                else
                                {
                                    // 親子関係であれば親データを操作する
                                    isBackupPoint.isParent = temp.isParent;
                                    isBackupPoint.isInteriorId = temp.interiorId;
                                    isBackupPoint.isStartPoint = temp.isPoint;
                                    isBackupPoint.isDirection = temp.isDirection;
                                    Item partent = new Item(temp.isParent);
                                    isBackupPoint.isItem = partent;
                                }
                                isBackupPoint.isStart = false;

                                // 集めたインテリアを削除
                                ClearInterior(data);

                                // Editing開始
                                isInteriorMoveController.Create(isSelf, temp);

                                // Looks up the interior's format to show its Japanese and English
                                // names; FindObjectOfType searches the loaded scene on each call.
                                InteriorFormat setData = InteriorManager.Instance.FindForItemID(data.interiorId);
                                FindObjectOfType<ViewModeButtonControl>().SetInteriorName(setData.interiorName_jpn, setData.interiorName_eng);
                            }
                        }
                        else
                        {
                            // A tap on an empty cell puts back any held item and clears the shown
                            // name.
                            StartCoroutine(Furniture_OnClickEnumrator());
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// ポインタークリック
        /// </summary>
        private IEnumerator Furniture_OnClickEnumrator()
        {
            // Guard checked by OnPointerClick's View case; cleared when this coroutine finishes.
            m_onClick = true;
            ShopEditManager.Instance.m_selectedItemIdOnMap = -1;
            FindObjectOfType<ViewModeButtonControl>().SetInteriorName("", "");
            //インテリア配置確定
            isStatus = Edit.EditItem;
            SetFurniture(true);
            isStatus = Edit.View;

            //インテリア配置確定待ち
            do {
                // Waits one frame at a time until the move controller reports no grid, so the next
                // pickup starts with the controller free.
                yield return null;
            }
            while (isInteriorMoveController.isGrid != null);

            m_onClick = false;
        }

        /// <summary>
        /// ポインタークリック
        /// </summary>
        private IEnumerator Furniture_OnClickEnumrator(Vector2Int vect)
        {
            // Same settling steps as the overload without a cell, followed by a pickup at vect.
            m_onClick = true;
            ShopEditManager.Instance.m_selectedItemIdOnMap = -1;
            FindObjectOfType<ViewModeButtonControl>().SetInteriorName("", "");
            //インテリア配置確定
            isStatus = Edit.EditItem;
            SetFurniture(true);
            isStatus = Edit.View;

            //インテリア配置確定待ち
            do
            {
                yield return null;
            }
            while (isInteriorMoveController.isGrid != null);

            //--------------------
            // 内容処理
            //--------------------
            Item data = ChkToCell(vect);
            // 音
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // The cell was read again after the wait, since putting the previous item back may
            // change what is topmost there; the pickup then matches OnPointerClick's View case.
            Item temp = new Item(data);

            // バックアップ
            if (data.isParent == null)
            {
                isBackupPoint.isParent = null;
                isBackupPoint.isInteriorId = temp.interiorId;
                isBackupPoint.isStartPoint = temp.isPoint;
                isBackupPoint.isDirection = temp.isDirection;
                isBackupPoint.isItem = temp;
            }
            else
            {
                // 親子関係であれば親データを操作する
                isBackupPoint.isParent = temp.isParent;
                isBackupPoint.isInteriorId = temp.interiorId;
                isBackupPoint.isStartPoint = temp.isPoint;
                isBackupPoint.isDirection = temp.isDirection;
                Item partent = new Item(temp.isParent);
                isBackupPoint.isItem = partent;
            }
            isBackupPoint.isStart = false;

            // 集めたインテリアを削除
            ClearInterior(data);

            // Editing開始
            isInteriorMoveController.Create(isSelf, temp);

            InteriorFormat setData = InteriorManager.Instance.FindForItemID(data.interiorId);
            FindObjectOfType<ViewModeButtonControl>().SetInteriorName(setData.interiorName_jpn, setData.interiorName_eng);
            m_onClick = false;
        }

        /// <summary>
        /// ドラック
        /// </summary>
        /// <param name="eventData"></param>
        public void OnDrag(PointerEventData eventData,bool end)
        {
            // In Base, Edit and View a drag pans the view; in EditItem it steps the held item by
            // one cell toward the pointer, provided the drag began on that item.
            Debug.Log("OnDrag:" + eventData.pressPosition.ToString() + ":" + eventData.position.ToString()+":"+isStatus.ToString()+":"+startPoint.ToString());
            switch (isStatus)
            {
                case Edit.Base:
			    MoveView(eventData);
                 break;

                case Edit.Edit:
                MoveView(eventData);
                break;

                case Edit.EditItem:
                    // startPoint equals the press position only when OnPointerClick or the else
                    // branch below found the press inside the held item's rect.
                    if (startPoint == eventData.pressPosition)
                    {
                        // The direction comes from where the pointer now is relative to the held
                        // item's rect, so each drag event moves the item at most one cell.
                        ViewDirection viewDirection = GetTapToView(TapToCanvasVector(eventData.position));
                        // cnt is the held item's current anchor cell, read back from the
                        // controller's grid position.
                        Vector2Int cnt =TapCell(isInteriorMoveController.isGrid.anchoredPosition);
                        Vector2Int size = isInteriorMoveController.isItem.isDataFormat.GetHitSize(isInteriorMoveController.isItem.isDirection);
                        // setLimit is the highest allowed top row for the item's category, the
                        // same table ChkHitAreaCell uses for non-ornaments.
                        int setLimit = UpLimitPoint(isInteriorMoveController.isItem.isDataFormat);
                        switch (viewDirection)
                        {
                            case ViewDirection.Up:
                            {
                                // An ornament may climb one row past the limit when the cell just
                                // above its top row, in its anchor column, shows a pedestal image.
                                // Example: a one-row Sundries ornament at row 6 has setLimit 6 and
                                // rises to row 7 only if row 7 holds a pedestal image.
                                if (isInteriorMoveController.isItem.isDataFormat.isOrnament == 1)
                                {
                                    bool onPedestal = false;
                                    for (int k = 0; k<isCells[cnt.y + size.y - 1 +1][cnt.x].isImageItems.Count;k++)
                                    {
                                        if (isCells[cnt.y + size.y - 1 + 1][cnt.x].isImageItems[k].isDataFormat.isPedestal == 1)
                                        {
                                            onPedestal = true;
                                            break;
                                        }
                                    }
                                    if (onPedestal)
                                    {
                                        setLimit = setLimit + 1;
                                    }
                                }

                                // Moves up one row only if the new top row, cnt.y + size.y, stays
                                // within setLimit.
                                if (setLimit >= (cnt.y+size.y))
                                {
                                    isInteriorMoveController.Move(cnt.y + 1, cnt.x);
                                }
                            }
                            break;
                                
                            // Moves down one row while the anchor is above the category's lowest
                            // row, 7 for Wall and 0 otherwise.
                            case ViewDirection.Down: if (DownLimitPoint(isInteriorMoveController.isItem.isDataFormat)<cnt.y) { isInteriorMoveController.Move(cnt.y - 1, cnt.x); }
                                    break;
                                case ViewDirection.Right:
                                {
                                    // A right step needs the new right edge to stay within
                                    // GetBaseSizeXExpPoint; non-ornaments then always move.
                                    if ((isMapData.GetBaseSizeXExpPoint()) > (cnt.x + size.x))
                                    {
                                        if (isInteriorMoveController.isItem.isDataFormat.isOrnament == 1)
                                        {
                                            // An ornament whose top row is within setLimit moves
                                            // freely; one above the limit moves only if the column
                                            // to its right shows a pedestal at its top row.
                                            if (setLimit >= cnt.y + size.y-1)
                                            {
                                                isInteriorMoveController.Move(cnt.y, cnt.x + 1);
                                            }
                                            else
                                            {
                                                bool onPedestal = false;

                                                if ((isMapData.GetBaseSizeXExpPoint()) > (cnt.x + size.x))
                                                {
                                                    for (int k = 0; k < isCells[cnt.y + size.y - 1][cnt.x + size.x].isImageItems.Count; k++)
                                                    {
                                                        if (isCells[cnt.y + size.y - 1][cnt.x + size.x].isImageItems[k].isDataFormat.isPedestal == 1)
                                                        {
                                                            onPedestal = true;
                                                            break;
                                                        }
                                                    }
                                                    if (onPedestal)
                                                    {
                                                        isInteriorMoveController.Move(cnt.y, cnt.x + 1);
                                                        setLimit = setLimit + 1;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            isInteriorMoveController.Move(cnt.y, cnt.x + 1);
                                        }
                                    }
                                }
                                break;

                                case ViewDirection.Left:
                                {
                                    // Mirror of the Right case: the anchor must stay right of
                                    // GetBaseSizeXStartExp, and a raised ornament needs a pedestal
                                    // in the column to its left.
                                    if (isMapData.GetBaseSizeXStartExp() < cnt.x)
                                    {
                                        if (isInteriorMoveController.isItem.isDataFormat.isOrnament == 1)
                                        {
                                            if (setLimit >= cnt.y + size.y - 1)
                                            {
                                                isInteriorMoveController.Move(cnt.y, cnt.x - 1);
                                            }
                                            else
                                            {
                                                bool onPedestal = false;

                                                if (isMapData.GetBaseSizeXStartExp() < cnt.x)
                                                {
                                                    for (int k = 0; k < isCells[cnt.y + size.y - 1][cnt.x - 1].isImageItems.Count; k++)
                                                    {
                                                        if (isCells[cnt.y + size.y - 1][cnt.x - 1].isImageItems[k].isDataFormat.isPedestal == 1)
                                                        {
                                                            onPedestal = true;
                                                            break;
                                                        }
                                                    }
                                                    if (onPedestal)
                                                    {
                                                        isInteriorMoveController.Move(cnt.y, cnt.x - 1);
                                                        setLimit = setLimit + 1;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            isInteriorMoveController.Move(cnt.y, cnt.x - 1);
                                        }
                                    }
                                }
                                break;

                            case ViewDirection.Non: break;
                        }

                        // The OK or NG status comes from ChkHitAreaCell at cnt, the anchor read
                        // before this event's Move.
                        if (ChkHitAreaCell(cnt.y, cnt.x, isInteriorMoveController.isItem))
                        {
                            isInteriorMoveController.SetStatus(InteriorMoveController.Status.OK);
                        }
                        else
                        {
                            isInteriorMoveController.SetStatus(InteriorMoveController.Status.NG);
                        }

                        //エリア端のときに移動する
                        Vector2Int point = CellToOverPoint(eventData.position);
                        // point is measured against this component's own transform rather than the
                        // panned isSelf, so it follows where the pointer is on screen; columns
                        // above 10 or at most 1 scroll the view. Example: a pointer at local x 320
                        // gives (320 + 375) / 62.5 = 11.1, column 11, which scrolls right.
                        if (point.x > 10)
                        {
                            Debug.Log(point.ToString() + "::" + cnt.ToString());
                            // 最大値 + isInteriorMoveController.isItem.isSize.x
                            Vector2Int setView = new Vector2Int(cnt.x -12 + 2 + isInteriorMoveController.isItem.isSize.x, cnt.y);
                            // Example: cnt.x 8 and an image width of 2 give setView.x = 8 - 12 + 2
                            // + 2 = 0, which MoveView turns into a target x of -375; the return
                            // skips the rest of the handler.
                            MoveView(setView);
                            return;
                        }
                        if (point.x <= 1)
                        {
                            Debug.Log(point.ToString() + "::" + cnt.ToString());
                            // Targets column cnt.x - 1; MoveView clamps the result to the pan
                            // range.
                            Vector2Int setView = new Vector2Int(cnt.x-1, cnt.y);
                            MoveView(setView);
                            return;
                        }
                    }
                    else
                    {
                        // A drag not started on the held item re-tests its press point on each
                        // event, so startPoint is armed when the press lies on the item and
                        // cleared otherwise.
                        if (ChkToView(TapToCanvasVector(eventData.pressPosition)))
                        {
                            startPoint = eventData.pressPosition;
                        }
                        else
                        {
                            startPoint = new Vector2(0, 0);
                        }
                    }
                break;

                case Edit.View:
                MoveView(eventData);
                break;
            }
        }

        /// <summary>
        /// ビュー移動
        /// </summary>
        /// <param name="eventData"></param>
        private void MoveView(PointerEventData eventData)
        {
            // Pans only horizontally by the pointer delta, clamped to three cells per expansion on
            // either side of -6 cells. Example: isExpCunt 2 allows x from -375 - 375 = -750 to
            // -375 + 375 = 0.
            Vector2 now = isSelf.GetComponent<RectTransform>().anchoredPosition;
            now.x = now.x + eventData.delta.x;
            if (now.x > (-cellSize * 6) + ((cellSize / 2) * 6 *isMapData.isExpCunt) ){
                now.x = (-cellSize * 6) + ((cellSize / 2) * 6 * isMapData.isExpCunt);
            }else if (now.x < (-cellSize * 6) - ((cellSize / 2) * 6 * isMapData.isExpCunt))
            {
                now.x = (-cellSize * 6) - ((cellSize / 2) * 6 * isMapData.isExpCunt);
            }
            // Applied at once; an animation started by MoveView(Vector2Int) that is still running
            // in Update keeps moving toward its own target.
            InterfaceRectTransform.SetType(isSelf, InterfaceRectTransformType.MiddleCenter, now, new Vector2(0, 0));
        }

        /// <summary>
        /// ビュー移動
        /// </summary>
        /// <param name="point"></param>
        private void MoveView(Vector2Int point)
        {
            // Animated pan toward a column: the target x is -6 cells minus point.x cells, clamped
            // to the same range as the drag pan, with y unchanged. Example: point.x 4 gives -375 -
            // 250 = -625 before clamping.
            Vector2 now = isSelf.GetComponent<RectTransform>().anchoredPosition;
            Vector2 vec = new Vector2();
            vec.x = (-cellSize * 6) - cellSize * point.x;
            vec.y = now.y;
            if (vec.x > (-cellSize * 6) + ((cellSize / 2) * 6 * isMapData.isExpCunt))
            {
                vec.x = (-cellSize * 6) + ((cellSize / 2) * 6 * isMapData.isExpCunt);
            }
            else if (vec.x < (-cellSize * 6) - ((cellSize / 2) * 6 * isMapData.isExpCunt))
            {
                vec.x = (-cellSize * 6) - ((cellSize / 2) * 6 * isMapData.isExpCunt);
            }
            // Update picks up isNextPoint on the next frames; calling again restarts the
            // 0.1-second animation from the current position.
            isNextPoint = vec;
            deltaTime = 0f;
            isMove = Move.move;
        }

        /// <summary>
        /// TEMP:ビュー移動
        /// </summary>
        private enum Move
        {
            non,
            move,
        }
        /// <summary>
        /// move while Update is animating isSelf toward isNextPoint; set back to non when the 0.1
        /// seconds are over.
        /// </summary>
        private Move isMove = Move.non;
        /// <summary>
        /// Seconds elapsed in the current pan animation.
        /// </summary>
        private float deltaTime;

        /// <summary>
        /// TEMP:ビュー移動
        /// </summary>
        private void Update()
        {
            switch (isMove)
            {
                case Move.move:
                    deltaTime += Time.deltaTime;
                    // After 0.1 seconds the view snaps exactly to the target and the animation
                    // stops.
                    if (deltaTime > 0.1f)
                    {
                        isMove = Move.non;
                        InterfaceRectTransform.SetType(isSelf, InterfaceRectTransformType.MiddleCenter, isNextPoint, new Vector2(0, 0));
                    }
                    else
                    {
                        // Lerps from the current position rather than the start, with t rising
                        // from 0 to 1, so each frame covers a growing share of the remaining
                        // distance.
                        Vector2 now = Vector2.Lerp(isSelf.GetComponent<RectTransform>().anchoredPosition, isNextPoint, deltaTime / 0.1f);
                        InterfaceRectTransform.SetType(isSelf, InterfaceRectTransformType.MiddleCenter, now, new Vector2(0, 0));
                    }
                    break;
            }
        }

        /// <summary>
        /// 画面位置をセルに変換
        /// </summary>
        /// <param name="inPosition"></param>
        /// <returns></returns>
        private Vector2Int CellToOverPoint(Vector2 inPosition)
        {
            // Uses this component's transform, which this class never moves, unlike isSelf, and
            // shifts x by six cells before converting; OnDrag uses the result for edge scrolling.
            Vector2 local = gameObject.transform.InverseTransformPoint(inPosition);
            local.x = local.x + (cellSize*6);
            return TapCell(local);
        }
        
        /// <summary>
        /// ビューの移動位置を元にセルするように変換
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public Vector2Int TapCell(Vector2 point)
        {
            // Cell from a position in isSelf space by truncating division: (130, -20) gives (2,
            // 0), because the int cast rounds toward zero; callers needing floor behaviour adjust
            // negatives themselves.
            Vector2Int changePoint = new Vector2Int();
            changePoint.x = (int)(point.x / cellSize);
            changePoint.y = (int)(point.y / cellSize);
            return changePoint;
        }

        /// <summary>
        /// ビューの移動位置を元にセルするように変換
        /// </summary>
        /// <param name="inPosition"></param>
        /// <returns></returns>
        private Vector2 TapToCanvasVector(Vector2 inPosition)
        {
            // InverseTransformPoint maps the pointer position into isSelf's local space, so the
            // result already includes the current pan.
            Vector3 local = isSelf.transform.InverseTransformPoint(inPosition);
            return local;
        }

        /// <summary>
        /// キャンバスサイズをセルサイズに変換
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private Item ChkToCell(Vector2Int point)
        {
            Debug.Log(point);
            Item endData = null;

            // Rows outside 0 to 12 or beyond the built rows, and columns without a cell, give
            // null.
            if (point.y < 13 && point.y >= 0 && point.y < isCells.Count && isCells[point.y].ContainsKey(point.x))
            {
                List<Item> items = isCells[point.y][point.x].isImageItems;
                Item maxOder = null;
                int tempMaxOder = 0;
                // Picks the item with the largest sorting order over all its canvases; the first
                // item is the fallback when every order is 0, and on a tie the earlier item wins.
                // Example: a table at 1200 and an ornament on it at 1280 share the cell, so the
                // ornament is returned.
                for (int i = 0; i < items.Count; i++)
                {
                    if (maxOder == null)
                    {
                        maxOder = items[i];
                    }
                    for (int j = 0; j < items[i].isCanvas.Count; j++)
                    {
                        // Orders are recomputed from the stored row data, so the result does not
                        // depend on whether override sorting is on at the moment.
                        int setOder = GetSortingOrder(items[i].isCanvas[j].isPtitionY, items[i].isCanvas[j].isSortOder,items[i].isCanvas[j].isPtitionChildY);
                        Debug.Log("tempOder:"+items[i].isRectTransform.name+":" + setOder + ":" + items[i].isCanvas[j].isSortOder);
                        if (tempMaxOder < setOder)
                        {
                            tempMaxOder = setOder;
                            maxOder = items[i];
                        }
                    }
                }
                endData = maxOder;
            }

            return endData;
        }

        /// <summary>
        /// ビューの移動をするか
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool ChkToView(Vector2 point)
        {
            // True when point, in isSelf space, lies inside the held item's grid rect, edges
            // included, taken as anchoredPosition to anchoredPosition + sizeDelta; false when
            // nothing is held.
            bool ret = false;

            if (isInteriorMoveController.isGrid != null)
            {
                Vector2 stPoint = isInteriorMoveController.isGrid.anchoredPosition;
                Vector2 enPoint = new Vector2(stPoint.x + isInteriorMoveController.isGrid.sizeDelta.x, stPoint.y + isInteriorMoveController.isGrid.sizeDelta.y);
                if ((stPoint.y <= point.y) &&
                    (stPoint.x <= point.x) &&
                    (enPoint.y >= point.y) &&
                    (enPoint.x >= point.x))
                {
                    ret = true;
                }
            }


            return ret;
        }

        /// <summary>
        /// ビューの移動位置を元にセルするように変換
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private ViewDirection GetTapToView(Vector2 point)
        {
            //上下左右の判定
            ViewDirection viewDirection = ViewDirection.Non;
            // Up and Down are tested before Right and Left, so a pointer beyond a corner counts as
            // vertical; a point inside the rect, or no held item, gives Non.
            if (isInteriorMoveController.isGrid != null)
            {
                Vector2 stPoint = isInteriorMoveController.isGrid.anchoredPosition;
                Vector2 enPoint = new Vector2(stPoint.x + isInteriorMoveController.isGrid.sizeDelta.x, stPoint.y + isInteriorMoveController.isGrid.sizeDelta.y);
                if (enPoint.y < point.y)
                {
                    viewDirection = ViewDirection.Up;
                }else if (stPoint.y > point.y)
                {
                    viewDirection = ViewDirection.Down;
                }
                else if (enPoint.x < point.x)
                {
                    viewDirection = ViewDirection.Right;
                }
                else if (stPoint.x > point.x)
                {
                    viewDirection = ViewDirection.Left;
                }
            }
            return viewDirection;
        }

        /// <summary>
        /// ビューの移動方向
        /// </summary>
        public enum ViewDirection
        {
            Non,
            Up,
            Down,
            Left,
            Right,
        }

        /// <summary>
        /// 回転
        /// </summary>
        public void RotationFurniture()
        {
            // Rotation applies only in EditItem with a held item and while
            // isInteriorMoveController.Child() is false.
            if (isStatus == Edit.EditItem && isInteriorMoveController.isGrid != null && !isInteriorMoveController.Child())
            {
                // Enabled directions are collected in the fixed order Front, Left, Back, Right;
                // rotation steps to the next entry of this list.
                List<InteriorFormat.Direction> directionSetter = new List<InteriorFormat.Direction>();
                InteriorFormat setData = isInteriorMoveController.isItem.isDataFormat;
                if (setData.DirectionEnable(InteriorFormat.Direction.Front))
                {
                    directionSetter.Add( InteriorFormat.Direction.Front);
                }
                if (setData.DirectionEnable(InteriorFormat.Direction.Left))
                {
                    directionSetter.Add(InteriorFormat.Direction.Left);
                }
                if (setData.DirectionEnable(InteriorFormat.Direction.Back))
                {
                    directionSetter.Add(InteriorFormat.Direction.Back);
                }
                if (setData.DirectionEnable(InteriorFormat.Direction.Right))
                {
                    directionSetter.Add(InteriorFormat.Direction.Right);
                }

                // Finds the current direction and advances one place, wrapping to the start.
                // Example: with Front, Left and Right enabled, Left moves to Right; from Right cnt
                // reaches 3, not below the count, so it wraps to 0 and Front.
                int cnt = 0;
                for (cnt = 0; cnt < directionSetter.Count;cnt++)
                {
                    if(directionSetter[cnt] == isInteriorMoveController.isItem.isDirection)
                    {
                        cnt++;
                        if(cnt < directionSetter.Count)
                        {
                            break;
                        }
                        cnt = 0;
                        break;
                    }
                }

                // The footprint after rotation is used to keep the item inside its limits before
                // it is turned.
                Vector2Int after = setData.GetHitSize(directionSetter[cnt]);
                int setLimit = UpLimitPoint(setData);
                Vector2Int cellPos = TapCell(isInteriorMoveController.isGrid.anchoredPosition);
                // Only downward and leftward shifts apply; positive values are clamped to 0.
                // Example: Furniture limit 6, rotated height 3 at row 5 gives 6 - (2 + 5) = -1, so
                // the item drops to row 4; on the right, GetBaseSizeXExpPoint 12 with x 10 and
                // width 3 gives -1, column 9.
                int moveYSet =setLimit- ((after.y - 1) + cellPos.y);
                if(moveYSet>0)
                {
                    moveYSet = 0;
                }
                // The same for the right edge of the expanded map.
                int moveXSet = isMapData.GetBaseSizeXExpPoint() - (cellPos.x + after.x);
                if (moveXSet > 0)
                {
                    moveXSet = 0;
                }
                // Move runs before Rotation, and the OK or NG check below uses the shifted anchor.
                isInteriorMoveController.Move(cellPos.y + moveYSet, cellPos.x + moveXSet);
                isInteriorMoveController.Rotation(directionSetter[cnt]);

                if (ChkHitAreaCell(cellPos.y + moveYSet, cellPos.x + moveXSet, isInteriorMoveController.isItem))
                {
                    isInteriorMoveController.SetStatus(InteriorMoveController.Status.OK);
                }
                else
                {
                    isInteriorMoveController.SetStatus(InteriorMoveController.Status.NG);
                }
            }
        }

        /// <summary>
        /// 回転チェック
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool ChkRotationFurniture(InteriorFormat data)
        {
            // True when any of Back, Left or Right is enabled for data, so Front alone cannot
            // rotate; while an item is held, a held item with children always gives false.
            bool rotationCheck = false;
            if (isInteriorMoveController.isGrid != null)
            {
                if (isInteriorMoveController.isItem.isChilds.Count == 0)
                {
                    if (data.DirectionEnable(InteriorFormat.Direction.Back))
                    {
                        rotationCheck = true;
                    }
                    if (data.DirectionEnable(InteriorFormat.Direction.Left))
                    {
                        rotationCheck = true;
                    }
                    if (data.DirectionEnable(InteriorFormat.Direction.Right))
                    {
                        rotationCheck = true;
                    }
                }
            }
            else
            {
                if (data.DirectionEnable(InteriorFormat.Direction.Back))
                {
                    rotationCheck = true;
                }
                if (data.DirectionEnable(InteriorFormat.Direction.Left))
                {
                    rotationCheck = true;
                }
                if (data.DirectionEnable(InteriorFormat.Direction.Right))
                {
                    rotationCheck = true;
                }
            }
            return rotationCheck;
        }

        /// <summary>
        /// セル配置
        /// </summary>
        public List<Dictionary<int, Cell>> isCells = new List<Dictionary<int, Cell>>();
        private List<Cell> isNews = new List<Cell>();
        private List<Cell> isDels = new List<Cell>();

        /// <summary>
        /// 前Oder
        /// </summary>
        private List<CanvasItem> isCanvas = new List<CanvasItem>();

        /// <summary>
        /// ステータス
        /// </summary>
        public enum Edit
        {
            /// <summary>
            /// EditItem means an item is held by the move controller; OnPointerClick and OnDrag
            /// have no case for Non and EditLock, and OnPointerClick none for Base.
            /// </summary>
            Non,
            Base,
            Edit,
            EditItem,
            EditLock,
            View,
        }
        /// <summary>
        /// Starts in Base, which pans on drag and ignores clicks; SetView and SetUpView change it,
        /// and pickup and placement switch it between Edit and EditItem.
        /// </summary>
        private Edit isStatus = Edit.Base;

        /// <summary>
        /// Keeps a created Canvas together with the inputs of GetSortingOrder, so SetUpView and
        /// ChkToCell can recompute its order later.
        /// </summary>
        public class CanvasItem
        {
            public SortOder isSortOder;
            public Canvas isCanvas;
            /// <summary>
            /// isPtitionY is the row used for ordering, the item's top hit row or, for a child, its
            /// parent's; isPtitionChildY is the child's own row.
            /// </summary>
            public int isPtitionY;
            public int isPtitionChildY;
        }

        /// <summary>
        /// インターオブ情報
        /// </summary>
        public class Item
        {
            /// <summary>
            /// One placed or held interior; isPoint is the anchor cell and isRectTransform stays
            /// null on copies until SetInterior creates the object.
            /// </summary>
            public RectTransform isRectTransform;
            public string interiorId;
            public InteriorFormat isDataFormat;
            /// <summary>
            /// isSize is the image footprint used for drawing and isImageItems; isHitSize is the
            /// collision footprint used for isItems and hit flags; both follow isDirection.
            /// </summary>
            public Vector2Int isSize { get { return isDataFormat.GetImage(isDirection); } }
            public Vector2Int isHitSize { get { return isDataFormat.GetHitSize(isDirection); } }
            public Vector2Int isPoint;
            public InteriorFormat.Direction isDirection;
            public List<CanvasItem> isCanvas = new List<CanvasItem>();
            public InteriorFormat.HitLevel isHitLevel;
            public Item isParent;
            public List<Item> isChilds = new List<Item>();
            /// <summary>
            /// One flag per image cell of this item, indexed [row, column] from the anchor, marking
            /// where child ornaments already sit.
            /// </summary>
            public bool[,] isUeds;


            public Item()
            {
            }

            /// <summary>
            /// Copy used for backups and for handing an item to the move controller.
            /// </summary>
            public Item(Item source)
            {
                // The copy owns no scene objects or canvases, so destroying the source's objects
                // leaves the copy usable.
                isRectTransform = null;
                interiorId = source.interiorId;
                isDataFormat = source.isDataFormat;
                isPoint = source.isPoint;
                isDirection = source.isDirection;
                isHitLevel = source.isHitLevel;
                isCanvas = new List<CanvasItem>();
                // isParent is shared, not copied, so a copied child still points at the live
                // parent.
                isParent = source.isParent;
                isChilds = new List<Item>();
                // Children are copied one level deep and re-parented to the copy; their
                // RectTransform, isUeds and own children are not copied.
                for (int i = 0; i < source.isChilds.Count; i++)
                {
                    Item item = new Item();
                    item.interiorId = source.isChilds[i].interiorId;
                    item.isDataFormat = source.isChilds[i].isDataFormat;
                    item.isPoint = source.isChilds[i].isPoint;
                    item.isDirection = source.isChilds[i].isDirection;
                    item.isHitLevel = source.isChilds[i].isHitLevel;
                    item.isCanvas = new List<CanvasItem>();
                    item.isParent = this;
                    isChilds.Add(item);
                }
                // The isUeds array is assigned by reference, so source and copy mark children in
                // the same array until one gets a new array, as SetFurniture does.
                isUeds = source.isUeds;
            }
        }
        /// <summary>
        /// セル
        /// </summary>
        public class Cell
        {
            /// <summary>
            /// isItems lists items whose hit footprint covers this cell and drives the hit flags;
            /// isImageItems lists items, children included, whose image covers it and is used to
            /// find what was tapped and where pedestals are.
            /// </summary>
            public List<Item> isItems = new List<Item>();
            /// <summary>
            /// Flags per hit level, rebuilt by HitFlagReset; ChkHitAreaCell refuses a cell whose
            /// flag for the item's level is true.
            /// </summary>
            public Dictionary<InteriorFormat.HitLevel, bool> isHits = new Dictionary<InteriorFormat.HitLevel, bool>();
            public List<Item> isImageItems = new List<Item>();

            /// <summary>
            /// Rebuilds every flag from isItems, so it must run after each change to isItems.
            /// </summary>
            public void HitFlagReset()
            {
                // All five levels are added back, so a lookup by any of them finds a key.
                isHits.Clear();
                isHits.Add(InteriorFormat.HitLevel.Non, false);
                isHits.Add(InteriorFormat.HitLevel.FloorUp, false);
                isHits.Add(InteriorFormat.HitLevel.FurnitureFloor, false);
                isHits.Add(InteriorFormat.HitLevel.FurnitureWall, false);
                isHits.Add(InteriorFormat.HitLevel.FurnitureUp, false);
                // Formats are looked up by id, and an id unknown to InteriorManager sets no flag.
                for (int i = 0; i < isItems.Count; i++)
                {
                    Item item = isItems[i];
                    InteriorFormat dataFormat = InteriorManager.Instance.FindForItemID(item.interiorId);
                    if (dataFormat != null)
                    {
                        InteriorFormat.HitLevel level = InteriorFormat.GetHitLevel(dataFormat.classification);

                        // A FurnitureUp item without a parent counts as FurnitureFloor, so it
                        // blocks floor-level items in that cell.
                        if (level == InteriorFormat.HitLevel.FurnitureUp
                            && isItems[i].isParent == null)
                        {
                            level = InteriorFormat.HitLevel.FurnitureFloor;
                        }

                        isHits[level] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Drawing layers within a row; GetSortingOrder turns each into canvas sorting orders.
        /// </summary>
        public enum SortOder
        {
            Non,
            FloorUp,
            Furniture,
            Chear,
            FurnitureSide,
            FurnitureUp,
        }

        /// <summary>
        /// ソート
        /// </summary>
        /// <param name="positionY"></param>
        /// <returns></returns>
        public int GetSortingOrder(int positionY,SortOder inSourtOrder,int positionChildY = 0)
        {
            // Lower rows get larger orders, so items nearer row 0 draw in front. Example for row
            // 2: FloorUp 12, Furniture 1200, Chear 1250, FurnitureSide 1260, FurnitureUp 1270 +
            // (13 - childRow), so a child at row 3 gets 1280; Non gives 0.
            int ret = 0;
            switch (inSourtOrder)
            {
                case SortOder.Non: ret = 0; break;
                // FloorUp stays between 1 and 14 for rows 0 to 12, below every furniture order.
                case SortOder.FloorUp: ret = 1 + ((13 - positionY)); break;
                case SortOder.Furniture: ret = 100 + ((13 - positionY) * 100); break;
                case SortOder.Chear: ret = 100 + ((13 - positionY) * 100)+50; break;
                case SortOder.FurnitureSide: ret = 100 + ((13 - positionY) * 100) + 60; break;
                case SortOder.FurnitureUp: ret = 100 + ((13 - positionY) * 100) + 70 + (13 - positionChildY); break;
                default: ret = 0; break;
            }

            return ret;
        }

        /// <summary>
        /// 全インテリア回収
        /// </summary>
        /// <returns></returns>
        public List<Project.Common.Item> ChkClearInterior()
        {
            // Counts every placed item once, plus its children, grouped by numeric id, without
            // changing the view.
            List<Project.Common.Item> ret = new List<Project.Common.Item>();
            List<Item> hitItems = new List<Item>();
            for (int i = 0; i < isCells.Count; i++)
            {
                for (int j = 0; j < isCells[i].Count; j++)
                {
                    // The column key here is j - 3 * isExpCunt, and an item is counted only at its
                    // anchor cell, so items spanning several cells are not counted twice.
                    for (int k = 0; k < isCells[i][j - (3 * isMapData.isExpCunt)].isItems.Count; k++)
                    {
                        Item temp = isCells[i][j - (3 * isMapData.isExpCunt)].isItems[k];
                        if (temp.isPoint.y == i && temp.isPoint.x == (j - (3 * isMapData.isExpCunt)))
                        {
                            hitItems.Add(temp);
                            if (temp.isChilds.Count != 0)
                            {
                                hitItems.AddRange(temp.isChilds);
                            }
                        }
                    }
                }
            }
            // Ids are merged by comparing the stored numeric id, as text, with the interior id;
            // ids that do not parse as int are left out.
            for (int i = 0; i < hitItems.Count; i++)
            {
                bool find = false;
                int setPoint = 0;
                for (setPoint = 0; setPoint < ret.Count; setPoint++)
                {
                    if (ret[setPoint].itemId.ToString().Equals(hitItems[i].interiorId))
                    {
                        find = true;
                        break;
                    }
                }
                if (find)
                {
                    ret[setPoint].num = ret[setPoint].num + 1;
                }
                else
                {
                    Project.Common.Item addItem = new Project.Common.Item();
                    if (int.TryParse(hitItems[i].interiorId, out addItem.itemId))
                    {
                        addItem.num = 1;
                        ret.Add(addItem);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// インテリア操作変換
        /// </summary>
        /// <returns></returns>
        public List<Project.Common.Item> ChkClearInteriorMoveController()
        {
            // Counts the held item and its children only, merged by id; ids that do not parse are
            // skipped.
            List<Project.Common.Item> ret = new List<Project.Common.Item>();
            Project.Common.Item addItem = new Project.Common.Item();
            if (int.TryParse(isInteriorMoveController.isItem.interiorId, out addItem.itemId))
            {
                addItem.num = 1;
                ret.Add(addItem);
            }

            for (int i = 0; i < isInteriorMoveController.isItem.isChilds.Count; i++)
            {
                int setID = 0;
                if (int.TryParse(isInteriorMoveController.isItem.isChilds[i].interiorId, out setID))
                {
                    bool find = false;
                    int setPoint = 0;
                    for (setPoint = 0; setPoint < ret.Count; setPoint++)
                    {
                        if (ret[setPoint].itemId == setID)
                        {
                            find = true;
                            break;
                        }
                    }
                    if (find)
                    {
                        ret[setPoint].num = ret[setPoint].num + 1;
                    }
                    else
                    {
                        Project.Common.Item addChildItem = new Project.Common.Item();
                        addChildItem.itemId = setID;
                        addChildItem.num = 1;
                        ret.Add(addChildItem);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// 全インテリアクリア
        /// </summary>
        public List<Project.Common.Item> ClearInterior()
        {
            // Removes every placed item from the view and the cells and returns how many of each
            // id were removed, children included.
            List<Project.Common.Item> chkList = new List<Project.Common.Item>();
            List<Item> chkHitList = new List<Item>();
            for (int i = 0; i < isCells.Count; i++)
            {
                for (int j = 0; j < isCells[i].Count; j++)
                {
                    for (int k = 0; k < isCells[i][j + isMapData.GetBaseSizeXStartExp()].isItems.Count; k++)
                    {
                        Item temp = isCells[i][j + isMapData.GetBaseSizeXStartExp()].isItems[k];
                        // Only the anchor entry of an item with a live object is destroyed, so a
                        // multi-cell item is handled once.
                        if (i == temp.isPoint.y && (j + isMapData.GetBaseSizeXStartExp()) == temp.isPoint.x &&
                                    (isCells[i][j + isMapData.GetBaseSizeXStartExp()].isItems[k].isRectTransform) != null)
                        {
                            // Destroy is deferred to the end of the frame, so the loop below can
                            // still walk the object's direct children and destroy their Sprite
                            // objects.
                            GameObject.Destroy(isCells[i][j + isMapData.GetBaseSizeXStartExp()].isItems[k].isRectTransform.gameObject);
                            foreach (Transform child in isCells[i][j + isMapData.GetBaseSizeXStartExp()].isItems[k].isRectTransform.gameObject.transform)
                            {
                                Image img = child.GetComponent<Image>();
                                if (img != null)
                                {
                                    Destroy(img.sprite);
                                    img.sprite = null;
                                }
                            }
                            isCells[i][j + isMapData.GetBaseSizeXStartExp()].isItems[k].isRectTransform = null;
                            chkHitList.Add(temp);
                            if (temp.isChilds.Count!=0)
                            {
                                chkHitList.AddRange(temp.isChilds);
                            }
                        }
                    }
                    // Every cell is emptied and its flags reset, whether or not an anchor was
                    // found there.
                    isCells[i][j + isMapData.GetBaseSizeXStartExp()].isItems.Clear();
                    isCells[i][j + isMapData.GetBaseSizeXStartExp()].HitFlagReset();
                    isCells[i][j + isMapData.GetBaseSizeXStartExp()].isImageItems.Clear();
                }
            }
            // All canvas records go, including the grid's from SetGrid, so SetUpView no longer
            // changes the grid canvas afterwards.
            isCanvas.Clear();

            // Merged by id the same way as in ChkClearInterior.
            for (int i = 0; i < chkHitList.Count; i++)
            {
                bool find = false;
                int setPoint = 0;
                for (setPoint = 0; setPoint < chkList.Count; setPoint++)
                {
                    if (chkList[setPoint].itemId.ToString().Equals(chkHitList[i].interiorId))
                    {
                        find = true;
                        break;
                    }
                }
                if (find)
                {
                    chkList[setPoint].num = chkList[setPoint].num + 1;
                }
                else
                {
                    Project.Common.Item addItem = new Project.Common.Item();
                    if (int.TryParse(chkHitList[i].interiorId, out addItem.itemId))
                    {
                        addItem.num = 1;
                        chkList.Add(addItem);
                    }
                }
            }

            return chkList;
        }

        /// <summary>
        /// インテリアクリア
        /// </summary>
        public void ClearInterior(Item item)
        {
            // Removes one item from the cells under its image footprint and destroys its object,
            // then clears its children or detaches it from its parent.
            Debug.Log("ClearInterior:"+item.interiorId);
            Vector2Int point = item.isPoint;
            Vector2Int size = item.isSize;
            for (int i = point.y; i < (point.y + size.y); i++)
            {
                for (int j = point.x; j < (point.x + size.x); j++)
                {
                    for (int k = 0; k < isCells[i][j].isItems.Count; k++)
                    {
                        Item temp1 = isCells[i][j].isItems[k];
                        // Entries match by id, anchor and parent rather than by reference, so
                        // passing a copy still destroys the live object.
                        if (temp1.interiorId == item.interiorId &&
                            temp1.isPoint.x == item.isPoint.x && temp1.isPoint.y == item.isPoint.y && temp1.isParent == item.isParent)
                        {
                            // The item's canvas records leave the shared isCanvas list; clearing
                            // item.isCanvas makes matches in later cells a no-op here.
                            for (int l = 0; l < item.isCanvas.Count; l++)
                            {
                                isCanvas.Remove(item.isCanvas[l]);
                            }
                            item.isCanvas.Clear();
                            if ((isCells[i][j].isItems[k].isRectTransform) != null)
                            {
                                GameObject.Destroy(isCells[i][j].isItems[k].isRectTransform.gameObject);
                                foreach (Transform child in isCells[i][j].isItems[k].isRectTransform.gameObject.transform)
                                {
                                    Image img = child.GetComponent<Image>();
                                    if (img != null)
                                    {
                                        Destroy(img.sprite);
                                        img.sprite = null;
                                    }
                                }
                                isCells[i][j].isItems[k].isRectTransform = null;
                            }
                        }
                    }
                    // List.Remove compares references because Item does not override Equals, so
                    // the cell entry goes only when item is the stored instance.
                    isCells[i][j].isItems.Remove(item);
                    isCells[i][j].HitFlagReset();

                    // The same removal repeated for the image list, which also holds child
                    // ornaments.
                    for (int k = 0; k < isCells[i][j].isImageItems.Count; k++)
                    {
                        Item temp1 = isCells[i][j].isImageItems[k];
                        if (temp1.interiorId == item.interiorId &&
                            temp1.isPoint.x == item.isPoint.x && temp1.isPoint.y == item.isPoint.y && temp1.isParent == item.isParent)
                        {
                            for (int l = 0; l < item.isCanvas.Count; l++)
                            {
                                isCanvas.Remove(item.isCanvas[l]);
                            }
                            item.isCanvas.Clear();
                            if ((isCells[i][j].isImageItems[k].isRectTransform) != null)
                            {
                                GameObject.Destroy(isCells[i][j].isImageItems[k].isRectTransform.gameObject);
                                foreach (Transform child in isCells[i][j].isImageItems[k].isRectTransform.gameObject.transform)
                                {
                                    Image img = child.GetComponent<Image>();
                                    if (img != null)
                                    {
                                        Destroy(img.sprite);
                                        img.sprite = null;
                                    }
                                }
                                isCells[i][j].isImageItems[k].isRectTransform = null;
                            }
                        }
                    }
                    isCells[i][j].isImageItems.Remove(item);
                }
            }

            // A parent clears each child through this same method and stops there; the list is
            // copied because each child's clearing removes it from item.isChilds.
            if (item.isChilds.Count != 0)
            {
                List<Item> chkHitList = new List<Item>(item.isChilds);
                for (int i = 0; i < chkHitList.Count; i++)
                {
                    ClearInterior(chkHitList[i]);
                }
                return;
            }

            // A child is detached from its parent: the entry matching by id and anchor leaves the
            // parent's isChilds, and DelParentInChild frees its cells in the parent's isUeds.
            if (item.isParent != null)
            {
                Item chkItem = null;
                for(int i=0;i< item.isParent.isChilds.Count;i++)
                {
                    if (string.Compare(item.isParent.isChilds[i].interiorId, item.interiorId) == 0 && item.isPoint == item.isParent.isChilds[i].isPoint)
                    {
                        chkItem = item.isParent.isChilds[i];
                        break;
                    }
                }
                if (chkItem != null)
                {
                    item.isParent.isChilds.Remove(chkItem);
                    DelParentInChild(item.isParent, item);
                }
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void InitCells()
        {
            // 13cell
            for (int i = 0; i < 13; i++)
            {
                // Builds the 13 rows with one Cell per column from GetBaseSizeXStartExp to
                // GetBaseSizeXExpPoint - 1; must run before any placement, since every placement
                // indexes these keys directly.
                Dictionary<int, Cell> cells = new Dictionary<int, Cell>();
                isCells.Add(cells);
                // 拡張
                for (int j = isMapData.GetBaseSizeXStartExp(); j < isMapData.GetBaseSizeXExpPoint(); j++)
                {
                    Cell cell = new Cell();
                    cell.HitFlagReset();
                    cells.Add(j, cell);
                }
            }
        }

        /// <summary>
        /// マップを配置情報から作成
        /// </summary>
        /// <param name="isClear"></param>
        public void SetCellsToMaps(bool isClear = false)
        {
            // Floor before wall, because SetWall places the wall right after the floor in sibling
            // order.
            SetFloor(isMapData.isFloor);
            SetWall(isMapData.isWall);
            foreach (string key in isMapData.isArrangements.Keys)
            {
                MapData.InteriorCell cell = isMapData.isArrangements[key];
                for (int i = 0; i < cell.isArrangements.Count; i++)
                {
                    MapData.InteriorCell.Arrangement add = cell.isArrangements[i];
                    // Only root arrangements are placed here; their children are attached through
                    // MapDataToItemData and SetInterior.
                    if (add.isParent == null)
                    {
                        SetInterior(MapDataToItemData(add));
                    }
                }
            }

            // Sibling order is rebuilt once, after all items are placed.
            SortItem();
            // Init passes true so asset bundles are released after the first build.
            if (isClear)
            {
                StartCoroutine(CoClearAssetBundle());
            }
        }

        /// <summary>
        /// 少し待ってアセットバンドル消去
        /// </summary>
        /// <returns></returns>
        private IEnumerator CoClearAssetBundle()
        {
            // The flag drops calls made while a run is pending, so the clean-up runs at most once
            // per 0.05-second window.
            if (!boolCoClearAssetBundle)
            {
                boolCoClearAssetBundle = true;
                yield return new WaitForSeconds(0.05f);
                // Unloads unused asset bundles, then unused assets, then forces a garbage
                // collection.
                AssetBundleManager.Instance.ClearAssetBundle(false);
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                boolCoClearAssetBundle = false;
            }
        }

        /// <summary>
        /// 配置情報をインテリア情報に変換
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        private Item MapDataToItemData(MapData.InteriorCell.Arrangement arr)
        {
            // Returns null when InteriorManager does not know the id.
            Item ret = null;

            InteriorFormat setData = InteriorManager.Instance.FindForItemID(arr.isId);
            if (setData != null)
            {
                ret = new Item();
                ret.interiorId = arr.isId;
                ret.isDirection = arr.isDirection;
                ret.isPoint = arr.isPoints;
                ret.isParent = null;
                ret.isDataFormat = setData;
                ret.isHitLevel = InteriorFormat.GetHitLevel(ret.isDataFormat.classification);

                // isUeds starts empty at the image size; SetInterior fills it through
                // AddParentInChild for each child that fits.
                ret.isUeds = new bool[ret.isSize.y, ret.isSize.x];
                // Children with an unknown id, or that are not ornaments, are not attached;
                // attached ones take the FurnitureUp hit level and point back to ret.
                for (int i = 0; i < arr.isChilds.Count; i++)
                {
                    Item child = new Item();
                    InteriorFormat setChildData = InteriorManager.Instance.FindForItemID(arr.isChilds[i].isId);
                    if (setChildData != null)
                    {
                        child.interiorId = arr.isChilds[i].isId;
                        child.isDirection = arr.isChilds[i].isDirection;
                        child.isPoint = arr.isChilds[i].isPoints;
                        child.isDataFormat = setChildData;
                        if (child.isDataFormat.isOrnament == 1)
                        {
                            child.isHitLevel = InteriorFormat.HitLevel.FurnitureUp;
                            for (int setUp = 0; setUp < child.isSize.x; setUp++)
                            {
                                ret.isUeds[0, setUp] = true;
                            }
                            child.isParent = ret;
                            ret.isChilds.Add(child);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// TEMP:
        /// </summary>
        /// <param name="inHaveItems"></param>
        /// <returns></returns>
        public ItemLists SetCellsToMapsTemp(List<Project.Common.Item> inHaveItems)
        {
            // Reconciles the temporary map with inHaveItems, rebuilds the view from it and reports
            // what is used; isUsed becomes true whenever the temporary data had to be changed.
            ItemLists temp = new ItemLists();
            // 床
            if (!isMapDataTemp.isFloor.Equals(isFloor.name))
            {
                // A different floor is kept only if its id appears in inHaveItems with a non-zero
                // count, and is then listed as used with the current floor listed as unused;
                // otherwise the temporary map falls back to the current floor.
                if (ChkHaveLists(isMapDataTemp.isFloor, inHaveItems))
                {
                    Project.Common.Item addUsed = new Project.Common.Item();
                    addUsed.num = 1;
                    int.TryParse(isMapDataTemp.isFloor, out addUsed.itemId);
                    temp.isUseds.Add(addUsed);
                    Project.Common.Item addItem = new Project.Common.Item();
                    addItem.num = 1;
                    int.TryParse(isFloor.name, out addItem.itemId);
                    temp.isUnuseds.Add(addItem);
                }
                else
                {
                    isMapDataTemp.isFloor = isFloor.name;
                    temp.isUsed = true;
                }
            }

            // 壁
            if (!isMapDataTemp.isWall.Equals(isWall.name))
            {
                // Same rule for the wall.
                if (ChkHaveLists(isMapDataTemp.isWall, inHaveItems))
                {
                    Project.Common.Item addUsed = new Project.Common.Item();
                    addUsed.num = 1;
                    int.TryParse(isMapDataTemp.isWall, out addUsed.itemId);
                    temp.isUseds.Add(addUsed);
                    Project.Common.Item addItem = new Project.Common.Item();
                    addItem.num = 1;
                    int.TryParse(isWall.name, out addItem.itemId);
                    temp.isUnuseds.Add(addItem);
                }
                else
                {
                    isMapDataTemp.isWall = isWall.name;
                    temp.isUsed = true;
                }
            }

            // 発注数チェック
            foreach (string key in isMapDataTemp.isArrangements.Keys)
            {
                // Keys are item ids; each arrangement list is cut to the count in inHaveItems by
                // dropping entries from the front. Example: 5 arrangements and a count of 3 remove
                // the first 2 and record 3 as used; ids missing from inHaveItems lose all
                // arrangements.
                MapData.InteriorCell cell = isMapDataTemp.isArrangements[key];
                int setID = 0;
                int.TryParse(key, out setID);
                bool find1 = false;
                for (int j = 0; j < inHaveItems.Count; j++)
                {
                    if (setID == inHaveItems[j].itemId)
                    {
                        if (cell.isArrangements.Count > inHaveItems[j].num)
                        {
                            int over = cell.isArrangements.Count - inHaveItems[j].num;
                            cell.isArrangements.RemoveRange(0, over);
                            temp.isUsed = true;
                        }
                        Project.Common.Item addUsed = new Project.Common.Item();
                        addUsed.num = cell.isArrangements.Count;
                        addUsed.itemId = setID;
                        temp.isUseds.Add(addUsed);
                        find1 = true;
                        break;
                    }
                }
                if (!find1)
                {
                    cell.isArrangements.Clear();
                    temp.isUsed = true;
                }

            }

            // 親子関係チェック
            foreach (string key in isMapDataTemp.isArrangements.Keys)
            {
                // Second pass: a child arrangement whose parent id has arrangements, but none at
                // the parent point recorded on the child, is dropped, and its id's used count
                // falls by the number removed.
                MapData.InteriorCell cell = isMapDataTemp.isArrangements[key];
                List<MapData.InteriorCell.Arrangement> chks = new List<MapData.InteriorCell.Arrangement>();
                for (int i = 0; i < cell.isArrangements.Count; i++)
                {
                    if (cell.isArrangements[i].isParent != null && isMapDataTemp.isArrangements.ContainsKey(cell.isArrangements[i].isParent.isId))
                    {
                        MapData.InteriorCell parent = isMapDataTemp.isArrangements[cell.isArrangements[i].isParent.isId];
                        bool parentHit = false;
                        foreach (MapData.InteriorCell.Arrangement check in parent.isArrangements)
                        {
                            if (cell.isArrangements[i].isParent.isPoints == check.isPoints)
                            {
                                parentHit = true;
                            }
                        }

                        if (!parentHit)
                        {
                            chks.Add(cell.isArrangements[i]);
                        }
                    }
                }

                for (int i = 0; i < chks.Count; i++)
                {
                    cell.isArrangements.Remove(chks[i]);
                }

                if (chks.Count != 0)
                {
                    int setID = 0;
                    int.TryParse(key, out setID);
                    // 家具のみOrder
                    for (int i = 0; i < temp.isUseds.Count; i++)
                    {
                        if (temp.isUseds[i].itemId == setID )
                        {
                            // A used count of 0 is left alone; any other count is reduced.
                            if (temp.isUseds[i].num != 0)
                            {
                                temp.isUseds[i].num -= chks.Count;
                            }
                        }
                    }
                }
            }

            // Floor then wall, for the same sibling-order reason as in SetCellsToMaps.
            SetFloor(isMapDataTemp.isFloor);
            SetWall(isMapDataTemp.isWall);
            foreach (string key in isMapDataTemp.isArrangements.Keys)
            {
                MapData.InteriorCell cell = isMapDataTemp.isArrangements[key];
                for (int i = 0; i < cell.isArrangements.Count; i++)
                {
                    MapData.InteriorCell.Arrangement add = cell.isArrangements[i];
                    if (add.isParent == null)
                    {
                        // 親子関係チェック
                        List<MapData.InteriorCell.Arrangement> chks = new List<MapData.InteriorCell.Arrangement>();
                        // A root keeps a child only if the child's id still has an arrangement
                        // with the same point and the same parent point, so children removed above
                        // are left off their root.
                        for (int j = 0; j < add.isChilds.Count; j++)
                        {
                            MapData.InteriorCell.Arrangement check = add.isChilds[j];
                            bool find = false;
                            foreach (string key2 in isMapDataTemp.isArrangements.Keys)
                            {
                                if (key2.Equals(check.isId))
                                {
                                    MapData.InteriorCell child = isMapDataTemp.isArrangements[key2];
                                    for (int k = 0; k < child.isArrangements.Count; k++)
                                    {
                                        MapData.InteriorCell.Arrangement arrangement = child.isArrangements[k];
                                        if (arrangement.isId.Equals(check.isId) && arrangement.isParent != null &&
                                            arrangement.isParent.isPoints == check.isParent.isPoints && arrangement.isPoints == check.isPoints)
                                        {
                                            find = true;
                                        }
                                    }
                                }
                            }

                            if (!find)
                            {
                                chks.Add(check);
                            }

                        }
                        for (int j = 0; j < chks.Count; j++)
                        {
                            add.isChilds.Remove(chks[j]);
                        }

                        SetInterior(MapDataToItemData(add));
                    }
                }
            }

            // Sorting and asset clean-up as in SetCellsToMaps.
            SortItem();
            StartCoroutine(CoClearAssetBundle());
            return temp;
        }

        /// <summary>
        /// チェック
        /// </summary>
        public class ItemLists
        {
            /// <summary>
            /// isUsed reports that the temporary map was adjusted; isUseds holds ids and counts in
            /// use, isUnuseds the ids replaced by a floor or wall change.
            /// </summary>
            public bool isUsed;
            public List<Project.Common.Item> isUseds = new List<Project.Common.Item>();
            public List<Project.Common.Item> isUnuseds = new List<Project.Common.Item>();
        }
        /// <summary>
        /// ID発注済みチェック
        /// </summary>
        /// <param name="inItems"></param>
        /// <returns></returns>
        private bool ChkHaveLists(string inItems,List<Project.Common.Item> inHaveItems )
        {
            // True only when inItems parses as an int and the first entry with that id has a
            // non-zero count.
            bool isItems = false;
            int setItems = 0;
            if (int.TryParse(inItems, out setItems))
            {
                for (int i = 0; i < inHaveItems.Count; i++)
                {
                    if (setItems == inHaveItems[i].itemId)
                    {
                        if (inHaveItems[i].num == 0)
                        {
                            break;
                        }
                        isItems = true;
                        break;
                    }
                }
            }
            return isItems;
        }

        /// <summary>
        /// ビューを保存するよう変換
        /// </summary>
        public void ViewToMaps()
        {
            // The current map data is backed up before being overwritten with the view's content.
            isMapData.Backup();

            // Floor and wall ids are read back from the object names, which SetFloor and SetWall
            // pass the interior id to when creating them.
            isMapData.isFloor = isFloor.name;
            isMapData.isWall = isWall.name;
            isMapData.isArrangements.Clear();

            for (int i = 0; i < isCells.Count; i++)
            {
                for (int j = 0; j < isCells[i].Count; j++)
                {
                    for (int k = 0; k < isCells[i][j+ isMapData.GetBaseSizeXStartExp()].isItems.Count; k++)
                    {
                        Item item = isCells[i][j + isMapData.GetBaseSizeXStartExp()].isItems[k];
                        // Each item is written once, from its anchor cell, as a root entry,
                        // followed by its children with the parent's id, anchor and direction.
                        if (item.isPoint.y == i && item.isPoint.x == (j + isMapData.GetBaseSizeXStartExp()))
                        {
                            isMapData.AddInterior(item.interiorId, item.isPoint, item.isDirection, null, new Vector2Int(), InteriorFormat.Direction.Non);
                            for (int l = 0; l < item.isChilds.Count; l++)
                            {
                                Item child = item.isChilds[l];
                                isMapData.AddInterior(child.interiorId, child.isPoint, child.isDirection, item.interiorId, item.isPoint, item.isDirection);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// TEMP:ビューを保存するよう変換
        /// </summary>
        public void ViewToMapTemps()
        {
            // Same walk as ViewToMaps but into a fresh temporary map, whose expansion count is
            // taken from PlayData before GetBaseSizeXStartExp is used for the column keys.
            isMapDataTemp = new MapData();
            isMapDataTemp.isExpCunt = PlayData.Instance.isStoreExtension;
            isMapDataTemp.isFloor = isFloor.name;
            isMapDataTemp.isWall = isWall.name;
            isMapDataTemp.isArrangements.Clear();

            for (int i = 0; i < isCells.Count; i++)
            {
                for (int j = 0; j < isCells[i].Count; j++)
                {
                    for (int k = 0; k < isCells[i][j + isMapDataTemp.GetBaseSizeXStartExp()].isItems.Count; k++)
                    {
                        Item item = isCells[i][j + isMapDataTemp.GetBaseSizeXStartExp()].isItems[k];
                        if (item.isPoint.y == i && item.isPoint.x == (j + isMapDataTemp.GetBaseSizeXStartExp()))
                        {
                            isMapDataTemp.AddInterior(item.interiorId, item.isPoint, item.isDirection, null, new Vector2Int(), InteriorFormat.Direction.Non);
                            for (int l = 0; l < item.isChilds.Count; l++)
                            {
                                Item child = item.isChilds[l];
                                isMapDataTemp.AddInterior(child.interiorId, child.isPoint, child.isDirection, item.interiorId, item.isPoint, item.isDirection);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ソート
        /// </summary>
        private void SortItem()
        {
            // Rebuilds sibling order under isSelf: floor first, wall next, then items row by row,
            // and the grid last.
            if (isFloor != null)
            {
                isFloor.SetAsFirstSibling();
            }
            if (isWall != null)
            {
                isWall.SetSiblingIndex(isFloor.GetSiblingIndex() + 1);
            }

            List<RectTransform> frontsUp = new List<RectTransform>();
            List<RectTransform> floors = new List<RectTransform>();
            List<RectTransform> fronts = new List<RectTransform>();
            // Rows run from 12 down to 0, so items nearer row 0 are listed later and become later
            // siblings, drawn over items behind them when sibling order decides.
            for (int i = isCells.Count - 1; i >=0; i--)
            {
                for (int j = 0; j < isCells[i].Count; j++)
                {
                    for (int k = 0; k < isCells[i][j+ isMapData.GetBaseSizeXStartExp()].isItems.Count; k++)
                    {
                        Item item = isCells[i][j + isMapData.GetBaseSizeXStartExp()].isItems[k];
                        // Only the anchor cell counts an item, and the Contains checks also keep a
                        // transform from being listed twice.
                        if (item.isPoint.y == i && item.isPoint.x == (j + isMapData.GetBaseSizeXStartExp()))
                        {
                            switch(item.isHitLevel)
                            {
                                case InteriorFormat.HitLevel.FurnitureWall:
                                    if (frontsUp.Contains(item.isRectTransform))
                                    {
                                        continue;
                                    }
                                    frontsUp.Add(item.isRectTransform);
                                    break;
                                case InteriorFormat.HitLevel.FloorUp:
                                    if (floors.Contains(item.isRectTransform))
                                    {
                                        continue;
                                    }
                                    floors.Add(item.isRectTransform);
                                    break;
                                case InteriorFormat.HitLevel.FurnitureUp:
                                    if (fronts.Contains(item.isRectTransform))
                                    {
                                        continue;
                                    }
                                    fronts.Add(item.isRectTransform);
                                    break;
                                // FurnitureFloor and FurnitureUp items share one list and are
                                // ordered together by row.
                                case InteriorFormat.HitLevel.FurnitureFloor:
                                    if (fronts.Contains(item.isRectTransform))
                                    {
                                        continue;
                                    }
                                    fronts.Add(item.isRectTransform);
                                    break;
                            }
                        }
                    }
                }
            }
            // 前
            int onSetID = isWall.GetSiblingIndex()+1;
            // Groups are stacked after the wall in a fixed order, FurnitureWall items, then
            // FloorUp items, then floor furniture, so FloorUp items are below furniture whatever
            // their row.
            for (int i = 0; i < frontsUp.Count; i++)
            {
                frontsUp[i].SetSiblingIndex(onSetID);
                onSetID++;
            }

            for (int i = 0; i < floors.Count; i++)
            {
                floors[i].SetSiblingIndex(onSetID);
                onSetID++;
            }
            for (int i = 0; i < fronts.Count; i++)
            {
                fronts[i].SetSiblingIndex(onSetID);
                onSetID++;
            }

            // グリッド
            if (isGrid != null)
            {
                // The grid ends as last sibling so it draws over the items when sibling order
                // decides.
                isGrid.SetAsLastSibling();
            }
        }

        /// <summary>
        /// インテリア配置
        /// </summary>
        /// <param name="inItem"></param>
        /// <returns></returns>
        private void SetInterior(Item inItem)
        {
            // Creates the item's object at its anchor, registers it in the cells, creates its
            // images and then attaches each child that fits; every covered cell is indexed
            // directly, so inItem must lie inside the built rows and columns.
            Vector2Int size = inItem.isSize;

            RectTransform setRect = InterfaceUI.CreateUI(isSelf, inItem.interiorId);
            Vector2 sizeDetla = new Vector2(cellSize * size.x, cellSize * size.y);
            // Position is the anchor cell times cellSize in isSelf space. Example: anchor (3, 2)
            // gives (187.5, 125).
            Vector2 pos = new Vector2(cellSize * inItem.isPoint.x, cellSize * inItem.isPoint.y);
            InterfaceRectTransform.SetType(setRect, InterfaceRectTransformType.MiddleCenter, new Vector2(pos.x, pos.y), sizeDetla);

            inItem.isRectTransform = setRect;

            // The hit footprint goes into isItems, with flags rebuilt per cell; the image
            // footprint is tracked separately in isImageItems below.
            for (int i = 0; i < inItem.isHitSize.y; i++)
            {
                for (int j = 0; j < inItem.isHitSize.x; j++)
                {
                    isCells[inItem.isPoint.y + i][inItem.isPoint.x + j].isItems.Add(inItem);
                    isCells[inItem.isPoint.y + i][inItem.isPoint.x + j].HitFlagReset();
                }
            }


            for (int i = 0; i < (size.y); i++)
            {
                for (int j = 0; j < size.x; j++)
                {
                    isCells[inItem.isPoint.y + i][inItem.isPoint.x + j].isImageItems.Add(inItem);
                }
            }

            SetInteriorIamge(inItem);
            // Children are sorted by row, highest first, so lower-row children are created later
            // and become later siblings under the parent; List.Sort is not stable, so children in
            // the same row may swap.
            inItem.isChilds.Sort((Item a, Item b) =>
            {
                int ret = 0;
                if (a.isPoint.y != b.isPoint.y)
                {
                    if (a.isPoint.y < b.isPoint.y)
                    {
                        ret = 1;
                    }
                    else
                    {
                        ret = -1;
                    }
                }
                return ret;
            });
            for (int i = 0; i < inItem.isChilds.Count; i++)
            {
                Item item = inItem.isChilds[i];

                // A child gets an object only if ChkParentInChild finds it inside the parent's
                // image on free isUeds cells; children that fail stay in isChilds with no object.
                if (ChkParentInChild(inItem, item))
                {
                    Vector2Int itemSize = item.isDataFormat.GetImage(item.isDirection);

                    RectTransform itemRect = InterfaceUI.CreateUI(inItem.isRectTransform, item.interiorId);

                    item.isRectTransform = itemRect;
                    Vector2 itemSizeDetla = new Vector2(cellSize * itemSize.x, cellSize * itemSize.y);
                    // Child offset from the parent anchor, in cells. Example: parent at (2, 0) and
                    // child at (3, 2) give (1, 2), placed at (62.5, 125) inside the parent object.
                    Vector2Int set = item.isPoint - inItem.isPoint;
                    Vector2 itemPos = new Vector2(cellSize * set.x, cellSize * set.y);

                    InterfaceRectTransform.SetType(itemRect, InterfaceRectTransformType.MiddleCenter, new Vector2(itemPos.x, itemPos.y), itemSizeDetla);
                    SetInteriorIamgeChild(item);

                    for (int j = 0; j < itemSize.y; j++)
                    {
                        for (int k = 0; k < itemSize.x; k++)
                        {
                            // Children enter only isImageItems, not isItems, so they set no hit
                            // flags: they can be tapped but do not block placement.
                            isCells[item.isPoint.y + j][item.isPoint.x + k].isImageItems.Add(item);
                        }
                    }

                    // Marks the child's cells in isUeds before the next child is checked, so any
                    // later child overlapping it is skipped.
                    AddParentInChild(inItem, item);
                }
            }
        }

        /// <summary>
        /// 追加できるか確認
        /// </summary>
        /// <param name="inParentItem"></param>
        /// <param name="inChildItem"></param>
        /// <returns></returns>
        private bool ChkParentInChild(Item inParentItem,Item inChildItem)
        {
            // A child fits when its hit footprint, offset from the parent anchor, lies inside the
            // parent's image with an x offset of at least 0 and a y offset of at least 1, and
            // covers no isUeds cell already marked. Example: a 1 by 1 child at offset (1, 1) on a
            // 3 by 3 parent fits if isUeds[1, 1] is clear; offset (0, 0) never fits.
            bool isSet = false;

            Vector2Int set = inChildItem.isPoint - inParentItem.isPoint;
            Vector2Int setSize = inChildItem.isDataFormat.GetHitSize(inChildItem.isDirection);
            Vector2Int setSizeParent = inParentItem.isDataFormat.GetImage(inParentItem.isDirection);
            if (set.x >= 0
                && setSizeParent.x >= (set.x + setSize.x)
                && set.y >= 1
                && setSizeParent.y >= (set.y + setSize.y))
            {
                isSet = true;
                // The loops are also bounded by the dimensions of isUeds itself.
                for(int i=set.y;i< inParentItem.isUeds.GetLength(0);i++)
                {
                    if (i >= (set.y+ setSize.y))
                    {
                        break;
                    }

                    for (int j = set.x; j < inParentItem.isUeds.GetLength(1); j++)
                    {
                        if (j >= (set.x + setSize.x))
                        {
                            break;
                        }

                        if (inParentItem.isUeds[i, j])
                        {
                            isSet = false;
                            break;
                        }
                    }
                }
            }

            return isSet;
        }

        /// <summary>
        /// 親子関係
        /// </summary>
        /// <param name="inParentItem"></param>
        /// <param name="inChildItem"></param>
        private void AddParentInChild(Item inParentItem, Item inChildItem)
        {
            // Marks the child's hit cells in the parent's isUeds, then links both sides; adding a
            // child already listed leaves a single entry.
            Vector2Int set = inChildItem.isPoint - inParentItem.isPoint;
            Vector2Int setSize = inChildItem.isDataFormat.GetHitSize(inChildItem.isDirection);
            Vector2Int setSizeParent = inParentItem.isDataFormat.GetImage(inParentItem.isDirection);

            for (int i = set.y; i < inParentItem.isUeds.GetLength(0); i++)
            {
                if (i >= (set.y + setSize.y))
                {
                    break;
                }

                for (int j = set.x; j < inParentItem.isUeds.GetLength(1); j++)
                {
                    if (j >= (set.x + setSize.x))
                    {
                        break;
                    }

                    // Row index first, column second, matching how isUeds is allocated as [height,
                    // width].
                    inParentItem.isUeds[i, j] = true;
                }
            }

            // 追加
            if (!inParentItem.isChilds.Contains(inChildItem))
            {
                inParentItem.isChilds.Add(inChildItem);
            }
            inChildItem.isParent = inParentItem;
        }

        /// <summary>
        /// 親子関係
        /// </summary>
        /// <param name="inParentItem"></param>
        /// <param name="inChildItem"></param>
        private void DelParentInChild(Item inParentItem, Item inChildItem)
        {
            // Clears the child's cells in isUeds and unlinks it; ClearInterior calls this after
            // removing a child.
            Vector2Int set = inChildItem.isPoint - inParentItem.isPoint;
            Vector2Int setSize = inChildItem.isDataFormat.GetHitSize(inChildItem.isDirection);
            Vector2Int setSizeParent = inChildItem.isDataFormat.GetImage(inParentItem.isDirection);

            for (int i = set.y; i < inParentItem.isUeds.GetLength(0); i++)
            {
                if (i >= (set.y + setSize.y))
                {
                    break;
                }

                for (int j = set.x; j < inParentItem.isUeds.GetLength(1); j++)
                {
                    if (j >= (set.x + setSize.x))
                    {
                        break;
                    }

                    inParentItem.isUeds[i, j] = false;
                }
            }

            // 削除
            inParentItem.isChilds.Remove(inChildItem);
            inChildItem.isParent = null;
        }
        /// <summary>
        /// インテリアイメージ追加
        /// </summary>
        /// <param name="inItem"></param>
        private void SetInteriorIamge(Item inItem)
        {
            // Front uses the whole sprite; each other direction uses a pair of parts, a/b, c/d or
            // e/f, selected in SetTurnPartsImage.
            switch (inItem.isDirection)
            {
                case InteriorFormat.Direction.Front:
                    {
                        // 配置
                        Sprite setSprite = DataManager.Instance.GetInterior(inItem.interiorId,false);
                        if (setSprite != null)
                        {
                            Image setImage = InterfaceUI.CreateImage(inItem.isRectTransform, inItem.interiorId, setSprite);
                            // Images take no raycasts, so taps are resolved by OnPointerClick
                            // through the cells.
                            setImage.raycastTarget = false;
                            InterfaceRectTransform.SetType(setImage.rectTransform, InterfaceRectTransformType.MiddleCenter, new Vector2(inItem.isRectTransform.sizeDelta.x/2, inItem.isRectTransform.sizeDelta.y / 2),inItem.isRectTransform.sizeDelta);
                            // Each image gets its own Canvas so its order can be set; override
                            // sorting is turned on only when created in Base, and SetUpView later
                            // switches it for every recorded canvas.
                            Canvas canvas = setImage.gameObject.AddComponent<Canvas>();
                            if (isStatus == Edit.Base)
                            {
                                canvas.overrideSorting = true;
                            }
                            SortOder sort = SortOder.Furniture;
                            if (inItem.isHitLevel == InteriorFormat.HitLevel.FloorUp)
                            {
                                sort = SortOder.FloorUp;
                            }
                            // The order row is the top row of the hit footprint. Example: anchor
                            // row 2 and hit height 2 give row 3 and order 100 + 10 * 100 = 1100; a
                            // FloorUp item at that row gets 11.
                            canvas.sortingOrder = GetSortingOrder(inItem.isPoint.y + inItem.isHitSize.y-1,sort,0);
                            CanvasItem setItem = new CanvasItem();
                            setItem.isCanvas = canvas;
                            setItem.isPtitionY = inItem.isPoint.y + inItem.isHitSize.y - 1;
                            setItem.isSortOder = sort;
                            // Recorded globally for SetUpView and on the item so ClearInterior can
                            // remove exactly these records.
                            isCanvas.Add(setItem);
                            inItem.isCanvas.Add(setItem);
                        }
                    }
                    break;

                case InteriorFormat.Direction.Left:
                    SetTurnPartsImage(inItem, InteriorFormat.TurnParts.a, InteriorFormat.TurnParts.b);
                    break;

                case InteriorFormat.Direction.Back:
                    SetTurnPartsImage(inItem, InteriorFormat.TurnParts.c, InteriorFormat.TurnParts.d);
                    break;

                case InteriorFormat.Direction.Right:
                    SetTurnPartsImage(inItem, InteriorFormat.TurnParts.e, InteriorFormat.TurnParts.f);
                    break;
            }
        }

        private void SetTurnPartsImage(Item inItem, InteriorFormat.TurnParts inTurnParts, InteriorFormat.TurnParts inTurnPartsNext)
        {
            // The turnParts flags say which of the two parts exist; each existing part whose
            // sprite loads becomes its own image and canvas.
            int turntPartsCheck = (int)inTurnParts;
            int turntPartsNextCheck = (int)inTurnPartsNext;
            if (inItem.isDataFormat.turnParts[turntPartsCheck] == 1)
            {
                // 配置
                Sprite setSprite = DataManager.Instance.GetInteriorPart(inItem.interiorId, inTurnParts.ToString(),false);
                if (setSprite != null)
                {
                    Image setImage = InterfaceUI.CreateImage(inItem.isRectTransform, inItem.interiorId, setSprite);
                    setImage.raycastTarget = false;
                    InterfaceRectTransform.SetType(setImage.rectTransform, InterfaceRectTransformType.MiddleCenter,
                        new Vector2(inItem.isRectTransform.sizeDelta.x / 2, inItem.isRectTransform.sizeDelta.y / 2), inItem.isRectTransform.sizeDelta);
                    Canvas canvas = setImage.gameObject.AddComponent<Canvas>();
                    if (isStatus == Edit.Base)
                    {
                        canvas.overrideSorting = true;
                    }
                    SortOder sort = SortOder.Furniture;
                    if (inItem.isHitLevel == InteriorFormat.HitLevel.FloorUp)
                    {
                        sort = SortOder.FloorUp;
                    }
                    canvas.sortingOrder = GetSortingOrder(inItem.isPoint.y + inItem.isHitSize.y - 1, sort, 0);
                    CanvasItem setItem = new CanvasItem();
                    setItem.isCanvas = canvas;
                    setItem.isPtitionY = inItem.isPoint.y + inItem.isHitSize.y - 1;
                    setItem.isSortOder = sort;
                    isCanvas.Add(setItem);
                    inItem.isCanvas.Add(setItem);
                }
            }
            if (inItem.isDataFormat.turnParts[turntPartsNextCheck] == 1)
            {
                Sprite setSprite = DataManager.Instance.GetInteriorPart(inItem.interiorId, inTurnPartsNext.ToString(), true);
                if (setSprite != null)
                {
                    Image setImageB = InterfaceUI.CreateImage(inItem.isRectTransform, inItem.interiorId, setSprite);
                    setImageB.raycastTarget = false;
                    InterfaceRectTransform.SetType(setImageB.rectTransform, InterfaceRectTransformType.MiddleCenter,
                 new Vector2(inItem.isRectTransform.sizeDelta.x / 2, inItem.isRectTransform.sizeDelta.y / 2), inItem.isRectTransform.sizeDelta);
                    Canvas canvasB = setImageB.gameObject.AddComponent<Canvas>();
                    if (isStatus == Edit.Base)
                    {
                        canvasB.overrideSorting = true;
                    }
                    // The second part uses FurnitureSide, 60 above Furniture in the same row, so
                    // it draws over the first part; FloorUp items keep FloorUp for both.
                    SortOder sortB = SortOder.FurnitureSide;
                    if (inItem.isHitLevel == InteriorFormat.HitLevel.FloorUp)
                    {
                        sortB = SortOder.FloorUp;
                    }
                    canvasB.sortingOrder = GetSortingOrder(inItem.isPoint.y + inItem.isHitSize.y - 1, sortB, 0);
                    CanvasItem setItemB = new CanvasItem();
                    setItemB.isCanvas = canvasB;
                    setItemB.isPtitionY = inItem.isPoint.y + inItem.isHitSize.y - 1;
                    setItemB.isSortOder = sortB;
                    isCanvas.Add(setItemB);
                    inItem.isCanvas.Add(setItemB);
                }
            }
        }

        /// <summary>
        /// 子インテリアイメージ追加
        /// </summary>
        /// <param name="inItem"></param>
        private void SetInteriorIamgeChild(Item inItem)
        {
            // Child version: images sit inside the child object and use FurnitureUp with the
            // parent's top hit row, so for rows 0 to 12 a child draws above its parent's parts.
            switch (inItem.isDirection)
            {
                case InteriorFormat.Direction.Front:
                    {
                        // 配置
                        Sprite setSprite = DataManager.Instance.GetInterior(inItem.interiorId,false);
                        if (setSprite != null)
                        {
                            Image setImage = InterfaceUI.CreateImage(inItem.isRectTransform, inItem.interiorId, setSprite);
                            setImage.raycastTarget = false;
                            InterfaceRectTransform.SetType(setImage.rectTransform, InterfaceRectTransformType.MiddleCenter, new Vector2(inItem.isRectTransform.sizeDelta.x / 2, inItem.isRectTransform.sizeDelta.y / 2), inItem.isRectTransform.sizeDelta);
                            Canvas canvas = setImage.gameObject.AddComponent<Canvas>();
                            if (isStatus == Edit.Base)
                            {
                                canvas.overrideSorting = true;
                            }
                            SortOder sort = SortOder.FurnitureUp;
                            // Example: parent top row 3 and child at row 4 give 100 + 1000 + 70 +
                            // 9 = 1179, above the parent's 1100 and 1160.
                            canvas.sortingOrder = GetSortingOrder(inItem.isParent.isPoint.y + inItem.isParent.isHitSize.y-1, sort, inItem.isPoint.y);
                            CanvasItem setItem = new CanvasItem();
                            setItem.isCanvas = canvas;
                            setItem.isPtitionY = inItem.isParent.isPoint.y + inItem.isParent.isHitSize.y - 1;
                            setItem.isSortOder = sort;
                            setItem.isPtitionChildY = inItem.isPoint.y;
                            isCanvas.Add(setItem);
                            inItem.isCanvas.Add(setItem);
                        }
                    }
                    break;

                case InteriorFormat.Direction.Left:
                    SetTurnPartsImageChild(inItem, InteriorFormat.TurnParts.a, InteriorFormat.TurnParts.b);
                    break;

                case InteriorFormat.Direction.Back:
                    SetTurnPartsImageChild(inItem, InteriorFormat.TurnParts.c, InteriorFormat.TurnParts.d);
                    break;

                case InteriorFormat.Direction.Right:
                    SetTurnPartsImageChild(inItem, InteriorFormat.TurnParts.e, InteriorFormat.TurnParts.f);
                    break;
            }
        }

        private void SetTurnPartsImageChild(Item inItem, InteriorFormat.TurnParts inTurnParts, InteriorFormat.TurnParts inTurnPartsNext)
        {
            // Same part selection as SetTurnPartsImage, but both parts use FurnitureUp with the
            // parent's row and the child's own row.
            int turntPartsCheck = (int)inTurnParts;
            int turntPartsNextCheck = (int)inTurnPartsNext;
            if (inItem.isDataFormat.turnParts[turntPartsCheck] == 1)
            {
                // 配置
                Sprite setSprite = DataManager.Instance.GetInteriorPart(inItem.interiorId, inTurnParts.ToString(), false);
                if (setSprite != null)
                {
                    Image setImage = InterfaceUI.CreateImage(inItem.isRectTransform, inItem.interiorId, setSprite);
                    setImage.raycastTarget = false;
                    InterfaceRectTransform.SetType(setImage.rectTransform, InterfaceRectTransformType.MiddleCenter,
                        new Vector2(inItem.isRectTransform.sizeDelta.x / 2, inItem.isRectTransform.sizeDelta.y / 2), inItem.isRectTransform.sizeDelta);
                    Canvas canvas = setImage.gameObject.AddComponent<Canvas>();
                    if (isStatus == Edit.Base)
                    {
                        canvas.overrideSorting = true;
                    }
                    SortOder sort = SortOder.FurnitureUp;
                    canvas.sortingOrder = GetSortingOrder(inItem.isParent.isPoint.y + inItem.isParent.isHitSize.y - 1, sort, inItem.isPoint.y);
                    CanvasItem setItem = new CanvasItem();
                    setItem.isCanvas = canvas;
                    setItem.isPtitionY = inItem.isParent.isPoint.y + inItem.isParent.isHitSize.y - 1;
                    setItem.isSortOder = sort;
                    setItem.isPtitionChildY = inItem.isPoint.y;
                    isCanvas.Add(setItem);
                    inItem.isCanvas.Add(setItem);
                }
            }
            if (inItem.isDataFormat.turnParts[turntPartsNextCheck] == 1)
            {
                Sprite setSprite = DataManager.Instance.GetInteriorPart(inItem.interiorId, inTurnPartsNext.ToString(), false);
                if (setSprite != null)
                {
                    Image setImageB = InterfaceUI.CreateImage(inItem.isRectTransform, inItem.interiorId, setSprite);
                    setImageB.raycastTarget = false;
                    InterfaceRectTransform.SetType(setImageB.rectTransform, InterfaceRectTransformType.MiddleCenter,
                 new Vector2(inItem.isRectTransform.sizeDelta.x / 2, inItem.isRectTransform.sizeDelta.y / 2), inItem.isRectTransform.sizeDelta);
                    Canvas canvasB = setImageB.gameObject.AddComponent<Canvas>();
                    if (isStatus == Edit.Base)
                    {
                        canvasB.overrideSorting = true;
                    }
                    SortOder sortB = SortOder.FurnitureUp;
                    canvasB.sortingOrder = GetSortingOrder(inItem.isParent.isPoint.y + inItem.isParent.isHitSize.y - 1, sortB, inItem.isPoint.y);
                    CanvasItem setItemB = new CanvasItem();
                    setItemB.isCanvas = canvasB;
                    setItemB.isPtitionY = inItem.isParent.isPoint.y + inItem.isParent.isHitSize.y - 1;
                    setItemB.isSortOder = sortB;
                    setItemB.isPtitionChildY = inItem.isPoint.y;
                    isCanvas.Add(setItemB);
                    inItem.isCanvas.Add(setItemB);
                }
            }
        }

        /// <summary>
        /// 配置前情報
        /// </summary>
        private BackupPoint isBackupPoint = new BackupPoint();
        /// <summary>
        /// Everything needed to undo a pickup: the original id, anchor and direction, the Item to
        /// place again and the live parent when a child was lifted.
        /// </summary>
        public class BackupPoint
        {
            public string isInteriorId;
            public Vector2Int isStartPoint;
            public InteriorFormat.Direction isDirection;
            /// <summary>
            /// Placed again by SetFurniture when the held item is put back; for a lifted child it
            /// is a copy of the whole parent.
            /// </summary>
            public Item isItem;
            public Item isParent;
            /// <summary>
            /// True only for an item created by AddNewFurniture and not yet placed.
            /// </summary>
            public bool isStart;
        }

        /// <summary>
        /// AddNewFurniture
        /// </summary>
        /// <returns></returns>
        public bool AddNewFurniture(string inInteriorId)
        {
            // Adds an interior by id: wallpaper and floor panels replace the wall or floor at
            // once, anything else is placed at the first free spot and held in the move
            // controller. Returns false for an unknown id or when no spot is found.
            bool bRet = false;

            InteriorFormat setData = InteriorManager.Instance.FindForItemID(inInteriorId);
            if(setData==null) return bRet;

            if (setData.classification == Classification.Wallpaper)
            {
                SetWall(inInteriorId);
                bRet = true;
            }
            else if (setData.classification == Classification.FloorPanel)
            {
                SetFloor(inInteriorId);
                bRet = true;
            }
            else
            {
                int up = 0;
                int down = 0;
                switch (setData.category)
                {
                    case Category.Furniture:
                    case Category.Sundries:
					    // Ornaments may start one row higher, at row 7, which ChkHitAreaCell
					    // accepts only over a pedestal.
					    if (setData.isOrnament == 0)
					    {
						    up = 6;
					    }
					    else
					    {
						    up = 7;
					    }
					    down = 0;
					    break;
				    case Category.Wall:
                        up = 12;
                        down = 7;
                        break;
                    case Category.Rug:
                        up = 6;
                        down = 0;
                        break;
                    // Other categories search row 0 only, since up and down stay 0.
                    default:
                        bRet = false;
                        break;
                }

                int searchTop = 0,searchLeft=0,setDirection=0;
                bool find = false;
                // Front first, then Left, or Right only when Left is not enabled, so at most two
                // directions are tried.
                List<InteriorFormat.Direction> directionSetter = new List<InteriorFormat.Direction>();
                if (setData.DirectionEnable(InteriorFormat.Direction.Front))
                {
                    directionSetter.Add(InteriorFormat.Direction.Front);
                }
                if (setData.DirectionEnable(InteriorFormat.Direction.Left))
                {
                    directionSetter.Add(InteriorFormat.Direction.Left);
                }else if(setData.DirectionEnable(InteriorFormat.Direction.Right))
                {
                    directionSetter.Add(InteriorFormat.Direction.Right);
                }
                Item data = new Item();
                data.interiorId = inInteriorId;
                data.isDataFormat = setData;
                data.isPoint = new Vector2Int(0, 0);
                data.isDirection = directionSetter[0];
                data.isHitLevel = InteriorFormat.GetHitLevel(setData.classification);

                // isUeds is sized from the first direction's image footprint.
                data.isUeds = new bool[data.isSize.y, data.isSize.x];
                // Search order: each direction in turn, rows from up down to down, columns left to
                // right from GetBaseSizeXStartExp; the first spot ChkHitAreaCell accepts wins.
                // Example: a Rug is tried at row 6 across every column before row 5.
                for (setDirection = 0; setDirection < directionSetter.Count; setDirection++)
                {
                    for (searchTop = up; searchTop >= down; searchTop--)
                    {

                        for (searchLeft = 0; searchLeft < isCells[searchTop].Count; searchLeft++)
                        {

                            data.isPoint = new Vector2Int(searchLeft + isMapData.GetBaseSizeXStartExp(), searchTop);
                            data.isDirection = directionSetter[setDirection];
                            if (ChkHitAreaCell(searchTop, (searchLeft + isMapData.GetBaseSizeXStartExp()), data) == true)
                            {
                                find = true;
                                break;
                            }
                        }
                        if (find)
                        {
                            break;
                        }
                    }
                    if (find)
                    {
                        break;
                    }
                }
                if (find)
                {
                    // The found spot is stored as the backup with isStart true, so a cancel in
                    // SetFurniture places the item there.
                    isBackupPoint.isInteriorId = inInteriorId;
                    isBackupPoint.isStartPoint = new Vector2Int(searchLeft + isMapData.GetBaseSizeXStartExp(), searchTop);
                    isBackupPoint.isDirection = directionSetter[setDirection];

                    data.isPoint = new Vector2Int(searchLeft + isMapData.GetBaseSizeXStartExp(), searchTop);
                    data.isDirection = directionSetter[setDirection];
                    isBackupPoint.isItem = data;
                    isBackupPoint.isParent = null;
                    isBackupPoint.isStart = true;
                    isInteriorMoveController.Create(isSelf, data);
                    isStatus = Edit.EditItem;

                    bRet = true;
                    // 見る位置を中心にする
                    MoveView(data.isPoint);
                }
                // Sorting happens here for any non-wall, non-floor item, and the asset clean-up
                // below runs for every call that reached it, spot found or not.
                SortItem();
            }
            StartCoroutine(CoClearAssetBundle());
            return bRet;
        }

        /// <summary>
        /// 空き領域
        /// </summary>
        /// <returns></returns>
        public List<Vector2Int> GetFreePoint()
        {
            // Lists cells in rows 0 to 6 whose FurnitureFloor flag is clear, as (column, row)
            // using the real column keys.
            List<Vector2Int> backs = new List<Vector2Int>();
            int searchTop = 0,searchLeft=0;
            for (searchTop = 0; searchTop < 7; searchTop++)
            {
                for (searchLeft = 0; searchLeft < isCells[searchTop].Count; searchLeft++)
                {
                    if (isCells[searchTop][searchLeft+ isMapData.GetBaseSizeXStartExp()].isHits[InteriorFormat.HitLevel.FurnitureFloor] == false)
                    {
                        backs.Add(new Vector2Int(searchLeft + isMapData.GetBaseSizeXStartExp(), searchTop));
                    }
                }
            }
            return backs;
        }

        /// <summary>
        /// Highest allowed top row by category, matching ChkHitAreaCell's non-ornament limits.
        /// </summary>
        private int UpLimitPoint(InteriorFormat data)
        {
            int up = 0;
            switch (data.category)
            {
                case Category.Furniture:
                case Category.Sundries:
                    up = 6;
                    break;
                case Category.Wall:
                    up = 12;
                    break;
                case Category.Rug:
                    up = 6;
                    break;
                default:
                    up = 0;
                    break;
            }
            return up;
        }

        /// <summary>
        /// Lowest allowed anchor row by category: 7 for Wall, otherwise 0.
        /// </summary>
        private int DownLimitPoint(InteriorFormat data)
        {
            int down = 0;
            switch (data.category)
            {
                case Category.Furniture:
                case Category.Sundries:
                    down = 0;
                    break;
                case Category.Wall:
                    down = 7;
                    break;
                case Category.Rug:
                    down = 0;
                    break;
                default:
                    down = 0;
                    break;
            }
            return down;
        }


        /// <summary>
        /// 配置確定
        /// </summary>
        /// <returns></returns>
        public bool SetFurniture(bool isView = false)
        {
            // Ends EditItem for the held item. isView true puts it back as it was; otherwise it is
            // committed where it stands when ChkHitAreaCellInteriorMoveController accepts the
            // spot, and put back when not. Returns true only for a commit, and every path returns
            // to Edit.
            bool bRet = false;
            if (isStatus == Edit.EditItem && isInteriorMoveController.isGrid != null)
            {
                if (isView)
                {
                    // The controller is rotated and moved back to the backup before its view is
                    // destroyed.
                    isInteriorMoveController.Rotation(isBackupPoint.isDirection);
                    isInteriorMoveController.Move(isBackupPoint.isStartPoint.y, isBackupPoint.isStartPoint.x);
                    // For a lifted child the parent still on the map is cleared first, since the
                    // backup copy of the parent re-creates it with the child.
                    if (isBackupPoint.isParent != null)
                    {
                        ClearInterior(isBackupPoint.isParent);
                    }
                    SetInterior(isBackupPoint.isItem);
                    isInteriorMoveController.DestroyView();
                    SortItem();
                    isStatus = Edit.Edit;
                }
                else if (ChkHitAreaCellInteriorMoveController())
                {
                    isInteriorMoveController.Rotation(isBackupPoint.isDirection);
                    isInteriorMoveController.Move(isBackupPoint.isStartPoint.y, isBackupPoint.isStartPoint.x);
                    // A new item that cannot stay where it was dragged is placed at its start
                    // spot, read back from the grid just moved there.
                    if (isBackupPoint.isStart == true)
                    {
                        isBackupPoint.isStart = false;
                        isInteriorMoveController.isItem.isPoint = TapCell(isInteriorMoveController.isGrid.anchoredPosition);
                        for (int i = 0; i < isInteriorMoveController.isItem.isChilds.Count; i++)
                        {
                            // Children move with the parent by the anchor's shift from the start
                            // point. Example: start (2, 1) and now (5, 1) move a child at (3, 3)
                            // to (6, 3).
                            Vector2Int setEnd = isInteriorMoveController.isItem.isChilds[i].isPoint + (isInteriorMoveController.isItem.isPoint - isBackupPoint.isStartPoint);
                            isInteriorMoveController.isItem.isChilds[i].isPoint = setEnd;
                        }
                        // A fresh isUeds drops the array shared with the copy; SetInterior marks
                        // it again for each child that still fits.
                        isInteriorMoveController.isItem.isUeds = new bool[isInteriorMoveController.isItem.isSize.y, isInteriorMoveController.isItem.isSize.x];

                        if (isInteriorMoveController.isItem.isDataFormat.isOrnament == 1)
                        {
                            // Status is forced to OK so the pedestal lookup is not cut short by an
                            // NG status.
                            isInteriorMoveController.isStatus = InteriorMoveController.Status.OK;
                            // An ornament over a pedestal becomes its child: the pedestal is
                            // copied, cleared from the map and placed again with the ornament
                            // among its children.
                            Item table = ChkHitAreaCellInteriorMoveControllerTable(isInteriorMoveController.isItem);
                            if (table != null)
                            {
                                Item item = new Item(table);
                                ClearInterior(table);

                                item.isChilds.Add(isInteriorMoveController.isItem);
                                isInteriorMoveController.isItem.isParent = item;

                                SetInterior(item);
                            }
                            else
                            {
                                isInteriorMoveController.isItem.isParent = null;
                                SetInterior(isInteriorMoveController.isItem);
                            }
                        }
                        else
                        {
                            SetInterior(isInteriorMoveController.isItem);
                        }
                        SortItem();
                        isInteriorMoveController.DestroyView();
                        isStatus = Edit.Edit;
                    }
                    else
                    {
                        // An item lifted from the map that cannot be placed is restored the same
                        // way as in the isView path.
                        if (isBackupPoint.isParent != null)
                        {
                            ClearInterior(isBackupPoint.isParent);
                        }

                        SetInterior(isBackupPoint.isItem);
                        isInteriorMoveController.DestroyView();
                        SortItem();
                        isStatus = Edit.Edit;
                    }
                }
                else
                {
                    // Commit: the anchor comes from where the controller's grid now is, and
                    // children shift with it as above.
                    isInteriorMoveController.isItem.isPoint = TapCell(isInteriorMoveController.isGrid.anchoredPosition);
                    for (int i = 0; i < isInteriorMoveController.isItem.isChilds.Count; i++)
                    {
                        Vector2Int setEnd = isInteriorMoveController.isItem.isChilds[i].isPoint + (isInteriorMoveController.isItem.isPoint - isBackupPoint.isStartPoint);
                        isInteriorMoveController.isItem.isChilds[i].isPoint = setEnd;
                    }
                    isInteriorMoveController.isItem.isUeds = new bool[isInteriorMoveController.isItem.isSize.y, isInteriorMoveController.isItem.isSize.x];

                    if (isInteriorMoveController.isItem.isDataFormat.isOrnament == 1)
                    {
                        Item table = ChkHitAreaCellInteriorMoveControllerTable(isInteriorMoveController.isItem);
                        if (table != null)
                        {
                            Item item = new Item(table);
                            ClearInterior(table);

                            item.isChilds.Add(isInteriorMoveController.isItem);
                            isInteriorMoveController.isItem.isParent = item;

                            SetInterior(item);
                        }
                        else
                        {
                            isInteriorMoveController.isItem.isParent = null;
                            SetInterior(isInteriorMoveController.isItem);
                        }
                    }
                    else
                    {
                        SetInterior(isInteriorMoveController.isItem);
                    }
                    SortItem();
                    isInteriorMoveController.DestroyView();
                    isStatus = Edit.Edit;
                    bRet = true;
                }
            }

            return bRet;
        }

        /// <summary>
        /// テーブル
        /// </summary>
        /// <param name="inItem"></param>
        /// <returns></returns>
        private Item ChkHitAreaCellInteriorMoveControllerTable(Item inItem)
        {
            // Returns the first pedestal image at the item's anchor cell that accepts it through
            // ChkParentInChild, or null; only the anchor cell is examined.
            Item ret = null;
            // An NG status skips the pedestal search.
            if (isInteriorMoveController.isStatus == InteriorMoveController.Status.NG)
            {
                ret = null;
                return ret;
            }

            Vector2Int setHitDetla = inItem.isDataFormat.GetHitSize(inItem.isDirection);
            for(int i=0;i< isCells[inItem.isPoint.y][inItem.isPoint.x].isImageItems.Count;i++)
            {
                Item item = isCells[inItem.isPoint.y][inItem.isPoint.x].isImageItems[i];
                if (item.isDataFormat.isPedestal == 1
                    && ChkParentInChild(item, inItem))
                {
                    ret = item;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// ドラック配置可能チェック
        /// </summary>
        /// <returns></returns>
        private bool ChkHitAreaCellInteriorMoveController()
        {
            // Returns true when the held item cannot stay where it is: its status is NG or
            // ChkHitAreaCell rejects its current cell.
            bool ret = false;
            if (isInteriorMoveController.isStatus == InteriorMoveController.Status.NG)
            {
                ret = true;
                return ret;
            }

            Vector2Int target = TapCell(isInteriorMoveController.isGrid.anchoredPosition);
            bool isHit = ChkHitAreaCell(target.y, target.x, isInteriorMoveController.isItem);
            if (!isHit)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Drops the held view and returns to Edit without placing anything, so an item lifted from
        /// the map is not put back into the cells here.
        /// </summary>
        public bool NoSetFurniture()
        {
            bool bRet = false;
            if (isStatus == Edit.EditItem && isInteriorMoveController.isGrid != null)
            {
                isInteriorMoveController.DestroyView();
                isStatus = Edit.Edit;
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// タップ
        /// </summary>
        private Vector2 startPoint = new Vector2(0, 0);
        /// <summary>
        /// Target of the animated pan run by Update; startPoint above holds the press position of a
        /// drag that began on the held item, and (0, 0) otherwise.
        /// </summary>
        private Vector2 isNextPoint = new Vector2(0, 0);

        /// <summary>
        /// アクション
        /// </summary>
        public UnityAction<string> tapAction = null;

        /// <summary>
        /// Set through UnSetTapAction and called when a tap outside the held item ends EditItem.
        /// </summary>
        public UnityAction untapAction = null;

        /// <summary>
        /// 状態
        /// </summary>
        /// <param name="inEdit"></param>
        public void SetView(Edit inEdit)
        {
            // Changes the mode without moving the view, toggling the grid or touching canvases;
            // SetUpView does those.
            isStatus = inEdit;
        }

        /// <summary>
        /// Oder前情報
        /// </summary>
        /// <param name="inEdit"></param>
        public void SetUpView(Edit inEdit)
        {
            // Applies a mode change together with its layout; asking for the current mode does
            // nothing.
            if (isStatus == inEdit)
            {
                return;
            }
            isStatus = inEdit;
            switch (isStatus)
            {
                default:
                    break;

                // Non: view back at the resting offset, grid hidden, and drawing left to sibling
                // order.
                case Edit.Non:
                    {
                        InterfaceRectTransform.SetType(isSelf, InterfaceRectTransformType.MiddleCenter, new Vector2(-cellSize * 6, -471.5f), new Vector2(0, 0));

                        // グリッド非表示
                        isGrid.gameObject.SetActive(false);
                        for (int i = 0; i < isCanvas.Count; i++)
                        {
                            isCanvas[i].isCanvas.overrideSorting = false;
                        }
                    }
                    break;

                // Base: same offset with the grid hidden; a held view is destroyed without placing
                // its item, and every recorded canvas gets override sorting with its order
                // recomputed.
                case Edit.Base:
                    {
                        InterfaceRectTransform.SetType(isSelf, InterfaceRectTransformType.MiddleCenter, new Vector2(-cellSize * 6, -471.5f), new Vector2(0, 0));

                        // グリッド非表示
                        isGrid.gameObject.SetActive(false);

                        // 移動コントロールは削除
                        if (isInteriorMoveController.isGrid != null)
                        {
                            isInteriorMoveController.DestroyView();
                        }

                        for (int i = 0; i < isCanvas.Count; i++)
                        {
                            isCanvas[i].isCanvas.overrideSorting = true;
                            isCanvas[i].isCanvas.sortingOrder = GetSortingOrder(isCanvas[i].isPtitionY, isCanvas[i].isSortOder, isCanvas[i].isPtitionChildY);
                        }
                    }
                    break;

                case Edit.Edit:
                    {
                        // Edit and View raise the view to y -217.5, 254 units above the -471.5
                        // used by Base and Non.
                        InterfaceRectTransform.SetType(isSelf, InterfaceRectTransformType.MiddleCenter, new Vector2(-cellSize * 6, -217.5f), new Vector2(0, 0));

                        // グリッド表示
                        isGrid.gameObject.SetActive(true);
                        // グリッドよりあとにくるように
                        isGrid.gameObject.transform.SetAsLastSibling();
                        // With override sorting off, the sibling order built by SortItem decides
                        // drawing, and the grid, moved last, draws on top.
                        for (int i = 0; i < isCanvas.Count; i++)
                        {
                            isCanvas[i].isCanvas.overrideSorting = false;
                        }
                    }
                    break;

                case Edit.View:
                    {
                        InterfaceRectTransform.SetType(isSelf, InterfaceRectTransformType.MiddleCenter, new Vector2(-cellSize * 6, -217.5f), new Vector2(0, 0));
                        // グリッド非表示
                        isGrid.gameObject.SetActive(false);
                        for (int i = 0; i < isCanvas.Count; i++)
                        {
                            isCanvas[i].isCanvas.overrideSorting = false;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// True while a Furniture_OnClickEnumrator coroutine runs; OnPointerClick's View case
        /// ignores taps meanwhile.
        /// </summary>
        private bool m_onClick = false;
    }
}
