/*
 * Holds Japanese alert texts for microphone and storage access, which have {0} and {1}
 * placeholders, and three coroutines for storage-and-microphone, camera and storage-read checks
 * that each take an error callback. The two storage coroutines wait one frame before finishing,
 * and the camera one ends at once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

namespace Project.Common
{
    public class RuntimePermissionController : MonoBehaviour
    {
        private const string MIC_PERMISSION_ALERT = "このアプリは{0}マイク\nへのアクセス許可が必須です。{1}";
        private const string STORAGE_PERMISSION_ALERT = "写真を選択するには{0}ストレージ\nへのアクセス許可が必須です。{1}";
        private const string STORAGE_MIC_PERMISSION_ALERT = "ストレージ及び";
        private const string MOVE_SETTING_SCREEN_ALERT = "\n設定画面を表示しますか？";

        /// <summary>
        /// アプリがバックグラウンドへ移行する際、及び復帰する際に呼び出される。
        /// </summary>
        /// <param name="pauseStatus">アプリがバックグラウンドへ移行する時にはtrue、アプリがバックグラウンドから復帰した時にはfalse</param>
		void OnApplicationPause(bool pauseStatus)
        {
        }
    
        public IEnumerator CheckPermissionStorageMic(UnityAction inActionError)
        {
            yield return null;
        }   
    
        public IEnumerator CheckPermissionCamera(UnityAction inActionError)
        {
            yield break;
        }    

        public IEnumerator CheckPermissionReadStorage(UnityAction inActionError)
        {
            yield return null;
        }
    }  

}
