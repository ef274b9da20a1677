/*
 * Runs a spoken-answer practice session as a Unity coroutine. PlaySayItBasic walks the question
 * list in PlayData, sets the prompt and time limit by the selected SayIt type, loads each
 * question's details through SayItManager, starts recognition in the selected mode, waits for
 * input, then writes results, errors and phoneme records back to PlayData. BasicJuliusJudge waits
 * for a Julius recognition to end, reads its phoneme string and passes the match result to a
 * mode-specific handler that sets SayItManager's success and next flags. Both coroutines share the
 * per-question fields: PlaySayItBasic resets them for each question and the judge path reads and
 * changes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Project.Common;

namespace Project.Training
{
    /// <summary>
    /// SayItシーンコントローラー
    /// </summary>
    public class SayItBasicController : MonoBehaviour
    {
        /// <summary>
        /// Phoneme records for the current question only. It is replaced for each question, and the
        /// judge methods trim it to a couple of entries before PlaySayItBasic sends it to PlayData.
        /// </summary>
        private List<PhonemeInfo> m_phonemeInfoList = new List<PhonemeInfo>();
        private SayItManager m_sayItManager;
        /// <summary>
        /// Last recognised answer text for the current question. An empty value makes the recorded
        /// voice text stay at the unrecognisable constant.
        /// </summary>
        protected string isOrgAnswerText = "";
        private QuestionDetails m_questionDetails;
        /// <summary>
        /// One-based number of the current question. It keys the retire part, the Julius dictionary
        /// index, phoneme parts and error records.
        /// </summary>
        private int m_questionNo;

        /// <summary>
        /// SayItシーン進行処理
        /// </summary>
        /// <returns></returns>
        public IEnumerator PlaySayItBasic()
        {
            Debug.Log("-- SayItBasicController --");

            m_sayItManager = GetComponent<SayItManager>();

            string sentenceEn = "";
            string sentenceJp = "";

            // Sets the prompt Emmy shows. A type not listed here leaves both sentences empty.
            switch (PlayData.Instance.SelectedSayItType)
            {
                case PlayData.SayItType.WhatsThis:
                    sentenceEn = "What's this?";
                    sentenceJp = "これは何かな？";
                    break;
                case PlayData.SayItType.Numbers:
                    sentenceEn = "Say the number.";
                    sentenceJp = "数字を英語で言いましょう。";
                    break;
                case PlayData.SayItType.Pronunciation:
                    sentenceEn = "Pronounce it.";
                    sentenceJp = "発音してみましょう。";
                    break;
                case PlayData.SayItType.TranslateWords:
                    sentenceEn = "Say it in English.";
                    sentenceJp = "英語で言いましょう。";
                    break;
                case PlayData.SayItType.TranslateSentences:
                    sentenceEn = "Say it in English.";
                    sentenceJp = "英語で言いましょう。";
                    break;
                case PlayData.SayItType.DescribeThePictures:
                    sentenceEn = "Describe the picture.";
                    sentenceJp = "写真を英語で説明しましょう。";
                    break;
            }

            // Sentence translation and picture description get 30 seconds. Every other type gets
            // 10.
            if (PlayData.Instance.SelectedSayItType == PlayData.SayItType.TranslateSentences || PlayData.Instance.SelectedSayItType == PlayData.SayItType.DescribeThePictures)
            {
                m_sayItManager.SetTimeLimit(30); // 制限時間：30秒
            }
            else
            {
                m_sayItManager.SetTimeLimit(10); // 制限時間：10秒
            }

            // Starts from the game's pack. The translate types below may switch it per question.
            m_sayItManager.PackId = PlayData.Instance.PlayGameId;

            // メモリ使用率
            if (PlayData.Instance.isDebugMemory)
            {
                Debug.Log("SayIt Load Memory InitEnd: " + PlayData.Instance.GetMemory());
            }

            m_questionNo = 1;

            foreach (Question qestion in PlayData.Instance.PlayGameInfo.questionInfo.questionList) {
                System.GC.Collect();

                Debug.Log("★第 " + m_questionNo.ToString() + " 問★");

                // Clears per-question state before anything reads it, so success or text from the
                // previous question cannot carry over.
                m_phonemeInfoList = new List<PhonemeInfo>();
                m_sayItManager.isSuccess = false;
                isOrgAnswerText = "";

                m_sayItManager.SetRetirePart(m_questionNo);
                m_sayItManager.DictId = qestion.dictionaryId;

                if (PlayData.Instance.SelectedSayItType == PlayData.SayItType.TranslateWords
                    || PlayData.Instance.SelectedSayItType == PlayData.SayItType.TranslateSentences){

                    // Reloads the asset bundle only for a positive pack id that differs from the
                    // current one. For example, two questions in pack 5 load it once.
                    if (qestion.packId > 0 && m_sayItManager.PackId != qestion.packId) {
                        m_sayItManager.PackId = qestion.packId;
                        DataManager.Instance.LoadSayItAssetBundle(m_sayItManager.PackId);
                    }
                }

                m_questionDetails = m_sayItManager.GetQuestionDetails(m_sayItManager.PackId, m_sayItManager.DictId);
                // When details are missing, the loop waits until the error popup closes, then
                // moves to the next number. Nothing is added to answerList for that question.
                if (m_questionDetails == null)
                {
                    PopupManager.ShowErrorPopup(m_questionNo.ToString() + "問目の出題内容が取得できませんでした。", PopupManager.ReleasePopup);
                    while (PopupManager.IsExistErrorPopUp())
                    {
                        yield return null;
                    }

                    m_questionNo++;
                    continue;
                }

                // The dictionary index set here is the one disabled at the end of the iteration.
                m_sayItManager.SetJuliusDictIndex(m_questionNo);

                m_sayItManager.SetCharSentence("Emmy", sentenceEn, sentenceJp);
                if (PlayData.Instance.isOrganization)
                {
                    ModelManager.ChangeAnimation("EmmyTeacher", "F01W01");
                }
                else
                {
                    ///デフォルトアニメーション
                    ModelManager.ChangeAnimation("Emmy", "F01W01");
                }

                yield return m_sayItManager.SetQuestionType(m_sayItManager.PackId, m_sayItManager.DictId, qestion);

                string textCheck = "";
                // WhatsThis and Pronunciation check against the Japanese and English answers on
                // two lines. The other types use English only.
                if (PlayData.Instance.SelectedSayItType == PlayData.SayItType.WhatsThis || PlayData.Instance.SelectedSayItType == PlayData.SayItType.Pronunciation)
                {
                    textCheck = m_questionDetails.answerJp + "\n" + m_questionDetails.answerEn;
                }
                else
                {
                    textCheck = m_questionDetails.answerEn;
                }

                Debug.Log("PlayData.Instance.SelectedSayItMode " + PlayData.Instance.SelectedSayItMode); // モードを取得

                // Quiz enables the dictionary, starts Julius and runs the countdown here. Check
                // and Repeat run their own processes with the expected text.
                switch (PlayData.Instance.SelectedSayItMode)
                {
                    case PlayData.SayItMode.Quiz:
                        m_sayItManager.EnabeleDictAndStartJulius(m_questionNo, false);
                        // ジュリアス評価開始
                        yield return m_sayItManager.InitializeCountDown();
                        break;
                    case PlayData.SayItMode.Check:
                        yield return m_sayItManager.CheckModeProccess(m_questionNo, textCheck);                        
                        break;
                    case PlayData.SayItMode.Repeat:
                        yield return m_sayItManager.RepeatModeProccess(m_questionNo, textCheck);
                        break;
                }

                yield return m_sayItManager.WaitingForInput();

                // A result is recorded only when the wait ended by answering, timing out or
                // skipping.
                if (m_sayItManager.isNext || m_sayItManager.isTimeOut || m_sayItManager.isSkip) {
                    int userAnswerStatus = 0;
                    string answerText = "";
                    string voiceText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;

                    // voiceText worked out here is what reaches AddORGQuestionInfo. The chain
                    // below assigns answerText in every branch, so the value set here shows only
                    // in the first log line.
                    if (!string.IsNullOrEmpty(isOrgAnswerText))
                    {
                        answerText = isOrgAnswerText;
                        voiceText = PlayData.ConvertUserSpeekingConstString(answerText);
                        if (string.IsNullOrEmpty(voiceText))
                        {
                            answerText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                        }
                        else if (voiceText.Contains(DefineText.PHWORD))
                        {
                            Debug.Log(string.Format(DefineText.PHWORD_LOG, answerText));
                            answerText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                        }
                    }

                    Debug.LogFormat("ユーザー発話結果=" + answerText);
                    Debug.LogFormat("Julius認識テキスト=" + voiceText);

                    // Status 1 needs success reached through next with neither timeout nor skip
                    // set. The answer is then recorded as the expected English. Timeout is checked
                    // before skip, so with both set the time-up text wins.
                    if (m_sayItManager.isSuccess && m_sayItManager.isNext && !m_sayItManager.isTimeOut && !m_sayItManager.isSkip) {
                        userAnswerStatus = 1;
                        answerText = m_questionDetails.answerEn;
                    }
                    else if (m_sayItManager.isTimeOut) {
                        // 時間切れの場合
                        answerText = DefineText.ANSWER_TEXT_TIMEUP;
                    }
                    else if (m_sayItManager.isSkip) {
                        // スキップの場合
                        answerText = DefineText.ANSWER_TEXT_SKIP;
                    }
                    else {
                        answerText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                    }

                    PlayData.Instance.AddORGQuestionInfo(userAnswerStatus, m_questionDetails.answerJp, m_questionDetails.answerEn, answerText, voiceText, m_questionNo);

                    Debug.Log("★正解・不正解フラグ = " + userAnswerStatus.ToString());
                    Debug.Log("★問題テキスト = " + m_questionDetails.answerJp);
                    Debug.Log("★正解テキスト = " + m_questionDetails.answerEn);
                    Debug.Log("★回答テキスト = " + answerText);
                    Debug.Log("★Julius認識テキスト = " + voiceText);
                    Debug.Log("SayItBasicController_★発話パート = " + m_questionNo.ToString());
                }

                // On the next path, Quiz always records 1. Check and Repeat record the latched
                // success flag and add an error entry when it is false.
                if (m_sayItManager.isNext) {
                    switch (PlayData.Instance.SelectedSayItMode)
                    {
                        case PlayData.SayItMode.Quiz:
                            PlayData.Instance.GameResult.answerList.Add(new int[] { 1 });

                            // クイズモードで正解だったら
                            yield return m_sayItManager.QuizNext();
                            break;
                        case PlayData.SayItMode.Check:
                        case PlayData.SayItMode.Repeat:
                            PlayData.Instance.GameResult.answerList.Add(new int[] { m_sayItManager.isSuccess ? 1 : 0 });

							if (!m_sayItManager.isSuccess)
                            {
								OrgPlayError orgPlayError = new OrgPlayError();
								orgPlayError.Id = m_questionDetails.wordId;
								orgPlayError.answerEn = m_questionDetails.answerEn;
								orgPlayError.answerJp = m_questionDetails.answerJp;
								orgPlayError.errorEn = "";
								orgPlayError.errorJp = "";
								orgPlayError.score = 0;
								orgPlayError.isNo = m_questionNo;
								orgPlayError.VoiceText = m_questionDetails.voiceText;

								PlayData.Instance.GameResult.orgPlayError.Add(orgPlayError);
							}

                            yield return m_sayItManager.CheckRepaetNext();
                            break;
                    }
                }
                else if (m_sayItManager.isTimeOut || m_sayItManager.isSkip) {
                    if (PlayData.Instance.isOrganization) {
                        if (m_sayItManager.isSkip) {
                            PlayData.Instance.SkipPart = m_questionNo;
                            m_sayItManager.isSkip = false;
                        }

                        m_sayItManager.isTimeOut = true;
                    }

                    if (m_sayItManager.isSkip)
                    {
                        PlayData.Instance.SkipPart = m_questionNo;
                        m_sayItManager.isSkip = false;

                        if (PlayData.Instance.isOrganization)
                        {
                            ModelManager.ChangeAnimation("EmmyTeacher", "F05M13");
                        }
                        else
                        {
                            ModelManager.ChangeAnimation("Emmy", "F05M13");
                        }
                    }

                    // Every timeout or skip counts as wrong and adds an error entry with score 0.
                    PlayData.Instance.GameResult.answerList.Add(new int[] { 0 });

                    OrgPlayError orgPlayError = new OrgPlayError();
					orgPlayError.Id = m_questionDetails.wordId;
					orgPlayError.answerEn = m_questionDetails.answerEn;
					orgPlayError.answerJp = m_questionDetails.answerJp;
					orgPlayError.errorEn = "";
					orgPlayError.errorJp = "";
					orgPlayError.score = 0;
					orgPlayError.isNo = m_questionNo;
					orgPlayError.VoiceText = m_questionDetails.voiceText;
                    PlayData.Instance.GameResult.orgPlayError.Add(orgPlayError);

                    yield return m_sayItManager.Answer(SayItManager.AnswerType.Answer, "");
                }
                
                // Entries with an empty phoneme wait one frame and are still added.
                if (m_sayItManager.isPhonemeSend && m_phonemeInfoList.Count > 0)
                {
                    foreach (PhonemeInfo info in m_phonemeInfoList)
                    {
                        if (string.IsNullOrEmpty(info.phoneme))
                        {
                            yield return null;
                        }

                        PlayData.Instance.AddPhonemeInfo(info);
                        Debug.Log("音素を追加 part:" + info.part + " 正解:" + info.isCorrect + " 内容:" + info.phoneme);
                    }
                }

                m_sayItManager.SetCharSentence("", "", "");
                // Julius is stopped and its dictionary disabled only after evaluation ends.
                // Clearing isNext keeps the next question's wait from seeing this answer.
                yield return new WaitWhile(() =>
                {
                    return m_sayItManager.IsEvaluating;
                });

                yield return m_sayItManager.StopJulius();

                JuliusManager.Instance.DisableDictionary(JuliusManager.Instance.GetLoadDictionarys[m_sayItManager.GetJuliusDictIndex()]);
                m_sayItManager.isNext = false;
                m_questionNo++;

            }
            // After the last question, the result screen comes first and the session ends after
            // it.
            yield return m_sayItManager.GotoResult();
            yield return m_sayItManager.EndSayIt();
            yield break;
        }

        /// <summary>
        /// Julius判定
        /// </summary>
        /// <returns></returns>
        public IEnumerator BasicJuliusJudge()
        {
            // One record per recognition. It is added to the list only after judging, depending on
            // the rules at the end.
            PhonemeInfo phonemeInfo = new PhonemeInfo();

            // Julius判定終了まで待つ
            while(JuliusManager.Instance.GetResult().GetEventTime(JuliusResult.EventTime.RecEnd) == DateTime.MinValue)
            {
                yield return null;
            }

            // 問題番号をセット
            phonemeInfo.part = m_questionNo;

            // The callback stores the phoneme string in the record before it is judged.
            yield return JuliusManager.Instance.GetResult().GetPhoneme((string r) =>
            {
                phonemeInfo.phoneme = r;
            });


            PhonemeInfo removeInfo;
            // Keeps the list at two entries or fewer by removing the entry CheckMistakeInfo picks
            // for this part.
            while (m_phonemeInfoList.Count > 2)
            {
                removeInfo = PlayData.Instance.CheckMistakeInfo(m_phonemeInfoList, phonemeInfo.part);
                m_phonemeInfoList.Remove(removeInfo);
            }


            // Quiz passes false as the third argument. Check and Repeat pass whether recording is
            // not active. Both modes store the recognised text through CheckAnswerText.
            switch (PlayData.Instance.SelectedSayItMode)
            {
                case PlayData.SayItMode.Quiz:
                    yield return m_sayItManager.JuliusCheckForSayIt(m_sayItManager.PackId, m_sayItManager.DictId, m_questionDetails.voiceText, m_questionDetails.juliusText, (string x) =>
                    {
                        isOrgAnswerText = CheckAnswerText(x);
					},
					false,
					(bool x) =>
					{
	                    JuliusCheckResult_Quiz(ref phonemeInfo, x);
                    });
                    break;
                case PlayData.SayItMode.Check:
                case PlayData.SayItMode.Repeat:
                    yield return m_sayItManager.JuliusCheckForSayIt(m_sayItManager.PackId, m_sayItManager.DictId, m_questionDetails.voiceText, m_questionDetails.juliusText, (string x) =>
                    {
                        isOrgAnswerText = CheckAnswerText(x);
					},
					!m_sayItManager.isRecording, 
					(bool x) =>
					{
	                    JuliusCheckResult_CheckRepeat(ref phonemeInfo, x);
                    });
                    break;
            }


            // A correct record replaces the matching mistake entry. A wrong record is dropped when
            // the list already holds a correct one. For example, with [correct] in the list, a new
            // wrong attempt is not added.
            if (phonemeInfo.isCorrect)
            {
                PhonemeInfo removeInfo2 = PlayData.Instance.CheckMistakeInfo(m_phonemeInfoList, phonemeInfo.part);
                m_phonemeInfoList.Remove(removeInfo2);
            }
            else
            {
                foreach (PhonemeInfo info in m_phonemeInfoList)
                {
                    if (info.isCorrect == true)
                    {
                        yield break;
                    }
                }
            }

            m_phonemeInfoList.Add(phonemeInfo);
        }

        /// <summary>
        /// Once success is set, the stored text is kept, so later recognitions cannot overwrite the
        /// answer that succeeded.
        /// </summary>
        private string CheckAnswerText(string _text)
        {
            if (m_sayItManager.isSuccess)
            {
                return this.isOrgAnswerText;
            }
            return _text;
        }

        /// <summary>
        /// Julius判定結果
        /// </summary>
        private void JuliusCheckResult_Quiz(ref PhonemeInfo _phonemeInfo, bool result)
        {
            // Success latches: false can become true, but a later wrong result never resets it.
            if (m_sayItManager.isSuccess == false)
                m_sayItManager.isSuccess = result;


            // A correct Quiz result ends the wait through isNext. CheckMistakeInfo may return null
            // here, hence the check.
            if (result)
            {
                m_sayItManager.isNext = true;

                // 判定を登録
                _phonemeInfo.isCorrect = true;

                // 不正解の情報と一致する場合は削除
                PhonemeInfo removeInfo = PlayData.Instance.CheckMistakeInfo(m_phonemeInfoList, _phonemeInfo.part);
                if (removeInfo != null)
                {
                    m_phonemeInfoList.Remove(removeInfo);
                }

                return;
            }

            // On a wrong Quiz result, a single stored entry is dropped before the failure process
            // starts.
            if (m_phonemeInfoList.Count == 1)
            {
                m_phonemeInfoList.RemoveAt(0);
            }
            StartCoroutine(m_sayItManager.FailedProccess());            
        }

        /// <summary>
        /// Julius判定結果｜チェック＆リピートモード
        /// </summary>
        private void JuliusCheckResult_CheckRepeat(ref PhonemeInfo _phonemeInfo, bool result)
        {
            // Same latch as in Quiz: one correct recognition keeps the question successful.
            if (m_sayItManager.isSuccess == false)
                m_sayItManager.isSuccess = result;

            m_sayItManager.Evaluation((int)PlayData.Instance.Score);

            // The failure process runs only when the first attempt has already happened and
            // success is still false.
            if (m_sayItManager.isSpeak && !m_sayItManager.isSuccess)
            {
                StartCoroutine(m_sayItManager.FailedQuestionProccess());
            }

            // The first pass marks isSpeak and restarts Julius. Later passes reset the record
            // button and mic state instead.
            if (!m_sayItManager.isSpeak)
            {
                m_sayItManager.isSpeak = true;
                JuliusManager.Instance.StartJulius(false);
            }
            else
            {
                m_sayItManager.InitRecordingButton();
                m_sayItManager.ChangeMicStatusPrePush();
            }
            Debug.Log("SayItBasicController: SetButtonLock");
            m_sayItManager.SetButtonLock(false);

            if (result)
            {
                // 判定を登録
                _phonemeInfo.isCorrect = true;

                // 不正解の情報と一致する場合は削除
                PhonemeInfo removeInfo = PlayData.Instance.CheckMistakeInfo(m_phonemeInfoList, _phonemeInfo.part);
                if (removeInfo != null)
                {
                    m_phonemeInfoList.Remove(removeInfo);
                }
            }

            //情報が2つある時は、1つを消す
            int removeNum = 0;
            // With two entries, this removes the last one whose correctness equals the new
            // result's, or index 0 if none does. For example, [wrong, correct] with a new correct
            // result removes index 1, and BasicJuliusJudge then appends the new one, giving
            // [wrong, correct].
            if (m_phonemeInfoList.Count == 2)
            {
                for (int i = 0; i < m_phonemeInfoList.Count; i++)
                {
                    if (_phonemeInfo.isCorrect)
                    {
                        if (m_phonemeInfoList[i].isCorrect)
                        {
                            removeNum = i;
                        }
                    }
                    else
                    {
                        if (!m_phonemeInfoList[i].isCorrect)
                        {
                            removeNum = i;
                        }
                    }
                }
                m_phonemeInfoList.RemoveAt(removeNum);
            }
            //要素が1つだけの時　かつ　このターンで正解したとき　かつ　前のターンも正解（orその逆）だったら、前の分は削除する。
            else if (m_phonemeInfoList.Count == 1 && _phonemeInfo.isCorrect == m_phonemeInfoList[0].isCorrect)
            {
                // For example, [correct] with a new correct result empties the list, and the
                // append in BasicJuliusJudge leaves only the latest record.
                m_phonemeInfoList.RemoveAt(0);
            }
        }        
    }
}
