/*
 * Wraps the profile web API calls as coroutines that the caller yields on. Each call first resets
 * the shared isSuccess flag and passes callbacks that capture the response into locals. When the
 * request completes, isSuccess becomes true only if a response arrived with responseCode 0. All
 * four methods write isSuccess, so callers should read it after the coroutine ends and before
 * starting another call on the same component.
 */
using System.Collections;
using Project.Common;
using static Project.Common.WebApiManager;

namespace Project.Home
{
    public class ProfileApiData : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// APIが成功したかどうか
        /// </summary>
        public bool isSuccess = false;

        /// <summary>
        /// プロフィール情報
        /// </summary>
        public ProfileView profileView = new ProfileView();

        /// <summary>
        /// プロフィール取得
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetProfile()
        {
            ProfileViewResponse webApiManagerRespons = null;
            ApiConnection apiConnection = null;
            Error webApiManagerError = null;

            // Reset first, so a request that only reaches the error callback leaves isSuccess
            // false.
            isSuccess = false;
            
            yield return WebApiManager.Instance.ProfileView(
                (ProfileViewResponse res, ApiConnection apiRet) =>
                {
                    webApiManagerRespons = res;
                    apiConnection = apiRet;
                },
                (Error error) =>
                {
                    webApiManagerError = error;
                });

            if (webApiManagerRespons != null)
            {
                // The profile and the three currency values in PlayData are updated whenever a
                // response object arrives, whatever its responseCode.
                isSuccess = webApiManagerRespons.responseCode == 0;
                profileView = webApiManagerRespons.profileView;

                // 所持通貨を反映
                PlayData.Instance.isMaterial = webApiManagerRespons.profileView.currency.material;
                PlayData.Instance.isMoney = webApiManagerRespons.profileView.currency.gold;
                PlayData.Instance.isNice = webApiManagerRespons.profileView.currency.iinePoint;
            }
        }

        /// <summary>
        /// プレイヤー情報アイコン変更
        /// </summary>
        /// <returns></returns>
        public IEnumerator ChangeIcon()
        {
            ProfileChangeIconResponse webApiManagerRespons = null;
            ApiConnection apiConnection = null;
            Error webApiManagerError = null;

            isSuccess = false;

            // Sends the icon currently held in PlayData, so the caller has to set isUserIcon
            // before starting this coroutine.
            yield return WebApiManager.Instance.ProfileChangeIcon(
                PlayData.Instance.isUserIcon.uniqueId, PlayData.Instance.isUserIcon.itemId,
                (ProfileChangeIconResponse res, ApiConnection apiRet) =>
                {
                    webApiManagerRespons = res;
                    apiConnection = apiRet;
                },
                (Error error) =>
                {
                    webApiManagerError = error;
                });

            if (webApiManagerRespons != null)
            {
                isSuccess = webApiManagerRespons.responseCode == 0;
            }
        }

        /// <summary>
        /// パスワードの登録
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public IEnumerator RegistPassword(string password)
        {            
            ProfileRegPassResponse webApiManagerRespons = null;
            ApiConnection apiConnection = null;
            Error webApiManagerError = null;

            isSuccess = false;

            // The password is handed straight to the request with no checks in this method.
            yield return WebApiManager.Instance.ProfileRegPass(password,
                (ProfileRegPassResponse res, ApiConnection apiRet) =>
                {
                    webApiManagerRespons = res;
                    apiConnection = apiRet;
                },
                (Error error) =>
                {
                    webApiManagerError = error;
                });

            if (webApiManagerRespons != null)
            {
                isSuccess = webApiManagerRespons.responseCode == 0;
            }
        }

        /// <summary>
        /// プレイヤー情報名前変更
        /// </summary>
        /// <returns></returns>
        public IEnumerator ChangeName(string name)
        {
            ProfileChangeNameResponse webApiManagerRespons = null;
            ApiConnection apiConnection = null;
            Error webApiManagerError = null;

            isSuccess = false;

            // The name is sent as given, and this method changes no local player data, even on
            // success.
            yield return WebApiManager.Instance.ProfileChangeName(name,
                (ProfileChangeNameResponse res, ApiConnection apiRet) =>
                {
                    webApiManagerRespons = res;
                    apiConnection = apiRet;
                },
                (Error error) =>
                {
                    webApiManagerError = error;
                });


            if (webApiManagerRespons != null)
            {
                isSuccess = webApiManagerRespons.responseCode == 0;
            }
        }
    }
}
