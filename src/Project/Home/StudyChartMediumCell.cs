/*
 * Shows one cell on the study chart's medium page: a bar image chosen by the item's ids, greyed
 * above its clear rate, with a medal frame, and a button that navigates deeper. Setup must supply
 * the item before Start, because Start immediately runs ButtonSetting on m_mediumItem. A click
 * either moves to another medium level, rewriting PlayData's selected contents and appending it to
 * HomeManager's mediumHistory, or moves to the small page with the selected sub-contents.
 */
using System.Collections;
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    public class StudyChartMediumCell : PrefabObjectBase
    {
        [SerializeField] private LayoutUGUIButton m_button;
        [SerializeField] private UguiInfoImageComponent m_mainImage;
        [SerializeField] private UguiInfoComponent m_medal;
        [SerializeField] public Material m_glayScaleMaterial;
        [SerializeField] public UguiInfoComponent m_platinumMedal;

        /// <summary>
        /// Default item used if Setup is not called before Start.
        /// </summary>
        private StudyChartMediumItem m_mediumItem = new StudyChartMediumItem();

        private void Start()
        {
            m_button.onClick.AddListener(Button_OnClick);
            StartCoroutine(ButtonSetting());
        }

        public void Setup(StudyChartMediumItem mediumItem)
        {
            m_mediumItem = mediumItem;
        }

        public IEnumerator ButtonSetting()
        {
            var rate = 0f;

            string barIndex;
            
            // Contents ids 6, 7 and 8 use the same bar frames as contents 1; for example contents
            // 7 sub 3 gives 13, while contents 2 sub 3 gives 23. These are the ids Button_OnClick
            // sets when leaving contents 5.
            if (m_mediumItem.contentsId == 6
            || m_mediumItem.contentsId == 7
            || m_mediumItem.contentsId == 8)
            {
                barIndex = $"1{m_mediumItem.subContentsId}";
            }
            else
            {
                barIndex = $"{m_mediumItem.contentsId}{m_mediumItem.subContentsId}";
            }

            m_mainImage.View.StartAnimGoStop(barIndex);
            // Waits one frame after starting the bar animation, so the copy below is taken after
            // the animation has had a frame to apply.
            yield return null;
            var obj = Instantiate(m_mainImage.gameObject);

            // Same overlay as the top-level chart: a hidden Mask over the whole image clips a
            // grey, greyscale copy, and its lower edge is raised by the clear rate so only the
            // uncleared top part is grey.
            var filter = new GameObject("GlayFilter");
            filter.transform.SetParent(m_mainImage.transform, false);
            filter.AddComponent<Image>().color = new Color(0, 0, 0, 1);
            var mask = filter.AddComponent<Mask>();
            mask.showMaskGraphic = false;
            var rectTransform = filter.GetComponent<RectTransform>();
            rectTransform.anchorMin = new Vector2(0, 0);
            rectTransform.anchorMax = new Vector2(1, 1);
            rectTransform.offsetMin = new Vector2(0, 0);
            rectTransform.offsetMax = new Vector2(0, 0);

            obj.transform.SetParent(filter.transform, false);
            obj.GetComponent<RawImageEx>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
            obj.GetComponent<RawImageEx>().material = m_glayScaleMaterial;

            // clearRate is out of 1000; non-zero rates below 1% show as 1%, so 4 becomes 0.01
            // rather than 0.004.
            rate = m_mediumItem.clearRate / 1000f;

            if (rate > 0 && rate * 100 < 1)
            {
                rate = 0.01f;
            }
            Vector2 min = rectTransform.offsetMin;
            rectTransform.offsetMin = new Vector2(min.x, min.y + m_mainImage.GetComponent<RectTransform>().sizeDelta.y * rate);
            // Move the copy back to the image's world position after the mask's edge moves, so the
            // two stay aligned.
            obj.transform.position = m_mainImage.transform.position;

            // Thresholds match the top-level chart at 0.15, 0.4, 0.7 and 1; for example 0.85 gives
            // 02, and 1.0 gives 03 with the platinum medal loop.
            string frame = "00";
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
                (m_platinumMedal.View as AbsoluteLayout).StartAllAnimLoopFrame(0, 29);
            }
            (m_medal.View as AbsoluteLayout).StartAllAnimGoStop(frame);

            if (frame.Equals("03"))
            {
                var medal = m_platinumMedal.View as AbsoluteLayout;
                // At 03 each child view of the platinum medal also loops frames 0 to 29.
                for (int foi = 0; foi < medal.viewCount; foi++)
                {
                    medal[foi].StartAnimLoopFrame(0, 29);
                }
            }
        }

        public void Button_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            // nextView 1 reloads the medium page for another level, nextView 2 goes to the small
            // page, and any other value only plays the sound.
            if (m_mediumItem.nextView == 1)
            {
                //次の中カテゴリ絞り込みへ

                PlayData.Instance.SelectedStudyChartSubContents = 0;

                // Contents 3 with sub 2 goes to 5 and with sub 4 to 9; contents 5 with sub 1, 2 or
                // 3 goes to 6, 7 or 8. Any other pair leaves the selected contents as it was, so
                // the same id is appended and the page reloads.
                if (m_mediumItem.contentsId == 3)
                {
                    if (m_mediumItem.subContentsId == 2)
                    {
                        PlayData.Instance.SelectedStudyChartContents = 5;
                    }
                    else if (m_mediumItem.subContentsId == 4)
                    {
                        PlayData.Instance.SelectedStudyChartContents = 9;
                    }
                }
                else if (m_mediumItem.contentsId == 5)
                {

                    switch (m_mediumItem.subContentsId)
                    {
                        case 1:
                            PlayData.Instance.SelectedStudyChartContents = 6;
                            break;
                        case 2:
                            PlayData.Instance.SelectedStudyChartContents = 7;
                            break;
                        case 3:
                            PlayData.Instance.SelectedStudyChartContents = 8;
                            break;
                    }
                }
                HomeManager.Instance().isStudyMapApiData.mediumHistory.Add(PlayData.Instance.SelectedStudyChartContents);
                HomeManager.Instance().PageJump(HomeManager.PageType.StudyChartMedium);
                return;
            }
            else if (m_mediumItem.nextView == 2)
            {
                //小カテゴリ(中身)選択へ
                PlayData.Instance.SelectedStudyChartSubContents = m_mediumItem.subContentsId;

                // Keeps the current contents id and stores the sub id; mediumHistory is not
                // extended on this path.
                HomeManager.Instance().PageJump(HomeManager.PageType.StudyChartSmall);
            }
        }
    }
}
