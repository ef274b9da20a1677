/*
 * Runs a spoken-phrase practice session in Unity. It wires the session's buttons, loads
 * per-question assets and Julius dictionaries, then steps through the questions in coroutines
 * until it loads a results or home scene. StartSpeachTraining prepares the scene and dictionaries
 * and hands off to PlaySpeachTraining. For each question, PlaySpeachTraining reads one CSV row,
 * builds the prompt text, runs the Repeat, Shadowing or Check flow and records the outcome in
 * PlayData. Recognition results and button handlers reach that loop only through shared state:
 * isOrgAnswerText, the phoneme list and the SayItManager flags isSpeak, isSuccess, isNext,
 * isRecording and isPlayVoice. Finishing, retiring and a fatal error each release SayItManager
 * before changing scene.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using ToolSystem;
using Project.Common;

namespace Project.Training
{
    public class SpeachTrainingControllerORG : MonoBehaviour
    {
        /// <summary>
        /// Set in StartSpeachTraining from a component on the same GameObject. Every other method
        /// dereferences it, so StartSpeachTraining must run first.
        /// </summary>
        SayItManager m_sayItManager;
        /// <summary>
        /// Phoneme results for the current question only. It is replaced with an empty list at the
        /// top of each question, and SpeachTraininigJuliusJudge trims it before PlaySpeachTraining
        /// hands it to PlayData.
        /// </summary>
        List<PhonemeInfo> m_phonemeInfoList = new List<PhonemeInfo>();
        QuestionDetails m_questionDetails;
        /// <summary>
        /// m_questionCount mirrors the loop's 1-based question index and selects the model-voice
        /// clip and the result entry. m_questId is the played game id used for every asset,
        /// dictionary and CSV lookup.
        /// </summary>
        int m_questionCount = 0,m_questId;
        /// <summary>
        /// Latest recognized text, written by the callback passed to JuliusCheckForSpeachTraining
        /// and read by PlaySpeachTraining after each question.
        /// </summary>
        protected string isOrgAnswerText = "";
        Home.SpkngTrApiData isSpkngTrApiData;
        StudyHome.LessonApiData isLessonApiData;
        /// <summary>
        /// Payload for the retire request on the non-organization quit path. id, lpt and rsc are
        /// filled once at start, and retirePart is set at the top of every question.
        /// </summary>
        RetireRequest m_retire = new RetireRequest();
        /// <summary>
        /// Set by LoadJuliusDictionary to the first dictionary id that was not found. It is
        /// therefore one more than the number of consecutive dictionaries present, and it bounds
        /// the question loop.
        /// </summary>
        int isMaxCnt;

        public System.Collections.IEnumerator StartSpeachTraining()
        {
            // Every call below goes through this SayItManager, so it must be attached to the same
            // GameObject.
            m_sayItManager = GetComponent<SayItManager>();

            //発話練習コントローラーにシーン遷移する場合にシーンにアタッチされているため
            //動的で追加する
            this.isSpkngTrApiData = gameObject.AddComponent<Home.SpkngTrApiData>();
            this.isLessonApiData = gameObject.AddComponent<StudyHome.LessonApiData>();
            // 発話クエストがらみの共通処理
            PlayData.Instance.SelectedSayItMode = PlayData.SayItMode.Check;

            // リタイアボタン
            m_sayItManager.GetRetireButton().GetComponent<ToolSystem.Gfx.LayoutUGUIButton>().onClick.RemoveAllListeners();
            // RemoveAllListeners before AddListener leaves exactly one handler per button, even if
            // listeners were registered by earlier setup.
            m_sayItManager.GetRetireButton().GetComponent<ToolSystem.Gfx.LayoutUGUIButton>().onClick.AddListener(() => RetireButton_OnClick());

            //録音ボタン
            m_sayItManager.GetRecordingButton().GetComponent<ToolSystem.Gfx.LayoutUGUIButton>().onClick.RemoveAllListeners();
            m_sayItManager.GetRecordingButton().GetComponent<ToolSystem.Gfx.LayoutUGUIButton>().onClick.AddListener(() => RecordingButton_OnClick());

            // お手本再生
            m_sayItManager.GetModelPlayButton().GetComponent<ToolSystem.Gfx.LayoutUGUIButton>().onClick.RemoveAllListeners();
            m_sayItManager.GetModelPlayButton().GetComponent<ToolSystem.Gfx.LayoutUGUIButton>().onClick.AddListener(() => ModelPlayButton_OnClick());

            // 発話練習リクエスト発音数初期化
            PlayData.Instance.SpeechCount = 0;

            // The retire payload is filled from the current game id, LPT mode and training type,
            // cast to int for sending.
            m_questId = PlayData.Instance.PlayGameId;
            m_retire.id = m_questId;
            m_retire.lpt = (int)Common.PlayData.Instance.LPTMode;
            m_retire.rsc = (int)Common.PlayData.Instance.SelectedSpeachTrainingType;

            // 背景
            m_sayItManager.SetBackGround();

            // エンターイベント
            m_sayItManager.EnterAnimationForSpeachTraining();

			// The two branches differ only in the model asset loaded. Either way the model is
			// placed at sibling index 2, 150 units below centre, and becomes the character image
			// the recognition manager drives.
			if(PlayData.Instance.isOrganization){
				GameObject charObj = ModelManager.LoadAndCreateTexture("EmmyTeacher", "", false);
				charObj.transform.SetParent(this.transform, false);
				charObj.transform.SetSiblingIndex(2);
				charObj.transform.localPosition = new Vector3(0, -150, 0);
				m_sayItManager.m_voiceRecognitionManager.m_charImageObjects = null;
				m_sayItManager.m_voiceRecognitionManager.m_charImageObjects = charObj;
			}else{
				GameObject charObj = ModelManager.LoadAndCreateTexture("Emmy", "", false);
				charObj.transform.SetParent(this.transform, false);
				charObj.transform.SetSiblingIndex(2);
				charObj.transform.localPosition = new Vector3(0, -150, 0);
				m_sayItManager.m_voiceRecognitionManager.m_charImageObjects = null;
				m_sayItManager.m_voiceRecognitionManager.m_charImageObjects = charObj;
			}

			// キャラクター 認識枠 閾値 表示 非表示 設定
			m_sayItManager.m_voiceRecognitionManager.MicOnOffButton_Init();

            // Nothing below runs until the player has touched to start.
            yield return m_sayItManager.ShowTouchToStart();
            DataManager.Instance.LoadSpeachTrainingAssetBundleORG(m_questId);

            List<int> juliusDictionarys = new List<int>();

            foreach(Question q in PlayData.Instance.PlayGameInfo.questionInfo.questionList)
            {
                juliusDictionarys.Add(q.dictionaryId);
            }


            //そのクエストに欲しい辞書を全部読み込む
            if(!LoadJuliusDictionary())
            {
                // On failure an error entry is added to the game result and the popup's close
                // action is FatalError, which releases SayItManager and returns home. The question
                // loop is never started.
                int[] error = new int[] { 0, 1 };
                PlayData.Instance.GameResult.errorList.Add(error);
                PopupManager.ShowErrorPopup("Julius辞書の読込に失敗しました。", FatalError);
            }
            else
            {
                // Started as its own coroutine, so this coroutine ends here while the session
                // carries on in PlaySpeachTraining.
                StartCoroutine(PlaySpeachTraining());
            }
        }

        //指定クエスト内のすべての辞書がロードに成功したか
        public bool LoadJuliusDictionary()
        {
           bool loadRes = true;

           
            JuliusManager.Instance.Initialize();
            //全て見つかるまで繰り返し辞書データを読み込む
            bool isExits = true;
            int dictId = 1;
            // Probing starts at id 1 and stops at the first id whose file is missing, so ids after
            // a gap are never loaded. Example: files for ids 1, 2 and 3 exist and id 4 does not;
            // ids 1–3 are registered, the loop exits after trying 4, and isMaxCnt ends at 4.
            while(isExits)
            {
                if(JuliusManager.Instance.ExistsDictionaryFileORG(m_questId, dictId)) //今あるやつだけ辞書登録するので全部あるわけじゃない
                {
                    JuliusManager.Instance.SetDictionaryORG(m_questId, dictId);
                    Debug.Log(m_questId.ToString() + " を辞書登録");
                }
                else
                {
                    isExits = false;
                }

                // Assigned before the increment, so after the loop isMaxCnt holds the missing id
                // rather than the last one found.
                isMaxCnt = dictId;
                dictId = dictId + 1;
                

            }
            // Only a completely empty loaded list counts as failure; any number of dictionaries
            // from one upward returns true.
            if(JuliusManager.Instance.GetLoadDictionarys.Count <= 0)
            {
                Debug.Log("辞書が1件もロードできなかった");
                loadRes = false;
            }
            else
            {

                //辞書ファイルが取得できたらすべて一時停止
                for (int i = 0; i < JuliusManager.Instance.GetLoadDictionarys.Count; ++i)
                {
                    JuliusManager.Instance.DisableDictionary( JuliusManager.Instance.GetLoadDictionarys[i]);
                }
            }
           
            return loadRes;
        }
        
        public System.Collections.IEnumerator PlaySpeachTraining()
        {
            // メイン処理
            int cnt = 1;

            //ユースケースは（辞書ファイルにtxt,wav,dic,dict,voca以外のゴミファイルが入ることがない、辞書ファイルはクエストの数のと同じだけあり、辞書ファイルはすべて数値で始まる形で同じ場所にあったらの話）
            while (cnt < isMaxCnt)
            {
                System.GC.Collect();
                // A fresh list per question keeps phoneme results from one question out of the
                // next.
                m_phonemeInfoList = new List<PhonemeInfo>();
                m_retire.retirePart = 1;
                m_questionCount = cnt;
                m_questionDetails = GetQuestionDetails(cnt);

                // After the popup closes, a question whose details could not be read is skipped
                // and the loop moves on to the next index.
                if (m_questionDetails == null)
                {
                    PopupManager.ShowErrorPopup("出題内容が取得できませんでした。", PopupManager.ReleasePopup);
                    // Waits one frame at a time until the error popup is gone, then skips this
                    // index without recording any answer.
                    while (PopupManager.IsExistErrorPopUp())
                    {
                        yield return null;
                    }
                    cnt++;
                    continue;
                }

                //UnityEditorでこの辞書は何を見るべきなのかを計算させる
                m_sayItManager.SetJuliusDictIndex(cnt);

                m_sayItManager.SetCharSentence("Emmy",
                    "Let's practice speaking!",
                    "発話の練習をしましょう！");

                if (PlayData.Instance.isOrganization)
                {
                    ModelManager.ChangeAnimation("EmmyTeacher", "F01M01");
                }
                else
                {
                    ModelManager.ChangeAnimation("Emmy", "F01M01");
                }


                // The prompt text depends on LPT mode; GetAnswer needs m_questionDetails, which
                // was set just above.
                string answerText = GetAnswer();

                // A training type outside these three cases runs no flow, and the loop goes
                // straight to waiting for input.
                switch (PlayData.Instance.SelectedSpeachTrainingType)
                {
                    case PlayData.SpeachTrainingType.Repeat:
                        yield return RepeatModeProccess(cnt, answerText);
                        break;
                    case PlayData.SpeachTrainingType.Shadowing:
                        yield return ShadowingModeProccess(cnt, answerText);
                        break;
                    case PlayData.SpeachTrainingType.Check:
                        yield return CheckModeProccess(cnt, answerText);
                        break;
                }

                yield return m_sayItManager.WaitingForInput();

                // Adds one entry per question that reached this point, 1 for success and 0
                // otherwise.
                PlayData.Instance.GameResult.answerList.Add(new int[] { m_sayItManager.isSuccess ? 1 : 0 });

                if (!m_sayItManager.isSuccess)
                {
                    // Failure record for the organization result: the expected texts, empty error
                    // texts, score 0 and the question index in isNo.
                    OrgPlayError error = new OrgPlayError();
                    error.Id = m_questionDetails.wordId;
                    error.answerEn = m_questionDetails.answerEn;
                    error.answerJp = m_questionDetails.answerJp;
                    error.errorEn = "";
                    error.errorJp = "";
                    error.score = 0;
                    error.isNo = cnt;
                    error.VoiceText = m_questionDetails.voiceText;
                    PlayData.Instance.GameResult.orgPlayError.Add(error);
                }


                // juliusAnswerText keeps the unrecognizable marker unless there is recognized
                // text. When the converted text is empty or contains PHWORD, only userAnswerText
                // is replaced; juliusAnswerText keeps the converted value.
                var isSuccessFlag = 0;
                var userAnswerText = "";
                var juliusAnswerText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;

                if (!String.IsNullOrEmpty(isOrgAnswerText))
                {
                    userAnswerText = isOrgAnswerText;
                    juliusAnswerText = PlayData.ConvertUserSpeekingConstString(userAnswerText);
                    if (String.IsNullOrEmpty(juliusAnswerText))
                    {
                        userAnswerText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                    }
                    else if (juliusAnswerText.Contains(DefineText.PHWORD))
                    {
                        Debug.Log(String.Format(DefineText.PHWORD_LOG, userAnswerText));
                        userAnswerText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                    }
                }
                Debug.LogFormat("ユーザー発話結果=" + userAnswerText);
                Debug.LogFormat("Julius認識テキスト=" + juliusAnswerText);


                // The stored user answer depends only on isSuccess: the expected English answer on
                // success, the unrecognizable marker otherwise. The value computed above reaches
                // only the log lines.
                if (m_sayItManager.isSuccess)
                {
                    isSuccessFlag = 1;
                    userAnswerText = m_questionDetails.answerEn;
                }
                else
                {
                    userAnswerText = DefineText.ANSWER_TEXT_UNRECOGNIZABLE;
                }

                PlayData.Instance.AddORGQuestionInfo(isSuccessFlag, m_questionDetails.answerJp, m_questionDetails.answerEn, userAnswerText, juliusAnswerText, m_questionCount);



                Debug.Log("★正解・不正解フラグ = " + isSuccessFlag);
                Debug.Log("★問題テキスト = " + m_questionDetails.answerJp);
                Debug.Log("★正解テキスト = " + m_questionDetails.answerEn);
                Debug.Log("★回答テキスト = " + userAnswerText);
                Debug.Log("★Julius認識テキスト = " + juliusAnswerText);
                Debug.Log("SpeachTrainingControllerORG_★発話パート = " + m_questionCount);


                // Phonemes are forwarded only after CheckRepaetNext returns, and only when
                // SayItManager's isPhonemeSend is set.
                yield return m_sayItManager.CheckRepaetNext();

                if (m_sayItManager.isPhonemeSend && m_phonemeInfoList.Count > 0)
                {
                    foreach (PhonemeInfo info in m_phonemeInfoList)
                    {
                        if (String.IsNullOrEmpty(info.phoneme))
                        {
                            // An entry with an empty phoneme costs one frame of delay but is still
                            // added on the next line.
                            yield return null;
                        }
                        PlayData.Instance.AddPhonemeInfo(info);
                        Debug.Log("音素を追加 part:" + info.part + " 正解:" + info.isCorrect + " 内容:" + info.phoneme);
                    }
                }

                m_sayItManager.SetCharSentence("", "", "");

                // Disables the dictionary at the index SayItManager holds for this question.
                // Clearing isNext keeps the next question's wait loops from exiting at once.
                JuliusManager.Instance.DisableDictionary(JuliusManager.Instance.GetLoadDictionarys[m_sayItManager.GetJuliusDictIndex()]);
                m_sayItManager.isNext = false;
                cnt++;
            }

            // The asset bundle is unloaded only after the last question, before the result
            // transition and the end-of-session API call.
            DataManager.Instance.UnLoadSpeachTrainingAssetBundleORG();

            yield return m_sayItManager.GotoResult();
            yield return EndSpeachTraining();
        }

        /// <summary>
        /// Reads the question's CSV text asset and returns the first row with exactly six fields,
        /// or null when the asset is missing.
        /// </summary>
        public QuestionDetails GetQuestionDetails(int inCnt)
        {
            Debug.Log("クエストId:" + m_questId + " のcsvを取得");
            QuestionDetails result = null;

            List<QuestionDetails> questionDetailsList = new List<QuestionDetails>();
            //カレントフォルダからの取得へ
            //_q_csv/%XXXXX_q_XX.csv
            var falCSV = DataManager.Instance.GetSpkngTrTextORG(m_questId, inCnt);

            // Uses Unity's object truthiness, which is false for a null or destroyed asset.
            if (falCSV)
            {
                List<List<string>> strList = new List<List<string>>();

                StringReader reader = new StringReader(falCSV.text);

                // Peek returns -1 at the end of the text, so each line is read exactly once.
                while (reader.Peek() > -1)
                {
                    // ReadLine()で一行取得してstring型のlineに格納 
                    var line = reader.ReadLine().ToCharArray();
                    var str = "";

                    List<string> inList = new List<string>();

                    // Quote characters toggle whether a comma splits a field, and the quotes
                    // themselves are dropped. Example: 7,"a,b",c yields the fields 7, a,b and c.
                    bool findCotation = false;


                    foreach (var cha in line)
                    {
                        if (cha == '"')
                        {
                            findCotation = !findCotation;
                        }
                        else if (cha == ',')
                        {
                            if (!findCotation)
                            {
                                inList.Add(str);
                                str = "";
                            }
                            else
                            {
                                str = str + cha;
                            }

                        }
                        else
                        {
                            str = str + cha;
                        }
                    }

                    // The last field is appended after the loop, so a line with n unquoted commas
                    // gives n+1 fields and an empty line gives one empty field.
                    inList.Add(str);

                    strList.Add(inList);
                }

                questionDetailsList.Clear();

                foreach (var slist in strList)
                {
                    QuestionDetails details = new QuestionDetails();

                    // Rows with any other field count are logged and skipped. An empty first field
                    // becomes wordId 0; a non-numeric one makes int.Parse throw FormatException.
                    if (slist.Count == 6)
                    {
                        details.wordId = !string.IsNullOrEmpty(slist[0]) ? int.Parse(slist[0]) : 0;
                        details.choice = slist[1];
                        details.answerJp = slist[2];
                        details.answerEn = slist[3];
                        details.voiceText = slist[4];
                        details.juliusText = slist[5];

                        Debug.Log("--- CSV ---\n" +
                            "単語ID：" + details.wordId + "\n" +
                            "選択肢：" + details.choice + "\n" +
                            "日本語解答：" + details.answerJp + "\n" +
                            "英語解答：" + details.answerEn + "\n" +
                            "VoiceText：" + details.voiceText + "\n" +
                            "JuliusText：" + details.juliusText + "\n" +
                            "----------------");

                        questionDetailsList.Add(details);
                    }
                    else
                    {
                        Debug.Log("詳細情報が不正");
                    }
                }


                // Only the first valid row is returned. With no six-field row the list is empty
                // and indexing it throws ArgumentOutOfRangeException.
                result = questionDetailsList[0];
            }
            else
            {
                Debug.Log("詳細情報が取得できない");
            }

            return result;
        }

        /// <summary>
        /// Learn shows Japanese and English on two lines. Practice shows Japanese plus the English
        /// with about half its words blanked. Try shows Japanese only, and any other mode returns
        /// an empty string.
        /// </summary>
        string GetAnswer()
        {
            string answerText = "";

            switch (PlayData.Instance.LPTMode)
            {
                case PlayData.LPT.Learn:
                    answerText = m_questionDetails.answerJp + "\n" + m_questionDetails.answerEn;
                    break;
                case PlayData.LPT.Practice:
                    var answerTextList = m_questionDetails.answerEn.Split(' ');
                    var count = Math.Ceiling(answerTextList.Length * 0.5f);
                    var idxList = new int[(int)count];

                    if (count <= 1)
                    {
                        idxList[0] = 0;
                    }
                    else
                    {
                        for (int i = 0; i < idxList.Length; ++i)
                        {
                            bool flg = false;
                            var idx = 0;
                            // Draws random word indices until one that is not already in idxList
                            // is found, then stores it in slot i.
                            while (!flg)
                            {
                                idx = UnityEngine.Random.Range(0, answerTextList.Length);
                                if (idxList.IndexOf(idx) < 0)
                                {
                                    idxList[i] = idx;
                                    flg = true;
                                }
                            }
                        }
                    }
                    foreach (var i in idxList)
                    {
                        var atxt = "";
                        // Each chosen word becomes underscores of the same length, so the prompt
                        // keeps word lengths and spacing.
                        for (int j = 0; j < answerTextList[i].Length; ++j)
                        {
                            atxt += "_";
                        }
                        answerTextList[i] = atxt;
                    }
                    var txt = "";
                    foreach (var i in answerTextList)
                    {
                        txt += i + " ";
                    }
                    // The rebuilt sentence carries a trailing space from the join, which TrimEnd
                    // removes.
                    answerText = m_questionDetails.answerJp + "\n" + txt.TrimEnd();
                    break;
                case PlayData.LPT.Try:
                    answerText = m_questionDetails.answerJp;
                    break;
                default:
                    break;
            }
            return answerText;
        }

        /// <summary>
        /// Repeat flow: the model voice plays to the end with all buttons disabled, and only then
        /// does recognition start.
        /// </summary>
        public System.Collections.IEnumerator RepeatModeProccess(int questionNo, string answerText)
        {
            m_sayItManager.ShowQuestionAnswer(answerText);
            m_sayItManager.DisableAllButton();
            yield return PlayVoiceChecking();
            // Shadowing passes true for this argument; Repeat and Check pass false.
            m_sayItManager.EnabeleDictAndStartJulius(questionNo, false);

            m_sayItManager.ModelVoicePlayButtonSetValid(false);

            m_sayItManager.isRecording = true;
            m_sayItManager.MenuButtonSetValid(true);
            m_sayItManager.NextButtonSetValid(false);

            m_sayItManager.ModelVoicePlayButtonSetValid(true);

            // Runs one frame at a time until the player has spoken or moved on, calling
            // CheckStateJudgeAtFirstSpeach every frame.
            while (!m_sayItManager.isSpeak && !m_sayItManager.isNext)
            {
                m_sayItManager.CheckStateJudgeAtFirstSpeach();
                yield return null;
            }

            m_sayItManager.DisableAllButton();

            if (m_sayItManager.isSpeak && !m_sayItManager.isSuccess)
            {
                // The failure handling runs as its own coroutine and is not awaited, so it
                // overlaps with stopping Julius.
                StartCoroutine(m_sayItManager.FailedQuestionProccess());
            }

            yield return m_sayItManager.StopJulius();

            // After a spoken attempt, the recording and next buttons and the mic prompt come back
            // and isJuliusRestart is set for a retry. If the wait ended through isNext instead,
            // none of this is re-enabled.
            if (m_sayItManager.isSpeak)
            {
                m_sayItManager.RecordingButtonSetValid(true, "");
                m_sayItManager.isRecording = false;
                m_sayItManager.EntryRecordingButton();
                m_sayItManager.NextButtonSetValid(true);
                m_sayItManager.ChangeMicStatusPrePush();
                m_sayItManager.m_voiceRecognitionManager.isJuliusRestart = true;
            }
        }

        /// <summary>
        /// Shadowing flow: recognition starts first, and the model voice is started as a separate
        /// coroutine, so playback and the player's speech overlap.
        /// </summary>
        public System.Collections.IEnumerator ShadowingModeProccess(int questionNo, string answerText)
        {
            m_sayItManager.ShowQuestionAnswer(answerText);
            m_sayItManager.EnabeleDictAndStartJulius(questionNo, true);

            m_sayItManager.ModelVoicePlayButtonSetValid(false);
            StartCoroutine(PlayVoiceChecking());

            m_sayItManager.isRecording = true;
            m_sayItManager.MenuButtonSetValid(true);
            m_sayItManager.NextButtonSetValid(false);

            m_sayItManager.ModelVoicePlayButtonSetValid(true);

            while (!m_sayItManager.isSpeak && !m_sayItManager.isNext)
            {
                m_sayItManager.CheckStateJudgeAtFirstSpeach();
                yield return null;
            }

            m_sayItManager.DisableAllButton();

            if (m_sayItManager.isSpeak && !m_sayItManager.isSuccess)
            {
                StartCoroutine(m_sayItManager.FailedQuestionProccess());
            }

            yield return m_sayItManager.StopJulius();

            if (m_sayItManager.isSpeak)
            {
                m_sayItManager.RecordingButtonSetValid(true, "");
                m_sayItManager.isRecording = false;
                m_sayItManager.EntryRecordingButton();
                m_sayItManager.NextButtonSetValid(true);
                m_sayItManager.ChangeMicStatusPrePush();
                m_sayItManager.m_voiceRecognitionManager.isJuliusRestart = true;
            }
        }

        /// <summary>
        /// Check flow: no model voice up front and no per-frame state check while waiting. The
        /// model voice plays only after a spoken attempt.
        /// </summary>
        public System.Collections.IEnumerator CheckModeProccess(int questionNo, string answerText)
        {
            m_sayItManager.ShowQuestionAnswer(answerText);
            m_sayItManager.EnabeleDictAndStartJulius(questionNo, false);

            m_sayItManager.ModelVoicePlayButtonSetValid(false);

            m_sayItManager.isRecording = true;
            m_sayItManager.MenuButtonSetValid(true);
            m_sayItManager.NextButtonSetValid(false);

            while (!m_sayItManager.isSpeak && !m_sayItManager.isNext)
            {
                yield return null;
            }

            m_sayItManager.DisableAllButton();

            if (m_sayItManager.isSpeak && !m_sayItManager.isSuccess)
            {
                StartCoroutine(m_sayItManager.FailedQuestionProccess());
            }

            yield return m_sayItManager.StopJulius();

            if (m_sayItManager.isSpeak)
            {
                // A one-second pause separates the stop of recognition from the model playback.
                yield return new WaitForSeconds(1.0f);

                yield return PlayVoiceChecking();

                m_sayItManager.RecordingButtonSetValid(true, "");
                m_sayItManager.isRecording = false;
                m_sayItManager.EntryRecordingButton();
                m_sayItManager.NextButtonSetValid(true);
                m_sayItManager.ChangeMicStatusPrePush();
                m_sayItManager.m_voiceRecognitionManager.isJuliusRestart = true;
            }
        }

        /// <summary>
        /// Plays the model voice for the current question and, when a voice was found, returns only
        /// after the AudioSource stops.
        /// </summary>
        System.Collections.IEnumerator PlayVoiceChecking()
        {
            //お手本を再生し終わったら録音開始
            AudioSource audioSource = GetComponent<AudioSource>();

            // Any clip already playing on this source is stopped first, so playback never stacks.
            if (audioSource && audioSource.isPlaying)
            {
                audioSource.Stop();
            }

            bool isVoiceFile = false;

            if (audioSource)
            {
                // The clip is looked up by game id, the current m_questionCount and the fixed
                // index 1, so it relies on the loop having set m_questionCount.
                AudioClip customclip =  DataManager.Instance.GetSpkngTrAudioClipORG(m_questId, m_questionCount, 1);

                audioSource.volume = PlayData.Instance.VolumeVoice;

                // PlayVoice reports through the callback whether a voice was found. The last
                // argument is an action that plays the custom clip as a one-shot, or null when no
                // clip was returned.
                yield return VoiceManager.PlayVoice(PlayData.Instance.GetSampleVoiceActor(), m_questionDetails.voiceText, audioSource, (bool res) => {
                    isVoiceFile = res;
                }, customclip != null ? () => audioSource.PlayOneShot(customclip, 1.0f) : (Action)null);

                if (isVoiceFile)
                {
                    // The do-while waits at least one fixed step before it first checks isPlaying.
                    do
                    {
                        yield return new WaitForFixedUpdate();
                    }
                    while (audioSource.isPlaying);
                }
            }
            else
            {
                Debug.Log("音源を取得できませんでした。");
            }
        }

        /// <summary>
        /// Runs the recognition check, stores its text and success flag through callbacks, updates
        /// buttons, then merges this attempt into the question's phoneme list.
        /// </summary>
        public System.Collections.IEnumerator SpeachTraininigJuliusJudge()
        {
            yield return m_sayItManager.JuliusCheckForSpeachTraining(
                m_questId,
                m_questionDetails.voiceText,
                m_questionDetails.juliusText,
                (string x)=> {
                    isOrgAnswerText = x;
                },
                !m_sayItManager.isRecording,    // Juliusが終了するまで待つフラグ
                m_questionCount,
                (bool x) => {
                    m_sayItManager.isSuccess = x;
                }
            );

            m_sayItManager.Evaluation((int)PlayData.Instance.Score);

            if (m_sayItManager.isSpeak && !m_sayItManager.isSuccess)
            {
                StartCoroutine(m_sayItManager.FailedQuestionProccess());
            }

            // The first judged attempt of a question only sets isSpeak, which releases the mode
            // wait loops. Later attempts reset the recording button and mic status for another
            // try.
            if (!m_sayItManager.isSpeak)
            {
                m_sayItManager.isSpeak = true;
            }
            else
            {
                m_sayItManager.InitRecordingButton();
                m_sayItManager.ChangeMicStatusPrePush();
                m_sayItManager.m_voiceRecognitionManager.isJuliusRestart = true;
            }

            Debug.Log("SpeachTrainingControllerORG: SetButtonLock");
            m_sayItManager.SetButtonLock(false);

            // ここから音素情報取得

            PhonemeInfo announceInfo = new PhonemeInfo();

            // Waits frame by frame until the result has a RecEnd time; DateTime.MinValue means
            // that event has not been recorded yet.
            while (JuliusManager.Instance.GetResult().GetEventTime(JuliusResult.EventTime.RecEnd) == DateTime.MinValue)
            {
                yield return null;
            }

            if (m_sayItManager.isSuccess)
            {
                announceInfo.isCorrect = true;

                // On success, one entry chosen by CheckMistakeInfo is removed before the new
                // attempt is weighed against the list.
                PhonemeInfo selectedInfo = PlayData.Instance.CheckMistakeInfo(m_phonemeInfoList, announceInfo.part);

                if (selectedInfo != null)
                {
                    m_phonemeInfoList.Remove(selectedInfo);
                }
            }

            announceInfo.part = 1;

            yield return JuliusManager.Instance.GetResult().GetPhoneme((string r) =>
            {
                announceInfo.phoneme = r;
            });

            // Trims the list to at most two entries, letting CheckMistakeInfo choose each one to
            // remove.
            while (m_phonemeInfoList.Count > 2)
            {
                PhonemeInfo deleteItem = PlayData.Instance.CheckMistakeInfo(m_phonemeInfoList, announceInfo.part);
                m_phonemeInfoList.Remove(deleteItem);
            }

            int deleteIndex = 0;

            // With two entries, removes the last one whose isCorrect equals the new attempt's, or
            // index 0 if neither matches. Example: a correct attempt against [wrong, correct]
            // removes index 1, leaving [wrong].
            if (m_phonemeInfoList.Count == 2)
            {
                for (int i = 0; i < m_phonemeInfoList.Count; i++)
                {
                    if (announceInfo.isCorrect)
                    {
                        if (m_phonemeInfoList[i].isCorrect)
                        {
                            deleteIndex = i;
                        }
                    }
                    else
                    {
                        if (!m_phonemeInfoList[i].isCorrect)
                        {
                            deleteIndex = i;
                        }
                    }
                }

                m_phonemeInfoList.RemoveAt(deleteIndex);
            }
            else if (m_phonemeInfoList.Count == 1 && announceInfo.isCorrect == m_phonemeInfoList[0].isCorrect)
            {
                m_phonemeInfoList.RemoveAt(0);
            }

            // A failed attempt is not added while a correct entry remains, so a stored success is
            // not pushed out by a later failure.
            if (!announceInfo.isCorrect)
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
                // A correct attempt removes one more entry chosen by CheckMistakeInfo before being
                // appended.
                PhonemeInfo deleteItem = PlayData.Instance.CheckMistakeInfo(m_phonemeInfoList, announceInfo.part);
                m_phonemeInfoList.Remove(deleteItem);
            }

            m_phonemeInfoList.Add(announceInfo);
        }

        /// <summary>
        /// Ignored while any popup is open, so repeated taps cannot stack confirmation dialogs.
        /// </summary>
        public void RetireButton_OnClick()
        {
            if (!PopupManager.IsExistPopUp())
            {
                RetireProccess();
            }
        }

        public void RetireProccess()
        {
            var msg = "リタイアしますか？";

            // The battery warning is appended only when the small-item battery count is above
            // zero.
            if (PlayData.Instance.PlayGameInfo.smallItem.battery > 0)
            {
                msg += "\n" + "※バッテリーは消費されます。";
            }

            // OK starts SpeachTrainingQuit; Cancel only releases the popup.
            PopupManager.GetPopupSmall(null).GetComponent<PopupS_Controller>()
                .OkCancelPopup(
                PopupS_Controller.TitleType.Empty,
                PopupS_Controller.InfoLevel.Normal,
                msg,
                () => SpeachTrainingQuit(),
                PopupManager.ReleasePopup);
        }


        /// <summary>
        /// Ignored while recording, so a second tap cannot restart Julius during a recording.
        /// </summary>
        private void RecordingButton_OnClick()
        {
            if (m_sayItManager.isRecording)
            {
                return;
            }

            Debug.Log("録音");
            m_sayItManager.isRecording = true;

            // Passes the same Shadowing flag the flows use when they first start recognition.
            m_sayItManager.ReStartJulius(PlayData.Instance.SelectedSpeachTrainingType == PlayData.SpeachTrainingType.Shadowing);

            m_sayItManager.RecordingButtonSetValid(false, m_sayItManager.GetRecordingButton().name);
            m_sayItManager.MenuButtonSetValid(false);

            // In Shadowing, a retry also replays the model voice after two seconds through
            // ShadowingRetry, which is not awaited.
            if (PlayData.Instance.SelectedSpeachTrainingType == PlayData.SpeachTrainingType.Shadowing)
            {
                StartCoroutine(ShadowingRetry());
            }
        }

        IEnumerator ShadowingRetry() {
            yield return new WaitForSeconds(2.0f);
            StartCoroutine(PlayVoiceChecking());
        }

        /// <summary>
        /// isPlayVoice is set here and cleared at the end of PlayModelVoice, so only one playback
        /// coroutine runs at a time.
        /// </summary>
        private void ModelPlayButton_OnClick()
        {
            if (m_sayItManager.isPlayVoice)
            {
                return;
            }

            Debug.Log("お手本再生");
            m_sayItManager.isPlayVoice = true;
            StartCoroutine(PlayModelVoice());
        }

        IEnumerator PlayModelVoice()
        {
            // The recording state is captured once. It decides both how playback is prepared and
            // how the buttons are restored afterwards.
            bool bisRecording = m_sayItManager.isRecording;
            bool isValidSkipButton = false;

            m_sayItManager.MenuButtonSetValidPlayVoice(false);

            // One flag covers both skip buttons: if either was enabled, both are re-enabled at the
            // end.
            if (m_sayItManager.m_voiceRecognitionManager.GetSkipButton().IsValidTouch)
            {
                isValidSkipButton = true;
                m_sayItManager.m_voiceRecognitionManager.GetSkipButton().SetValid(false);
            }
            if (m_sayItManager.m_voiceRecognitionManager.GetNewSkipButton().interactable)
            {
                isValidSkipButton = true;
                m_sayItManager.m_voiceRecognitionManager.GetNewSkipButton().interactable = false;
            }
            m_sayItManager.m_voiceRecognitionManager.ChangeMicStatus(VoiceRecognitionManager.MicStatus.justawait);
            m_sayItManager.m_voiceRecognitionManager.MicButtonSetValid(false);

            if (bisRecording)
            {
                //お手本再生中はJuliusの停止とボタン設置
                m_sayItManager.ModelVoicePlayButtonSetValid(false);
                // When recording, playback waits until Julius has stopped.
                yield return m_sayItManager.m_voiceRecognitionManager.StopJulius();
            }
            else
            {
                //お手本再生中は録音ボタンと回答ボタンの設置
                m_sayItManager.RecordingButtonSetValid(false, m_sayItManager.GetModelPlayButton().name);
            }

            m_sayItManager.MenuButtonSetValid(false);

            yield return PlayVoiceChecking();

            if (bisRecording)
            {
                // Recognition restarts with the false flag, and the model button is re-enabled
                // only after a further 0.2 seconds.
                m_sayItManager.ReStartJulius(false);
                yield return new WaitForSeconds(0.2f);
                m_sayItManager.ModelVoicePlayButtonSetValid(true);
            }
            else
            {
                m_sayItManager.RecordingButtonSetValid(true, m_sayItManager.GetModelPlayButton().name);
                m_sayItManager.ChangeMicStatusPrePush();
            }

            m_sayItManager.MenuButtonSetValidPlayVoice(true);

            if (isValidSkipButton)
            {
                m_sayItManager.m_voiceRecognitionManager.GetSkipButton().SetValid(true);
                m_sayItManager.m_voiceRecognitionManager.GetNewSkipButton().interactable = true;
            }

            m_sayItManager.isPlayVoice = false;
        }

        public void SpeachTrainingQuit()
        {
            // Quitting runs as a coroutine because releasing and the retire request both span
            // frames.
            StartCoroutine(Quit());
        }

        IEnumerator Quit()
        {
            yield return m_sayItManager.Release();

            // 発話練習終了様に
            if (PlayData.Instance.isOrganization)
            {
                // Organization path: no retire request is sent. isSuccess is forced true and the
                // page flags are set before Home loads.
                yield return null;
                PlayData.Instance.isPageTop = PlayData.Category.Non;
                PlayData.Instance.isPageTopORG = true;
                this.isSpkngTrApiData.isSuccess = true;

                
                SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
            }
            else
            {
                // Other path: sends m_retire and loads Home only if the API reports success;
                // otherwise the scene stays as it is.
                yield return isSpkngTrApiData.SpkngTrRetire(m_retire);

                PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;
                if (isSpkngTrApiData.isSuccess)
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                }
            }
        }

        /// <summary>
        /// Called after the results transition at the end of the question loop. It releases
        /// SayItManager, then reports the session end through the API that matches the organization
        /// flag.
        /// </summary>
        public IEnumerator EndSpeachTraining() {

            yield return m_sayItManager.Release();

            if (PlayData.Instance.isOrganization)
            {
                yield return isLessonApiData.LessonEnd();

                // ResultORG loads only if LessonEnd produced a response; otherwise the scene
                // stays.
                if (isLessonApiData.isOrganizationEndResponse!=null)
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.ResultORG, SceneChanger.TransType.Loading);
                }
            }
            else
            {
                yield return isSpkngTrApiData.SpkngTrEnd();

                if (isSpkngTrApiData.isSuccess) {
                    // The regular results scene loads only when SpkngTrEnd reports success.
                    SceneChanger.LoadScene(SceneChanger.Scene.Result, SceneChanger.TransType.Loading);
                }
            }
        }

        /// <summary>
        /// Used as the close action of the dictionary-load error popup.
        /// </summary>
        public void FatalError()
        {
            StartCoroutine(EndErrorSpeachTraining());
        }

        public IEnumerator EndErrorSpeachTraining()
        {
            // SayItManager is released before the scene change, as on every other exit path.
            yield return m_sayItManager.Release();
            SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
        }

        /// <summary>
        /// Repeats the asset and dictionary loading from StartSpeachTraining without the
        /// touch-to-start wait or the question loop, using m_questId as it is currently set.
        /// </summary>
        public void DebugJuliusVoiceLevelInit()
        {
            DataManager.Instance.LoadSpeachTrainingAssetBundleORG(m_questId);

            List<int> juliusDictionarys = new List<int>();

            foreach (Question q in PlayData.Instance.PlayGameInfo.questionInfo.questionList)
            {
                juliusDictionarys.Add(q.dictionaryId);
            }

            if (!LoadJuliusDictionary())
            {
                int[] error = new int[] { 0, 1 };
                PlayData.Instance.GameResult.errorList.Add(error);
                PopupManager.ShowErrorPopup("Julius辞書の読込に失敗しました。", FatalError);
            }
        }
    }
}
