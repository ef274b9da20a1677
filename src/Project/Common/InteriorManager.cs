/*
 * Loads the interior item master table once and answers lookups by item id. The first read of
 * Instance creates the single object and calls LoadData. LoadData splits the master text into
 * comma-separated rows and turns each row after the first three into an
 * InteriorData.InteriorFormat. Each entry is stored in the static isDatas dictionary, keyed by the
 * row's first field. FindForItemID and GetList read that dictionary, while GetClassificationNo
 * maps a classification to a fixed number without touching it.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

namespace Project.Common
{
    public class InteriorManager
    {
        public static InteriorManager Instance
        {
            get
            {
                // m_instance is set before LoadData runs, so a missing master asset leaves an
                // empty table that later reads of Instance do not try to load again.
                if (m_instance == null)
                {
                    m_instance = new InteriorManager();
                    LoadData();
                }
                return m_instance;
            }
        }

        // ‰∏ÄÊã¨Ë™≠„ÅøËæº„Åø
        private static void LoadData()
        {
            TextAsset DataFile = DataManager.Instance.GetInteriorMaster("InteriorMaster");
            // When the master asset is null nothing is loaded; FindForItemID then returns null and
            // GetList returns an empty list.
            if (DataFile != null)
            {
                List<string[]> DataList = new List<string[]>();
                StringReader Reader = new StringReader(DataFile.text);
                // Reads every line to the end of the text and splits on plain commas with no
                // quoting, so a field cannot contain a comma.
                while (Reader.Peek() > -1)
                {
                    string line = Reader.ReadLine();
                    DataList.Add(line.Split(','));
                }
                // Starts at index 3, so the first three lines are skipped as headers.
                for (int i = 3; i < DataList.Count; ++i)
                {
                    InteriorData.InteriorFormat isData = new InteriorData.InteriorFormat();
                    // count walks the columns in order, so a row needs at least 38 fields or
                    // indexing throws. Fields 0 to 7 hold the ids, names and first three integers;
                    // 8 to 11 hold category, classification, direction and action; 12 to 15 hold
                    // the flags and sale point; 16 to 31 hold eight x/y pairs; and 32 to 37 hold
                    // the six turnParts.
                    int count = 0;
                    isData.itemId = DataList[i][count++];
                    isData.groupID = DataList[i][count++];
                    isData.packID = DataList[i][count++];
                    isData.interiorName_jpn = DataList[i][count++];
                    isData.interiorName_eng = DataList[i][count++];
                    // int.Parse throws on an empty or non-numeric cell, which stops the whole load
                    // at that row.
                    isData.rarity = int.Parse(DataList[i][count++]);
                    isData.displayOrder = int.Parse(DataList[i][count++]);
                    isData.idx = int.Parse(DataList[i][count++]);
                    isData.category = GetCategory(int.Parse(DataList[i][count++]));
                    isData.classification = InteriorData.InteriorFormat.GetClassification(DataList[i][count++]);
                    isData.direction = InteriorData.InteriorFormat.GetDirection(DataList[i][count++]);
                    isData.action = InteriorData.InteriorFormat.GetAction(DataList[i][count++]);
                    isData.isPedestal = int.Parse(DataList[i][count++]);
                    isData.isOrnament = int.Parse(DataList[i][count++]);
                    isData.salePointType = DataList[i][count++];
                    isData.salePointNum = int.Parse(DataList[i][count++]);
                    // Each pair reads x before y from two adjacent columns; for example, sizeFix
                    // takes columns 16 and 17.
                    isData.sizeFix = new Vector2Int { x = int.Parse(DataList[i][count++]), y = int.Parse(DataList[i][count++]) };
                    isData.hitFix = new Vector2Int { x = int.Parse(DataList[i][count++]), y = int.Parse(DataList[i][count++]) };
                    isData.originPosFix = new Vector2Int { x = int.Parse(DataList[i][count++]), y = int.Parse(DataList[i][count++]) };
                    isData.startPosFix = new Vector2Int { x = int.Parse(DataList[i][count++]), y = int.Parse(DataList[i][count++]) };
                    isData.sizeFluc = new Vector2Int { x = int.Parse(DataList[i][count++]), y = int.Parse(DataList[i][count++]) };
                    isData.hitFluc = new Vector2Int { x = int.Parse(DataList[i][count++]), y = int.Parse(DataList[i][count++]) };
                    isData.originPosFluc = new Vector2Int { x = int.Parse(DataList[i][count++]), y = int.Parse(DataList[i][count++]) };
                    isData.startPosFluc = new Vector2Int { x = int.Parse(DataList[i][count++]), y = int.Parse(DataList[i][count++]) };
                    // The six turnParts values go into a new list in column order.
                    isData.turnParts = new List<int>();
                    isData.turnParts.Add(int.Parse(DataList[i][count++]));
                    isData.turnParts.Add(int.Parse(DataList[i][count++]));
                    isData.turnParts.Add(int.Parse(DataList[i][count++]));
                    isData.turnParts.Add(int.Parse(DataList[i][count++]));
                    isData.turnParts.Add(int.Parse(DataList[i][count++]));
                    isData.turnParts.Add(int.Parse(DataList[i][count++]));

                    // The key is column 0, the same value as itemId. A repeated id makes Add throw
                    // and ends the load.
                    isDatas.Add(DataList[i][0], isData);
                }
            }
        }

        // „Ç´„ÉÜ„Ç¥„É™„Éº
        private static InteriorData.Category GetCategory(int value)
        {
            // Codes 1 to 4 map to Furniture, Sundries, Wall and Rug; 0 and any other value fall
            // back to NewItem.
            InteriorData.Category cat = InteriorData.Category.NewItem;

            switch (value)
            {
                case 1: cat = InteriorData.Category.Furniture; break;
                case 2: cat = InteriorData.Category.Sundries; break;
                case 3: cat = InteriorData.Category.Wall; break;
                case 4: cat = InteriorData.Category.Rug; break;
                default: break;
            }
            return cat;
        }

        // Ê§úÁ¥¢
        public InteriorData.InteriorFormat FindForItemID(string itemID)
        {
            InteriorData.InteriorFormat isData = null;

            // An unknown id returns null rather than throwing, but a null itemID throws from
            // ContainsKey.
            if (isDatas.ContainsKey(itemID))
            {
                isData = isDatas[itemID];
            }
            return isData;
        }

        // ‰øùÊåÅ„Åó„Å¶„ÅÑ„Çã„Ç§„É≥„ÉÜ„É™„Ç¢„É™„Çπ„Éà„ÇíÂèñÂæó
        public List<InteriorData.InteriorFormat> GetList()
        {
            // Returns a new list on each call, so callers can sort or change it without touching
            // the table, though the entries themselves are shared. Its order follows the
            // dictionary, not displayOrder.
            return new List<InteriorData.InteriorFormat>(isDatas.Values);
        }

        // ÂÆ∂ÂÖ∑ÈÖçÁΩÆÂèØËÉΩÊï∞Âèñ
        public int GetClassificationNo(InteriorData.Classification type)
        {
            // The hundreds digit groups the classifications and the tens digit orders them within
            // a group. 1 covers Table to FurnitureOthers, 2 covers Ornament to OthersOther, 3
            // covers Window to WallOther, and 4 covers Rugs and FloorPanel. For example, Chair
            // gives 120, and any unlisted value gives -1.
            switch (type)
            {
                case InteriorData.Classification.Table:
                    return 110;
                case InteriorData.Classification.Chair:
                    return 120;
                case InteriorData.Classification.ShelfCloset:
                    return 130;
                case InteriorData.Classification.Electronics:
                    return 140;
                case InteriorData.Classification.Proof:
                    return 150;
                case InteriorData.Classification.Bed:
                    return 160;
                case InteriorData.Classification.FurnitureOthers:
                    return 190;
                case InteriorData.Classification.Ornament:
                    return 210;
                case InteriorData.Classification.Food:
                    return 220;
                case InteriorData.Classification.Plants:
                    return 230;
                case InteriorData.Classification.Clothing:
                    return 240;
                case InteriorData.Classification.Music:
                    return 250;
                case InteriorData.Classification.SportsOutdoor:
                    return 260;
                case InteriorData.Classification.Toy:
                    return 270;
                case InteriorData.Classification.OthersOther:
                    return 290;
                case InteriorData.Classification.Window:
                    return 310;
                case InteriorData.Classification.Door:
                    return 320;
                case InteriorData.Classification.Wallpaper:
                    return 330;
                case InteriorData.Classification.WallAppliances:
                    return 340;
                case InteriorData.Classification.WallGoods:
                    return 350;
                case InteriorData.Classification.WallOther:
                    return 390;
                case InteriorData.Classification.Rugs:
                    return 410;
                case InteriorData.Classification.FloorPanel:
                    return 420;
                default:
                    return -1;
            }
        }


        /// <summary>
        /// Created lazily by Instance.
        /// </summary>
        private static InteriorManager m_instance = null;
        /// <summary>
        /// Static and filled only by LoadData, which runs on the first read of Instance.
        /// </summary>
        private static Dictionary<string, InteriorData.InteriorFormat> isDatas = new Dictionary<string, InteriorData.InteriorFormat>();
    }

}
