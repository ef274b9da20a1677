/*
 * Fills the shared scroll view with the cells of the current home page. It hides the quest-select
 * Start for every other page, then picks one branch per page type. That branch builds middle
 * cells, small cells, a reusable scroll list or page-specific prefabs from data already loaded on
 * HomeManager. Middle cells get the view-area rectangle measured first, and small cells are spread
 * over frames. isReady is raised only after the chosen branch has finished, including any
 * spread-out small-cell creation.
 */
using Project.Common;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Project.Home
{
    /// <summary>
    /// The select list page (oth_select_list_layout_root): for the page HomeManager is on, one cell for each item of the
    /// data HomeManager loaded before building the page. The quest places are QuestSelectController's; HomeManager shows
    /// the page once isReady is set. The cells' own taps lead on.
    /// </summary>
    public class SelectListController : QuestSelectController
    {
        [SerializeField] private GameObject m_smallItemPrefab;

        /// <summary>
        /// Hides the inherited Start: the quest select page keeps the base behaviour, and any other
        /// page builds its cells here. A page type with no case below gets no cells but still
        /// becomes ready.
        /// </summary>
        private new void Start()
        {
            HomeManager.PageType page = HomeManager.Instance().GetNowPage();
            if (page == HomeManager.PageType.QuestSelect)
            {
                base.Start();
                return;
            }
            // Measured before any cell exists, because middle cells are handed this rectangle when
            // they are set up.
            m_viewAreaRect = m_scrollArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);
            StartCoroutine(CreateCells(page));
        }

        private IEnumerator CreateCells(HomeManager.PageType page)
        {
            HomeManager home = HomeManager.Instance();
            switch (page)
            {
                case HomeManager.PageType.SayItSelect:
                    foreach (var sayIt in PlayData.SayItNameDictionary)
                    {
                        // Say-it entries use the dictionary key as both id and sort order, and its
                        // value as the English name.
                        MiddleItem item = new MiddleItem { id = (int)sayIt.Key, orderNo = (int)sayIt.Key, middleItemNameEn = sayIt.Value };
                        CreateMiddleCell().SetSayItInfo(item, m_viewAreaRect);
                    }
                    break;
                case HomeManager.PageType.SayItSelectPack:
                    // This page alone uses a ReuseScrollRect added at runtime. Each pack is queued
                    // as data only, and the view is refreshed once after the loop with
                    // AddItemUpData.
                    ReuseScrollRect reuse = gameObject.AddComponent<ReuseScrollRect>();
                    reuse.SetScrollRect(m_scrollArea, m_smallItemPrefab, ReuseScrollRect.Direction.Vertical);
                    foreach (PackInfo pack in home.isSayItApiData.packList)
                    {
                        reuse.AddItemDataOnly(new SmallSelectController.SayItSmallItem { itemData = pack });
                    }
                    reuse.AddItemUpData();
                    break;
                case HomeManager.PageType.SpeachTraining:
                    // Three training rows in a fixed order: repeat, shadowing, check.
                    foreach (PlayData.SpeachTrainingType type in new[] { PlayData.SpeachTrainingType.Repeat, PlayData.SpeachTrainingType.Shadowing, PlayData.SpeachTrainingType.Check })
                    {
                        ResourceAccessor.GetCommonPrefab("oth_training_list_layout_root", m_scrollArea.content).GetComponent<TrainingListController>().Setup(type);
                    }
                    break;
                case HomeManager.PageType.SpeachTrainingGenre:
                    // The quest genres' cells, in the genres' order; a genre's places are the next page.
                    for (PlayData.QuestGenre genre = PlayData.QuestGenre.FoodDrinks; genre < PlayData.QuestGenre.Non; genre++)
                    {
                        // Copied on each pass because the for-loop variable is shared by every
                        // iteration, and the click lambda must keep its own genre.
                        PlayData.QuestGenre selected = genre;
                        // The prefab name uses the genre's value minus one, two digits wide: a
                        // genre of value 3 loads oth_study_select_list02_layout_root.
                        GameObject cell = ResourceAccessor.GetPrefab("oth_study_select_list" + ((int)genre - 1).ToString("00") + "_layout_root", m_scrollArea.content);
                        cell.GetComponentInChildren<ToolSystem.Gfx.LayoutUGUIButton>().onClick.AddListener(() =>
                        {
                            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
                            PlayData.Instance.SelectedQuestGenre = selected;
                            HomeManager.Instance().PageJump(HomeManager.PageType.SpeachTrainingSelect);
                        });
                    }
                    break;
                case HomeManager.PageType.SpeachTrainingSelect:
                    // OrderBy sorts ascending by orderNo and keeps the list order for equal
                    // values.
                    foreach (PlaceInfo place in home.isSpkngTrApiData.spkngTrPlaceList.OrderBy(x => x.orderNo))
                    {
                        CreateMiddleCell().SetScenarioInfo(place, m_viewAreaRect);
                    }
                    break;
                case HomeManager.PageType.SpeachTrainingTopic:
                    // Yielding the nested enumerator makes this coroutine wait until all small
                    // cells exist before isReady is set.
                    yield return CreateSmallCells(home.isSpkngTrApiData.spkngTrTopicList);
                    break;
                case HomeManager.PageType.MiniLesson:
                    yield return CreateSmallCells(home.isMiniLessonApiData.lessonList);
                    break;
                case HomeManager.PageType.RolePlay:
                    // A category's id is its role play type.
                    foreach (CategoryInfo category in home.isRolePlayApiData.categoryList.OrderBy(x => x.orderNo))
                    {
                        // The category id is passed both as the role play type and as the id
                        // itself, together with its sub-category id.
                        ResourceAccessor.GetCommonPrefab("oth_role_play_list_layout_root", m_scrollArea.content).GetComponent<RolePlayListController>()
                            .Setup((PlayData.RolePlayType)category.categoryId, category.categoryId, category.subCategoryId);
                    }
                    break;
                case HomeManager.PageType.RolePlaySelect:
                    foreach (SubCategoryInfo subCategory in home.isRolePlayApiData.subCategoryList.OrderBy(x => x.orderNo))
                    {
                        CreateMiddleCell().SetRoleplayInfo(subCategory, m_viewAreaRect);
                    }
                    break;
                case HomeManager.PageType.SpeakingCheck:
                // Both pages show the same role play topic list.
                case HomeManager.PageType.OPPT:
                    yield return CreateSmallCells(home.isRolePlayApiData.roleplayTopicList);
                    break;
                case HomeManager.PageType.MiniGameSelect:
                    yield return CreateSmallCells(home.isMiniGameApiData.miniGameLevelList);
                    break;
                case HomeManager.PageType.MiniGameFGSelect:
                    yield return CreateSmallCells(home.isMiniGameApiData.isMiniGameLevelList2Response.miniGameList);
                    break;
                case HomeManager.PageType.MiniGameFGPattern:
                    yield return CreateSmallCells(home.isMiniGameApiData.isMiniGamePatternListResponse.miniGameList);
                    break;
                case HomeManager.PageType.MiniGameFGPack:
                    yield return CreateSmallCells(home.isMiniGameApiData.isMiniGamePackListResponse.miniGameList);
                    break;
                case HomeManager.PageType.SpecialSelect:
                    foreach (PlaceInfo place in home.isCollaborationApiData.collaboList.OrderBy(x => x.orderNo))
                    {
                        CreateMiddleCell().SetSpecialInfo(place, m_viewAreaRect);
                    }
                    break;
                case HomeManager.PageType.StudyChartMedium:
                    foreach (var item in home.isStudyMapApiData.mediumItemList)
                    {
                        ResourceAccessor.GetCommonPrefab("oth_study_chart_list_m_layout_root", m_scrollArea.content).GetComponent<StudyChartMediumCell>().Setup(item);
                    }
                    break;
                case HomeManager.PageType.StudyChartSmall:
                    foreach (var item in home.isStudyMapApiData.smallItemList)
                    {
                        ResourceAccessor.GetCommonPrefab("oth_study_chart_list_s_layout_root", m_scrollArea.content).GetComponent<StudyChartSmallCell>().Setup(item);
                    }
                    break;
            }
            // Only pages whose content holds at least one middle cell subscribe to scrolling;
            // other pages never add the listener.
            if (m_scrollArea.content.GetComponentInChildren<MiddleSelectController>() != null)
            {
                m_scrollArea.onValueChanged.AddListener(ScrollArea_OnValueChanged);
            }
            isReady = true;
        }

        /// <summary>
        /// Creates a middle cell under the scroll content. SetParent with false keeps the prefab's
        /// local layout instead of its world position.
        /// </summary>
        private MiddleSelectController CreateMiddleCell()
        {
            GameObject cell = Instantiate(m_middleItemPrefab);
            cell.transform.SetParent(m_scrollArea.content.transform, false);
            return cell.GetComponent<MiddleSelectController>();
        }

        /// <summary>
        /// One small item cell for each item, ten a frame.
        /// </summary>
        private IEnumerator CreateSmallCells<T>(List<T> items) where T : SmallItem
        {
            // Counts the cells made so far; after every tenth cell the coroutine waits one frame.
            // For 25 items, cells 1 to 10 are made in the first frame, 11 to 20 in the next and 21
            // to 25 in a third. An empty list finishes at once without waiting.
            int count = 0;
            foreach (T item in items)
            {
                GameObject cell = Instantiate(m_smallItemPrefab);
                cell.transform.SetParent(m_scrollArea.content.transform, false);
                // The same SetSmallItem call serves every SmallItem subtype; T only ties the list
                // to that base.
                cell.GetComponent<SmallSelectController>().SetSmallItem(item);
                if (++count % 10 == 0)
                {
                    yield return null;
                }
            }
        }
    }
}
