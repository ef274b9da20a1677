/*
 * Keeps a single in-app purchase manager, created on first use as a component on the PlayData
 * object together with a ChargesApiData component. The purchase flow stage lives in isIPAStatus,
 * alongside receipt text and per-key plan text. After a restore, a success popup is shown whose OK
 * handler may load the Boot or Download scene. IAPCheck logs in again through WebApiManager and
 * copies the returned user data and purchase flag into PlayData before reporting success or
 * failure through its callback.
 */
using BestHTTP;
using Project.Home;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using UnityEngine.Events;

namespace Project.Common
{
    /// <summary>
    /// アプリ内課金管理用シングルトン
    /// </summary>
    /// <remarks>
    /// 2022/05 IAP2.00b対応
    /// </remarks>
    public class IAPManager : MonoBehaviour
    {
        #region 内部クラス
        /// <summary>
        /// プラットフォーム
        /// </summary>
        public enum Platfome
        {
            unity,
            google,
            apple
        }

        public enum IPAStatus
        {
            non,
            Initialize,
            InitializeError,
            BuyStart,
            BuyPending,
            BuyPendingError,
            Buy,
            Restore
        }

        public class IAPValidPurchas
        {
            /// <summary>
            /// Payload and signature start as empty strings rather than null, so a record that is
            /// never filled still holds non-null text.
            /// </summary>
            public Platfome isPlatform;
            public string isPayload="";
            public string isSignature = "";
        }

        /// <summary>
        /// IAP課金情報
        /// </summary>
        public class IAPTextData
        {
            public string isProductID;
            public string isPlanName;
            public string isBliingHead;
            public string isText;
        }

        private enum Status
        {
            non,
            Send,
            Response,
        }
        #endregion

        #region カスタマイズメソッド
        /// <summary>
        /// シングルトン取得
        /// </summary>
        private static IAPManager instance;
        public static IAPManager Instance
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed component as null, so
                // after the PlayData object is destroyed the next access adds fresh components to
                // the current PlayData object. Both components are added together, so
                // isChargesApiData is set whenever the instance is created here.
                if(instance == null)
                {
                    GameObject ins = PlayData.Instance.gameObject;
                    instance = ins.AddComponent<IAPManager>();
                    instance.isChargesApiData = ins.AddComponent<ChargesApiData>();
                }

                return instance;
            }
        }
        #endregion

        #region フィールド
        public string isReceipt = "";
        public ChargesApiData isChargesApiData;
        
        private const float RESTORE_TIME_OUT = 15;
        private Status isStatus = Status.non;
        /// <summary>
        /// Tracks the stage of the purchase flow; RestoreComplete puts it back to Initialize.
        /// </summary>
        public IPAStatus isIPAStatus = IPAStatus.non;
        /// <summary>
        /// Maps a string key to the text shown for a plan; the dictionary starts empty.
        /// </summary>
        public Dictionary<string, IAPTextData> isIAPTextDatas = new Dictionary<string, IAPTextData>();
        #endregion

        #region カスタマイズメソッド
        /// <summary>
        /// IAPシステム開始
        /// </summary>
        public void StartInit()
        {
            
        }

        /// <summary>
        /// アイテム購入
        /// </summary>
        public void BuyProduct(string inProductId)
        {
           
        }

        /// <summary>
        /// 課金保留中のアイテム購入
        /// </summary>
        public void PendingProduct(string inProductId)
        {
            
        }

        /// <summary>
        /// 購入履歴の復元
        /// </summary>
        public void RestorePurchases()
        {
            
        }

        /// <summary>
        /// 復元成功処理（主にメッセージ返し）
        /// </summary>
        private void RestoreComplete()
        {
            FadeManager.ReleaseConnectObject();

            // The status is reset before any popup is shown, so it is already Initialize by the
            // time the user taps OK, whichever scene is active.
            isIPAStatus = IPAStatus.Initialize;

            // The Title scene uses the Solvitra popup, and every other scene uses the small popup.
            // Both OK handlers do the same scene change.
            if (SceneManager.GetActiveScene().name == "Title")
            {
                //復元成功メッセージ
                PopupManager.GetSolvitra_HomeOkSmallPopup()
                    .GetComponent<Solvitra_PopupController>().DataRepair(
                            null, null, DataManager.Instance.GetSubscriptionCancel(
                                DataManager.PurchaseCheckType.SucsessRestore).ToString(), () =>
                {
                    PopupManager.ReleasePopup();

                        // The scene change runs only when PlayData.isIAP is true, the flag
                        // IAPCheck sets from the login response; otherwise OK just closes the
                        // popup. The target comes from SceneController.m_nowSceneName, not the
                        // active Unity scene: Title leads to Boot, any other name to Download,
                        // both with the Loading transition.
                        if (PlayData.Instance.isIAP == true)
                        {
                            SceneChanger.Scene s;
                            if (SceneController.m_nowSceneName == SceneChanger.isSceneName[SceneChanger.Scene.Title])
                            {
                                s = SceneChanger.Scene.Boot;
                            }
                            else
                            {
                                s = SceneChanger.Scene.Download;
                            }
                            SceneChanger.LoadScene(s, SceneChanger.TransType.Loading);
                        }
                });
            }
            else
            {
                PopupManager.GetPopupSmall().GetComponent<PopupS_Controller>().OkPopup(
                                PopupS_Controller.TitleType.Empty, 
                                PopupS_Controller.InfoLevel.Normal, 
                                DataManager.Instance.GetSubscriptionCancel(
                                    DataManager.PurchaseCheckType.SucsessRestore).ToString(), ()=> { 
                                    PopupManager.ReleasePopup();

                                // Same choice as the Title branch: with isIAP false nothing loads,
                                // with the current scene named Title the game goes to Boot,
                                // otherwise to Download.
                                if (PlayData.Instance.isIAP == true)
                                {
                                    SceneChanger.Scene s;
                                    if (SceneController.m_nowSceneName == SceneChanger.isSceneName[SceneChanger.Scene.Title])
                                    {
                                        s = SceneChanger.Scene.Boot;
                                    }
                                    else
                                    {
                                        s = SceneChanger.Scene.Download;
                                    }
                                    SceneChanger.LoadScene(s, SceneChanger.TransType.Loading);
                                }
                                }, false);
            }
        }

        /// <summary>
        /// 怪しい課金のチェック
        /// </summary>
        /// <returns></returns>
        public IEnumerator IAPCheck(Action<bool> isSuccess)
        {
            // The login callbacks fill these three locals; they stay null until AuthLogin invokes
            // one of them.
            WebApiManager.AuthLoginResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            string isId = PlayData.Instance.LoginId;
            int isAppVer = PlayData.GetAppVersion();
            int isDataVer = PlayData.Instance.DataVersion;
            // Login is sent with the stored login ID, the app and data versions, and an empty
            // password.
            string isPassword = "";

            yield return WebApiManager.Instance.AuthLogin(isId, isAppVer,
                isDataVer, isPassword, (res, apiRet) =>
                {
                    webApiManagerRespons = res;
                    apiConnection = apiRet;

                }, (error) =>
                {
                    webApiManagerError = error;
                });

            // The error is checked first, so if both callbacks fired the run still counts as a
            // failure, and a null response with no error also fails. Each failure sets
            // PlayData.isIAP to false and ends the coroutine right after isSuccess(false), so the
            // callback runs once per run.
            if (webApiManagerError != null)
            {
                // エラー
                PlayData.Instance.isIAP = false;
                isSuccess(false);
                yield break;
            }
            else if (webApiManagerRespons != null)
            {
                // 成功
                PlayData.Instance.UserID = webApiManagerRespons.userId;
                WebApiManager.Instance.sessionId = webApiManagerRespons.sessionId;
                PlayData.Instance.Nickname = webApiManagerRespons.isName;
                PlayData.Instance.isIAP = webApiManagerRespons.GetIAP();
                PlayData.Instance.PhonemeSendProbability = webApiManagerRespons.phonemeSendProbability;
            }
            else
            {
                // 失敗
                PlayData.Instance.isIAP = false;
                isSuccess(false);
                yield break;
            }

            isSuccess(true);
        }
        #endregion
    }
}
