/*
 * Describes interior items: InteriorFormat holds one item's values, and its static helpers turn
 * string codes into Direction, Action and Classification values. A Classification then yields a
 * placement rule (HitLevel) and a Japanese display name. A Direction picks which stored size to
 * use for the image and the hit area. Direction values also act as bit masks, which
 * DirectionEnable tests. ReuseInteriorCellData carries one list cell's item, tap state, icon type
 * and list controller.
 */
using Project.Home;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Project.Common
{
    /// <summary>
    /// インテリア情報
    /// </summary>
    public class InteriorData
    {
        /// <summary>
        /// インテリア情報構造体
        /// </summary>
        [Serializable]
        public class InteriorFormat
        {
            /// <summary>
            /// インテリアアクション種類
            /// </summary>
            public enum Action
            {
                Non, //未定義
                Sit, //座る、寝る
                Watch, //観覧類
                Heart //愛でる類
            };

            /// <summary>
            /// インテリア方向
            /// </summary>
            public enum Direction
            {
                /// <summary>
                /// Each value equals the sum of its parts' bits: Front 1, Back 2, Right 4, Left 8.
                /// For example, FrontBackRight is 1+2+4 = 7 and FrontBackLeftRight is 15.
                /// Reordering or inserting values would break both the bit test in DirectionEnable
                /// and the string codes in GetDirection, which match these numbers.
                /// </summary>
                Non, //未定義
                Front, //正面
                Back, //背面
                FrontBack, //正面・背面
                Right, //右向き
                FrontRight, //正面・右向き
                BackRight, //背面・右向き
                FrontBackRight, //正面・背面・右向き
                Left, //左向き
                FrontLeft, //正面・左向き
                BackLeft, //背面・左向き
                FrontBackLeft, //正面・背面・左向き
                LeftRight, //左右向き
                FrontLeftRight, //正面・左右向き
                BackLeftRight, //背面・左右向き
                FrontBackLeftRight, //正面・背面・左右向き
            };

            /// <summary>
            /// あたり判定の種類
            /// </summary>
            public enum HitLevel
            {
                /// <summary>
                /// GetHitLevel picks one of these from the classification; Non comes back for
                /// wallpaper, floor panels and any classification it does not list.
                /// </summary>
                Non,
                FloorUp, // 床上のみ配置可能
                FurnitureFloor, // 家具に配置可能
                FurnitureWall, // 壁家具に配置可能
                FurnitureUp, // 家具の上配置可能
            }

            /// <summary>
            /// ターンが可能な部位
            /// </summary>
            public enum TurnParts
            {
                a,
                b,
                c,
                d,
                e,
                f
            }

            /// <summary>
            /// String fields start as String.Empty and the numeric ones below at -1 or zero
            /// vectors, values that stay whenever a field is never assigned.
            /// </summary>
            public string itemId = String.Empty;
            public string groupID = String.Empty;
            public string packID = String.Empty;
            public string interiorName_jpn = String.Empty;
            public string interiorName_eng = String.Empty;
            public int rarity = -1;
            public int displayOrder = -1;
            public int idx = -1;
            public string salePointType = String.Empty;
            public int salePointNum = -1;
            /// <summary>
            /// For size and hit, the Fix value serves Front and Back and the Fluc value serves Left
            /// and Right; a Fluc value of (0,0) makes GetImage and GetHitSize use the Fix value
            /// instead.
            /// </summary>
            public Vector2Int sizeFix = Vector2Int.zero;
            public Vector2Int hitFix = Vector2Int.zero;
            public Vector2Int originPosFix = Vector2Int.zero;
            public Vector2Int startPosFix = Vector2Int.zero;
            public Vector2Int sizeFluc = Vector2Int.zero;
            public Vector2Int hitFluc = Vector2Int.zero;
            public Vector2Int originPosFluc = Vector2Int.zero;
            public Vector2Int startPosFluc = Vector2Int.zero;
            public List<int> turnParts = new List<int>();

            public InteriorData.Category category;
            public InteriorData.Classification classification;
            /// <summary>
            /// Starts as Non (0), for which every DirectionEnable check is false.
            /// </summary>
            public Direction direction = Direction.Non;
            public Action action;
            public int isPedestal = 0; //置物の台座情報。0：ない(メインテーブル起動)　1：ある（配置テーブル起動)

            public int isOrnament = 0; //置物。0：置物以外や置いていない状態。
                                       //1：Rankが①のテーブルに置いた時がA※今は①の配置以外は不可。②以降は台座が出来次第要件定義する。
                                       //2：Rankが②以降のテーブルに置いた時がB

            /// <summary>
            /// 画像サイズ取得
            /// </summary>
            /// <param name="inDirection"></param>
            /// <returns></returns>
            public Vector2Int GetImage(Direction inDirection)
            {
                // Only the four single directions return a stored size; FrontBack, Non and every
                // combined direction keep the default (0,0). Example: sizeFix (2,3) with sizeFluc
                // (0,0) gives (2,3) for Left as well as Front, while sizeFluc (3,2) gives (3,2)
                // for Left and Right.
                Vector2Int result = new Vector2Int();
                switch (inDirection)
                {
                    case Direction.Front:
                        result = sizeFix;
                        break;

                    case Direction.Back:
                        result = sizeFix;
                        break;

                    case Direction.Left:
                        result = sizeFluc;
                        // A Fluc size counts as unset only when both parts are zero; a value such
                        // as (0,1) is used as is.
                        if(sizeFluc.x == 0 && sizeFluc.y == 0)
                        {
                            result = sizeFix;
                        }

                        break;

                    case Direction.Right:
                        result = sizeFluc;
                        if (sizeFluc.x == 0 && sizeFluc.y == 0)
                        {
                            result = sizeFix;
                        }

                        break;

                    case Direction.FrontBack:
                        break;
                }

                return result;
            }

            /// <summary>
            /// あたり判定画像サイズ取得
            /// </summary>
            /// <param name="inDirection"></param>
            /// <returns></returns>
            public Vector2Int GetHitSize(Direction inDirection)
            {
                // Same rules as GetImage with hitFix and hitFluc: Front and Back take hitFix, Left
                // and Right take hitFluc unless it is (0,0), and any other direction gives (0,0).
                Vector2Int result = new Vector2Int();
                switch (inDirection)
                {
                    // Example: hitFix (2,2) with hitFluc (1,3) gives (2,2) for Front and Back and
                    // (1,3) for Left and Right.
                    case Direction.Front:
                        result = hitFix;
                        break;

                    case Direction.Back:
                        result = hitFix;
                        break;

                    case Direction.Left:
                        result = hitFluc;
                        if (hitFluc.x == 0 && hitFluc.y == 0)
                        {
                            result = hitFix;
                        }
                        break;

                    case Direction.Right:
                        result = hitFluc;
                        if (hitFluc.x == 0 && hitFluc.y == 0)
                        {
                            result = hitFix;
                        }
                        break;
                }

                return result;
            }

            /// <summary>
            /// 分類取得
            /// </summary>
            /// <param name="classification"></param>
            /// <returns></returns>
            public static Classification GetClassification(string classification)
            {
                // Codes must match exactly, so "110" gives Table but " 110" or "0110" give Non, as
                // do null and any unlisted code. The codes run in hundreds groups 1 to 4, and
                // groups 1 to 3 each end in an x90 catch-all: 190 FurnitureOthers, 290
                // OthersOther, 390 WallOther.
                Classification result = Classification.Non;
                switch (classification)
                {
                    case "110":
                        result = Classification.Table;
                        break;

                    case "120":
                        result = Classification.Chair;
                        break;

                    case "130":
                        result = Classification.ShelfCloset;
                        break;

                    case "140":
                        result = Classification.Electronics;
                        break;

                    case "150":
                        result = Classification.Proof;
                        break;

                    case "160":
                        result = Classification.Bed;
                        break;

                    case "190":
                        result = Classification.FurnitureOthers;
                        break;

                    case "210":
                        result = Classification.Ornament;
                        break;

                    case "220":
                        result = Classification.Food;
                        break;

                    case "230":
                        result = Classification.Plants;
                        break;

                    case "240":
                        result = Classification.Clothing;
                        break;

                    case "250":
                        result = Classification.Music;
                        break;

                    case "260":
                        result = Classification.SportsOutdoor;
                        break;

                    case "270":
                        result = Classification.Toy;
                        break;

                    case "290":
                        result = Classification.OthersOther;
                        break;

                    case "310":
                        result = Classification.Window;
                        break;

                    case "320":
                        result = Classification.Door;
                        break;

                    case "330":
                        result = Classification.Wallpaper;
                        break;

                    case "340":
                        result = Classification.WallAppliances;
                        break;

                    case "350":
                        result = Classification.WallGoods;
                        break;

                    case "390":
                        result = Classification.WallOther;
                        break;

                    case "410":
                        result = Classification.Rugs;
                        break;

                    case "420":
                        result = Classification.FloorPanel;
                        break;

                    default:
                        result = Classification.Non;
                        break;
                }

                return result;
            }

            /// <summary>
            /// 向き取得
            /// </summary>
            /// <param name="direction"></param>
            /// <returns></returns>
            public bool DirectionEnable(Direction inDirection)
            {
                bool ret = false;
                // True when the two masks share any bit. Example: a FrontRight item (5) tested
                // with Right (4) gives 5 & 4 = 4, true; tested with Left (8) it gives 0, false. A
                // combined argument such as FrontBack (3) passes if the item has either Front or
                // Back.
                if ((direction & inDirection) != 0)
                {
                    ret = true;
                }

                return ret;
            }

            /// <summary>
            /// True when the item can face any way other than Front, that is when any of the Back,
            /// Left or Right bits is set; a Front-only or Non item gives false. The checks stop at
            /// the first match, and their order does not change the result.
            /// </summary>
            public bool DirectionEnable()
            {
                bool ret = false;
                if (DirectionEnable(Direction.Back))
                {
                    ret = true;
                }
                else if (DirectionEnable(Direction.Left))
                {
                    ret = true;
                }
                else if (DirectionEnable(Direction.Right))
                {
                    ret = true;
                }

                return ret;
            }

            /// <summary>
            /// 向き取得
            /// </summary>
            /// <param name="direction"></param>
            /// <returns></returns>
            public static Direction GetDirection(string direction)
            {
                // The string is the decimal value of the Direction mask, so "13" gives
                // FrontLeftRight (1+4+8). Anything outside "1" to "15", including "0", null or
                // padded text, gives Non.
                Direction result = Direction.Non;
                switch (direction)
                {
                    case "1":
                        result = Direction.Front;
                        break;
                    case "2":
                        result = Direction.Back;
                        break;
                    case "3":
                        result = Direction.FrontBack;
                        break;
                    case "4":
                        result = Direction.Right;
                        break;
                    case "5":
                        result = Direction.FrontRight;
                        break;
                    case "6":
                        result = Direction.BackRight;
                        break;
                    case "7":
                        result = Direction.FrontBackRight;
                        break;
                    case "8":
                        result = Direction.Left;
                        break;
                    case "9":
                        result = Direction.FrontLeft;
                        break;
                    case "10":
                        result = Direction.BackLeft;
                        break;
                    case "11":
                        result = Direction.FrontBackLeft;
                        break;
                    case "12":
                        result = Direction.LeftRight;
                        break;
                    case "13":
                        result = Direction.FrontLeftRight;
                        break;
                    case "14":
                        result = Direction.BackLeftRight;
                        break;
                    case "15":
                        result = Direction.FrontBackLeftRight;
                        break;
                    default:
                        result = Direction.Non;
                        break;
                }

                return result;
            }

            /// <summary>
            /// アクション取得
            /// </summary>
            /// <param name="action"></param>
            /// <returns></returns>
            public static Action GetAction(string action)
            {
                // Exact matches only: "1", "2" and "3" give Sit, Watch and Heart, and any other
                // string, including null, gives Non.
                Action result = Action.Non;
                switch (action)
                {
                    case "1":
                        result = Action.Sit;
                        break;
                    case "2":
                        result = Action.Watch;
                        break;
                    case "3":
                        result = Action.Heart;
                        break;
                    default:
                        result = Action.Non;
                        break;
                }

                return result;
            }

            /// <summary> 
            /// 現状は日本語対応のみなので日本語のみ 
            /// </summary> 
            /// <param name="inClassification">分類番号</param> 
            /// <returns>日本語の分類名</returns> 
            public static string GetClassificationName(Classification inClassification)
            {
                // The result starts as "その他" and the default also gives it. So Non,
                // ElectronicsSundries and any unlisted value share that name with FurnitureOthers,
                // OthersOther and WallOther, and a name cannot be turned back into a single
                // classification.
                string result = "その他";
                switch (inClassification)
                {
                    case Classification.Table:
                        result = "テーブル";
                        break;

                    case Classification.Chair:
                        result = "イス";
                        break;

                    case Classification.ShelfCloset:
                        result = "棚・クローゼット";
                        break;

                    case Classification.Electronics:
                        result = "家電";
                        break;

                    case Classification.Proof:
                        result = "照明";
                        break;

                    case Classification.Bed:
                        result = "ベッド";
                        break;

                    case Classification.FurnitureOthers:
                        result = "その他";
                        break;

                    case Classification.Ornament:
                        result = "置物";
                        break;

                    case Classification.Food:
                        result = "食品";
                        break;

                    case Classification.Plants:
                        result = "植物";
                        break;

                    case Classification.Clothing:
                        result = "服飾";
                        break;

                    case Classification.Music:
                        result = "音楽・楽器";
                        break;

                    case Classification.SportsOutdoor:
                        result = "スポーツ・アウトドア";
                        break;

                    case Classification.Toy:
                        result = "おもちゃ";
                        break;

                    case Classification.OthersOther:
                        result = "その他";
                        break;

                    case Classification.Window:
                        result = "窓";
                        break;

                    case Classification.Door:
                        result = "ドア";
                        break;

                    case Classification.Wallpaper:
                        result = "壁紙";
                        break;

                    case Classification.WallAppliances:
                        result = "壁用家電";
                        break;

                    case Classification.WallGoods:
                        result = "壁用雑貨";
                        break;

                    case Classification.WallOther:
                        result = "その他";
                        break;

                    case Classification.Rugs:
                        result = "敷物";
                        break;

                    case Classification.FloorPanel:
                        result = "床パネル";
                        break;

                    default:
                        result = "その他";
                        break;
                }

                return result;
            }

            /// <summary>
            /// あたり判定取得
            /// </summary>
            /// <param name="inClassification"></param>
            /// <returns></returns>
            public static HitLevel GetHitLevel(Classification inClassification)
            {
                // Every classification from Table to OthersOther except ElectronicsSundries gets
                // FurnitureFloor. Window, Door, WallAppliances, WallGoods and WallOther get
                // FurnitureWall, and Rugs gets FloorUp. Wallpaper, FloorPanel, Non and
                // ElectronicsSundries get Non. Example: code "330" gives Wallpaper and then Non,
                // while "340" gives WallAppliances and then FurnitureWall.
                HitLevel result = HitLevel.Non;
                switch (inClassification)
                {
                    case Classification.Table:
                        result = HitLevel.FurnitureFloor;
                        break;

                    case Classification.Chair:
                        result = HitLevel.FurnitureFloor;
                        break;

                    case Classification.ShelfCloset:
                        result = HitLevel.FurnitureFloor;
                        break;

                    case Classification.Electronics:
                        result = HitLevel.FurnitureFloor;
                        break;

                    case Classification.Proof:
                        result = HitLevel.FurnitureFloor;
                        break;

                    case Classification.Bed:
                        result = HitLevel.FurnitureFloor;
                        break;

                    case Classification.FurnitureOthers:
                        result = HitLevel.FurnitureFloor;
                        break;

                    case Classification.Ornament:
                        result = HitLevel.FurnitureFloor;
                        break;

                    case Classification.Food:
                        result = HitLevel.FurnitureFloor;
                        break;

                    case Classification.Plants:
                        result = HitLevel.FurnitureFloor;
                        break;

                    case Classification.Clothing:
                        result = HitLevel.FurnitureFloor;
                        break;

                    case Classification.Music:
                        result = HitLevel.FurnitureFloor;
                        break;

                    case Classification.SportsOutdoor:
                        result = HitLevel.FurnitureFloor;
                        break;

                    case Classification.Toy:
                        result = HitLevel.FurnitureFloor;
                        break;

                    case Classification.OthersOther:
                        result = HitLevel.FurnitureFloor;
                        break;

                    case Classification.Window:
                        result = HitLevel.FurnitureWall;
                        break;

                    case Classification.Door:
                        result = HitLevel.FurnitureWall;
                        break;

                    case Classification.Wallpaper:
                        // Wallpaper and FloorPanel share Non with unclassified items, so the
                        // HitLevel alone cannot tell them apart from an unknown kind.
                        result = HitLevel.Non;
                        break;

                    case Classification.WallAppliances:
                        result = HitLevel.FurnitureWall;
                        break;

                    case Classification.WallGoods:
                        result = HitLevel.FurnitureWall;
                        break;

                    case Classification.WallOther:
                        result = HitLevel.FurnitureWall;
                        break;

                    case Classification.Rugs:
                        result = HitLevel.FloorUp;
                        break;

                    case Classification.FloorPanel:
                        result = HitLevel.Non;
                        break;

                    default:
                        result = HitLevel.Non;
                        break;
                }

                return result;
            }
        }

        /// <summary>
        /// インベントリ種類
        /// </summary>
        public enum IconType
        {
            Inventory, //インベントリ
            Edit //編集画面
        };

        /// <summary>
        /// インテリア分類種類
        /// </summary>
        public enum Category
        {
            NewItem, //新着
            Furniture, //家具
            Sundries, //雑貨
            Wall, //壁紙
            Rug, //敷物
            Myset, //マイセット
            NONE //未設定
        }

        /// <summary>
        /// インテリア分類種類
        /// </summary>
        public enum Classification
        {
            /// <summary>
            /// Enum order does not follow the string codes: Food comes before Ornament here, while
            /// GetClassification maps "210" to Ornament and "220" to Food. The numeric value of a
            /// Classification is therefore not derived from its code.
            /// </summary>
            Non, //未分類
            Table, //テーブル
            Chair, //イス
            ShelfCloset, //棚・クローゼット
            Electronics, //家電
            Proof, //照明
            Bed, //ベット
            FurnitureOthers, //家具・その他
            ElectronicsSundries, //家電
            Food, //食品
            Ornament, //置物
            Plants, //植物
            Clothing, //服飾
            Music, //音楽・楽器
            SportsOutdoor, //スポーツ・アウトドア
            Toy, //おもちゃ
            OthersOther, //雑貨・その他
            Window, //窓
            Door, //ドア
            Wallpaper, //壁紙
            WallAppliances, //壁用家電
            WallGoods, //壁用雑貨
            WallOther, //壁・その他
            Rugs, //敷物
            FloorPanel, //床・パネル
        };
    }

    /// <summary>
    /// セルごとのデータ
    /// </summary>
    public class ReuseInteriorCellData
    {
        public Item m_item;
        public bool onTap;
        /// <summary>
        /// Uses IconType, whose two values mark the inventory list and the edit screen.
        /// </summary>
        public InteriorData.IconType m_type;

        public InteriorListController isInteriorListController;
    }
}
