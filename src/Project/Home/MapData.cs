/*
 * Holds one room layout: a wall and a floor item ID, an expansion count that widens the grid, and
 * every placed item grouped by item ID, where an item may sit on a parent item's surface.
 * SetMapData decodes a Base64 comma list in V1 or V2 form into that state, checking each placement
 * against the grid bounds and the parent's used cells. GetMapData writes the state back as V2,
 * with roots before children so a later parse finds each parent. AddInterior and DelInterior edit
 * placements in place. Backup snapshots the state, and BackupToDiff reports per-ID counts added or
 * removed since that snapshot.
 */
using Project.Common;
using static Project.Common.InteriorData;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Project.Home
{
    public class MapData
    {
        /// <summary>
        /// Wall item ID kept as its decimal text. SetMapData replaces it only when the field parses
        /// as an int.
        /// </summary>
        public string isWall = "330020425";
        /// <summary>
        /// Wall ID captured by Backup. BackupToDiff compares the current wall against it.
        /// </summary>
        public string isOldWall = "";
        /// <summary>
        /// Floor item ID, stored and replaced the same way as isWall.
        /// </summary>
        public string isFloor = "420020411";
        public string isOldFloor = "";
        /// <summary>
        /// Expansion count. Each step widens the grid by baseSizeExpansion cells on both the left
        /// and the right; see the GetBaseSize helpers.
        /// </summary>
        public int isExpCunt = 0;
        /// <summary>
        /// Current placements keyed by item ID. DelInterior drops a key once its list empties, and
        /// BackupToDiff compares the list counts.
        /// </summary>
        public Dictionary<string, InteriorCell> isArrangements = new Dictionary<string, InteriorCell>();
        /// <summary>
        /// Snapshot taken by Backup. It holds new lists containing the same Arrangement objects, so
        /// adding or removing entries doesn't reach it, but changing an Arrangement does.
        /// </summary>
        public Dictionary<string, InteriorCell> isOldArrangements = new Dictionary<string, InteriorCell>();

        /// <summary>
        /// Grid width at zero expansions: x runs from 0 to 11.
        /// </summary>
        public const int baseSizeX = 12;
        /// <summary>
        /// Floor-type items use rows 0..6 (below baseSizeWall). Wall items use rows 7..13, where
        /// the last row is baseSizeY itself as ChkData tests it.
        /// </summary>
        public const int baseSizeY = 13;
        public const int baseSizeWall = 7;
        /// <summary>
        /// Cells added on each side per expansion step.
        /// </summary>
        public const int baseSizeExpansion = 3;

        /// <summary>
        /// Full width after expansion. With isExpCunt 1 it is 12 + 3*2*1 = 18.
        /// </summary>
        public int GetBaseSizeXExp()
        {
            return baseSizeX + baseSizeExpansion * 2 * isExpCunt;
        }

        /// <summary>
        /// Leftmost x after expansion, -3 for isExpCunt 1. ChkData rejects any x below it.
        /// </summary>
        public int GetBaseSizeXStartExp()
        {
            return -(baseSizeExpansion * isExpCunt);
        }

        /// <summary>
        /// Exclusive right edge after expansion: 12 + 3*1 = 15 for isExpCunt 1, so from -3 the
        /// width is 18. ChkData requires x + hit width to stay within it.
        /// </summary>
        public int GetBaseSizeXExpPoint()
        {
            return baseSizeX + baseSizeExpansion * isExpCunt;
        }

        /// <summary>
        /// Height does not grow with expansion.
        /// </summary>
        public int GetBaseSizeYExp()
        {
            return baseSizeY;
        }

        /// <summary>
        /// Parses a Base64 layout. When inExpCnt is not -1, it replaces the stored expansion count
        /// and so changes the bounds ChkData applies to every record. Returns true for a V1 or V2
        /// tag even if records are dropped, and false for any other tag, leaving the state
        /// unchanged. Input that is not valid Base64 makes Convert.FromBase64String throw before
        /// any state changes.
        /// </summary>
        public bool SetMapData(string inData, int inExpCnt = -1)
        {
            bool ret = false;

            byte[] bytes = System.Convert.FromBase64String(inData);
            string editString = System.Text.Encoding.UTF8.GetString(bytes);

            Debug.Log(editString + ":" + inData);

            string[] tmpString = editString.Split(',');
            if (tmpString == null)
            {
                return false;
            }
            if (tmpString.Length == 0)
            {
                return false;
            }

            int tmpCunt = 0;
            // V1 layout: tag, expansion count, wall, floor, then groups of four fields per item
            // (id, x, y, direction). V1 items carry no parent and get no isUeds grid.
            if (tmpString[tmpCunt].Equals("V1"))
            {
                tmpCunt++;
                // With fewer than four fields, the tag alone is accepted: ret is still true and
                // the current state is kept.
                if (tmpString.Length >= 4)
                {
                    int tmpCunt2 = 0;

                    // The override applies only when the stored count parses. A non-numeric count
                    // field leaves isExpCunt as it was and ignores inExpCnt.
                    if (GetInt(tmpString, tmpCunt, out tmpCunt2) == true)
                    {
                        isExpCunt = tmpCunt2;
                        if (inExpCnt != -1)
                        {
                            isExpCunt = inExpCnt;
                        }
                    }
                    tmpCunt++;

                    if (GetInt(tmpString, tmpCunt, out tmpCunt2) == true)
                    {
                        // The raw field text is stored, not the parsed number, so a leading zero
                        // or plus sign accepted by int.TryParse is kept.
                        isWall = tmpString[tmpCunt];
                    }
                    tmpCunt++;

                    if (GetInt(tmpString, tmpCunt, out tmpCunt2) == true)
                    {
                        isFloor = tmpString[tmpCunt];
                    }
                    tmpCunt++;

                    // Existing placements are cleared only once the header has been read.
                    isArrangements.Clear();
                    // The test i + 3 < Length admits only complete groups. With 10 fields, the
                    // group at 4..7 is read and the trailing two fields are ignored.
                    for (int i = tmpCunt; (i + 3) < tmpString.Length; i += 4)
                    {
                        string tmpInteriorID = tmpString[i];

                        int tmpVecX = 0;
                        if (GetInt(tmpString, i + 1, out tmpCunt2) == true)
                        {
                            tmpVecX = tmpCunt2;
                        }
                        else
                        {
                            // A non-numeric coordinate or direction ends parsing. Later records
                            // are lost, while those already read stay.
                            break;
                        }

                        int tmpVecY = 0;
                        if (GetInt(tmpString, i + 2, out tmpCunt2) == true)
                        {
                            tmpVecY = tmpCunt2;
                        }
                        else
                        {
                            break;
                        }

                        int tmpVecDir = 0;
                        if (GetInt(tmpString, i + 3, out tmpCunt2) == true)
                        {
                            tmpVecDir = tmpCunt2;
                        }
                        else
                        {
                            break;
                        }

                        // The expansion count set above must be in place before this bounds check.
                        if (ChkData(tmpInteriorID, tmpVecX, tmpVecY, (InteriorFormat.Direction)tmpVecDir) == true)
                        {
                            // ChkData has already confirmed that this ID has a format.
                            InteriorFormat tmpInteriorFormat = InteriorManager.Instance.FindForItemID(tmpInteriorID);

                            Vector2Int tmpVect = new Vector2Int();
                            tmpVect.x = tmpVecX;
                            tmpVect.y = tmpVecY;

                            InteriorCell.Arrangement tmpArrangement = new InteriorCell.Arrangement();
                            tmpArrangement.isId = tmpInteriorID;
                            tmpArrangement.isPoints = tmpVect;
                            tmpArrangement.isDirection = (InteriorFormat.Direction)tmpVecDir;
                            tmpArrangement.isDataFormat = tmpInteriorFormat;
                            // Several placements of the same ID share one InteriorCell list.
                            if (isArrangements.ContainsKey(tmpInteriorID) == false)
                            {
                                InteriorCell tmpInteriorCell = new InteriorCell();
                                isArrangements.Add(tmpInteriorID, tmpInteriorCell);
                            }
                            isArrangements[tmpInteriorID].isArrangements.Add(tmpArrangement);
                        }
                        else
                        {
                            // Out-of-bounds or unknown items are logged and skipped rather than
                            // failing the parse.
                            Debug.Log(tmpInteriorID + ":" + tmpVecX + ":" + tmpVecY);
                        }
                    }
                }

                ret = true;
            }
            else if (tmpString[tmpCunt].Equals("V2"))
            {
                tmpCunt++;
                // V2 adds a parent flag per record: id, x, y, direction, flag. A flag of 1 is
                // followed by the parent's id, x, y and direction, matching what GetMapData
                // writes.
                if (tmpString.Length >= 4)
                {
                    int tmpCunt2 = 0;

                    if (GetInt(tmpString, tmpCunt, out tmpCunt2) == true)
                    {
                        isExpCunt = tmpCunt2;
                        if (inExpCnt != -1)
                        {
                            isExpCunt = inExpCnt;
                        }
                    }
                    tmpCunt++;

                    if (GetInt(tmpString, tmpCunt, out tmpCunt2) == true)
                    {
                        isWall = tmpString[tmpCunt];
                    }
                    tmpCunt++;

                    if (GetInt(tmpString, tmpCunt, out tmpCunt2) == true)
                    {
                        isFloor = tmpString[tmpCunt];
                    }
                    tmpCunt++;

                    isArrangements.Clear();
                    // The test i + 4 < Length guarantees only the five base fields. i is advanced
                    // by hand because records are five or nine fields long.
                    for (int i = tmpCunt; ((i + 4) < tmpString.Length);)
                    {
                        string tmpInteriorID = tmpString[i];
                        i++;

                        int tmpVecX = 0;
                        if (GetInt(tmpString, i, out tmpCunt2) == true)
                        {
                            tmpVecX = tmpCunt2;
                        }
                        else
                        {
                            break;
                        }
                        i++;

                        int tmpVecY = 0;
                        if (GetInt(tmpString, i, out tmpCunt2) == true)
                        {
                            tmpVecY = tmpCunt2;
                        }
                        else
                        {
                            break;
                        }
                        i++;

                        int tmpVecDir = 0;
                        if (GetInt(tmpString, i, out tmpCunt2) == true)
                        {
                            tmpVecDir = tmpCunt2;
                        }
                        else
                        {
                            break;
                        }
                        i++;

                        int tmpPearent = 0;
                        if (GetInt(tmpString, i, out tmpCunt2) == true)
                        {
                            tmpPearent = tmpCunt2;
                        }
                        else
                        {
                            break;
                        }
                        i++;

                        InteriorCell.Arrangement tmpArrangement;
                        // Any flag value other than 1 is treated as a root placement.
                        if (tmpPearent == 1)
                        {
                            tmpArrangement = new InteriorCell.Arrangement();

                            string tmpParentInteriorID = tmpString[i];
                            i++;

                            int tmpParentVecX = 0;
                            if (GetInt(tmpString, i, out tmpCunt2) == true)
                            {
                                tmpParentVecX = tmpCunt2;
                            }
                            else
                            {
                                break;
                            }
                            i++;

                            int tmpParentVecY = 0;
                            if (GetInt(tmpString, i, out tmpCunt2) == true)
                            {
                                tmpParentVecY = tmpCunt2;
                            }
                            else
                            {
                                break;
                            }
                            i++;

                            int tmpParentVecDir = 0;
                            if (GetInt(tmpString, i, out tmpCunt2) == true)
                            {
                                tmpParentVecDir = tmpCunt2;
                            }
                            else
                            {
                                break;
                            }
                            i++;

                            // The bounds check runs on the parent's position and direction, not
                            // the child's. The child is limited instead by having to fit on the
                            // parent's surface.
                            if (ChkData(tmpParentInteriorID, tmpParentVecX, tmpParentVecY, (InteriorFormat.Direction)tmpParentVecDir) == true)
                            {
                                // The parent must already be in isArrangements, so it has to
                                // appear earlier in the string. GetMapData ensures this by writing
                                // every root before any child.
                                InteriorCell.Arrangement tmpArrangementParent = GetParentArrangements(tmpParentInteriorID, tmpParentVecX, tmpParentVecY, (InteriorFormat.Direction)tmpParentVecDir);
                                if (tmpArrangementParent != null)
                                {
                                    InteriorFormat tmpInteriorFormat = InteriorManager.Instance.FindForItemID(tmpInteriorID);

                                    Vector2Int tmpVect = new Vector2Int();
                                    tmpVect.x = tmpVecX;
                                    tmpVect.y = tmpVecY;


                                    tmpArrangement = new InteriorCell.Arrangement();
                                    tmpArrangement.isId = tmpInteriorID;
                                    tmpArrangement.isPoints = tmpVect;
                                    tmpArrangement.isDirection = (InteriorFormat.Direction)tmpVecDir;
                                    tmpArrangement.isParent = tmpArrangementParent;
                                    tmpArrangement.isDataFormat = tmpInteriorFormat;
                                    // A child is kept only if its format exists and its hit area
                                    // lies inside the parent's image without covering a cell
                                    // another child already holds. Otherwise it is dropped without
                                    // a log.
                                    if ((tmpInteriorFormat != null) && (ChkDataParentChild(tmpArrangement, tmpArrangementParent) == true))
                                    {
                                        // Marking must follow the check so the next child on the
                                        // same parent sees these cells as used.
                                        SetDataParentChild(tmpArrangement, tmpArrangementParent);
                                        tmpArrangementParent.isChilds.Add(tmpArrangement);
                                        if (isArrangements.ContainsKey(tmpInteriorID) == false)
                                        {
                                            InteriorCell tmpInteriorCell = new InteriorCell();
                                            isArrangements.Add(tmpInteriorID, tmpInteriorCell);
                                        }
                                        isArrangements[tmpInteriorID].isArrangements.Add(tmpArrangement);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (ChkData(tmpInteriorID, tmpVecX, tmpVecY, (InteriorFormat.Direction)tmpVecDir) == true)
                            {
                                InteriorFormat tmpInteriorFormat = InteriorManager.Instance.FindForItemID(tmpInteriorID);

                                Vector2Int tmpVect = new Vector2Int();
                                tmpVect.x = tmpVecX;
                                tmpVect.y = tmpVecY;

                                // A root's occupancy grid is sized from its image for its
                                // direction and indexed [y, x]. For example, an image 4 wide and 3
                                // high gives bool[3, 4], all false until children are parsed.
                                Vector2Int tmpSize = tmpInteriorFormat.GetImage((InteriorFormat.Direction)tmpVecDir);


                                tmpArrangement = new InteriorCell.Arrangement();
                                tmpArrangement.isId = tmpInteriorID;
                                tmpArrangement.isPoints = tmpVect;
                                tmpArrangement.isDirection = (InteriorFormat.Direction)tmpVecDir;
                                tmpArrangement.isDataFormat = tmpInteriorFormat;
                                tmpArrangement.isUeds = new bool[tmpSize.y, tmpSize.x];
                                if (isArrangements.ContainsKey(tmpInteriorID) == false)
                                {
                                    InteriorCell tmpInteriorCell = new InteriorCell();
                                    isArrangements.Add(tmpInteriorID, tmpInteriorCell);
                                }
                                isArrangements[tmpInteriorID].isArrangements.Add(tmpArrangement);
                            }
                        }
                    }
                }

                ret = true;
            }
            else
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Returns the first placement of interiorId at exactly that cell and direction, or null.
        /// Parsing and AddInterior both use this triple to identify a parent.
        /// </summary>
        private InteriorCell.Arrangement GetParentArrangements(string interiorId, int vectX, int vectY, InteriorFormat.Direction direction)
        {
            InteriorCell.Arrangement tmpArrangement = null;

            if (isArrangements.ContainsKey(interiorId) == true)
            {
                foreach (InteriorCell.Arrangement tmpData in isArrangements[interiorId].isArrangements)
                {
                    if ((tmpData.isPoints.x == vectX) && (tmpData.isPoints.y == vectY) && (tmpData.isDirection == direction))
                    {
                        tmpArrangement = tmpData;
                        break;
                    }

                }
            }

            return tmpArrangement;
        }

        /// <summary>
        /// Bounds check for one placement. It returns false for an unknown ID, when the hit area
        /// passes the expanded left or right edge, or when the item's rows leave its category's
        /// band. Example with isExpCunt 1 and hit width 2: x = 13 gives 15 and passes, while x = 14
        /// gives 16 &gt; 15 and fails.
        /// </summary>
        private bool ChkData(string interiorId, int vectX, int vectY, InteriorFormat.Direction direction)
        {
            bool ret = false;

            InteriorFormat tmpInteriorFormat = InteriorManager.Instance.FindForItemID(interiorId);
            if (tmpInteriorFormat == null)
            {
                return ret;
            }
            // Hit size depends on direction, so the same item may fit facing one way and not
            // another.
            Vector2Int tmpSize = tmpInteriorFormat.GetHitSize(direction);
            if (-(baseSizeExpansion * isExpCunt) > vectX)
            {
                return ret;
            }
            if ((baseSizeX + baseSizeExpansion * isExpCunt) < (vectX + tmpSize.x))
            {
                return ret;
            }

            // Categories not listed here leave ret false.
            switch (tmpInteriorFormat.category)
            {
                case Category.Furniture:
                    {
                        // Floor band: every row from vectY to vectY + height - 1 must lie in 0..6.
                        // Height 2 at y = 5 covers rows 5 and 6 and passes; at y = 6 it reaches
                        // row 7 and fails.
                        if ((0 > vectY) || ((vectY + tmpSize.y - 1) >= baseSizeWall))
                        {
                        }
                        else
                        {
                            ret = true;
                        }
                        break;
                    }

                case Category.Sundries:
                    {
                        if ((0 > vectY) || ((vectY + tmpSize.y - 1) >= baseSizeWall))
                        {
                        }
                        else
                        {
                            ret = true;
                        }
                        break;
                    }

                case Category.Rug:
                    {
                        if ((0 > vectY) || ((vectY + tmpSize.y - 1) >= baseSizeWall))
                        {
                        }
                        else
                        {
                            ret = true;
                        }
                        break;
                    }

                case Category.Wall:
                    {
                        // Wall band: the top row must be at least baseSizeWall and the bottom row
                        // at most baseSizeY, giving rows 7..13. Height 3 at y = 11 ends on row 13
                        // and passes.
                        if (((baseSizeWall) > vectY) || (baseSizeY < (vectY + tmpSize.y - 1)))
                        {
                        }
                        else
                        {
                            ret = true;
                        }
                        break;
                    }
            }

            return ret;

        }

        /// <summary>
        /// Decides whether a child fits on a parent. The offset d is the child point minus the
        /// parent point. The child's hit area must lie inside the parent's image with d.x &gt;= 0
        /// and d.y &gt;= 1, so the parent's row 0 is never used, and must cover no isUeds cell
        /// already true. Example: parent at (2,3) with image 4 by 3 and child at (3,4) with hit 2
        /// by 1 give d = (1,1). Since 1+2 &lt;= 4 and 1+1 &lt;= 3, cells [1,1] and [1,2] are then
        /// tested.
        /// </summary>
        private bool ChkDataParentChild(InteriorCell.Arrangement arrgChild, InteriorCell.Arrangement arrgParent)
        {
            bool ret = false;

            Vector2Int tmpVector = arrgChild.isPoints - arrgParent.isPoints;
            Vector2Int tmpVectorInPattern = arrgChild.isDataFormat.GetHitSize(arrgChild.isDirection);
            Vector2Int tmpVectorParentPattern = arrgParent.isDataFormat.GetImage(arrgParent.isDirection);
            if ((tmpVector.x >= 0) && ((tmpVectorParentPattern.x) >= (tmpVector.x + tmpVectorInPattern.x)))
            {
                if ((tmpVector.y >= 1) && ((tmpVectorParentPattern.y) >= (tmpVector.y + tmpVectorInPattern.y)))
                {
                    ret = true;
                    // Both loops stop at the smaller of the hit area and the grid dimensions.
                    for (int iy = tmpVector.y; iy < arrgParent.isUeds.GetLength(0); iy++)
                    {
                        if (iy >= (tmpVector.y + tmpVectorInPattern.y))
                        {
                            break;
                        }

                        for (int ix = tmpVector.x; ix < arrgParent.isUeds.GetLength(1); ix++)
                        {
                            if (ix >= (tmpVector.x + tmpVectorInPattern.x))
                            {
                                break;
                            }

                            if (arrgParent.isUeds[iy, ix] == true)
                            {
                                ret = false;
                                // This leaves only the inner loop, but ret stays false because
                                // nothing sets it back to true.
                                break;
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Marks the same rectangle that ChkDataParentChild tested as used in the parent's isUeds.
        /// Call it only after that check has passed.
        /// </summary>
        private void SetDataParentChild(InteriorCell.Arrangement arrgChild, InteriorCell.Arrangement arrgParent)
        {

            Vector2Int tmpVector = arrgChild.isPoints - arrgParent.isPoints;
            Vector2Int tmpVectorInPattern = arrgChild.isDataFormat.GetHitSize(arrgChild.isDirection);
            Vector2Int tmpVectorParentPattern = arrgParent.isDataFormat.GetImage(arrgParent.isDirection);

            for (int iy = tmpVector.y; iy < arrgParent.isUeds.GetLength(0); iy++)
            {
                if (iy >= (tmpVector.y + tmpVectorInPattern.y))
                {
                    break;
                }

                for (int ix = tmpVector.x; ix < arrgParent.isUeds.GetLength(1); ix++)
                {
                    if (ix >= (tmpVector.x + tmpVectorInPattern.x))
                    {
                        break;
                    }

                    arrgParent.isUeds[iy, ix] = true;
                }
            }
        }

        /// <summary>
        /// Reads field inCunt as an int. It returns false with inData 0 when the index is past the
        /// end, the field is null or empty, or int.TryParse fails.
        /// </summary>
        private bool GetInt(string[] inStrings, int inCunt, out int inData)
        {
            bool ret = false;
            inData = 0;

            if (inStrings.Length > inCunt)
            {
                if (string.IsNullOrEmpty(inStrings[inCunt]) == false)
                {
                    int tmpCunt = 0;
                    if (int.TryParse(inStrings[inCunt], out tmpCunt) == true)
                    {
                        inData = tmpCunt;
                        ret = true;
                    }
                }
            }

            return ret;
        }


        /// <summary>
        /// Serializes to the V2 layout that SetMapData reads and returns it Base64-encoded, so a
        /// layout loaded from V1 is saved back as V2.
        /// </summary>
        public string GetMapData()
        {
            List<string> tmpStringsList = new List<string>();

            // Header order must stay tag, expansion count, wall, floor for SetMapData.
            tmpStringsList.Add("V2");
            tmpStringsList.Add(isExpCunt.ToString());
            tmpStringsList.Add(isWall);
            tmpStringsList.Add(isFloor);


            //parentからの名簿作成
            foreach (InteriorCell interiorCell in isArrangements.Values)
            {
                foreach (InteriorCell.Arrangement arrangement in interiorCell.isArrangements)
                {

                    // The first pass writes every root, so each parent exists before any child
                    // when the string is parsed again.
                    if (arrangement.isParent == null)
                    {
                        tmpStringsList.Add(arrangement.isId.ToString());
                        tmpStringsList.Add(arrangement.isPoints.x.ToString());
                        tmpStringsList.Add(arrangement.isPoints.y.ToString());
                        switch (arrangement.isDirection)
                        {
                            // Direction codes written: Front 1, Back 2, Right 4, Left 8.
                            // SetMapData casts the number straight back to the enum.
                            case Project.Common.InteriorData.InteriorFormat.Direction.Front: tmpStringsList.Add("1"); break;
                            case Project.Common.InteriorData.InteriorFormat.Direction.Back: tmpStringsList.Add("2"); break;
                            case Project.Common.InteriorData.InteriorFormat.Direction.Left: tmpStringsList.Add("8"); break;
                            case Project.Common.InteriorData.InteriorFormat.Direction.Right: tmpStringsList.Add("4"); break;
                            // FrontBack writes its enum value, which SetMapData casts back.
                            case Project.Common.InteriorData.InteriorFormat.Direction.FrontBack: tmpStringsList.Add(((int)arrangement.isDirection).ToString()); break;
                        }
                        // Flag 0 marks a root, and no parent fields follow.
                        tmpStringsList.Add("0");
                    }
                }
            }

            foreach (InteriorCell interiorCell in isArrangements.Values)
            {
                foreach (InteriorCell.Arrangement arrangement in interiorCell.isArrangements)
                {

                    // The second pass writes children. Each is followed by flag 1 and its parent's
                    // id, point and direction, which GetParentArrangements matches on.
                    if (arrangement.isParent != null)
                    {
                        tmpStringsList.Add(arrangement.isId.ToString());
                        tmpStringsList.Add(arrangement.isPoints.x.ToString());
                        tmpStringsList.Add(arrangement.isPoints.y.ToString());
                        switch (arrangement.isDirection)
                        {
                            case Project.Common.InteriorData.InteriorFormat.Direction.Front: tmpStringsList.Add("1"); break;
                            case Project.Common.InteriorData.InteriorFormat.Direction.Back: tmpStringsList.Add("2"); break;
                            case Project.Common.InteriorData.InteriorFormat.Direction.Left: tmpStringsList.Add("8"); break;
                            case Project.Common.InteriorData.InteriorFormat.Direction.Right: tmpStringsList.Add("4"); break;
                            case Project.Common.InteriorData.InteriorFormat.Direction.FrontBack: tmpStringsList.Add(((int)arrangement.isDirection).ToString()); break;
                        }
                        tmpStringsList.Add("1");

                        tmpStringsList.Add(arrangement.isParent.isId.ToString());
                        tmpStringsList.Add(arrangement.isParent.isPoints.x.ToString());
                        tmpStringsList.Add(arrangement.isParent.isPoints.y.ToString());
                        switch (arrangement.isParent.isDirection)
                        {
                            case Project.Common.InteriorData.InteriorFormat.Direction.Front: tmpStringsList.Add("1"); break;
                            case Project.Common.InteriorData.InteriorFormat.Direction.Back: tmpStringsList.Add("2"); break;
                            case Project.Common.InteriorData.InteriorFormat.Direction.Left: tmpStringsList.Add("8"); break;
                            case Project.Common.InteriorData.InteriorFormat.Direction.Right: tmpStringsList.Add("4"); break;
                            case Project.Common.InteriorData.InteriorFormat.Direction.FrontBack: tmpStringsList.Add(((int)arrangement.isParent.isDirection).ToString()); break;
                        }
                    }
                }
            }

            string tmpString = String.Join(",", tmpStringsList.ToArray());
            Debug.Log(tmpString);
            return InteriorDataEncode(tmpString);
        }

        /// <summary>
        /// Adds one placement unless an equivalent one exists. With no parent ID, any root at
        /// inVect counts as a match. With a parent ID, a child at inVect whose parent sits at
        /// inVectParent counts. Only id, direction, point and parent link are set on the new
        /// placement.
        /// </summary>
        public void AddInterior(string inInteriorID, Vector2Int inVect, InteriorFormat.Direction inDirection, string inInteriorIDParent, Vector2Int inVectParent, InteriorFormat.Direction inDirectionParent)
        {
            if (isArrangements.ContainsKey(inInteriorID) == true)
            {
                InteriorCell interiorCell = isArrangements[inInteriorID];
                bool tmpBool = false;

                for (int ii = 0; ii < interiorCell.isArrangements.Count; ii++)
                {
                    if (interiorCell.isArrangements[ii].isPoints == inVect)
                    {
                        // A root at the same point does not block adding a child there; the
                        // continue skips it when a parent ID is given.
                        if (interiorCell.isArrangements[ii].isParent == null)
                        {
                            if (string.IsNullOrEmpty(inInteriorIDParent) == false)
                            {
                                continue;
                            }
                            {
                                tmpBool = true;
                                break;
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(inInteriorIDParent) == false)
                            {
                                if (interiorCell.isArrangements[ii].isParent.isPoints == inVectParent)
                                {
                                    tmpBool = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (tmpBool == false)
                {
                    InteriorCell.Arrangement arrg = new InteriorCell.Arrangement();
                    arrg.isId = inInteriorID;
                    arrg.isDirection = inDirection;
                    arrg.isPoints = inVect;

                    if (string.IsNullOrEmpty(inInteriorIDParent) == false)
                    {
                        // The parent is looked up by ID, point and direction, so it must already
                        // be in isArrangements.
                        InteriorCell.Arrangement arrgParent = GetParentArrangements(inInteriorIDParent, inVectParent.x, inVectParent.y, inDirectionParent);
                        bool isFind = false;
                        // A child with the same ID and point is not added to isChilds twice, but
                        // the new placement is still linked to the parent and added to the cell
                        // below.
                        for (int ii = 0; ii < arrgParent.isChilds.Count; ii++)
                        {
                            InteriorCell.Arrangement arrgParentChildren = arrgParent.isChilds[ii];
                            if (string.Compare(arrgParentChildren.isId, arrg.isId) == 0)
                            {
                                if (arrgParentChildren.isPoints == arrg.isPoints)
                                {
                                    isFind = true;
                                    break;
                                }
                            }
                        }

                        if (isFind == false)
                        {
                            arrgParent.isChilds.Add(arrg);
                        }

                        arrg.isParent = arrgParent;
                    }

                    interiorCell.isArrangements.Add(arrg);
                    return;
                }

            }
            else
            {
                // First placement of this ID: a new cell is created and registered under it.
                InteriorCell interiorCell = new InteriorCell();
                InteriorCell.Arrangement arrg = new InteriorCell.Arrangement();
                arrg.isId = inInteriorID;
                arrg.isDirection = inDirection;
                arrg.isPoints = inVect;
                if (string.IsNullOrEmpty(inInteriorIDParent) == false)
                {
                    InteriorCell.Arrangement arrgParent = GetParentArrangements(inInteriorIDParent, inVectParent.x, inVectParent.y, inDirectionParent);
                    bool isFind = false;
                    for (int ii = 0; ii < arrgParent.isChilds.Count; ii++)
                    {
                        InteriorCell.Arrangement arrgParentChildren = arrgParent.isChilds[ii];
                        if (string.Compare(arrgParentChildren.isId, arrg.isId) == 0)
                        {
                            if (arrgParentChildren.isPoints == arrg.isPoints)
                            {
                                isFind = true;
                                break;
                            }
                        }
                    }

                    if (isFind == false)
                    {
                        arrgParent.isChilds.Add(arrg);
                    }

                    arrg.isParent = arrgParent;
                }

                interiorCell.isArrangements.Add(arrg);

                isArrangements.Add(inInteriorID, interiorCell);
            }
        }

        /// <summary>
        /// Removes the placement of inInteriorID at inVect whose parent sits at inVectParent, and
        /// recursively all its children, passing its own point as their parent point. Only
        /// placements that have a parent can match here.
        /// </summary>
        public void DelInterior(string inInteriorID, Vector2Int inVect, Vector2Int inVectParent)
        {
            InteriorCell.Arrangement arrg = null;
            if (isArrangements.ContainsKey(inInteriorID) == true)
            {
                InteriorCell tmpInteriorCell = isArrangements[inInteriorID];
                for (int ii = 0; ii < tmpInteriorCell.isArrangements.Count; ii++)
                {
                    if (tmpInteriorCell.isArrangements[ii].isPoints == inVect)
                    {
                        if (tmpInteriorCell.isArrangements[ii].isParent != null)
                        {
                            if (tmpInteriorCell.isArrangements[ii].isParent.isPoints == inVectParent)
                            {
                                arrg = tmpInteriorCell.isArrangements[ii];
                                break;
                            }
                        }
                    }
                }

                if (arrg != null)
                {
                    for (int ii = 0; ii < arrg.isChilds.Count; ii++)
                    {
                        InteriorCell.Arrangement arrgChild = arrg.isChilds[ii];
                        DelInterior(arrgChild.isId, arrgChild.isPoints, arrg.isPoints);
                    }
                    tmpInteriorCell.isArrangements.Remove(arrg);
                    // An emptied cell's key is removed, so BackupToDiff counts that ID as gone.
                    if (tmpInteriorCell.isArrangements.Count == 0)
                    {
                        isArrangements.Remove(inInteriorID);
                    }
                }
            }
        }

        /// <summary>
        /// Snapshot for BackupToDiff. Call it before editing so the diff covers the edits made
        /// since.
        /// </summary>
        public void Backup()
        {
            isOldWall = isWall;
            isOldFloor = isFloor;
            isOldArrangements = new Dictionary<string, InteriorCell>();
            foreach (KeyValuePair<string, InteriorCell> tmpPair in isArrangements)
            {
                InteriorCell tmpInteriorCell = new InteriorCell();
                // The list is new, but it holds the same Arrangement references.
                tmpInteriorCell.isArrangements.AddRange(tmpPair.Value.isArrangements);
                isOldArrangements.Add(tmpPair.Key, tmpInteriorCell);
            }
        }

        /// <summary>
        /// Builds the save string plus per-ID count changes against the last Backup. A wall or
        /// floor change reports the new ID as added and the old one as removed, each with count 1.
        /// </summary>
        public Diff BackupToDiff()
        {
            Diff tmpDiff = new Diff();

            tmpDiff.isInteriors = GetMapData();

            if (isFloor.Equals(isOldFloor) == false)
            {
                Diff.Item tmpItem = new Diff.Item();
                tmpItem.isInteriorID = isFloor;
                tmpItem.isCnt = 1;
                tmpDiff.isAdds.Add(tmpItem);

                tmpItem = new Diff.Item();
                tmpItem.isInteriorID = isOldFloor;
                tmpItem.isCnt = 1;
                tmpDiff.isDells.Add(tmpItem);
            }

            if (isWall.Equals(isOldWall) == false)
            {
                Diff.Item tmpItem = new Diff.Item();
                tmpItem.isInteriorID = isWall;
                tmpItem.isCnt = 1;
                tmpDiff.isAdds.Add(tmpItem);

                tmpItem = new Diff.Item();
                tmpItem.isInteriorID = isOldWall;
                tmpItem.isCnt = 1;
                tmpDiff.isDells.Add(tmpItem);
            }

            // Only counts are compared, not positions, so moving an item yields no entry. Example:
            // 3 before and 5 now adds 2; 4 before and 1 now removes 3.
            foreach (string tmpKey in isArrangements.Keys)
            {
                if (isOldArrangements.ContainsKey(tmpKey) == true)
                {
                    if (isArrangements[tmpKey].isArrangements.Count > isOldArrangements[tmpKey].isArrangements.Count)
                    {
                        Diff.Item tmpItem = new Diff.Item();
                        tmpItem.isInteriorID = tmpKey;
                        tmpItem.isCnt = isArrangements[tmpKey].isArrangements.Count - isOldArrangements[tmpKey].isArrangements.Count;
                        tmpDiff.isAdds.Add(tmpItem);
                    }
                    else if (isArrangements[tmpKey].isArrangements.Count < isOldArrangements[tmpKey].isArrangements.Count)
                    {
                        Diff.Item tmpItem = new Diff.Item();
                        tmpItem.isInteriorID = tmpKey;
                        tmpItem.isCnt = isOldArrangements[tmpKey].isArrangements.Count - isArrangements[tmpKey].isArrangements.Count;
                        tmpDiff.isDells.Add(tmpItem);
                    }
                }
                else
                {
                    Diff.Item tmpItem = new Diff.Item();
                    tmpItem.isInteriorID = tmpKey;
                    tmpItem.isCnt = isArrangements[tmpKey].isArrangements.Count;
                    tmpDiff.isAdds.Add(tmpItem);
                }
            }

            // IDs present only in the snapshot are reported as removed with their whole old count.
            foreach (string tmpKey in isOldArrangements.Keys)
            {
                if (isArrangements.ContainsKey(tmpKey) == false)
                {
                    Diff.Item tmpItem = new Diff.Item();
                    tmpItem.isInteriorID = tmpKey;
                    tmpItem.isCnt = isOldArrangements[tmpKey].isArrangements.Count;
                    tmpDiff.isDells.Add(tmpItem);
                }
            }

            return tmpDiff;
        }


        /// <summary>
        /// All placements of one item ID.
        /// </summary>
        public class InteriorCell
        {
            public List<Arrangement> isArrangements = new List<Arrangement>();

            public class Arrangement
            {
                public string isId;
                /// <summary>
                /// Absolute grid cell of the placement. For a child, its offset from the parent's
                /// point locates it on the parent's surface.
                /// </summary>
                public Vector2Int isPoints;
                public InteriorFormat.Direction isDirection;
                public InteriorFormat isDataFormat;
                /// <summary>
                /// The parent link and the parent's child list are filled together by parsing and
                /// AddInterior. GetMapData writes children from isParent.
                /// </summary>
                public Arrangement isParent = null;
                public List<Arrangement> isChilds = new List<Arrangement>();
                /// <summary>
                /// Occupancy of this item's surface, indexed [y, x] and sized from its image. It is
                /// allocated only for V2 root placements and set by SetDataParentChild.
                /// </summary>
                public bool[,] isUeds;
            }
        }

        /// <summary>
        /// Result of BackupToDiff: the encoded layout and the per-ID counts added and removed.
        /// </summary>
        public class Diff
        {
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
        /// Encodes as UTF-8 then Base64, the inverse of the decoding at the top of SetMapData.
        /// </summary>
        public static string InteriorDataEncode(string text)
        {
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text));
        }
    }
}
