/*
 * Shows one mission row, daily or achievement, and handles its Try and Get buttons. A setup method
 * fills the texts and ids. MissionSetting then sets the progress gauge, picks the reward count and
 * thumbnail by item type, and maps the status to a button animation. Try turns the content
 * category into a HomeManager page and a PlayData selection before jumping. Get calls the reward
 * API through HomeManager's shared MissionApiData and, on success, marks the row complete and
 * shows a popup. OptionSetting must run before a setup call because it creates the gauge
 * controller.
 */
using Project.Common;
using System;
using System.Collections;
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    public class MissionCell : PrefabObjectBase
    {
        /// <summary>
        /// Integer values serve as two-digit animation names: Complete is "00", Get is "01" and Try
        /// is "02".
        /// </summary>
        private enum ButtonType
        {
            Complete = 0,
            Get,
            Try,
        }

        private enum CellType
        {
            Daily = 0,
            Achievement,
        }
        /// <summary>
        /// Cast directly from the API's integer category. Non (0) hides the Try button, and values
        /// outside this list map to no page.
        /// </summary>
        private enum ContentCategory
        {
            Non = 0,
            Quest,
            Story,
            OnePointAdvice,
            SpeachTraining,
            SayIt,
            RolePlay,
            MiniGame,
            Flend,
            Edit,
        }

        [SerializeField]
        Text m_explainText;
        [SerializeField]
        Text m_barText;
        [SerializeField]
        Text m_itemNum;
        [SerializeField]
        UguiInfoComponent m_tryButton;
        [SerializeField]
        UguiInfoComponent m_getButton;
        [SerializeField]
        UguiInfoComponent m_progressBar;
        [SerializeField]
        ImageEx m_thumbnail;

        /// <summary>
        /// Added at runtime by OptionSetting rather than set in the Inspector.
        /// </summary>
        GaugeController m_gaugeCtrl;

        private int m_dailyMissionNo;
        private int m_missionId;
        /// <summary>
        /// Set only for daily cells, where it is sent back with the mission number and id when
        /// claiming the reward.
        /// </summary>
        private string m_rewardToken;

        private CellType m_cellType;
        private ContentCategory m_contentCategory;

        public override void OptionSetting()
        {
            m_gaugeCtrl = m_progressBar.gameObject.AddComponent<GaugeController>();
        }

        void Start()
        {
            m_tryButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(TryButton_OnClick);
            m_getButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(ReceiveButton_OnClick);
        }

        public void SetupDailyData(WebApiManager.MissionListResponse.DailyList data)
        {
            m_cellType = CellType.Daily;
            m_dailyMissionNo = data.dailyMissionNo;
            m_missionId = data.missionId;
            m_explainText.text = data.missionContent;
            // The cast does not check the range. An unknown number gives an unnamed value that
            // ConversionPageType turns into Non, so Try does nothing.
            m_contentCategory = (ContentCategory)data.contentCategory;
            m_status = data.status;
            m_rewardToken = data.rewardToken;

            // The deadline shown is the device's current local date at 23:59, not a date from the
            // data. It is followed by progress such as "3/5".
            var dateTime = ToolSystem.Utility.GetLocalDateTime(ToolSystem.Utility.GetCurrentUnixTime());
            m_barText.text = $"{dateTime.Year:0000}/{dateTime.Month:00}/{dateTime.Day:00} 23:59まで　{data.molecule}/{data.denominator}";

            MissionSetting(data.molecule, data.denominator, data.reward);
        }

        public void SetupAchievementData(WebApiManager.MissionListResponse.AchieveList data)
        {

            m_cellType = CellType.Achievement;
            m_missionId = data.achieveId;
            // Spaces become non-breaking spaces so the Text component does not wrap lines at them.
            m_explainText.text = data.achieveContent.Replace(" ", "\u00A0");
            // m_contentCategory is not set for achievements, so a fresh cell keeps Non and
            // AnimStatusChange disables its Try button.
            m_status = data.status;
            m_barText.text = $"{data.molecule}/{data.denominator}";

            MissionSetting(data.molecule, data.denominator, data.reward);
        }


        private void MissionSetting(int molecule, int denominator, Reward reward)
        {
            m_gaugeCtrl.SetupGauge(false);
            // Fraction of the mission done. For example, molecule 3 and denominator 5 give 0.6 for
            // the gauge.
            float progress = (float)molecule / (float)denominator;               // 進捗状況計算

            m_gaugeCtrl.SetValue(progress);
            // Item type 1 shows pointNum, while types 2 and 3 show itemNum, each with the data
            // manager's thumbnail. Type 4 uses an icon looked up by the item id padded to four
            // digits, so 7 becomes "0007". Any other type leaves the prefab's text and image
            // unchanged.
            switch (reward.itemType)
            {
                case 1:
                    m_itemNum.text = reward.pointNum.ToString("N0");
                    m_thumbnail.sprite = DataManager.Instance.GetThumbnail(reward);
                    break;
                case 2:
                    m_itemNum.text = reward.itemNum.ToString("N0");
                    m_thumbnail.sprite = DataManager.Instance.GetThumbnail(reward);
                    break;
                case 3:
                    m_itemNum.text = reward.itemNum.ToString("N0");
                    m_thumbnail.sprite = DataManager.Instance.GetThumbnail(reward);
                    break;
                case 4:
                    m_itemNum.text = reward.itemNum.ToString("N0");
                    m_thumbnail.sprite = DataManager.Instance.GetIcon("0000", reward.itemId.ToString("0000"));
                    break;
                default:
                    break;
            }
            // Status 0 shows Try, 1 shows Get and 2 shows Complete. Any other value, including the
            // initial -1, leaves the animations untouched.
            switch (m_status)
            {
                case 0:
                    AnimStatusChange(ButtonType.Try);
                    break;
                case 1:
                    AnimStatusChange(ButtonType.Get);
                    break;
                case 2:
                    AnimStatusChange(ButtonType.Complete);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// クエスト,ストーリー,おさらい,ミニゲーム,フレンド,エディットのだけ
        /// </summary>
        /// <returns>各ページのタイプ</returns>
        private HomeManager.PageType ConversionPageType()
        {
            // Besides returning the page, this writes the matching category and training type into
            // PlayData, or sets HomeManager's friend-activity flag. The page it jumps to therefore
            // opens with that selection already made.
            HomeManager.PageType type = HomeManager.PageType.Non;
            switch (m_contentCategory)
            {
                case ContentCategory.Quest:
                    type = HomeManager.PageType.Quest;
                    PlayData.Instance.SelectedCategory = PlayData.Category.Quest;
                    break;
                case ContentCategory.Story:
                    type = HomeManager.PageType.Story;
                    PlayData.Instance.SelectedCategory = PlayData.Category.Story;
                    break;
                case ContentCategory.OnePointAdvice:
                    type = HomeManager.PageType.MiniLesson;
                    PlayData.Instance.SelectedCategory = PlayData.Category.Training;
                    PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.MiniLesson;
                    break;
                case ContentCategory.SpeachTraining:
                    type = HomeManager.PageType.SpeachTraining;
                    PlayData.Instance.SelectedCategory = PlayData.Category.Training;
                    PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.SpeachTraining;
                    break;
                case ContentCategory.SayIt:
                    type = HomeManager.PageType.SayItSelect;
                    PlayData.Instance.SelectedCategory = PlayData.Category.Training;
                    PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.SayIt;
                    break;
                case ContentCategory.RolePlay:
                    type = HomeManager.PageType.RolePlay;
                    PlayData.Instance.SelectedCategory = PlayData.Category.Training;
                    PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.RolePlay;
                    break;
                case ContentCategory.MiniGame:
                    type = HomeManager.PageType.MiniGame;
                    PlayData.Instance.SelectedCategory = PlayData.Category.MiniGame;
                    break;
                case ContentCategory.Flend:
                    type = HomeManager.PageType.Friend;
                    HomeManager.Instance().isPageFriendActivity = true;
                    break;
                case ContentCategory.Edit:
                    type = HomeManager.PageType.Edit;
                    break;
                default:
                    break;
            }
            return type;
        }

        private void AnimStatusChange(ButtonType buttonType)
        {
            // The enum value is formatted with two digits. For example, Get (1) becomes "01".
            string playAnim = ((int)buttonType).ToString("00");

            // Every animation under the cell's root layout plays the same state name, so all parts
            // of the row switch together.
            GetComponent<ToolSystem.Gfx.LayoutUGUIRuntime>().Layout.Root.StartAllAnimGoStop(playAnim);

            // A cell with no category disables the Try button view, so it has no destination.
            if (m_contentCategory == ContentCategory.Non)
            {
                m_tryButton.View.enabled = false;
                return;
            }
            m_tryButton.View.StartAnimGoStop(playAnim);
        }

        public void TryButton_OnClick()
        {
            Debug.Log("GOボタン押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            var type = ConversionPageType();
            // Non means no matching page, so the tap only plays the sound.
            if(type != HomeManager.PageType.Non)
            {
                HomeManager.Instance().PageJump(type);
            }
        }

        public void ReceiveButton_OnClick()
        {
            Debug.Log("受取ボタン押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            StartCoroutine(RewardReceiveCoroutine());
        }

        /// <summary>
        /// The reward call is yielded on, and then the shared MissionApiData's isSuccess is read,
        /// which belongs to the call just finished.
        /// </summary>
        private IEnumerator RewardReceiveCoroutine()
        {
            switch (m_cellType)
            {
                case CellType.Daily:
                    yield return HomeManager.Instance().isMissionApiData.MissionReward(m_dailyMissionNo, m_missionId, m_rewardToken);
                    break;
                case CellType.Achievement:
                    yield return HomeManager.Instance().isMissionApiData.AchieveReward(m_missionId);
                    break;
                default:
                    break;

            }

            // もし成功してたらダイアログポップアップ表示
            if (HomeManager.Instance().isMissionApiData.isSuccess)
            {
                // On success the row switches to Complete and a small popup confirms the reward.
                // The popup's OK callback releases it. A failure shows nothing and leaves the row
                // as it was.
                AnimStatusChange(ButtonType.Complete);
                HomeManager.Instance().GetPopupSmall().GetComponent<PopupS_Controller>().OkPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, "報酬を受け取りました。", () => { HomeManager.Instance().ReleasePopupS(); },false);
            }
        }

        /// <summary>
        /// Stays -1 until a setup call copies the server status.
        /// </summary>
        int m_status = -1;
    }
}
