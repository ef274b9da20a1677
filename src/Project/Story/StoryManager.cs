/*
 * Runs a story scenario on top of ScenarioManager. On init it attaches a StoryApiData component
 * and starts the scenario named by the current game id, or by the debug quest name in quest debug
 * mode. Retire and end calls go through that component, and the scene changes only when it reports
 * success.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using Project.Home;
using Project.StudyHome;

namespace Project.Story
{
    public class StoryManager : ScenarioManager
    {
        private StoryApiData isStoryApiData;

        protected override void ScenarioInit()
        {
            isStoryApiData = gameObject.AddComponent<StoryApiData>();
            if (!PlayData.Instance.isQuestDebug)
            {
                StartScenario(PlayData.Instance.PlayGameId.ToString());
                return;
            }
            StartScenario(PlayData.Instance.questNameDebug);
        }
        protected override IEnumerator RetireConnect(RetireRequest request)
        {
            yield return isStoryApiData.StoryRetire(request);
            if (isStoryApiData.isSuccess == true)
            {
                // Records the retired game's category in isPageTop before leaving for Home.
                PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;
                SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
            }
        }

        protected override IEnumerator EndConnect()
        {
            yield return isStoryApiData.StoryEnd();
            if (isStoryApiData.isSuccess == true)
            {
                SceneChanger.LoadScene(SceneChanger.Scene.Result, SceneChanger.TransType.Loading);
            }
        }
    }
}
