/*
 * Runs the special game's scenario and sends its retire and end requests through a
 * CollaborationApiData component added in ScenarioInit. ScenarioInit takes the scenario name from
 * the play game id, or from the debug quest name when a debug launch is set. RetireConnect and
 * EndConnect each yield until their request finishes and change scene only on success. A retire
 * goes to the home scene, with isPageTop set from the played game's category; an end goes to the
 * result scene.
 */
using System.Collections;
using System.Collections.Generic;
using Project.Common;
using Project.Home;
using UnityEngine;

namespace Project.Special
{
    /// <summary>
    /// スペシャルゲームのシナリオ管理
    /// </summary>
    public class SpecialManager : ScenarioManager
    {
        // 通信処理クラス.
        private CollaborationApiData isCollaborationApiData;

        // サブクラスのみの初期化処理.
        protected override void ScenarioInit()
        {
            // 通信処理クラス.
            this.isCollaborationApiData = this.gameObject.AddComponent<CollaborationApiData>();

            // 通常実行時と、デバッグ実行時で分岐させる.
            if (PlayData.Instance.isQuestDebug == false)
            {
                // 通常のゲーム起動処理.
                this.StartScenario(PlayData.Instance.PlayGameId.ToString());
            }
            else
            {
                // デバッグシーンからのゲーム起動専用処理.
                this.StartScenario(PlayData.Instance.questNameDebug);
            }
        }

        // 救援通信する.
        protected override IEnumerator RetireConnect(RetireRequest request)
        {
            // The request finishes before isSuccess is read; if it fails, no scene change happens.
            yield return this.isCollaborationApiData.CollaborationRetire(request);

            // 通信が成功した際.
            if (this.isCollaborationApiData.isSuccess == true)
            {
                // 共闘ページに遷移するためにカテゴリを共闘に設定.
                PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;

                // 画面遷移をホーム画面に変更.
                SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
            }
        }

        // 終了通信する.
        protected override IEnumerator EndConnect()
        {
            // The end request also completes before isSuccess is checked; if it fails, the current
            // scene stays.
            yield return this.isCollaborationApiData.CollaborationEnd();

            // 通信が成功した際.
            if (this.isCollaborationApiData.isSuccess == true)
            {
                // 救援失敗ではないためリザルトへ
                SceneChanger.LoadScene(SceneChanger.Scene.Result, SceneChanger.TransType.Loading);
            }
        }
    }
}
