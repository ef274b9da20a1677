/*
 * Builds the study chart's top-level page of four category buttons, each showing its clear rate as
 * a partly greyed bar and a medal frame. Start wires each button to ContentsButton_OnClick with
 * its category, plays each button's wait animation and fills in clear rates from HomeManager's
 * isStudyMapApiData. It then registers the fade-in and fade-out animations with HomeManager and
 * resets the shared selection and mediumHistory. A click records the category number both in
 * PlayData and in mediumHistory, then jumps to the medium page, whose cells keep appending to the
 * same history.
 */
using System.Collections;
using System.Collections.Generic;
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    public class StudyChartController : PrefabObjectBase
    {
        [SerializeField] public UguiInfoComponent m_questButton;
        [SerializeField] public UguiInfoComponent m_storyButton;
        [SerializeField] public UguiInfoComponent m_trainingButton;
        [SerializeField] public UguiInfoComponent m_specialButton;
        /// <summary>
        /// Greyscale material put on the copied image that covers the part of each bar not yet
        /// cleared.
        /// </summary>
        [SerializeField] public Material m_glayScaleMaterial = null;
        /// <summary>
        /// Built in Start in quest, story, training, special order; index i becomes s_c_base{i+1}
        /// in SetClearRate, and the last entry is the one ExitAnimation waits on.
        /// </summary>
        List<UguiInfoComponent> m_buttonList;

        void Start()
        {
            m_questButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => ContentsButton_OnClick(PlayData.Category.Quest));
            m_storyButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => ContentsButton_OnClick(PlayData.Category.Story));
            m_trainingButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => ContentsButton_OnClick(PlayData.Category.Training));
            m_specialButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => ContentsButton_OnClick(PlayData.Category.Special));

            m_buttonList = new List<UguiInfoComponent>(){
                m_questButton,
                m_storyButton,
                m_trainingButton,
                 m_specialButton,
            };

            for (var i = 0; i < m_buttonList.Count; i++)
            {
                m_buttonList[i].View.StartAnimGoStop("st_wait_k01");


                //クリア率数字
                SetClearRate(m_buttonList[i], i + 1);
            }

            // HomeManager calls these on fade in and fade out; the exit action starts a coroutine
            // that holds isFadeOutWait until the out animation ends.
            HomeManager.Instance().SetFadeInAction(EntryStudyMenu);
            HomeManager.Instance().SetFadeOutAction(ExitStudyMenu);

            // Reset the chosen category and sub-category to 0 and empty the history, so navigation
            // from this page starts from the top level each time it starts.
            PlayData.Instance.SelectedStudyChartContents = 0;
            PlayData.Instance.SelectedStudyChartSubContents = 0;

            HomeManager.Instance().isStudyMapApiData.mediumHistory.Clear();
        }

        void SetClearRate(UguiInfoComponent button, int idx)
        {
            // Finds the bar image under s_c_base{idx}, searching inactive children too, and clones
            // it; the clone becomes the grey overlay.
            var sourceRawImage = button.transform.Find($"s_c_base{idx} (AbsoluteLayout)").gameObject.GetComponentInChildren<RawImageEx>(true);
            var obj = Instantiate(sourceRawImage.gameObject);

            // An invisible Mask stretched over the whole bar clips the grey copy; its lower edge
            // is raised later by the clear rate, so the copy only shows above the cleared part.
            var filter = new GameObject("GlayFilter");
            filter.transform.SetParent(sourceRawImage.transform, false);
            filter.AddComponent<Image>().color = new Color(0, 0, 0, 1);
            var mask = filter.AddComponent<Mask>();
            mask.showMaskGraphic = false;
            var rectTransform = filter.GetComponent<RectTransform>();
            rectTransform.anchorMin = new Vector2(0, 0);
            rectTransform.anchorMax = new Vector2(1, 1);
            rectTransform.offsetMin = new Vector2(0, 0);
            rectTransform.offsetMax = new Vector2(0, 0);

            // Parenting with worldPositionStays false keeps the copy's local layout; after the
            // mask's edge moves, the copy is put back at the source's world position so the two
            // stay aligned.
            obj.transform.SetParent(filter.transform, false);
            obj.GetComponent<RawImageEx>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
            obj.GetComponent<RawImageEx>().material = m_glayScaleMaterial;

            var clearRate = 0;
            var rate = 0f;

            // Picks the rate by whether the button's object name contains the lowercased category
            // name; if none match, clearRate stays 0 and the whole bar is grey.
            if (button.name.Contains(PlayData.Category.Quest.ToString().ToLower()))
            {
                clearRate = HomeManager.Instance().isStudyMapApiData.questClearRate;
            }
            else if (button.name.Contains(PlayData.Category.Story.ToString().ToLower()))
            {
                clearRate = HomeManager.Instance().isStudyMapApiData.storyClearRate;
            }
            else if (button.name.Contains(PlayData.Category.Training.ToString().ToLower()))
            {
                clearRate = HomeManager.Instance().isStudyMapApiData.trainingClearRate;
            }
            else if (button.name.Contains(PlayData.Category.Special.ToString().ToLower()))
            {
                clearRate = HomeManager.Instance().isStudyMapApiData.specialClearRate;
            }

            // The rate is clearRate out of 1000, so 1000 means full; for example 250 gives 0.25.
            rate = clearRate / 1000f;

            // Any non-zero rate below 1% is raised to 0.01 so small progress still shows; for
            // example 5 gives 0.005, shown as 0.01.
            if (rate > 0 && rate * 100 < 1)
            {
                rate = 0.01f;
            }
            Vector2 min = rectTransform.offsetMin;
            // Raise the mask's bottom edge by bar height times rate: for a 200-high bar and rate
            // 0.25 it moves up 50, leaving the bottom 50 in original colour and the top 150 grey.
            rectTransform.offsetMin = new Vector2(min.x, min.y+sourceRawImage.GetComponent<RectTransform>().sizeDelta.y * rate);
            obj.transform.position = sourceRawImage.transform.position;

            string frame = "";
            // Medal frame by rate: below 0.15 non, below 0.4 00, below 0.7 01, below 1 02, and 1
            // or more 03; for example 0.5 gives 01.
            if (rate < 0.15f)
            {
                frame = "non";
            }
            else if (rate < 0.4f)
            {
                frame = "00";
            }
            else if (rate < 0.7f)
            {
                frame = "01";
            }
            else if (rate < 1)
            {
                frame = "02";
            }
            else
            {
                frame = "03";
                //メダル演出
                var priceFrame = button.transform.Find("tbl_frame (AbsoluteLayout)/oth_frame4 (AbsoluteLayout)");
                // At full clear, every child of the price frame whose name contains eff loops
                // frames 0 to 33.
                foreach (Transform child in priceFrame.transform)
                {
                    if (child.name.Contains("eff"))
                    {
                        child.GetComponent<UguiInfoComponent>().View.StartAnimLoopFrame(0, 33);
                    }
                }
            }
            (button.transform.Find("tbl_frame (AbsoluteLayout)").GetComponent<UguiInfoComponent>().View as AbsoluteLayout).StartAllAnimGoStop(frame);
        }

        /// <summary>
        /// 遊びのメニューのビューに入る
        /// </summary>
        void EntryStudyMenu()
        {
            // Plays each button's wait animation through to its stop state.
            foreach (var button in m_buttonList)
            {
                button.View.StartAnimGoStop("st_wait_k01", "st_stop");
            }
        }

        /// <summary>
        /// 遊びのメニューのビューを出る
        /// </summary>
        void ExitStudyMenu()
        {
            StartCoroutine(ExitAnimation());
        }

        IEnumerator ExitAnimation()
        {
            // isFadeOutWait stays true until the last button in m_buttonList stops playing,
            // checked once per frame; the other buttons start the same animation and are not
            // awaited separately.
            HomeManager.Instance().isFadeOutWait = true;
            foreach (var button in m_buttonList)
            {
                button.View.StartAnimGoStop("go_out", "st_out");
            }

            while (m_buttonList[m_buttonList.Count - 1].View.IsPlaying())
            {
                yield return null;
            }
            HomeManager.Instance().isFadeOutWait = false;
        }

        void ContentsButton_OnClick(PlayData.Category category)
        {
            // SE
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            //大カテゴリの数字を入れ込む

            int category_num = 0;

            // Maps the category to 1 through 4 for the study chart; a category outside these four
            // leaves 0.
            switch (category)
            {
                case PlayData.Category.Quest:
                    category_num = 1;
                    break;
                case PlayData.Category.Story:
                    category_num = 2;
                    break;
                case PlayData.Category.Training:
                    category_num = 3;
                    break;
                case PlayData.Category.Special:
                    category_num = 4;
                    break;
            }

            PlayData.Instance.SelectedStudyChartContents = category_num;
            // Appending to mediumHistory here starts the trail that the medium page's cells
            // extend.
            HomeManager.Instance().isStudyMapApiData.mediumHistory.Add(category_num);
            HomeManager.Instance().PageJump(HomeManager.PageType.StudyChartMedium);
        }
    }
}
