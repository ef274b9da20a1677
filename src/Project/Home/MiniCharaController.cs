/*
 * Spawns small characters on free cells of the shop interior grid and drives each one every frame
 * as a random walker that sometimes sits on a neighbouring chair. Create reads the free cells and
 * the interior score, picks a head count from a store-level table, places the characters in
 * isChars and sets their first sorting order. Update sends each character to the handler for its
 * Status and then recomputes its draw order from its grid row. Non picks the next action and fills
 * the fields the move and sit handlers read; those handlers hand the character back to Non or
 * Wait, so the behaviour loops. SitChairList holds the chairs currently claimed: sit choices fill
 * it, standing up empties it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Project.Home
{
    /// <summary>
    /// Create calls GetComponent&lt;InteriorController&gt;() on this object, so that component must
    /// sit on the same GameObject, and isInteriorView must be assigned before Create runs.
    /// </summary>
    public class MiniCharaController : MonoBehaviour
    {
        /// <summary>
        /// Supplies free cells, the cell array with hit flags and items, position/cell conversion
        /// and sorting orders; its isSelf is also the parent passed when characters are spawned.
        /// </summary>
        public InteriorView isInteriorView;

        //キャラの座標管理
        public class Chara
        {
            /// <summary>
            /// Spawned object whose isChara RectTransform the handlers move and whose isCanvas
            /// sortingOrder Update rewrites each frame.
            /// </summary>
            public MiniCharaMoveController isMiniCharaMoveController;
            //キャラの状態
            public Status isStatus;
            /// <summary>
            /// Used only while isStatus is a Sit value; it runs SitIn, SitWait, SitOut in that
            /// order and is set back to Non when the character has stood up.
            /// </summary>
            public SitStatus isSitStatus;

            //キャラの座標移動関連
            public Vector2Int SitStartPos;
            /// <summary>
            /// Set to PosOffset for chairs of even width (front/back) or even depth (left/right),
            /// and to 0 for odd sizes. It is subtracted from the seat position so the character
            /// lands between the two middle cells.
            /// </summary>
            public float sitOffset;
            /// <summary>
            /// Interpolation factor of the sit motion. It is raised by SitSpeed each frame while
            /// sitting down and lowered by SitSpeed while standing up, and reset to 0 each time a
            /// sit begins.
            /// </summary>
            public float lerpTime;
            /// <summary>
            /// Target cell of a move, or the seat cell of a sit; handlers turn it into a position
            /// by multiplying by 62.5, the same per-cell scale used throughout.
            /// </summary>
            public Vector2Int isMovePoint;
            /// <summary>
            /// Remaining seconds of a Wait or a seated pause, counted down with Time.deltaTime;
            /// when it drops below 0 the phase ends.
            /// </summary>
            public float deltaTime;
            /// <summary>
            /// Key of this character's entry in SitChairList, -1 until it first claims a chair; the
            /// entry is removed when the character stands up.
            /// </summary>
            public int sitChairListKey = -1;

            /// <summary>
            /// Non is the default value of a new Chara, so each character chooses an action on its
            /// first Update. The Move and Sit values are also the choices offered in randStatus.
            /// </summary>
            public enum Status
            {
                Non = 0,
                Wait,

                MoveUp,
                MoveLeft,
                MoveRight,
                MoveDown,

                SitFront,
                SitLeft,
                SitRight,
                SitBack,
            }
            /// <summary>
            /// Phases of one sit: SitIn lerps onto the chair, SitWait counts deltaTime down, SitOut
            /// lerps back off it.
            /// </summary>
            public enum SitStatus
            {
                Non = 0,
                SitIn,
                SitWait,
                SitOut
            }
        }
        //キャラの座標管理
        private Dictionary<int, Vector2Int> SitChairList = new Dictionary<int, Vector2Int>();
        /// <summary>
        /// Characters made by Create, in creation order; Update walks it every frame and Delete
        /// empties it. SitChairList above maps keys taken from keyNumber to the grid point of each
        /// chair currently claimed.
        /// </summary>
        private List<Chara> isChars = new List<Chara>();

        //Miniキャラのナンバーを入れて設置数調整に使う小テーブル
        MiniCharaMoveController.Chara[] charas =
        {
            MiniCharaMoveController.Chara.Char1,
            MiniCharaMoveController.Chara.Char2,
            MiniCharaMoveController.Chara.Char3,
            MiniCharaMoveController.Chara.Char4
        };
        /// <summary>
        /// Each table maps ceil(interiorScore / 5) to the number of ordinary characters, one table
        /// per store extension 0, 1 and 2. All three have 28 entries and are identical up to index
        /// 11; this one stays at 6 from index 10.
        /// </summary>
        int[] StoreLevel1Table = { 0, 1, 2, 3, 3, 4, 4, 4, 5, 5, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, };
        /// <summary>
        /// Reaches its cap of 9 at index 16, that is for scores of 76 and above.
        /// </summary>
        int[] StoreLevel2Table = { 0, 1, 2, 3, 3, 4, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, };
        /// <summary>
        /// Reaches its cap of 12 at index 22, that is for scores of 106 and above.
        /// </summary>
        int[] StoreLevel3Table = { 0, 1, 2, 3, 3, 4, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 12, 12, 12, 12, };

        //キャラ数
        private const int CharaCreateMax = 12;

        //座る速度
        private const float SitSpeed = 0.06666667f;

        //座る位置のずれ
        private const float PosOffset = 31.25f;

        //どの移動をするかランダムにする小テーブル
        Chara.Status[] randStatus =
        {
            Chara.Status.Wait,
            Chara.Status.MoveUp,
            Chara.Status.MoveRight,
            Chara.Status.MoveLeft,
            Chara.Status.MoveDown,
            Chara.Status.SitFront,
            Chara.Status.SitLeft,
            Chara.Status.SitRight,
            Chara.Status.SitBack
        };
        //キャラランダムにする用な小テーブル
        MiniCharaMoveController.AnimState[] randWait =
        {
            MiniCharaMoveController.AnimState.WAIT_BACK,
            MiniCharaMoveController.AnimState.WAIT_FRONT,
            MiniCharaMoveController.AnimState.WAIT_LEFT,
            MiniCharaMoveController.AnimState.WAIT_RIGHT,
        };

        //イスの座標ID
        private int keyNumber = 0;

        /// <summary>
        /// Create appends to isChars without clearing it, so calling it twice without Delete in
        /// between keeps the earlier characters as well. Each new character takes its own free
        /// cell, which is removed from the local list so no two characters start on the same cell.
        /// </summary>
        public void Create()
        {
            //場所取得
            List<Vector2Int> isFree = isInteriorView.GetFreePoint();

            //店のインテリアスコア取得
            int interiorScore = GetComponent<InteriorController>().GetInteriorScore();
            Debug.Log("この店舗のインテリアスコアは"+ interiorScore.ToString());

            //店拡張レベルとインテリアスコアに応じて作る数値
            int createNum = 0;

            //レベル5毎に一人増える(レベル1店舗
            int target = interiorScore /5;
            // Rounds the score up to the next multiple of five. For example, score 23 gives 23 / 5
            // = 4 with remainder 3, so target becomes 5 and StoreLevel1Table[5] gives 4
            // characters; score 20 stays at 4 and gives 3.
            if (0 < interiorScore % 5)
            {
                target = target +1 ;
            }
            // isStoreExtension picks the table. Any value other than 0, 1 or 2 leaves createNum at
            // 0. A target past the last index (any score above 135) is clamped to index 27, the
            // table's final value.
            switch (Project.Common.PlayData.Instance.isStoreExtension)
            {
                case 0:
                    if (StoreLevel1Table.Length <= target)
                    {
                        target = StoreLevel1Table.Length -1;
                    }
                    createNum = StoreLevel1Table[target];
                    break;
                case 1:
                    if (StoreLevel2Table.Length <= target)
                    {
                        target = StoreLevel2Table.Length - 1;
                    }
                    createNum = StoreLevel2Table[target];
                    break;
                case 2:
                    if (StoreLevel3Table.Length <= target)
                    {
                        target = StoreLevel3Table.Length - 1;
                    }
                    createNum = StoreLevel3Table[target];
                    break;
            }

            // Caps the count at the free cells, so each pick in the loop below still finds a cell
            // to take.
            if (createNum > isFree.Count)
            {
                createNum = isFree.Count;
            }

            //特定の条件時にキャラを生成
            if (0 < isFree.Count && 10 <= Project.Common.PlayData.Instance.isLevel && 30 <= interiorScore)
            {
                Debug.Log("アリシアの出現条件を満たしている");
                //作った空き地からランダムで決める
                Vector2Int isRandFreeArea = isFree[Random.Range(0, isFree.Count)];
                // Reached when a free cell exists, the player level is at least 10 and the
                // interior score at least 30. The Alicia character is placed on a random free cell
                // before the ordinary ones.
                Chara isChara = new Chara();
                // Arguments go in as row (y) and then column (x) of the chosen cell.
                isChara.isMiniCharaMoveController = MiniCharaMoveController.Create(isInteriorView.isSelf, isRandFreeArea.y, isRandFreeArea.x, MiniCharaMoveController.Chara.Alicia);
                //キャラ配列に登録
                isChars.Add(isChara);
                //空き地から使用したポイントを削除
                isFree.Remove(isRandFreeArea);

                // The extra character counts against the table's number. Since createNum was
                // capped at the free count, taking one cell and one from the count keeps the loop
                // within the remaining cells. If createNum was 0 it becomes -1 and the loop runs
                // zero times.
                createNum -= 1;
            }
            if (0 < isFree.Count && 20 <= Project.Common.PlayData.Instance.isLevel && 0 < Project.Common.PlayData.Instance.isStoreExtension)
            {
                Debug.Log("ラルフの出現条件を満たしている");
            }
            if (0 < isFree.Count && 30 <= Project.Common.PlayData.Instance.isLevel && 0 < Project.Common.PlayData.Instance.isStoreExtension)
            {
                Debug.Log("リンジーの出現条件を満たしている");
            }
            if (0 < isFree.Count && 40 <= Project.Common.PlayData.Instance.isLevel && 0 < Project.Common.PlayData.Instance.isStoreExtension)
            {
                Debug.Log("ダニエルの出現条件を満たしている");
            }
            if (0 < isFree.Count && 50 <= Project.Common.PlayData.Instance.isLevel && 0 < Project.Common.PlayData.Instance.isStoreExtension)
            {
                Debug.Log("テッドの出現条件を満たしている");
            }

            //キャラクター
            for (int i = 0; i < createNum; i++){

                //作った空き地からランダムで決める
                Vector2Int isRandFreeArea = isFree[Random.Range(0, isFree.Count)];

                // Each pick is uniform over the remaining free cells and over the four ordinary
                // kinds in charas.
                Chara isChara = new Chara();
                //キャラ生成+代入
                isChara.isMiniCharaMoveController = MiniCharaMoveController.Create(isInteriorView.isSelf, isRandFreeArea.y, isRandFreeArea.x, charas[UnityEngine.Random.Range(0, charas.Length)]);
                //キャラ配列に登録
                isChars.Add(isChara);

                //空き地から使用したポイントを削除
                isFree.Remove(isRandFreeArea);
            }
            //一回すべてのオブジェクトの空き地を作る
            for (int i = 0; i < isChars.Count; i++)
            {
                //Index計算
                Vector2Int isIndex = isInteriorView.VectorToCell(isChars[i].isMiniCharaMoveController.gameObject.GetComponent<RectTransform>().anchoredPosition);
                // Sets a first draw order from the row each character stands in; Update then
                // refines it every frame with the same-row adjustment.
                isChars[i].isMiniCharaMoveController.isCanvas.sortingOrder = isInteriorView.GetSortingOrder(isIndex.y, InteriorView.SortOder.Chear);
            }
        }

        /// <summary>
        /// Destroys every spawned GameObject, then empties isChars and SitChairList, so a later
        /// Create starts with no chairs claimed. keyNumber is not reset, so chair keys keep
        /// counting up across Delete and Create.
        /// </summary>
        public void Delete()
        {
            //生成数だけループ
            for (int i = 0; i < isChars.Count; i++)
            {
                //削除
                Destroy(isChars[i].isMiniCharaMoveController.gameObject);
            }
            //リストをクリア
            isChars.Clear();
            //椅子リストクリア
            SitChairList.Clear();
        }

        /// <summary>
        /// For each character in turn, runs one step of its current behaviour and then recomputes
        /// its canvas sortingOrder. The sort loop compares every pair, so the work grows with the
        /// square of the character count.
        /// </summary>
        void Update()
        {
            //キャラのindex習得
            for (int i = 0; i < isChars.Count; i++)
            {
                // キャラ行動
                switch (isChars[i].isStatus)
                {
                    // When Non picks a sit and finds no usable chair, the status stays Non and a
                    // new choice is rolled on the next frame.
                    case Chara.Status.Non: Non(isChars[i]); break;
                    case Chara.Status.Wait: Wait(isChars[i]); break;
                    case Chara.Status.MoveUp: MoveUp(isChars[i]); break;
                    case Chara.Status.MoveRight: MoveRight(isChars[i]); break;
                    case Chara.Status.MoveLeft: MoveLeft(isChars[i]); break;
                    case Chara.Status.MoveDown: MoveDown(isChars[i]); break;
                    case Chara.Status.SitFront: SitFront(isChars[i]); break;
                    case Chara.Status.SitLeft: SitLeft(isChars[i]); break;
                    case Chara.Status.SitRight: SitRight(isChars[i]); break;
                    case Chara.Status.SitBack: SitBack(isChars[i]); break;
                }

                //キャラの描写順番を決める
                Vector2Int isIndex = isInteriorView.VectorToCell(isChars[i].isMiniCharaMoveController.isChara.anchoredPosition);
                //もし座ったら特例があるので注意
                if (isChars[i].isStatus == Chara.Status.SitFront)
                {
                    // While the character is on a front-facing chair, it is sorted as if one row
                    // higher than the cell its position maps to.
                    isIndex.y += 1;
                }
                // Base order comes from the row alone; the loop below adds tie-breaks within the
                // row.
                isChars[i].isMiniCharaMoveController.isCanvas.sortingOrder = isInteriorView.GetSortingOrder(isIndex.y, InteriorView.SortOder.Chear);

                //もし同じ塊があるならキャラの下座標が低いほうを一段優先させる
                for (int i2 = 0; i2 < isChars.Count; i2++)
                {
                    // The inner loop also visits the character itself, but the strict comparison
                    // means it never counts itself. For example, three characters in one row at y
                    // 130, 140 and 150 get +2, +1 and +0, so the lowest one has the highest order
                    // and, on a Unity canvas, is drawn on top.
                    Vector2Int isIndex2 = isInteriorView.VectorToCell(isChars[i2].isMiniCharaMoveController.isChara.anchoredPosition);
                    if (isIndex.y == isIndex2.y)
                    {
                        //下側にいたら
                        if (isChars[i].isMiniCharaMoveController.isChara.anchoredPosition.y < isChars[i2].isMiniCharaMoveController.isChara.anchoredPosition.y)
                        {
                            isChars[i].isMiniCharaMoveController.isCanvas.sortingOrder += 1;
                        }
                    }
                }
            }
        }

        //行動決めたり
        void Non(Chara inChara)
        {
            // Uniform pick over the nine entries of randStatus: one Wait, four moves and four
            // sits. randStatus has no Non entry.
            Chara.Status isRandStatus = randStatus[Random.Range(0, randStatus.Length)];
            switch (isRandStatus)
            {
                case Chara.Status.Non:
                    break;

                //その場で待つ
                case Chara.Status.Wait:
                    {
                        //複数アニメから選ぶ
                        inChara.deltaTime = Random.Range(1f,10f);
                        // Waits a random 1 to 10 seconds facing one of four random directions;
                        // Wait counts this down and then returns to Non.
                        inChara.isMiniCharaMoveController.StartAnim(randWait[Random.Range(0, randWait.Length)]);
                        inChara.isStatus = Chara.Status.Wait;
                        break;
                    }
                //上に移動
                case Chara.Status.MoveUp:
                    {
                        // Converts the character's current position to its grid cell, which is the
                        // starting point of the search.
                        Vector2Int isPoint = isInteriorView.TapCell(inChara.isMiniCharaMoveController.isChara.anchoredPosition);

                        //上向きにサーチ
                        int sizeRight = (7 - isPoint.y) - 1;
                        // Rows left above the current one up to row index 6, capped at 5. For
                        // example, from row 3 the range is 7 - 3 - 1 = 3.
                        if (5 < sizeRight)
                        {
                            sizeRight = 5;
                        }
                        int target = sizeRight;
                        // Scans from the current cell (offset 0) upward and stops at the first
                        // cell flagged FurnitureFloor, one step short of it. From row 3, a blocked
                        // cell at offset 2 gives target 1 and a move to row 4; a blocked current
                        // cell gives -1.
                        for (int y = 0; y <= sizeRight; y++)
                        {
                            //ある場所にはいけない
                            if (isInteriorView.isCells[isPoint.y + y][isPoint.x].isHits[Common.InteriorData.InteriorFormat.HitLevel.FurnitureFloor])
                            {
                                target = y - 1;
                                break;
                            }
                        }

                        //移動先設定
                        if (target <= 0)//数値が変なところに飛ばないようにする
                        {
                            // A target of 0 or less keeps the character on its own cell; MoveUp
                            // then snaps it to that row and returns it to Non.
                            inChara.isMovePoint = new Vector2Int(isPoint.x, isPoint.y);
                        }
                        else
                        {
                            inChara.isMovePoint = new Vector2Int(isPoint.x, isPoint.y + target);
                        }


                        // The walk animation starts here; MoveUp, called from Update, does the
                        // actual stepping toward isMovePoint.
                        inChara.isMiniCharaMoveController.StartAnim(MiniCharaMoveController.AnimState.WALK_BACK);
                        inChara.isStatus = Chara.Status.MoveUp;
                        break;
                    }
                //右移動
                case Chara.Status.MoveRight:
                    {
                        Vector2Int isPoint = isInteriorView.TapCell(inChara.isMiniCharaMoveController.isChara.anchoredPosition);

                        //右向きにサーチ
                        int sizeRight = (isInteriorView.isCells[0].Count + isInteriorView.isMapData.GetBaseSizeXStartExp()) - isPoint.x - 1;
                        // Columns left to the right of x up to index cells[0].Count +
                        // GetBaseSizeXStartExp() - 1, capped at 5.
                        if (5 < sizeRight)
                        {
                            sizeRight = 5;
                        }
                        int target = sizeRight;
                        // Same scan as for moving up, along the row: the first FurnitureFloor cell
                        // ends the run one column before it.
                        for (int x = 0; x <= sizeRight; x++)
                        {
                            //ある場所にはいけない
                            if (isInteriorView.isCells[isPoint.y][isPoint.x + x].isHits[Common.InteriorData.InteriorFormat.HitLevel.FurnitureFloor])
                            {
                                target = x - 1;
                                break;
                            }
                        }

                        //移動先設定
                        if (target <= 0)//数値が変なところに飛ばないようにする
                        {
                            inChara.isMovePoint = new Vector2Int(isPoint.x, isPoint.y);
                        }
                        else
                        {
                            inChara.isMovePoint = new Vector2Int(isPoint.x + target, isPoint.y);
                        }

                        inChara.isMiniCharaMoveController.StartAnim(MiniCharaMoveController.AnimState.WALK_RIGHT);
                        inChara.isStatus = Chara.Status.MoveRight;
                    }
                    break;

                //左移動
                case Chara.Status.MoveLeft:
                    {
                        Vector2Int isPoint = isInteriorView.TapCell(inChara.isMiniCharaMoveController.isChara.anchoredPosition);

                        //左向きにサーチ
                        int sizeRight = 0;
                        // The left range is capped at 5, but near the left edge it is the distance
                        // to the first column, which is below 0 in an expanded shop.
                        if (5 + isInteriorView.isMapData.GetBaseSizeXStartExp() > isPoint.x)
                        {
                            // For example, with GetBaseSizeXStartExp() = -2 and x = 1, 5 + -2 = 3
                            // is greater than 1, so the range is 1 - (-2) = 3 and the search can
                            // reach column -2.
                            sizeRight = isPoint.x - isInteriorView.isMapData.GetBaseSizeXStartExp();
                        }
                        else
                        {
                            sizeRight = 5;
                        }
                        int target = sizeRight;
                        // Scans leftward from the current column; a blocked cell at offset x stops
                        // the move one column short of it.
                        for (int x = 0; x <= sizeRight; x++)
                        {
                            //ある場所にはいけない
                            if (isInteriorView.isCells[isPoint.y][isPoint.x - x].isHits[Common.InteriorData.InteriorFormat.HitLevel.FurnitureFloor])
                            {
                                target = x - 1;
                                break;
                            }
                        }

                        //移動先設定
                        if (target <= 0)//数値が変なところに飛ばないようにする
                        {
                            inChara.isMovePoint = new Vector2Int(isPoint.x, isPoint.y);
                        }
                        else
                        {
                            inChara.isMovePoint = new Vector2Int(isPoint.x - target, isPoint.y);
                        }

                        inChara.isMiniCharaMoveController.StartAnim(MiniCharaMoveController.AnimState.WALK_LEFT);
                        inChara.isStatus = Chara.Status.MoveLeft;
                    }
                    break;

                //下に移動
                case Chara.Status.MoveDown:
                    {
                        Vector2Int isPoint = isInteriorView.TapCell(inChara.isMiniCharaMoveController.isChara.anchoredPosition);

                        //下向きにサーチ
                        int sizeRight = 0;
                        // The range downward is the current row index when it is below 5, so the
                        // search never goes past row 0.
                        if (isPoint.y < 5)
                        {
                            sizeRight = isPoint.y;
                        }
                        else
                        {
                            sizeRight = 5;
                        }
                        int target = sizeRight;
                        // Scans downward from the current row; a blocked cell at offset x stops
                        // the move one row short of it.
                        for (int x = 0; x <= sizeRight; x++)
                        {
                            //ある場所にはいけない
                            if (isInteriorView.isCells[isPoint.y - x][isPoint.x].isHits[Common.InteriorData.InteriorFormat.HitLevel.FurnitureFloor])
                            {
                                target = x - 1;
                                break;
                            }
                        }

                        //移動先設定
                        if (target <= 0)//数値が変なところに飛ばないようにする
                        {
                            inChara.isMovePoint = new Vector2Int(isPoint.x, isPoint.y);
                        }
                        else
                        {
                            inChara.isMovePoint = new Vector2Int(isPoint.x, isPoint.y - target);
                        }


                        inChara.isMiniCharaMoveController.StartAnim(MiniCharaMoveController.AnimState.WALK_FRONT);
                        inChara.isStatus = Chara.Status.MoveDown;
                    }
                    break;

                //前向きに座る
                case Chara.Status.SitFront:
                    {
                        // A front-facing sit uses a chair in the row one above the character's
                        // cell (y + 1); the guard keeps that row at or below GetBaseSizeYExp().
                        Vector2Int sitIndex = isInteriorView.TapCell(inChara.isMiniCharaMoveController.isChara.anchoredPosition);

                        //基準エリアから上へ行く
                        if (sitIndex.y < isInteriorView.isMapData.GetBaseSizeYExp())
                        {
                            //対象のインデックスのアイテムを参照する
                            int itemCount = isInteriorView.isCells[sitIndex.y + 1][sitIndex.x].isItems.Count;
                            // Checks every item in that cell. Once one matching chair has been
                            // registered, any later match in the same cell stops at the occupancy
                            // check, because SitChairList is then non-empty.
                            for (int i = 0; i < itemCount; i++)
                            {
                                InteriorView.Item val = isInteriorView.isCells[sitIndex.y + 1][sitIndex.x].isItems[i];

                                if ((val.isDataFormat.action == Common.InteriorData.InteriorFormat.Action.Sit)
                                    && (val.isDirection == Common.InteriorData.InteriorFormat.Direction.Front)
                                    && (val.isDataFormat.classification == Common.InteriorData.Classification.Chair))
                                {
                                    //座ってるObjがあれば何もしない
                                    bool isOnSit = false;
                                    // Each value the loop visits is by definition in SitChairList,
                                    // so isOnSit becomes true whenever the dictionary holds any
                                    // entry. While any character holds any chair, no other
                                    // character starts a sit; this one stays Non and rerolls next
                                    // frame.
                                    foreach (Vector2Int isSit in SitChairList.Values)
                                    {
                                        if (SitChairList.ContainsValue(isSit))
                                        {
                                            isOnSit = true;
                                        }
                                    }
                                    if(isOnSit)
                                    {
                                        //即O抜けます
                                        return;
                                    }

                                    //イス座標の登録
                                    keyNumber++;
                                    // keyNumber only grows. The extra step skips one key if it is
                                    // still held, so that the Add below gets a key not yet in use.
                                    if(SitChairList.ContainsKey(keyNumber))
                                    {
                                        keyNumber++;
                                    }
                                    inChara.sitChairListKey = keyNumber;
                                    // Registers the chair's grid point under the new key; the same
                                    // key is stored on the character so SitOut can remove the
                                    // entry.
                                    SitChairList.Add(inChara.sitChairListKey, val.isPoint);

                                    //Index1個下からにする
                                    inChara.isMovePoint = new Vector2Int(val.isPoint.x + val.isHitSize.x /2,sitIndex.y + 1);

                                    //キャラオフセットの調整(偶数の時だけ)
                                    if (val.isHitSize.x % 2 == 0)
                                    {
                                        // For example, a chair at x = 4 with width 2 gives seat
                                        // column 4 + 1 = 5, and the even width shifts it left by
                                        // half a cell (31.25) to sit between columns 4 and 5.
                                        // Width 3 also gives column 5 but no shift, the middle
                                        // cell.
                                        inChara.sitOffset = PosOffset;
                                    }            
                                    else
                                    {
                                        inChara.sitOffset = 0;
                                    }

                                    //待ち時間
                                    inChara.deltaTime = Random.Range(2f, 4f);

                                    //座るのはイス中央
                                    inChara.SitStartPos = sitIndex;

                                    //アニメーション許可
                                    inChara.isMiniCharaMoveController.StartAnim(MiniCharaMoveController.AnimState.SitInFront);

                                    //ステータス変更(座っているスピード
                                    inChara.isStatus = Chara.Status.SitFront;
                                    // SitIn with lerpTime 0 makes SitFront start lerping from the
                                    // character's cell toward the seat on the next frame.
                                    inChara.isSitStatus = Chara.SitStatus.SitIn;
                                    inChara.lerpTime = 0f;
                                }
                            }
                        }
                    }
                    break;
                //左向きに座る
                case Chara.Status.SitLeft:
                    {
                        // A left-facing sit uses a chair in the cell to the right (x + 1); the
                        // guard keeps x + 1 below GetBaseSizeXExpPoint().
                        Vector2Int sitIndex = isInteriorView.TapCell(inChara.isMiniCharaMoveController.isChara.anchoredPosition);

                        //基準エリアから右へ行く
                        if (sitIndex.x < isInteriorView.isMapData.GetBaseSizeXExpPoint() - 1)
                        {
                            //対象のインデックスのアイテムを参照する
                            int itemCount = isInteriorView.isCells[sitIndex.y][sitIndex.x + 1].isItems.Count;
                            for (int i = 0; i < itemCount; i++)
                            {
                                InteriorView.Item val = isInteriorView.isCells[sitIndex.y][sitIndex.x + 1].isItems[i];

                                if ((val.isDataFormat.action == Common.InteriorData.InteriorFormat.Action.Sit)
                                    && (val.isDirection == Common.InteriorData.InteriorFormat.Direction.Left)
                                    && (val.isDataFormat.classification == Common.InteriorData.Classification.Chair))
                                {
                                    //座ってるObjがあれば何もしない
                                    bool isOnSit = false;
                                    foreach (Vector2Int isSit in SitChairList.Values)
                                    {
                                        if (SitChairList.ContainsValue(isSit))
                                        {
                                            isOnSit = true;
                                        }
                                    }
                                    if (isOnSit)
                                    {
                                        //即O抜けます
                                        return;
                                    }

                                    //イス座標の登録
                                    keyNumber++;
                                    if (SitChairList.ContainsKey(keyNumber))
                                    {
                                        keyNumber++;
                                    }
                                    inChara.sitChairListKey = keyNumber;
                                    // Registers the chair's grid point under the new key; the same
                                    // key is stored on the character for removal when it stands.
                                    SitChairList.Add(inChara.sitChairListKey, val.isPoint);

                                    //Index1個右からにする
                                    inChara.isMovePoint = new Vector2Int(sitIndex.x + 1, val.isPoint.y + val.isHitSize.y / 2);

                                    //キャラオフセットの調整(偶数の時だけ)
                                    if (val.isHitSize.y % 2 == 0)
                                    {
                                        // The seat column is the cell to the right and the seat
                                        // row is the chair's middle row, chair.y + depth / 2; an
                                        // even depth moves the seat down by half a cell.
                                        inChara.sitOffset = PosOffset;
                                    }
                                    else
                                    {
                                        inChara.sitOffset = 0;
                                    }

                                    //待ち時間
                                    inChara.deltaTime = Random.Range(2f, 4f);

                                    //座るのはイス中央
                                    inChara.SitStartPos = sitIndex;
                                    inChara.lerpTime = 0;

                                    //アニメーション許可
                                    inChara.isMiniCharaMoveController.StartAnimGoStop(MiniCharaMoveController.AnimState.SitInLeft);

                                    //ステータス変更(座っているスピード
                                    inChara.isStatus = Chara.Status.SitLeft;
                                    // From the next frame SitLeft runs the sit, starting in SitIn.
                                    inChara.isSitStatus = Chara.SitStatus.SitIn;
                                }
                            }
                        }
                    }
                    break;
                //右向きに座る
                case Chara.Status.SitRight:
                    {
                        // A right-facing sit uses a chair in the cell to the left (x - 1); the
                        // guard requires x to be greater than GetBaseSizeXStartExp(), so x - 1
                        // never goes below the first column.
                        Vector2Int sitIndex = isInteriorView.TapCell(inChara.isMiniCharaMoveController.isChara.anchoredPosition);

                        //基準エリアまで
                        if (isInteriorView.isMapData.GetBaseSizeXStartExp() < sitIndex.x)
                        {
                            //対象のインデックスのアイテムを参照する
                            int itemCount = isInteriorView.isCells[sitIndex.y][sitIndex.x - 1].isItems.Count;
                            for (int i = 0; i < itemCount; i++)
                            {
                                InteriorView.Item val = isInteriorView.isCells[sitIndex.y][sitIndex.x -1].isItems[i];

                                if ((val.isDataFormat.action == Common.InteriorData.InteriorFormat.Action.Sit)
                                    && (val.isDirection == Common.InteriorData.InteriorFormat.Direction.Right)
                                    && (val.isDataFormat.classification == Common.InteriorData.Classification.Chair))
                                {
                                    //座ってるObjがあれば何もしない
                                    bool isOnSit = false;
                                    foreach (Vector2Int isSit in SitChairList.Values)
                                    {
                                        if (SitChairList.ContainsValue(isSit))
                                        {
                                            isOnSit = true;
                                        }
                                    }
                                    if (isOnSit)
                                    {
                                        //即O抜けます
                                        return;
                                    }

                                    //イス座標の登録
                                    keyNumber++;
                                    if (SitChairList.ContainsKey(keyNumber))
                                    {
                                        keyNumber++;
                                    }
                                    inChara.sitChairListKey = keyNumber;
                                    // Registers the chair's grid point under the new key; the same
                                    // key is stored on the character for removal when it stands.
                                    SitChairList.Add(inChara.sitChairListKey, val.isPoint);

                                    //Index1個左からにする
                                    inChara.isMovePoint = new Vector2Int(sitIndex.x - 1, val.isPoint.y + val.isHitSize.y / 2);

                                    //キャラオフセットの調整(偶数の時だけ)
                                    if (val.isHitSize.y % 2 == 0)
                                    {
                                        // The seat column is the cell to the left and the seat row
                                        // is the chair's middle row; an even depth moves the seat
                                        // down by half a cell.
                                        inChara.sitOffset = PosOffset;
                                    }
                                    else
                                    {
                                        inChara.sitOffset = 0;
                                    }

                                    //待ち時間
                                    inChara.deltaTime = Random.Range(2f, 4f);

                                    //座るのはイス中央
                                    inChara.SitStartPos = sitIndex;
                                    inChara.lerpTime = 0;

                                    //アニメーション許可
                                    inChara.isMiniCharaMoveController.StartAnimGoStop(MiniCharaMoveController.AnimState.SitInRight);

                                    //ステータス変更(座っているスピード
                                    inChara.isStatus = Chara.Status.SitRight;
                                    // From the next frame SitRight runs the sit, starting in
                                    // SitIn.
                                    inChara.isSitStatus = Chara.SitStatus.SitIn;
                                }
                            }
                        }
                    }
                    break;
                //後向きに座る
                case Chara.Status.SitBack:
                    {
                        // A back-facing sit uses a chair in the row one below the character's cell
                        // (y - 1); the guard 0 < y keeps that row at 0 or above.
                        Vector2Int sitIndex = isInteriorView.TapCell(inChara.isMiniCharaMoveController.isChara.anchoredPosition);

                        //上になにもない(基準エリアから行くので)
                        if (0 < sitIndex.y)
                        {
                            //対象のインデックスのアイテムを参照する
                            int itemCount = isInteriorView.isCells[sitIndex.y - 1][sitIndex.x].isItems.Count;
                            for (int i = 0; i < itemCount; i++)
                            {
                                InteriorView.Item val = isInteriorView.isCells[sitIndex.y - 1][sitIndex.x].isItems[i];

                                if ((val.isDataFormat.action == Common.InteriorData.InteriorFormat.Action.Sit)
                                    && (val.isDirection == Common.InteriorData.InteriorFormat.Direction.Back)
                                    && (val.isDataFormat.classification == Common.InteriorData.Classification.Chair))
                                {
                                    //座ってるObjがあれば何もしない
                                    bool isOnSit = false;
                                    foreach (Vector2Int isSit in SitChairList.Values)
                                    {
                                        if (SitChairList.ContainsValue(isSit))
                                        {
                                            isOnSit = true;
                                        }
                                    }
                                    if (isOnSit)
                                    {
                                        //即O抜けます
                                        return;
                                    }

                                    //イス座標の登録
                                    keyNumber++;
                                    if (SitChairList.ContainsKey(keyNumber))
                                    {
                                        keyNumber++;
                                    }
                                    inChara.sitChairListKey = keyNumber;
                                    // Registers the chair's grid point under the new key; the same
                                    // key is stored on the character for removal when it stands.
                                    SitChairList.Add(inChara.sitChairListKey, val.isPoint);

                                    //Index1個下かららにする
                                    inChara.isMovePoint = new Vector2Int(val.isPoint.x + val.isHitSize.x / 2, sitIndex.y -1);

                                    //キャラオフセットの調整(偶数の時だけ)
                                    if (val.isHitSize.x % 2 == 0)
                                    {
                                        // The seat row is the one below the character and the seat
                                        // column is the chair's middle column; an even width
                                        // shifts the seat left by half a cell, as for front
                                        // chairs.
                                        inChara.sitOffset = PosOffset;
                                    }
                                    else
                                    {
                                        inChara.sitOffset = 0;
                                    }

                                    //待ち時間
                                    inChara.deltaTime = Random.Range(2f, 4f);

                                    //座るのはイス中央
                                    inChara.SitStartPos = sitIndex;
                                    inChara.lerpTime = 0f;

                                    //アニメーション許可
                                    inChara.isMiniCharaMoveController.StartAnim(MiniCharaMoveController.AnimState.SitInBack);

                                    //ステータス変更(座っているスピード
                                    inChara.isStatus = Chara.Status.SitBack;
                                    // From the next frame SitBack runs the sit, starting in SitIn.
                                    inChara.isSitStatus = Chara.SitStatus.SitIn;
                                }
                            }
                        }
                    }
                    break;
            }
        }



        /// <summary>
        /// Counts the wait down in real seconds; once it goes below 0 the character returns to Non
        /// and picks a new action on the next frame.
        /// </summary>
        void Wait(Chara inChara)
        {
            inChara.deltaTime -= Time.deltaTime;
            if (inChara.deltaTime < 0)
            {
                inChara.isStatus = Chara.Status.Non;
            }
        }


        /// <summary>
        /// Moves one unit per frame, not scaled by time, so speed follows the frame rate. One cell
        /// is 62.5 units, so a two-cell move takes about 125 frames; once the position is no longer
        /// below the target, it snaps to it exactly and returns to Non.
        /// </summary>
        void MoveUp(Chara inChara)
        {
            //インデックスにする前に調整し綺麗にする
            if (inChara.isMiniCharaMoveController.isChara.anchoredPosition.y < inChara.isMovePoint.y * 62.5f)
            {
                inChara.isMiniCharaMoveController.isChara.anchoredPosition = new Vector2(
                    inChara.isMiniCharaMoveController.isChara.anchoredPosition.x,
                    inChara.isMiniCharaMoveController.isChara.anchoredPosition.y + 1);
            }
            else
            {
                inChara.isMiniCharaMoveController.isChara.anchoredPosition = new Vector2(
                    inChara.isMiniCharaMoveController.isChara.anchoredPosition.x,
                    inChara.isMovePoint.y * 62.5f);
                inChara.isStatus = Chara.Status.Non;
            }
        }

        /// <summary>
        /// Steps one unit right per frame until x reaches isMovePoint.x * 62.5, then snaps to that
        /// column and returns to Non.
        /// </summary>
        void MoveRight(Chara inChara)
        {
            //インデックスにする前に調整し綺麗にする
            if (inChara.isMiniCharaMoveController.isChara.anchoredPosition.x < inChara.isMovePoint.x * 62.5f)
            {
                inChara.isMiniCharaMoveController.isChara.anchoredPosition = new Vector2(
                    inChara.isMiniCharaMoveController.isChara.anchoredPosition.x + 1,
                    inChara.isMiniCharaMoveController.isChara.anchoredPosition.y);
            }
            else
            {
                inChara.isMiniCharaMoveController.isChara.anchoredPosition = new Vector2(inChara.isMovePoint.x * 62.5f, inChara.isMiniCharaMoveController.isChara.anchoredPosition.y);
                inChara.isStatus = Chara.Status.Non;
            }
        }

        /// <summary>
        /// Steps one unit left per frame until x is no longer above the target column's position,
        /// then snaps to it and returns to Non.
        /// </summary>
        void MoveLeft(Chara inChara)
        {
            //インデックスにする前に調整し綺麗にする
            if (inChara.isMiniCharaMoveController.isChara.anchoredPosition.x > inChara.isMovePoint.x * 62.5f)
            {
                inChara.isMiniCharaMoveController.isChara.anchoredPosition = new Vector2(
                    inChara.isMiniCharaMoveController.isChara.anchoredPosition.x - 1,
                    inChara.isMiniCharaMoveController.isChara.anchoredPosition.y);
            }
            else
            {
                inChara.isMiniCharaMoveController.isChara.anchoredPosition = new Vector2(inChara.isMovePoint.x * 62.5f, inChara.isMiniCharaMoveController.isChara.anchoredPosition.y);
                inChara.isStatus = Chara.Status.Non;
            }
        }

        /// <summary>
        /// Steps down one unit per frame. Unlike MoveUp, it also checks right after the step and
        /// snaps in the same frame it reaches the target row.
        /// </summary>
        void MoveDown(Chara inChara)
        {
            //インデックスにする前に調整し綺麗にする
            if (inChara.isMiniCharaMoveController.isChara.anchoredPosition.y > inChara.isMovePoint.y * 62.5f)
            {
                inChara.isMiniCharaMoveController.isChara.anchoredPosition = new Vector2(
                    inChara.isMiniCharaMoveController.isChara.anchoredPosition.x, 
                    inChara.isMiniCharaMoveController.isChara.anchoredPosition.y - 1);

                //もし→Non移動、時間を調整してステータス変更を呼ぶ
                if (inChara.isMiniCharaMoveController.isChara.anchoredPosition.y <= inChara.isMovePoint.y * 62.5f)
                {
                    inChara.isMiniCharaMoveController.isChara.anchoredPosition = new Vector2(inChara.isMiniCharaMoveController.isChara.anchoredPosition.x, inChara.isMovePoint.y * 62.5f);
                    inChara.isStatus = Chara.Status.Non;
                }
            }
            else
            {
                inChara.isMiniCharaMoveController.isChara.anchoredPosition = new Vector2(
                    inChara.isMiniCharaMoveController.isChara.anchoredPosition.x,
                    inChara.isMovePoint.y * 62.5f);
                inChara.isStatus = Chara.Status.Non;
            }
        }

        //座ってる
        void SitFront(Chara inChara)
        {
            switch (inChara.isSitStatus)
            {
                case Chara.SitStatus.SitIn:

                    //座る動作、座りきったらアニメ開始タイミング
                    if (inChara.lerpTime < 1f)
                    {
                        // Lerps from the starting cell to the seat point, shifted left by
                        // sitOffset. SitSpeed is about 1/15, so sitting down takes about 15
                        // frames, and Vector2.Lerp clamps the factor to the 0..1 range.
                        inChara.isMiniCharaMoveController.isChara.anchoredPosition = Vector2.Lerp(
                            new Vector2(inChara.SitStartPos.x * 62.5f, inChara.SitStartPos.y * 62.5f),
                            new Vector2(inChara.isMovePoint.x * 62.5f - inChara.sitOffset, inChara.isMovePoint.y * 62.5f),
                            inChara.lerpTime);
                        inChara.lerpTime += SitSpeed;
                    }
                    else
                    {
                        inChara.isSitStatus = Chara.SitStatus.SitWait;
                        // Switches to the seated animation once; SitWait then counts deltaTime,
                        // which Non set to 2 to 4 seconds.
                        inChara.isMiniCharaMoveController.StartAnim(MiniCharaMoveController.AnimState.SitWaitFront);
                    }
                    break;
                case Chara.SitStatus.SitWait:
                    {
                        // Seated pause in real seconds; when it ends, the stand-up animation
                        // starts and SitOut begins on the next frame.
                        inChara.deltaTime -= Time.deltaTime;
                        if (inChara.deltaTime < 0)
                        {
                            //座る終了
                            inChara.isMiniCharaMoveController.StartAnim(MiniCharaMoveController.AnimState.SitOutFront);

                            //立つ動作をTrans
                            inChara.isSitStatus = Chara.SitStatus.SitOut;
                        }
                    }
                    break;
                case Chara.SitStatus.SitOut:

                    //立つ動作、立ちきったらアニメ切り替え
                    if (0 < inChara.lerpTime)
                    {
                        // Runs the same lerp in reverse, lowering lerpTime from where SitIn left
                        // it, so standing up also takes about 15 frames.
                        inChara.isMiniCharaMoveController.isChara.anchoredPosition = Vector2.Lerp(
                            new Vector2(inChara.SitStartPos.x * 62.5f, inChara.SitStartPos.y * 62.5f),
                            new Vector2(inChara.isMovePoint.x * 62.5f - inChara.sitOffset, inChara.isMovePoint.y * 62.5f),
                            inChara.lerpTime);
                        inChara.lerpTime -= SitSpeed;
                    }
                    else
                    {
                        // Snaps y back to the starting row; x keeps its value from the last lerp
                        // step.
                        inChara.isMiniCharaMoveController.isChara.anchoredPosition = new Vector2(
                        inChara.isMiniCharaMoveController.isChara.anchoredPosition.x,
                        inChara.SitStartPos.y *62.5f);

                        //座る場所を解除準備
                        inChara.isSitStatus = Chara.SitStatus.Non;
                        // Releasing the entry empties SitChairList if this was the only sitter,
                        // which lets any character sit again.
                        SitChairList.Remove(inChara.sitChairListKey);

                        //待ち時間決め代入し次のアニメ
                        inChara.deltaTime = Random.Range(2f, 4f);
                        inChara.isMiniCharaMoveController.StartAnim(MiniCharaMoveController.AnimState.WAIT_FRONT);

                        // After a 2 to 4 second Wait facing front, the character picks a new
                        // action through Non.
                        inChara.isStatus = Chara.Status.Wait;
                    }
                    break;
            }
        }
        /// <summary>
        /// Same three phases as SitFront for a left-facing chair; the seat point is moved half a
        /// cell right (PosOffset) toward the chair and down by sitOffset.
        /// </summary>
        void SitLeft(Chara inChara)
        {
            switch (inChara.isSitStatus)
            {
                case Chara.SitStatus.SitIn:
                    //座る動作、座りきったらアニメ開始タイミング
                    if (inChara.lerpTime < 1f)
                    {
                        inChara.isMiniCharaMoveController.isChara.anchoredPosition = Vector2.Lerp(
                            new Vector2(inChara.SitStartPos.x * 62.5f, inChara.SitStartPos.y * 62.5f),
                            new Vector2(inChara.isMovePoint.x * 62.5f + PosOffset, inChara.isMovePoint.y * 62.5f - inChara.sitOffset),
                            inChara.lerpTime);
                        inChara.lerpTime += SitSpeed;
                    }
                    else
                    {
                        inChara.isSitStatus = Chara.SitStatus.SitWait;
                        // Switches to the seated animation once; SitWait then counts down the 2 to
                        // 4 seconds Non set.
                        inChara.isMiniCharaMoveController.StartAnim(MiniCharaMoveController.AnimState.SitWaitLeft);
                    }
                    break;
                case Chara.SitStatus.SitWait:
                    {
                        inChara.deltaTime -= Time.deltaTime;
                        if (inChara.deltaTime < 0)
                        {
                            //座る終了
                            inChara.isMiniCharaMoveController.StartAnimGoStop(MiniCharaMoveController.AnimState.SitOutLeft);
                            //立つ動作をTrans
                            inChara.isSitStatus = Chara.SitStatus.SitOut;
                        }
                    }
                    break;
                case Chara.SitStatus.SitOut:

                    //立つ動作、立ちきったらアニメ切り替え
                    if (0 < inChara.lerpTime)
                    {
                        // Reverse lerp back toward the starting cell, using the same end points as
                        // SitIn.
                        inChara.isMiniCharaMoveController.isChara.anchoredPosition = Vector2.Lerp(
                            new Vector2(inChara.SitStartPos.x * 62.5f, inChara.SitStartPos.y * 62.5f),
                            new Vector2(inChara.isMovePoint.x * 62.5f + PosOffset, inChara.isMovePoint.y * 62.5f - inChara.sitOffset),
                            inChara.lerpTime);
                        inChara.lerpTime -= SitSpeed;
                    }
                    else
                    {

                        // Snaps x back to the starting column; y keeps its value from the last
                        // lerp step.
                        inChara.isMiniCharaMoveController.isChara.anchoredPosition = new Vector2(
                            inChara.SitStartPos.x *62.5f,
                            inChara.isMiniCharaMoveController.isChara.anchoredPosition.y);

                        //座る場所を解除準備
                        inChara.isSitStatus = Chara.SitStatus.Non;
                        // Frees the chair entry so the occupancy check no longer blocks sits on
                        // its account.
                        SitChairList.Remove(inChara.sitChairListKey);

                        //待ち時間決め代入し次のアニメ
                        inChara.deltaTime = Random.Range(2f, 4f);
                        inChara.isMiniCharaMoveController.StartAnim(MiniCharaMoveController.AnimState.WAIT_LEFT);

                        // After a 2 to 4 second Wait facing left, the character picks a new action
                        // through Non.
                        inChara.isStatus = Chara.Status.Wait;
                    }
                    break;
            }
        }
        /// <summary>
        /// Same three phases for a right-facing chair; the seat point is moved half a cell left
        /// toward the chair and down by sitOffset.
        /// </summary>
        void SitRight(Chara inChara)
        {
            switch (inChara.isSitStatus)
            {
                case Chara.SitStatus.SitIn:
                    //座る動作、座りきったらアニメ開始タイミング
                    if (inChara.lerpTime < 1f)
                    {
                        inChara.isMiniCharaMoveController.isChara.anchoredPosition = Vector2.Lerp(
                            new Vector2(inChara.SitStartPos.x * 62.5f, inChara.SitStartPos.y * 62.5f),
                            new Vector2(inChara.isMovePoint.x * 62.5f - PosOffset, inChara.isMovePoint.y * 62.5f - inChara.sitOffset),
                            inChara.lerpTime);
                        inChara.lerpTime += SitSpeed;
                    }
                    else
                    {
                        inChara.isSitStatus = Chara.SitStatus.SitWait;
                        // Switches to the seated animation once; SitWait then counts down the 2 to
                        // 4 seconds Non set.
                        inChara.isMiniCharaMoveController.StartAnim(MiniCharaMoveController.AnimState.SitWaitRight);
                    }
                    break;
                case Chara.SitStatus.SitWait:
                    {
                        inChara.deltaTime -= Time.deltaTime;
                        if (inChara.deltaTime < 0)
                        {
                            //座る終了
                            inChara.isMiniCharaMoveController.StartAnimGoStop(MiniCharaMoveController.AnimState.SitOutRight);
                            //立つ動作をTrans
                            inChara.isSitStatus = Chara.SitStatus.SitOut;
                        }
                    }
                    break;
                case Chara.SitStatus.SitOut:

                    //立つ動作、立ちきったらアニメ切り替え
                    if (0 < inChara.lerpTime)
                    {
                        // The stand-up path ends 7.8125 units right of the starting column rather
                        // than on it, so the character does not retrace the SitIn path exactly.
                        inChara.isMiniCharaMoveController.isChara.anchoredPosition = Vector2.Lerp
                        (
                            new Vector2(inChara.SitStartPos.x * 62.5f + 7.8125f,inChara.SitStartPos.y * 62.5f),
                            new Vector2(inChara.isMovePoint.x * 62.5f - PosOffset, inChara.isMovePoint.y * 62.5f - inChara.sitOffset),
                            inChara.lerpTime);
                        inChara.lerpTime -= SitSpeed;
                    }
                    else
                    {
                        // Snaps x to that same shifted position; y keeps its value from the last
                        // lerp step.
                        inChara.isMiniCharaMoveController.isChara.anchoredPosition = new Vector2(
                        inChara.SitStartPos.x *62.5f+ 7.8125f,
                        inChara.isMiniCharaMoveController.isChara.anchoredPosition.y);

                        //座る場所を解除準備
                        inChara.isSitStatus = Chara.SitStatus.Non;
                        // Frees the chair entry so the occupancy check no longer blocks sits on
                        // its account.
                        SitChairList.Remove(inChara.sitChairListKey);

                        //待ち時間決め代入し次のアニメ
                        inChara.deltaTime = Random.Range(2f, 4f);
                        inChara.isMiniCharaMoveController.StartAnim(MiniCharaMoveController.AnimState.WAIT_RIGHT);

                        // After a 2 to 4 second Wait facing right, the character picks a new
                        // action through Non.
                        inChara.isStatus = Chara.Status.Wait;
                    }
                    break;
            }
        }
        /// <summary>
        /// Same three phases for a back-facing chair; the seat point uses only the x shift by
        /// sitOffset, as for front chairs.
        /// </summary>
        void SitBack(Chara inChara)
        {
            switch (inChara.isSitStatus)
            {
                case Chara.SitStatus.SitIn:

                    //座る動作、座りきったらアニメ開始タイミング
                    if (inChara.lerpTime < 1f)
                    {
                        inChara.isMiniCharaMoveController.isChara.anchoredPosition = Vector2.Lerp(
                            new Vector2(inChara.SitStartPos.x * 62.5f, inChara.SitStartPos.y * 62.5f),
                            new Vector2(inChara.isMovePoint.x * 62.5f - inChara.sitOffset, inChara.isMovePoint.y * 62.5f),
                            inChara.lerpTime);
                        inChara.lerpTime += SitSpeed;
                    }
                    else
                    {
                        inChara.isSitStatus = Chara.SitStatus.SitWait;
                        // Switches to the seated animation once; SitWait then counts down the 2 to
                        // 4 seconds Non set.
                        inChara.isMiniCharaMoveController.StartAnim(MiniCharaMoveController.AnimState.SitWaitBack);
                    }
                    break;
                case Chara.SitStatus.SitWait:
                    {
                        inChara.deltaTime -= Time.deltaTime;
                        if (inChara.deltaTime < 0)
                        {
                            //座る終了
                            inChara.isMiniCharaMoveController.StartAnim(MiniCharaMoveController.AnimState.SitOutBack);

                            //立つ動作をTrans
                            inChara.isSitStatus = Chara.SitStatus.SitOut;
                        }
                    }
                    break;
                case Chara.SitStatus.SitOut:

                    //立つ動作、立ちきったらアニメ切り替え
                    if (0 < inChara.lerpTime)
                    {
                        // The stand-up path ends 7.8125 units above the starting row, so the
                        // character does not retrace the SitIn path exactly.
                        inChara.isMiniCharaMoveController.isChara.anchoredPosition = Vector2.Lerp(
                            new Vector2(inChara.SitStartPos.x * 62.5f, inChara.SitStartPos.y * 62.5f + 7.8125f),
                            new Vector2(inChara.isMovePoint.x * 62.5f - inChara.sitOffset, inChara.isMovePoint.y * 62.5f),
                            inChara.lerpTime);
                        inChara.lerpTime -= SitSpeed;
                    }
                    else
                    {

                        // Snaps y to that same shifted row; x keeps its value from the last lerp
                        // step.
                        inChara.isMiniCharaMoveController.isChara.anchoredPosition = new Vector2(
                        inChara.isMiniCharaMoveController.isChara.anchoredPosition.x,
                        inChara.SitStartPos.y * 62.5f + 7.8125f);

                        //座る場所を解除準備
                        inChara.isSitStatus = Chara.SitStatus.Non;
                        // Frees the chair entry so the occupancy check no longer blocks sits on
                        // its account.
                        SitChairList.Remove(inChara.sitChairListKey);

                        //待ち時間決め代入し次のアニメ
                        inChara.deltaTime = Random.Range(2f, 4f);
                        inChara.isMiniCharaMoveController.StartAnim(MiniCharaMoveController.AnimState.WAIT_BACK);

                        // After a 2 to 4 second Wait facing back, the character picks a new action
                        // through Non.
                        inChara.isStatus = Chara.Status.Wait;
                    }
                    break;
            }
        }
    }
}
