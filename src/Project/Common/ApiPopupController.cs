/*
 * Shows the app's small, download and large OK popups through PopupManager and runs the caller's
 * OK action when the user dismisses them. The small and download popups keep the caller's action
 * in the shared setOkAction field. They pass ReleasePopup or ReleasePopupDownload as their close
 * callback, and that callback runs the action and then frees the popup. The login-before and large
 * popups keep the action in their own closures instead. Each show path first calls
 * FadeManager.ReleaseConnectObject.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Project.Common
{
    public class ApiPopupController : MonoBehaviour
    {
        private static ApiPopupController instance;
        public static ApiPopupController Instance
        {
            get
            {
                // Resolves the singleton lazily: a component already in the scene is reused, and a
                // new GameObject is made to hold one only when none is found.
                if (instance == null)
                {
                    instance = FindObjectOfType(typeof(ApiPopupController)) as ApiPopupController;
                    if (instance == null)
                    {
                        var obj = new GameObject("ApiPopupController");
                        instance = obj.AddComponent<ApiPopupController>();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// OKボタンポップアップの表示（演出あり）
        /// </summary>
        public void ShowOkPopup(string message, UnityAction okAction, bool isError = false)
        {
            FadeManager.ReleaseConnectObject();
            // Only one pending action is kept, so showing a second small or download popup before
            // the first is dismissed replaces the first popup's action.
            setOkAction = okAction;
            var type = isError ? PopupS_Controller.TitleType.Error : PopupS_Controller.TitleType.Hint;
            var infoLevel = isError ? PopupS_Controller.InfoLevel.Error : PopupS_Controller.InfoLevel.Normal;
            var popup = PopupManager.GetErrorPopup().GetComponent<PopupS_Controller>();
            // Turns each literal backslash-n pair into a real line break, so text stored as A\nB
            // with a written backslash shows as two lines.
            popup.OkPopup(type, infoLevel, message.Replace("\\n", "\n"), ReleasePopup, false);
        }
        
        /// <summary>
        /// OKボタンポップアップの表示（演出あり）
        /// </summary>
        public void ShowDownloadOkPopup(string message, UnityAction okAction, bool isError = false)
        {
            FadeManager.ReleaseConnectObject();
            setOkAction = okAction;
            // Both branches give Error, so the title type does not change with isError here;
            // only the info level does.
            var type = isError ? PopupS_Controller.TitleType.Error : PopupS_Controller.TitleType.Error;
            var infoLevel = isError ? PopupS_Controller.InfoLevel.Error : PopupS_Controller.InfoLevel.Normal;
            var popup = PopupManager.GetDownloadPopupSmall().GetComponent<PopupS_Controller>();
            popup.OkPopup(type, infoLevel, message.Replace("\\n", "\n"), ReleasePopupDownload, false);
        }

        /// <summary>
        /// OKボタンポップアップの表示（演出なし）
        /// </summary>
        public void ShowLoginBeforePopup(string message, UnityAction okAction)
        {
            FadeManager.ReleaseConnectObject();
            var popup = PopupManager.GetSolvitra_LoginBeforeOkPopup().GetComponent<Solvitra_PopupController>();
            // The OK handler runs the caller's action and then releases this popup itself;
            // setOkAction is not touched on this path.
            popup.DataRepair("アカウントの利用開始日前です", null, message, () =>
            {
                okAction();
                popup.Release();
            }, null, null, null);
        }
        
        /// <summary>
        /// OKボタンポップアップの表示（演出あり）
        /// </summary>
        public System.Collections.IEnumerator ShowOkBigPopup(string message)
        {
            bool retButton = false;
            ShowOkBigPopup(message, delegate ()
            {
                retButton = true;
            });
            // Checks once per frame until the OK callback sets retButton, so a coroutine yielding
            // on this resumes only after the user presses OK.
            do { yield return null; } while (retButton != true);
        }
        public void ShowOkBigPopup(string message, UnityAction okAction)
        {
            var popup = PopupManager.GetPopupLarge();
            FadeManager.ReleaseConnectObject();
			popup.GetComponent<PopupL_Controller>().ErrorPopup(message, delegate ()
            {
               okAction();
               bBigErrorPopupShowFlag = false;
               PopupManager.ReleasePopupL();
            });
            // Marks the large popup as showing; its OK handler clears the flag before releasing
            // it, and bigErrorPopupShowFlag exposes the value.
            bBigErrorPopupShowFlag = true;
        }

        public bool bigErrorPopupShowFlag
        {
            get { return bBigErrorPopupShowFlag; }
        }

        private bool bBigErrorPopupShowFlag = false;
        private UnityAction setOkAction;

        /// <summary>
        /// ポップアップのリリース
        /// </summary>
        public void ReleasePopup()
        {
            // Runs the action stored by the last ShowOkPopup or ShowDownloadOkPopup, if any,
            // before freeing the popup.
            setOkAction?.Invoke();
            PopupManager.ReleaseErrorPopup();
        }
        
        /// <summary>
        /// ポップアップのリリース
        /// </summary>
        public void ReleasePopupDownload()
        {
            setOkAction?.Invoke();
            PopupManager.ReleaseErrorDownloadPopup();
        }
    }
}
