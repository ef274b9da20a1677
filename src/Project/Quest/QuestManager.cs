/*
 * Runs a regular quest scenario on top of ScenarioManager. The scenario is started by the played
 * game id, or by a locally named scenario when quest debug is on. Retire and end requests go
 * through QuestApiData. Organization mode is the exception: retire sends no request, and end goes
 * through LessonApiData and leads to the organization result scene.
 */
using System.Collections;
using Project.Common;
using Project.Home;
using Project.StudyHome;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace Project.Quest
{
    /// <summary>
    /// クエスト進行クラス
    /// </summary>
    public class QuestManager : ScenarioManager
    {
        private QuestApiData isQuestApiData;
        private LessonApiData isLessonApiData;

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void ScenarioInit()
        {
            isQuestApiData = gameObject.AddComponent<QuestApiData>();
            // Both API components are always added, even though organization mode only uses
            // LessonApiData at the end.
            isLessonApiData = gameObject.AddComponent<LessonApiData>();

            //デバッグ用処理
            if (!PlayData.Instance.isQuestDebug)
            {
                //試験用　通常クエスト
                StartScenario(PlayData.Instance.PlayGameId.ToString());
            }
            else
            {
                //ローカルでシナリオを作った時用の処理
                StartScenario(PlayData.Instance.questNameDebug);
            }
        }

        /// <summary>
        /// 中断するのを待つ
        /// </summary>
        protected override IEnumerator RetireConnect(RetireRequest request)
        {
            if (PlayData.Instance.isOrganization == true)
            {
                // In organization mode no retire request is sent. isSuccess is set by hand, the
                // organization top-page flag is raised, and Home loads directly.
                yield return null;
                isQuestApiData.isSuccess = true;
                
                PlayData.Instance.isPageTopORG = true;
                SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
            }
            else
            {
                yield return isQuestApiData.QuestRetire(request);
                // The top-page category is set whether or not the retire succeeded. Only the scene
                // change depends on isSuccess.
                PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;
                if (isQuestApiData.isSuccess)
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                }
            }
        }

        /// <summary>
        /// クエスト終了通信
        /// </summary>
        protected override IEnumerator EndConnect()
        {
            if (PlayData.Instance.isOrganization == true)
            {
                yield return isLessonApiData.LessonEnd();
                // Organization success is judged by a non-null end response rather than by an
                // isSuccess flag.
                if (isLessonApiData.isOrganizationEndResponse != null)
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.ResultORG, SceneChanger.TransType.Loading);
                }
            }
            else
            {
                yield return isQuestApiData.QuestEnd();
                if (isQuestApiData.isSuccess)
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.Result, SceneChanger.TransType.Loading);
                }
            }
        }
    }
}
