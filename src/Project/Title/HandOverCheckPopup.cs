/*
 * Shows the account found for a hand-over code and, once the player confirms, moves this device
 * onto that account. HandOverInputPopup instantiates it and calls Setup with the entered code,
 * password, nickname and level before Start runs, and Start then fills in the name and level. The
 * hand-over button runs MigrationCoroutine. It awaits the migration request, writes the new login
 * data into PlayData and logs in again. On success, an OK popup closes everything and reloads the
 * Boot scene.
 */
using Project.Common;
using System.Collections;
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Project.Title
{
    public class HandOverCheckPopup : PrefabObjectBase
    {
        /// <summary>
        /// 親UguiInfoComponent
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_parent;

        /// <summary>
        /// 引き継ぎボタン
        /// </summary>
        [SerializeField]
        public LayoutUGUIButton m_handOverButton;

        /// <summary>
        /// Xボタン
        /// </summary>
        [SerializeField]
        public LayoutUGUIButton m_closeButton;

        /// <summary>
        /// レベル
        /// </summary>
        [SerializeField]
        public LayoutUGUINumber m_levelNumber;

        /// <summary>
        /// ユーザー名
        /// </summary>
        [SerializeField]
        public Text m_userNameText;

        /// <summary>
        /// 説明
        /// </summary>
        [SerializeField]
        public Text m_explain;

        /// <summary>
        /// The code and password from Setup are sent unchanged in the migration request.
        /// </summary>
        private string m_userCode = string.Empty;

        private string m_passWord = string.Empty;

        private string m_userName = string.Empty;

        private readonly string Explain = "以下のデータで間違いなければ\n『引き継ぎ』ボタンを押してください。";

        private int m_level;

        /// <summary>
        /// Only Setup sets this, and UpdateLoad cannot pass its loop until it is true.
        /// </summary>
        private bool isLoad;

        /// <summary>
        /// Adds a half-transparent black Image as the first child, so it is drawn beneath every
        /// other child. Anchors of 0 to 1 with zero offsets stretch it over the popup's whole
        /// rectangle.
        /// </summary>
        public override void OptionSetting() {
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
            m_handOverButton.onClick.AddListener(HandOverButton_OnClick);
            m_closeButton.onClick.AddListener(CloseButton_OnClick);
            m_userNameText.text = string.Empty;
            m_explain.text = Explain;
            // Puts the view into its "st_wait_k01"/"st_stop" animation pair at start, and both
            // exit paths later play "go_out"/"st_out".
            m_parent.View.StartAnimGoStop("st_wait_k01", "st_stop");
            // 表示の作成
            StartCoroutine(UpdateLoad());
        }

        /// <summary>
        /// ロードチェック
        /// </summary>
        private IEnumerator UpdateLoad()
        {
            // The loop has no yield, so it ends only if isLoad is already true. In the shown flow
            // Setup runs right after Instantiate, before Start, so the loop exits at once.
            while (true)
            {
                if (isLoad) break;
            }

            m_levelNumber.SetNumber(m_level);
            m_userNameText.text = m_userName;

            yield return null;
        }

        public void Setup(string userCode, string passWord, string userName, int level)
        {
            this.m_userCode = userCode;
            this.m_passWord = passWord;
            this.m_userName = userName;
            this.m_level = level;
            this.isLoad = true;
        }

        private void HandOverButton_OnClick() {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            StartCoroutine(MigrationCoroutine());
        }

        private IEnumerator MigrationCoroutine() {
            // Only Migration's callback flips this, and Migration calls it only for a non-null
            // response whose responseCode is 0.
            var isSuccess = false;
            yield return Migration(m_userCode, m_passWord, () => {
                isSuccess = true;
            });
            // When migration did not succeed, nothing more happens here and the popup stays open.
            if (isSuccess) {
                // UserCode is saved only after the server accepted the migration, while Migration
                // has already written LoginId and the other fields.
                PlayData.Instance.UserCode = m_userCode;
                var go = PopupManager.GetPopupSmall(null);
                go.GetComponent<PopupS_Controller>().OkPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, "引き継ぎが完了しました。", () => {
                    Destroy(go);
                    m_parent.View.StartAnimGoStop("go_out", "st_out");
                    // Removal of this popup is scheduled 0.1 seconds out, and the Boot scene load
                    // is requested right away to restart on the new account.
                    Destroy(gameObject, 0.1f);
                    // 再起動
                    SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                });
            }
        }
        private IEnumerator Migration(string userCode, string password, UnityAction isSuccess) {
            WebApiManager.AuthMigrationResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;
            yield return WebApiManager.Instance.AuthMigration(userCode, password, (WebApiManager.AuthMigrationResponse res, WebApiManager.ApiConnection apiRet) => {
                webApiManagerRespons = res;
                apiConnection = apiRet;
            }, (WebApiManager.Error error) => {
                webApiManagerError = error;
            });
            // On success the server's newLoginId replaces the stored one, and the store number,
            // login flag, organization code and account type are reset.
            if (webApiManagerRespons != null && webApiManagerRespons.responseCode == 0) {
                isSuccess();
                PlayData.Instance.LoginId = webApiManagerRespons.newLoginId;
                Debug.Log("新しいログインIDを設定しました");	
                PlayData.Instance.isStoreNo = 1;
                PlayData.Instance.LoginStatus = true;
                PlayData.Instance.OrganizationCode = "";
    			PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.None.ToString();
            }

            // Runs whether or not the migration succeeded, so after a failure it logs in with the
            // LoginId stored before.
            yield return Login(PlayData.Instance.LoginId);
        }

        private IEnumerator Login(string inLoginId) {
            // ログイン
            WebApiManager.AuthLoginResponse webApiManagerRespons = null;
            WebApiManager.ApiConnection apiConnection = null;
            WebApiManager.Error webApiManagerError = null;
            var version = PlayData.GetVersion();
            var dataVersion = PlayData.Instance.DataVersion;
            var userCode = "";
            yield return WebApiManager.Instance.AuthLogin(inLoginId, version, dataVersion, userCode, (WebApiManager.AuthLoginResponse res, WebApiManager.ApiConnection apiRet) => {
                webApiManagerRespons = res;
                apiConnection = apiRet;
            }, (WebApiManager.Error error) => {
                webApiManagerError = error;
            });

            // 課金情報初期化
            if (webApiManagerRespons != null) {
                PlayData.Instance.isIAP = webApiManagerRespons.GetIAP();
            }
        }

        private void CloseButton_OnClick() {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // Takes the same exit as a finished migration, but PlayData is left untouched and no
            // scene is reloaded.
            m_parent.View.StartAnimGoStop("go_out", "st_out");
            Destroy(gameObject, 0.1f);
        }
    }
}
