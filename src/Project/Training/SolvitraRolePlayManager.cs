/*
 * Runs a speech-answered role-play scenario on top of SolvitraScenarioManager. ScenarioInit starts
 * the scenario. CommandSwitch collects the consecutive Switch rows into the shared choice list.
 * StatusSpeakProccess polls JuliusManager each frame to drive the mic icon. When recognition ends
 * it starts one checking coroutine, chosen by PlayData.Instance.SelectedRolePlayType. That
 * coroutine matches the recognized text against the choice list, writes scores and counters into
 * PlayData.Instance, and reports through a callback to JuliusResultCheck. JuliusResultCheck either
 * resumes the scenario or plays a failure motion and reopens input. CommandSwitch must therefore
 * fill the choice list before the End status is reached. RetireConnect and EndConnect make the
 * closing server calls and scene changes, with separate paths for organization play and for OPPT.
 */
using Project.Common;
using Project.Home;
using Project.StudyHome;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Project.Common.JuliusResult;
using static Project.Common.PlayData;
using static Project.Common.WebApiManager;
using static Project.StudyHome.LessonApiData;
using static Project.Training.SolvitraRolePlayManager;


namespace Project.Training
{
    /// <summary>
    /// Speech-driven role-play manager. It overrides the init, Speak, Play, Sentence, Switch,
    /// retire and end hooks of the base scenario manager. SpeakingCheck and OPPT get their own
    /// answer checks, and every other role-play type uses the base JuliusCheck.
    /// </summary>
    public class SolvitraRolePlayManager : SolvitraScenarioManager
    {
        /// <summary>
        /// Created in ScenarioInit and used only by RetireConnect and EndConnect on the
        /// non-organization path, so it is null before ScenarioInit runs.
        /// </summary>
        private RoleplayApiData isRolePlayApiData = null;
        /// <summary>
        /// Used only by EndConnect when PlayData.Instance.isOrganization is set, to send the lesson
        /// end.
        /// </summary>
        private LessonApiData isLessonApiData = null;

        /// <summary>
        /// Created in ScenarioInit and used by both check coroutines only when
        /// PlayData.Instance.IsUseWhisper is set, to send the recording and read back WhisperText.
        /// </summary>
        private WhisperConnection whisperConnection = null;

        /// <summary>
        /// サーバーから受け取る値を初期化/シナリオの再生
        /// </summary>
        protected override void ScenarioInit()
        {
            // Both API objects are added as components of this GameObject so the retire and end
            // coroutines can yield on their requests.
            isRolePlayApiData = this.gameObject.AddComponent<RoleplayApiData>();
            isLessonApiData = this.gameObject.AddComponent<LessonApiData>();

            //会話力評価または外語OPPTはルートリング固定
            if (PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.SpeakingCheck || PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.OPPT)
            {
                // Forcing LPT.Try for SpeakingCheck and OPPT makes StatusSpeakInit hide the sample
                // voice button for these types.
                PlayData.Instance.LPTMode = LPT.Try;
            }

            //デバッグ用
            if (!PlayData.Instance.isQuestDebug)
            {
                // The scenario key is the numeric game id converted to a string, while the debug
                // branch below loads by quest name instead.
                StartScenario(PlayData.Instance.PlayGameId.ToString());
            }
            else
            {
                StartScenario(PlayData.Instance.questNameDebug);
            }

            // Only needed once a check coroutine runs with IsUseWhisper on, so creating it after
            // StartScenario is early enough.
            whisperConnection = new WhisperConnection();

            //発話デバッグ用
            if (PlayData.Instance.isDebugEvalEdit)
            {
                // The correct and incorrect debug buttons are made only for OPPT and
                // SpeakingCheck, because DebugAnswer picks choices by their Point values of 100
                // and 0.
                if (PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.OPPT || PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.SpeakingCheck)
                {
                    Debug.Log("デバッグボタン〇✕作成");

                    //〇ボタン
                    RectTransform maru = InterfaceButton.Make("Correct", InterfaceRectTransformType.UpperRight, new Vector2(-50, -500), new Vector2(100, 100), "正解\nで進行");
                    // The button is parented under a fixed hierarchy path. The object at
                    // uGuiCanvas/Main/LetterBox must exist, or reading .transform on the null Find
                    // result throws.
                    maru.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false);
                    // Moving it to the last sibling draws it above the other LetterBox children.
                    maru.SetAsLastSibling();
                    // The CanvasGroup alpha of 0.5 leaves the scene visible under the button.
                    maru.gameObject.AddComponent<CanvasGroup>().alpha = 0.5f;
                    // The lambda passes true, so a press is treated as a correct answer by
                    // DebugAnswer.
                    maru.gameObject.GetComponent<Button>().onClick.AddListener(() => DebugAnswer(true));

                    //✕ボタン
                    RectTransform batsu = InterfaceButton.Make("Incorrect", InterfaceRectTransformType.UpperRight, new Vector2(-50, -600), new Vector2(100, 100), "不正解\nで進行");
                    batsu.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false);
                    batsu.SetAsLastSibling();
                    batsu.gameObject.AddComponent<CanvasGroup>().alpha = 0.5f;
                    // The lambda passes false, so DebugAnswer takes a 0-point choice when any
                    // 100-point choice exists.
                    batsu.gameObject.GetComponent<Button>().onClick.AddListener(() => DebugAnswer(false));
                }
            }
        }

        /// <summary>
        /// Status.Speak状態の初期化
        /// </summary>
        protected override void StatusSpeakInit()
        {
            // The skip button preview is turned on in Speak for every type except OPPT, and
            // StatusPlayInit turns it off again under the same exception.
            if (PlayData.Instance.SelectedRolePlayType != PlayData.RolePlayType.OPPT)
            {
                m_scenarioCtrl.SkipButtonPreview(true);
            }
            // Every Speak state starts from the default mic icon, and StatusSpeakProccess then
            // moves it through listening, judging and push as the recognizer status changes.
            m_scenarioCtrl.SetDefaultMicStatus(false);
            //ちょっと試しにやってみるでは音声再生をOFFにする
            if (PlayData.Instance.LPTMode == LPT.Try)
            {
                m_scenarioCtrl.SampleVoiceButtonPreview(false);
            }

            // With the mic off, recognition is not started here. The mic-off branch of
            // StatusSpeakProccess then only exits the recognizer on End and shows justawait.
            if (isMicOn)
            {
                StartJulius();
            }
        }

        /// <summary>
        /// Status.Speak状態の処理
        /// </summary>
        protected override void StatusSpeakProccess()
        {
            if (isMicOn)
            {
                // Polled once per frame while in Speak. Non, Initialize and Start need no
                // handling, and the work happens on Recognition, ToEnd and End.
                switch (JuliusManager.GetStatus())
                {
                    case JuliusManager.Status.Non:
                        break;
                    case JuliusManager.Status.Initialize:
                        break;
                    case JuliusManager.Status.Start:
                        break;
                    case JuliusManager.Status.Recognition:
                        // The first Recognition frame switches the icon to listening and arms
                        // isJudge. Only an armed isJudge lets the End case start an answer check.
                        if (m_scenarioCtrl.GetMicStatus() != SolvitraScenarioController.MicStatus.listening)
                        {
                            m_scenarioCtrl.ChangeMicStatus(SolvitraScenarioController.MicStatus.listening, false);
                            isJudge = true;
                        }
                        // The actual volume is only tested for being above zero. While it is,
                        // m_volumeCnt climbs by 0.1 per frame and wraps to 0 once past 1.0, so the
                        // meter loops as a sawtooth instead of following the level.
                        if (JuliusManager.Instance.GetVolume() > 0)
                        {
                            if (m_volumeCnt > 1.0f)
                            {
                                m_volumeCnt = 0;
                            }
                            m_scenarioCtrl.ChangeMicVolume(m_volumeCnt);
                            m_volumeCnt += 0.1f;
                        }
                        break;
                    case JuliusManager.Status.ToEnd:
                        // While paused, the judging icon is not shown, and the End case later
                        // restores the push icon.
                        if (!m_scenarioCtrl.isPause)
                        {
                            m_scenarioCtrl.ChangeMicStatus(SolvitraScenarioController.MicStatus.judging, false);
                        }
                        break;
                    case JuliusManager.Status.End:
                        Debug.Log("-- 音声入力受付終了 --");
                        // isJudge is cleared before any check starts, so later frames that still
                        // see End do not start a second check coroutine for the same utterance.
                        if (isJudge)
                        {
                            isJudge = false;
                            // ★OPPTの場合は専用の判定処理
                            if (PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.OPPT)
                            {
                                // Each check coroutine reports through its own callback, and all
                                // three callbacks finish in JuliusResultCheck.
                                StartCoroutine(JuliusCheckForOppt(JuliusCheckForOppt_Callback));
                            }
                            // ★会話力チェックの場合は専用の判定処理
                            else if (PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.SpeakingCheck)
                            {
                                // The SpeakingCheck check records pronunciation, impression,
                                // fluency and conversation points into PlayData.Instance before
                                // calling back.
                                StartCoroutine(JuliusCheckForSpeakingCheck(JuliusResult_SpeakingCheck_Callback));
                            }
                            // ここまで
                            else
                            {
                                // The base JuliusCheck is used for plain role-play, and its
                                // callback also receives the recognized text.
                                StartCoroutine(JuliusCheck(JuliusResult_Other_Callback));
                            }
                        }
                        else
                        {
                            // End reached without a Recognition frame (isJudge false) means there
                            // is nothing to judge, so the recognizer is simply exited.
                            JuliusManager.Instance.Exit();
                        }
                        if (m_scenarioCtrl.isPause)
                        {
                            // A pause during recognition ends with the push icon, and the pause
                            // flag is cleared so the next utterance is handled normally.
                            m_scenarioCtrl.ChangeMicStatus(SolvitraScenarioController.MicStatus.push, false);
                            m_scenarioCtrl.isPause = false;
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // With the mic off, the recognizer is still exited when it reports End, and the
                // icon returns to justawait.
                if (JuliusManager.GetStatus() == JuliusManager.Status.End)
                {
                    JuliusManager.Instance.Exit();
                    m_scenarioCtrl.ChangeMicStatus(SolvitraScenarioController.MicStatus.justawait, false);
                }
            }

            //デバッグ用要素が編集されたらJuliusが入った事にする
            if (PlayData.Instance.isDebugEvalEdit)
            {
                // In debug evaluation mode, a sentence typed into the choice control stands in for
                // a recognition result, checked once per frame.
                SolvitraChoiceControl choiceCtrl = m_mainObj.GetComponentInChildren<SolvitraChoiceControl>();

                if (!isMicOn)
                {
                    // Typed sentences are only honored when the mic is off. With the mic on they
                    // are discarded so they cannot race a real recognition.
                    if (!string.IsNullOrEmpty(choiceCtrl.DebugSelectSentence))
                    {
                        Debug.Log("SolvitraRolePlayManager: デバッグJulius判定: " + choiceCtrl.DebugSelectSentence);
                        // When the base DummyJuliusCheck accepts the text, the current PlayData
                        // score is evaluated and the scenario resumes. Otherwise nothing advances.
                        if (DummyJuliusCheck(choiceCtrl.DebugSelectSentence))
                        {
                            m_scenarioCtrl.Evaluation((int)PlayData.Instance.Score);
                            ReStartScenario();
                        }
                        // Cleared after one use so the same typed sentence is not judged again on
                        // the next frame.
                        choiceCtrl.DebugSelectSentence = "";
                    }
                }
                else
                {
                    choiceCtrl.DebugSelectSentence = "";
                }
            }
        }

        #region --- Juliusコールバック項目 ---

        /// <summary>
        /// 外語OPPT用
        /// </summary>
        /// <param name="result"></param>
        private void JuliusCheckForOppt_Callback(bool result)
        {
            // OPPT callback. A failed match is evaluated as -1 before the shared retry-or-continue
            // handling.
            Debug.Log("外語OPPT用");
            if (!result)
            {
                Debug.Log("RolePlayType.OPPT");
                m_scenarioCtrl.Evaluation(-1);
            }
            // result is true only when the OPPT check matched a choice and a SpeechStop time was
            // recorded.
            JuliusResultCheck(result);
        }

        /// <summary>
        /// 会話力評価用
        /// </summary>
        /// <param name="result"></param>
        private void JuliusResult_SpeakingCheck_Callback(bool result)
        {
            // SpeakingCheck callback. It mirrors the OPPT one, evaluating -1 on failure.
            Debug.Log("会話力チェック用");
            if (!result)
            {
                Debug.Log("SpeakingCheck");
                m_scenarioCtrl.Evaluation(-1);
            }
            JuliusResultCheck(result);
        }

        /// <summary>
        /// その他処理用
        /// </summary>
        /// <param name="result"></param>
        private void JuliusResult_Other_Callback(bool result,string recogText)
        {
            // The recognized text is kept for the base class. Unlike the other two callbacks,
            // evaluation here always uses PlayData.Instance.Score, whether or not the answer
            // matched.
            isOrgAnswerText = recogText;

            Debug.Log("発話内容を採点");
            m_scenarioCtrl.Evaluation((int)PlayData.Instance.Score);
 

            JuliusResultCheck(result);
        }

        /// <summary>
        /// Juliusの判定結果関係
        /// </summary>
        /// <param name="result"></param>
        private void JuliusResultCheck(bool result)
        {
            // On failure every loaded character plays FAILED_MOTION and the say-again icon
            // appears. SetMotion then restores the earlier motion and flags IsJuliusRestart. In
            // auto mode recognition and the gauge restart at once.
            if (!result)
            {
                // Read before the failed motion is applied, so SetMotion can return the characters
                // to the motion that was playing when the answer failed.
                string motion = ModelManager.GetJustBeforeMotionAnime();
                foreach (string charName in ModelManager.GetLoadedCharName())
                {
                    ModelManager.ChangeAnimation(charName, FAILED_MOTION);
                }

                m_scenarioCtrl.StartCoQestionIconSayagain(false);
                // Runs in parallel with the rest of this method, so the mic status below is reset
                // before the motion has finished.
                StartCoroutine(SetMotion(motion));

                if (m_scenarioCtrl.IsAutoMode())
                {
                    // Auto mode restarts recognition immediately rather than waiting for the
                    // IsJuliusRestart flag that SetMotion sets.
                    JuliusManager.Instance.StartJulius(false);
                    StartCoroutine(m_scenarioCtrl.MetaerGage());
                }
                m_scenarioCtrl.SetDefaultMicStatus(false);
                Debug.Log("-- 音声入力受付再開 --");
            }
            else
            {
                // A matched answer resumes the scenario flow with no failure motion.
                ReStartScenario();
            }
        }

        #endregion

        /// <summary>
        /// Juliusの失敗モーションからモーション再開
        /// </summary>
        /// <returns></returns>
        private IEnumerator SetMotion(string bkMotion)
        {
            // Waits for the restored motion to start and for the animation to end before allowing
            // a restart, so input does not reopen during the failure animation.
            yield return ModelManager.SetMotion(bkMotion);
            yield return ModelManager.WaitAnimEnd();
            // The scenario controller reads this flag to know the failure animation is over and
            // recognition may begin again.
            m_scenarioCtrl.IsJuliusRestart = true;
        }

        /// <summary>
        /// Status.Play状態の初期化
        /// </summary>
        protected override void StatusPlayInit()
        {
            // Mirrors StatusSpeakInit: leaving Speak hides the skip button preview, except in OPPT
            // where it is never turned on.
            if (PlayData.Instance.SelectedRolePlayType != PlayData.RolePlayType.OPPT)
            {
                m_scenarioCtrl.SkipButtonPreview(false);
            }

            // During playback the mic shows justawait until the next Speak state.
            m_scenarioCtrl.ChangeMicStatus(SolvitraScenarioController.MicStatus.justawait, false);
        }

        /// <summary>
        /// コルーチン C#18
        /// </summary>
        /// <param name="scenarioDetail">コメントデータ</param>
        /// <returns>IEnumerator</returns>
        public override IEnumerator CommandSentence(Project.Common.ScenarioData.ScenarioDetails scenarioDetail)
        {
            //キャラをシーンごとにランダムで変える
            if (PlayData.Instance.IsSolvitraFlag && !PlayData.Instance.IsNoChangeScenarioChara && !string.IsNullOrEmpty(scenarioDetail.Name) && !"Player".Equals(scenarioDetail.Name))
            {
                // A partner speaker name may be replaced by the playing character's name when Solvitra
                // is on and character change is allowed.
                scenarioDetail.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
            }

            // An empty name or "Player" marks the learner's own line. Its Japanese text is shown
            // as the under-talk text and as the learner's line in the choice control, and no voice
            // is played.
            if (string.IsNullOrEmpty(scenarioDetail.Name) || "Player".Equals(scenarioDetail.Name)) //名前がない場合は発話内容を送信
            {
                m_choiceControl.ChoiceSelect("00");
                m_scenarioCtrl.GetUnderTalkText().text = scenarioDetail.JapaneseText;
                m_mainObj.GetComponentInChildren<SolvitraChoiceControl>().SetMySelfText(scenarioDetail.JapaneseText);
            }
            else
            {
                // Filled by the PlayVoice callback, and set only when a character audio source is
                // found.
                bool result = false;
                m_scenarioCtrl.SetCharaSpeakObj(true);
                // The speaker label shows the display name PlayData.GetCharName returns for the
                // row's name.
                m_textControl.SetText(m_scenarioCtrl.GetSpeekerText(), PlayData.GetCharName(scenarioDetail.Name));

                // SpeakingCheck and OPPT never show the partner's words. The English line reads
                // "SOUND ONLY" and the Japanese subtitle is left untouched.
                if (PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.SpeakingCheck || PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.OPPT)
                {
                    m_textControl.SetText(m_scenarioCtrl.GetUpperTalkTextEn(), "SOUND ONLY");
                }
                else
                {
                    //EN（英語字幕）
                    if (!(string.IsNullOrEmpty(scenarioDetail.EnglishText)))
                    {
                        // In Try mode, "SOUND ONLY" is shown when IsSolvitraFlag is off. With it
                        // on, both the Japanese and English subtitles are shown.
                        if (PlayData.Instance.LPTMode == LPT.Try)
                        {
                            if (!PlayData.Instance.IsSolvitraFlag)
                            {
                                m_textControl.SetText(m_scenarioCtrl.GetUpperTalkTextEn(), "SOUND ONLY");
                            }
                            else
                            {
                                m_textControl.SetText(m_scenarioCtrl.GetUpperTalkTextJp(), scenarioDetail.JapaneseText);
                                m_textControl.SetText(m_scenarioCtrl.GetUpperTalkTextEn(), scenarioDetail.EnglishText);
                            }
                        }
                        else
                        {
                            // Outside Try mode, a row with English but no Japanese text is marked
                            // as having no voice via SetNoVoice, and the English text is still
                            // shown.
                            if (string.IsNullOrEmpty(scenarioDetail.JapaneseText))
                            {
                                m_textControl.SetNoVoice(scenarioDetail.Name);
                            }
                            m_scenarioCtrl.GetUpperTalkTextEn().text = scenarioDetail.EnglishText;
                        }
                    }

                    // Outside Try mode the Japanese subtitle is always written, as an empty string
                    // when missing, so text from the previous line does not stay on screen.
                    if (PlayData.Instance.LPTMode != LPT.Try)
                    {
                        //JP（日本語字幕）
                        if (!string.IsNullOrEmpty(scenarioDetail.JapaneseText))
                        {
                            m_scenarioCtrl.GetUpperTalkTextJp().text = scenarioDetail.JapaneseText;
                        }
                        else
                        {
                            m_scenarioCtrl.GetUpperTalkTextJp().text = "";
                        }
                    }
                }

                /// 音声再生
                m_voicePlayTime = 0;
                // The audio source is looked up by speaker name. When none exists, the play time
                // stays 0 and the wait below falls back to the text preview time.
                AudioSource audioSource = ModelManager.GetAudioSource(scenarioDetail.Name);
                if (audioSource == null)
                {
                    ShowDebugLog("キャラの音源を取得できませんでした。");
                }
                else
                {
                    // Any "Character1" in the voice file name is replaced with the name
                    // SetPlayCharName returns for the playing character's id. The field below
                    // keeps that resolved name.
                    scenarioDetail.VoiceFile = scenarioDetail.VoiceFile.Replace("Character1", SetPlayCharName(PlayData.Instance.m_playCharacterID));
                    scenarioDetailVoiceFile = scenarioDetail.VoiceFile;
                    // The coroutine waits for PlayVoice, which reports success through the
                    // callback that sets result.
                    yield return VoiceManager.PlayVoice(GetScenarioName(), scenarioDetail.VoiceFile, m_scenarioType, scenarioDetail.Name, scenarioDetail.VoiceText, audioSource, (res) => result = res);
                    if (result)
                    {
                        // The clip length is taken only when PlayVoice reported success, so a
                        // failed play falls back to the preview time below.
                        m_voicePlayTime = VoiceManager.GetPlayTime();
                    }
                }
            }
            // The line goes to the log whichever branch ran, including the learner's own lines.
            AddLog(scenarioDetail);

            // m_deltaTime and the end flag are reset so timing for the wait below starts from this
            // line.
            m_deltaTime = 0;
            m_voicePlayEndFlg = false;
            // Two seconds are added to either source of time. For example, a 3.5 s voice gives 5.5
            // s, and with no voice a text preview ending at 4 s gives 6 s.
            if (m_voicePlayTime > 0)
            {
                m_voicePlayTime += 2f;
            }
            else
            {
                m_voicePlayTime = m_textControl.GetPreviewEndTime() + 2f;
            }

            // Yields once per frame until m_voicePlayEndFlg becomes true, so the next command
            // waits for this line to finish.
            while (!m_voicePlayEndFlg)
            {
                yield return null;
            }

            // For IsWait rows, the coroutine also waits for the speaker's move monitoring on the
            // child named after the speaker plus "Render". If that child is missing the wait is
            // skipped.
            if (scenarioDetail.IsWait)
            {
                Transform t = m_mainObj.transform.Find(scenarioDetail.Name + "Render");
                if (t != null)
                {
                    yield return StartCoroutine(t.GetComponent<CharMoveControl>().MoveMonitoring());
                }
            }
        }

        /// <summary>
        /// Switchのパラメータで条件分岐C#18
        /// </summary>
        /// <param name="scenarioDetail">コメントデータ</param>
        /// <param name="idx">インデックス</param>
        /// <returns>Status</returns>
        protected override int CommandSwitch(ScenarioData.ScenarioDetails scenarioDetail, int idx)
        {
            //ロールプレイの場合のみ動かす
            if (PlayData.Instance.SelectedRolePlayType != PlayData.RolePlayType.SpeakingCheck && PlayData.Instance.SelectedRolePlayType != PlayData.RolePlayType.OPPT)
            {
                // Plain role-play types use the base Switch handling. The code below runs only for
                // SpeakingCheck and OPPT.
                return base.CommandSwitch(scenarioDetail, idx);
            }

            // Keeps the index of the first Switch row so the row just before it can be read as the
            // question text.
            int nowIdx = idx;
            // The loop ANDs in each row's flag, so the run counts only when every Switch row in it
            // is flagged. For example, flags true, true, false give false.
            bool isAddSwitch = scenarioDetail.addSwitchCntFlag;
            //Switchコマンドのアイテムを取得
            GetChoiceList().Clear();
            // The first Switch row is added here. The loop below then appends each following row
            // while the next command is Switch, leaving idx on the last Switch row. The scenario
            // list must not end on a Switch row, or reading idx + 1 runs past the list.
            GetChoiceList().Add(scenarioDetail);

            //idxが次のSwitchになるまで繰り返し
            // Switchが構成されているシナリオの間は以下を繰り返し注入
            while (ScenarioData.Command.Switch.ToString().Equals(GetScenarioData().ScenarioList[idx + 1].Command))
            {
                //比較もとのscenarioListの次を見るので、無条件でidxをインクリメント
                idx++;

                //なぜかループに入る前からちょ最新フレームになっているので、最新フレームをindexで取得し直す。
                scenarioDetail = GetScenarioData().ScenarioList[idx];

                //Switchが連続して呼ばれているときは一回目に入っていたフラグに合わせる
                isAddSwitch &= scenarioDetail.addSwitchCntFlag;

                // SpeakingCheck keeps the "default" row as a candidate and stores its Label in
                // m_defaultChoice. OPPT leaves the "default" row out of the list.
                if (PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.SpeakingCheck)
                {
                    //defaultの選択肢を除外する場合はこちら
                    if (scenarioDetail.Name.Equals("default"))
                    {
                        m_defaultChoice = scenarioDetail.Label;
                    }
                    GetChoiceList().Add(scenarioDetail);
                }
                else
                {
                    //defaultの選択肢を除外した場合はこちら
                    if (!scenarioDetail.Name.Equals("default"))
                    {
                        GetChoiceList().Add(scenarioDetail);
                    }
                }
            }

            // From here the choice list is complete, and the check coroutines match against it in
            // this order.
            Debug.Log("Roleplay: 選択肢蓄積 End");


            // ここから外語OPPTアクションなし

            // OPPTロールプレイ設問文追加
            if (PlayData.Instance.SelectedRolePlayType == RolePlayType.OPPT &&
                GetChoiceList().Where(x => x.Point == 1).ToList().Count > 0 && GetScenarioData().ScenarioList[nowIdx - 1].Command.Equals("Sentence"))
            {
                // For OPPT, when any choice has Point 1 and the row before the Switch run is a
                // Sentence, that row's English text is recorded as the question. VoiceText is used
                // when the English text is empty. nowIdx must be at least 1 for this lookup.
                string setText = GetScenarioData().ScenarioList[nowIdx - 1].EnglishText;

                //音声再生で英語字幕がなくて、日本語字幕があった場合
                if (string.IsNullOrEmpty(setText))
                {
                    setText = GetScenarioData().ScenarioList[nowIdx - 1].VoiceText;
                }
                // questionList grows once per qualifying Switch run. JuliusCheckForOppt adds to
                // answerList under the same Point 1 test.
                PlayData.Instance.GameResult.questionList.Add(setText);
            }
            // OPPTロールプレイ設問文追加 ここまで

            // 体験版模範解答対応(switch分について)
            if (PlayData.Instance.isOrganization)
            {
                // In organization play every Switch run counts as a question, whatever its points.
                PlayData.Instance.QuestionCount++;

                List<ScenarioData.ScenarioDetails> switchData = GetChoiceList();
                //選択肢の中で得点が100、0点が含まれている場合
                if (switchData.Count > 1)
                {
                    // Counts the choices worth exactly 0 and exactly 100, to decide whether this
                    // run counts toward SwitchCount.
                    int ptZero = 0;
                    int ptHundred = 0;
                    for (int i = 0; i < switchData.Count; i++)
                    {
                        if (switchData[i].Point == 0)
                        {
                            ptZero += 1;
                        }

                        if (switchData[i].Point == 100)
                        {
                            ptHundred += 1;
                        }
                    }

                    //0点の場合は回収
                    if (ptZero == switchData.Count)
                    {
                        // All choices at 0 points: only logged, and SwitchCount is unchanged.
                        Debug.Log("SolvitraRolePlayManager: 選択肢 0 埋め: " + ptZero);
                    }
                    //100点の場合は回収
                    else if (ptHundred == switchData.Count)
                    {
                        // All choices at 100 points: also only logged, since the learner cannot
                        // choose between scores.
                        Debug.Log("SolvitraRolePlayManager: 選択肢 100 埋め: " + ptHundred);
                    }
                    //両方含まれている場合は2択としてカウント
                    else if (ptHundred > 0)
                    {
                        //Switchカウントを増やす
                        PlayData.Instance.SwitchCount++;
                        // Mixed points with at least one 100 count as a two-way question. For
                        // example, {100, 0, 50} counts, while {50, 0} does not.
                        Debug.Log("SolvitraRolePlayManager: 2択 100点 カウント: " + PlayData.Instance.SwitchCount);
                    }
                }
                //選択肢が1つしか無い場合も得点が100の場合は回収
                else if (switchData.Count == 1 && switchData[0].Point == 100)
                {
                    //Switchカウントを増やす
                    PlayData.Instance.SwitchCount++;
                    // A single choice counts only when it is worth 100, so a lone 0 or 50 choice
                    // adds nothing.
                    Debug.Log("SolvitraRolePlayManager: 1択だけど 2択カウント増加: " + PlayData.Instance.SwitchCount);
                }

            }
            // 体験版模範解答対応(switch分について) ここまで
            else if (PlayData.Instance.SelectedRolePlayType == RolePlayType.SpeakingCheck)
            {
                // Outside organization play, SpeakingCheck counts the run only when every row in
                // it carried addSwitchCntFlag.
                if (isAddSwitch)
                {
                    //Switchカウントを増やす
                    PlayData.Instance.SwitchCount++;
                }

                Debug.Log("SolvitraRolePlayManager: 一般 : カウント: " + PlayData.Instance.SwitchCount);
            }

            // Returning the last Switch row's index makes the caller continue after the whole run.
            return idx;
        }


        // ここから外語OPPTアクション追加

        /// <summary>
        /// 外語OPPTON用
        /// </summary>
        /// <param name="resultCallback">コールバック</param>
        /// <returns>IEnumerator</returns>
        private IEnumerator JuliusCheckForOppt(Action<bool> resultCallback)
        {
            // Stays false unless a choice matches and a SpeechStop time is recorded.
            bool result = false; //返り値用

            // The recognizer's result object is fetched once and reused for text, phonemes, event
            // times and matching.
            JuliusResult jResult = JuliusManager.Instance.GetResult();
            jResult.ClearWaveFile();

            // ユーザー発話文字列獲得
            isOrgAnswerText = "";
            if (jResult.isPass2.Count > 0)
            {
                // The first pass2 result is uppercased and trimmed, and stays empty when there is
                // none. For example, " good morning " becomes "GOOD MORNING".
                isOrgAnswerText = jResult.isPass2[0].GetStrResult().ToUpper().TrimStart().TrimEnd();
            }
            Debug.Log($"JuliusCheckForOppt:Solvitra:ユーザー発話文字列={isOrgAnswerText}");

            // Yields once per frame until a RecEnd time is recorded, meaning any value other than
            // DateTime.MinValue, so matching uses the finished recording.
            while (JuliusManager.Instance.GetResult().GetEventTime(JuliusResult.EventTime.RecEnd) == DateTime.MinValue)
            {
                yield return null;
            }

            // answerList is built in choice-list order, so the index returned by CheckAnser also
            // indexes GetChoiceList().
            List<string> answerList = new List<string>();
            foreach (ScenarioData.ScenarioDetails item in GetChoiceList())
            {
                answerList.Add(item.JuliusText);
            }

            /// Julius判定
            PhonemeInfo phonemeInfo = null;
            // Starts at 0 and is replaced by the matcher's result, where a negative value means no
            // choice matched.
            int idx = 0;

            // WhisperTest
            if (PlayData.Instance.IsUseWhisper)
            {
                // The Whisper path always captures phonemes, sends the recording and candidates,
                // then matches using both WhisperText and the original recognizer text.
                phonemeInfo = new PhonemeInfo();
                phonemeInfo.part = GetSpeakPart();
                yield return jResult.GetPhoneme(r => phonemeInfo.phoneme = r);
                yield return whisperConnection.WhisperRequest(JuliusManager.Instance.GetResult().GetRecordingFilePath(), answerList);

                /// 音声認識の原文を修正しない方法
                idx = whisperConnection.CheckAnser(answerList, whisperConnection.WhisperText, isOrgAnswerText);
            }
            else
            {
                //音素記録の解答
                if (isPhonemeSend)
                {
                    // Without Whisper, phonemes are captured only when isPhonemeSend is set, and
                    // the recognizer's own CheckAnser picks the choice.
                    phonemeInfo = new PhonemeInfo();
                    phonemeInfo.part = GetSpeakPart();
                    yield return jResult.GetPhoneme(r => phonemeInfo.phoneme = r);
                }

                //スコア判定
                idx = jResult.CheckAnser(answerList);
            }

            // 判定前に録音ファイルを読めた場合は破棄する(スタートボタンタップ前)
            if (jResult.GetEventTime(EventTime.SpeechStop).Equals(DateTime.MinValue))
            {
                // A SpeechStop time still at DateTime.MinValue forces idx to -1, so the answer
                // counts as failed even if a choice matched.
                Debug.Log($"JuliusResult.EventTime.SpeechStop：{jResult.GetEventTime(EventTime.SpeechStop)}, DateTime.MinValue{DateTime.MinValue}");
                Debug.Log($"Whisper判定検証用：バックグラウンドからの復帰で呼ばれていない");
                idx = -1;
            }

            // A non-negative idx is a match, and it indexes the choice list directly.
            if (idx >= 0)
            {
                result = true;

                //採点処理
                if (GetChoiceList().Where(x => x.Point == 1).ToList().Count > 0)
                {
                    //解答を格納
                    int[] nl = new[] { GetChoiceList()[idx].Point };
                    // Only when some choice has Point 1 is the chosen choice's Point stored, as a
                    // one-element array. Otherwise the row is passed through and not scored as a
                    // question.
                    PlayData.Instance.GameResult.answerList.Add(nl);
                }
                else
                {
                    Debug.Log("問題として扱わずに次へ進む");
                }

                // The matched choice is handed to the base class, which decides where the scenario
                // continues.
                SetJuliusChoice(GetChoiceList()[idx]);
                Debug.Log(GetChoiceList()[idx].JuliusText + " / " + GetChoiceList()[idx].Point + " を選択");
            }
            else
            {
                // No match leaves result false, so the callback evaluates -1 and JuliusResultCheck
                // replays the failure motion.
                Debug.Log("どの選択肢にも該当しない");
            }

            // The callback is invoked exactly once, at the end of the coroutine, whether or not a
            // choice matched.
            resultCallback.Invoke(result);
        }

        // ここまで外語OPPTアクション追加


        /// <summary>
        /// 会話力評価用の判定
        /// </summary>
        /// <param name="resultCallback">コールバック</param>
        /// <returns>IEnumerator</returns>
        private IEnumerator JuliusCheckForSpeakingCheck(Action<bool> resultCallback)
        {
            // Follows the same text capture, RecEnd wait, matching and SpeechStop guard as
            // JuliusCheckForOppt, then scores the match in detail.
            bool result = false; //返り値用
            JuliusResult jResult = JuliusManager.Instance.GetResult();
            jResult.ClearWaveFile();

            // ユーザー発話文字列獲得
            isOrgAnswerText = "";
            if (jResult.isPass2.Count > 0)
            {
                // Uppercased and trimmed the same way as in the OPPT check, and empty when there
                // is no pass2 result.
                isOrgAnswerText = jResult.isPass2[0].GetStrResult().ToUpper().TrimStart().TrimEnd();
            }
            Debug.Log($"JuliusCheckForSpeakingCheck:Solvitra:ユーザー発話文字列={isOrgAnswerText}");

            // Scoring reads the recording, so this waits until RecEnd has a time other than
            // DateTime.MinValue.
            while (JuliusManager.Instance.GetResult().GetEventTime(JuliusResult.EventTime.RecEnd) == DateTime.MinValue)
            {
                yield return null;
            }

            List<string> answerList = new List<string>();
            foreach (ScenarioData.ScenarioDetails item in GetChoiceList())
            {
                answerList.Add(item.JuliusText);
            }

            /// Julius判定
            PhonemeInfo phonemeInfo = null;
            // Index into both answerList and the choice list, and negative when nothing matched.
            int idx = 0;

            // WhisperTest
            if (PlayData.Instance.IsUseWhisper)
            {
                // With Whisper on, phonemes are always captured and the match also considers the
                // Whisper transcription.
                phonemeInfo = new PhonemeInfo();
                phonemeInfo.part = GetSpeakPart();
                yield return jResult.GetPhoneme(r => phonemeInfo.phoneme = r);
                yield return whisperConnection.WhisperRequest(JuliusManager.Instance.GetResult().GetRecordingFilePath(), answerList);

                /// 音声認識の原文を修正しない方法
                idx = whisperConnection.CheckAnser(answerList, whisperConnection.WhisperText, isOrgAnswerText);
            }
            else
            {
                //音素記録の解答
                if (isPhonemeSend)
                {
                    // Without Whisper, phoneme capture depends on isPhonemeSend, so phonemeInfo
                    // may stay null and skip the phoneme bookkeeping below.
                    phonemeInfo = new PhonemeInfo();
                    phonemeInfo.part = GetSpeakPart();
                    yield return jResult.GetPhoneme(r => phonemeInfo.phoneme = r);
                }

                //スコア判定
                idx = jResult.CheckAnser(answerList);
            }

            // 判定前に録音ファイルを読めた場合は破棄する(スタートボタンタップ前)
            if (jResult.GetEventTime(EventTime.SpeechStop).Equals(DateTime.MinValue))
            {
                Debug.Log($"JuliusResult.EventTime.SpeechStop：{jResult.GetEventTime(EventTime.SpeechStop)}, DateTime.MinValue{DateTime.MinValue}");
                Debug.Log($"Whisper判定検証用：バックグラウンドからの復帰で呼ばれていない");
                // A missing SpeechStop time turns any match into a failure, which increments the
                // failure count below.
                idx = -1;
            }

            if (idx >= 0)
            {
                result = true;
                // Set before scoring so the scenario's branch follows the matched choice.
                SetJuliusChoice(GetChoiceList()[idx]);

                //得点を登録
                float pronunciation = jResult.GetPronunciation(GetChoiceList()[idx].JuliusText);
                // Pronunciation is scored against the matched choice's JuliusText, while
                // impression needs no reference text.
                float impression = jResult.GetImpression();
                // Fluency needs the model answer's duration, which the steps below find in turn:
                // an estimate, the scenario audio clip, then synthesized speech.
                float fluency = 0;
                float playTime = 0;

                // Becomes true once a duration is obtained. While it is false, the VoiceText
                // fallback below may run.
                bool isEqual = false;

                // A model voice file for the chosen VoiceText is looked up. When there is none,
                // the duration is estimated from text length.
                string playerFileName = GetPlayerVoiceFile(GetChoiceList()[idx].VoiceText);
                //音声再生の選択肢がない場合は、まず模範解答を探す
                if (string.IsNullOrEmpty(playerFileName))
                {
                    //音声再生の選択肢がないので、それぞれ書き起こし分でのちょっと雑な計算
                    Debug.Log("英語:" + GetChoiceList()[idx].EnglishText + " 日本語:" + GetChoiceList()[idx].JapaneseText + " VoiceText:" + GetChoiceList()[idx].VoiceText + " Julius:" + GetChoiceList()[idx].JuliusText);

                    //文字数分で書き出し時間を取得
                    float timeRate = GetChoiceList()[idx].EnglishText.Contains(" ") ? 80 * 1.0f / 1000 : 150 * 1.0f / 1000;
                    playTime = GetChoiceList()[idx].EnglishText.Length * timeRate;
                    Debug.LogFormat("サンプル音声ファイルの再生時間(文字数 * {0})：{1}", timeRate, playTime);
                    isEqual = true;
                }
                else
                {
                    // When the model file exists, the loaded clip's length is the duration. A null
                    // clip leaves isEqual false so the VoiceText fallback can try.
                    AudioClip clip = DataManager.Instance.GetScenarioAudioClip(GetScenarioName(), playerFileName, m_scenarioType);
                    if (clip != null)
                    {
                        playTime = clip.length;
                        isEqual = true;
                        Debug.Log("サンプル音声ファイルの再生時間：" + playTime);
                    }
                    else
                    {
                        ShowDebugLog("音声ファイルの取得に失敗しました。");
                    }
                }

                //-- VoiceTextから取得するパート --

                //再生時間が取得できなかった場合はVoiceTextで音声を作成して再生時間を取得する
                if (!isEqual && PlayData.Instance.isVoiceText && !PlayData.IsChromeBook() && !PlayData.IsAndroidOrganization())
                {
                    // Synthesized speech is used only when isVoiceText is on and the platform is
                    // neither ChromeBook nor Android organization. The file is created and then
                    // loaded as WAV from a file URL to read its length.
                    VoiceText.CreateVoiceFile(PlayData.Instance.GetSampleVoiceActor(), GetChoiceList()[idx].VoiceText, "play");

                    using (UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequestMultimedia.GetAudioClip("file://" + VoiceText.GetVoiceFilePath(), UnityEngine.AudioType.WAV))
                    {
                        www.SendWebRequest();
                        // Yields once per frame until the local load finishes. On error playTime
                        // stays 0.
                        while (!www.isDone) { yield return null; }
                        if (www.error == null)
                        {
                            AudioClip downloadVoice = UnityEngine.Networking.DownloadHandlerAudioClip.GetContent(www);
                            playTime = downloadVoice.length;
                        }
                    }
                    Debug.Log("流暢採点用の音声ファイルの再生時間をVoiceTextから取得：" + playTime);
                }

                // Fluency is computed from whichever duration was found, which is 0 if every
                // source failed.
                fluency = jResult.GetFluency(playTime);

                //-----------------------------------------

                int gotPoint = GetChoiceList()[idx].Point;


                // 体験版模範解答対応
                if (PlayData.Instance.isOrganization)
                {
                    // 得点が100点で single choice
                    if (answerList.Count == 1)
                    {
                        // Organization play with a single candidate: choosing a 100-point answer
                        // raises MaxPointCount.
                        if (gotPoint == 100)
                        {
                            PlayData.Instance.MaxPointCount++;
                            Debug.Log("JuliusCheckForSpeakingCheck(): 単体 MaxPointCount : " + PlayData.Instance.MaxPointCount);
                        }
                    }
                    else
                    {
                        //選択肢の中から得点のみリストアップ
                        List<ScenarioData.ScenarioDetails> ptData = GetChoiceList();
                        // With several candidates, choices at exactly 0 and exactly 100 points are
                        // counted to spot uniform lists.
                        int ptZero = 0;
                        int ptHundred = 0;
                        for (int i = 0; i < ptData.Count; i++)
                        {
                            if (ptData[i].Point == 0)
                            {
                                ptZero += 1;
                            }

                            if (ptData[i].Point == 100)
                            {
                                ptHundred += 1;
                            }
                        }

                        //0点の場合は回収
                        if (ptZero == ptData.Count)
                        {
                            // When every choice is 0 points, the conversation points are 0.
                            gotPoint = 0;
                            Debug.Log("JuliusCheckForSpeakingCheck(): 0点埋め: " + gotPoint);
                        }

                        //100点の場合は回収
                        if (ptHundred == ptData.Count)
                        {
                            // When every choice is 100 points, the conversation points are also
                            // set to 0, and the test below then adds nothing to MaxPointCount.
                            gotPoint = 0;
                            Debug.Log("JuliusCheckForSpeakingCheck(): 100点埋め: " + gotPoint);
                        }

                        if (gotPoint > 0 && ptHundred > 0)
                        {
                            // The count rises when the chosen answer scored above 0 and the list
                            // holds a 100-point choice. For example, in {100, 50, 0}, choosing 100
                            // or 50 counts, while choosing 0 does not.
                            PlayData.Instance.MaxPointCount++;
                            Debug.Log("JuliusCheckForSpeakingCheck(): 複数 MaxPointCount : " + PlayData.Instance.MaxPointCount);
                        }
                    }

                }
                // 体験版模範解答対応 ここまで

                Debug.Log("JuliusCheckForSpeakingCheck(): 発話：" + pronunciation + " 印象：" + impression + " 流暢：" + fluency + " 会話：" + GetChoiceList()[idx].Point + "　会話ポイント:" + gotPoint);
                // Stores all four scores for this answer. gotPoint may differ from the choice's
                // own Point after the organization adjustments.
                PlayData.Instance.SetQuestResult(pronunciation, impression, fluency, gotPoint);

                if (phonemeInfo != null)
                {
                    // A correct answer replaces any earlier entry for the same part that
                    // CheckMistakeInfo finds, so each part keeps its latest correct phonemes.
                    phonemeInfo.isCorrect = true;
                    PhonemeInfo tmp = PlayData.Instance.CheckMistakeInfo(m_phonemeDataList, phonemeInfo.part);
                    if (tmp != null)
                    {
                        m_phonemeDataList.Remove(tmp);
                    }
                    m_phonemeDataList.Add(phonemeInfo);
                }
                Debug.Log(GetChoiceList()[idx].JuliusText + " / " + GetChoiceList()[idx].Point + " を選択");
            }
            else
            {
                Debug.Log("どの選択肢にも該当しない");

                //失敗回数が3回に到達したらスキップボタンを表示
                m_failedCount++;
                // The skip button appears on the third failed attempt and stays available on later
                // failures, since the count is not reset here.
                if (m_failedCount >= 3)
                {
                    m_scenarioCtrl.SkipButtonStateChange(true);
                }

                if (phonemeInfo != null)
                {
                    if (m_phonemeDataList.Count > 0)
                    {
                        // On failure the oldest phoneme entry is dropped before the new one is
                        // appended, so failures do not grow the list.
                        m_phonemeDataList.RemoveAt(0);
                    }
                    m_phonemeDataList.Add(phonemeInfo);
                }

                //不正解の時は警告ボイスを流す
                SetJuliusChoice(null);
                // Score -1 marks the failure for later evaluation, and SetJuliusChoice(null) on
                // the line before triggers the warning voice.
                PlayData.Instance.Score = -1;
            }

            // Invoked once after scoring or failure handling, leading to JuliusResultCheck.
            resultCallback.Invoke(result);
        }

        // ここから外語OPPT

        /// <summary>
        /// デバッグ用の正解不正解関係ボタン
        /// </summary>
        /// <param name="isCorrect">得点付け</param>
        private void DebugAnswer(bool isCorrect)
        {
            // Debug answers are accepted only while the scenario waits for speech. In any other
            // state the press only logs.
            if (GetScenarioStatus() != SolvitraScenarioManager.Status.Speak)
            {
                Debug.Log("〇✕ボタンが押されたが解答可能状態でない");
                return;
            }


            //選択肢を表示
            foreach (ScenarioData.ScenarioDetails item in GetChoiceList())
            {
                // Logs every candidate with its Point before one is chosen.
                Debug.Log("選択肢表示 01: " + item.JuliusText + " / " + item.Point);
            }

            // ここからOPPT

            if (GetChoiceList().Where(x => x.Point == 100).ToList().Count > 0)
            {
                // 体験版模範解答対応
                List<ScenarioData.ScenarioDetails> randomChoice = GetChoiceList().Where(x => x.Point == (isCorrect ? 100 : 0)).ToList();

                // When a 100-point choice exists, candidates are limited to 100-point choices for
                // a correct press and 0-point choices for an incorrect one. Only a correct press
                // raises MaxPointCount.
                if (isCorrect)
                {
                    PlayData.Instance.MaxPointCount++;
                    Debug.Log("正解したことにする: " + PlayData.Instance.MaxPointCount);
                }
                else
                {
                    Debug.Log("不正解したことにする");
                }

                //対象をランダムで選ぶ
                int pickUp = UnityEngine.Random.Range(0, randomChoice.Count);

                // The first matching candidate is the one used.
                pickUp = 0;
                Debug.Log("該当選択肢の得点: " + randomChoice[pickUp].Point);

                // 体験版対応後 解答を格納
                int[] getPoint = new[] { randomChoice[pickUp].Point };
                // Stored in the same one-element format the OPPT check uses for answerList.
                PlayData.Instance.GameResult.answerList.Add(getPoint);


                SetJuliusChoice(randomChoice[pickUp]);
                Debug.Log(randomChoice[pickUp].JuliusText + " / " + randomChoice[pickUp].Point + " を選択");

                // Scores use the base class's current pronunciation, impression and fluency
                // values, with the chosen choice's Point.
                PlayData.Instance.SetQuestResult(GetResultPronunciation(), GetResultImpression(), GetResultFluency(), randomChoice[pickUp].Point);
            }
            else
            { //外語OPPTのアクションなしはここに
                // Without a 100-point choice, the row is not scored and the choice at index 1 is
                // taken, which needs at least two candidates in the list.
                Debug.Log("問題として扱わずにスルーするが、候補内からランダムで1つ選択する");

                UnityEngine.Random.Range(0, GetChoiceList().Count);
                SetJuliusChoice(GetChoiceList()[1]);
                Debug.Log(GetChoiceList()[1].JuliusText + " / " + GetChoiceList()[1].Point + " を選択");
            }
            // ここまでOPPT

            JuliusManager.Instance.Exit();
            // The recognizer is exited before resuming, so a recognition still in progress is not
            // judged after the debug answer.
            ReStartScenario();
        }

        /// <summary>
        /// 中断時のサーバー通信関係C#18
        /// </summary>
        /// <returns>IEnumerator</returns>
        protected override IEnumerator RetireConnect(RetireRequest request)
        {
            // 体験版
            if (PlayData.Instance.isOrganization)
            {
                // Organization play sends nothing on retire. It only flags the home page state,
                // restores the parent content id and returns to Home.
                yield return null;
                PlayData.Instance.isPageTop = PlayData.Category.Non;
                PlayData.Instance.isPageTopORG = true;

                // プリントの場合、より上位のIDを接続
                if (PlayData.Instance.PlayGameInfo.isOrgCase == OrganizationLessonListResponse.ContentCase.PRACTICE)
                {
                    // For practice content, the small item id is replaced with the content id
                    // whose exContents points to it. When no entry matches, the id is kept.
                    OrganizationLessonListResponse.ContentList ids = PlayData.Instance.isOrganizationLessonLists.contens.FirstOrDefault(x => x.exContents == PlayData.Instance.PlayGameInfo.smallItem.id);
                    if (ids != null)
                    {
                        PlayData.Instance.PlayGameInfo.smallItem.id = ids.contentID;
                    }
                }

                // バリエーションの場合、より上位のIDを接続
                if (PlayData.Instance.PlayGameInfo.isOrgCase == OrganizationLessonListResponse.ContentCase.VARIATION)
                {
                    // For variation content, the variation lists of all VARIATION entries are
                    // searched together, and the id is replaced the same way as for practice
                    // content.
                    OrganizationLessonListResponse.VariationContentList vids = PlayData.Instance.isOrganizationLessonLists.contens.Where(x => x.contentCase == (int)OrganizationLessonListResponse.ContentCase.VARIATION).SelectMany(x => x.variationContentLists).FirstOrDefault(x => x.exContents == PlayData.Instance.PlayGameInfo.smallItem.id);
                    if (vids != null)
                    {
                        PlayData.Instance.PlayGameInfo.smallItem.id = vids.contentID;
                    }
                }

                // Home is loaded with the page-top flags set above.
                SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
            }
            else
            {
                // 会話力評価はroleplay/retireのLPTパラメタを1にして送る。
                if (PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.SpeakingCheck)
                {
                    // SpeakingCheck retires with lpt forced to 1, and other types keep the request
                    // as given.
                    request.lpt = 1;
                }

                // The scene changes only when the retire request reports success. On failure the
                // player stays in the scenario.
                yield return isRolePlayApiData.RoleplayRetire(request);
                if (isRolePlayApiData.isSuccess)
                {
                    PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;
                    SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                }
            }
        }

        /// <summary>
        /// 終了時のサーバー通信関係C#18
        /// </summary>
        /// <returns>IEnumerator</returns>
        protected override IEnumerator EndConnect()
        {
            // 体験版
            if (PlayData.Instance.isOrganization)
            {
                // Organization play ends the lesson, and ResultORG loads only when an end response
                // has arrived.
                yield return isLessonApiData.LessonEnd();
                if (isLessonApiData.isOrganizationEndResponse != null)
                {
                    // 採点取得後、リザルト画面への遷移
                    SceneChanger.LoadScene(SceneChanger.Scene.ResultORG, SceneChanger.TransType.SolvitraTalkEnd);
                }
            }
            else
            {
                //外語OPPTについては通信しない
                if (PlayData.Instance.SelectedRolePlayType != PlayData.RolePlayType.OPPT)
                {
                    // OPPT skips the server end call and goes straight to Result. Other types
                    // reach Result only when RoleplayEnd reports success.
                    yield return isRolePlayApiData.RoleplayEnd();
                    if (isRolePlayApiData.isSuccess)
                    {
                        //リザルト画面に遷移
                        SceneChanger.LoadScene(SceneChanger.Scene.Result, SceneChanger.TransType.SolvitraTalkEnd);
                    }
                }
                else
                {
                    //リザルト画面に遷移
                    SceneChanger.LoadScene(SceneChanger.Scene.Result, SceneChanger.TransType.SolvitraTalkEnd);
                }
            }
        }
    }
}
