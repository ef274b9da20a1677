/*
 * One row of the guild member list. Setup fills in the name, level, icon and stack count, picks
 * the row's animation from the member's authority, marks the player's own row, and checks
 * visibility. The store button opens the store choice popup for the member stored in Setup, so
 * Setup has to run before the button is pressed.
 */
using Project.Common;
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// ギルドメンバー情報
    /// </summary>
    public class GuildMemberListController : PrefabObjectBase
    {
        /// <summary>
        /// メンバー情報バー
        /// </summary>
        [SerializeField]
        private UguiInfoComponent m_memberTable;

        /// <summary>
        /// メンバー名
        /// </summary>
        [SerializeField]
        private Text m_memberName;

        /// <summary>
        /// メンバーランク
        /// </summary>
        [SerializeField]
        private LayoutUGUINumber m_memberLevel;

        /// <summary>
        /// プレイヤーアイコン
        /// </summary>
        [SerializeField]
        private ImageEx m_userIcon;

        /// <summary>
        /// 重ねちゃんスタック数
        /// </summary>
        [SerializeField]
        private LayoutUGUINumber m_iconStack;

        /// <summary>
        /// フレンドの店へ遷移ボタン
        /// </summary>
        [SerializeField]
        private LayoutUGUIButton m_goToStoreButton;

        /// <summary> メンバーのプロフィール情報 </summary>
        private GuildMember m_guildMember;

        /// <summary>
        /// 開始
        /// </summary>
        private void Start()
        {
            m_goToStoreButton.onClick.AddListener(GoToStoreButton_OnClick);
        }
        
        /// <summary>
        /// はんてー の メンバー一覧情報をセットアップ
        /// </summary>
        public void Setup(GuildMember member , Rect rect)
        {
            m_guildMember = member;
            m_memberName.text = m_guildMember.nickName;
            m_memberLevel.SetNumber(m_guildMember.level);

            // The icon ID is padded to four digits, so 7 becomes "0007".
            m_userIcon.sprite = DataManager.Instance.GetIcon("0000", m_guildMember.iconId.ToString("0000"));

            // The stack count appears only above 1; otherwise the number's parent view is switched
            // off.
            if (m_guildMember.iconStackNum <= 1)
                m_iconStack.transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
            else
                m_iconStack.SetNumber(m_guildMember.iconStackNum);

            string setAnime = "";
            // Authority 0 maps to "02", 1 to "00" and 2 to "01". Any other value leaves an empty
            // animation name, which is still passed to every sub-view.
            switch (m_guildMember.authority)
            {
                case 0: setAnime = "02"; break;
                case 1: setAnime = "00"; break;
                case 2: setAnime = "01"; break;
            }

            // Every sub-view of the member table plays the same animation.
            var main = m_memberTable.View as AbsoluteLayout;
            for(int i = 0; i < main.viewCount; ++i)
                main[i].StartAnimGoStop(setAnime);

            // The row whose userId matches the current player switches its store button to
            // animation "03".
            if (PlayData.Instance.UserID == m_guildMember.userId)
                m_goToStoreButton.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("03");
            
            VisibleCheck(rect);
        }

        /// <summary>
        /// フレンドの店へ遷移 ボタンが押されたときの処理
        /// </summary>
        public void GoToStoreButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            var popupStoreSelect = PopupManager.GetPopupStoreSelect();
            // Uses the userId stored by Setup.
            popupStoreSelect.GetComponent<PopupStoreSelect>().SetupFriendStoreChoice(m_guildMember.userId);
        }
    }
}
