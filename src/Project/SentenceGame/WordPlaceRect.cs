/*
 * Runs one paged strip of WordPlace items on a PageScrollRect, with prev/next arrows, from which
 * the player drags the current page's word out as a floating copy. Awake creates the arrow
 * buttons. Start adds EventTrigger entries to the scroll content that turn pointer down, drag, end
 * drag, enter, exit and drop into the public UnityAction fields for whoever coordinates the
 * strips. A dummy strip only shows one disabled placeholder plate and wires no input. SiblingLock
 * freezes a strip: after it, pointer down, drag, drop and WordPlace_EndDrag all return early.
 * Several public methods fetch the PageScrollRect themselves, because they can be called before
 * Start has run.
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
    public class WordPlaceRect : MonoBehaviour
    {
        /// <summary>
        /// The CanvasGroup is created on demand here as well, because this setter may run before
        /// Start.
        /// </summary>
        public bool IsVisible
        {
            set
            {
                if(canvasGroup==null) canvasGroup=gameObject.AddComponent<CanvasGroup>();
                canvasGroup.alpha=value?1.0f:0.0f;
            }
        }

         public bool IsTextVisible
        {
       
            set
            {
                // Each content child must hold a WordPlace, because the result of
                // GetComponentInChildren is used without a null check.
                foreach (Transform c in pageScrollRect.content.transform)
                {
                    c.GetComponentInChildren<WordPlace>().SetTextVisible(value);
                }
            }
        }

        public bool IsPictgramVisible
        {
            set
            {
                foreach (Transform c in pageScrollRect.content.transform)
                {
                    c.GetComponentInChildren<WordPlace>().SetPictgramVisible(value);
                }
            }
        }

        /// <summary>
        /// Only SiblingLock sets this, and nothing shown clears it.
        /// </summary>
        public bool IsLock
        {
            get
            {
                return isLock;
            }
        }

        public int LockSiblingIndex
        {
            get
            {
                return lockSiblingIndex;
            }
        }

        /// <summary>
        /// PointerDrag receives the pointer's screen position on every drag frame while a copy
        /// exists. EndDrag's bool is the isForced value passed to WordPlace_EndDrag.
        /// </summary>
        public UnityAction<Vector3> PointerDrag;
        public UnityAction<WordPlaceRect> BeginDrag;
        public UnityAction<WordPlaceRect> PointerEnter;
        public UnityAction<WordPlaceRect> PointerExit;
        public UnityAction<WordPlaceRect, PointerEventData> Drop;
        public UnityAction<WordPlaceRect, bool> EndDrag;
        /// <summary>
        /// Used both for the dummy placeholder and for the floating drag copy.
        /// </summary>
        [SerializeField] GameObject wordPlacePrefab;
        [SerializeField] GameObject arrowPrefab;
        [HideInInspector]
        public SentenceGameButtonController controller;
        UguiInfoComponent nextButton;
        LayoutUGUIButton uguiNextButton;
        UguiInfoComponent prevButton;
        LayoutUGUIButton uguiPrevButton;
        CanvasGroup canvasGroup;
        [HideInInspector]
        public bool isDummy;
        bool isLock;
        int lockSiblingIndex;
        /// <summary>
        /// Filled from every WordPlaceRect under the same parent, this one included. CoResetButton
        /// uses it to reset the arrows on all of them.
        /// </summary>
        List<WordPlaceRect> siblingWordPlaceRectList=new List<WordPlaceRect>();
        /// <summary>
        /// Holds the press point in the local space of the Main RectTransform, not in screen
        /// pixels.
        /// </summary>
        Vector3 beginPos=Vector2.zero;
        
        void Awake()
        {
            var arrow=Instantiate(arrowPrefab);
            arrow.SetParent(gameObject,false);
            // Find returns null when the arrow prefab has no child with this exact name, and then
            // GetComponent throws.
            nextButton=arrow.transform.Find("bt_next_page (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
            prevButton=arrow.transform.Find("bt_prev_page (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
        }


        PageScrollRect pageScrollRect;

        GameObject cloneParentObj;

        RectTransform mainRectTransform;

        /// <summary>
        /// Not null exactly while a drag copy exists; the drag handler uses this to tell a running
        /// drag from one not yet begun.
        /// </summary>
        GameObject dragObj;

        void Start()
        {
            pageScrollRect=GetComponent<PageScrollRect>();
            if(canvasGroup==null) canvasGroup=gameObject.AddComponent<CanvasGroup>();

            uguiNextButton=nextButton.GetComponent<LayoutUGUIButton>();
            uguiPrevButton=prevButton.GetComponent<LayoutUGUIButton>();
            // The arrows start fully transparent and become visible in CoStart one frame later.
            nextButton.gameObject.AddComponent<CanvasGroup>().alpha=0.0f;
            prevButton.gameObject.AddComponent<CanvasGroup>().alpha=0.0f;
            (nextButton.transform.parent.transform as RectTransform).anchoredPosition=new Vector2(-247.22f,6.5f);

            // The dummy returns before any event wiring, so it never reacts to input, and its
            // sibling list and mainRectTransform stay unset.
            if(isDummy)
            {
                canvasGroup.alpha=0.0f;
                SetButtonDisable();
                var obj=Instantiate(wordPlacePrefab).GetComponentInChildren<WordPlace>();
                obj.transform.parent.SetParent(pageScrollRect.content,false);
                obj.SetTextVisible(false);
                obj.SetIconView(false);
                obj.SetPlate(WordPlace.Plate.Disable);
                obj.SetPictogram("plain");
                // Resets the content's horizontal offset to 0 and keeps its vertical offset.
                pageScrollRect.content.anchoredPosition=new Vector2(0,pageScrollRect.content.anchoredPosition.y);
                StartCoroutine(CoStart());
                return;
            }

            siblingWordPlaceRectList.AddRange(transform.parent.GetComponentsInChildren<WordPlaceRect>());

            // The lookup is by scene path, so the Main object must exist under uGuiCanvas when
            // Start runs.
            mainRectTransform=GameObject.Find("uGuiCanvas/Main").transform as RectTransform;

            //PointerDown
            {
                var entry=new EventTrigger.Entry();
                entry.eventID=EventTriggerType.PointerDown;
                entry.callback.AddListener(
                    (_x)=>{
                        if(isLock)
                        return;

                        var eventData=_x as PointerEventData;
                        beginPos=mainRectTransform.InverseTransformPoint(eventData.position);
                    }
                );

                // The content must already carry an EventTrigger, because GetComponent does not
                // add one.
                var eventTrigger=pageScrollRect.content.GetComponent<EventTrigger>();
                eventTrigger.triggers.Add(entry);
            }
            //ドラッグ
            {
                var entry=new EventTrigger.Entry();
                entry.eventID=EventTriggerType.Drag;
                entry.callback.AddListener(
                    (_x)=>{
                        // The guards run in this order: no controller or a state other than Main,
                        // then locked, then a page scroll in progress; any of these ignores the
                        // event.
                        if(controller==null||controller.State!=SentenceGameButtonController.SentenceGameStateBase.GameState.Main)
                        return;

                        if(isLock)
                        return;

                        if(pageScrollRect.IsDrag)
                        return;

                        var eventData=_x as PointerEventData;

                        // Once a copy exists it follows the pointer by adding the frame's delta to
                        // its position.
                        if(dragObj!=null)
                        {
                            var pos=(Vector2)dragObj.transform.position;
                            dragObj.transform.position=eventData.delta+pos;
                            if(PointerDrag!=null) PointerDrag(eventData.position);
                        }
                        else
                        {
                            // dist is the press point minus the current point. Drags that are
                            // mostly horizontal are left to page scrolling, e.g. (20,3) returns
                            // here, while (3,20) has a magnitude above 5 and can start a drag.
                            var dist=(Vector2)(beginPos-mainRectTransform.InverseTransformPoint(eventData.position));
                            if(Mathf.Abs(dist.x)>Mathf.Abs(dist.y))
                            return;

                            if(eventData.pointerCurrentRaycast.gameObject!=null)
                            {
                                // The drag only begins when the pressed object's parent is the
                                // current page's WordPlace, so pressing on another page's word
                                // does nothing.
                                var clickedWordObj=eventData.pointerPressRaycast.gameObject.transform.parent.gameObject;
                                if(GetSelectObject().GetComponentInChildren<WordPlace>().gameObject==clickedWordObj&&dist.magnitude>5.0f)
                                {
                                    if(BeginDrag!=null) BeginDrag(this);
                                    WordPlace_BeginDrag(eventData);
                                }
                            }
                        }
                    }
                );

                var eventTrigger=pageScrollRect.content.GetComponent<EventTrigger>();
                eventTrigger.triggers.Add(entry);
            }
            //EndDrag
            {
                var entry=new EventTrigger.Entry();
                entry.eventID=EventTriggerType.EndDrag;
                entry.callback.AddListener(
                    (x)=>{
                        // Every end-drag event on the content goes through here with isForced
                        // false, whether or not a copy was made.
                        WordPlace_EndDrag(false);
                    }
                );

                var eventTrigger=pageScrollRect.content.GetComponent<EventTrigger>();
                eventTrigger.triggers.Add(entry);
            }
            //PointerEnter
            {
                var entry=new EventTrigger.Entry();
                entry.eventID=EventTriggerType.PointerEnter;
                entry.callback.AddListener(
                    (x)=>{
                        if(PointerEnter!=null) PointerEnter(this);
                    }
                );

                var eventTrigger=pageScrollRect.content.GetComponent<EventTrigger>();
                eventTrigger.triggers.Add(entry);
            }
            //PointerExit
            {
                var entry=new EventTrigger.Entry();
                entry.eventID=EventTriggerType.PointerExit;
                entry.callback.AddListener(
                    (x)=>{
                        if(PointerExit!=null) PointerExit(this);
                    }
                );

                var eventTrigger=pageScrollRect.content.GetComponent<EventTrigger>();
                eventTrigger.triggers.Add(entry);
            }
            //Drop
            {
                var entry=new EventTrigger.Entry();
                entry.eventID=EventTriggerType.Drop;
                entry.callback.AddListener(
                    (x)=>{
                        if(isLock)
                        return;

                        if(Drop!=null) Drop(this,x as PointerEventData);
                    }
                );

                var eventTrigger=pageScrollRect.content.GetComponent<EventTrigger>();
                eventTrigger.triggers.Add(entry);
            }

            // A strip with a single page never shows its arrows.
            if(pageScrollRect.content.childCount==1) SetButtonDisable();

            uguiNextButton.onClick.AddListener(()=>{
                pageScrollRect.NextPage();
                // The arrows of every strip in the sibling list are reset one frame after the page
                // turn.
                StartCoroutine(CoResetButton());
            });
            uguiPrevButton.onClick.AddListener(()=>{
                pageScrollRect.PrevPage();
                StartCoroutine(CoResetButton());
            });
     

            StartCoroutine(CoStart());
        }

        IEnumerator CoStart()
        {
            yield return null;
            // Run one frame after Start. This reveals the arrows hidden in Start and, for a dummy,
            // the whole strip.
            nextButton.gameObject.GetComponent<CanvasGroup>().alpha=1.0f;
            prevButton.gameObject.GetComponent<CanvasGroup>().alpha=1.0f;
            if(isDummy) canvasGroup.alpha=1.0f;
        }

        void Update()
        {
            
        }
        
        public void SetCloneParentObj(GameObject parentObj)
        {
            cloneParentObj=parentObj;
        }

        public void SetButtonEnable()
        {
            if(pageScrollRect==null) pageScrollRect=GetComponent<PageScrollRect>();

            // A single-page strip keeps its arrows hidden.
            if(pageScrollRect.content.childCount!=1)
            {
                nextButton.View.enabled=true;
                prevButton.View.enabled=true;
            }
        }

        public void SetButtonDisable()
        {
            nextButton.View.enabled=false;
            prevButton.View.enabled=false;
        }

        public void ResetButton()
        {
            uguiNextButton.Reset();
            uguiPrevButton.Reset();
        }

        public void ResetPlate()
        {
            // GetComponentsInChildren skips inactive objects here, so words hidden by
            // SetSelectObjectOnly keep their plate.
            var list=new List<WordPlace>(pageScrollRect.content.GetComponentsInChildren<WordPlace>());
            list.ForEach(x=>x.SetPlate(WordPlace.Plate.Normal));
        }

        public GameObject GetSelectObject()
        {
            if(pageScrollRect==null) pageScrollRect=GetComponent<PageScrollRect>();

            // Returns whichever page the PageScrollRect reports as current.
            return pageScrollRect.CurrentPageObject;
        }

        public void SetSelectObjectOnly(bool isEnable)
        {
            if(isEnable)
            {
                // Every word is hidden first, then one is shown again: child 0 when there is one
                // page, otherwise child 2. GetChild(2) needs at least three children.
                foreach (Transform c in pageScrollRect.content)
                {
                    c.gameObject.GetComponentInChildren<WordPlace>(true).gameObject.SetActive(false);
                }
                if(pageScrollRect.content.childCount==1)
                {
                    pageScrollRect.content.GetChild(0).GetComponentInChildren<WordPlace>(true).gameObject.SetActive(true);
                }
                else
                {
                    pageScrollRect.content.GetChild(2).GetComponentInChildren<WordPlace>(true).gameObject.SetActive(true);
                }
            }
            else
            {
                foreach (Transform c in pageScrollRect.content)
                {
                    c.GetComponentInChildren<WordPlace>(true).gameObject.SetActive(true);
                }
            }
        }

        public Vector3 GetDragObjPosition()
        {
            // Returns zero when no drag copy exists.
            if(dragObj==null) return Vector3.zero;
            return dragObj.transform.position;
        }

        public void SiblingLock()
        {
            // The index is taken before the lock so that SetLockSiblingIndex can later restore it.
            lockSiblingIndex=transform.GetSiblingIndex();
            if(pageScrollRect==null) pageScrollRect=GetComponent<PageScrollRect>();
            pageScrollRect.SetSelectObjectOnly();
            SetButtonDisable();
            isLock=true;
        }

        public void SetLockSiblingIndex()
        {
            // Does nothing unless SiblingLock has run.
            if(isLock) transform.SetSiblingIndex(lockSiblingIndex);
        }

        public void SetIcon(WordPlace.Icon icon)
        {
            GetSelectObject().GetComponentInChildren<WordPlace>().SetIcon(icon);
        }

        public IEnumerator PlayPlateInAnim(UnityAction endAct)
        {
            var wordplace=GetSelectObject().GetComponentInChildren<WordPlace>();
            // Waits for the WordPlace animation to finish before this coroutine ends.
            yield return wordplace.PlayPlateInAnim(endAct);
        }

        public IEnumerator PlayIndexPlateEnterAnim(int index)
        {
            if(pageScrollRect==null) pageScrollRect=GetComponent<PageScrollRect>();
            // An index past the last page ends the coroutine without animating.
            if(pageScrollRect.content.childCount<=index)
            yield break;

            var wordplace=pageScrollRect.content.GetChild(index).GetComponentInChildren<WordPlace>();
            yield return wordplace.PlayPlateEnterAnim();
        }

        public void SetPlate(WordPlace.Plate plateType)
        {
            GetSelectObject().GetComponentInChildren<WordPlace>().SetPlate(plateType);
        }

        IEnumerator CoResetButton()
        {
            yield return null;
            uguiNextButton.Reset();
            uguiPrevButton.Reset();
            siblingWordPlaceRectList.ForEach(x=>x.ResetButton());
        }

        public IEnumerator CoMove(Vector3 toPos,float moveTime)
        {
            var fromPos=transform.position;
            var endPos=toPos;
            var time=0.0f;
            while(true)
            {
                time+=Time.deltaTime;
                time=Mathf.Min(time,moveTime);
                // moveTime should be positive, because progress is time/moveTime. The same
                // clamp-and-compare pattern ends the loop on the frame the end position is
                // reached.
                transform.position=Tween.Evaluate(Tween.EasingFunc.EaseOutCubic,fromPos,endPos,time/moveTime);
                
                if(time==moveTime)
                {
                    break;
                }
                yield return null;
            }
        }

        void WordPlace_BeginDrag(PointerEventData eventData)
        {
            SetButtonDisable();
            var dragObj_=Instantiate(wordPlacePrefab);
            // The copy is drawn at 80% opacity.
            dragObj_.AddComponent<CanvasGroup>().alpha=0.8f;
            //ドラッグ中のオブジェクトはレイキャストを受け取らない
            var graphics=dragObj_.GetComponentsInChildren<Graphic>();
            foreach(var g in graphics)
            {
                g.raycastTarget=false;
            }

            // cloneParentObj must be set through SetCloneParentObj before any drag begins.
            var rect=dragObj_.GetComponent<RectTransform>();
            rect.SetParent(cloneParentObj.transform,false);            
            var pos=pageScrollRect.transform.position;
            // The copy is offset from the scroller by how far the pointer moved since the press.
            // For example, with the scroller at (400,300), a press at (410,310) and the pointer
            // now at (410,330), texPos is (0,-20) and the copy lands at (400,320).
            var texPos=mainRectTransform.TransformPoint(beginPos)-(Vector3)eventData.position;
            pos-=texPos;
            rect.position=pos;

            // Scrolling stays off until WordPlace_EndDrag, so the strip cannot change page while
            // the copy is dragged.
            pageScrollRect.enabled=false;
          
            var wordplace=GetSelectObject().GetComponentInChildren<WordPlace>();
            wordplace.SetPlate(WordPlace.Plate.Preview);

            var wordPlaceDrag=dragObj_.GetComponentInChildren<WordPlace>();
            // The copy takes the answer block, icon and pictogram of the current word, and the
            // original shows its Preview plate meanwhile.
            wordPlaceDrag.answerBlock=wordplace.answerBlock;
            wordPlaceDrag.SetPlate(WordPlace.Plate.Drag);
            wordPlaceDrag.SetIcon(wordplace.CurrentIcon);
            wordPlaceDrag.SetPictogram(wordplace.CurrentImageID);
            wordPlaceDrag.SetRaycastHit(false);
     
            dragObj=dragObj_;
        }

        public void WordPlace_EndDrag(bool isForced=false)
        {
            // While locked this returns at once, so scrolling, the plate and the copy are left as
            // they are.
            if(isLock)
            return;

            pageScrollRect.enabled=true;
            pageScrollRect.content.gameObject.SetActive(true);
            GetSelectObject().GetComponentInChildren<WordPlace>().SetPlate(WordPlace.Plate.Normal);
            // The copy is destroyed and dragObj cleared, so the next drag creates a new copy.
            Destroy(dragObj);
            dragObj=null;

            uguiNextButton.Reset();
            uguiPrevButton.Reset();
            if(pageScrollRect.content.childCount!=1)
            {
                nextButton.View.enabled=true;
                prevButton.View.enabled=true;
            }

            // isForced is passed to listeners unchanged.
            if(EndDrag!=null) EndDrag(this,isForced);
        }

        public void SetPage(int idx)
        {
            if(pageScrollRect==null) pageScrollRect=GetComponent<PageScrollRect>();
            
            // Page changes are skipped when the strip has a single page; PrevPage and NextPage
            // below follow the same rule.
            if(pageScrollRect.content.childCount!=1)
            pageScrollRect.SetPage(idx);
        }

        public void PrevPage()
        {
            if(pageScrollRect==null) pageScrollRect=GetComponent<PageScrollRect>();
            
            if(pageScrollRect.content.childCount!=1)
            pageScrollRect.PrevPage();
        }

        public void NextPage()
        {
            if(pageScrollRect==null) pageScrollRect=GetComponent<PageScrollRect>();
            
            if(pageScrollRect.content.childCount!=1)
            pageScrollRect.NextPage();
        }
    }
}
