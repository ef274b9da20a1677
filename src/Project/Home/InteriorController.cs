/*
 * Builds and drives an interior layout: init decodes a layout string into MapData, falling back to
 * a fixed default layout when the string is empty or rejected. It then creates or reuses an
 * InteriorView and a MiniCharaController on the same GameObject, and wires tap callbacks to
 * ShopEditManager. The SetChange methods switch the view's edit mode and delete or recreate the
 * mini characters to match. Furniture edits go through the view; SetFurniture writes the view back
 * into MapData and packages the diff, a floor-cell count and a rarity score. Other methods
 * dereference the view and the character controller, so init must run first; Clear destroys both
 * and resets the map data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Project.Common;

namespace Project.Home
{
    public class InteriorController : MonoBehaviour
    {
        /// <summary>
        /// Either assigned in the inspector or added by init; Clear destroys it and sets it back to
        /// null.
        /// </summary>
        public InteriorView isInteriorView;

        /// <summary>
        /// Layout that the view is built from and that ViewToMaps writes back into; Clear replaces
        /// it with a fresh instance.
        /// </summary>
        MapData                 isMapData = new MapData();
        MapData                 isOldMapData = new MapData();
        MiniCharaController     isMiniCharaController;

        public void init(string inBase)
        {
            // A null or empty input is replaced by the fixed default layout, encoded the same way
            // as stored data, so SetMapData always receives an encoded string.
            if (string.IsNullOrEmpty(inBase))
            {
                inBase = MapData.InteriorDataEncode("V1,0,330020425,420020411");
            }
            // If SetMapData rejects the input, the default is loaded instead, with the same
            // store-extension flag from PlayData; the result of that second call is not checked.
            if (!isMapData.SetMapData(inBase, Common.PlayData.Instance.isStoreExtension))
            {
                isMapData.SetMapData(MapData.InteriorDataEncode("V1,0,330020425,420020411"), Common.PlayData.Instance.isStoreExtension);
            }

            // An existing view is reused, so repeated init calls keep the same component; after
            // Clear has nulled the field, the next init adds a new one.
            if(isInteriorView == null)
            {
                isInteriorView = this.gameObject.AddComponent<InteriorView>();
            }
            // The view needs the map data and this object's RectTransform, and the character
            // controller below reads the view, so this Init must come first.
            isInteriorView.Init(isMapData, this.gameObject.GetComponent<RectTransform>());

            if (isMiniCharaController == null)
            {
                isMiniCharaController = this.gameObject.AddComponent<MiniCharaController>();
            }
            // The view is assigned before Create is called on the character controller.
            isMiniCharaController.isInteriorView = isInteriorView;
            isMiniCharaController.Create();

            // Callbacks are registered on the view reached through ShopEditManager's controller
            // rather than this instance's field; the tapped id is parsed with int.Parse, which
            // throws FormatException on a non-numeric id.
            ShopEditManager.Instance.isInteriorController.isInteriorView.SetTapAction((string id) =>
            {
                ShopEditManager.Instance.InteriroViewEvent(int.Parse(id));
            });

            // The second callback given to the view resets the manager's selected data.
            ShopEditManager.Instance.isInteriorController.isInteriorView.UnSetTapAction(() =>
            {
                ShopEditManager.Instance.ResetSelectData();
            });
        }

        /// <summary>
        /// Characters are destroyed first, then the view's isSelf GameObject and the view
        /// component, and both fields are nulled so init rebuilds them; Unity's Destroy takes
        /// effect at the end of the frame.
        /// </summary>
        public void Clear()
        {
            if(isMiniCharaController != null)
            {
                Destroy(isMiniCharaController);
                isMiniCharaController = null;
            }
            
            if(isInteriorView != null)
            {
                Destroy(isInteriorView.isSelf.gameObject);
                Destroy(isInteriorView);
                isInteriorView = null;
            }
            

            isMapData = new MapData();
            isOldMapData = new MapData();

        }

        /// <summary>
        /// Entering View or Edit mode deletes the mini characters, Base deletes and recreates them,
        /// and Non leaves them untouched.
        /// </summary>
        public void SetChangeView()
        {
            isInteriorView.SetUpView(InteriorView.Edit.View);
            isMiniCharaController.Delete();
        }

        public void SetChangeEditBase()
        {
            isInteriorView.SetUpView(InteriorView.Edit.Base);

            // Deleting before Create rebuilds the characters from scratch when switching to Base.
            isMiniCharaController.Delete();
            isMiniCharaController.Create();
        }

        public void SetChangeEditNon()
        {
            isInteriorView.SetUpView(InteriorView.Edit.Non);
        }

        public void DelChara()
        {
            isMiniCharaController.Delete();
        }

        public void SetChangeEditEdit()
        {
            isInteriorView.SetUpView(InteriorView.Edit.Edit);

            isMiniCharaController.Delete();
        }


        public bool AddNewFurniture(string interiorId)
        {
            return isInteriorView.AddNewFurniture(interiorId);
        }

        /// <summary>
        /// Confirming passes false to the view's SetFurniture; NoAddConfirmFurniture takes the
        /// view's NoSetFurniture path instead.
        /// </summary>
        public bool AddConfirmFurniture()
        {
            return isInteriorView.SetFurniture(false);
        }


        public bool NoAddConfirmFurniture()
        {
            return isInteriorView.NoSetFurniture();
        }


        public List<Item> ChkClearInteriorMoveController()
        {
            return isInteriorView.ChkClearInteriorMoveController();
        }
        public List<Item> ChkClearFurniture()
        {
            return isInteriorView.ChkClearInterior();
        }

        public List<Item> ClearFurniture()
        {
            return isInteriorView.ClearInterior();
        }

        /// <summary>
        /// The list returned by ClearInterior is discarded here before the cells are set to the
        /// maps with false.
        /// </summary>
        public void ResetFurniture()
        {
            isInteriorView.ClearInterior();
            isInteriorView.SetCellsToMaps(false);
        }


        /// <summary>
        /// ViewToMaps must run first so that the diff and the score reflect the current view rather
        /// than the last stored layout.
        /// </summary>
        public Save SetFurniture()
        {
            Save save = new Save();

            isInteriorView.ViewToMaps();


            save.isDiff = isMapData.BackupToDiff();

            // Counts every cell, across all rows and each row's keyed columns, whose
            // FurnitureFloor hit flag is set.
            for (int lp = 0; lp < isInteriorView.isCells.Count; lp++)
            {
                foreach (int key in isInteriorView.isCells[lp].Keys)
                {
                    if(isInteriorView.isCells[lp][key].isHits[InteriorData.InteriorFormat.HitLevel.FurnitureFloor])
                    {
                        save.isFloorGredNum++;
                    }
                }
            }

            // Scoring matches GetInteriorScore: each top-level arranged item, the wall and the
            // floor add their rarity points, children in isChilds are not scored, and ids the
            // InteriorManager cannot find add nothing. Example: two rarity-3 items with a rarity-1
            // wall and a rarity-2 floor give 3+3+1+2 = 9.
            foreach (var cell in isMapData.isArrangements.Values)
            {
                foreach (var arr in cell.isArrangements)
                {
                    InteriorData.InteriorFormat data = Common.InteriorManager.Instance.FindForItemID(arr.isId);

                    if (data != null)
                    {
                        save.isScore += GetRarityScore(data.rarity);
                    }
                }
            }

            {
                // Wall and floor are scored in separate blocks so that each can declare its own
                // data variable.
                InteriorData.InteriorFormat data = Common.InteriorManager.Instance.FindForItemID(isMapData.isWall);

                if (data != null)
                {
                    save.isScore += GetRarityScore(data.rarity);
                }
            }

            {
                InteriorData.InteriorFormat data = Common.InteriorManager.Instance.FindForItemID(isMapData.isFloor);

                if (data != null)
                {
                    save.isScore += GetRarityScore(data.rarity);
                }
            }

            return save;

        }

        /// <summary>
        /// Reads MapData without calling ViewToMaps, so view changes not yet written back are not
        /// counted.
        /// </summary>
        public int GetInteriorScore()
        {
            int point = 0;

            foreach (var cell in isMapData.isArrangements.Values)
            {
                foreach (var arr in cell.isArrangements)
                {
                    InteriorData.InteriorFormat data = Common.InteriorManager.Instance.FindForItemID(arr.isId);

                    if (data != null)
                    {
                        point += GetRarityScore(data.rarity);
                    }
                }
            }
            
            {
                InteriorData.InteriorFormat data = Common.InteriorManager.Instance.FindForItemID(isMapData.isWall);

                if (data != null)
                {
                    point += GetRarityScore(data.rarity);
                }
            }

            {
                InteriorData.InteriorFormat data = Common.InteriorManager.Instance.FindForItemID(isMapData.isFloor);

                if (data != null)
                {
                    point += GetRarityScore(data.rarity);
                }
            }

            return point;
        }

        /// <summary>
        /// Rarity 1 to 5 gives the same number of points; any other value, such as 0 or 6, scores
        /// 0.
        /// </summary>
        int GetRarityScore(int rarity)
        {
            int point = 0;

            switch(rarity)
            {
                case 1:
                    point = 1;
                    break;
                case 2:
                    point = 2;
                    break;
                case 3:
                    point = 3;
                    break;
                case 4:
                    point = 4;
                    break;
                case 5:
                    point = 5;
                    break;
            }

            return point;
        }

        /// <summary>
        /// Always returns true; no result from the view's rotation is passed on.
        /// </summary>
        public bool RotationFurniture()
        {
            isInteriorView.RotationFurniture();
            return true;
        }


        /// <summary>
        /// Result of SetFurniture: the map diff, the number of FurnitureFloor cells and the rarity
        /// score.
        /// </summary>
        public class Save
        {
            public MapData.Diff isDiff;
            public int isFloorGredNum;
            public int isScore;
        }


        /// <summary>
        /// Logs the arranged items and their children from MapData, then each cell's items and
        /// image items with position, size, hit size and parent, each image item's isUeds grid, and
        /// finally the move controller's held item and its children.
        /// </summary>
        public void DebugView()
        {
            Debug.Log("マップ");

            foreach (var cell in isMapData.isArrangements.Values)
            {
                foreach (var arr in cell.isArrangements)
                {
                    Debug.Log("ID:" + arr.isId + ":X:" + arr.isPoints.x + "Y" + arr.isPoints.y + ":R:" + arr.isDirection);

                    for (int lp2 = 0; lp2 < arr.isChilds.Count; lp2++)
                    {
                        Debug.Log("Child ID:" + arr.isChilds[lp2].isId + ":X:" + arr.isChilds[lp2].isPoints.x + "Y" + arr.isChilds[lp2].isPoints.y + ":R:" + arr.isChilds[lp2].isDirection);
                    }
                }
            }



            Debug.Log("View");
            // Rows are indexed by lp and columns by dictionary key, so the log lines show Y before
            // X.
            for (int lp = 0; lp < isInteriorView.isCells.Count; lp++)
            {
                foreach (int key in isInteriorView.isCells[lp].Keys)
                {
                    InteriorView.Cell cell = isInteriorView.isCells[lp][key];

                    for (int lp2 = 0; lp2 < cell.isItems.Count; lp2++)
                    {
                        Debug.Log("Y:" + lp + ":X:" + key + ":I:" + lp2 + ":ID:" + cell.isItems[lp2].interiorId +
                            ":P:" + cell.isItems[lp2].isPoint + ":S:" + cell.isItems[lp2].isSize + ":H:" + cell.isItems[lp2].isHitSize + ":Parent:" + cell.isItems[lp2].isParent + ":" + cell.isItems[lp2].isRectTransform);
                    }
                }
            }
            Debug.Log("View Image");
            for (int lp = 0; lp < isInteriorView.isCells.Count; lp++)
            {
                foreach (int key in isInteriorView.isCells[lp].Keys)
                {
                    InteriorView.Cell cell = isInteriorView.isCells[lp][key];

                    for (int lp2 = 0; lp2 < cell.isItems.Count; lp2++)
                    {
                        Debug.Log("Y:" + lp + ":X:" + key + ":I:" + lp2 + ":ID:" + cell.isImageItems[lp2].interiorId +
                            ":P:" + cell.isImageItems[lp2].isPoint + ":S:" + cell.isImageItems[lp2].isSize + ":H:" + cell.isImageItems[lp2].isHitSize + ":Parent:" + cell.isImageItems[lp2].isParent + ":" + cell.isImageItems[lp2].isRectTransform);

                        if (cell.isImageItems[lp2].isUeds == null)
                        {
                            Debug.Log("isUeds null");
                        }
                        else
                        {
                            // GetLength(0) and GetLength(1) walk the two dimensions of the
                            // rectangular isUeds array.
                            for (int lp3 = 0; lp3 < cell.isImageItems[lp2].isUeds.GetLength(0); lp3++)
                            {
                                for (int lp4 = 0; lp4 < cell.isImageItems[lp2].isUeds.GetLength(1); lp4++)
                                {
                                    Debug.Log("     " + lp3 + ":" + lp4 + ":" + cell.isImageItems[lp2].isUeds[lp3, lp4]);
                                }
                            }
                        }
                    }
                }
            }
            Debug.Log("MoveController");
            // The held item and its children are logged only while the move controller's grid is
            // set.
            if (isInteriorView.isInteriorMoveController.isGrid != null)
            {
                Debug.Log("M:" + isInteriorView.isInteriorMoveController.isItem.interiorId);
                for (int lp2 = 0; lp2 < isInteriorView.isInteriorMoveController.isItem.isChilds.Count; lp2++)
                {
                    Debug.Log("C:" + isInteriorView.isInteriorMoveController.isItem.isChilds[lp2].interiorId + ":" + isInteriorView.isInteriorMoveController.isItem.isChilds[lp2].isParent.interiorId);
                }
            }
        }

    }
}
