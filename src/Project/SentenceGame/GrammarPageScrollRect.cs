/*
 * Drives a sideways-paging carousel of word slots laid out by a GridLayoutGroup on content,
 * keeping the visible page at child index 2 with neighbours on each side. Drags arrive through an
 * EventTrigger set up in Start. OnDrag, NextPage, PrevPage and SetPage each start CoPageMove,
 * which tweens content one page, moves one child from one end to the other, and snaps back to -2
 * page widths so the new page is again index 2. isDrag and isAnim together stop a drag from
 * starting a second move mid-gesture or mid-tween, and SetClearFilter must be called before any
 * move.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using BestHTTP;

using ToolSystem.Gfx;
using Project.Common;

namespace Project.SentenceGame
{
    public class GrammarPageScrollRect : MonoBehaviour
    {
        /// <summary>
        /// Minimum horizontal drag delta per event, as a fraction of screen width; with 0.01 on a
        /// 1080-pixel-wide screen one drag event must move more than 10.8 pixels to turn a page.
        /// </summary>
        [SerializeField]
        private float moveThresholdX;

        [SerializeField]
        public RectTransform content;

        [HideInInspector]
        public GrammarButtonController controller;

        GameObject m_clearFilter;
        /// <summary>
        /// Cell width plus spacing; an anchoredPosition.x of -n * pageWidth shows child n, e.g.
        /// -1040 shows child 2 when pageWidth is 520.
        /// </summary>
        float pageWidth;


        /// <summary>
        /// isDrag stays set from the first qualifying drag event until EndDrag, so one gesture
        /// turns at most one page.
        /// </summary>
        bool isDrag;
        bool isAnim;

        Coroutine moveCoroutine;

        /// <summary>
        /// A single child is the whole carousel; otherwise index 2 is the visible page, so at least
        /// three children are needed.
        /// </summary>
        public GameObject CurrentPageObject
        {
            get
            {
                if (content.childCount == 1)
                {
                    return content.GetChild(0).gameObject;
                }
                return content.GetChild(2).gameObject;
            }
        }

        public bool IsDrag
        {
            get
            {
                return isDrag || isAnim;
            }
        }

        void Awake()
        {
            // contentのサイズを取得する
            var layout = content.GetComponent<GridLayoutGroup>();
            pageWidth = layout.cellSize.x + layout.spacing.x;
        }

        // Use this for initialization
        void Start()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (Transform child in content.transform)
            {
                list.Add(child.gameObject);
            }

            if (content.childCount != 1)
            {
                float posX = -2f * pageWidth;
                content.anchoredPosition = new Vector2(posX, content.anchoredPosition.y);

                for (int i = 0; i < content.childCount; i++)
                {
                    GrammarWordPlace place = list[i].GetComponentInChildren<GrammarWordPlace>();
                    place.SetIconView(false);
                    // Every page except index 2 stops taking pointer input and gets the wider
                    // no-icon text area; index 2 is left as it is.
                    if (i < 2)
                    {
                        place.SetRaycastHit(false);
                        place.SetWordTextRectSize(noIconTextRectSize);
                    }
                    else if (i > 2)
                    {
                        place.SetRaycastHit(false);
                        place.SetWordTextRectSize(noIconTextRectSize);
                    }
                }
            }

            if (content.childCount != 0)
            {
                Debug.Log("content.childCount:" + content.childCount);

                GrammarWordPlace place = CurrentPageObject.GetComponentInChildren<GrammarWordPlace>();
                if (place != null)
                {
                    place.SetIconView(true);
                }
            }

            {
                // Uses the EventTrigger already on content; drags are ignored unless the
                // controller is in the Main state and this component is enabled.
                var trigger = content.GetComponent<EventTrigger>();
                var entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.Drag;
                entry.callback.AddListener((UnityEngine.EventSystems.BaseEventData x) => 
                {
                    if (controller == null || controller.State != GrammarButtonController.SentenceGameStateBase.GameState.Main)
                    {
                        return;
                    }

                    if (enabled)
                    {
                        var ped = x as PointerEventData;
                        OnDrag(ped);
                    }
                });
                trigger.triggers.Add(entry);

                // EndDrag checks only enabled, not the game state, so isDrag is released even if
                // the state left Main during the gesture.
                entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.EndDrag;
                entry.callback.AddListener((UnityEngine.EventSystems.BaseEventData x) => 
                {
                    if (enabled)
                    {
                        var ped = x as PointerEventData;
                        OnEndDrag(ped);
                    }
                });
                trigger.triggers.Add(entry);
            }
        }

        public void SetDefaultTextAreaSize(Vector2 size)
        {
            defaultTextRectSize = size;
        }

        /// <summary>
        /// Keeps only the centre page: every other child is destroyed and content returns to x 0.
        /// Destroy takes effect at the end of the frame, after which childCount is one,
        /// CurrentPageObject returns child 0 and OnDrag no longer turns pages.
        /// </summary>
        public void SetSelectObjectOnly()
        {
            List<GameObject> list = new List<GameObject>();
            if (content.childCount != 1)
            {
                for (int i = 0; i < content.childCount; i++)
                {
                    if (i != 2)
                    {
                        list.Add(content.GetChild(i).gameObject);
                    }
                }

            }
            list.ForEach(x => 
            {
                Destroy(x);
            });
            content.anchoredPosition = new Vector2(0, content.anchoredPosition.y);
        }

        public void SetClearFilter(GameObject filter)
        {
            m_clearFilter = filter;
        }

        public void OnDrag(PointerEventData eventData)
        {
            // 横方向の成分が一定以上だったらスライド可能に
            if (Mathf.Abs(eventData.delta.x) / Screen.width > moveThresholdX && content.childCount != 1)
            {
                if (IsDrag)
                {
                    return;
                }

                // The target is (-2 + sign) page widths: a positive delta (dragging right) moves
                // to -1 to show child 1, a negative one moves to -3 to show child 3.
                int sign = (int)Mathf.Sign(eventData.delta.x);
                sign = -2 + sign;
                isDrag = true;
                float posX = sign * pageWidth;
                if (moveCoroutine != null)
                {
                    StopCoroutine(moveCoroutine);
                }
                moveCoroutine = StartCoroutine(CoPageMove(new Vector2(posX, content.anchoredPosition.y), (int)Mathf.Sign(eventData.delta.x)));
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            isDrag = false;
        }

        /// <summary>
        /// Unlike OnDrag, these page methods skip the IsDrag check; any running move is stopped and
        /// the new tween starts from content's current position.
        /// </summary>
        public void NextPage()
        {
            float posX = (-2 + (-1)) * pageWidth;
            if (moveCoroutine != null)
            {
                StopCoroutine(moveCoroutine);
            }
            moveCoroutine = StartCoroutine(CoPageMove(new Vector2(posX, content.anchoredPosition.y), -1));
        }

        public void PrevPage()
        {
            float posX = (-2 + 1) * pageWidth;
            if (moveCoroutine != null)
            {
                StopCoroutine(moveCoroutine);
            }
            moveCoroutine = StartCoroutine(CoPageMove(new Vector2(posX, content.anchoredPosition.y), 1));
        }

        public void SetPage(int pageIdx)
        {
            // pageIdx is an offset from the centre slot, with 0 meaning the current centre; the
            // animation moves one page in the direction of the offset.
            if (pageIdx == 0)
            {
                return;
            }
            // Only the sign of pageIdx is used, so SetPage(3) moves exactly like PrevPage and
            // SetPage(-2) like NextPage.
            int sign = pageIdx > 0 ? 1 : -1;
            float posX = (-2 + sign) * pageWidth;
            if (moveCoroutine != null)
            {
                StopCoroutine(moveCoroutine);
            }
            moveCoroutine = StartCoroutine(CoPageMove(new Vector2(posX, content.anchoredPosition.y), sign));
        }

        /// <summary>
        /// The default size goes to the page becoming the centre, the no-icon size to the page
        /// leaving it; SetDefaultTextAreaSize replaces the default.
        /// </summary>
        Vector2 defaultTextRectSize = new Vector2(380, 34);
        Vector2 noIconTextRectSize = new Vector2(410, 34);

        /// <summary>
        /// sign 1 heads for child 1 and sign -1 for child 3; the same sign picks the page prepared
        /// beforehand and the end that is rotated afterwards. Child 3 is read on every completed
        /// move, so four children are required.
        /// </summary>
        IEnumerator CoPageMove(Vector2 dest, int sign)
        {
            m_clearFilter.SetActive(true);
            Vector3 start = content.anchoredPosition;
            Vector3 end = dest;

            float time = 0;
            const float RETURN_TIME = 0.2f;
            isAnim = true;


            // 移動可能なレイヤーに移るので先に処理しておく
            {
                // The incoming page gets the centre look and input before the tween starts, and
                // the outgoing centre is reset to the side look, so both look right while sliding.
                var layer = content.GetChild(sign == -1 ? 3 : 1).GetComponentInChildren<GrammarWordPlace>();
                layer.SetWordTextAnchor(TextAnchor.MiddleCenter);
                layer.SetIconView(true);
                layer.SetWordTextRectSize(defaultTextRectSize);
                layer.SetRaycastHit(true);

                var specifyLayer = content.GetChild(2).GetComponentInChildren<GrammarWordPlace>();
                specifyLayer.ChangePlate(GrammarWordPlace.PlateState.Default);
                specifyLayer.SetIconView(false);
                specifyLayer.SetIcon(GrammarWordPlace.Icon.Non);
                specifyLayer.SetWordTextRectSize(noIconTextRectSize);
            }

            while (true)
            {
                // Entering the Answer state leaves the tween where it is, and the wrap-up below
                // does not run.
                if (controller.CurrentState.State == GrammarButtonController.SentenceGameStateBase.GameState.Answer)
                {
                    yield break;
                }

                time += Time.deltaTime;
                // Clamping lets time equal RETURN_TIME exactly so the check below ends the move;
                // at 60 fps that is about 12 frames.
                time = Mathf.Min(time, RETURN_TIME);

                content.anchoredPosition = ToolSystem.Math.Tween.Evaluate(ToolSystem.Math.Tween.EasingFunc.Linear, start, end, time / RETURN_TIME);
                if (time == RETURN_TIME)
                {
                    float currentPosX = -2 * pageWidth;
                    // With pages A B C D E and a move to B (sign 1), the last child goes to the
                    // front, giving E A B C D with B at index 2; the other direction sends the
                    // first child to the end. Snapping back to -2 page widths in the same frame
                    // keeps B where it was on screen.
                    if (sign == 1)
                    {
                        var child = content.GetChild(content.childCount - 1).GetComponentInChildren<GrammarWordPlace>();
                        content.GetChild(content.childCount - 1).SetAsFirstSibling();
                    }
                    else
                    {
                        var child = content.GetChild(0).GetComponentInChildren<GrammarWordPlace>();
                        content.GetChild(0).SetAsLastSibling();
                    }
                    content.anchoredPosition = new Vector2(currentPosX, content.anchoredPosition.y);
                    // The new neighbours at indexes 1 and 3 lose input, icon and plate state so
                    // they sit passively beside the centre.
                    var layer = content.GetChild(3).GetComponentInChildren<GrammarWordPlace>();
                    layer.SetIconView(false);
                    layer.ChangePlate(GrammarWordPlace.PlateState.Default);
                    layer.SetRaycastHit(false);

                    var specifyLayer = content.GetChild(1).GetComponentInChildren<GrammarWordPlace>();
                    specifyLayer.SetIconView(false);
                    specifyLayer.ChangePlate(GrammarWordPlace.PlateState.Default);
                    specifyLayer.SetRaycastHit(false);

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
