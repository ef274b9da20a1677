/*
 * Runs a horizontal carousel of plates that scrolls one page at a time. When there is more than
 * one child, the plate on view is the one at child index 2, with neighbours on each side. Awake
 * gets the page width from the grid, and Start shifts the content two pages left, styles each
 * plate and routes drag events to OnDrag and OnEndDrag. A fast enough drag, or NextPage, PrevPage
 * or SetPage, starts CoPageMove. It eases the content one page, then moves the far-end child to
 * the other end and snaps back, so the new plate sits at index 2. The isDrag and isAnim flags, the
 * move coroutine and the clear filter are shared across these calls, and SetClearFilter must be
 * called before any move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Project.Common;
using ToolSystem.Math;

namespace Project.SentenceGame
{
    /// <summary>
    /// スクロール入力に反応してページを変更する機能を持ったScrollRect処理のコードです
    /// </summary>
    public class PageScrollRect : MonoBehaviour
    {
        /// <summary>
        /// この割合以上のフリック操作をページ操作と解釈して移動を開始する割合
        /// </summary>
        [SerializeField]
        float moveThresholdX;


        /// <summary>
        /// Holds the pages and needs a GridLayoutGroup (read in Awake) and an EventTrigger (read in
        /// Start); its child order decides which plate is on view.
        /// </summary>
        [SerializeField]
        public RectTransform content = default;

        /// <summary>
        /// When this is null, or its State is not Main, drag events are ignored.
        /// </summary>
        [HideInInspector]
        public SentenceGameButtonController controller = default;

        /// <summary>
        /// CoPageMove switches this on and off, so it must be supplied before the first page move.
        /// </summary>
        GameObject m_clearFilter = default;
        /// <summary>
        /// Given to the plate that becomes the centre page; a size set through
        /// SetDefaultTextAreaSize only affects later moves.
        /// </summary>
        Vector2 defaultTextRectSize = new Vector2(380.0f, 34.0f);//PlateのInputFild内正面テキストのデフォルトサイズ
        Vector2 noIconTextRectSize = new Vector2(410.0f, 34.0f);//Plateが回転している時のPlate内テキストのデフォルトサイズ

        #region properties

        public GameObject CurrentPageObject//現在表示しているページオブジェクトプロパティ
        {
            get
            {
                // With a single child there are no neighbours, so that child is the page;
                // otherwise the centre slot is index 2, which needs at least three children.
                if (content.childCount == 1)
                {
                    return content.GetChild(0).gameObject;
                }
                else
                {
                    return content.GetChild(2).gameObject;
                }
            }
        }

        /// <summary>
        /// Every scroll target is a whole multiple of this, and the rest position is -2 *
        /// pageWidth.
        /// </summary>
        float pageWidth;//ページサイズ(cell_X + space_X)

        bool isDrag;//ドラッグ判定フラグ
        bool isAnim;//ページの表示変更アニメーション中か判別フラグ



        //ドラッグ判定取得レイ
        public bool IsDrag
        {
            // Also true while the easing runs, so OnDrag will not start a second move until the
            // gesture has ended and the animation has finished.
            get { return isDrag || isAnim; }
        }

        #endregion


        void Awake()
        {
            var layout = content.GetComponent<GridLayoutGroup>();
            // For example, a cell width of 400 and spacing of 20 give 420, so the resting x is
            // -840.
            pageWidth = layout.cellSize.x + layout.spacing.x;
        }

        void Start()
        {
            var tagList = new List<GameObject>();//このレイアウトに含まれるGameObjをリストにして操作を楽にする
            foreach (Transform child in content.transform)
            {
                tagList.Add(child.gameObject);
            }
            //このレイアウトがからっぽじゃなかったら
            if (content.childCount != 1)
            {
                //anchoredPositionをX方向に左に２ページ分ずらす
                float x = -2 * (pageWidth);
                // Shifting by two pages brings child 2 into view, with two plates off view on each
                // side.
                content.anchoredPosition = new Vector2(x, content.anchoredPosition.y);

                for (int i = 0; i < content.childCount; i++)//管理画面内のPlateを編集している
                {
                    WordPlace place = tagList[i].GetComponentInChildren<WordPlace>();
                    place.SetIconView(false);
                    // Plates left of centre get right-aligned text and plates right of it get
                    // left-aligned text, so their words sit toward the centre; child 2 gets its
                    // icon back below.
                    if (i < 2)
                    {
                        place.SetRaycastHit(false);
                        place.SetWordTextAnchor(TextAnchor.MiddleRight);
                        place.SetWordTextRectSize(noIconTextRectSize);
                    }
                    else if (i > 2)
                    {
                        place.SetRaycastHit(false);
                        place.SetWordTextAnchor(TextAnchor.MiddleLeft);
                        place.SetWordTextRectSize(noIconTextRectSize);
                    }
                }
            }
            // CurrentPageObject returns child 0 for one child and child 2 for several; an empty
            // content has no plate to show.
            if (content.childCount != 0)//生成テキストPlateのアイコンをまず表示する
            {
                CurrentPageObject.GetComponentInChildren<WordPlace>().SetIconView(true);
            }

            //イベントを登録する
            EventTrigger trigger = content.GetComponent<EventTrigger>();
            EventTrigger.Entry entry;

            entry = new EventTrigger.Entry();//ドラッグ中動作イベント
            entry.eventID = EventTriggerType.Drag;
            entry.callback.AddListener((x) =>
            {
                if (controller == null || controller.State != SentenceGameButtonController.SentenceGameStateBase.GameState.Main)
                {
                    return;
                }
                if (this.enabled)
                {
                    var dragEvent = x as PointerEventData;
                    OnDrag(dragEvent);
                }
            });
            trigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();//ドラッグ終了時の動作イベント
            entry.eventID = EventTriggerType.EndDrag;
            // Unlike the Drag listener, this has no controller check, so isDrag is still cleared
            // if the state leaves Main during a gesture.
            entry.callback.AddListener((x) =>
            {
                if (this.enabled)
                {
                    var dragEvent = x as PointerEventData;
                    OnEndDrag(dragEvent);
                }
            });
            trigger.triggers.Add(entry);
        }

        public void SetDefaultTextAreaSize(Vector2 size)
        {
            defaultTextRectSize = size;
        }

        public void SetSelectObjectOnly()
        {
            List<GameObject> objs = new List<GameObject>();
            //このレイアウトがからっぽじゃなかったら
            if (content.childCount != 1)
            {
                // Collecting the plates before destroying them keeps the indices stable; Destroy
                // is deferred to the end of the frame, so childCount still counts them until then.
                for (int i = 0; i < content.childCount; i++)//真ん中のものだけ残して管理盤を破壊
                {
                    if (i != 2)
                    {
                        objs.Add(content.GetChild(i).gameObject);
                    }
                }
            }
            objs.ForEach((x) => { Destroy(x); });
            // With only the centre plate left, no two-page offset is needed.
            content.anchoredPosition = new Vector2(0, content.anchoredPosition.y);
        }

        public void SetClearFilter(GameObject filter)
        {
            m_clearFilter = filter;
        }

        public void OnDrag(PointerEventData eventData)
        {
            //方向ベクトル
            var rateX = Mathf.Abs(eventData.delta.x) / Screen.width;
            // The per-event drag delta is taken as a fraction of screen width, so the threshold
            // acts on speed: with 0.02 on a 1000-pixel screen, more than 20 pixels in one event
            // starts a move.
            if (rateX > moveThresholdX && content.childCount != 1)
            {
                if (IsDrag)
                {
                    return;
                }
                // A right drag gives Mathf.Sign 1, so the target is -1 page and child 1 slides in;
                // a left drag gives -3 pages and child 3 slides in.
                int sign = (-2) + (int)(Mathf.Sign(eventData.delta.x));
                // Stays true until OnEndDrag, so one gesture moves at most one page.
                isDrag = true;
                float x = (sign) * pageWidth;
                if (moveCoroutine != null)
                {
                    StopCoroutine(moveCoroutine);
                }
                moveCoroutine = StartCoroutine(CoPageMove(new Vector2(x, content.anchoredPosition.y), (int)Mathf.Sign(eventData.delta.x)));
            }
        }


        public void OnEndDrag(PointerEventData eventData)
        {
            isDrag = false;
        }

        /// <summary>
        /// 2番目に画面に移動する操作
        /// </summary>
        public void NextPage()
        {
            // At -3 pages child 3 is on view; sign -1 makes CoPageMove treat that plate as the
            // incoming one and move the first child to the end.
            float x = (-2 + -1) * (pageWidth);
            // There is no IsDrag check here: a running move is stopped and the new one eases from
            // wherever the content is now.
            if (moveCoroutine != null)
            {
                StopCoroutine(moveCoroutine);
            }
            moveCoroutine = StartCoroutine(CoPageMove(new Vector2(x, content.anchoredPosition.y), -1));
        }

        public void PrevPage()
        {
            // At -1 page child 1 is on view; sign 1 moves the last child to the front afterwards.
            float x = (-2 + 1) * (pageWidth);
            if (moveCoroutine != null)
            {
                StopCoroutine(moveCoroutine);
            }
            moveCoroutine = StartCoroutine(CoPageMove(new Vector2(x, content.anchoredPosition.y), 1));
        }

        /// <summary>
        /// 指定した番目のページに画面が移動する操作
        /// </summary>
        /// <param name="pageIdx"></param>
        public void SetPage(int pageIdx)
        {
            // pageIdx is an offset from the centre in pages, with 0 meaning the current centre;
            // the animation moves one page in the direction of the offset.
            if (pageIdx == 0)
            {
                return;
            }
            // Only the direction counts, so pageIdx 3 moves exactly as far as pageIdx 1.
            int sign = pageIdx > 0 ? 1 : -1;
            float x = (-2 + sign) * (pageWidth);
            if (moveCoroutine != null)
            {
                StopCoroutine(moveCoroutine);
            }
            moveCoroutine = StartCoroutine(CoPageMove(new Vector2(x, content.anchoredPosition.y), sign));
        }

        /// <summary>
        /// Kept so that a new move can stop the running one; the coroutine clears it when it
        /// finishes.
        /// </summary>
        Coroutine moveCoroutine = null;
        /// <summary>
        /// ページスクロールーチン
        /// </summary>
        /// <param name="dest"></param>
        /// <param name="sign"></param>
        /// <returns></returns>
        IEnumerator CoPageMove(Vector2 dest, int sign)
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.PlateSlide, false);//SE再生
            m_clearFilter.SetActive(true);//クリックガード前面表示


            // If an earlier move was stopped, this start position lies between pages.
            Vector3 s = content.anchoredPosition;
            Vector3 e = dest;

            float t = 0.0f;
            float returnTime = 0.2f;

            isAnim = true;

            WordPlace currentPagePlate = null;
            //ページスクロールする方向によって処理分岐
            if (sign == -1)
            {
                // With sign -1 the content slides left, so the plate right of centre becomes the
                // front plate.
                currentPagePlate = content.GetChild(3).GetComponentInChildren<WordPlace>();
            }
            else
            {
                currentPagePlate = content.GetChild(1).GetComponentInChildren<WordPlace>();
            }
            currentPagePlate.SetWordTextAnchor(TextAnchor.MiddleCenter);
            currentPagePlate.SetIconView(true);
            currentPagePlate.SetWordTextRectSize(defaultTextRectSize);
            currentPagePlate.SetRaycastHit(true);

            // The outgoing centre plate becomes a plain side plate, with its text aligned toward
            // the centre it is leaving.
            var shadowPlate = content.GetChild(2).GetComponentInChildren<WordPlace>();
            shadowPlate.SetPlate(WordPlace.Plate.Normal);
            shadowPlate.SetIconView(false);
            shadowPlate.SetIcon(WordPlace.Icon.Non);
            shadowPlate.SetWordTextRectSize(noIconTextRectSize);
            if (sign == 1)
            {
                shadowPlate.SetWordTextAnchor(TextAnchor.MiddleLeft);
            }
            else
            {
                shadowPlate.SetWordTextAnchor(TextAnchor.MiddleRight);
            }


            while (true)
            {
                t += Time.deltaTime;
                // The clamp makes t land exactly on returnTime, so the equality test below is
                // reliable, and the easing fraction runs from 0 to 1.
                t = Mathf.Min(t, returnTime);
                content.anchoredPosition = (Vector2)Tween.Evaluate(Tween.EasingFunc.EaseOutQuad, s, e, t / returnTime);

                if (t == returnTime)//再生時間を超過したら
                {
                    float x = (-2) * (pageWidth);
                    if (sign == 1)//順方向
                    {
                        // Forward case: A B C D E becomes E A B C D, so B, which was on view at
                        // index 1, is now at index 2.
                        currentPagePlate = content.GetChild(content.childCount - 1).GetComponentInChildren<WordPlace>();
                        currentPagePlate.SetWordTextAnchor(TextAnchor.MiddleRight);

                        content.GetChild(content.childCount - 1).SetAsFirstSibling();
                    }
                    else//逆方向
                    {
                        currentPagePlate = content.GetChild(0).GetComponentInChildren<WordPlace>();//実際見えていたものが戻す対象なのでそこから処理をする
                        // Backward case: A B C D E becomes B C D E A, and the moved plate becomes
                        // the far-right plate with left-aligned text.
                        currentPagePlate.SetWordTextAnchor(TextAnchor.MiddleLeft);

                        content.GetChild(0).SetAsLastSibling();//実際見えているのが入れ替える対象
                    }

                    // Every child shifted one slot, so snapping back to -2 pages leaves the same
                    // plate on view without a jump.
                    content.anchoredPosition = new Vector2(x, content.anchoredPosition.y);//表示内容を入れ替えて、位置を修正する


                    //置き換わって表示されなくなった２オブジェクトを非表示にする
                    var replacePlate = content.GetChild(3).GetComponentInChildren<WordPlace>();
                    // Only the new neighbours at indices 1 and 3 are reset; the plates two slots
                    // out keep their current state.
                    replacePlate.SetIconView(false);
                    replacePlate.SetPlate(WordPlace.Plate.Normal);
                    replacePlate.SetRaycastHit(false);

                    replacePlate = content.GetChild(1).GetComponentInChildren<WordPlace>();
                    replacePlate.SetIconView(false);
                    replacePlate.SetPlate(WordPlace.Plate.Normal);
                    replacePlate.SetRaycastHit(false);


                    // Clearing isAnim here, and moveCoroutine below, lets the next drag or page
                    // call start cleanly.
                    isAnim = false;

                    m_clearFilter.SetActive(false);


                    moveCoroutine = null;
                    yield break;
                }

                yield return null;
            }
        }

    }
}
