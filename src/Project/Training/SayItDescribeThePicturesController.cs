/*
 * Runs the picture-description speaking exercise as one coroutine over every entry in the play
 * data's question list. For each entry it loads the question details, shows the prompt, runs the
 * quiz, check or repeat flow through SayItManager and waits for input. It then records the
 * outcome, error entries and pronunciation entries into PlayData before it stops recognition for
 * that question. DescribeThePicturesJuliusJudge and its two result callbacks share the
 * per-question fields with the main loop: the question number, the details, the pronunciation list
 * and the spoken text. Those callbacks set the manager flags (isSuccess, isNext, isSuccessString)
 * that the loop reads after WaitingForInput returns, so the judge relies on the loop having
 * already set up the current question.
 */
using System.Collections;
using System.Collections.Generic;
using Project.Common;
using UnityEngine;
using UnityEngine.Events;

namespace Project.Training
{
    /// <summary>
    /// 写真を説明するの処理
    /// </summary>
    public class SayItDescribeThePicturesController : MonoBehaviour
    {
        /// <summary> エミー発音情報 </summary>
        private List<PhonemeInfo> m_phonemeInfoList = new List<PhonemeInfo>();

        /// <summary> 『Sayitマネージャー』クラス </summary>
        private SayItManager m_sayItManager;

        // 出題内容
        private QuestionDetails m_questionDetails;

        //★再度発話追加
        protected string isOrgAnswerText = "";

        /// <summary> 出題した問題数 </summary>
        private int m_questionNo;

        /// <summary>
        /// 写真を英語で説明しましょう。の処理
        /// </summary>
        public IEnumerator PlaySayItDescribeThePictures()
        {
            Debug.Log("-- SayItDescribeThePicturesController --");

            // The manager must be on the same GameObject; the judge coroutine and both callbacks
            // also go through this reference, so nothing else in the class works before this
            // assignment has run.
            m_sayItManager = GetComponent<SayItManager>();

            string sentenceEn = "";
            string sentenceJp = "";

            // The prompt is the same for every question; sentenceJp is also what the organization
            // record stores as the question text.
            sentenceEn = "Describe the picture.";
            sentenceJp = "写真を英語で説明しましょう。";

            // 制限時間を設定する
            m_sayItManager.SetTimeLimit(30f);
            // PackId stays fixed for the whole run, while DictId changes per question; together
            // they select the question details and answer lists.
            m_sayItManager.PackId = PlayData.Instance.PlayGameId;

            if (PlayData.Instance.isDebugMemory==true)
            {
                Debug.Log("SayIt Load Memory InitEnd: " + PlayData.Instance.GetMemory().ToString());
            }

            // Numbering starts at 1 and advances once per list entry, including entries dropped
            // for missing details, so the third entry is always question 3 in records, skip parts
            // and pronunciation parts.
            m_questionNo = 1;
            foreach (var i in PlayData.Instance.PlayGameInfo.questionInfo.questionList)
            {
                System.GC.Collect();
                Debug.Log("★第 " + m_questionNo + " 問★");
                // 発音情報を初期化する
                m_phonemeInfoList = new List<PhonemeInfo>();
                // Cleared so that an organization record cannot reuse the spoken text captured for
                // the previous question.
                this.isOrgAnswerText = "";

                // 「問題」の初期状態をセットする
                m_sayItManager.isSuccess = false; // 正解か不正解か
                // The part number is the current question number, the same value later written to
                // SkipPart and to each error entry.
                m_sayItManager.SetRetirePart(m_questionNo);
                m_sayItManager.DictId = i.dictionaryId;

                // 出題内容を取得する
                m_questionDetails = m_sayItManager.GetQuestionDetails(m_sayItManager.PackId, m_sayItManager.DictId);
                // When no details are found, the loop shows an error popup and waits frame by
                // frame until it is gone, then moves on without adding anything to answerList, so
                // that list can end up shorter than the question list.
                if (m_questionDetails == null)
                {
                    var text = m_questionNo + "問目の出題内容が取得できませんでした。";
                    PopupManager.ShowErrorPopup(text, () => PopupManager.ReleasePopup());
                    while (PopupManager.IsExistErrorPopUp()) yield return null;
                    m_questionNo++;
                    continue;
                }
                // The dictionary index set here is read back through GetJuliusDictIndex at the end
                // of the question to disable that same dictionary.
                m_sayItManager.SetJuliusDictIndex(m_questionNo);
                // キャラ台詞をセットする
                m_sayItManager.SetCharSentence(
                    "Emmy",
                    sentenceEn,// Describe the picture.
                    sentenceJp);// 写真を英語で説明しましょう。
                // モデルのアニメーションを「初期」に戻す
                if (PlayData.Instance.isOrganization == true)
                {
                    // Both branches play the same animation; only the model name differs with the
                    // organization flag.
                    ModelManager.ChangeAnimation("EmmyTeacher", "F01W01");
                }
                else
                {
                    ModelManager.ChangeAnimation("Emmy", "F01W01");
                }

                // モードごとの共通処理を実行する
                // 待ち処理、題材表示など
                yield return m_sayItManager.SetQuestionType(m_sayItManager.PackId, m_sayItManager.DictId, i);

                string answer = "";
                // The expected English answer is handed to the check and repeat flows; quiz mode
                // judges against the whole answer list inside the judge coroutine instead.
                answer = m_questionDetails.answerEn;
                // 出題モードによって処理を分ける
                switch (PlayData.Instance.SelectedSayItMode)
                {
                    case PlayData.SayItMode.Quiz:
                        // Only quiz mode enables the dictionary and starts recognition here,
                        // before the countdown; a mode outside these three cases goes straight to
                        // waiting.
                        m_sayItManager.EnabeleDictAndStartJulius(m_questionNo, false);

                        yield return m_sayItManager.InitializeCountDown();
                        break;
                    case PlayData.SayItMode.Check:
                        yield return m_sayItManager.CheckModeProccess(m_questionNo, answer);
                        break;
                    case PlayData.SayItMode.Repeat:
                        yield return m_sayItManager.RepeatModeProccess(m_questionNo, answer);
                        break;
                }

                // 制限時間まで待つ
                yield return m_sayItManager.WaitingForInput();

                // 組織破壊の場合
                if (PlayData.Instance.isOrganization == true)
                {
                    //正解または時間切れがあった場合
                    if (m_sayItManager.isNext || m_sayItManager.isTimeOut || m_sayItManager.isSkip == true)
                    {
                        if (m_questionDetails != null)
                        {
                            // flag is the only correctness value stored in the organization
                            // record, and only the fully correct branch below raises it to 1.
                            int flag = 0;    //正解:1,不正解:0
                            string answerText = "";
                            string userSpeekingText = "";
                            // The recognized-text field defaults to the unrecognizable marker and
                            // is replaced only when the judge stored spoken text for this
                            // question.
                            string answerENText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                            if(!string.IsNullOrEmpty(this.isOrgAnswerText))
                            {
                                userSpeekingText = this.isOrgAnswerText;
                                // The converted text survives into the record even when it is
                                // empty or contains PHWORD; in those two cases only the user text
                                // is replaced by the unrecognizable marker.
                                answerENText = PlayData.ConvertUserSpeekingConstString(userSpeekingText);
                                if(string.IsNullOrEmpty(answerENText))
                                {
                                    userSpeekingText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                                }
                                else if(answerENText.Contains(DefineText.PHWORD))
                                {
                                    Debug.Log(string.Format(DefineText.PHWORD_LOG, userSpeekingText));
                                    userSpeekingText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                                }
                            }
                            // In every branch below that covers the three handled modes,
                            // userSpeekingText is overwritten, so the value derived above reaches
                            // these log lines but not the record.
                            Debug.LogFormat("ユーザー発話結果=" + userSpeekingText);
                            Debug.LogFormat("Julius認識テキスト=" + answerENText);
                            //正解のとき
                            if (m_sayItManager.isSuccess == true && m_sayItManager.isNext == true && m_sayItManager.isTimeOut == false && m_sayItManager.isSkip == false)
                            {
                                flag = 1;
                                switch (PlayData.Instance.SelectedSayItMode)
                                {
                                    case PlayData.SayItMode.Quiz:
                                        // In quiz mode the recognized matching answer, set by
                                        // JuliusResult_Quiz, is stored as both the expected and
                                        // the spoken text.
                                        answerText = m_sayItManager.isSuccessString;
                                        userSpeekingText = m_sayItManager.isSuccessString;
                                        break;
                                    case PlayData.SayItMode.Check:
                                    case PlayData.SayItMode.Repeat:
                                        answerText = m_questionDetails.answerEn;                //Juliusでは認識されないが、テキストデータは保持したいので、こちらから取得する・・・
                                        userSpeekingText = m_questionDetails.answerEn;          //Juliusでは認識されないが、テキストデータは保持したいので、こちらから取得する・・・
                                        break;
                                }
                            }
                            else if (m_sayItManager.isTimeOut == true)//時間切れのとき
                            {
                                // Time-out is tested before skip, so when both flags are set the
                                // record says time-up.
                                answerText = m_questionDetails.answerEn;
                                userSpeekingText = DefineText.ANSWER_TEXT_TIMEUP;
                            }
                            else if (m_sayItManager.isSkip == true)//スキップのとき
                            {
                                answerText = m_questionDetails.answerEn;
                                userSpeekingText = DefineText.ANSWER_TEXT_SKIP;
                            }
                            else//不正解のとき
                            {
                                answerText = m_questionDetails.answerEn;
                                userSpeekingText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                            }

                            // One record per question that reached this point, keyed by question
                            // number; questions with none of the three flags set add no record.
                            PlayData.Instance.AddORGQuestionInfo(flag, sentenceJp, answerText, userSpeekingText, answerENText, m_questionNo);
                            Debug.Log("★正解・不正解フラグ = " + flag);
                            Debug.Log("★問題テキスト = " + sentenceJp);
                            Debug.Log("★正解テキスト = " + answerText);
                            Debug.Log("★回答テキスト = " + userSpeekingText);
                            Debug.Log("★Julius認識テキスト = " + answerENText);
                            Debug.Log("SayItDescribeThePicturesController_★発話パート = " + m_questionNo);
                        }
                    }
                }
                //正解データを追加する
                if (m_sayItManager.isNext == true)
                {
                    // isNext is tested before time-out and skip, so a question that was answered
                    // and also timed out is recorded as answered.
                    switch (PlayData.Instance.SelectedSayItMode)
                    {
                        case PlayData.SayItMode.Quiz:
                            //回答リストに記録
                            PlayData.Instance.GameResult.answerList.Add(new int[] { 1 });
                            yield return m_sayItManager.QuizNextDescribeThePictures(m_sayItManager.isSuccessString);
                            break;
                        case PlayData.SayItMode.Check:
                        case PlayData.SayItMode.Repeat:
                            //回答リストに記録
                            PlayData.Instance.GameResult.answerList.Add(new int[] { (m_sayItManager.isSuccess == true) ? 1 : 0 });

                            if (m_sayItManager.isSuccess == false)
                            {
                                // A wrong check or repeat answer adds an error entry with score 0
                                // and the current question number before the flow moves on.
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
                            }

                            yield return m_sayItManager.CheckRepaetNext();
                            break;
                    }
                }
                else if (m_sayItManager.isTimeOut == true || m_sayItManager.isSkip == true)
                {
                    // In organization mode a skip is turned into a time-out: SkipPart is set and
                    // isSkip cleared here, so the skip block below does not run and its animation
                    // is not played.
                    if (PlayData.Instance.isOrganization == true)
                    {
                        if (m_sayItManager.isSkip == true)
                        {
                            PlayData.Instance.SkipPart = m_questionNo;
                            m_sayItManager.isSkip = false;
                        }
                        m_sayItManager.isTimeOut = true;
                    }

                    /* スキップした場合 */
                    if (m_sayItManager.isSkip == true)
                    {
                        PlayData.Instance.SkipPart = m_questionNo;
                        m_sayItManager.isSkip = false;

                        if (PlayData.Instance.isOrganization == true)
                        {
                            ModelManager.ChangeAnimation("EmmyTeacher", "F05M13");
                        }
                        else
                        {
                            ModelManager.ChangeAnimation("Emmy", "F05M13");
                        }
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
                    PlayData.Instance.GameResult.orgPlayError.Add(_error);

                    // The answer step is run with an empty answer string after the answerList and
                    // error entries have been added.
                    yield return m_sayItManager.Answer(SayItManager.AnswerType.Answer, "");
                }

                // 音素リストに値が存在する場合、保存する
                if (m_sayItManager.isPhonemeSend == true && m_phonemeInfoList.Count > 0)
                {
                    // An entry with an empty phoneme costs one extra frame, then it is added like
                    // the others.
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

                // Julius強制終了
                yield return m_sayItManager.StopJulius();
                // The dictionary disabled is the one at the index recorded for this question at
                // the start of the loop.
                JuliusManager.Instance.DisableDictionary(JuliusManager.Instance.GetLoadDictionarys[m_sayItManager.GetJuliusDictIndex()]);

                // 正解状態を解除する
                m_sayItManager.isNext = false;
                m_questionNo++;
            }

            // 結果画面にいく
            yield return m_sayItManager.GotoResult();

            // 終了処理
            yield return m_sayItManager.EndSayIt();
        }

        /// <summary>
        /// 写真を英語で説明しましょう。の正誤判定
        /// </summary>
        public IEnumerator DescribeThePicturesJuliusJudge()
        {
            // A new pronunciation entry is created for each recognition, tagged below with the
            // current question number.
            PhonemeInfo phonemeInfo = new PhonemeInfo(); ;
            // DateTime.MinValue means the recording has not ended yet, so this polls once per
            // frame until the recognizer has stamped its end-of-recording time.
            while (JuliusManager.Instance.GetResult().GetEventTime(JuliusResult.EventTime.RecEnd) == System.DateTime.MinValue)
                yield return null;

            phonemeInfo.part = m_questionNo;
            // The phoneme string arrives through the callback while this coroutine is waiting on
            // GetPhoneme.
            yield return JuliusManager.Instance.GetResult().GetPhoneme((string r) => phonemeInfo.phoneme = r);

            // Before the new result is judged, the list is cut back to at most two entries by
            // repeatedly removing the entry CheckMistakeInfo picks for this part.
            while (2 < m_phonemeInfoList.Count)
            {
                var i = PlayData.Instance.CheckMistakeInfo(m_phonemeInfoList, phonemeInfo.part);
                m_phonemeInfoList.Remove(i);
            }

            switch (PlayData.Instance.SelectedSayItMode)
            {
                // クイズ
                case PlayData.SayItMode.Quiz:
                    //出題した回答の配列
                    List<QuestionDetails> questionList = m_sayItManager.GetQuestionDetailsList(m_sayItManager.PackId, m_sayItManager.DictId);
                    // The first callback stores the spoken text through CheckAnswerText; the
                    // second decides correctness and updates the manager flags and the
                    // pronunciation list.
                    yield return m_sayItManager.JuliusCheckForSayItDescribeThePictures(m_sayItManager.PackId, m_sayItManager.DictId, questionList, (string x) => isOrgAnswerText = CheckAnswerText(x), (string x) => JuliusResult_Quiz(x, ref phonemeInfo));
                    break;
                // チェック
                // リピート
                case PlayData.SayItMode.Check:
                case PlayData.SayItMode.Repeat: // 処理は同じ
                    // The recording flag is read once when the call starts, and the callback
                    // receives a bool result in place of a string.
                    yield return m_sayItManager.JuliusCheckForSayIt(m_sayItManager.PackId,     // パックID
                                                                m_sayItManager.DictId,     // 辞書ID
                                                                m_questionDetails.voiceText,     // 文
                                                                m_questionDetails.juliusText,
                                                                (string x)=> isOrgAnswerText = CheckAnswerText(x), 
                                                                m_sayItManager.isRecording == false, 
                                                                (bool x) => JuliusResult_CheckRepeat(x, ref phonemeInfo));
                    break;
            }

            // A wrong entry is dropped when the list already holds a correct one, so a later miss
            // never replaces an earlier success. A correct entry first removes the wrong entry for
            // this part. For example, [correct] plus a new wrong entry stays [correct], and
            // [wrong] plus a new correct entry becomes [correct].
            if (phonemeInfo.isCorrect == false)
            {
                foreach (PhonemeInfo p in m_phonemeInfoList)
                {
                    if (p.isCorrect == true)
                        yield break;
                }
            }
            else
            {
                var i = PlayData.Instance.CheckMistakeInfo(m_phonemeInfoList, phonemeInfo.part);
                m_phonemeInfoList.Remove(i);
            }
            m_phonemeInfoList.Add(phonemeInfo);
        }

        //★再度発話追加
        private string CheckAnswerText(string _text)
        {
            //正解時は各Julius関数で取得したテキストを優先します
            if(m_sayItManager.isSuccess)
            {
                // Once an attempt has succeeded, the text stored from that attempt is kept and
                // later recognitions cannot replace it; otherwise the newest text wins. For
                // example, after a correct "a cat", a later "uh" still leaves "a cat".
                return this.isOrgAnswerText;
            }
            return _text;
        }

        //出題モード(クイズ)のJulius結果取得コールバック
        private void JuliusResult_Quiz(string result, ref PhonemeInfo phonemeInfo)
        {
            string str = result;
            // An empty result means no answer matched; any non-empty string counts as the matched
            // answer and is kept in isSuccessString for recording and for the next step.
            if (string.IsNullOrEmpty(str))
            {
                m_sayItManager.isSuccess = false;
                m_sayItManager.isSuccessString = "";
            }
            else
            {
                m_sayItManager.isSuccess = true;
                m_sayItManager.isSuccessString = str;
            }
            // On success, isNext makes the main loop take the answered path. On failure, a single
            // existing entry is dropped, and the failure coroutine is started without waiting, so
            // this callback returns at once.
            if (m_sayItManager.isSuccess)
            {
                //正解だったら
                m_sayItManager.isNext = true;       //そのまま流す

                phonemeInfo.isCorrect = true;
                //送信する音素情報を調整する処理・・・
                PhonemeInfo i = PlayData.Instance.CheckMistakeInfo(m_phonemeInfoList, phonemeInfo.part);
                // Any earlier wrong entry for this part is removed so that only the correct one is
                // left to be sent.
                if (i != null)
                    m_phonemeInfoList.Remove(i);
            }
            else
            {
                //音素情報は2個までのため、元々あったものを消す処理・・・
                if (m_phonemeInfoList.Count == 1)
                    m_phonemeInfoList.RemoveAt(0);

                //不正解のときの動き
                StartCoroutine(m_sayItManager.FailedProccess());
            }
        }

        //出題モード(チェック、リピート)のJulius結果取得コールバック
        private void JuliusResult_CheckRepeat(bool result, ref PhonemeInfo phonemeInfo)
        {
            // isSuccess can only change from false to true here, so one successful attempt for a
            // question stays successful; the main loop resets it at the start of each question.
            if (m_sayItManager.isSuccess == false)
                m_sayItManager.isSuccess = result;

            // The score from the play data is cut to an int before it is passed to the evaluation.
            m_sayItManager.Evaluation((int)PlayData.Instance.Score);

            // Failure feedback starts only from the second result onward, when isSpeak is already
            // true.
            if (m_sayItManager.isSpeak == true && result == false)
            {
                StartCoroutine(m_sayItManager.FailedQuestionProccess());
            }

            // The first result after isSpeak is false restarts recognition and marks that the user
            // has spoken; later results reset the recording button instead.
            if (m_sayItManager.isSpeak == false)
            {
                m_sayItManager.isSpeak = true;

                JuliusManager.Instance.StartJulius(false);
            }
            else
            {
                m_sayItManager.InitRecordingButton();
            }

            Debug.Log("SayItDescribeThePicturesController: SetButtonLock");
            // Buttons are unlocked after every result, whether it is right or wrong.
            m_sayItManager.SetButtonLock(false);

            //正解
            if (result == true)
            {
                // A correct result replaces any earlier wrong entry for the same part.
                phonemeInfo.isCorrect = true;

                //不正解が前にあった場合、不正解を上書きする
                PhonemeInfo info = PlayData.Instance.CheckMistakeInfo(m_phonemeInfoList, phonemeInfo.part);
                if (info != null)
                    m_phonemeInfoList.Remove(info);
            }

            // idx stays 0 when no entry matches, so the first entry is the one removed in that
            // case.
            int idx = 0;

            //発音情報が二個のとき、もう一つの発音情報を消すための処理
            if (m_phonemeInfoList.Count == 2)
            {
                // With two entries, the last one whose correctness matches the new result is
                // removed. For example, with [wrong, correct] and a new wrong result, index 0 goes
                // and [correct] is left.
                for (int i = 0; i < m_phonemeInfoList.Count; ++i)
                {
                    // 正解
                    if (phonemeInfo.isCorrect == true)
                    {
                        if (m_phonemeInfoList[i].isCorrect == true)
                            idx = i;
                    }
                    // 不正解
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
                // A single entry is dropped only when it has the same correctness as the new
                // result; the new entry itself is added afterwards by the judge coroutine.
                if (phonemeInfo.isCorrect == m_phonemeInfoList[0].isCorrect)
                {
                    m_phonemeInfoList.RemoveAt(0);
                }
            }
        }
    }
}
