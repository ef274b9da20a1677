/*
 * Drives one cell in a selection list. It holds the item the cell stands for, shows that item's
 * English and Japanese titles along with a type animation and a number, and routes a click to the
 * next page. A parent calls one of the Set*Info methods right after instantiating the cell. That
 * call fixes the cell type, stores the item and the parent's view rect, and runs an initial
 * visibility check. Start then reads the stored item, so a setter must run before the cell's first
 * frame. SetSelectedMiddleItem instead derives the type from PlayData's selected category and
 * disables the cell's button.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using ToolSystem.Gfx;

namespace Project.Home
{
    public class MiddleSelectController : PrefabObjectBase
    {
        /// <summary>
        /// Fixed by whichever setter filled the cell. SetTitleType and Cell_OnClick branch on it.
        /// </summary>
        public enum CellType
        {
            Quest,
            Story,
            SayIt,
            Roleplay,
            MiniGame,
            Special,
        }
        public enum Direction
        {
            up,
            down
        }

        [SerializeField]
        private UguiInfoComponent m_cellButton = default;
        [SerializeField]
        private UguiInfoComponent m_sceneType = default;
        [SerializeField]
        private UguiInfoComponent m_middleItemNo = default;
        [SerializeField]
        private Text m_titleText = default;
        [SerializeField]
        private Text m_titleJpText = default;

        /// <summary>
        /// Read by Start, GetNo, SetTitleType and Cell_OnClick, so it must be set before any of
        /// them runs.
        /// </summary>
        private MiddleItem m_middleItem;
        private MiniGameInfo m_miniGameItem;
        private CellType m_cellType;

        /// <summary>
        /// The view rect passed in by the parent list, kept from the setter call.
        /// </summary>
        private Rect m_parentRect;

        private void Start()
        {
            m_cellButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(Cell_OnClick);
            m_titleText.text = m_middleItem.middleItemNameEn;
            m_titleJpText.text = m_middleItem.middleItemNameJp;

            SetTitleType();
        }

        /// <summary>
        /// Places passed here and to SetSpecialInfo are stored the same way. Only the cell type
        /// differs, and both types show the "00" title animation and take the same click path.
        /// </summary>
        public void SetScenarioInfo(PlaceInfo placeInfo, Rect rect)
        {
            m_cellType = CellType.Quest;
            m_middleItem = placeInfo;

            m_parentRect = rect;
            FirstVisibleCheck(m_parentRect);
        }

        public void SetEpisodeInfo(EpisodeInfo episodeInfo, Rect rect)
        {
            m_cellType = CellType.Story;
            m_middleItem = episodeInfo;
            m_parentRect = rect;
            FirstVisibleCheck(m_parentRect);
        }

        public void SetSayItInfo(MiddleItem sayItInfo, Rect rect)
        {
            m_cellType = CellType.SayIt;
            m_middleItem = sayItInfo;
            m_parentRect = rect;
            FirstVisibleCheck(m_parentRect);
        }

        public void SetRoleplayInfo(SubCategoryInfo subCategoryInfo, Rect rect)
        {
            m_cellType = CellType.Roleplay;
            m_middleItem = subCategoryInfo;
            m_parentRect = rect;
            FirstVisibleCheck(m_parentRect);
        }

        public void SetSpecialInfo(PlaceInfo placeInfo, Rect rect)
        {
            m_cellType = CellType.Special;
            m_middleItem = placeInfo;

            m_parentRect = rect;
            FirstVisibleCheck(m_parentRect);
        }

        public void SetSelectedMiddleItem(MiddleItem middleItemInfo)
        {
            // Disables the cell's button. ButtonSetValid can turn it back on.
            m_cellButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
            // A Training category whose type is not SayIt matches no assignment, so m_cellType
            // keeps whatever value it already had.
            switch (PlayData.Instance.SelectedCategory)
            {
                case PlayData.Category.Quest:
                    m_cellType = CellType.Quest;
                    break;
                case PlayData.Category.Story:
                    m_cellType = CellType.Story;
                    break;
                case PlayData.Category.Training:
                    if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.SayIt)
                    {
                        m_cellType = CellType.SayIt;
                    }
                    break;
                case PlayData.Category.Special:
                    m_cellType = CellType.Special;
                    break;
            }
            m_middleItem = middleItemInfo;
        }

        public int GetNo()
        {
            return m_middleItem.id;
        }
        private void SetTitleType()
        {
            AbsoluteLayout absoluteLayout = m_sceneType.View as AbsoluteLayout;
            // Every view inside the absolute layout gets the same animation for the cell's type. A
            // type with no case leaves those views untouched.
            for (int i = 0; i < absoluteLayout.viewCount; i++)
            {
                switch (m_cellType)
                {
                    case CellType.Quest:
                    case CellType.Special:
                        absoluteLayout[i].StartAnimGoStop("00");
                        break;
                    case CellType.Story:
                        absoluteLayout[i].StartAnimGoStop("02");
                        break;
                    case CellType.SayIt:
                    case CellType.MiniGame:
                        absoluteLayout[i].StartAnimGoStop("non");
                        break;
                }
            }

            // The displayed number is orderNo plus 100. For example, an orderNo of 7 shows 107.
            m_middleItemNo.GetComponent<LayoutUGUINumber>().SetNumber(m_middleItem.orderNo + 100);
        }
        public void Cell_OnClick()
        {
            //サウンド用追記
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            // The item is stored in PlayData before any branch, so whichever page or popup opens
            // next can read it.
            PlayData.Instance.PlayGameInfo.middleItem = m_middleItem;
            if (m_cellType == CellType.SayIt)
            {
                HomeManager.Instance().PageJump(HomeManager.PageType.SayItSelectPack);
                return;
            }
            else if (m_cellType == CellType.MiniGame)
            {
                SmallItem miniGame = new SmallItem
                {
                    id = m_miniGameItem.miniGameId,
                    level = m_miniGameItem.level,
                    battery = m_miniGameItem.battery,
                    gold = m_miniGameItem.gold,
                    isClear = true,
                    ConstantReward = m_miniGameItem.reward
                };
                PopupManager.GetPopupQuestDetail(miniGame, null);
                return;
            }

            // Every cell that is neither SayIt nor MiniGame reaches this check. It depends on the
            // globally selected training type, not on the cell type.
            if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.SpeachTraining)
            {
                HomeManager.Instance().PageJump(HomeManager.PageType.SpeachTrainingTopic);
                return;
            }

            // The default destination when no earlier branch returned.
            HomeManager.Instance().PageJump(HomeManager.PageType.SmallItemSelect);
        }

        public void ButtonSetValid(bool value)
        {
            m_cellButton.GetComponent<LayoutUGUIButton>().SetValid(value, true);
        }
    }
}
