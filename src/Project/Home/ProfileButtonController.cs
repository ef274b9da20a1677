/*
 * Fills a profile panel from the profile data that HomeManager already holds: icon, name, level,
 * currencies, purchase and store states, user code and the takeover-password buttons. Start wires
 * the buttons, registers fade-in and fade-out actions with HomeManager, and then calls
 * GetUserProfile. Icon change, name change, copy and password registration each go through a popup
 * or an API call on the shared profile data object. They all share the isClick flag: a tap is
 * ignored while it is set, and it is cleared again when the action's popup closes or its request
 * fails. The chosen icon is held both as a confirmed value here and as a working value on
 * PlayData.
 */
using Project.Common;
using System.Collections;
using System.Collections.Generic;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// プロフィールボタン制御クラス
    /// </summary>
    public class ProfileButtonController : PrefabObjectBase
    {
        /** プロフィールアイコン */
        [SerializeField]
        public ImageEx m_userIcon;
        /** プロフィール名前 */
        [SerializeField]
        public Text m_userName;
        /** ユーザーレベル */
        [SerializeField]
        public LayoutUGUINumber m_userLevel;
        /** アイコンスタック */
        [SerializeField]
        public LayoutUGUINumber m_stackNum;
        /** プロフィール下段統計部分 */
        [SerializeField]
        public UguiInfoComponent m_userStats;
        /** 約款同意中表示 */
        [SerializeField]
        public Text m_termsText;
        /** 素材数 */
        [SerializeField]
        public Text m_materialText;
        /** ゴールド数 */
        [SerializeField]
        public Text m_goldText;
        /** iineポイント数 */
        [SerializeField]
        public Text m_goodPointText;

        /** アイコン変更ボタン */
        [SerializeField]
        public LayoutUGUIButton m_changeIconButton;
        /** ニックネーム変更ボタン */
        [SerializeField]
        public LayoutUGUIButton m_changeNameButton;

        /** アイテムストア表示 */
        [SerializeField]
        public UguiInfoComponent m_userStore;

        /** プロフィールコード */
        [SerializeField]
        public Text m_userCodeText;
        /** 引き継ぎ用パスワード入力 */
        [SerializeField]
        public InputField m_passwordInputField;
        /** コピーエフェクト */
        [SerializeField]
        public UguiInfoComponent m_copyEffect;
        /** コピーボタン */
        [SerializeField]
        public LayoutUGUIButton m_copyButton;

        /** 引き継ぎ用パスワード登録ボタン */
        [SerializeField]
        public LayoutUGUIButton m_registButton;
        /** 引き継ぎ用パスワード変更ボタン */
        [SerializeField]
        public LayoutUGUIButton m_passwordChangeButton;

        /** プロフィールApiData */
        private ProfileView m_profileView = new ProfileView();
        /** Homeのマネージャ */
        private HomeManager m_homeManager;
        /** Layoutのランタイム */
        private LayoutUGUIRuntime m_runtime;

        /** パスワードの状態 */
        enum PasswordButtonState
        {
            /// <summary>
            /// These values match the number in takeOverFlg, which GetUserProfile casts straight to
            /// this enum: 0 shows registration and 1 shows change.
            /// </summary>
            Regist = 0,
            Change = 1,
        }
        /// <summary>
        /// Kept so RegistPasswordCoroutine can pick the "registered" or the "changed" message.
        /// </summary>
        private PasswordButtonState m_passwordButtonState;

        /** 連打防止フラグ */
        private bool isClick;

        // 選択したアイコン
        private Item selectItem = new Item();

        /// <summary>
        /// Start is called before the first frame update
        /// </summary>
        void Start()
        {

            // Cached once; the later fade actions and profile fill use these references.
            m_homeManager = HomeManager.Instance();
            m_runtime = GetComponent<LayoutUGUIRuntime>();
            //UI Button
            m_changeIconButton.onClick.AddListener(ChangeIconButton_OnClick);
            m_changeNameButton.onClick.AddListener(ChangeNameButton_ObClick);
            Debug.Log("プロフィール: "+ PlayData.Instance.IsLoginAccountType);
            // && binds tighter than ||. The password controls are therefore wired when the
            // organization code is empty and the account type is None, or whenever the type is
            // General; the type is compared by its enum name string.
            if(string.IsNullOrEmpty(PlayData.Instance.OrganizationCode) && PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.None.ToString() ||
                PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.General.ToString())
            {
                m_copyButton.onClick.AddListener(CopyButton_OnClick);
                m_registButton.onClick.AddListener(RegistButton_OnClick);
                m_passwordChangeButton.onClick.AddListener(PasswordChangeButton_OnClick);
            }
            else
            {
                // Otherwise all three buttons are disabled, the input field is made
                // non-interactive, and no listeners are attached.
                m_copyButton.GetComponent<LayoutUGUIButton>().SetValid(false);
                m_registButton.GetComponent<LayoutUGUIButton>().SetValid(false);
                m_passwordChangeButton.GetComponent<LayoutUGUIButton>().SetValid(false);
                m_passwordInputField.interactable = false;
            }
            //InputFieldSurrogateを追加
            m_passwordInputField.gameObject.AddComponent<InputFieldSurrogate>();

            // アニメーションSTOPにする
            var root = m_runtime.Layout.Root;
            // Only the root's AbsoluteLayout children are given the wait state; other views are
            // left unchanged.
            for (var i = 0; i < root.viewCount; i++)
            {
                var view = root[i];
                if (view is AbsoluteLayout)
                {
                    view.StartAnimGoStop("st_wait_k01");
                }
            }

            // HomeManager calls these when the panel fades in or out.
            m_homeManager.SetFadeInAction(EntryProfile);
            m_homeManager.SetFadeOutAction(ExitProfile);

            // The copy effect is held in its "non" state until CopyButtonCoroutine plays it.
            m_copyEffect.View.StartAnimGoStop("non");

            // This reads cached data only, so HomeManager's profile data must already be loaded.
            GetUserProfile();

        }

        /// <summary>
        /// プロフィール初期
        /// </summary>
        void GetUserProfile()
        {
            m_profileView = m_homeManager.isProfileApiData.profileView;
            // The icon id is zero-padded to four digits for the lookup; for example, 7 becomes
            // "0007".
            m_userIcon.sprite = Common.DataManager.Instance.GetIcon("0000", m_profileView.userIconId.ToString("0000"));
            m_userName.text = m_profileView.userName;
            m_userLevel.SetNumber(m_profileView.userLevel);

            // "N0" adds the culture's group separators and no decimals; for example, 1234567
            // becomes "1,234,567" in a comma-separator culture.
            m_goldText.text = m_profileView.currency.gold.ToString("N0");
            m_materialText.text = m_profileView.currency.material.ToString("N0");
            m_goodPointText.text = m_profileView.currency.iinePoint.ToString("N0");
            m_termsText.text = string.Empty;
            // The purchase value picks an animation state by a two-digit name; for example, 1
            // gives "01".
            m_userStats.View.StartAnimGoStop(m_profileView.isPurchase.ToString("00"));

            // A count of one or less hides the stack badge's view. This method never re-enables
            // it, but SetUserIcon does.
            if(m_profileView.userIconNum <= 1)
            {
                m_stackNum.transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
            }
            else
            {
                m_stackNum.SetNumber(m_profileView.userIconNum);
            }

            // The store count becomes a two-digit state name, for example 3 gives "03", and is
            // applied to each AbsoluteLayout child of the store view.
            var storeCount = m_profileView.storeCount.ToString("00");
            var storeLayout = m_userStore.View as AbsoluteLayout;
            for (int i = 0; i < storeLayout.viewCount; i++)
            {
                var view = storeLayout[i];
                if (view is AbsoluteLayout)
                {
                    view.StartAnimGoStop(storeCount);
                }
            }

            m_userCodeText.text = m_profileView.userCode;

            // A flag other than 0 or 1 falls to the switch default, which passes an empty state
            // name.
            PasswordButtonViewChange((PasswordButtonState)m_profileView.takeOverFlg);

            // ユーザーアイコン
            var isUserIcon = new Item
            {
                itemId = m_profileView.userIconId,
                num = m_profileView.userIconNum
            };

            // selectItem is the confirmed icon; Cancel restores PlayData's working icon from it.
            selectItem = isUserIcon;
            PlayData.Instance.isUserIcon = isUserIcon;
        }

        /// <summary>
        /// プロフィール呼出
        /// </summary>
        public void EntryProfile()
        {
            // アニメーションSTOPにする
            var root = m_runtime.Layout.Root;
            // Unlike Start, this pass also names "st_stop" as the stop state.
            for (var i = 0; i < root.viewCount; i++)
            {
                var view = root[i];
                if (view is AbsoluteLayout)
                {
                    view.StartAnimGoStop("st_wait_k01", "st_stop");
                }
            }
        }


        /// <summary>
        /// プロフィールを閉じる
        /// </summary>
        public void ExitProfile()
        {
            // Any open popup is released before the panel animates out.
            PopupManager.ReleasePopup();

            // アニメーション開始
            var root = m_runtime.Layout.Root;
            for (var i = 0; i < root.viewCount; i++)
            {
                var view = root[i];
                if (view is AbsoluteLayout)
                {
                    view.StartAnimGoStop("go_out","st_out");
                }
            }
        }

        /// <summary>
        /// パスワードボタン表示変更
        /// </summary>
        /// <param name="state"></param>
        private void PasswordButtonViewChange(PasswordButtonState state)
        {
            m_passwordButtonState = state;

            var animName = string.Empty;
            switch (state)
            {
                case PasswordButtonState.Regist:
                    animName = "00";
                    break;
                case PasswordButtonState.Change:
                    animName = "01";
                    break;
                default:
                    break;
            }
            // Both buttons get the same state name, so they switch together.
            m_registButton.GetComponent<UguiInfoComponent>().View.StartAnimGoStop(animName);
            m_passwordChangeButton.GetComponent<UguiInfoComponent>().View.StartAnimGoStop(animName);
        }


        /// <summary>
        /// アイコン変更ボタン
        /// </summary>
        public void ChangeIconButton_OnClick()
        {
            if (isClick)
            {
                return;
            }
            isClick = true;

            // SE再生
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // The large popup receives the icon list, SelectUserIcon as its confirm action and a
            // cancel action. isClick is cleared by that cancel or by SetUserIcon, not here.
            PopupManager.GetPopupLarge().GetComponent<PopupL_Controller>()
                .IconChangePopup(m_profileView.iconList,SelectUserIcon, () =>
                {
                    // Cancel releases the popup and resets the working icon before the lock is
                    // freed.
                    Cancel();
                    isClick = false; });
        }

        /// <summary>
        /// キャンセル
        /// </summary>
        private void Cancel()
        {
            // ポップアップ削除
            PopupManager.ReleasePopup();

            // ユーザーアイコン
            PlayData.Instance.isUserIcon = selectItem;

        }


        /// <summary>
        /// The work runs in a coroutine so the API call can be awaited across frames.
        /// </summary>
        public void SelectUserIcon()
        {
            StartCoroutine(SetUserIcon());
        }

        /// <summary>
        /// アイコン変更
        /// </summary>
        private IEnumerator SetUserIcon()
        {
            // プロフィール設定
            yield return m_homeManager.isProfileApiData.ChangeIcon();
            // ChangeIcon takes no argument; on success the display is refreshed from PlayData's
            // working icon.
            if (m_homeManager.isProfileApiData.isSuccess)
            {
                m_userIcon.sprite = DataManager.Instance.GetIcon("0000", PlayData.Instance.isUserIcon.itemId.ToString("0000"));
                if (PlayData.Instance.isUserIcon.num <= 1)
                {
                    m_stackNum.transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
                }
                else
                {
                    // The badge is re-enabled here because GetUserProfile or an earlier change may
                    // have hidden it.
                    m_stackNum.transform.parent.GetComponent<UguiInfoComponent>().View.enabled = true;
                    m_stackNum.SetNumber(PlayData.Instance.isUserIcon.num);
                }

                // The new icon becomes the confirmed one, so later cancels restore to it.
                selectItem = PlayData.Instance.isUserIcon;

                // The icon popup is released first and then a small OK popup opens; isClick stays
                // set until that popup is closed.
                PopupManager.ReleasePopup();
                // 変更完了のポップアップ表示
                m_homeManager.ShowOkPopup(
                "アイコンを変更しました。",
                () =>
                {
                    HomeManager.Instance().ReleasePopupS();
                    isClick = false;
                }
                );
            }
            else
            {
                // On failure only the lock is cleared; the icon popup is not released here.
                isClick = false;
            }
        }


        /// <summary>
        /// 名前変更ボタン クリック
        /// </summary>
        private void ChangeNameButton_ObClick()
        {
            if (isClick)
            {
                return;
            }
            isClick = true;

            // SE再生
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            StartCoroutine(ChangeNameCoroutine());

        }

        /// <summary>
        /// 名前変更
        /// </summary>
        private IEnumerator ChangeNameCoroutine()
        {

            // The popup callbacks capture these locals, and the loop below polls them:
            // isButtonClick ends the wait, and isOkButtonOnClick separates OK from cancel.
            var isButtonClick = false;
            var isOkButtonOnClick = false;
            string name = string.Empty;
            // When a popup already exists none is opened; the lock is cleared and the coroutine
            // ends without waiting.
            if (!m_homeManager.IsExistPopUp())
            {
                var popup = m_homeManager.GetPopupSmall();
                popup.GetComponent<PopupS_Controller>()
                    .ChangeUserNamePopup(
                        () => {
                            // The input text is read before ReleasePopupS is called.
                            isOkButtonOnClick = true;
                            name = popup.GetComponent<PopupS_Controller>().GetInputFieldText();
                            PopupManager.ReleasePopupS();
                            isButtonClick = true;
                        },
                        () => {
                            // Cancel clears isClick at once, while the OK path keeps it set until
                            // the API result is known.
                            PopupManager.ReleasePopupS();
                            isButtonClick = true;
                            isClick = false;
                        });
            }
            else
            {
                isClick = false;
                yield break;
            }

            // Polls once per frame until either popup button has been pressed.
            while (isButtonClick == false)
            {
                yield return null;
            }

            if (isOkButtonOnClick)
            {
                // 名前変更
                yield return m_homeManager.isProfileApiData.ChangeName(name);

                // On success, isClick is cleared only when the confirmation popup is closed.
                if (m_homeManager.isProfileApiData.isSuccess)
                {
                    // 変更完了のポップアップ表示
                    m_homeManager.ShowOkPopup(
                        "ニックネームを変更しました。",
                        () =>
                        {
                            HomeManager.Instance().ReleasePopupS();
                            isClick = false;
                        }
                    );

                    // The nickname and the label change only after the server has accepted the
                    // name.
                    PlayData.Instance.Nickname = name;

                    m_userName.text = name;
                }
                else
                {
                    isClick = false;
                }
            }
        }



        /// <summary>
        /// コピーボタン クリック
        /// </summary>
        void CopyButton_OnClick()
        {
            if (isClick)
            {
                return;
            }
            isClick = true;

            // SE再生
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // A non-empty password is exported to the clipboard and the effect plays. An empty
            // field shows a prompt instead, and in both cases isClick is cleared when the OK popup
            // closes.
            if (!string.IsNullOrEmpty(m_passwordInputField.text)) {

                ClipBoard.ExportString(m_passwordInputField.text);

                StartCoroutine(CopyButtonCoroutine());
            }
            else if (string.IsNullOrEmpty(m_passwordInputField.text))
            {
                PopupManager.GetPopupSmall().GetComponent<PopupS_Controller>()
                    .OkPopup(
                    PopupS_Controller.TitleType.Empty,
                    PopupS_Controller.InfoLevel.Normal,
                    "引き継ぎパスワードを\n入力してください。",
                    ()=> { PopupManager.ReleasePopupS(); isClick = false; }, false
                    );
            }
        }

        /// <summary>
        /// コピー演出
        /// </summary>
        private IEnumerator CopyButtonCoroutine()
        {
            //エフェクト再生
            m_copyEffect.View.StartAnimGoStop("go_in","st_in");

            // 再生終了待ち
            yield return null;
            // Polling starts one frame after the effect is started, and the confirmation popup
            // appears only once the effect stops playing.
            while (m_copyEffect.View.IsPlaying())
            {
                yield return null;
            }

            PopupManager.GetPopupSmall().GetComponent<PopupS_Controller>()
                .OkPopup(
                PopupS_Controller.TitleType.Empty,
                PopupS_Controller.InfoLevel.Normal,
                "引き継ぎパスワードを\nコピーしました。",
                    () => { PopupManager.ReleasePopupS(); isClick = false; }, false
                );



        }


        /// <summary>
        /// 引継パスワード登録ボタン クリック
        /// </summary>
        void RegistButton_OnClick()
        {
            if (isClick)
            {
                return;
            }
            isClick = true;

            // SE再生
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // パスワード登録
            StartCoroutine(RegistPasswordCoroutine());
        }

        /// <summary>
        /// 引継パスワード変更ボタン クリック
        /// </summary>
        void PasswordChangeButton_OnClick()
        {
            // Change runs the same coroutine as registration; only the message differs, chosen
            // from m_passwordButtonState.
            if (isClick)
            {
                return;
            }
            isClick = true;

            // SE再生
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // パスワード登録
            StartCoroutine(RegistPasswordCoroutine());
        }

        /// <summary>
        /// パスワード登録
        /// </summary>
        private IEnumerator RegistPasswordCoroutine()
        {

            // The field text is sent as entered; this method does not check it for emptiness.
            yield return m_homeManager.isProfileApiData.RegistPassword(m_passwordInputField.text);

            if (m_homeManager.isProfileApiData.isSuccess)
            {
                var popup = PopupManager.GetPopupSmall();
                if(m_passwordButtonState == PasswordButtonState.Regist)
                {
                    popup.GetComponent<PopupS_Controller>()
                        .OkPopup(
                        PopupS_Controller.TitleType.Empty,
                        PopupS_Controller.InfoLevel.Normal,
                        "引き継ぎパスワードを\n登録しました。",
                        () => { PopupManager.ReleasePopupS(); isClick = false; },false
                    );
                }else if(m_passwordButtonState == PasswordButtonState.Change)
                {
                    popup.GetComponent<PopupS_Controller>()
                        .OkPopup(
                        PopupS_Controller.TitleType.Empty,
                        PopupS_Controller.InfoLevel.Normal,
                        "引き継ぎパスワードを\n変更しました。",
                        () => { PopupManager.ReleasePopupS(); isClick = false; }, false
                    );
                }

                // After a success the state becomes Change, so both buttons show the change state
                // and a later success reports a change.
                PasswordButtonViewChange(PasswordButtonState.Change);
            }
            else
            {
                // On failure only the lock is cleared and no popup is shown here.
                isClick = false;
            }
            
        }


    }
}
