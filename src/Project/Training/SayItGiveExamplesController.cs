/*
 * Runs the "give several answers" exercise: every question accepts more than one different correct
 * spoken answer within a 60-second limit, and the exercise always uses the quiz-style start
 * whatever mode is selected. The main coroutine loops over the question list, resets the
 * accepted-answer and pronunciation lists for each question, waits for input and records the
 * outcome. GiveExamplesProcess judges each recognition against the shared lists: a repeat of an
 * answer that was already accepted counts as wrong. Once the number of accepted answers reaches
 * questionNum, it sets isNext, which ends the wait in the main loop.
 */
using System.Collections;
using System.Collections.Generic;
using Project.Common;
using UnityEngine;
using UnityEngine.Events;

namespace Project.Training
{
    /// <summary>
    /// いろいろ答えるの処理
    /// </summary>
    public class SayItGiveExamplesController : MonoBehaviour
    {
        /// <summary> 正解回答内容 </summary>
        private List<string> m_answerList = new List<string>();

        /// <summary> エミー発音情報 </summary>
        private List<PhonemeInfo> m_phonemeInfoList = new List<PhonemeInfo>();

        //★再度発話追加
        protected string isOrgAnswerText = "";

        /// <summary> 『Sayitマネージャー』クラス </summary>
        private SayItManager m_sayItManager;

        // 出題内容
        private QuestionDetails m_questionDetails;

        /// <summary> 出題した問題数 </summary>
        private int m_questionNo;

        /// <summary>
        /// いろいろ答えましょう。の処理
        /// </summary>
        public IEnumerator PlayGiveExamples()
        {
            Debug.Log("-- SayItGiveExamplesController --");

            // The manager reference set here is also used by GiveExamplesProcess and
            // CheckAnswerText, so those only work after this coroutine has started.
            m_sayItManager = GetComponent<SayItManager>();

            // 制限時間を設定する
            m_sayItManager.SetTimeLimit(60f);
            // PackId stays fixed for the whole run; DictId is taken per question from each list
            // entry.
            m_sayItManager.PackId = PlayData.Instance.PlayGameId;

            if (PlayData.Instance.isDebugMemory == true)
            {
                Debug.Log("SayIt Load Memory InitEnd: " + PlayData.Instance.GetMemory().ToString());
            }

            // The question number advances for every entry, including ones skipped for missing
            // details, so numbers match positions in the list.
            m_questionNo = 1;
            foreach (var i in PlayData.Instance.PlayGameInfo.questionInfo.questionList)
            {
                System.GC.Collect();
                Debug.Log("★第 " + m_questionNo + " 問★");
                // 発音情報を初期化する
                m_phonemeInfoList = new List<PhonemeInfo>();
                // Accepted answers are reset for each question, so duplicates are only rejected
                // within one question.
                m_answerList = new List<string>();

                // 「問題」の初期状態をセットする
                m_sayItManager.SetRetirePart(m_questionNo);
                // Together with PackId, this dictionary id selects the details and the answer list
                // used by the judge.
                m_sayItManager.DictId = i.dictionaryId;

                // 出題内容を取得する
                m_questionDetails = m_sayItManager.GetQuestionDetails(m_sayItManager.PackId, m_sayItManager.DictId);
                // Missing details show an error popup, wait until it closes, and skip the entry
                // without adding anything to answerList.
                if (m_questionDetails == null)
                {
                    var text = m_questionNo + "問目の出題内容が取得できませんでした。";
                    PopupManager.ShowErrorPopup(text, () => PopupManager.ReleasePopup());
                    while (PopupManager.IsExistErrorPopUp()) yield return null;
                    m_questionNo++;
                    continue;
                }
                // The index recorded here is used at the end of the question to disable the same
                // dictionary.
                m_sayItManager.SetJuliusDictIndex(m_questionNo);
                // キャラ台詞をセットする
                m_sayItManager.SetCharSentence(
                    "Emmy",
                    "Say it in English.",
                    "英語で言いましょう。");
                // モデルのアニメーションを「初期」に戻す
                if (PlayData.Instance.isOrganization == true)
                {
                    ModelManager.ChangeAnimation("EmmyTeacher", "F01W01");
                }
                else
                {
                    ModelManager.ChangeAnimation("Emmy", "F01W01");
                }

                // モードごとの共通処理を実行する
                // 待ち処理、題材表示など
                yield return m_sayItManager.SetQuestionType(m_sayItManager.PackId, m_sayItManager.DictId, i);
                // [出題モード：クイズ] の処理を行う

                m_sayItManager.EnabeleDictAndStartJulius(m_questionNo, false);

                // Recognition is already running when the countdown starts, because the dictionary
                // was enabled just before.
                yield return m_sayItManager.InitializeCountDown();

                // 制限時間まで待つ
                yield return m_sayItManager.WaitingForInput();

                //正解データを追加する
                if (m_sayItManager.isNext == true)
                {
                    //回答リストに記録
                    PlayData.Instance.GameResult.answerList.Add(new int[] { 1 });
                }
                else if (m_sayItManager.isTimeOut == true)
                {
                    //回答リストに記録
                    PlayData.Instance.GameResult.answerList.Add(new int[] { 0 });
                    // Reached only when isNext is false. The time-out is checked before the skip,
                    // so each question adds at most one entry to answerList, and a question with
                    // none of the three flags set adds none.
                    OrgPlayError _error = new OrgPlayError();
                    _error.Id = m_questionDetails.wordId;
                    _error.answerEn = m_questionDetails.answerEn;
                    _error.answerJp = m_questionDetails.answerJp;
                    _error.errorEn = "";
                    _error.errorJp = "";
                    _error.score = 0;
                    _error.isNo = m_questionNo;
                    _error.VoiceText = m_questionDetails.voiceText;
                    PlayData.Instance.GameResult.orgPlayError.Add(_error);

                    if (PlayData.Instance.isOrganization == true)
                    {
                        ModelManager.ChangeAnimation("EmmyTeacher", "F06M09");
                    }
                    else
                    {
                        ModelManager.ChangeAnimation("Emmy", "F06M09");
                    }
                }
                else if (m_sayItManager.isSkip == true)//スキップしたとき
                {
                    if (m_sayItManager.isSkip == true)
                    {
                        // SkipPart keeps the number of the skipped question, and isSkip is cleared
                        // so that the next question does not start as skipped.
                        PlayData.Instance.SkipPart = m_questionNo;
                        m_sayItManager.isSkip = false;
                    }

                    //回答リストに記録
                    PlayData.Instance.GameResult.answerList.Add(new int[] { 0 });
                    OrgPlayError _error = new OrgPlayError();
                    _error.Id = m_questionDetails.wordId;
                    _error.answerEn = m_questionDetails.answerEn;
                    _error.answerJp = m_questionDetails.answerJp;
                    _error.errorEn = "";
                    _error.errorJp = "";
                    _error.score = 0;
                    _error.isNo = m_questionNo;
                    _error.VoiceText = m_questionDetails.voiceText;
                    PlayData.Instance.GameResult.orgPlayError.Add(_error);

                    if (PlayData.Instance.isOrganization == true)
                    {
                        ModelManager.ChangeAnimation("EmmyTeacher", "F05M13");
                    }
                    else
                    {
                        ModelManager.ChangeAnimation("Emmy", "F05M13");
                    }

                    // Only the skip path waits 1.5 seconds after its animation; the answered and
                    // time-out paths go straight on.
                    yield return new WaitForSeconds(1.5f);
                }

                // 音素リストに値が存在する場合、保存する
                if (m_sayItManager.isPhonemeSend == true && m_phonemeInfoList.Count > 0)
                {
                    // An entry with an empty phoneme waits one frame and is then added like the
                    // others.
                    foreach (PhonemeInfo info in m_phonemeInfoList)
                    {
                        if (string.IsNullOrEmpty(info.phoneme))
                            yield return null;

                        PlayData.Instance.AddPhonemeInfo(info);
                        Debug.Log("音素を追加 part:" + info.part + " 正解:" + info.isCorrect + " 内容:" + info.phoneme);
                    }
                }

                // キャラ台詞欄を空欄にする
                m_sayItManager.SetCharSentence("", "", "");

                // エミー音声終了を待つ
                yield return new WaitWhile(() => m_sayItManager.IsEvaluating);

                // Recognition is stopped only after evaluation has finished, and the dictionary
                // for this question is disabled before the next one is enabled.
                yield return m_sayItManager.StopJulius();
                JuliusManager.Instance.DisableDictionary(JuliusManager.Instance.GetLoadDictionarys[m_sayItManager.GetJuliusDictIndex()]);
                // 正解状態を解除する
                m_sayItManager.isNext = false;
                // isNext has just been cleared, so the next question starts unanswered before the
                // number moves on.
                m_questionNo++;
            }

            // 結果画面にいく
            yield return m_sayItManager.GotoResult();

            // 終了処理
            yield return m_sayItManager.EndSayIt();
        }

        /// <summary>
        /// いろいろ答えましょう。の正誤判定処理
        /// </summary>
        public IEnumerator GiveExamplesProcess()
        {
            // Countdown is held off while recognition is judged and turned on again after a
            // wrong answer or a correct answer that still needs more answers.
            m_sayItManager.isCountDown = false;          //音声認識終了後にカウントダウンを開始する設定（外部入力用）

            // 「いろいろ答える」を実行したときの Julius チェック
            // 結果は m_sayItManager へ代入される
            string answer = "";
            // The judge fills answer through the second callback; an empty string means nothing
            // matched.
            yield return m_sayItManager.JuliusCheckForGiveExample(m_sayItManager.PackId, m_sayItManager.DictId, m_sayItManager.GetQuestionDetailsList(m_sayItManager.PackId, m_sayItManager.DictId), (string x) => isOrgAnswerText = CheckAnswerText(x), (string x) => answer = x);
            // An answer counts only if it is non-empty and has not been accepted for this question
            // yet. For example, with ["apple"] already accepted, "apple" is wrong and "banana" is
            // right.
            if (m_answerList.Contains(answer) == false)
            {
                m_sayItManager.isSuccess = (string.IsNullOrEmpty(answer) == false);
            }
            else
            {
                m_sayItManager.isSuccess = false;
            }
            PhonemeInfo phonemeInfo = new PhonemeInfo(); ;
            // Polls once per frame until the recognizer has stamped its end-of-recording time;
            // MinValue means recording has not ended yet.
            while (JuliusManager.Instance.GetResult().GetEventTime(JuliusResult.EventTime.RecEnd) == System.DateTime.MinValue)
                yield return null;

            phonemeInfo.part = m_questionNo;
            yield return JuliusManager.Instance.GetResult().GetPhoneme((string r)=> phonemeInfo.phoneme = r);

            //音素情報は二個のため、それ以上あったら消す処理。
            while (2 < m_phonemeInfoList.Count)
            {
                // Before the new entry is merged, the list is cut back to at most two entries
                // using CheckMistakeInfo for this part.
                PhonemeInfo i = PlayData.Instance.CheckMistakeInfo(m_phonemeInfoList, phonemeInfo.part);
                m_phonemeInfoList.Remove(i);
            }

            if (m_sayItManager.isSuccess == true)
            {
                // OK だった場合

                phonemeInfo.isCorrect = true;

                //前に不正解の音素情報を送信対象に挙げていたら、消す処理
                PhonemeInfo info = PlayData.Instance.CheckMistakeInfo(m_phonemeInfoList, phonemeInfo.part);
                // A correct answer replaces any earlier wrong entry for the same part.
                if (info != null)
                    m_phonemeInfoList.Remove(info);

                m_sayItManager.Evaluation((int)PlayData.Instance.Score);

                if (PlayData.Instance.isOrganization == true)
                {
                    ModelManager.ChangeAnimation("EmmyTeacher", "F02M03");
                }
                else
                {
                    ModelManager.ChangeAnimation("Emmy", "F02M03");
                }
                // The accepted answer string is passed on so the correct-answer step can show it.
                yield return m_sayItManager.Answer(SayItManager.AnswerType.CorrectAns,      // 正解フラグ
                                                   answer);                                     // 回答された文字列

                // 正解回答をリストに格納する
                m_answerList.Add(answer);
                // The manager always receives the full list of answers accepted so far.
                m_sayItManager.SetAnswerForGiveExample(m_answerList);

                // 残り回答数を確認する
                if (PlayData.Instance.PlayGameInfo.questionInfo.questionNum == m_answerList.Count)
                {
                    // もう、回答がない場合は先に進む
                    m_sayItManager.isNext = true;
                }
                else
                {
                    // 回答の為、再講義
                    m_sayItManager.ReStartJulius(false);
                    // The number of answers needed is questionNum from the play data, the same for
                    // every question. For example, with 3 needed, the second accepted answer
                    // restarts recognition and the countdown, and the third sets isNext and leaves
                    // the countdown off.
                    m_sayItManager.isCountDown = true;
                    Debug.Log("-- 音声入力受付再開 --");
                }
            }
            else
            {
                // NG だった場合
                yield return m_sayItManager.FailedProccess();
                // The failure step runs to the end before the countdown resumes, so the countdown
                // stays stopped while that step runs.
                m_sayItManager.isCountDown = true;
            }

            Debug.Log("SayItGiveExamplesController: SetButtonLock");
            // Buttons are unlocked after every judged answer, whether it is right or wrong.
            m_sayItManager.SetButtonLock(false);

            // idx stays 0 when no entry matches, so the first entry is removed in that case.
            int idx = 0;

            // 発音情報
            if (m_phonemeInfoList.Count == 2)
            {
                // With two entries, the last one whose correctness matches the new entry is
                // removed.
                for (int i = 0; i < m_phonemeInfoList.Count; ++i)
                {
                    // OK だった場合
                    if (phonemeInfo.isCorrect == true)
                    {
                        if (m_phonemeInfoList[i].isCorrect == true)
                            idx = i;
                    }
                    // NG だった場合
                    else
                    {
                        if (m_phonemeInfoList[i].isCorrect == false)
                            idx = i;
                    }
                }
                m_phonemeInfoList.RemoveAt(idx);
            }
            else if (m_phonemeInfoList.Count == 1)
            {
                // A single entry is dropped only when its correctness matches the new one. For
                // example, [correct] plus a new wrong entry becomes [correct, wrong].
                if (phonemeInfo.isCorrect == m_phonemeInfoList[0].isCorrect)
                {
                    m_phonemeInfoList.RemoveAt(0);
                }
            }
            // The new entry is always appended here, so the list holds at most three entries until
            // the next trim.
            m_phonemeInfoList.Add(phonemeInfo);
        }

        //★再度発話追加
        private string CheckAnswerText(string _text)
        {
            //正解時は各Julius関数で取得したテキストを優先します
            if (m_sayItManager.isSuccess)
            {
                // After a success, the stored text from that success is kept; otherwise the latest
                // recognized text replaces it.
                return this.isOrgAnswerText;
            }
            return _text;
        }
    }
}
