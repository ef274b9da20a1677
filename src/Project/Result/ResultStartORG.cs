/*
 * Builds the result screen by instantiating one of two result layout prefabs under
 * uGuiCanvas/Main, chosen by IsSolvitraFlag. When a result-effect debug mode is set in PlayData,
 * Start first fills PlayData with made-up data. That data covers the quest result, reward, thirty
 * per-question entries and the mini-game scores, so the screen can be shown without a real play.
 * The debug data is written before either prefab is created.
 */
using Project.Common;
using UnityEngine;

namespace Project.Result
{
    /// <summary>
    /// リザルト画面開始クラス
    /// </summary>
    public class ResultStartORG : MonoBehaviour
    {
        /// <summary>
        /// 開始処理
        /// </summary>
        private void Start()
        {
            //演出確認
            if (PlayData.Instance.isResultEffectDebug != PlayData.ResultEffect.non)
            {
                // This is called before either layout prefab is instantiated.
                DebugResult();
            }

            // The with-collaboration flag picks the Solvitra layout. Both layouts are parented to
            // uGuiCanvas/Main, so that object must exist in the scene.
            if (PlayData.Instance.IsSolvitraFlag)//withコラボ
            {
                //リザルト演出レイアウトを作る
                ResourceAccessor.GetPrefab("root_group_result_Solvitra_layout_root", GameObject.Find("uGuiCanvas/Main").transform);
            }
            else
            {
                //リザルト演出レイアウトを作る
                ResourceAccessor.GetPrefab("root_group_result_layout_root", GameObject.Find("uGuiCanvas/Main").transform);
            }
        }

        /// <summary>
        /// デバッグリザルト
        /// </summary>
        private void DebugResult()
        {
            // The content case is forced to LIGHTNING, so each per-question score below takes the
            // final branch.
            PlayData.Instance.PlayGameInfo.isOrgCase = WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING;

            Debug.Log("デバッグ用リザルト画面");

            //デバッグ用クエスト結果
            StudyEnd studyEnd = new StudyEnd();
            // Unity's int Random.Range excludes its maximum. So lpt is 1 to 3, and both item
            // numbers are 0 to 99.
            studyEnd.lpt = Random.Range(1, 4);                                      //LPT
            PlayData.Instance.SelectedSayItMode = PlayData.SayItMode.Check;         //演出モード
            studyEnd.middleItemNo = Random.Range(0, 100);                           //クエストNo
            studyEnd.middleItemName = "Debug";                                      //クエスト名
            studyEnd.smallItemNo = Random.Range(0, 100);                            //キャラNo
            studyEnd.smallItemName = "演出確認用";                                  //キャラ名
            studyEnd.pronunciationEval = 1;                                         //発音評価
            studyEnd.impressionEval = 1;                                            //印象評価
            studyEnd.fluencyEval = 1;                                               //流暢さ評価
            studyEnd.talkEval = -1;                                                  //会話度評価
            // The default of 1 is kept for RankS and for any mode not listed in the switch. A and
            // B share 2, C and D share 3, and Skip gives 4.
            studyEnd.judgement = 1;                                                 //ランク
            switch (PlayData.Instance.isResultEffectDebug)
            {
                case PlayData.ResultEffect.RankS:
                    studyEnd.judgement = 1;
                    break;
                case PlayData.ResultEffect.RankA:
                case PlayData.ResultEffect.RankB:
                    studyEnd.judgement = 2;
                    break;
                case PlayData.ResultEffect.RankC:
                case PlayData.ResultEffect.RankD:
                    studyEnd.judgement = 3;
                    break;
                case PlayData.ResultEffect.Skip:
                    studyEnd.judgement = 4;
                    break;
            }

            Reward reward = new Reward();                                           //報酬
            reward.itemType = 1;                                                    //達成報酬があるかどうか
            reward.pointType = 1;                                                   //英語ポイント
            reward.pointNum = 100;                                                  //ポイント数
            studyEnd.reward = reward;

            studyEnd.getExp = 0;                            //獲得エキスパート
            studyEnd.isLevelUp = 0;                         //レべルアップしたか
            studyEnd.levelUpReward = new LevelUpReward();   //レベルアップ報酬

            studyEnd.correctNum = 4;    //正解数
            studyEnd.questionsNum = 5;  //設問数
            studyEnd.bestTime = 450;    //ベストタイム
            studyEnd.averageTime = 0;   //平均タイム
            studyEnd.bestAverageTime = 0;   //ベスト平均タイム

            // The debug StudyEnd is stored only after every field above is filled.
            PlayData.Instance.StudyEnd = studyEnd;

            //GameResultのデバッグ用データ作成
            PlayData.Instance.GameResult.orgPlayError.Clear();

            // This counts rolls of 0 or 1, not correct answers. The first ten such rolls become
            // wrong answers and any later ones stay correct.
            int correctCount = 0;
            for (int i = 0; i < 30; i++)
            {
                OrgPlayError org = new OrgPlayError();
                org.Id = 0;
                org.answerEn = "e i g o tetetetetetee tetetetetetet tete tet et et e te te te te tet teteetetetetete tete" + i.ToString();  //knowledgeQuiz->choice->answer(english)
                org.answerJp = "日本語\u3000テスト \u3000テスト \u3000テスト  \u3000テスト \u3000テスト \u3000テスト \u3000テスト \u3000テスト \u3000テスト \u3000テスト \u3000テスト \u3000テスト" + i.ToString();  //knowledgeQuiz->choice->answer(japanese)
                org.errorEn = "e i g o error" + i.ToString();     //knowledgeQuiz->choice->errorMessage(english)
                org.errorJp = "日本語\u3000テスト error" + i.ToString();       //knowledgeQuiz->choice->errorMessage(japanese)

                // Score ranges differ by case. SENTENCESCRAMBLE gives 2 to 9, and PHONICSFESTIVAL
                // gives 0 because the max is excluded. Any other case, including the LIGHTNING
                // forced above, gives 0 to 99.
                if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
                {
                    org.score = Random.Range(2,10);  //順番点
                }
                else if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.PHONICSFESTIVAL)
                {
                    org.score = Random.Range(0,1);  //発音点
                }
                else
                {
                    org.score = Random.Range(0,100);  //発音点
                }

                org.isNo = i + 1;    //タッチ番号
                // The float overload includes both ends, so time lies between 0.1 and 10. realTime
                // starts as a copy of it.
                org.time = Random.Range(0.1f, 10f);       //タイマー
                org.realTime = org.time;  //タイマー

                // A roll of 0 or 1 comes up about one time in five. For example, with twelve such
                // rolls in 30 entries, the first ten are wrong and the last two are correct.
                int temp = Random.Range(0, 10);

                //一定以上不正解がいなければ強制不正解にする
                if (temp == 0)
                {
                    if (correctCount < 10)
                    {
                        org.crrect = false;  //正解かどうか
                        // A roll of 0 sets both timers to 10. A roll of 1 below sets only time, so
                        // realTime keeps its random value.
                        org.time = 10f;     //タイマー
                        org.realTime = 10f;     //リアルタイマー
                    }
                    else
                    {
                        org.crrect = true;  //正解かどうか
                    }
                    correctCount++;
                }
                else if (temp == 1)
                {
                    if (correctCount < 10)
                    {
                        org.crrect = false;  //正解かどうか
                        org.time = 10f;     //タイマー
                    }
                    else
                    {
                        org.crrect = true;  //正解かどうか
                    }
                    correctCount++;
                }
                else
                {
                    org.crrect = true;  //正解かどうか
                }
                PlayData.Instance.GameResult.orgPlayError.Add(org);
            }

            //プレー時間計算
            //任務用
            PlayData.Instance.GameResult.minigameTotalItme = 451;

            //ミニゲーム用リザルト
            //ミニゲーム終了処理
            PlayData.Instance.MiniGameEnd.comboCount = 100;                 //！スコア用
            // The mini-game end and start values are fixed, unlike the random per-question data,
            // so every debug run shows the same totals.
            PlayData.Instance.MiniGameEnd.comboScore = 100000;              //！スコア用
            PlayData.Instance.MiniGameEnd.lighningCount = 100;              //！スコア用
            PlayData.Instance.MiniGameEnd.lighningCount2 = 100;              //！スコア用
            PlayData.Instance.MiniGameEnd.lighningScore = 100000;            //！スコア用
            PlayData.Instance.MiniGameEnd.timeBonusScore = 0;               //！スコア用
            PlayData.Instance.MiniGameEnd.score = 1000000;                          //！スコア用
            PlayData.Instance.MiniGameEnd.totalScore = 90090099;                    //！スコア用
            PlayData.Instance.MiniGameStart.levelMagnification = 10.0f;    //！スコアをレベル補正をかけたもの
        }
    }
}
