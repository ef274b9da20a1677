/*
 * Confirmation panel for moving existing play data onto this device: it shows the name and level
 * given to Setup, and its button sends the stored user code and password to the migration API.
 * Setup may arrive before or after Start, so UpdateLoad waits until the layout runtime is ready
 * and Setup has set isStandby before it writes the labels. A response code of 0 switches play data
 * to the new login ID and resets store, organization and purchase fields. An OK popup then leads
 * back to the boot scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using ToolSystem.Gfx;
using Project;
using Project.Common;

namespace Project.Home
{
    public class HandOverCheckController : PrefabObjectBase
    {
        /// <summary>
        /// These four references are found by child path in Start, so the prefab must contain
        /// children with exactly those names.
        /// </summary>
        Text m_explain1Text;
        Text m_userNameText;
        LayoutUGUINumber m_userLevelNumber;
        LayoutUGUIButton m_handOverButton;

        string m_userName = string.Empty;
        int m_userLevel;
        string m_userCode = string.Empty;
        string m_passWord = string.Empty;

        /// <summary>
        /// Set only by Setup; UpdateLoad polls it every frame, so a panel that never receives Setup
        /// keeps its name and level labels unfilled.
        /// </summary>
        bool isStandby = false;



        void Start()
        {
            m_explain1Text = transform.Find("txt_explain1 (TextView)").GetComponent<Text>();
            m_userNameText = transform.Find("txt_B_username (TextView)").GetComponent<Text>();
            m_userLevelNumber = transform.Find("num_l_center (AbsoluteLayout)").GetComponent<LayoutUGUINumber>();
            m_handOverButton = transform.Find("bt_handover (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
            
            m_explain1Text.text = "以下のデータで間違いなければ\n引き継ぎボタンを押してください";
            m_handOverButton.onClick.AddListener(HandOverButton_OnClick);

            StartCoroutine(UpdateLoad());
        }


        IEnumerator UpdateLoad()
        {
            var runtime = GetComponent<LayoutUGUIRuntime>();
            // Waits frame by frame so the labels belong to a laid-out view before any values are
            // written into them.
            while (!runtime.IsReady)
            {
                yield return null;
            }

            while (!isStandby)
            {
                yield return null;
            }
            m_userNameText.text = m_userName;
            m_userLevelNumber.SetNumber(m_userLevel);

            yield return null;
        }


        public void Setup(string userName, int userLevel, string userCode, string passsWord)
        {
            m_userName = userName;
            m_userLevel = userLevel;
            m_userCode = userCode;
            m_passWord = passsWord;
            isStandby = true;
        }


        /// <summary>
        /// 引き継ぎボタン押下
        /// </summary>
        void HandOverButton_OnClick()
        {
            Debug.Log("引き継ぎボタン押下");
            StartCoroutine(MigrationCoroutine());
        }


        /// <summary>
        /// 引き継ぎ処理
        /// </summary>
        IEnumerator MigrationCoroutine()
        {
            // Flipped only through the callback, which AuthMigration calls on a zero response
            // code; yielding on that coroutine makes this method wait until the request has
            // finished.
            bool isSuccess = false;
            yield return AuthMigration(() =>
            {
                isSuccess = true;
            });

            if(isSuccess == true)
            {
                //引き継ぎ完了後はブートに飛ばす
                GameObject obj = PopupManager.GetPopupSmall(null);
                // The popup's close action destroys the popup, destroys this panel 0.1 seconds
                // later and loads the boot scene; when isSuccess stays false nothing is shown
                // here.
                obj.GetComponent<PopupS_Controller>().OkPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, "引き継ぎが完了しました。", () => 
                {
                    Destroy(obj);
                    Destroy(gameObject, 0.1f);
                    SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                }, false);
            }
        }


        IEnumerator AuthMigration(UnityEngine.Events.UnityAction successAction)
        {
            // Filled by the response or error callback; the connection and error are captured, but
            // only the response decides the outcome below.
            WebApiManager.AuthMigrationResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;

            //***  WebApiから値を受け取ります  ***
            yield return WebApiManager.Instance.AuthMigration(
                //リクエスト
                m_userCode, m_passWord,
                //レスポンス
                (WebApiManager.AuthMigrationResponse res, WebApiManager.ApiConnection apiRet) =>
                {
                    webApiManagerRespons = res;
                    apiConnection = apiRet;
                },
                //エラー
                (WebApiManager.Error error) =>
                {
                    webApiManagerError = error;
                }
                );

            // Success needs both a non-null response and responseCode 0; any other code, or an
            // error with no response, leaves play data untouched and successAction uncalled.
            if (webApiManagerRespons != null && webApiManagerRespons.responseCode == 0)
            {
                // successAction runs before the play data updates, but everything below finishes
                // synchronously before this coroutine ends, so the caller sees all the changes
                // once it resumes.
                successAction();
                //ログインIDは更新しておく
                PlayData.Instance.LoginId = webApiManagerRespons.newLoginId;
                Debug.Log("新しいログインIDは" + PlayData.Instance.LoginId);
                // These lines set the store number to 1, mark the login as active, and clear the
                // organization code and every in-app purchase flag and string.
                PlayData.Instance.isStoreNo = 1;  
                PlayData.Instance.LoginStatus = true;
                PlayData.Instance.OrganizationCode = "";
                PlayData.Instance.isIAP = false;
                PlayData.Instance.isIAPInitRun = false;
                PlayData.Instance.isIAPRun = PlayData.IAPRunStatus.non;
                PlayData.Instance.isIAPSignature = "";
                PlayData.Instance.isIAPPayload = "";
                //アカウントタイプ
                PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.None.ToString();
            }
        }
    }
}
