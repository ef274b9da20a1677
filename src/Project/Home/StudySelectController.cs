/*
 * Runs the study menu page of five category buttons, each storing its category in PlayData and
 * jumping to that category's page. Start clears the previous study selection, plays the intro
 * animations and registers fade-in and fade-out actions with HomeManager. On fade-in from a footer
 * button, if help 1 has not been marked as redisplayed, the Entry coroutine locks the buttons and
 * waits for the intro animation. It then shows the how-to-play popup and unlocks them, but only
 * while the page is still Study.
 */
using System.Collections;
using System.Collections.Generic;
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;

namespace Project.Home
{
    public class StudySelectController : PrefabObjectBase
    {
        [SerializeField] public UguiInfoComponent m_questButton;
        [SerializeField] public UguiInfoComponent m_storyButton;
        [SerializeField] public UguiInfoComponent m_trainingButton;
        [SerializeField] public UguiInfoComponent m_miniGameButton;
        [SerializeField] public UguiInfoComponent m_specialButton;

        /// <summary>
        /// Animated views: the first four buttons plus the special button's parent, so the special
        /// button animates with its container; Entry waits on that parent as the last entry.
        /// </summary>
        List<UguiInfoComponent> m_buttonList;

        private void Start()
        {
            m_questButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(QuestButton_OnClick);
            m_storyButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(StoryButton_OnClick);
            m_trainingButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(TrainingButton_OnClick);
            m_miniGameButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(MiniGameButton_OnClick);
            m_specialButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(SpecialButton_OnClick);

            m_buttonList = new List<UguiInfoComponent>(){
                m_questButton,
                m_storyButton,
                m_trainingButton,
                m_miniGameButton,
                m_specialButton.transform.parent.GetComponent<UguiInfoComponent>()
            };

            //データクリア
            PlayData.Instance.ClearStudySelectedInfo();

            //------------
            //  演出
            //------------

            var parent = m_specialButton.transform.parent.GetComponent<UguiInfoComponent>();
            // The special button's parent layout starts all its views at 01 before the wait
            // animations begin.
            var absLayout = (parent.View as AbsoluteLayout);
            absLayout.StartAllAnimGoStop("01");

            //各アニメ
            foreach (var button in m_buttonList)
            {
                button.View.StartAnimGoStop("st_wait_k01");
            }

            // Entry runs as a coroutine, while Exit only starts the out animations and does not
            // wait for them.
            HomeManager.Instance().SetFadeInAction(EntryStudyMenu);
            HomeManager.Instance().SetFadeOutAction(ExitStudyMenu);
        }

        /// <summary>
        /// 遊びのメニューのビューに入る
        /// </summary>
        void EntryStudyMenu()
        {
            StartCoroutine(Entry());
        }

        IEnumerator Entry()
        {
            // fadeinのとき
            if (HomeManager.Instance().IsFooterButton())
            {
                // 説明が終わっていなかったら説明開始
                if (!PlayData.Instance.GetHelpRedisplay(1))
                {
                    // The lock list uses the special button itself rather than its parent, because
                    // SetValid is called on each button's LayoutUGUIButton.
                    var buttons = new List<UguiInfoComponent>() { m_questButton, m_storyButton, m_trainingButton, m_miniGameButton, m_specialButton };
                    foreach (var button in buttons)
                    {
                        button.GetComponent<LayoutUGUIButton>().SetValid(false, true);
                    }
                    foreach (var button in m_buttonList)
                    {
                        button.View.StartAnimGoStop("st_wait_k01", "st_stop");
                    }
                    // Polls once per frame until the last entry, the special button's parent,
                    // stops playing.
                    while (m_buttonList[m_buttonList.Count - 1].View.IsPlaying())
                    {
                        yield return null;
                    }
                    // The page may have changed during the wait, so the popup and re-enabling only
                    // happen if it is still Study.
                    if (HomeManager.Instance().GetNowPage() == HomeManager.PageType.Study)
                    {
                        PopupManager.GetHowToPlayPopup(1, false);
                        foreach (var button in buttons)
                        {
                            // Re-enabled buttons are put straight into st_stop.
                            button.GetComponent<LayoutUGUIButton>().SetValid(true);
                            button.View.StartAnimGoStop("st_stop");
                        }
                    }
                }
                else
                {
                    foreach (var button in m_buttonList)
                    {
                        button.View.StartAnimGoStop("st_wait_k01", "st_stop");
                    }
                }
            }
            else
            {
                // When not entering by a footer button, or with no pending help, the views simply
                // play their intro into st_stop.
                foreach (var button in m_buttonList)
                {
                    button.View.StartAnimGoStop("st_wait_k01", "st_stop");
                }
            }
        }

        /// <summary>
        /// 遊びのメニューのビューを出る
        /// </summary>
        void ExitStudyMenu()
        {
            foreach (var button in m_buttonList)
            {
                button.View.StartAnimGoStop("go_out", "st_out");
            }
        }

        /// <summary>
        /// Each click handler plays the select sound, sets SelectedCategory and jumps to the page
        /// of the same name; only the category and the page differ between them.
        /// </summary>
        void QuestButton_OnClick()
        {
            // SE
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            // データ
            PlayData.Instance.SelectedCategory = PlayData.Category.Quest;

            // ページ飛ぶ
            HomeManager.Instance().PageJump(HomeManager.PageType.Quest);
        }
        void StoryButton_OnClick()
        {
            // SE
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            // データ
            PlayData.Instance.SelectedCategory = PlayData.Category.Story;

            // ページ飛ぶ
            HomeManager.Instance().PageJump(HomeManager.PageType.Story);
        }
        void TrainingButton_OnClick()
        {
            // SE
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            // データ
            PlayData.Instance.SelectedCategory = PlayData.Category.Training;

            // ページ飛ぶ
            HomeManager.Instance().PageJump(HomeManager.PageType.Training);
        }
        void MiniGameButton_OnClick()
        {
            // SE
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            // データ
            PlayData.Instance.SelectedCategory = PlayData.Category.MiniGame;

            // ページ飛ぶ
            HomeManager.Instance().PageJump(HomeManager.PageType.MiniGame);
        }
        void SpecialButton_OnClick()
        {
            // SE
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            // データ
            PlayData.Instance.SelectedCategory = PlayData.Category.Special;

            // ページ飛ぶ
            HomeManager.Instance().PageJump(HomeManager.PageType.Special);
        }
    }
}
