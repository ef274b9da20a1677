/*
 * Plays a choice-based role-play scenario on top of Common.ScenarioManager by overriding its hooks
 * for setup, the play and speak states, Sentence and Switch commands, and the retire and end
 * network calls. In the speak state it reads the JuliusManager status on each call. When input
 * ends it starts one of three judging coroutines, chosen by SelectedRolePlayType: OPPT,
 * SpeakingCheck, or any other type. Each judge matches the speech against the choice list that
 * CommandSwitch gathered, writes scores into the PlayData singleton and passes a bool to a
 * callback. That callback either asks the player to try again or resumes the scenario through
 * ReStartScenario.
 */
using BestHTTP;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Project.Training
{
    /// <summary>
    /// 選択肢型シナリオ再生クラス.
    /// </summary>
    public class RolePlayManager : Common.ScenarioManager
    {
        /// <summary>
        /// API components that ScenarioInit adds to this GameObject; RetireConnect and EndConnect
        /// yield on their requests and read their success fields, so ScenarioInit must run before
        /// either.
        /// </summary>
        private Home.RoleplayApiData isRolePlayApiData;
        private StudyHome.LessonApiData isLessonApiData;

        /// <summary>
        /// Created in ScenarioInit and used only by the two judging coroutines when
        /// PlayData.IsUseWhisper is set, to send the recording and read back WhisperText.
        /// </summary>
        private WhisperConnection whisperConnection;

        /// <summary>
        /// シナリオ初期化.
        /// </summary>
        protected override void ScenarioInit()
        {
            // MonoBehaviours can only be created through AddComponent, which is why these are
            // attached here instead of constructed.
            isRolePlayApiData = gameObject.AddComponent<Home.RoleplayApiData>();
            isLessonApiData = gameObject.AddComponent<StudyHome.LessonApiData>();
            //Jupiter会話力判定チェック、OPPTは不正解でも次へ進む
            if (Common.PlayData.Instance.SelectedRolePlayType == Common.PlayData.RolePlayType.SpeakingCheck ||
                Common.PlayData.Instance.SelectedRolePlayType == Common.PlayData.RolePlayType.OPPT)
            {
                // Forcing LPT.Try makes later code show SOUND ONLY instead of English and keep the
                // sample-voice button inactive in the speak state; as the note says, these two
                // types move on even after a wrong answer.
                Common.PlayData.Instance.LPTMode = Common.PlayData.LPT.Try;
            }

            // In quest debug mode the scenario is loaded by the debug quest name instead of the
            // numeric game id turned into a string.
            if (!Common.PlayData.Instance.isQuestDebug)
            {
                StartScenario(Common.PlayData.Instance.PlayGameId.ToString());
            }
            else
            {
                StartScenario(Common.PlayData.Instance.questNameDebug);
            }
            whisperConnection = new WhisperConnection();



            // Debug-only overlay, shown only for OPPT and SpeakingCheck: two half-transparent
            // buttons at the upper right of the LetterBox, at y -500 and -600, that force a
            // correct or incorrect answer through DebugAnswer.
            if (Common.PlayData.Instance.isDebugEvalEdit)
            {
                if (Common.PlayData.Instance.SelectedRolePlayType == Common.PlayData.RolePlayType.OPPT ||
                   Common.PlayData.Instance.SelectedRolePlayType == Common.PlayData.RolePlayType.SpeakingCheck)
                {
                    Debug.Log("デバッグボタン〇✕作成");
                    RectTransform dbg_btn_O = Common.InterfaceButton.Make("Correct", Common.InterfaceRectTransformType.UpperRight, new Vector2(-50, -500), new Vector2(100, 100), "正解\nで進行");
                    // The uGuiCanvas/Main/LetterBox path must exist in the scene, otherwise Find
                    // returns null and reading transform throws; worldPositionStays false keeps
                    // the anchored offsets passed to Make.
                    dbg_btn_O.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false);
                    // Last sibling draws the button above the other LetterBox children.
                    dbg_btn_O.SetAsLastSibling();
                    dbg_btn_O.gameObject.AddComponent<CanvasGroup>().alpha = 0.5f;
                    dbg_btn_O.gameObject.GetComponent<Button>().onClick.AddListener(() => DebugAnswer(true));

                    RectTransform dbg_btn_X = Common.InterfaceButton.Make("Incorrect", Common.InterfaceRectTransformType.UpperRight, new Vector2(-50, -600), new Vector2(100, 100), "不正解\nで進行");
                    dbg_btn_X.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false);
                    dbg_btn_X.SetAsLastSibling();
                    dbg_btn_X.gameObject.AddComponent<CanvasGroup>().alpha = 0.5f;
                    dbg_btn_X.gameObject.GetComponent<Button>().onClick.AddListener(() => DebugAnswer(false));
                }
            }
        }

        /// <summary>
        /// ステータス「発話状態」初期化.
        /// </summary>
        protected override void StatusSpeakInit()
        {
            // OPPT never changes the skip button; the other types show it while the player is
            // expected to speak and hide it again in StatusPlayInit.
            if (Common.PlayData.Instance.SelectedRolePlayType != Common.PlayData.RolePlayType.OPPT)
            {
                m_scenarioCtrl.SkipButtonPreview(true);
            }

            //ボタンを説明状態へ戻す
            m_scenarioCtrl.SetDefaultMicStatus();

            //Jupiter会話力判定は、直前の発話音声ボタンが非アクティブのまま
            if (Common.PlayData.Instance.LPTMode == Common.PlayData.LPT.Try)
            {
                m_scenarioCtrl.SampleVoiceButtonPreview(false);
            }

            // Juliusを起動
            if (isMicOn)
            {
                // isMicOn comes from the base class; when it is off, recognition is not started
                // here and StatusSpeakProccess takes its mic-off branch.
                StartJulius();
            }
        }

        /// <summary>
        /// ステータス「発話状態」進行.
        /// </summary>
        protected override void StatusSpeakProccess()
        {
            // Julius稼働中
            if (isMicOn)
            {
                // The status is read again on every call, so each case compares against the
                // current mic status or isJudge to act on a change only once.
                switch (Common.JuliusManager.GetStatus())
                {
                    case Common.JuliusManager.Status.Non:
                    case Common.JuliusManager.Status.Initialize:
                        // 音声入力受付未開始
                        break;
                    // Start means recognition is launched but no voice has been accepted yet, so
                    // nothing changes on screen.
                    case Common.JuliusManager.Status.Start:
                        break;

                    case Common.JuliusManager.Status.Recognition:

                        // 音声受付状態
                        if (m_scenarioCtrl.GetMicStatus() != Common.ScenarioController.MicStatus.listening)
                        {
                            m_scenarioCtrl.ChangeMicStatus(Common.ScenarioController.MicStatus.listening);
                            // isJudge records that real voice input began; only then does the End
                            // case run a judge, otherwise it just exits JuliusManager.
                            isJudge = true;
                        }
                        // 入力中は音声ボリュームを設定
                        if (Common.JuliusManager.Instance.GetVolume() > 0.0f)
                        {
                            // m_volumeCnt is a ramp, not the measured level: while any volume
                            // above zero is heard it climbs 0.0, 0.1, 0.2 and so on, and it wraps
                            // to 0 once it passes 1.0, after about eleven calls, so the mic meter
                            // animates in a loop.
                            if (m_volumeCnt > 1.0f)
                            {
                                m_volumeCnt = 0.0f;
                            }
                            m_scenarioCtrl.ChangeMicVolume(m_volumeCnt);
                            m_volumeCnt += 0.1f;
                        }
                        break;

                    case Common.JuliusManager.Status.ToEnd:

                        // 入力終了直前
                        if (!m_scenarioCtrl.isPause)
                        {
                            // While paused the judging icon is held back; the End case below
                            // restores the push state and clears isPause.
                            m_scenarioCtrl.ChangeMicStatus(Common.ScenarioController.MicStatus.judging);
                        }
                        break;

                    case Common.JuliusManager.Status.End:

                        // 音声入力受付終了
                        Debug.Log("-- 音声入力受付終了 --");


                        // isJudge is cleared before the coroutine starts, so a later call that
                        // still sees End takes the else branch instead of starting a second judge.
                        if (isJudge)
                        {
                            isJudge = false;
                            // 判定
                            if (Common.PlayData.Instance.SelectedRolePlayType == Common.PlayData.RolePlayType.OPPT)
                            {
                                ///外語OPPTの判定作成が終わってないので一時的に処理
                                StartCoroutine(JuliusCheckForOppt(JuliusCheckForOppt_Callback));
                            }
                            else
                            if (Common.PlayData.Instance.SelectedRolePlayType == Common.PlayData.RolePlayType.SpeakingCheck)
                            {
                                ///会話力チェック用の判定とTOEIC-SW用に分ける
                                StartCoroutine(JuliusCheckForSpeakingCheck(JuliusResult_SpeakingCheck_Callback));
                            }
                            else
                            {
                                // The lambda forwards both the bool and the recognized text; only
                                // this callback stores that text into isOrgAnswerText.
                                StartCoroutine(JuliusCheck((result, recogText) => JuliusResult_Other_Callback(result, recogText)));
                            }
                        }
                        else
                        {
                            // 外語OPPTでは流れない
                            Common.JuliusManager.Instance.Exit();
                        }

                        // A pause that lasted until input ended returns the mic to push and clears
                        // the pause.
                        if (m_scenarioCtrl.isPause)
                        {
                            m_scenarioCtrl.ChangeMicStatus(Common.ScenarioController.MicStatus.push);
                            m_scenarioCtrl.isPause = false;
                        }
                        break;
                }
            }
            else
            {
                // SPEAK中にT_END到達
                if (Common.JuliusManager.GetStatus() == Common.JuliusManager.Status.End)
                {
                    // 即時終了
                    Common.JuliusManager.Instance.Exit();
                    // With the mic off, a recognizer that has reached End is shut down at once and
                    // the mic shows justawait.
                    m_scenarioCtrl.ChangeMicStatus(Common.ScenarioController.MicStatus.justawait);
                }
            }

            // Debug path: while the mic is off, a sentence picked through
            // ChoiceControl.DebugSelectSentence is judged by DummyJuliusCheck. The field is
            // cleared after each use, and also whenever the mic is on, so a pick is never judged
            // twice.
            if (Common.PlayData.Instance.isDebugEvalEdit)
            {
                // GetComponentInChildren returns null when no ChoiceControl is under m_mainObj;
                // the lines below assume one exists.
                Common.ChoiceControl choiceControl = m_mainObj.GetComponentInChildren<Common.ChoiceControl>();
                if (!isMicOn)
                {
                    if (!string.IsNullOrEmpty(choiceControl.DebugSelectSentence))
                    {
                        Debug.Log("RolePlayManager: デバッグJulius判定: " + choiceControl.DebugSelectSentence);

                        if (DummyJuliusCheck(choiceControl.DebugSelectSentence))
                        {
                            // On a match, the score already in PlayData.Score is passed to
                            // Evaluation and the scenario resumes without any voice input.
                            m_scenarioCtrl.Evaluation((int)Common.PlayData.Instance.Score);
                            ReStartScenario();
                        }
                        choiceControl.DebugSelectSentence = "";
                    }
                }
                else
                {
                    choiceControl.DebugSelectSentence = "";
                }
            }
        }

        /// <summary>
        /// OPPT判定::判定完了
        /// </summary>
        /// <param name="result">判定結果</param>
        private void JuliusCheckForOppt_Callback(bool result)
        {
            Debug.Log("外語OPPT用");
            // A failed match shows the evaluation for -1, the same value the SpeakingCheck judge
            // writes to PlayData.Score on failure; a pass shows nothing here and goes straight on.
            if (!result)
            {
                Debug.Log("RolePlayType.OPPT");
                m_scenarioCtrl.Evaluation(-1);
            }

            JuliusResultCheck(result);
        }

        /// <summary>
        /// 話力チェック::判定完了
        /// </summary>
        /// <param name="result">判定結果</param>
        private void JuliusResult_SpeakingCheck_Callback(bool result)
        {
            Debug.Log("会話力チェック用");
            if (!result)
            {
                Debug.Log("SpeakingCheck");
                m_scenarioCtrl.Evaluation(-1);
            }
            JuliusResultCheck(result);
        }

        /// <summary>
        /// その他ロールプレイ::判定完了
        /// </summary>
        /// <param name="result">判定結果</param>
        private void JuliusResult_Other_Callback(bool result, string recogText)
        {
            // Unlike the other two callbacks, this one always calls Evaluation with the current
            // PlayData.Score, pass or fail, after storing the recognized text for the base class.
            isOrgAnswerText = recogText;
            Debug.Log("発話内容を採点");
            m_scenarioCtrl.Evaluation((int)Common.PlayData.Instance.Score);
            JuliusResultCheck(result);
        }

        /// <summary>
        /// Shared tail of all three callbacks. A pass resumes the scenario. A fail plays
        /// FAILED_MOTION on every loaded character, shows the say-again prompt, restores the
        /// earlier motion and re-arms input.
        /// </summary>
        private void JuliusResultCheck(bool result)
        {
            if (!result)
            {
                // 判定不要時のキャラクターのアニメを記憶
                string bkMotion = Common.ModelManager.GetJustBeforeMotionAnime();

                foreach (string charName in Common.ModelManager.GetLoadedCharName())
                {
                    Common.ModelManager.ChangeAnimation(charName, FAILED_MOTION);
                }

                //「もう一度お願いします」の表示開始
                m_scenarioCtrl.StartCoQestionIconSayagain(false);
                // SetMotion runs alongside the rest of this method, so IsJuliusRestart becomes
                // true only some time after this method has returned.
                StartCoroutine(SetMotion(bkMotion));

                // オートモード中は自動で再度開始
                if (m_scenarioCtrl.IsAutoMode())
                {
                    // In auto mode recognition restarts at once with argument false and the meter
                    // gauge coroutine runs again; otherwise no restart is started here.
                    Common.JuliusManager.Instance.StartJulius(false);
                    StartCoroutine(m_scenarioCtrl.MetaerGage());
                }

                // The mic icon goes back to its idle state for the next attempt, after any
                // auto-mode restart above.
                m_scenarioCtrl.SetDefaultMicStatus();
                Debug.Log("-- 音声入力受付再開 --");
            }
            else
            {
                ReStartScenario();
            }

        }

        /// <summary>
        /// Both yields must finish before IsJuliusRestart is set, so anything reading that flag
        /// sees it only after the restored motion has ended.
        /// </summary>
        private IEnumerator SetMotion(string bkMotion)
        {
            yield return Common.ModelManager.SetMotion(bkMotion);
            yield return Common.ModelManager.WaitAnimEnd();

            m_scenarioCtrl.IsJuliusRestart = true;
        }


        /// <summary>
        /// ステータス「再生状態」の初期化.
        /// </summary>
        protected override void StatusPlayInit()
        {
            // Hidden while a line plays; OPPT leaves the skip button untouched in both states.
            if (Common.PlayData.Instance.SelectedRolePlayType != Common.PlayData.RolePlayType.OPPT)
            {
                m_scenarioCtrl.SkipButtonPreview(false);
            }

            // justawait marks that no speech is accepted while a line is playing.
            m_scenarioCtrl.ChangeMicStatus(Common.ScenarioController.MicStatus.justawait);
        }

        /// <summary>
        /// 対象シナリオ処理.
        /// </summary>
        /// <param name="scenarioDetail">シナリオ内容.</param>
        public override IEnumerator CommandSentence(Common.ScenarioData.ScenarioDetails scenarioDetail)
        {
            // キャラ発話
            if (string.IsNullOrEmpty(scenarioDetail.Name) || "Player".Equals(scenarioDetail.Name))
            {
                // プレイヤー発話なしの場合
                m_choiceControl.ChoiceSelect("00");
                // A line with an empty name or the name Player is the player's own turn: choice 00
                // is selected and only the Japanese text goes to the lower box, with no voice
                // played here.
                m_scenarioCtrl.GetUnderTalkText().text = scenarioDetail.JapaneseText;
            }
            else
            {
                // The speaker label shows the display name that PlayData maps from the scenario
                // name.
                m_textControl.SetText(m_scenarioCtrl.GetSpeekerText(), Common.PlayData.GetCharName(scenarioDetail.Name));

                // 会話力チェック、テストの場合は英語は流さない
                if (Common.PlayData.Instance.SelectedRolePlayType == Common.PlayData.RolePlayType.SpeakingCheck ||
                  Common.PlayData.Instance.SelectedRolePlayType == Common.PlayData.RolePlayType.OPPT)
                {
                    // SpeakingCheck and OPPT show SOUND ONLY, and because the Japanese block below
                    // sits inside the else, they show no Japanese text either.
                    m_textControl.SetText(m_scenarioCtrl.GetUpperTalkTextEn(), "SOUND ONLY");
                }
                else
                {
                    // 英語表示(字幕設定に関わらず表示)
                    if (!string.IsNullOrEmpty(scenarioDetail.EnglishText))
                    {
                        // ScenarioInit forces LPT.Try for the two types above, so here Try only
                        // applies to other types that were set to Try elsewhere.
                        if (Common.PlayData.Instance.LPTMode == Common.PlayData.LPT.Try)
                        {
                            m_textControl.SetText(m_scenarioCtrl.GetUpperTalkTextEn(), "SOUND ONLY");
                        }
                        else
                        {
                            // 日本語無い場合は英語セリフではボックス領域を小さくするための「no_voice」を設定
                            if (string.IsNullOrEmpty(scenarioDetail.JapaneseText))
                            {
                                // When no Japanese text exists, the no_voice setting gives an
                                // English-only line a smaller box.
                                m_textControl.SetNoVoice(scenarioDetail.Name);
                            }
                            m_scenarioCtrl.GetUpperTalkTextEn().text = scenarioDetail.EnglishText;
                        }
                    }
                    // 話力チェック、テスト以外は日本語表示オプション
                    if (Common.PlayData.Instance.LPTMode != Common.PlayData.LPT.Try)
                    {
                        // 日本語表示(字幕設定に依存)
                        if (!string.IsNullOrEmpty(scenarioDetail.JapaneseText))
                        {
                            m_scenarioCtrl.GetUpperTalkTextJp().text = scenarioDetail.JapaneseText;
                        }
                        else
                        {
                            // The Japanese box is cleared explicitly so the previous line's text
                            // does not stay on screen.
                            m_scenarioCtrl.GetUpperTalkTextJp().text = "";
                        }
                    }
                }

                // 音声再生
                bool result = false;
                // The duration resets before each voiced line; with no audio source, or a failed
                // play, it stays 0 and the text timing below is used instead.
                m_voicePlayTime = 0.0f;

                AudioSource audioSource = Common.ModelManager.GetAudioSource(scenarioDetail.Name);
                if (audioSource == null)
                {
                    ShowDebugLog("キャラの音源を取得できませんでした。");
                }
                else
                {
                    // PlayVoice is yielded to completion, so the callback has set result before it
                    // is read below.
                    yield return VoiceManager.PlayVoice(
                        GetScenarioName(),
                        scenarioDetail.VoiceFile,
                        m_scenarioType,
                        scenarioDetail.Name,
                        scenarioDetail.VoiceText,
                        audioSource,
                        (res) =>
                        {
                            result = res;
                        });

                    if (result)
                    {
                        // Only a successful play supplies a clip length; a failure keeps 0.
                        m_voicePlayTime = VoiceManager.GetPlayTime();
                    }
                }
            }

            AddLog(scenarioDetail);
            m_deltaTime = 0.0f;
            m_voicePlayEndFlg = false;
            // The wait gets a 2-second margin: a 3.5 s voice waits 5.5 s, and a line without voice
            // waits the text preview end time plus 2.
            if (m_voicePlayTime > 0)
            { // 音声とテキストの長さに「余裕」（最低2秒）を持たせるため
                m_voicePlayTime += 2;
            }
            else
            {
                m_voicePlayTime = m_textControl.GetPreviewEndTime() + 2;
            }
            // The flag is cleared just above and this coroutine yields once per frame until other
            // code sets it; nothing in this method sets it.
            while (!m_voicePlayEndFlg)
            {
                yield return null;
            }

            // 待機指示がある場合はキャラ移動監視
            if (scenarioDetail.IsWait)
            {
                // キャラ移動監視
                Transform charRenderObj = m_mainObj.transform.Find(scenarioDetail.Name + "Render");
                // The render child is named after the speaker plus Render; if it is absent the
                // move wait is skipped, and if present it must carry a CharMoveControl.
                if (charRenderObj != null)
                {
                    yield return StartCoroutine(charRenderObj.GetComponent<Common.CharMoveControl>().MoveMonitoring());
                }
            }
        }

        /// <summary>
        /// シナリオ条件分岐処理.
        /// </summary>
        /// <param name="scenarioDetail">指定されたシナリオデータ.</param>
        /// <param name="idx">対象シナリオindex.</param>
        /// <returns>変更したシナリオindex.</returns>
        protected override int CommandSwitch(Common.ScenarioData.ScenarioDetails scenarioDetail, int idx)
        {
            // Only SpeakingCheck and OPPT gather choices here; every other type uses the base
            // implementation unchanged.
            if (Common.PlayData.Instance.SelectedRolePlayType != Common.PlayData.RolePlayType.SpeakingCheck &&
                Common.PlayData.Instance.SelectedRolePlayType != Common.PlayData.RolePlayType.OPPT)
            {
                return base.CommandSwitch(scenarioDetail, idx);
            }

            // new_idx keeps the first Switch index so the line before the block can be read later;
            // idx moves to the last Switch row and is returned.
            int new_idx = idx;
            // The flag ends true only if every Switch row in the run has it set, because each
            // later row is ANDed in.
            bool addSwitchCntFlag = scenarioDetail.addSwitchCntFlag;
            GetChoiceList().Clear();
            GetChoiceList().Add(scenarioDetail);
            // Consecutive Switch rows form one choice set: if rows 10 to 12 are Switch and row 13
            // is a Sentence, idx ends at 12 with three choices. idx + 1 is read without a bounds
            // check, so a Switch run must not be the last row.
            while (Common.ScenarioData.Command.Switch.ToString().Equals(GetScenarioData().ScenarioList[idx + 1].Command))
            {
                idx++;
                scenarioDetail = GetScenarioData().ScenarioList[idx];
                addSwitchCntFlag &= scenarioDetail.addSwitchCntFlag;

                if (Common.PlayData.Instance.SelectedRolePlayType == Common.PlayData.RolePlayType.SpeakingCheck)
                {
                    // Only rows after the first are filtered, and the first row is always added.
                    // SpeakingCheck keeps default rows and remembers their Label in
                    // m_defaultChoice; OPPT drops default rows from the choices.
                    if (scenarioDetail.Name.Equals("default"))
                    {
                        m_defaultChoice = scenarioDetail.Label;
                    }
                    GetChoiceList().Add(scenarioDetail);
                }
                else
                {
                    if (!scenarioDetail.Name.Equals("default"))
                    {
                        GetChoiceList().Add(scenarioDetail);
                    }
                }
            }
            Debug.Log("Roleplay: 選択肢蓄積 End");

            if (Common.PlayData.Instance.SelectedRolePlayType == Common.PlayData.RolePlayType.OPPT)
            {
                //外語OPPTについては得点が1になる場合のみカウントする
                List<Common.ScenarioData.ScenarioDetails> point_1 = GetChoiceList().Where(x => x.Point == 1).ToList();
                // When any choice is worth 1 and the row before the run is a Sentence, that prompt
                // is recorded as a question: its EnglishText, or its VoiceText when the English is
                // empty.
                if (point_1.Count > 0 && GetScenarioData().ScenarioList[new_idx - 1].Command.Equals("Sentence"))
                {
                    string add_data = GetScenarioData().ScenarioList[new_idx - 1].EnglishText;
                    if (string.IsNullOrEmpty(add_data))
                    {
                        add_data = GetScenarioData().ScenarioList[new_idx - 1].VoiceText;
                    }
                    Common.PlayData.Instance.GameResult.questionList.Add(add_data);
                }
            }

            // Organization mode counts every Switch run as a question and increments SwitchCount
            // only for runs that can be answered for 100 without every choice being 100.
            if (Common.PlayData.Instance.isOrganization)
            {
                ///Organizationの処理
                Common.PlayData.Instance.QuestionCount++;
                List<Common.ScenarioData.ScenarioDetails> choiceList = GetChoiceList();
                if (choiceList.Count > 1)
                {
                    List<Common.ScenarioData.ScenarioDetails> zeroTensList = choiceList.Where(x => x.Point == 0).ToList();
                    List<Common.ScenarioData.ScenarioDetails> onehundredTensList = choiceList.Where(x => x.Point == 100).ToList();

                    // Examples: points [0,0] or [100,100] add nothing; [100,0] adds one; [50,0]
                    // adds nothing because no choice is 100; a single choice worth 100 also adds
                    // one.
                    if (zeroTensList.Count == choiceList.Count)
                    {
                        Debug.Log("RolePlayManager: 選択肢 0 埋め: " + zeroTensList.Count);
                    }
                    else if (onehundredTensList.Count == choiceList.Count)
                    {
                        Debug.Log("RolePlayManager: 選択肢 100 埋め: " + onehundredTensList.Count);
                    }
                    else if (onehundredTensList.Count > 0)
                    {
                        Common.PlayData.Instance.SwitchCount++;
                        Debug.Log("RolePlayManager: 2択 100点 カウント: " + Common.PlayData.Instance.SwitchCount);
                    }
                }
                else if (choiceList.Count == 1 && choiceList[0].Point == 100)
                {
                    Common.PlayData.Instance.SwitchCount++;
                    Debug.Log("RolePlayManager: 1択だけど 2択カウント増加: " + Common.PlayData.Instance.SwitchCount);
                }


            }
            else
            {
                // Outside organization mode only SpeakingCheck counts, and only when every row in
                // the run carried addSwitchCntFlag.
                if (Common.PlayData.Instance.SelectedRolePlayType == Common.PlayData.RolePlayType.SpeakingCheck)
                {
                    //ユーザの回答を選ぶ部分(switch文)
                    if (addSwitchCntFlag)
                    {
                        Common.PlayData.Instance.SwitchCount++;
                    }
                    Debug.Log("RolePlayManager: 一般 : カウント: " + Common.PlayData.Instance.SwitchCount);
                }
            }



            // Returning the last Switch index lets the caller continue after the whole run.
            return idx;
        }

        /// <summary>
        /// Judges an OPPT answer: it takes the top pass-2 string, waits for the recording to end,
        /// matches the choices through Whisper or the local result, and reports a bool to
        /// resultCallback.
        /// </summary>
        private IEnumerator JuliusCheckForOppt(Action<bool> resultCallback)
        {
            bool result = false;
            Common.JuliusResult juilusResult = Common.JuliusManager.Instance.GetResult();
            juilusResult.ClearWaveFile();

            isOrgAnswerText = "";
            if (juilusResult.isPass2.Count > 0)
            {
                // Only the first pass-2 result is used, upper-cased and trimmed at both ends; with
                // no result the string stays empty.
                isOrgAnswerText = juilusResult.isPass2[0].GetStrResult().ToUpper().TrimStart().TrimEnd();
            }
            Debug.Log("JuliusCheckForOppt:ユーザー発話文字列=" + isOrgAnswerText);

            // Yields one frame at a time while RecEnd still equals DateTime.MinValue, that is,
            // while it has not yet been set.
            while (Common.JuliusManager.Instance.GetResult().GetEventTime(Common.JuliusResult.EventTime.RecEnd).Equals(DateTime.MinValue))
            {
                yield return null;
            }

            // answerList is built in the same order as GetChoiceList, so an index returned by
            // CheckAnser points into both.
            List<string> answerList = new List<string>();

            foreach (Common.ScenarioData.ScenarioDetails detailsData in GetChoiceList())
            {
                answerList.Add(detailsData.JuliusText);
            }

            //発音データ
            Common.PhonemeInfo phoneme = null;

            int idx = 0;
            // Whisper mode always gathers phoneme data and sends the recording path with the
            // candidate texts; CheckAnser then compares WhisperText and the local string against
            // answerList.
            if (Common.PlayData.Instance.IsUseWhisper)
            {                
                phoneme = new Common.PhonemeInfo();
                phoneme.part = GetSpeakPart();
                yield return juilusResult.GetPhoneme((r) => { phoneme.phoneme = r; });

                yield return whisperConnection.WhisperRequest(Common.JuliusManager.Instance.GetResult().GetRecordingFilePath(), answerList);
                idx = whisperConnection.CheckAnser(answerList, whisperConnection.WhisperText, isOrgAnswerText);
            }
            else
            {
                if (isPhonemeSend)
                {
                    phoneme = new Common.PhonemeInfo();
                    phoneme.part = GetSpeakPart();
                    yield return juilusResult.GetPhoneme((r) => { phoneme.phoneme = r; });
                }

                juilusResult.ClearWaveFile();
                idx = juilusResult.CheckAnser(answerList);
            }
            // An unset SpeechStop time forces idx to -1, so the attempt counts as no match
            // whatever CheckAnser returned; the log ties this to a return from background.
            if (juilusResult.GetEventTime(Common.JuliusResult.EventTime.SpeechStop).Equals(DateTime.MinValue))
            {
                Debug.Log(string.Format("JuliusResult.EventTime.SpeechStop：{0}, DateTime.MinValue{1}", juilusResult.GetEventTime(Common.JuliusResult.EventTime.SpeechStop), DateTime.MinValue));
                Debug.Log("Whisper判定検証用：バックグラウンドからの復帰で呼ばれていない");
                idx = -1;
            }

            // Any idx of 0 or more is a pass; -1 means no candidate matched.
            if (idx >= 0)
            {
                result = true;

                // 判定結果データ作成
                if (GetChoiceList().Where(x => x.Point == 1).ToList().Count > 0)
                {
                    // Only sets with some choice worth 1 are scored: the chosen Point goes into
                    // answerList as a one-element array, for example {1} or {0}.
                    int[] answer = { GetChoiceList()[idx].Point };
                    Common.PlayData.Instance.GameResult.answerList.Add(answer);
                }
                else
                {
                    Debug.Log("問題として扱わずに次へ進む");
                }
                // The matched choice is passed on even when the set is not scored.
                SetJuliusChoice(GetChoiceList()[idx]);
                Debug.Log(GetChoiceList()[idx].JuliusText + " / " + GetChoiceList()[idx].Point + " を選択");
            }
            else
            {
                Debug.Log("どの選択肢にも該当しない");
            }

            resultCallback(result);
        }

        /// <summary>
        /// Follows the same matching steps as the OPPT judge, but a pass also computes
        /// pronunciation, impression, fluency and conversation scores into PlayData, and each
        /// failure counts toward enabling skip.
        /// </summary>
        private IEnumerator JuliusCheckForSpeakingCheck(Action<bool> resultCallback)
        {
            bool result = false;
            Common.JuliusResult juilusResult = Common.JuliusManager.Instance.GetResult();
            juilusResult.ClearWaveFile();

            isOrgAnswerText = "";
            if (juilusResult.isPass2.Count > 0)
            {
                isOrgAnswerText = juilusResult.isPass2[0].GetStrResult().ToUpper().TrimStart().TrimEnd();
            }
            Debug.Log("JuliusCheckForSpeakingCheck:ユーザー発話文字列=" + isOrgAnswerText);

            while (Common.JuliusManager.Instance.GetResult().GetEventTime(Common.JuliusResult.EventTime.RecEnd).Equals(DateTime.MinValue))
            {
                yield return null;
            }

            List<string> answerList = new List<string>();

            foreach (Common.ScenarioData.ScenarioDetails detailsData in GetChoiceList())
            {
                answerList.Add(detailsData.JuliusText);
            }

            //発音データ
            Common.PhonemeInfo phoneme = null;
            int idx = 0;

            if (Common.PlayData.Instance.IsUseWhisper)
            {               
                phoneme = new Common.PhonemeInfo();
                phoneme.part = GetSpeakPart();
                yield return juilusResult.GetPhoneme((r) => { phoneme.phoneme = r; });

                yield return whisperConnection.WhisperRequest(Common.JuliusManager.Instance.GetResult().GetRecordingFilePath(), answerList);

                idx = whisperConnection.CheckAnser(answerList, whisperConnection.WhisperText, isOrgAnswerText);
            }
            else
            {
                if (isPhonemeSend)
                {
                    phoneme = new Common.PhonemeInfo();
                    phoneme.part = GetSpeakPart();
                    yield return juilusResult.GetPhoneme((r) => { phoneme.phoneme = r; });
                }

                idx = juilusResult.CheckAnser(answerList);
                
            }

            if (juilusResult.GetEventTime(Common.JuliusResult.EventTime.SpeechStop).Equals(DateTime.MinValue))
            {
                Debug.Log(string.Format("JuliusResult.EventTime.SpeechStop：{0}, DateTime.MinValue{1}", juilusResult.GetEventTime(Common.JuliusResult.EventTime.SpeechStop), DateTime.MinValue));
                Debug.Log("Whisper判定検証用：バックグラウンドからの復帰で呼ばれていない");
                idx = -1;
            }
            if (idx >= 0)
            {
                result = true;
                SetJuliusChoice(GetChoiceList()[idx]);
                // 判定結果データ作成

                // The evaluation data
                float pronun = juilusResult.GetPronunciation(GetChoiceList()[idx].JuliusText);
                // Pronunciation is measured against the matched choice's JuliusText; impression
                // needs no reference text.
                float impres = juilusResult.GetImpression();
                                
                //流暢性算出用(そのNoの音源再生した時間と発言時間の比較)
                float fluen = 0;

                // playTime is the expected length of the model answer and is passed to GetFluency
                // as the reference for the speaking time.
                float playTime = 0;

                // サンプル音声データの読み上げ時間は、日本語文章は文脈で変わるので使わない
                bool is_speakerpart = false;

                // A sample voice file for the choice gives the reference length directly; without
                // a file name, the length is estimated from the English text.
                string sampleVoiceFileName = GetPlayerVoiceFile(GetChoiceList()[idx].VoiceText);

                if (string.IsNullOrEmpty(sampleVoiceFileName))
                {
                    // テキストを使う(アドミンの英語)

                    Debug.Log("英語:" + GetChoiceList()[idx].EnglishText + " 日本語:" + GetChoiceList()[idx].JapaneseText + " VoiceText:" + GetChoiceList()[idx].VoiceText + " Julius:" + GetChoiceList()[idx].JuliusText);
                    // Text estimate: 0.08 s per character when the text has a space and 0.15 s
                    // otherwise, so "See you" (7 chars) gives 0.56 s and the single word "Hello"
                    // gives 0.75 s.
                    float speed = GetChoiceList()[idx].EnglishText.Contains(" ") ? 0.08f : 0.15f;
                    playTime = GetChoiceList()[idx].EnglishText.Length * speed;
                    Debug.LogFormat("サンプル音声ファイルの再生時間(文字数 * {0})：{1}", speed, playTime);
                    is_speakerpart = true;
                }
                else
                {
                    AudioClip sampleAudioClip = Common.DataManager.Instance.GetScenarioAudioClip(GetScenarioName(), sampleVoiceFileName, m_scenarioType);
                    // If the clip fails to load, is_speakerpart stays false and playTime stays 0,
                    // which lets the VoiceText step below try to measure the length.
                    if (sampleAudioClip != null)
                    {
                        playTime = sampleAudioClip.length;
                        is_speakerpart = true;

                        Debug.Log("サンプル音声ファイルの再生時間：" + playTime);
                    }else
                    {
                        ShowDebugLog("音声ファイルの取得に失敗しました。");
                    }
                }
                
                // Used only when both sources failed and isVoiceText is on, and not on Chromebook
                // or Android organization builds: a voice file is generated from the choice's
                // VoiceText and its clip length is read.
                if (!is_speakerpart && Common.PlayData.Instance.isVoiceText)
                {
                    if (Common.PlayData.IsChromeBook()== false && Common.PlayData.IsAndroidOrganization() == false)
                    {
                        // サンプル音源のテキストから再生時間取得
                        VoiceText.CreateVoiceFile(Common.PlayData.Instance.GetSampleVoiceActor(), GetChoiceList()[idx].VoiceText, "play");

                        using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip("file://" + VoiceText.GetVoiceFilePath(), AudioType.MPEG))
                        {
                            www.SendWebRequest();
                            // The request is polled one frame at a time until isDone instead of
                            // yielding the send operation.
                            while (!www.isDone)
                            {
                                yield return null;
                            }

                            if (www.error == null)
                            {
                                AudioClip clip = DownloadHandlerAudioClip.GetContent(www);
                                playTime = clip.length;
                            }
                        }

                        Debug.Log("流暢採点用の音声ファイルの再生時間をVoiceTextから取得：" + playTime);
                    }
                }

                //流暢性算出
                fluen = juilusResult.GetFluency(playTime);

                // 各点数取得し、対象情報にセットする
                int conv = GetChoiceList()[idx].Point;

                // In organization mode the conversation score is adjusted. A lone choice worth 100
                // increments MaxPointCount. In a multi-choice set where every choice is 0, or
                // every choice is 100, conv becomes 0; otherwise a chosen non-zero answer in a set
                // containing a 100 increments MaxPointCount.
                if (Common.PlayData.Instance.isOrganization)
                {
                    if (answerList.Count == 1)
                    {

                        if (conv == 100)
                        {
                            Common.PlayData.Instance.MaxPointCount++;
                            Debug.Log("JuliusCheckForSpeakingCheck(): 単体 MaxPointCount : " + Common.PlayData.Instance.MaxPointCount);
                        }
                    }
                    else
                    {
                        List<Common.ScenarioData.ScenarioDetails> choiceList = GetChoiceList();
                        List<Common.ScenarioData.ScenarioDetails> zeroTensList = choiceList.Where(x => x.Point == 0).ToList();
                        List<Common.ScenarioData.ScenarioDetails> onehundredTensList = choiceList.Where(x => x.Point == 100).ToList();

                        if (zeroTensList.Count == choiceList.Count)
                        {
                            conv = 0;
                            Debug.Log("JuliusCheckForSpeakingCheck(): 0点埋め: " + conv);
                        }
                        if (onehundredTensList.Count == choiceList.Count)
                        {
                            conv = 0;
                            Debug.Log("JuliusCheckForSpeakingCheck(): 100点埋め: " + conv);
                        }

                        // For example, with choices [100, 0], picking the 100 keeps conv at 100
                        // and adds one to MaxPointCount, while picking the 0 gives conv 0 and no
                        // count.
                        if (conv > 0 && onehundredTensList.Count > 0)
                        {
                            Common.PlayData.Instance.MaxPointCount++;
                            Debug.Log("JuliusCheckForSpeakingCheck(): 複数 MaxPointCount : " + Common.PlayData.Instance.MaxPointCount);
                        }
                    }
                }

                Debug.Log("JuliusCheckForSpeakingCheck(): 発話：" + pronun + " 印象：" + impres + " 流暢：" + fluen + " 会話：" + GetChoiceList()[idx].Point + "　会話ポイント:" + conv);
                // All four scores go into PlayData together, with conv after the organization
                // adjustment.
                Common.PlayData.Instance.SetQuestResult(pronun, impres, fluen, conv);

                // Phoneme data exists only if it was gathered above; a correct attempt replaces
                // any earlier entry that CheckMistakeInfo finds for the same part.
                if (phoneme != null)
                {
                    phoneme.isCorrect = true;
                    Common.PhonemeInfo mistake = Common.PlayData.Instance.CheckMistakeInfo(m_phonemeDataList, phoneme.part);
                    if (mistake != null)
                    {
                        m_phonemeDataList.Remove(mistake);
                    }
                    m_phonemeDataList.Add(phoneme);
                }

                Debug.Log(GetChoiceList()[idx].JuliusText + " / " + GetChoiceList()[idx].Point + " を選択");
            }
            else
            {
                Debug.Log("どの選択肢にも該当しない");

                // m_failedCount is not reset in this method, so from the third failed match onward
                // the skip button is enabled.
                m_failedCount++;
                if (m_failedCount >= 3)
                {
                    m_scenarioCtrl.SkipButtonStateChange(true);
                }

                // On a miss the oldest phoneme entry is dropped before this attempt's data is
                // added, so the list length stays the same once it is non-empty.
                if (phoneme != null)
                {
                    if (m_phonemeDataList.Count > 0)
                    {
                        m_phonemeDataList.RemoveAt(0);
                    }
                    m_phonemeDataList.Add(phoneme);
                }
                // Clearing the choice and setting Score to -1 marks a wrong answer; the callback
                // then shows Evaluation(-1) and asks again.
                SetJuliusChoice(null);

                // 不正解
                Common.PlayData.Instance.Score = -1;
            }

            resultCallback(result);
        }

        /// <summary>
        /// Debug button handler: it ignores presses outside the Speak state, otherwise picks a
        /// choice as if it had been spoken and resumes the scenario without recognition.
        /// </summary>
        private void DebugAnswer(bool isCorrect)
        {
            if (GetScenarioStatus() != Status.Speak)
            {
                Debug.Log("〇✕ボタンが押されたが解答可能状態でない");
                return;
            }
            foreach (Common.ScenarioData.ScenarioDetails disp in GetChoiceList())
            {
                Debug.Log("選択肢表示 01: " + disp.JuliusText + " / " + disp.Point);
            }

            List<Common.ScenarioData.ScenarioDetails> correct_sel = GetChoiceList().Where(x => x.Point == 100).ToList();
            // When the set has a 100-point choice, the first choice worth 100 (correct) or 0
            // (incorrect) is taken; index 0 is read without a check, so such an entry must exist.
            if (correct_sel.Count > 0)
            {
                List<Common.ScenarioData.ScenarioDetails> add_sel = GetChoiceList().Where(x => x.Point == (isCorrect ? 100 : 0)).ToList();

                if (isCorrect)
                {
                    Common.PlayData.Instance.MaxPointCount++;
                    Debug.Log("正解したことにする: " + Common.PlayData.Instance.MaxPointCount);
                }
                else
                {
                    Debug.Log("不正解したことにする");
                }

                int idx = 0;
                Debug.Log("該当選択肢の得点: " + add_sel[idx].Point);
                int[] answer = { add_sel[idx].Point };
                Common.PlayData.Instance.GameResult.answerList.Add(answer);
                // The quest result uses the base-class result getters for the three voice scores,
                // since nothing was recorded.
                SetJuliusChoice(add_sel[idx]);
                Debug.Log(add_sel[idx].JuliusText + " / " + add_sel[idx].Point + " を選択");

                // 判定結果データ作成
                Common.PlayData.Instance.SetQuestResult(GetResultPronunciation(), GetResultImpression(), GetResultFluency(), add_sel[idx].Point);
            }
            else
            {
                Debug.Log("問題として扱わずにスルーするが、候補内からランダムで1つ選択する");
                // Sets without a 100-point choice take the choice at index 1, so such a set needs
                // at least two entries.
                int idx = 1;
                SetJuliusChoice(GetChoiceList()[idx]);
                Debug.Log(GetChoiceList()[idx].JuliusText + " / " + GetChoiceList()[idx].Point + " を選択");
            }
            // Exit comes before ReStartScenario and ends any recognition still running for this
            // turn.
            Common.JuliusManager.Instance.Exit();
            ReStartScenario();
        }

        /// <summary>
        /// ロールプレイ中断処理.
        /// </summary>
        /// <param name="request">リクエストデータ.</param>
        /// <returns>コルーチン.</returns>
        protected override IEnumerator RetireConnect(Common.RetireRequest request)
        {
            // Organization users go home without an API call and are flagged to open the
            // organization top page; other users report the retirement first and leave only if
            // that succeeded.
            if (Common.PlayData.Instance.isOrganization)
            {
                // One frame is yielded before the scene change.
                yield return null;

                Common.PlayData.Instance.isPageTop = Common.PlayData.Category.Non;
                Common.PlayData.Instance.isPageTopORG = true;
                Common.SceneChanger.LoadScene(Common.SceneChanger.Scene.Home, Common.SceneChanger.TransType.Loading);
            }
            else
            {
                if (Common.PlayData.Instance.SelectedRolePlayType == Common.PlayData.RolePlayType.SpeakingCheck)
                {
                    // SpeakingCheck retirements are sent with lpt set to 1.
                    request.lpt = 1;
                }

                yield return isRolePlayApiData.RoleplayRetire(request);

                // When the request fails, no scene change happens here and the player stays in the
                // scenario.
                if (isRolePlayApiData.isSuccess)
                {
                    Common.PlayData.Instance.isPageTop = Common.PlayData.Instance.PlayGameInfo.category;
                    Common.SceneChanger.LoadScene(Common.SceneChanger.Scene.Home, Common.SceneChanger.TransType.Loading);
                }
            }
        }

        /// <summary>
        /// ロールプレイ終了処理.
        /// </summary>
        /// <returns>コルーチン.</returns>
        protected override IEnumerator EndConnect()
        {
            // Organization play ends through the lesson API and opens ResultORG only when a
            // response object arrived. Other plays call RoleplayEnd, except OPPT, which goes to
            // Result without any call.
            if (Common.PlayData.Instance.isOrganization)
            {
                yield return isLessonApiData.LessonEnd();


                if (isLessonApiData.isOrganizationEndResponse != null)
                {
                    Common.SceneChanger.LoadScene(Common.SceneChanger.Scene.ResultORG, Common.SceneChanger.TransType.Loading);
                }


            }
            else
            {
                // For non-OPPT types, a failed RoleplayEnd leaves the scene unchanged.
                if (Common.PlayData.Instance.SelectedRolePlayType != Common.PlayData.RolePlayType.OPPT)
                {
                    yield return isRolePlayApiData.RoleplayEnd();

                    if (isRolePlayApiData.isSuccess)
                    {
                        Common.SceneChanger.LoadScene(Common.SceneChanger.Scene.Result, Common.SceneChanger.TransType.Loading);
                    }
                }
                else
                {
                    Common.SceneChanger.LoadScene(Common.SceneChanger.Scene.Result, Common.SceneChanger.TransType.Loading);
                }
            }
        }
    }
}
