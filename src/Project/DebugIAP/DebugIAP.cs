/*
 * In debug builds only, this component runs its setup when the scene starts. It tracks a request
 * status and a purchase status, and reruns the output step only when one of them changes.
 * StartRequest starts the Request coroutine only while the request status is non, so only one
 * request runs at a time. That coroutine moves the status to Send, then Response, then back to
 * non, spending one frame on each. Update compares both statuses with cached copies every frame
 * and calls SetOutout in any frame where either differs. SetInputTitle and SetButton add
 * fixed-size rows to a parent that is laid out by a layout group.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Project.Common;
using System.Collections;
using System.Collections.Generic;

namespace Project.DebugIAP
{
    public class DebugIAP : MonoBehaviour
    {
        public Canvas               isCanvas;
        private ScrollRect              isScrollrect;

        private ScrollRect              isOutPutScrollRect;
        /// <summary>
        /// StartRequest and Request share this status. Only the value non lets a new request start.
        /// </summary>
        private Status                  isStatus = Status.non;
        private IPAStatus               isIPAStatus = IPAStatus.non;

        private InputField              outInput; 
        private Text                    outText;

        enum Status
        {
            non,
            Send,
            Response,
        }

        enum IPAStatus
        {
            non,
            Initialize, //初期化成功
            InitializeError,    //初期化失敗
            BuyStart,   //購入開始
            BuyPending, //購入途中
            BuyPendingError, //購入途中にアプリを落としたとき
            Buy,    //購入終了

        }

        /// <summary>
        /// These are copies of the statuses as they were last handled. Update compares against them
        /// to detect a change. Both start at the enum default, which is the first member, non, so
        /// nothing is output until a status moves away from non.
        /// </summary>
        private Status                  isOutStatus;
        private IPAStatus               isOutIPAStatus;


        //--------------------------------------------------
        void Start()
        {
            if(Project.Common.PlayData.Instance.isDebugBuild == true)
            {
                SetDebug();
            }
        }
        //--------------------------------------------------
        void SetDebug()
        {
        }
        //--------------------------------------------------

        void StartRequest( int cnt )
        {
            // Calls made while Request is running are ignored, because the status is then Send or
            // Response.
            if(isStatus == Status.non)
            {
                StartCoroutine( Request(  cnt ) );
            }
        }
        /// <summary>
        /// The status advances one step per frame: Send, then Response after the first yield, then
        /// non after the second. Update therefore sees each value for one frame.
        /// </summary>
        private IEnumerator Request( int cnt )
        {
            isStatus = Status.Send;
            yield return null;
            isStatus = Status.Response;

            yield return null;
            isStatus = Status.non;

        }
        //--------------------------------------------------
        void ValidPurchas()
        {
        }

        /// <summary>
        /// Builds a 500x40 label row for a layout group. It returns the row rather than the Text,
        /// so callers can reach the text through the row's "title" child. When layoutMinHeight is
        /// true, the row cannot shrink below layoutMiniheightNum, which is 180 by default.
        /// </summary>
        RectTransform SetInputTitle( RectTransform inCanvas, string inText, bool layoutMinHeight = false, float layoutMiniheightNum = 180, bool bestfit = true)
        {
            var   label  = InterfaceUI.CreateUI( inCanvas, "text" );
            var   layout = label.gameObject.AddComponent<LayoutElement>();
            layout.preferredWidth = 500;
            layout.preferredHeight = 40 ;
            if(layoutMinHeight == true)
            {
                layout.minHeight = layoutMiniheightNum ;
            }
            Text  title           = InterfaceUI.CreateText( label, "title", inText );
            title.color           = Color.white;
            title.resizeTextForBestFit = true;
            float posX = -20;
            InterfaceRectTransform.SetType( title.rectTransform, InterfaceRectTransformType.Free, new Vector2( 0, 0 ), new Vector2( posX, 0 ) );
            // The caller's bestfit value replaces the best-fit setting that was turned on above.
            // With the default of true, best fit stays on.
            title.resizeTextForBestFit = bestfit;
            title.fontSize = 22;

            return label;
        }
        //--------------------------------------------------
        void SetButton( string inTitle, RectTransform inCanvas, UnityEngine.Events.UnityAction inAction )
        {
            var   label  = InterfaceUI.CreateUI( inCanvas, "Button" );
            var   layout = label.gameObject.AddComponent<LayoutElement>();
            layout.preferredWidth = 540;
            layout.preferredHeight = 40 ;
            // The button is 300x40 and sits centred in a 540-wide row. The layout group sizes the
            // row but not the button.
            var   item       = InterfaceButton.Make( "Button", InterfaceRectTransformType.MiddleCenter, new Vector2( 0, 0 ), new Vector2( 300, 40), inTitle );
            item.SetParent( label, false );
            item.gameObject.GetComponent<Button>().onClick.AddListener( inAction );
        }

        void Update()
        {
            // Both comparisons always run, so both cached copies are refreshed in the same frame.
            // If both statuses changed, SetOutout still runs only once.
            bool update = false;
            if(isOutStatus != isStatus)
            {
                isOutStatus = isStatus;
                update = true;
            }
            if(isOutIPAStatus != isIPAStatus)
            {
                isOutIPAStatus = isIPAStatus;
                update = true;
            }
            if(update == true)
            {
                SetOutout();
            }
        }
        void SetOutout()
        {
        }
    }
}
