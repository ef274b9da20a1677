/*
 * Handles the training menu page, whose four buttons each pick a training type and jump to its
 * page. Start resets SelectedTrainingType to Non and plays the main view's wait animation. It then
 * registers Entry and Exit as HomeManager's fade-in and fade-out actions, which move the same view
 * into its stop and out states.
 */
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;

namespace Project.Home
{
    public class TrainingSelectController : PrefabObjectBase
    {
        [SerializeField] public UguiInfoComponent m_mainView;
        [SerializeField] public LayoutUGUIButton m_sayItButton;
        [SerializeField] public LayoutUGUIButton m_utteranceButton;
        [SerializeField] public LayoutUGUIButton m_miniLessonButton;
        [SerializeField] public LayoutUGUIButton m_rollPlayButton;

        void Start()
        {
            //ボタンのイベント設定
            m_sayItButton.onClick.AddListener(() => TrainingButton_OnClick(PlayData.TrainingType.SayIt));
            // Each lambda fixes its button's training type, so one handler serves all four
            // buttons.
            m_utteranceButton.onClick.AddListener(() => TrainingButton_OnClick(PlayData.TrainingType.SpeachTraining));
            m_miniLessonButton.onClick.AddListener(() => TrainingButton_OnClick(PlayData.TrainingType.MiniLesson));
            m_rollPlayButton.onClick.AddListener(() => TrainingButton_OnClick(PlayData.TrainingType.RolePlay));

            //------------
            //  演出
            //------------

            m_mainView.View.StartAnimGoStop("st_wait_k01");
            HomeManager.Instance().SetFadeInAction(Entry);
            HomeManager.Instance().SetFadeOutAction(Exit);

            // Reset so that no earlier choice carries over onto this page.
            PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.Non;
        }

        void Entry()
        {
            m_mainView.View.StartAnimGoStop("st_wait_k01", "st_stop");
        }

        void Exit()
        {
            m_mainView.View.StartAnimGoStop("go_out", "st_out");
        }

        void TrainingButton_OnClick(PlayData.TrainingType type)
        {
            // SE
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            // データ設定
            PlayData.Instance.SelectedTrainingType = type;
            // Switches on the value just stored; Non, or any type not listed, is still stored but
            // triggers no page jump.
            switch (PlayData.Instance.SelectedTrainingType)
            {
                case PlayData.TrainingType.SayIt:
                    {
                        HomeManager.Instance().PageJump(HomeManager.PageType.SayItSelect);
                        break;
                    }
                case PlayData.TrainingType.SpeachTraining:
                    {
                        HomeManager.Instance().PageJump(HomeManager.PageType.SpeachTraining);
                        break;
                    }
                case PlayData.TrainingType.MiniLesson:
                    {
                        HomeManager.Instance().PageJump(HomeManager.PageType.MiniLesson);
                        break;
                    }
                case PlayData.TrainingType.RolePlay:
                    {
                        HomeManager.Instance().PageJump(HomeManager.PageType.RolePlay);
                        break;
                    }
            }
        }
    }
}
