/*
 * Collects a user code and hand-over password and runs one of two flows, chosen by SetMode before
 * Start. In Mode_Migrate the player types both values. OK then sends a migration check and, on
 * success, opens the HandOverCheckPopup prefab with the returned nickname and level and removes
 * this popup. In Mode_CreateInfo the user code comes from PlayData and is locked, and OK only
 * switches handOverState to Send. HandOverCoroutine then logs in and registers the password, and
 * handOverState and CancelFlag report the outcome. In both modes OK stays disabled until both
 * fields hold text.
 */
using System.Collections;
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using Project.Home;

namespace Project.Title
{
    public class HandOverInputPopup : PrefabObjectBase
    {
        /// <summary>
        /// 親UguiInfoComponent
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_parent;

        /// <summary>
        /// パスワード
        /// </summary>
        [SerializeField]
        public InputField m_passInputfield;

        /// <summary>
        /// ユーザーコード
        /// </summary>
        [SerializeField]
        public InputField m_userCodeInputField;

        /// <summary>
        /// キャンセルボタン
        /// </summary>
        [SerializeField]
        public LayoutUGUIButton m_cancelButton;

        /// <summary>
        /// OKボタン
        /// </summary>
        [SerializeField]
        public LayoutUGUIButton m_okButton;

        /// <summary>
        /// 説明
        /// </summary>
        [SerializeField]
        public Text m_explain1Text;

        /// <summary>
        /// 説明
        /// </summary>
        [SerializeField]
        public Text m_explain2Text;

        /// <summary>
        /// 確認画面のプレハブ
        /// </summary>
        [SerializeField]
        public GameObject m_handOverCheckPrefab = null;

        /// <summary>
        /// Explain1 and Explain2 fill the two texts in Mode_Migrate, while Explain3 is used in
        /// Mode_CreateInfo next to an inline first line.
        /// </summary>
        private readonly string Explain1 = "以前のプレイデータを本端末に引き継ぎます。";
        private readonly string Explain2 = "※旧端末と異なるOS間でのデータ引き継ぎや、\n旧端末と異なるAppleID/GooglePlayアカウントを使用する\n場合、旧端末での定期購読を解約したのち、\n改めて新端末で定期購読を購入してください。";
        private readonly string Explain3 = "「ユーザーコード」と「引き継ぎパスワード」はそれぞれ保存しておいてください。";

        public enum Mode
        {
            /// <summary>
            /// マイグレーション
            /// </summary>
            Mode_Migrate      = 0,

            /// <summary>
            /// 作成情報入力
            /// </summary>
            Mode_CreateInfo     ,
        }

        public enum HandOverState
        {
            /// <summary>
            /// 入力中
            /// </summary>
            HandOverState_Input = 0 ,

            /// <summary>
            /// Api送信
            /// </summary>
            HandOverState_Send      ,

            HandOverState_End       ,
        }

        /// <summary>
        /// Only Start reads this, so SetMode has an effect only when called before Start. Left
        /// unset, it is 0, which is Mode_Migrate.
        /// </summary>
        private Mode nMode;

        public void SetMode(Mode n_mode)
        {
            nMode = n_mode;
        }

        /// <summary>
        /// The CreateInfo OK and cancel buttons and RegistPasswordCoroutine change this, and it is
        /// exposed read-only to whoever drives HandOverCoroutine.
        /// </summary>
        private HandOverState _handOverState = HandOverState.HandOverState_Input;
        public HandOverState handOverState
        {
            get
            {
                return _handOverState;
            }
        }

        /// <summary>
        /// Only the CreateInfo cancel button sets this, which tells a cancel apart from a finished
        /// registration because both end at the End state.
        /// </summary>
        private bool bCancelFlag = false;
        public bool CancelFlag
        {
            get
            {
                return bCancelFlag;
            }
        }

        /// <summary>
        /// Adds the same half-transparent black backdrop as the other popups. It is the first
        /// child, so it is drawn under the rest, and 0 to 1 anchors with zero offsets stretch it
        /// over the whole popup.
        /// </summary>
        public override void OptionSetting()
        {
            base.OptionSetting();
            // 生成したGameObject
            GameObject go = new GameObject();
            // 親を設定
            go.SetParent(this.gameObject, false);
            // 親の一番上に持ってくる
            go.transform.SetAsFirstSibling();
            // 名前の設定
            go.name = "blackFilter";
            // Imageを追加
            Image image = go.AddComponent<Image>();
            // 背景を黒に設定
            image.color = new Color(0, 0, 0, 0.5f);
            // rectTを取得
            RectTransform rectT = go.GetComponent<RectTransform>();
            // アンカーを設定
            rectT.anchorMin = new Vector2(0, 0);
            rectT.anchorMax = new Vector2(1, 1);
            // オフセットを設定
            rectT.offsetMin = new Vector2(0, 0);
            rectT.offsetMax = new Vector2(0, 0);
        }

        // Start is called before the first frame update
        private void Start()
        {
            // Each mode wires its own OK and cancel handlers. In CreateInfo the user code field
            // gets no change listener because it is prefilled and not editable.
            if(nMode == Mode.Mode_Migrate)
            {
                // ボタンイベントを登録
                m_okButton.onClick.AddListener(OkButton_OnClick);
                m_cancelButton.onClick.AddListener(CancelButton_OnClick);
                m_userCodeInputField.onValueChanged.AddListener(InputField_OnValueChanged);
                m_passInputfield.onValueChanged.AddListener(InputField_OnValueChanged);
                m_explain1Text.text = Explain1;
                // Explain2 spans four lines, so its font is set to 20 here, while CreateInfo keeps
                // the prefab's size.
                m_explain2Text.fontSize = 20;
                m_explain2Text.text = Explain2;
            }
            else
            {
                // ボタンイベントを登録
                m_okButton.onClick.AddListener(OkButton_OnClick_SendHandoverInfo);
                m_cancelButton.onClick.AddListener(CancelButton_OnClick_HandoverInfo);

                // Filled in before any password change fires, so the validity check sees a
                // non-empty user code whenever PlayData holds one.
                m_userCodeInputField.text = PlayData.Instance.UserCode;
                m_userCodeInputField.interactable = false;
                m_passInputfield.onValueChanged.AddListener(InputField_OnValueChanged);
                m_explain1Text.text = "「引き継ぎパスワード」を入力して「確認」を押してください。";
                m_explain2Text.text = Explain3;
            }

            m_passInputfield.gameObject.AddComponent<InputFieldSurrogate>();
            m_userCodeInputField.gameObject.AddComponent<InputFieldSurrogate>();

            // OK starts disabled, and only InputField_OnValueChanged enables it, once both fields
            // have text.
            m_okButton.SetValid(false);
            m_parent.View.StartAnimGoStop("st_wait_k01", "st_stop");
        }

        /// <summary>
        /// Performs one step for the current state and returns. Input waits one frame, Send runs
        /// the whole login and registration, and End does nothing. It does not loop, so moving on
        /// takes repeated calls.
        /// </summary>
        public IEnumerator HandOverCoroutine()
        {
            switch (handOverState)
            {
                case HandOverState.HandOverState_Input:
                    // 入力中
                    yield return null;
                    break;
                case HandOverState.HandOverState_Send:
                    // 送信

                    // 登録
                    yield return RegistPasswordCoroutine();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// InputField値変更
        /// </summary>
        private void InputField_OnValueChanged(string value)
        {
            // Every change checks both fields, whichever one fired. For example, user code "A1"
            // with an empty password leaves OK disabled.
            bool isValid = true;

            // なにか入力されてないと押せない
            if( string.IsNullOrEmpty(m_userCodeInputField.text) )
            {
                isValid = false;
            }
            if( string.IsNullOrEmpty(m_passInputfield.text) )
            {
                isValid = false;
            }

            // 有効状態を設定
            m_okButton.SetValid(isValid);
        }

        /// <summary>
        /// OKボタン押下
        /// </summary>
        private void OkButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            StartCoroutine(MigrateCheckCoroutine());
        }

        /// <summary>
        /// 送信OKボタン押下
        /// </summary>
        private void OkButton_OnClick_SendHandoverInfo()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // Nothing is sent here, and the request starts only when HandOverCoroutine next sees
            // Send.
            _handOverState = HandOverState.HandOverState_Send;
        }
        /// <summary>
        /// キャンセルボタン押下
        /// </summary>
        private void CancelButton_OnClick_HandoverInfo()
        {
            // Plays the out animation but does not destroy the object, leaving that to whoever
            // reads CancelFlag and the End state.
            bCancelFlag = true;
            _handOverState = HandOverState.HandOverState_End;
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            m_parent.View.StartAnimGoStop("go_out", "st_out");
        }
        /// <summary>
        /// キャンセルボタン押下
        /// </summary>
        private void CancelButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            m_parent.View.StartAnimGoStop("go_out", "st_out");
            // The Migrate-mode cancel removes the popup itself 0.1 seconds after starting the out
            // animation.
            Destroy(this.gameObject, 0.1f);
        }

        /// <summary>
        /// 引き継ぎ情報確認
        /// </summary>
        private IEnumerator MigrateCheckCoroutine()
        {
            var isSuccess = false;
            // MigrateCheck writes the nickname and level into this object. If the check fails, it
            // keeps its defaults of an empty name and level 1.
            var migrateData = new MigrateData();
            yield return StartCoroutine(MigrateCheck(m_userCodeInputField.text, m_passInputfield.text, () => {isSuccess = true;}, migrateData));
            if (isSuccess)
            {
                // The check popup is parented under "uGuiCanvas/Main". Setup runs before that
                // popup's Start, which its UpdateLoad loop depends on, and the raw field texts are
                // passed unchanged.
                Instantiate(m_handOverCheckPrefab, GameObject.Find("uGuiCanvas/Main").transform, false).GetComponent<HandOverCheckPopup>().Setup(m_userCodeInputField.text, m_passInputfield.text, migrateData.UserName, migrateData.Level);
                m_parent.View.StartAnimGoStop("go_out", "st_out");
                // Waits 0.1 seconds after starting the out animation before destroying, and after
                // a failed check the popup stays open for another attempt.
                yield return new WaitForSeconds(0.1f);
                Destroy(this.gameObject);
            }
        }

        private IEnumerator MigrateCheck(string userCode, string password, UnityEngine.Events.UnityAction isSuccess, MigrateData migrateData)
        {
            WebApiManager.AuthMigrateChkResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;
            yield return WebApiManager.Instance.AuthMigrateChk(userCode, password, (WebApiManager.AuthMigrateChkResponse res, WebApiManager.ApiConnection apiRet) => {
                webApiManagerRespons = res;
                apiConnection = apiRet;
            }, (WebApiManager.Error error) => {
                webApiManagerError = error;
            });
            // Success needs a non-null response with responseCode 0, and only then are nickname
            // and level copied.
            if (webApiManagerRespons != null && webApiManagerRespons.responseCode == 0) {
                isSuccess();
                migrateData.UserName = webApiManagerRespons.nickname;
                migrateData.Level = webApiManagerRespons.level;
            }

            // コードが間違ってなかったのだがりダウンロードしてきた場合、引き継ぎデータが見れずに退出するので、データ取得する為に再度実行
            if (webApiManagerError != null && webApiManagerError.errorCode.Equals("-232"))
            {
                // On error code "-232" the captured results are cleared and the same check is sent
                // once more, so the second call alone decides success. There is no further retry.
                webApiManagerRespons = null;
                apiConnection = null;
                webApiManagerError = null;
                yield return WebApiManager.Instance.AuthMigrateChk(userCode, password, (WebApiManager.AuthMigrateChkResponse res, WebApiManager.ApiConnection apiRet) => {
                    webApiManagerRespons = res;
                    apiConnection = apiRet;
                }, (WebApiManager.Error error) => {
                    webApiManagerError = error;
                });
                if (webApiManagerRespons != null && webApiManagerRespons.responseCode == 0) {
                    isSuccess();
                    migrateData.UserName = webApiManagerRespons.nickname;
                    migrateData.Level = webApiManagerRespons.level;
                }                
            }
        }

        /// <summary>
        /// 引き継ぎコードパスワード登録コルーチン
        /// </summary>
        private IEnumerator RegistPasswordCoroutine()
        {
            // AuthLogin's error callback sets this, and the success callback is empty.
            var bError = false;
            yield return AuthLogin(PlayData.Instance.LoginId, ()=>
            {
                // 成功
            }, (string message) => 
            {
                // エラー
                bError = true;
            });

            // A failed login abandons registration and reloads the Boot scene without changing
            // handOverState.
            if( bError )
            {
                // エラーが起きた場合、リスタートして戻る
                SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                yield break;
            }
            // コード引き継ぎパスワード登録
            var profileApiData = new ProfileApiData();
            // Registers the current password field text for the account just logged into.
            yield return profileApiData.RegistPassword(m_passInputfield.text);
            if (profileApiData.isSuccess) {
                // The popup's OK callback releases it and sets End, and execution here does not
                // wait for that press.
                PopupManager.GetPopupSmall(null).GetComponent<PopupS_Controller>().OkPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, "引き継ぎパスワードを\n登録しました。", () => {
                    PopupManager.ReleasePopupS();
                    _handOverState = HandOverState.HandOverState_End;
                });
            }
            else {
                // After a failure the state returns to Input with no message, so the player can
                // edit the password and press OK again.
                _handOverState = HandOverState.HandOverState_Input;
                yield break;
            }

            // Runs right after the popup appears, starting the out animation and setting the state
            // back to Input. End is reached only when the popup's OK is pressed later.
            m_parent.View.StartAnimGoStop("go_out", "st_out");
            _handOverState = HandOverState.HandOverState_Input;
        }

        private IEnumerator AuthLogin(string inLoginId, UnityEngine.Events.UnityAction storeAction, UnityEngine.Events.UnityAction<string> errorAction) {
            // ログイン
            WebApiManager.AuthLoginResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;
            // This login sends PlayData.GetAppVersion with the stored data version and an empty
            // user code.
            var version = PlayData.GetAppVersion();
            var dataVersion = PlayData.Instance.DataVersion;
            var userCode = "";
            yield return WebApiManager.Instance.AuthLogin(inLoginId, version, dataVersion, userCode, (WebApiManager.AuthLoginResponse res, WebApiManager.ApiConnection apiRet) => {
                webApiManagerRespons = res;
                apiConnection = apiRet;
            }, (WebApiManager.Error error) => {
                webApiManagerError = error;
            });
            // A response stores the user ID, session ID, nickname, purchase state and phoneme send
            // probability in the shared singletons.
            if (webApiManagerRespons != null) {
                PlayData.Instance.UserID = webApiManagerRespons.userId;
                WebApiManager.Instance.sessionId = webApiManagerRespons.sessionId;
                PlayData.Instance.Nickname = webApiManagerRespons.isName;
                PlayData.Instance.isIAP = webApiManagerRespons.GetIAP();
                PlayData.Instance.PhonemeSendProbability = webApiManagerRespons.phonemeSendProbability;
            }
            // Only the error code string is handed to errorAction.
            if (webApiManagerError != null) {
                errorAction(webApiManagerError.errorCode);
            }
        }
    }
}
