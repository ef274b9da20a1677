/*
 * Drives the join-by-code screen: the send button stays disabled while the input is empty, and
 * Exit is registered as the back action. Sending blocks touch input through the scene's
 * EventSystem and runs GuildJoin on HomeManager's shared GuildApiData. On success it releases the
 * current popup, waits a frame and shows an OK popup, whose handler records the guild ID in
 * PlayData and jumps to the guild top page. Touch input is re-enabled after the attempt whether or
 * not the join succeeded.
 */
using System.Collections;
using System.Collections.Generic;
using Project;
using Project.Common;
using Project.Home;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using static Project.Home.HomeManager;

namespace Project.Home
{
    public class GuildCodeController : PrefabObjectBase
    {
        [SerializeField] private UguiInfoComponent m_base;
        [SerializeField] private Text m_explain;
        [SerializeField] private InputField m_inputGuildCode;
        [SerializeField] private LayoutUGUIButton m_sendButton;

        private EventSystem m_eventSystem;

        private void Start()
        {
            //戻るボタンのイベントを登録
            Project.Home.HomeManager.Instance().SetBackButtonEvent(Exit);

            // Looked up once here and then toggled in SendGuildCode to block taps while the
            // request runs.
            m_eventSystem = FindObjectOfType<EventSystem>();

            m_sendButton.onClick.AddListener(SendButton_OnClick);
            // Disabled at first because the input field starts empty; GuildCode_OnValueChanged
            // enables it.
            m_sendButton.SetValid(false);

            m_inputGuildCode.gameObject.AddComponent<InputFieldSurrogate>();
            m_inputGuildCode.onValueChanged.AddListener(GuildCode_OnValueChanged);

            m_explain.text = "ギルドマスターから教えてもらった\nギルドコードを入力してください。\nギルドコードには有効期限が設定されている\n場合があります。\n期限切れの場合は、ギルドマスターに\nお問い合わせください。";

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

        //送信ボタンを押したときの処理
        public void SendButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            StartCoroutine(SendGuildCode());
        }

        //コードが書き換えられたとき
        public void GuildCode_OnValueChanged(string value)
        {
            // Any non-empty text enables sending, including whitespace only.
            m_sendButton.SetValid(!string.IsNullOrEmpty(value));
        }

        //ギルドに参加
        IEnumerator SendGuildCode()
        {
            //タッチ無効
            m_eventSystem.enabled = false;

            // Waits for the join request; isSuccess and guildId are read from the shared
            // GuildApiData right after.
            yield return Project.Home.HomeManager.Instance().isGuildApiData.GuildJoin(m_inputGuildCode.text);

            if (HomeManager.Instance().isGuildApiData.isSuccess)
            {
                HomeManager.Instance().ReleasePopup();
                // One frame passes between releasing the old popup and showing the new one.
                yield return null;
                HomeManager.Instance().ShowOkPopup("ギルドに参加しました。", () =>
                    {
                        // PlayData is updated only when the player presses OK, using the guildId
                        // that GuildJoin stored.
                        PlayData.Instance.isGuildId = HomeManager.Instance().isGuildApiData.guildId;

                        PopupManager.ReleasePopup();
                        HomeManager.Instance().PageJump(HomeManager.PageType.GuildTop);
                    });
            }

            //タッチ有効
            m_eventSystem.enabled = true;
        }
    }
}
