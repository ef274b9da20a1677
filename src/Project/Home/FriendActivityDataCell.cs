/*
 * Shows one friend activity entry in a list and lets the player send a like for it.
 * SetupActivityInfo copies a FriendData into the labels and uses iineStatus to pick the like
 * button's animation and whether it is enabled. Start wires the button click, which plays a sound
 * and runs SendIine. SendIine waits on the shared FriendApiData held by HomeManager and, on
 * success, shows a popup whose OK handler puts the button into its disabled state.
 */
using System.Collections;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// 友達一覧の汎用データCELL
    /// </summary>
    public class FriendActivityDataCell : Common.PrefabObjectBase
    {
        /// <summary>
        /// Like button: its View plays the state animation, and its LayoutUGUIButton gets the click
        /// listener and is enabled or disabled by state.
        /// </summary>
        [SerializeField] private UguiInfoComponent m_iineButton;
        [SerializeField] private UguiInfoComponent m_mySelfIinePoint;      // 自分へのいいね判定
        [SerializeField] private Text m_iineCount;                         // いいね数
        [SerializeField] private Text m_activityText;                      // 活動内容
        [SerializeField] private Text m_achievementDate;                   // 達成日
        [SerializeField] private Text m_userName;                          // ユーザー名

        private int m_friendUserId;                                        // 友達ユーザID
        /// <summary>
        /// The id sent to the like API when the button is clicked; it only holds a real value after
        /// SetupActivityInfo has run.
        /// </summary>
        private int m_activityId;                                          // 投稿ID
        private int m_iineStatus;                                          // 活動状態

        //----------------------------------------------------------------------
        /// <summary>
        /// 初期化時
        /// </summary>
        private void Start()
        {
            // X座標だけはPrefabObjectBaseの原点座標にしておく
            this.transform.localPosition = new Vector3(0, this.transform.localPosition.y, this.transform.localRotation.z);

            // The listener is added once, so a click always acts on whatever m_activityId the
            // latest SetupActivityInfo call stored.
            m_iineButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(IineButton_OnClick);

            // Truncate cuts off lines that do not fit the box height instead of letting them spill
            // below the cell.
            m_activityText.verticalOverflow = VerticalWrapMode.Truncate;
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// 活動情報のセットアップ
        /// </summary>
        public void SetupActivityInfo(FriendData friendData, Rect rect)
        {
            m_userName.text = friendData.nickName;
            m_achievementDate.text = friendData.day;
            // Turning each space into U+00A0 stops Text from wrapping at those spaces, so "a b" is
            // kept on one line as a single unit.
            m_activityText.text = friendData.activityText.Replace(" ", "\u00A0");                  // 半角空白をノーブレークスペースに変換

            // いいね情報
            m_friendUserId = friendData.friendUserId;
            m_activityId = friendData.activityId;
            m_iineStatus = friendData.iineStatus;
            // Only statuses 0, 1 and 2 change the views; any other value leaves the animations and
            // button state untouched.
            switch (m_iineStatus)
            {
                case 0:         // もらうことができる
                    m_iineButton.View.StartAnimGoStop("00");
                    m_mySelfIinePoint.View.StartAnimGoStop("00");
                    m_iineButton.GetComponent<LayoutUGUIButton>().SetValid(true);
                    break;

                // Same animation as status 0; the two cases differ only in whether the button
                // accepts clicks.
                case 1:         // もらっている
                    m_iineButton.View.StartAnimGoStop("00");
                    m_mySelfIinePoint.View.StartAnimGoStop("00");
                    m_iineButton.GetComponent<LayoutUGUIButton>().SetValid(false);
                    break;
                
                case 2:         // いいねされている
                    m_iineButton.View.StartAnimGoStop("01");
                    m_mySelfIinePoint.View.StartAnimGoStop("01");
                    // Only this case writes the like count, with group separators, so 1234 shows
                    // as 1,234 under an English culture; the button's enabled state is not changed
                    // here.
                    m_iineCount.text = friendData.iineCount.ToString("N0");
                    break;
            }
            // Called after every label and state is filled in, with the rect the caller passed.
            this.VisibleCheck(rect);
        }
        //----------------------------------------------------------------------
        /// <summary>
        /// いいねボタンクリック時
        /// </summary>
        public void IineButton_OnClick()
        {
            Common.SoundManager.Instance.PlaySE(Common.SoundManager.AudioData.ButtonSelect);
            Debug.Log("いいね！ボタン : " + m_activityId.ToString());
            // The request runs as a coroutine on this cell, so Unity stops it if the cell's
            // GameObject is disabled or destroyed before the reply.
            StartCoroutine(SendIine());
        }
        //----------------------------------------------------------------------
        /// <summary>
        /// いいね送信
        /// </summary>
        IEnumerator SendIine()
        {
            // Waits for the API coroutine to end, then reads the results it left in the shared
            // FriendApiData fields.
            yield return HomeManager.Instance().isFriendApiData.SendIine(m_activityId);
            // On failure no popup appears and the button keeps its current state.
            if (HomeManager.Instance().isFriendApiData.isSuccess)
            {
                // イイネポイント表示
                int iinePoint = HomeManager.Instance().isFriendApiData.iinePoint;
                int iineBonusCount = HomeManager.Instance().isFriendApiData.iineBonusCount;
                string text = m_userName.text + "さん\nにイイネしました。\nイイネポイント：" + iinePoint + "獲得！\n残り" + iineBonusCount + "回";
                // With zero points the message drops the points and remaining-count lines and only
                // says the like was sent.
                if (iinePoint == 0)
                {
                    text = m_userName.text + "さん\nにイイネしました。";
                }
                // The total grows by exactly what the server granted, which is nothing when
                // iinePoint is 0.
                Common.PlayData.Instance.isNice += iinePoint;
                HomeManager.Instance().ShowOkPopup(text, delegate
                {
                    // OK以外の選択肢は無効（▲ボタン）
                    // ボタンを無効表示に
                    m_iineButton.View.StartAnimGoStop("00");
                    // The button only switches to its disabled look when the player closes the
                    // popup, and the popup is released after that.
                    m_mySelfIinePoint.View.StartAnimGoStop("00");
                    m_iineButton.GetComponent<LayoutUGUIButton>().SetValid(false);
                    HomeManager.Instance().ReleasePopup();
                });
            }
        }
    }
}
