/*
 * Runs the two-tab mission screen. Tab clicks record the chosen tab. SetTab then restyles both tab
 * buttons and starts a coroutine that animates the scroll area out, switches the
 * MissionViewController on this GameObject to the matching cell list, and plays the waiting
 * animation. m_selectTab starts as dailyTab, so Start shows the daily missions first.
 */
using Project.Common;
using System.Collections;
using System.Collections.Generic;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
namespace Project.Home
{
    public class MissionButtonControl : PrefabObjectBase
    {
        public enum TabType
        {
            dailyTab = 0,
            achievementTab,
        }


        [SerializeField]
        UguiInfoComponent m_daylyTab;
        [SerializeField]
        UguiInfoComponent m_achievementTab;

        [SerializeField]
        Text m_explainText;
        [SerializeField]
        UguiInfoComponent m_scrollArea;
   
        /// <summary>
        /// Taken from the same GameObject in Start, so that object must also carry a
        /// MissionViewController.
        /// </summary>
        MissionViewController m_missionList;

        private TabType m_selectTab;

        void Start()
        {
            m_missionList = GetComponent<MissionViewController>();
            m_explainText.text = string.Empty;
            m_daylyTab.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => {
                TabButton_OnClick(TabType.dailyTab);
            });
            m_achievementTab.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => {
                TabButton_OnClick(TabType.achievementTab);
            });           

            SetTab();
        }

        public void TabButton_OnClick(TabType type)
        {
            // Tapping the tab already shown returns before the sound and the list rebuild.
            if (m_selectTab == type)
            {
                return;
            }
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            m_selectTab = type;
            SetTab();
        }

        private void SetTab()
        {
            switch (m_selectTab)
            {
                case TabType.dailyTab:
                    ChangeTab(true, false);
                    break;
                case TabType.achievementTab:
                    ChangeTab(false, true);
                    break;
                default:
                    break;
            }
            StartCoroutine(ChangeList());
        }


        private void ChangeTab(bool dailyTabEnable, bool achieveTabEnable)
        {          
            // These two lists run in parallel: index 0 is the daily tab and its flag, index 1 is
            // the achievement tab and its flag.
            List<UguiInfoComponent> TabList = new List<UguiInfoComponent>() { m_daylyTab, m_achievementTab };
            List<bool> tabFlgList = new List<bool>() { dailyTabEnable, achieveTabEnable };

            for (int i = 0; i < TabList.Count; i++)
            {
                // The selected tab is made invalid so it cannot be tapped again, and the other tab
                // is made valid.
                TabList[i].GetComponent<LayoutUGUIButton>().SetValid(!tabFlgList[i]);
                AbsoluteLayout aLayout = TabList[i].View as AbsoluteLayout;
                // Only child views that are themselves AbsoluteLayout get the on/off animation.
                // Other children are left as they are.
                for (int j = 0; j < aLayout.viewCount; j++)
                {
                    ViewBase vBase = aLayout[j];
                    if (vBase is AbsoluteLayout)
                    {
                        if (tabFlgList[i] == true)
                        {
                            vBase.StartAnimGoStop("go_bot_on_k01", "st_bot_on_k01");
                        }
                        else
                        {
                            vBase.StartAnimGoStop("go_bot_off_k01", "st_bot_off_k01");
                        }
                    }
                }
            }
        }

        IEnumerator ChangeList()
        {
            m_scrollArea.View.StartAnimGoStop("go_out", "st_out");
            // The list is swapped only after the out-animation finishes, so the change happens
            // while the area is hidden.
            while (m_scrollArea.View.IsPlaying())
            {
                yield return null;
            }
            // One extra frame is waited after the animation reports it has stopped, before the
            // cells are toggled.
            yield return null;

            switch (m_selectTab)
            {
                case TabType.dailyTab:
                    m_missionList.DairyMissionActive();
                    break;
                case TabType.achievementTab:
                    m_missionList.AchievementMissionActive();
                    break;
                default:
                    break;
            }
            isReady = true;
            // Plays the waiting animation once the new list is active.
            m_scrollArea.View.StartAnimGoStop("st_wait_k01", "st_stop");
        }

    }
}
