/*
 * Shows one ball image whose parent RectTransform is moved between a rest spot and a preview spot,
 * or flown in from another pipe's ball. SetImageID picks one of two view sets by id and plays that
 * id's animation, and ChangeView switches between the same two sets without replaying it. Start
 * hides the ball and scales its parent to 0.8, then CoStart records the parent's rest positions
 * one frame later. Until that frame has passed, InitLocalPos, InitPos and the preview position are
 * all zero, so the move and snap methods should only run after it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Project.Common;
using ToolSystem.Gfx;
using ToolSystem.Math;

namespace Project.PhonicsGame
{
    public class AlphabetBallEff : PrefabObjectBase
    {
        /// <summary>
        /// Only the root view's enabled flag changes; the ball and select views keep their own
        /// state.
        /// </summary>
        public bool isVisible
        { 
            get
            {
                return root.View.enabled;
            }
            set
            {
                root.View.enabled=value;
            }
        }

        /// <summary>
        /// The root animations apply to the whole layout; the other four views each belong to one
        /// of the two looks chosen in SetImageID and ChangeView.
        /// </summary>
        [SerializeField] UguiInfoComponent root;
        [SerializeField] UguiInfoComponent phonicsBall;
        [SerializeField] UguiInfoComponent selectPhonics;
        [SerializeField] UguiInfoComponent normalBall;
        [SerializeField] UguiInfoComponent selectNormal;
        
        public Vector3 InitLocalPos
        {
            get
            {
                return initLocalPos;
            }
        }

        public Vector3 InitPos
        {
            get
            {
                return initPos;
            }
        }

        public int ImageID
        {
            get
            {
                return imageID;
            }
        }

        /// <summary>
        /// Both stay zero until CoStart runs, one frame after Start.
        /// </summary>
        Vector3 initLocalPos=Vector3.zero;
        Vector3 initPos=Vector3.zero;
        /// <summary>
        /// Sits 90 local units above the rest position, e.g. a rest position of (10,20,0) gives
        /// (10,110,0).
        /// </summary>
        Vector3 previewPos;

        RectTransform parentRect;

        /// <summary>
        /// Stays -1 until SetImageID is called.
        /// </summary>
        int imageID=-1;

        /// <summary>
        /// Holds the running MoveInBall tween so the snap methods can cancel it; it is null when no
        /// tween is running.
        /// </summary>
        Coroutine moveInBallCoroutine;

        public void SetImageID(int id)
        {
            imageID=id;

            // Ids above 25 use root animation "01" with the phonics views, and the rest use "00"
            // with the normal views. The id-specific animation name is the id padded to three
            // digits, e.g. 7 gives "007".
            if(imageID>25)
            {
                (root.View as AbsoluteLayout).StartAllAnimGoStop("01");
                (root.View as AbsoluteLayout).StartAllAnimGoStop(imageID.ToString("d3"));
                (phonicsBall.View as AbsoluteLayout).StartAnimGoStop("00");
                (selectPhonics.View as AbsoluteLayout).StartAnimGoStop("00");
            }
            else
            {
                (root.View as AbsoluteLayout).StartAllAnimGoStop("00");
                (root.View as AbsoluteLayout).StartAllAnimGoStop(imageID.ToString("d3"));
                (normalBall.View as AbsoluteLayout).StartAnimGoStop("00");
                (selectNormal.View as AbsoluteLayout).StartAnimGoStop("00");
            }
        }
        public void Start()
        {
            isVisible=false;

            parentRect=transform.parent as RectTransform;
            // The scale is set on the parent transform, so it also applies to anything else under
            // that parent.
            transform.parent.localScale=new Vector3(0.8f,0.8f,0.8f);
            StartCoroutine(CoStart());
        }

        IEnumerator CoStart()
        {
            yield return null;
            // Reads the parent's positions here, one frame after Start, rather than in Start
            // itself.
            initLocalPos=parentRect.localPosition;
            initPos=parentRect.position;

            previewPos=new Vector3(initLocalPos.x,initLocalPos.y+90,initLocalPos.z);
        }

        public void SetPreviewPos()
        {
            // The tween is stopped before the snap, because otherwise its next frame would
            // overwrite the position set below.
            if(moveInBallCoroutine!=null)
            {
                StopCoroutine(moveInBallCoroutine);
                moveInBallCoroutine=null;
            }
            parentRect.localPosition=previewPos;
        }

        public void SetInBallPos()
        {   
            if(moveInBallCoroutine!=null)
            {
                StopCoroutine(moveInBallCoroutine);
                moveInBallCoroutine=null;
            }
            parentRect.localPosition=initLocalPos;
        }
        
        public void SwapMoveBall(AlphabetPipeInfo swapPipe,UnityAction moveAct=null)
        {
            // The coroutine handle is not kept, so SetPreviewPos and SetInBallPos cannot stop this
            // move.
            StartCoroutine(CoSwapMoveBall(swapPipe,moveAct));
        }

        IEnumerator CoSwapMoveBall(AlphabetPipeInfo swapPipe,UnityAction moveAct=null)
        {
            
            var rect=transform.parent as RectTransform;
            // The world rest position of the other ball is converted into this rect's parent
            // space, so the tween runs in local coordinates toward InitLocalPos.
            rect.position=swapPipe.inBallEff.InitPos;
            var fromPos=rect.parent.InverseTransformPoint(swapPipe.inBallEff.InitPos);
            var endPos=InitLocalPos;
            const float swapTime=0.3f;
            const float swapFreq=150.0f;
            var time=0.0f;
            while(true)
            {
                time+=Time.deltaTime;
                // Clamping time lets the equality test below succeed, so the last frame lands
                // exactly on the end point.
                time=Mathf.Min(time,swapTime);
                rect.localPosition=Tween.Evaluate(Tween.EasingFunc.EaseOutQuad,fromPos,endPos,time/swapTime);
                // deg eases from 0 to 180, and its sine lifts the path by up to 150 units at deg
                // 90. At both ends the lift is 0, so the ball leaves and lands on the straight
                // path.
                var deg=Tween.Evaluate(Tween.EasingFunc.EaseOutQuad,0.0f,180.0f,time/swapTime);
                var swapPos=swapFreq*Mathf.Sin(deg*Mathf.Deg2Rad);
                rect.localPosition=new Vector3(rect.localPosition.x,rect.localPosition.y+swapPos,rect.localPosition.z);
                if(time==swapTime)
                {
                    if(moveAct!=null)
                    moveAct();
                    break;
                }
                yield return null;
            }
        }

        public void MoveInBall(UnityAction moveAct)
        {
            // Stores the handle so that a snap call can cancel this tween partway through.
            moveInBallCoroutine=StartCoroutine(CoMoveInBall(moveAct));
        }

        IEnumerator CoMoveInBall(UnityAction moveAct)
        {
           var fromPos=previewPos;
            const float swapTime=0.15f;
            var time=0.0f;
            var endPos=initLocalPos;
            while(true)
            {
                time+=Time.deltaTime;
                time=Mathf.Min(time,swapTime);
                parentRect.localPosition=Tween.Evaluate(Tween.EasingFunc.EaseOutQuad,fromPos,endPos,time/swapTime);
                if(time==swapTime)
                {
                    // The handle is cleared before the callback, so a MoveInBall started inside
                    // moveAct keeps its own handle.
                    moveInBallCoroutine=null;
                    if(moveAct!=null)
                    moveAct();
                    break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Uses the same "00"/"01" choice as SetImageID, but does not replay the id-specific
        /// animation.
        /// </summary>
        public void ChangeView(bool isNormal)
        {
            if(isNormal)
            {
                (root.View as AbsoluteLayout).StartAllAnimGoStop("00");
                (normalBall.View as AbsoluteLayout).StartAnimGoStop("00");
                (selectNormal.View as AbsoluteLayout).StartAnimGoStop("00");
            }
            else
            {
                (root.View as AbsoluteLayout).StartAllAnimGoStop("01");
                (phonicsBall.View as AbsoluteLayout).StartAnimGoStop("00");
                (selectPhonics.View as AbsoluteLayout).StartAnimGoStop("00");
            }
        }
    }
}
