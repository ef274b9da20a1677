/*
 * Runs a guild quest scenario on top of ScenarioManager. Init loads the scenario JSON and the
 * recognizer dictionaries from PlayData's guild quest info, disables every loaded dictionary, then
 * starts the command coroutine. If no dictionary loads, it records an error entry and shows a
 * fatal error popup instead of starting. If guildQuestInfo is null, init only adds the API
 * component and starts nothing. Retiring and ending both go through that GuildApiData component
 * and change scene only when its isSuccess flag is set.
 */
using System;
using System.Collections;
using Project.Common;
using Project.Home;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace Project.Quest
{
    /// <summary>
    /// クエスト進行クラス
    /// </summary>
    public class GuildQuestManager : ScenarioManager
    {
        /// <summary>
        /// This component is added in ScenarioInit, so init must run before RetireConnect or
        /// EndConnect. Both of those read its isSuccess after their request.
        /// </summary>
        private GuildApiData isGuildApiData;

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void ScenarioInit()
        {
            isGuildApiData = gameObject.AddComponent<GuildApiData>();

            if (PlayData.Instance.guildQuestInfo != null)
            {
                // This stays true unless no dictionary loads. Only a false value takes the error
                // path below.
                bool temp = true;

                //ジャルーから取得したクエスト用のシナリオの読み込み
                JsonDataToScenarioData(PlayData.Instance.guildQuestInfo.scenarioJsonData);

                //辞書処理開始
                JuliusManager.Instance.Initialize();

                //辞書登録
                for (int i = 0; i < PlayData.Instance.guildQuestInfo.dictList.Count; i++)
                {
                    // Dictionaries are keyed by 1-based index strings, so a list of three
                    // registers as "1", "2" and "3".
                    JuliusManager.Instance.SetDictionary((i + 1).ToString(), PlayData.Instance.guildQuestInfo.dictList[i].dictData, PlayData.Instance.guildQuestInfo.dictList[i].dfaData);
                }

                //ロードした辞書が0の場合ロード失敗からのエラー
                if (JuliusManager.Instance.GetLoadDictionarys.Count <= 0)
                {
                    UnityEngine.Debug.Log("辞書がロードできなかった");
                    temp = false;
                }
                else
                {
                    // The log compares the loaded count with the requested count, because some
                    // entries may fail to load while others succeed.
                    UnityEngine.Debug.Log("ロードした辞書の件数:" + JuliusManager.Instance.GetLoadDictionarys.Count + "/" + PlayData.Instance.guildQuestInfo.dictList.Count);
                    for (int i = 0; i < JuliusManager.Instance.GetLoadDictionarys.Count; i++)
                    {
                        // Every loaded dictionary is disabled right after loading. None of them is
                        // active when StartCommandCoroutine runs.
                        JuliusManager.Instance.DisableDictionary(JuliusManager.Instance.GetLoadDictionarys[i]);
                    }
                }

                //ロード出来ない場合エラー終了
                if (!temp)
                {
                    // The error entry pairs GetJuliusDictIndex() with 1 and is appended before the
                    // popup. The return that follows skips StartCommandCoroutine.
                    int[] array = { GetJuliusDictIndex(), 1 };
                    PlayData.Instance.GameResult.errorList.Add(array);
                    PopupManager.GetPopupSmall().GetComponent<PopupS_Controller>().OkPopup(PopupS_Controller.TitleType.Error,
                                                                                    PopupS_Controller.InfoLevel.Error, 
                                                                                    "Julius辞書の読込に失敗しました。", 
                                                                                    FatalError);                        //注意メッセージ
                    return;
                }
                StartCommandCoroutine();
            }
        }

        /// <summary>
        /// 中断するのを待つ
        /// </summary>
        protected override IEnumerator RetireConnect(RetireRequest request)
        {
            // When isConfirmGuildQuest is set, no retire request is sent. The flags are reset and
            // Home opens at once with Guild as the top page.
            if (PlayData.Instance.isConfirmGuildQuest)
            {
                PlayData.Instance.isPageTop = PlayData.Category.Guild;
                PlayData.Instance.isPlayGuildQuest = false;
                SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
            }
            else
            {           
                // If the request fails, the coroutine ends without resetting the flags or changing
                // scene.
                yield return isGuildApiData.GuildQuestRetire(request);
                if (isGuildApiData.isSuccess)
                {
                    PlayData.Instance.isPageTop = PlayData.Category.Guild;
                    PlayData.Instance.isPlayGuildQuest = false;
                    SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                }
            }
        }

        /// <summary>
        /// クエスト終了通信
        /// </summary>
        protected override IEnumerator EndConnect()
        {
            // The Result scene loads only after a successful end request. On failure nothing
            // further happens here.
            yield return isGuildApiData.GuildQuestEnd();
            if (isGuildApiData.isSuccess)
            {
                SceneChanger.LoadScene(SceneChanger.Scene.Result, SceneChanger.TransType.Loading);
            }
        }
    }
}
