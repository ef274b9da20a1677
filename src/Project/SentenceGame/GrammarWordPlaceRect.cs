/*
 * Manages one word-card pager in the sentence game. Each child of the GrammarPageScrollRect
 * content holds a GrammarWordPlace card, and next/previous arrow buttons page through them. Start
 * wires pointer events on the content's EventTrigger: a press greys the current card, and a mostly
 * vertical drag longer than 5 units spawns a floating copy under cloneParentObj. Ending the drag
 * destroys that copy and raises EndDrag, while the public UnityAction fields let outside code
 * react to dragging, hovering and dropping. SiblingLock blocks these interactions, and a dummy
 * instance skips them and shows a single blank card instead.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using ToolSystem;
using ToolSystem.Gfx;
using ToolSystem.Math;

namespace Project.SentenceGame
{
    public class GrammarWordPlaceRect : MonoBehaviour
    {
        /// <summary>
        /// Instantiated once per drag as the floating copy, and once in a dummy instance as its
        /// only blank card.
        /// </summary>
        [SerializeField]
        private GameObject wordPlacePrefab;
        /// <summary>
        /// Instantiated in Awake and parented here; the two arrow buttons are then looked up by
        /// child name, so the prefab must keep those names.
        /// </summary>
        [SerializeField]
        private GameObject arrowPrefab;

        private UguiInfoComponent nextButton;
        private LayoutUGUIButton uguiNextButton;
        private UguiInfoComponent prevButton;
        private LayoutUGUIButton uguiPrevButton;

        /// <summary>
        /// Setter only; it creates the CanvasGroup itself because it may be called before Start has
        /// added one, and it changes alpha alone, not interactivity.
        /// </summary>
        public bool IsVisible
        {
            set
            {
                if(canvasGroup == null)
                {
                    canvasGroup = gameObject.AddComponent<CanvasGroup>();
                }
                canvasGroup.alpha = value ? 1 : 0;
            }
        }

        private CanvasGroup canvasGroup;

        /// <summary>
        /// Remembered so Start can apply a SetBottonActive call made before it ran; it defaults to
        /// false, so the arrows start hidden.
        /// </summary>
        private bool buttonActive;

        /// <summary>
        /// Set by the creator before Start; a dummy skips all event wiring and only shows a blank
        /// card.
        /// </summary>
        [HideInInspector]
        public bool isDummy;

        /// <summary>
        /// Set by SiblingLock and never cleared here; it blocks press, release, drag, drop and
        /// EndDrag handling.
        /// </summary>
        private bool isLock;
        public bool IsLock { get { return isLock; } }

        /// <summary>
        /// Position under the parent captured by SiblingLock and restored by SetLockSiblingIndex.
        /// </summary>
        private int lockSiblingIndex;
        public int LockSiblingIndex { get { return lockSiblingIndex; } }

        private GrammarPageScrollRect pageScrollRect;

        /// <summary>
        /// Assigned from outside; card dragging is ignored while this is null or its State is not
        /// Main.
        /// </summary>
        [HideInInspector]
        public GrammarButtonController controller;

        /// <summary>
        /// Parent for the floating drag copy; it must be set through SetCloneParentObj before a
        /// drag begins.
        /// </summary>
        private GameObject cloneParentObj;

        private RectTransform mainRectTransform;
        /// <summary>
        /// Press point in Main's local space, written on PointerDown and used both for the drag
        /// threshold and to place the copy.
        /// </summary>
        private Vector3 beginPos = Vector2.zero;

        /// <summary>
        /// Filled in Start with every GrammarWordPlaceRect under the same parent, this one
        /// included, so a page change resets the arrows of all of them.
        /// </summary>
        private List<GrammarWordPlaceRect> siblingWordPlaceRectList = new List<GrammarWordPlaceRect>();

        /// <summary>
        /// Relies on pageScrollRect having been set by Start, and applies to every page in content,
        /// not only the shown one.
        /// </summary>
        public bool IsTextVisible
        {
            set
            {
                foreach (Transform tf in pageScrollRect.content)
                {
                    tf.GetComponentInChildren<GrammarWordPlace>().SetTextVisible(value);
                }
            }
        }
        public bool IsPictgramVisible
        {
            set
            {
                foreach (Transform tf in pageScrollRect.content)
                {
                    tf.GetComponentInChildren<GrammarWordPlace>().SetPictgramVisible(value);
                }
            }
        }

        /// <summary>
        /// Raised on each drag frame while a copy exists, carrying the pointer's screen position.
        /// </summary>
        public UnityAction<Vector3> PointerDrag;
        /// <summary>
        /// Raised just before the copy is created, once the drag threshold has been passed.
        /// </summary>
        public UnityAction<GrammarWordPlaceRect> BeginDrag;
        public UnityAction<GrammarWordPlaceRect> PointerEnter;
        public UnityAction<GrammarWordPlaceRect> PointerExit;
        public UnityAction<GrammarWordPlaceRect, PointerEventData> Drop;
        /// <summary>
        /// The bool is the isForced argument of WordPlace_EndDrag.
        /// </summary>
        public UnityAction<GrammarWordPlaceRect, bool> EndDrag;

        void Awake()
        {
            // Because this runs in Awake, the button references are ready before any Start runs,
            // so other objects can call SetBottonActive or SetButtonDisable early.
            var arrow = Instantiate(arrowPrefab);
            arrow.SetParent(gameObject, false);
            nextButton = arrow.transform.Find("bt_next_page (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
            prevButton = arrow.transform.Find("bt_prev_page (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
        }

        void Start()
        {
            pageScrollRect = GetComponent<GrammarPageScrollRect>();
            if(canvasGroup == null)
            {
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }

            uguiNextButton = nextButton.GetComponent<LayoutUGUIButton>();
            uguiPrevButton = prevButton.GetComponent<LayoutUGUIButton>();

            // Applies buttonActive, which SetBottonActive may have set before Start.
            nextButton.gameObject.SetActive(buttonActive);
            prevButton.gameObject.SetActive(buttonActive);
            (nextButton.transform.parent.transform as RectTransform).anchoredPosition = new Vector2(-247.22f, 6.5f);

            // A dummy stays invisible for its first frame while its single blank card is built,
            // and CoStart then reveals it.
            if (isDummy)
            {
                canvasGroup.alpha = 0;
                SetButtonDisable();

                var cloneWordPlace = Instantiate(wordPlacePrefab).GetComponentInChildren(typeof(GrammarWordPlace)) as GrammarWordPlace;
                cloneWordPlace.transform.SetParent(pageScrollRect.content.transform, false);

                cloneWordPlace.SetTextVisible(false);
                cloneWordPlace.SetIconView(false);
                cloneWordPlace.SetPictogram("plain");
                // Resets the content's horizontal offset to 0 and keeps its vertical one.
                pageScrollRect.content.anchoredPosition = new Vector2(0, pageScrollRect.content.anchoredPosition.y);

                StartCoroutine(CoStart());
                return;
            }

            siblingWordPlaceRectList.AddRange(transform.parent.GetComponentsInChildren<GrammarWordPlaceRect>());

            mainRectTransform = GameObject.Find("uGuiCanvas/Main").transform as RectTransform;

            //--------------------------------------ドラッグ移動-----------------------------------------
            var entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerDown;
            entry.callback.AddListener((x) =>
            {
                // A locked pager neither greys its card nor records a press point.
                if(isLock) return;
                var pointerEventData = x as PointerEventData;

                GetSelectObject().GetComponentInChildren<GrammarWordPlace>().ChangePlate(GrammarWordPlace.PlateState.GrayOut);
                beginPos = mainRectTransform.InverseTransformPoint(pointerEventData.position);
            });

            // The content must already carry an EventTrigger; every entry below is appended to it.
            var trigger = pageScrollRect.content.GetComponent<EventTrigger>();
            trigger.triggers.Add(entry);

            //--------------------------------------ドラッグ移動-----------------------------------------

            //--------------------------------------色変えるやつ-----------------------------------------
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerUp;
            entry.callback.AddListener((x) =>
            {
                // The lookup here takes the selected card, as PointerDown does, so the card that
                // was greyed on press is the one restored.
                if(!isLock) GetSelectObject().GetComponentInChildren<GrammarWordPlace>().ChangePlate(GrammarWordPlace.PlateState.Default);
            });

            trigger.triggers.Add(entry);
            //--------------------------------------色変えるやつ-----------------------------------------

            //--------------------------------------ドラッグ移動-----------------------------------------
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.Drag;
            entry.callback.AddListener((x) =>
            {
                // Game state and lock are checked first, then a horizontal scroll already in
                // progress takes priority over a card drag.
                if (controller == null) return;
                if (controller.State != GrammarButtonController.SentenceGameStateBase.GameState.Main) return;

                if (isLock) return;
                if (pageScrollRect.IsDrag)
                {
                    return; // 横にスクロールしようとしているならこちらで止める
                }
                var pointerEventData = x as PointerEventData;
                // Once a copy exists, each frame moves it by the pointer delta instead of testing
                // the threshold again.
                if (dragObj != null)
                {
                    var pos = (Vector2)dragObj.transform.position;
                    dragObj.transform.position = pointerEventData.delta + pos;
                    if (isLock) return;

                    PointerDrag?.Invoke(pointerEventData.position);
                }
                else
                {
                    // Example: a press at local (0,0) with the pointer now at (3,-8) gives (-3,8);
                    // |x| 3 <= |y| 8 counts as vertical, and the magnitude of about 8.5 exceeds 5,
                    // so a drag starts. A move to (9,2) is horizontal and is left to the scroll
                    // rect.
                    var distanceVec = (Vector2)(beginPos - mainRectTransform.InverseTransformPoint(pointerEventData.position));
                    if (Mathf.Abs(distanceVec.x) <= Mathf.Abs(distanceVec.y))
                    {
                        if (pointerEventData.pointerCurrentRaycast.gameObject != null)
                        {
                            // The pressed graphic's parent must be the current page's
                            // GrammarWordPlace, so pressing a card that is not the shown page
                            // never starts a drag.
                            var pressObj = pointerEventData.pointerPressRaycast.gameObject.transform.parent.gameObject;
                            var selectObj = GetSelectObject().GetComponentInChildren<GrammarWordPlace>().gameObject;
                            if (selectObj == pressObj && distanceVec.magnitude > 5)
                            {
                                BeginDrag?.Invoke(this);
                                WordPlace_BeginDrag(pointerEventData);
                            }
                        }
                    }
                }
            });

            trigger.triggers.Add(entry);
            //--------------------------------------ドラッグ移動-----------------------------------------

            //--------------------------------------ドラッグ移動-----------------------------------------
            entry = new EventTrigger.Entry();
            // Fires for any drag end, including scroll-only drags without a copy;
            // WordPlace_EndDrag then only restores the plate and the buttons.
            entry.eventID = EventTriggerType.EndDrag;
            entry.callback.AddListener((x) =>
            {
                WordPlace_EndDrag();
            });

            trigger.triggers.Add(entry);
            //--------------------------------------ドラッグ移動-----------------------------------------

            //--------------------------------------移動先ハイライト-----------------------------------------
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerEnter;
            entry.callback.AddListener((x) =>
            {
                PointerEnter?.Invoke(this);
            });

            trigger.triggers.Add(entry);
            //--------------------------------------移動先ハイライト-----------------------------------------

            //--------------------------------------移動先ハイライト-----------------------------------------
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerExit;
            entry.callback.AddListener((x) =>
            {
                PointerExit?.Invoke(this);
            });

            trigger.triggers.Add(entry);
            //--------------------------------------移動先ハイライト-----------------------------------------

            //--------------------------------------ドロップ時-----------------------------------------
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.Drop;
            entry.callback.AddListener((x) =>
            {
                if (isLock) return;

                Drop?.Invoke(this, x as PointerEventData);
            });

            trigger.triggers.Add(entry);
            //--------------------------------------ドロップ時-----------------------------------------

            if(pageScrollRect.content.childCount == 1)
            {
                SetButtonDisable();
            }

            uguiNextButton.onClick.AddListener(() =>
            {
                pageScrollRect.NextPage();

                // The page changes first; the buttons of every pager under the same parent are
                // reset one frame later.
                StartCoroutine(CoResetButton());
            });

            uguiPrevButton.onClick.AddListener(() =>
            {
                pageScrollRect.PrevPage();
                StartCoroutine(CoResetButton());
            });

            StartCoroutine(CoStart());
        }

        /// <summary>
        /// Runs one frame after Start; only a dummy acts here, revealing itself once its card is in
        /// place.
        /// </summary>
        private IEnumerator CoStart()
        {
            yield return null;
            if (isDummy)
            {
                canvasGroup.alpha = 1;
            }
        }
        void Update()
        {

        }

        public void SetCloneParentObj(GameObject parentObj)
        {
            cloneParentObj = parentObj;
        }


        /// <summary>
        /// Fetches the scroll rect on demand, since this may run before Start, and shows the arrows
        /// unless content holds exactly one page.
        /// </summary>
        public void SetButtonEnable()
        {
            if (pageScrollRect == null)
            {
                pageScrollRect = GetComponent<GrammarPageScrollRect>();
            }

            if(pageScrollRect.content.childCount != 1)
            {
                nextButton.View.enabled = true;
                prevButton.View.enabled = true;
            }
        }
        /// <summary>
        /// Hides only the arrow graphics through View; the button objects stay active.
        /// </summary>
        public void SetButtonDisable()
        {
            nextButton.View.enabled = false;
            prevButton.View.enabled = false;
        }

        public void ResetButton()
        {
            uguiNextButton.Reset();
            uguiPrevButton.Reset();
        }

        /// <summary>
        /// Returns every active card in content to the default plate; inactive cards are not found
        /// by this search.
        /// </summary>
        public void ResetPlate()
        {
            new List<GrammarWordPlace>(pageScrollRect.content.GetComponentsInChildren<GrammarWordPlace>()).ForEach(x =>
            {
                x.ChangePlate(GrammarWordPlace.PlateState.Default);
            });
        }

        // 現在表示しているオブジェクト
        public GameObject GetSelectObject()
        {
            if (pageScrollRect == null)
            {
                pageScrollRect = GetComponent<GrammarPageScrollRect>();
            }

            return pageScrollRect.CurrentPageObject;
        }

        /// <summary>
        /// When enabled, hides every card and then shows one: child 0 if content has a single
        /// child, otherwise child 2, so content must then hold at least three children. When
        /// disabled, reactivates every card, inactive ones included.
        /// </summary>
        public void SetSelectObjectOnly(bool isEnable)
        {
            if(isEnable)
            {
                foreach (Transform tf in pageScrollRect.content)
                {
                    tf.gameObject.GetComponentInChildren<GrammarWordPlace>(true).gameObject.SetActive(false);
                }
                if(pageScrollRect.content.childCount == 1)
                {
                    pageScrollRect.content.GetChild(0).GetComponentInChildren<GrammarWordPlace>(true).gameObject.SetActive(true);
                }
                else
                {
                    pageScrollRect.content.GetChild(2).GetComponentInChildren<GrammarWordPlace>(true).gameObject.SetActive(true);
                }
            }
            else
            {
                foreach (Transform tf in pageScrollRect.content)
                {
                    tf.GetComponentInChildren<GrammarWordPlace>(true).gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Returns Vector3.zero when no drag copy exists.
        /// </summary>
        public Vector3 GetDragObjPosition()
        {
            if(dragObj == null) return Vector3.zero;
            return dragObj.transform.position;
        }

        //触れなくする
        public void SiblingLock()
        {
            // Records the current sibling index, narrows the scroll rect to its selected page,
            // hides the arrows and sets the lock, after which pointer input is ignored.
            lockSiblingIndex = transform.GetSiblingIndex();
            if (pageScrollRect == null)
            {
                pageScrollRect = GetComponent<GrammarPageScrollRect>();
            }
            pageScrollRect.SetSelectObjectOnly();
            SetButtonDisable();
            isLock = true;
        }

        /// <summary>
        /// Moves this pager back to the index recorded by SiblingLock; does nothing if it was never
        /// locked.
        /// </summary>
        public void SetLockSiblingIndex()
        {
            if (isLock)
            {
                transform.SetSiblingIndex(lockSiblingIndex);
            }
        }

        public void SetIcon(GrammarWordPlace.Icon icon)
        {
            GetSelectObject().GetComponentInChildren<GrammarWordPlace>().SetIcon(icon);
        }

        /// <summary>
        /// Only waits 0.5 seconds, then finishes.
        /// </summary>
        public IEnumerator PlayPlateInAnim(UnityAction endAct)
        {
            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// Ends at once when index is past the last page; otherwise waits for that card's enter
        /// animation.
        /// </summary>
        public IEnumerator PlayIndexPlateEnterAnim(int index)
        {
            if (pageScrollRect == null)
            {
                pageScrollRect = GetComponent<GrammarPageScrollRect>();
            }
            if(pageScrollRect.content.childCount <= index) yield break;
            var wordPlace = pageScrollRect.content.GetChild(index).GetComponentInChildren<GrammarWordPlace>();
            yield return wordPlace.PlayPlateEnterAnim();
        }

        public void SetPlate(GrammarWordPlace.Plate plateType)
        {
            GetSelectObject().GetComponentInChildren<GrammarWordPlace>().SetPlate(plateType);
        }

        public void ChangePlate(GrammarWordPlace.PlateState plateState, bool isAns = false)
        {
            GetSelectObject().GetComponentInChildren<GrammarWordPlace>().ChangePlate(plateState, isAns);
        }

        /// <summary>
        /// Waits a frame, then resets this pager's arrows and those of every sibling, this one
        /// included again through the list.
        /// </summary>
        private IEnumerator CoResetButton()
        {
            yield return null;

            uguiNextButton.Reset();
            uguiPrevButton.Reset();

            siblingWordPlaceRectList.ForEach(x =>
            {
                x.ResetButton();
            });
        }

        /// <summary>
        /// Eases position from its current value to toPos with EaseOutSine, and moveTime should be
        /// positive. Example: moveTime 0.3 with 0.1 s frames gives t = 0.1, 0.2, 0.3. Mathf.Min
        /// makes t equal moveTime exactly, so the equality test ends the loop on the frame that
        /// reaches toPos.
        /// </summary>
        public IEnumerator CoMove(Vector3 toPos, float moveTime)
        {
            var s = transform.position;
            var e = toPos;

            var t = 0f;
            while (true)
            {
                t += Time.deltaTime;
                t = Mathf.Min(t, moveTime);
                transform.position = Tween.Evaluate(Tween.EasingFunc.EaseOutSine, s, e, t / moveTime);
                if (t == moveTime)
                {
                    yield break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Not null only while a drag copy exists, which switches the Drag handler from the
        /// threshold test to moving the copy.
        /// </summary>
        private GameObject dragObj;

        void WordPlace_BeginDrag(PointerEventData eventData)
        {
            SetButtonDisable();
            var obj = Instantiate(wordPlacePrefab);

            // Raycasts are turned off on every graphic of the copy, so pointer enter, exit and
            // drop reach the cards underneath.
            var imageList = obj.GetComponentsInChildren<Graphic>();
            foreach (var image in imageList)
            {
                image.raycastTarget = false;
            }

            var objRectTf = obj.GetComponent<RectTransform>();
            objRectTf.SetParent(cloneParentObj.transform, false);

            var pos = pageScrollRect.transform.position;

            // Offset from the press point, mapped back through Main, to the current pointer;
            // subtracting it shifts the copy by how far the pointer has moved since the press.
            Vector3 distance = mainRectTransform.TransformPoint(beginPos) - (Vector3)eventData.position;

            pos -= distance;
            objRectTf.position = pos;
            // Disabled so the scroll rect holds still while the copy is dragged; WordPlace_EndDrag
            // enables it again.
            pageScrollRect.enabled = false;

            var baseWordPlace = GetSelectObject().GetComponentInChildren<GrammarWordPlace>();
            baseWordPlace.ChangePlate(GrammarWordPlace.PlateState.Disable);

            var cloneWordPlace = obj.GetComponentInChildren(typeof(GrammarWordPlace)) as GrammarWordPlace;
            if (cloneWordPlace == null)
            {
                Debug.Log("cloneWordPlace null");
            }
            if (baseWordPlace == null)
            {
                Debug.Log("wordPlace null");
            }
            // Copies answerBlock, icon and pictogram so the floating card matches the original,
            // which stays behind with the Disable plate.
            cloneWordPlace.answerBlock = baseWordPlace.answerBlock;
            cloneWordPlace.ChangePlate(GrammarWordPlace.PlateState.GrayOut);
            cloneWordPlace.SetIcon(baseWordPlace.CurrentIcon);
            cloneWordPlace.SetPictogram(baseWordPlace.CurrentImageID);
            cloneWordPlace.SetRaycastHit(false);

            cloneWordPlace.grayObj.SetActive(true);

            dragObj = obj;
        }

        /// <summary>
        /// Public so outside code can end a drag with isForced set.
        /// </summary>
        public void WordPlace_EndDrag(bool isForced = false)
        {
            // A locked pager keeps its current state and raises no EndDrag.
            if (isLock) return;
            pageScrollRect.enabled = true;
            pageScrollRect.content.gameObject.SetActive(true);

            var wordPlace = GetSelectObject().GetComponentInChildren<GrammarWordPlace>();
            wordPlace.ChangePlate(GrammarWordPlace.PlateState.Default);

            GameObject.Destroy(dragObj);
            dragObj = null;

            uguiNextButton.Reset();
            uguiPrevButton.Reset();

            // Same rule as SetButtonEnable: the arrows come back unless there is exactly one page.
            if(pageScrollRect.content.childCount != 1)
            {
                nextButton.View.enabled = true;
                prevButton.View.enabled = true;
            }

            EndDrag?.Invoke(this, isForced);
        }

        /// <summary>
        /// Ignored when content holds exactly one page; PrevPage and NextPage follow the same rule.
        /// </summary>
        public void SetPage(int idx)
        {
            if (pageScrollRect == null)
            {
                pageScrollRect = GetComponent<GrammarPageScrollRect>();
            }

            if(pageScrollRect.content.childCount != 1)
            {
                pageScrollRect.SetPage(idx);
            }
        }

        public void PrevPage()
        {
            if (pageScrollRect == null)
            {
                pageScrollRect = GetComponent<GrammarPageScrollRect>();
            }
            if (pageScrollRect.content.childCount != 1)
            {
                pageScrollRect.PrevPage();
            }
        }

        public void NextPage()
        {
            if (pageScrollRect == null)
            {
                pageScrollRect = GetComponent<GrammarPageScrollRect>();
            }
            if (pageScrollRect.content.childCount != 1)
            {
                pageScrollRect.NextPage();
            }
        }

        public void SetBottonActive(bool active)
        {
            buttonActive = active;
            nextButton.gameObject.SetActive(active);
            prevButton.gameObject.SetActive(active);
        }
    }
}
