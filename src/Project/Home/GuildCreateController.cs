/*
 * Drives the guild-creation screen: the create button is enabled only while a name is entered.
 * Pressing it asks for confirmation, showing the name. OK starts CreateGuild and closes the
 * confirmation popup. On success GuildCreate has already stored the login ID and temporary
 * password, and a result popup's OK handler sets PlayData.isGuildCreate and jumps to the guild
 * info page.
 */
using System.Collections;
using System.Collections.Generic;
using Project;
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using static Project.Home.HomeManager;

namespace Project.Home
{
    public class GuildCreateController : PrefabObjectBase
    {
        [SerializeField] private UguiInfoComponent m_base;
        [SerializeField] private Text m_explain;
        [SerializeField] private InputField m_inputGuildName;
        [SerializeField] private LayoutUGUIButton m_createButton;

        private void Start()
        {
            //戻るボタンのイベントを登録
            Project.Home.HomeManager.Instance().SetBackButtonEvent(Exit);

            m_createButton.onClick.AddListener(CreateButton_OnClick);
            // Disabled at first because the name field starts empty; GuildName_OnValueChanged
            // enables it.
            m_createButton.SetValid(false);

            m_inputGuildName.gameObject.AddComponent<InputFieldSurrogate>();
            m_inputGuildName.onValueChanged.AddListener(GuildName_OnValueChanged);

            m_explain.text = "ギルドを作成すると、ギルドマスターとして\nギルドを管理することになります。\nギルドの管理は専用のWebサイトにて行います。\n「作成する」ボタンを押すと、WebサイトのURLと、ログインする為の\nログインID、パスワードが発行されます。";

            this.Entry();
        }

        /// <summary>
        /// 入場アニメ
        /// </summary>
        public void Entry()
        {
            m_base.View.StartAnimGoStop("st_wait_k01", "st_stop");
        }

        /// <summary>
        /// 退場アニメ
        /// </summary>
        public void Exit()
        {
            m_base.View.StartAnimGoStop("go_out", "st_out");
        }

        //作成ボタンを押したときの処理
        public void CreateButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // Cancel only closes the confirmation; OkAction starts the request.
            HomeManager.Instance().ShowOkCancelPopup("「" + m_inputGuildName.text + "」\nこのギルドを作成しますか？", OkAction, PopupManager.ReleasePopup);
        }

        //ギルド名が書き換えられたとき
        public void GuildName_OnValueChanged(string value)
        {
            m_createButton.SetValid(!string.IsNullOrEmpty(value));
        }

        //ギルド作成を実行する
        void OkAction()
        {
            // The coroutine is started before the confirmation popup is released, so the request
            // runs on this component regardless of that popup.
            StartCoroutine(CreateGuild());
            HomeManager.Instance().ReleasePopupS();
        }

        //ギルドを作成
        IEnumerator CreateGuild()
        {

            // The name is read from the input again here, so the text in the field at this moment
            // is what gets sent.
            yield return HomeManager.Instance().isGuildApiData.GuildCreate(m_inputGuildName.text);
            if (HomeManager.Instance().isGuildApiData.isSuccess)
            {
                HomeManager.Instance().ReleasePopup();

                yield return null;

                HomeManager.Instance().ShowOkPopup("「" + m_inputGuildName.text + "」\nを作成しました。", () =>
                {
                    // The flag is set only when the player presses OK on the result popup, right
                    // before jumping to the guild info page.
                    PlayData.Instance.isGuildCreate = true;

                    PopupManager.ReleasePopup();
                    HomeManager.Instance().PageJump(HomeManager.PageType.GuildInfo);
                });
            }

        }
    }

}
