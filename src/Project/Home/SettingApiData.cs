/*
 * Wraps the settings calls on the shared WebApiManager as coroutines that a caller yields on and
 * then reads the result from fields on this component. Each method clears isSuccess, waits for the
 * manager's call to report through its response and error callbacks, and sets isSuccess only when
 * a response arrived with code 0. SettingLoad also keeps the returned SettingInfo and copies its
 * push-notification flag into PlayData. All methods write the same isSuccess field, so read it
 * after one coroutine finishes and before starting the next.
 */
using BestHTTP;
using System.Collections;
using UnityEngine;

using Project.Common;

namespace Project.Home
{
    /// <summary>
    /// MonoBehaviour holder whose public fields carry the outcome of the last settings request to
    /// the coroutine's caller.
    /// </summary>
    public class SettingApiData : MonoBehaviour
    {
        /// <summary>
        /// Outcome of the most recent call; false while a request is pending and after any response
        /// with a non-zero code or no response.
        /// </summary>
        public bool isSuccess = false;
        /// <summary>
        /// Starts as an empty SettingInfo and is replaced only by a successful SettingLoad, so it
        /// keeps the previous value when a load fails.
        /// </summary>
        public SettingInfo isSettingInfo = new SettingInfo();

        //----- Function -----
        public IEnumerator SettingLoad()
        {
            // The callbacks fill these locals; they stay null when the manager reports through the
            // other callback.
            Common.WebApiManager.SettingLoadResponse _webApiResponse = null;
            Common.WebApiManager.ApiConnection _apiConnection = null;
            WebApiManager.Error _webApiError = null;

            // Cleared before the request so a stale true from an earlier call cannot survive a
            // failed one.
            isSuccess = false;
            // Yielding the manager's enumerator suspends this coroutine until the request
            // completes and one of the callbacks has run.
            yield return Common.WebApiManager.Instance.SettingLoad((_callResponse, _apiRet) => { _webApiResponse = _callResponse; _apiConnection = _apiRet; }, _errorData => { _webApiError = _errorData; });

            // A null response means only the error callback ran, or neither did, and isSuccess
            // stays false.
            if (_webApiResponse != null)
            {
                // Only responseCode 0 counts as success; for example, code 1 leaves isSuccess
                // false and the stored settings untouched.
                isSuccess = _webApiResponse.responseCode == 0;
                if (isSuccess)
                {
                    //設定情報取得
                    isSettingInfo = _webApiResponse.settingInfo;
                    //プッシュ通知設定をセット
                    PlayData.Instance.isPushNotification = isSettingInfo.isPushNotification;
                }
            }
        }
        /// <summary>
        /// Sends the flag value to the manager's SettingDict call; only isSuccess reports the
        /// result.
        /// </summary>
        public IEnumerator SettingDict(int flg)
        {
            Common.WebApiManager.SettingDictResponse _webApiResponse = null;
            Common.WebApiManager.ApiConnection _apiConnection = null;
            WebApiManager.Error _webApiError = null;

            isSuccess = false;
            yield return Common.WebApiManager.Instance.SettingDict(flg, (_callResponse, _apiRet) => { _webApiResponse = _callResponse; _apiConnection = _apiRet; }, _errorData => { _webApiError = _errorData; });

            if (_webApiResponse != null)
            {
                isSuccess = _webApiResponse.responseCode == 0;
            }
        }
        /// <summary>
        /// Same pattern as SettingDict for the push setting; PlayData.isPushNotification is updated
        /// only by SettingLoad, not here.
        /// </summary>
        public IEnumerator SettingPush(int flg)
        {
            Common.WebApiManager.SettingPushResponse _webApiResponse = null;
            Common.WebApiManager.ApiConnection _apiConnection = null;
            WebApiManager.Error _webApiError = null;

            isSuccess = false;
            yield return Common.WebApiManager.Instance.SettingPush(flg, (_callResponse, _apiRet) => { _webApiResponse = _callResponse; _apiConnection = _apiRet; }, _errorData => { _webApiError = _errorData; });

            if (_webApiResponse != null)
            {
                isSuccess = _webApiResponse.responseCode == 0;
            }
        }
        /// <summary>
        /// Same pattern, forwarding the flag to SettingUpdateMicUpdate.
        /// </summary>
        public IEnumerator SettingUpdateMicUpdate(int flg)
        {
            Common.WebApiManager.SettingUpdateMicUpdateResponse _webApiResponse = null;
            Common.WebApiManager.ApiConnection _apiConnection = null;
            WebApiManager.Error _webApiError = null;

            isSuccess = false;
            yield return Common.WebApiManager.Instance.SettingUpdateMicUpdate(flg, (_callResponse, _apiRet) => { _webApiResponse = _callResponse; _apiConnection = _apiRet; }, _errorData => { _webApiError = _errorData; });

            if (_webApiResponse != null)
            {
                isSuccess = _webApiResponse.responseCode == 0;
            }
        }
        /// <summary>
        /// Same pattern, forwarding the flag to SettingMic.
        /// </summary>
        public IEnumerator SettingMic(int flg)
        {
            Common.WebApiManager.SettingMicResponse _webApiResponse = null;
            Common.WebApiManager.ApiConnection _apiConnection = null;
            WebApiManager.Error _webApiError = null;

            isSuccess = false;
            yield return Common.WebApiManager.Instance.SettingMic(flg, (_callResponse, _apiRet) => { _webApiResponse = _callResponse; _apiConnection = _apiRet; }, _errorData => { _webApiError = _errorData; });

            if (_webApiResponse != null)
            {
                isSuccess = _webApiResponse.responseCode == 0;
            }
        }
        /// <summary>
        /// Same pattern, forwarding the flag to SettingVoice.
        /// </summary>
        public IEnumerator SettingVoice(int flg)
        {
            Common.WebApiManager.SettingVoiceResponse _webApiResponse = null;
            Common.WebApiManager.ApiConnection _apiConnection = null;
            WebApiManager.Error _webApiError = null;

            isSuccess = false;
            yield return Common.WebApiManager.Instance.SettingVoice(flg, (_callResponse, _apiRet) => { _webApiResponse = _callResponse; _apiConnection = _apiRet; }, _errorData => { _webApiError = _errorData; });

            if (_webApiResponse != null)
            {
                isSuccess = _webApiResponse.responseCode == 0;
            }
        }
        /// <summary>
        /// Same pattern; the public name differs from the manager call it wraps,
        /// SettingUpdateWhisper.
        /// </summary>
        public IEnumerator SettingWhisper(int flg)
        {
            Common.WebApiManager.SettingUpdateWhisperResponse _webApiResponse = null;
            Common.WebApiManager.ApiConnection _apiConnection = null;
            WebApiManager.Error _webApiError = null;

            isSuccess = false;
            yield return Common.WebApiManager.Instance.SettingUpdateWhisper(flg, (_callResponse, _apiRet) => { _webApiResponse = _callResponse; _apiConnection = _apiRet; }, _errorData => { _webApiError = _errorData; });

            if (_webApiResponse != null)
            {
                isSuccess = _webApiResponse.responseCode == 0;
            }
        }

    }
}
