/*
 * Input panel that starts a data hand-over: the player types a user code and password, and the
 * check button sends them to the migration check API. A returned response is stored in the shared
 * play data. A HandOverCheckController panel is then created beside this one and given the
 * nickname and level from that response plus the typed code and password. Texts, fields and button
 * are found by child path in Start, so the prefab must contain those named children.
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
    public class HandOverInputController : PrefabObjectBase
    {
        [SerializeField] GameObject m_handOverCheckPrefab;
        /// <summary>
        /// Reference to the check panel created by the latest successful check.
        /// </summary>
        GameObject m_handOverCheckObj;

        Text m_explain1Text;
        Text m_explain2Text;
        Text m_explain3Text;

        InputField m_userCodeInputField;
        InputField m_passwordInputField;

        LayoutUGUIButton m_checkButton;



        void Start()
        {
            m_explain1Text = transform.Find("txt_explain1 (TextView)").GetComponent<Text>();
            m_explain2Text = transform.Find("txt_explain2 (TextView)").GetComponent<Text>();
            m_explain3Text = transform.Find("txt_explain3 (TextView)").GetComponent<Text>();
            m_userCodeInputField = transform.Find("input_code (TextView)").GetComponent<InputField>();
            m_passwordInputField = transform.Find("input_pass (TextView)").GetComponent<InputField>();
            m_checkButton = transform.Find("bt_check (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
            
            m_explain1Text.text = "機種変更などで、以前のプレイデータを本端末に引き継ぎたい場合は、";
            m_explain2Text.text = "・ユーザーコード\n・登録済みの引き継ぎパスワード";
            m_explain3Text.text = "を入力してください。";

            // An outline in the text's own colour, offset half a unit right and down, thickens the
            // two listed items.
            var outline = m_explain2Text.gameObject.AddComponent<Outline>();
            outline.effectColor = m_explain2Text.color;
            outline.effectDistance = new Vector2(0.5f, -0.5f);

            m_userCodeInputField.gameObject.AddComponent<InputFieldSurrogate>();
            m_passwordInputField.gameObject.AddComponent<InputFieldSurrogate>();
            m_checkButton.onClick.AddListener(CheckButton_OnClick);
        }


        void CheckButton_OnClick()
        {
            Debug.Log("確認ボタン押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            StartCoroutine(HandOverCheck());
        }


        IEnumerator HandOverCheck()
        {
            bool isSuccess = false;
            // isSuccess flips only through the callback, which AuthMigrateChk calls once a
            // non-null response has been stored.
            yield return AuthMigrateChk(()=>
            {
                isSuccess = true;
            });

            if(isSuccess == true)
            {
                //チェックパネルを表示
                m_handOverCheckObj = GameObject.Instantiate(m_handOverCheckPrefab);
                // SetParent keeps world position by default, so the anchored position (20, -210)
                // and a scale of 1 are set explicitly afterwards.
                m_handOverCheckObj.transform.SetParent(this.gameObject.transform.parent);
                m_handOverCheckObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(20f, -210f);
                m_handOverCheckObj.GetComponent<RectTransform>().localScale = Vector3.one;
                // Nickname and level come from the response stored by AuthMigrateChk; the code and
                // password are read from the input fields at this point.
                m_handOverCheckObj.GetComponent<HandOverCheckController>().Setup(
                    PlayData.Instance.isApiData.isAuthMigrateDatas.nickname,
                    PlayData.Instance.isApiData.isAuthMigrateDatas.level,
                    m_userCodeInputField.text,
                    m_passwordInputField.text
                    );
            }
        }


        IEnumerator AuthMigrateChk(UnityEngine.Events.UnityAction successAction)
        {
            WebApiManager.AuthMigrateChkResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;
            // Field values captured before the request is sent.
            var userCode = m_userCodeInputField.text;
            var password = m_passwordInputField.text;

            //***  WebApiから値を受け取ります  ***
            yield return WebApiManager.Instance.AuthMigrateChk(
                //リクエスト
                userCode, password,
                //レスポンス
                (WebApiManager.AuthMigrateChkResponse res, WebApiManager.ApiConnection apiRet) =>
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

            // Any non-null response counts as success here, whatever it contains; when only the
            // error callback fires the response stays null, so no panel appears.
            if(webApiManagerRespons != null)
            {
                Project.Common.PlayData.Instance.isApiData.isAuthMigrateDatas = webApiManagerRespons;

                successAction();
            }
        }

    }
}
