/*
 * Runs one lightning touch game from setup to submission. Play loads the questions, prebuilds a
 * result row per question, waits for the start touch, then awaits PlayQuestion for each question.
 * carutaTap, called by the cards, writes the tapped card's index into m_tapCount, which ends
 * PlayQuestion's wait, and Correct then scores the answer into the running totals. EndConnect
 * turns the result rows into game records, sends them, and on success stores the totals and loads
 * the result scene. Result rows are indexed by m_currentQuestion, so they must be built in the
 * order the questions are played.
 */
using System.Collections;
using System.Collections.Generic;
using Project.Common;
using Project.Home;
using UnityEngine;
using UnityEngine.UI;

namespace Project.LightningGame
{
    /// <summary>
    /// 瞬間タッチ（ライトニング）ゲームの進行: 問題を順に出し、制限時間内にタッチしたかるたで正誤と点数を決め、
    /// 全問（組織版は3回のミスでも）終わったら結果を送って結果画面へ
    /// </summary>
    public class LightningGameButtonController : MonoBehaviour
    {
        private const int WAITING = -2;     // まだタッチされていない
        private const int TIME_UP = -1;     // 時間切れ
        private const int ORG_MISS_MAX = 3; // 組織版のゲームオーバーになるミス数

        [SerializeField] Transform m_answerCanvas = null;
        [SerializeField] GameObject m_carutaPrefab = null;
        [SerializeField] int m_maxAnswerPanelNum = 5;
        [SerializeField] Text m_questionText = null;
        [SerializeField] Text m_questionNumberText = null;
        [SerializeField] LiohitningGameEvalmarkController m_evalmark = null;

        private int totalScore = 0;      // 合計点
        private int score = 0;           // 基礎点の合計
        private int MaxComboCount = 0;
        private int lighningScore = 0;   // ボーナス点の合計
        private int lighningCount = 0;   // ボーナス_1 の回数
        private int lighningCount2 = 0;  // ボーナス_2 の回数
        private int CorrectCount = 0;
        /// <summary>
        /// Correct answers in a row; a miss resets it to zero.
        /// </summary>
        private int ComboCount = 0;
        private int isMissCount = 0;

        private LightningDataManager m_dataManager;
        private MiniGameApiData m_miniGameApiData;
        private AudioSource m_audioSource;
        private List<Question> m_questionList;
        private List<LightningCarutaData> m_carutas = new List<LightningCarutaData>();
        private int m_currentQuestion = 0;
        /// <summary>
        /// Holds WAITING, TIME_UP or, from 0 up, the index of the tapped card.
        /// </summary>
        private int m_tapCount = WAITING;

        private void Start()
        {
            StartCoroutine(Play());
        }

        private IEnumerator Play()
        {
            PlayData.Instance.GameResultClear();
            m_dataManager = gameObject.AddComponent<LightningDataManager>();
            m_miniGameApiData = gameObject.AddComponent<MiniGameApiData>();
            m_audioSource = gameObject.AddComponent<AudioSource>();
            // On a failed load, the player sees the error after a second and returns home; no
            // question is played.
            if (!m_dataManager.Init())
            {
                yield return new WaitForSeconds(1f);
                PopupManager.ShowErrorPopup(m_dataManager.errorMessage, () =>
                {
                    PopupManager.ReleasePopup();
                    SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                });
                yield break;
            }
            PlayData.Instance.GameResult.Noruma = (int)m_dataManager.isQuestionParameter.isPercent;

            m_questionList = new List<Question>(m_dataManager.isQuestions);
            // Questions are shuffled unless the debug flag is set or the shuffle parameter is 0.
            if (!PlayData.Instance.isQuestRandomDebug && m_dataManager.isQuestionParameter.isQuestionShuffle != 0)
            {
                m_questionList.Shuffle();
            }
            // 出題順に結果の行を作る（時間は制限時間、正解したときだけ答えた時間に置き換える）
            for (int i = 0; i < m_questionList.Count; i++)
            {
                var row = new OrgPlayError();
                row.Id = m_questionList[i].isCorrect;
                row.isString = string.IsNullOrEmpty(m_questionList[i].isString) ? m_questionList[i].isVoiceText : m_questionList[i].isString;
                row.answerEn = m_dataManager.GetCarutaText(m_questionList[i].isCorrect);
                row.answerJp = "";
                row.errorEn = "";
                row.errorJp = "";
                // Every row starts as if time ran out. Only a correct answer or a wrong tap
                // overwrites the times, so rows of unplayed questions keep the limit.
                row.time = m_dataManager.isQuestionParameter.isTime;
                row.realTime = m_dataManager.isQuestionParameter.isTime;
                row.isNo = i + 1;
                row.VoiceText = m_questionList[i].isVoiceText;
                row.lightningIsNo = m_questionList[i].IsNo;
                PlayData.Instance.GameResult.orgPlayError.Add(row);
            }

            // A fixed pool of cards made once and reused by every question; it also caps how many
            // choices a question can show.
            for (int i = 0; i < m_maxAnswerPanelNum; i++)
            {
                var caruta = Instantiate(m_carutaPrefab, m_answerCanvas, false).GetComponent<LightningCarutaData>();
                caruta.init();
                caruta.context = this;
                caruta.gameObject.SetActive(false);
                m_carutas.Add(caruta);
            }
            m_questionText.text = "";

            var touch = ResourceAccessor.GetPrefab("root_touch_to_start_layout_root", transform);
            // Unity reports a destroyed object as null, so this waits, one frame at a time, until
            // the start prompt is destroyed.
            while (touch != null)
            {
                yield return null;
            }

            for (m_currentQuestion = 0; m_currentQuestion < m_questionList.Count; m_currentQuestion++)
            {
                yield return PlayQuestion(m_questionList[m_currentQuestion]);
                // Checked after each question, so in the organisation version the third miss ends
                // the loop and the remaining rows are never played.
                if (PlayData.Instance.isOrganization && isMissCount >= ORG_MISS_MAX)
                {
                    break;
                }
            }
            yield return EndConnect();
        }

        /// <summary>
        /// 一問: かるたを並べて問題を読み上げ、タッチか時間切れを待って採点する
        /// </summary>
        private IEnumerator PlayQuestion(Question question)
        {
            if (m_questionNumberText != null)
            {
                m_questionNumberText.text = (m_currentQuestion + 1) + "/" + m_questionList.Count;
            }
            m_questionText.text = question.isString;

            // The correct id always comes first, then incorrect ids in their order until the count
            // reaches isSelect or the pool size. With isSelect 4, a pool of 5 and 6 incorrect ids,
            // the correct id plus the first three incorrect ones are used.
            var ids = new List<int> { question.isCorrect };
            foreach (int id in question.isIncorrect)
            {
                if (ids.Count < question.isSelect && ids.Count < m_carutas.Count) ids.Add(id);
            }
            ids.Shuffle();
            for (int i = 0; i < m_carutas.Count; i++)
            {
                LightningCarutaData caruta = m_carutas[i];
                // Cards past the chosen ids are hidden and disabled. isCount is the card's slot,
                // which carutaTap receives back.
                bool isUse = i < ids.Count;
                caruta.gameObject.SetActive(isUse);
                caruta.isEnable = isUse;
                if (isUse)
                {
                    caruta.isId = ids[i];
                    caruta.isCorrect = ids[i] == question.isCorrect;
                    caruta.isCount = i;
                    caruta.isText.text = m_dataManager.GetCarutaText(ids[i]);
                }
            }
            // The voice starts in parallel and its result is ignored, so the timer below runs
            // while it plays.
            StartCoroutine(m_dataManager.PlayQuestionVoice(question, m_audioSource, result => { }));

            float limit = m_dataManager.isQuestionParameter.isTime;
            float elapsed = 0f;
            m_tapCount = WAITING;
            // carutaTap sets m_tapCount between frames. Otherwise elapsed is capped at the limit
            // and TIME_UP ends the wait, so a time-up row reports exactly the limit.
            while (m_tapCount == WAITING)
            {
                elapsed += Time.deltaTime;
                if (elapsed >= limit)
                {
                    elapsed = limit;
                    m_tapCount = TIME_UP;
                }
                yield return null;
            }
            // Disabled as soon as the wait ends; carutaTap refuses disabled cards.
            foreach (var caruta in m_carutas)
            {
                caruta.isEnable = false;
            }

            OrgPlayError row = PlayData.Instance.GameResult.orgPlayError[m_currentQuestion];
            if (m_tapCount >= 0 && m_carutas[m_tapCount].isCorrect)
            {
                yield return Correct(row, elapsed);
            }
            else
            {
                // A time-up keeps the row's correct id and limit times. A wrong tap records the
                // tapped card's id, its text and the real elapsed time.
                row.crrect = false;
                if (m_tapCount >= 0)
                {
                    row.Id = m_carutas[m_tapCount].isId;
                    row.errorEn = m_carutas[m_tapCount].isText.text;
                    row.realTime = elapsed;
                }
                isMissCount++;
                ComboCount = 0;
                if (m_evalmark != null) yield return m_evalmark.Incorect();
            }
            foreach (var caruta in m_carutas)
            {
                caruta.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 正解: 基礎点（残り時間で最大2倍）に速さのボーナスとコンボ（それまでの連続正解数倍）を足す。語彙ゲームと同じ採点
        /// </summary>
        private IEnumerator Correct(OrgPlayError row, float elapsed)
        {
            Parameter parameter = m_dataManager.isParameter;
            float limit = m_dataManager.isQuestionParameter.isTime;
            CorrectCount++;
            // Base points scale from double at time zero to single at the limit, rounded: 100
            // points, a 10 s limit and 2.5 s elapsed give 100 × 1.75 = 175.
            int baseScore = (int)(parameter.isBasePoint * (1 + (limit - elapsed) / limit) + 0.5f);
            int bonus = 0;
            int bonusType = 0;
            // The isBaseTime2 tier is tested first, so an answer under both thresholds gets only
            // bonus 2.
            if (elapsed < parameter.isBaseTime2)
            {
                bonus = parameter.isBonusPoint2;
                bonusType = 2;
                lighningCount2++;
            }
            else if (elapsed < parameter.isBaseTime)
            {
                bonus = parameter.isBonusPoint;
                bonusType = 1;
                lighningCount++;
            }
            // Only positive bonuses count towards lighningScore, while the total adds the bonus as
            // it is.
            lighningScore += Mathf.Max(0, bonus);
            score += baseScore;
            // The combo part uses the streak before this answer, so the first correct answer in a
            // row adds nothing and the third adds twice isComboBase. The total is capped at
            // 9,999,999.
            totalScore = Mathf.Min(9999999, totalScore + baseScore + bonus + parameter.isComboBase * ComboCount);

            row.time = elapsed;
            row.realTime = elapsed;
            row.crrect = true;
            // Recorded before the increment, so three correct answers in a row leave it at 2, the
            // largest multiplier used.
            MaxComboCount = Mathf.Max(MaxComboCount, ComboCount);
            ComboCount++;

            if (m_evalmark != null)
            {
                if (bonusType == 0) yield return m_evalmark.Corect(elapsed, ComboCount - 1);
                else if (bonusType == 2) yield return m_evalmark.Corect2(elapsed, ComboCount - 1);
                else yield return m_evalmark.Corect1(elapsed, ComboCount - 1);
            }
        }

        /// <summary>
        /// かるたがタッチされた（isCount は並びの番号）
        /// </summary>
        public void carutaTap(int inCount)
        {
            // Accepts only the first tap of a question, and only on an enabled card in range.
            if (m_tapCount != WAITING || inCount < 0 || inCount >= m_carutas.Count || !m_carutas[inCount].isEnable)
            {
                return;
            }
            PlayData.Instance.GameResult.orgPlayError[m_currentQuestion].isAnser = m_carutas[inCount].isText.text;
            m_tapCount = inCount;
        }

        /// <summary>
        /// 結果を送り、結果画面へ（失敗したらこの画面のまま）
        /// </summary>
        private IEnumerator EndConnect()
        {
            float totalTime = 0f;
            int missCount = 0;
            foreach (OrgPlayError row in PlayData.Instance.GameResult.orgPlayError)
            {
                var game = new OrgGame();
                game.Id = row.Id;
                // Times go out as whole milliseconds, truncated: 2.3456 s becomes 2345.
                game.timeUp = (int)(row.time * 1000);
                game.Count = row.crrect ? 1 : 0;
                // Sums every row, so unplayed rows add the full limit.
                totalTime += row.time;
                if (PlayData.Instance.isOrganization)
                {
                    string answer = row.isAnser;
                    if (!row.crrect)
                    {
                        // A non-correct row after three earlier misses is marked game over.
                        // Otherwise, a real time at or over the limit marks a time-up, and only a
                        // wrong tap keeps its answer. With misses on rows 2, 4 and 5, any later
                        // row that is not correct reads game over.
                        answer = missCount >= ORG_MISS_MAX ? "ゲームオーバー（未回答）" : row.realTime >= m_dataManager.isQuestionParameter.isTime ? DefineText.ANSWER_TEXT_TIMEUP : answer;
                        missCount++;
                    }
                    PlayData.Instance.AddORGameInfo(game);
                    PlayData.Instance.AddORGameInfo2(row.isNo, game.Count, game.timeUp, row.isString, row.answerEn, answer);
                }
                else
                {
                    PlayData.Instance.AddGameInfo(game);
                }
            }
            // Adds 5 ms before truncating, so 12.3 s of rows is sent as 12305.
            PlayData.Instance.AddMinigameTotalTime((int)((totalTime + 0.005) * 1000));

            if (PlayData.Instance.isOrganization)
            {
                yield return m_miniGameApiData.MiniGameEnd2ORG();
            }
            else
            {
                yield return m_miniGameApiData.MiniGameEnd2(totalScore);
            }
            if (m_miniGameApiData.isSuccess)
            {
                PopupManager.ReleasePopup();
                PlayData.Instance.MiniGameEnd.score = score;
                PlayData.Instance.MiniGameEnd.totalScore = totalScore;
                PlayData.Instance.MiniGameEnd.comboCount = MaxComboCount;
                PlayData.Instance.MiniGameEnd.lighningScore = lighningScore;
                PlayData.Instance.MiniGameEnd.lighningCount = lighningCount;
                PlayData.Instance.MiniGameEnd.lighningCount2 = lighningCount2;
                // The combo share is derived as the total minus base and bonus points, floored at
                // zero.
                PlayData.Instance.MiniGameEnd.comboScore = Mathf.Max(0, totalScore - score - lighningScore);
                SceneChanger.LoadScene(PlayData.Instance.isOrganization ? SceneChanger.Scene.ResultORG : SceneChanger.Scene.Result, SceneChanger.TransType.Loading);
            }
        }
    }
}
