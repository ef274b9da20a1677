/*
 * Runs a mini lesson scenario on top of ScenarioManager and picks the server calls and result
 * scene for it. ScenarioInit sets the learning mode, adds both API components to this object and
 * starts the scenario by game id, or by a debug quest name. Retire and end go through
 * LessonApiData for organization players and through MiniLessonApiData otherwise. Each path
 * changes scene only once its success check passes.
 */
using System.Collections;
using UnityEngine;

using Project.Home;
using Project.Common;
// 組織用
using Project.StudyHome;

namespace Project.Training
{
    /// <summary>
    /// ミニレッスン管理クラス
    /// </summary>
    public class MiniLessonManager : ScenarioManager
    {
        //ミニレッスン用
        private MiniLessonApiData isMiniLessonApiData;
        // 組織用
        private LessonApiData isLessonApiData;

        /// <summary>
        /// Both API components are added here, before the scenario starts, because RetireConnect
        /// and EndConnect read these fields later.
        /// </summary>
        protected override void ScenarioInit()
        {
            Common.PlayData.Instance.LPTMode = Common.PlayData.LPT.Learn;

            // 各種クラス取得
            isLessonApiData = gameObject.AddComponent<LessonApiData>();
            isMiniLessonApiData = gameObject.AddComponent<MiniLessonApiData>();

            //デバッグではなければ、デフォルトで
            if (!Common.PlayData.Instance.isQuestDebug)
            {
                StartScenario(Common.PlayData.Instance.PlayGameId.ToString());
            }
            else  //デバッグであれば、デバッグ用のファイルを参照
            {
                StartScenario(Common.PlayData.Instance.questNameDebug);
            }
        }

        protected override IEnumerator RetireConnect(RetireRequest request)
        {

            // Organization players send no retire request: after one frame the organization top
            // page is marked, the success flag is set by hand and Home loads.
            if (Common.PlayData.Instance.isOrganization)
            {
                yield return null;
                Common.PlayData.Instance.isPageTopORG = true;
                // boolをtrueに
                isMiniLessonApiData.isSuccess = true;

                Common.SceneChanger.LoadScene(Common.SceneChanger.Scene.Home, Common.SceneChanger.TransType.Loading);

            }
            else
            {
                // クエストのリタイアを送信
                yield return isMiniLessonApiData.MiniLessonRetire(request);

                // リタイア時に遷移するTOPを指定
                Common.PlayData.Instance.isPageTop = Common.PlayData.Instance.PlayGameInfo.category;

                // 通信に成功したら
                if (isMiniLessonApiData.isSuccess)
                {
                    // If the retire call fails, the coroutine ends here and the scene does not
                    // change.
                    Common.SceneChanger.LoadScene(Common.SceneChanger.Scene.Home, Common.SceneChanger.TransType.Loading);
                }
            }
        }

        /// <summary>
        /// ミニレッスン終了処理
        /// </summary>
        protected override IEnumerator EndConnect()
        {
            if (Common.PlayData.Instance.isOrganization)
            {
                yield return isLessonApiData.LessonEnd();
                // 通信に成功したら
                if (isLessonApiData.isOrganizationEndResponse != null)
                {
                    // For the organization path, a non-null end response counts as success.
                    Common.SceneChanger.LoadScene(Common.SceneChanger.Scene.ResultORG, Common.SceneChanger.TransType.Loading);
                }
            }
            else
            {
                // ミニレッスン終了処理
                yield return isMiniLessonApiData.MiniLessonEnd();

                // 通信に成功したら
                if (isMiniLessonApiData.isSuccess)
                {
                    Common.SceneChanger.LoadScene(Common.SceneChanger.Scene.Result, Common.SceneChanger.TransType.Loading);
                }
            }
        }
    }
}
