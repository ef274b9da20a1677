/*
 * Runs a spoken multiple-choice quiz: for each question in the current game info it loads the
 * answer choices, shows them, starts Julius speech recognition and a countdown, then records the
 * outcome in PlayData. PlayToeicQuiz is the per-question loop, and SayItManager does most of the
 * work for it. ToeicQuizJuliusJudge hands its results back to the loop only through fields:
 * m_toeicQuizResult, m_selectText, isOrgAnswerText, m_phonemeInfoList, and the manager's isSuccess
 * and isNext flags. The loop reads them after WaitingForInput returns. ToeicQuizJuliusJudge uses
 * m_sayItManager and m_questionDetailsList, so it only works once PlayToeicQuiz has started and
 * loaded a question.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Project.Common;
using UnityEngine.Events;

namespace Project.Training
{
    /// <summary>
    /// 話してみようトレーニング　コントローラー
    /// </summary>
	public class SayItToeicQuizController : MonoBehaviour
    {
        /// <summary>話してみようの管理クラス</summary>
        private SayItManager m_sayItManager;

        /// <summary>
        /// Reloaded for every question. Its Count chooses the 2- or 3-choice layout, and the entry
        /// whose choice is "OK" is treated as the correct answer.
        /// </summary>
        private List<QuestionDetails> m_questionDetailsList = new List<QuestionDetails>();

        /// <summary>TOEICクイズスタート</summary>
        public IEnumerator PlayToeicQuiz()
        {
            Debug.Log("-- SayItToeicQuizController --");
            // m_sayItManager is assigned only here, so ToeicQuizJuliusJudge must not run before
            // this coroutine has started.
            m_sayItManager = GetComponent<SayItManager>();
            string sentenceEn = "";
            string sentenceJp = "";
            sentenceEn = "Say the correct sentence.";
            sentenceJp = "正しい文を言いましょう。";
            m_sayItManager.SetTimeLimit(30f);

            // PackId together with each question's DictId forms the key passed to
            // GetQuestionDetailsList and SetQuestionType.
            m_sayItManager.PackId = PlayData.Instance.PlayGameId;

            if (PlayData.Instance.isDebugMemory) Debug.Log("SayIt Load Memory InitEnd: " + PlayData.Instance.GetMemory());
            // Question numbers start at 1 and go up on every path, including questions that fail
            // to load, so the nth entry in questionList is always question n.
            m_questionNo = 1;
            foreach (var question in PlayData.Instance.PlayGameInfo.questionInfo.questionList)
            {
                System.GC.Collect();
                Debug.Log("★第 " + m_questionNo.ToString() + " 問★");

                //音素の初期化
                m_phonemeInfoList = new List<PhonemeInfo> { };
                // Clearing the phoneme list and the recognized text here stops values from the
                // previous question from being written into this question's records.
                isOrgAnswerText = "";
                m_sayItManager.SetRetirePart(m_questionNo);

                m_sayItManager.DictId = question.dictionaryId;

                m_questionDetailsList = m_sayItManager.GetQuestionDetailsList(m_sayItManager.PackId, m_sayItManager.DictId);
                // With no choices the question is abandoned after the error popup is dismissed,
                // and no answerList entry is added. Five questions with one failed load give only
                // four answer entries.
                if (m_questionDetailsList.Count == 0)
                {
                    PopupManager.ShowErrorPopup(m_questionNo.ToString() + "問目の出題内容が取得できませんでした。", PopupManager.ReleasePopup);
                    while (PopupManager.IsExistErrorPopUp())
                    {
                        yield return null;
                    }
                    m_questionNo++;
                    continue;
                }

                // The dictionary index comes from the question number. It must be set before
                // Julius is enabled below, and the same index is read back when the dictionary is
                // disabled at the end of the iteration.
                m_sayItManager.SetJuliusDictIndex(m_questionNo);
                m_sayItManager.SetCharSentence("Emmy", sentenceEn, sentenceJp);

                if (PlayData.Instance.isOrganization)
                {
                    ModelManager.ChangeAnimation("EmmyTeacher", "F01W01");
                }
                else
                {
                    ModelManager.ChangeAnimation("Emmy", "F01W01");
                }

                // Awaited so the question type is set up before recognition starts and the choices
                // appear.
                yield return m_sayItManager.SetQuestionType(m_sayItManager.PackId, m_sayItManager.DictId, question);

                m_sayItManager.EnabeleDictAndStartJulius(m_questionNo, false);

                SetChoiceSentence();

                yield return m_sayItManager.InitializeCountDown();

                //ユーザー発話ボタンを活性化
                m_sayItManager.SampleVoiceButtonSetValid(true);

                // Returns once the user has spoken, the time runs out or the question is skipped.
                // The flags checked afterwards were set during this wait, with isNext coming from
                // ToeicQuizJuliusJudge.
                yield return m_sayItManager.WaitingForInput();

                #region 模試用の処理
                if (PlayData.Instance.isOrganization)
                {
                    // The correct answer is looked up again for each question. If there is no "OK"
                    // entry, the organization record is only logged and never added.
                    m_questionDetails = null;
                    for (int i = 0; i < m_questionDetailsList.Count; i++)
                    {
                        if (m_questionDetailsList[i].choice.Equals("OK"))
                        {
                            m_questionDetails = m_questionDetailsList[i];
                            break;
                        }
                    }

                    if (m_questionDetails == null)
                    {
                        Debug.LogFormat("正解がないのでは・・・");
                    }

                    // textSourceStr first takes the raw recognized text; if converting it gives
                    // nothing or text containing PHWORD, it becomes the unrecognizable marker. The
                    // outcome branches below then overwrite it: a success with result 1 stores the
                    // correct English sentence and flag 1, a success with another result stores
                    // the matched choice, a timeout or skip stores its marker, and anything else,
                    // such as isNext without isSuccess, stores unrecognizable.
                    if (m_sayItManager.isNext || m_sayItManager.isTimeOut || m_sayItManager.isSkip)
                    {
                        if (m_questionDetails != null)
                        {
                            // 模試用の情報
                            int isOrgAnswer = 0;
                            string textSourceStr = "";
                            //Juluisで認識したテキストを格納
                            string juliusResultStr = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                            // ユーザーがマイクで発話した情報が格納されているのでプライベート変数から持たない.
                            if (!string.IsNullOrEmpty(isOrgAnswerText))
                            {
                                textSourceStr = isOrgAnswerText;
                                juliusResultStr = PlayData.ConvertUserSpeekingConstString(textSourceStr);
                                if (string.IsNullOrEmpty(juliusResultStr))
                                {
                                    textSourceStr = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                                }
                                else if (juliusResultStr.Contains(DefineText.PHWORD))
                                {
                                    Debug.Log(string.Format(DefineText.PHWORD_LOG, textSourceStr));
                                    textSourceStr = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                                }
                            }
                            Debug.LogFormat("ユーザー発話結果=" + textSourceStr);
                            Debug.LogFormat("Julius認識テキスト=" + juliusResultStr);

                            // A success counts only if no timeout or skip flag is also set, so a
                            // timeout wins over a late match.
                            if (m_sayItManager.isSuccess && m_sayItManager.isNext && !m_sayItManager.isTimeOut && !m_sayItManager.isSkip)
                            {
                                // 正解
                                if (m_toeicQuizResult == 1)
                                {
                                    isOrgAnswer = 1;
                                    textSourceStr = m_questionDetails.answerEn; // 答え合わせなので答えの英文をセットっす
                                }
                                else
                                {
                                    textSourceStr = m_selectText;
                                }
                            }
                            else if (m_sayItManager.isTimeOut)
                            {
                                textSourceStr = DefineText.ANSWER_TEXT_TIMEUP;
                            }
                            else if (m_sayItManager.isSkip)
                            {
                                textSourceStr = DefineText.ANSWER_TEXT_SKIP;
                            }
                            else
                            {
                                // ユーザー発音が聞き取れなかったパターン.
                                textSourceStr = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                            }          

                            // 模試用の差し込み処理
                            PlayData.Instance.AddORGQuestionInfo(isOrgAnswer, sentenceJp, m_questionDetails.answerEn, textSourceStr, juliusResultStr, m_questionNo);
                            Debug.Log("★正解・不正解フラグ = " + isOrgAnswer.ToString());
                            Debug.Log("★問題テキスト = " + sentenceJp);
                            Debug.Log("★正解テキスト = " + m_questionDetails.answerEn);
                            Debug.Log("★回答テキスト = " + textSourceStr);
                            Debug.Log("★Julius認識テキスト = " + juliusResultStr);
                            Debug.Log("★発話パート = " + m_questionNo.ToString());
                        }
                    }
                }
                #endregion

                //正誤チェックが終わった時点で次の問題に進む
                if (m_sayItManager.isNext)
                {
                    //正解の場合
                    if (m_toeicQuizResult == 1)
                    {
                        // Each judged question adds a one-element array, 1 for correct and 0 for
                        // wrong. A result other than 1 or 0 adds no entry but still closes the
                        // choices.
                        PlayData.Instance.GameResult.answerList.Add(new int[] { 1 });
                        if (PlayData.Instance.isOrganization)
                        {
                            ModelManager.ChangeAnimation("EmmyTeacher", "F02M03");
                        }
                        else
                        {
                            ModelManager.ChangeAnimation("Emmy", "F02M03");
                        }
                        // The correct-answer reaction plays before the choices are closed below.
                        yield return m_sayItManager.Answer(SayItManager.AnswerType.Correct, "");
                    }
                    //不正解の場合
                    else if (m_toeicQuizResult == 0)
                    {
                        //参考数値としての条件の排他を解除させる記述
                        PlayData.Instance.GameResult.answerList.Add(new int[] { 0 });

                        //不正解時の追加処理
                        OrgPlayError error;
                        // The "OK" entry is looked up here; without one, questionDetails
                        // stays null and no error entry is recorded.
                        QuestionDetails questionDetails=null;
                        // The error entry describes the correct answer (word id, English,
                        // Japanese, voice text). No pronunciation text or score is recorded, and
                        // isNo ties it to the question number.
                        for (int i = 0; i < m_questionDetailsList.Count; i++)
                            if (m_questionDetailsList[i].choice.Equals("OK")) { questionDetails = m_questionDetailsList[i]; break; }
                        if (questionDetails != null)
                        {
                            error = new OrgPlayError();
                            error.Id = questionDetails.wordId;
                            error.answerEn = questionDetails.answerEn;
                            error.answerJp = questionDetails.answerJp;
                            error.errorEn = "";//エラーとなった発音は受け取らない
                            error.errorJp = "";//エラーとなった発音は受け取らない
                            error.score = 0;//スコアは取ってないため定数を与えておく
                            error.isNo = m_questionNo;//何問目か判別する用の代入
                            error.VoiceText = questionDetails.voiceText;

                            PlayData.Instance.GameResult.orgPlayError.Add(error);
                        }
                    }
                    // Choices are closed only after a judged answer; the timeout and skip path
                    // below leaves them as they are.
                    yield return CloseChoiceList();
                }
                //選択肢が終わった時点で次の問題に進む
                else if (m_sayItManager.isTimeOut || m_sayItManager.isSkip)
                {
                    //発話ボタンが押せないようにする
                    m_sayItManager.SampleVoiceButtonSetValid(false);
                    // A skip stores the question number as SkipPart and clears isSkip, so the next
                    // question starts without it. isTimeOut is not reset here.
                    if (m_sayItManager.isSkip)
                    {
                        //パートパスの処理
                        PlayData.Instance.SkipPart = m_questionNo;
                        m_sayItManager.isSkip = false;
                    }

                    //時間切れの場合
                    //参考数値としての条件の排他を解除させる記述
                    PlayData.Instance.GameResult.answerList.Add(new int[] { 0 });

                    //不正解時の追加処理
                    OrgPlayError error;
                    // Same error record as for a wrong answer, built from the "OK" entry and
                    // skipped when there is none.
                    QuestionDetails questionDetails = null;
                    for (int i = 0; i < m_questionDetailsList.Count; i++)
                        if (m_questionDetailsList[i].choice.Equals("OK")) { questionDetails = m_questionDetailsList[i]; break; }
                    if (questionDetails != null)
                    {
                        error = new OrgPlayError();
                        error.Id = questionDetails.wordId;
                        error.answerEn = questionDetails.answerEn;
                        error.answerJp = questionDetails.answerJp;
                        error.errorEn = "";//エラーとなった発音は受け取らない
                        error.errorJp = "";//エラーとなった発音は受け取らない
                        error.score = 0;//スコアは取ってないため定数を与えておく
                        error.isNo = m_questionNo;//何問目か判別する用の代入

                        PlayData.Instance.GameResult.orgPlayError.Add(error);
                    }

                    if (PlayData.Instance.isOrganization)
                    {
                        ModelManager.ChangeAnimation("EmmyTeacher", "F05M13");
                    }
                    else
                    {
                        ModelManager.ChangeAnimation("Emmy", "F05M13");
                    }
                    // A fixed 2-second pause lets the time-up reaction play before moving on.
                    yield return new WaitForSeconds(2f);
                }

                //音素情報による差し込み処理
                if (m_sayItManager.isPhonemeSend && m_phonemeInfoList.Count > 0)
                {
                    // Phoneme results are forwarded only when the manager has isPhonemeSend set.
                    // Each entry in the list, at most two after ToeicQuizJuliusJudge trims it, is
                    // added to PlayData.
                    foreach (PhonemeInfo info in m_phonemeInfoList)
                    {
                        // An empty phoneme only delays by one frame; the entry is still added
                        // below.
                        if (string.IsNullOrEmpty(info.phoneme))
                        {
                            yield return null;
                        }
                        PlayData.Instance.AddPhonemeInfo(info);
                        Debug.Log("音素を追加 part:" + info.part + " 正解:" + info.isCorrect + " 内容:" + info.phoneme);
                    }
                }

                m_sayItManager.SetCharSentence("", "", "");
                // Recognition is stopped only after any evaluation still running has finished, and
                // the dictionary is disabled only after Julius has stopped.
                yield return new WaitWhile(() => m_sayItManager.IsEvaluating);
                yield return m_sayItManager.StopJulius();
				JuliusManager.Instance.DisableDictionary( JuliusManager.Instance.GetLoadDictionarys[ m_sayItManager.GetJuliusDictIndex() ] );

                // isNext is cleared so the next question's WaitingForInput does not see this
                // question's result.
                m_sayItManager.isNext = false;
                m_questionNo++;
            }

            // Runs once all questions are done, including ones skipped or failed, and moves to the
            // result screen before ending the mode.
            yield return m_sayItManager.GotoResult();
            yield return m_sayItManager.EndSayIt();
        }

        /// <summary>
        /// Sets LPTMode to Learn and shows the choices. Only counts of 2 and 3 have a layout; any
        /// other count shows nothing. ChoiceIn runs as a separate coroutine, so the choice text is
        /// set without waiting for the entry animation.
        /// </summary>
        public void SetChoiceSentence()
        {
            ChoiceControl choice = GetComponentInChildren<ChoiceControl>();
            PlayData.Instance.LPTMode = PlayData.LPT.Learn;

            switch (m_questionDetailsList.Count)
            {
                case 2:
                    choice.ChoiceSelect("02");
                    StartCoroutine(choice.ChoiceIn(ChoiceControl.CHOICE_TYPE.TYPE_2P));
                    choice.SetChoiceText(ChoiceControl.CHOICE_TYPE.TYPE_2P, m_questionDetailsList);
                    break;
                case 3:
                    choice.ChoiceSelect("03");
                    StartCoroutine(choice.ChoiceIn(ChoiceControl.CHOICE_TYPE.TYPE_3P));
                    choice.SetChoiceText(ChoiceControl.CHOICE_TYPE.TYPE_3P, m_questionDetailsList);
                    break;
            }
        }

        /// <summary>
        /// Uses the same count-to-layout mapping as SetChoiceSentence, falling back to TYPE_1P for
        /// counts other than 2 or 3.
        /// </summary>
        private IEnumerator CloseChoiceList()
        {
            ChoiceControl.CHOICE_TYPE type = ChoiceControl.CHOICE_TYPE.TYPE_1P;

            switch (m_questionDetailsList.Count)
            {
                case 2:
                    type = ChoiceControl.CHOICE_TYPE.TYPE_2P;
                    break;
                case 3:
                    type = ChoiceControl.CHOICE_TYPE.TYPE_3P;
                    break;
            }
            ChoiceControl choice = GetComponentInChildren<ChoiceControl>();
            yield return choice.ChoiceOut(type);
        }

        /// <summary>TOEICクイズ回答チェック処理</summary>
        private int m_toeicQuizResult = -1;
        /// <summary>
        /// Sent to the Julius check and updated through its callback with the choice text that was
        /// matched.
        /// </summary>
        private string m_selectText = "";

        /// <summary>
        /// Judges one utterance. After the check, it waits until Julius has recorded the
        /// recording-end time (DateTime.MinValue means not yet), reads the phoneme string, and
        /// updates the manager flags and the phoneme list for this question.
        /// </summary>
        public IEnumerator ToeicQuizJuliusJudge()
        {
            // The callbacks write the matched text, the raw recognized text and the result code
            // back into this controller. A result of -1 means no result yet, 0 means a wrong
            // choice and 1 the correct one.
            yield return this.m_sayItManager.JuliusCheckForToeicQuiz(
                this.m_sayItManager.PackId,
                this.m_sayItManager.DictId,
                m_questionDetailsList,
                m_selectText,
                selectText => this.m_selectText = selectText,
                orgAnswerText => this.isOrgAnswerText = orgAnswerText,
                toeicQuizResult => this.m_toeicQuizResult = toeicQuizResult);

            PhonemeInfo phonemeInfo = new PhonemeInfo();
            while (JuliusManager.Instance.GetResult().GetEventTime(JuliusResult.EventTime.RecEnd) == DateTime.MinValue)
            {
                yield return null;
            }
            phonemeInfo.part = m_questionNo;

            yield return JuliusManager.Instance.GetResult().GetPhoneme(r => phonemeInfo.phoneme = r);

            // Shrinks the list to at most two entries by removing whatever CheckMistakeInfo picks
            // for this question.
            while (m_phonemeInfoList.Count > 2)
            {
                PhonemeInfo info = PlayData.Instance.CheckMistakeInfo(m_phonemeInfoList, phonemeInfo.part);
                m_phonemeInfoList.Remove(info);
            }
            // Any result of 0 or above means a choice was matched, so the attempt counts as
            // recognized. Setting isSuccess and isNext is what lets the main loop treat the
            // question as judged.
            if (m_toeicQuizResult >= 0)
            {
                phonemeInfo.isCorrect = true;
                m_sayItManager.isSuccess = true;
                m_sayItManager.isNext = true;
                PhonemeInfo info = PlayData.Instance.CheckMistakeInfo(m_phonemeInfoList, phonemeInfo.part);
                if (info != null)
                {
                    m_phonemeInfoList.Remove(info);
                }
            }
            else
            {
                // On failure a single earlier entry is dropped, and FailedProccess is started
                // without being waited on.
                if (m_phonemeInfoList.Count == 1)
                {
                    m_phonemeInfoList.RemoveAt(0);
                }
                m_sayItManager.isSuccess = false;
                StartCoroutine(m_sayItManager.FailedProccess());
            }
            Debug.Log("SayItToeicQuizController: SetButtonLock");
            // The buttons are unlocked on both the success and the failure path.
            m_sayItManager.SetButtonLock(false);
            // A failed attempt is never stored if a correct attempt is already kept. For example,
            // with [correct, failed] kept, a new failure stops here and the list stays unchanged.
            if (!phonemeInfo.isCorrect)
            {
                foreach (PhonemeInfo info in m_phonemeInfoList)
                {
                    if (info.isCorrect)
                    {
                        yield break;
                    }
                }
            }
            else
            {
                // Before a correct attempt is added, the entry CheckMistakeInfo picks is removed,
                // so the list does not grow past its trimmed size.
                PhonemeInfo info = PlayData.Instance.CheckMistakeInfo(m_phonemeInfoList, phonemeInfo.part);
                m_phonemeInfoList.Remove(info);
            }
            // The new attempt is appended last, and the main loop forwards the list after the
            // question ends.
            m_phonemeInfoList.Add(phonemeInfo);
        }

        /// <summary>問題番号</summary>
        private int m_questionNo;

        /// <summary>画面に表示する問題の各情報</summary>
        private QuestionDetails m_questionDetails;

        /// <summary>模試用の発音チェック</summary>
        private List<PhonemeInfo> m_phonemeInfoList = new List<PhonemeInfo>();

        /// <summary>
        /// Raw recognized text from the last check. The organization record converts it, and an
        /// empty value means nothing was recognized.
        /// </summary>
        protected string isOrgAnswerText = "";  // 模試用の差し込んだテキスト
    }
}
