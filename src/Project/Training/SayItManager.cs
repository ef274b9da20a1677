/*
 * Runs one Say It or speech-training session on a Unity object. Start either binds a
 * speech-training controller or runs StartSayIt, which loads the character, asset bundle and
 * per-question Julius dictionaries, attaches the controller for the selected Say It type and
 * stores that controller's judge coroutine in m_judge. Update counts the time limit down and
 * watches the Julius status. When an utterance that reached Recognition comes to End, Update
 * starts Judge, which locks the buttons and runs m_judge. The public per-question methods show
 * questions and answers, start and stop Julius, score matches into PlayData and toggle buttons,
 * while the shared isNext, isTimeOut and isSkip flags end WaitingForInput. Quit, EndSayIt and
 * EndErrorSayIt each wait for Release before calling an API or changing scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Project.Common;
using Project.Home;
using Project.StudyHome;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Training
{
    /// <summary>
    /// Say It と発話練習の進行管理。画面（root_sayit_layout_root）の部品を持ち、種類に合う問題コントローラーを
    /// 同じオブジェクトで動かす。コントローラーは問題の流れを、ここは Julius の起動と判定の呼び出し、
    /// 制限時間、ボタン、台詞と答えの表示、リタイア・終了を受け持つ
    /// </summary>
    public class SayItManager : MonoBehaviour
    {
        /// <summary>
        /// Answer: 時間切れ・スキップで正解を見せる / Correct: 正解の演出 / CorrectAns: 答えた文を正解として見せる
        /// </summary>
        public enum AnswerType
        {
            Answer,
            Correct,
            CorrectAns,
        }

        private const string FAILED_MOTION = "F06M09";      // 認識失敗のモーション
        private const string CORRECT_MOTION = "F02M03";     // 正解のモーション
        /// <summary>
        /// Seconds; Answer and QuizNextDescribeThePictures wait this long before they also wait for
        /// IsEvaluating to clear.
        /// </summary>
        private const float ANSWER_WAIT = 1.5f;             // 答えを見せておく時間
        /// <summary>
        /// Added after m_evaluation finishes its display, so IsEvaluating stays true for the
        /// display time plus 1.7 seconds.
        /// </summary>
        private const float EVALUATION_TIME = 1.7f;         // 評価表示の時間

        /// <summary>
        /// Its View is cast to AbsoluteLayout for the entry animation; when unassigned the
        /// animation is skipped.
        /// </summary>
        [SerializeField] UguiInfoComponent m_root = null;
        [SerializeField] RawImage m_backGround = null;
        /// <summary>
        /// Key passed to GetScenarioTextureBackground by SetBackGround.
        /// </summary>
        [SerializeField] string m_backGroundName = "bg_sayit";
        [SerializeField] Text m_charNameText = null;
        [SerializeField] Text m_sentenceEnText = null;
        [SerializeField] Text m_sentenceJpText = null;
        [SerializeField] Text m_questionText = null;
        [SerializeField] RawImage m_questionImage = null;
        /// <summary>
        /// Written by ShowQuestionAnswer without a null check, so it must be assigned, unlike the
        /// question text and image.
        /// </summary>
        [SerializeField] Text m_answerText = null;
        /// <summary>
        /// Optional; shows remaining seconds rounded up.
        /// </summary>
        [SerializeField] Text m_timeText = null;
        /// <summary>
        /// The recording, model-play and retire buttons are used without null checks in Start,
        /// RecordingButtonSetValid and the getters, so they must be assigned; menu, next and
        /// sample-voice go through the null-tolerant SetValid.
        /// </summary>
        [SerializeField] LayoutUGUIButton m_recordingButton = null;
        [SerializeField] LayoutUGUIButton m_modelPlayButton = null;
        [SerializeField] LayoutUGUIButton m_retireButton = null;
        [SerializeField] LayoutUGUIButton m_menuButton = null;
        [SerializeField] LayoutUGUIButton m_nextButton = null;
        [SerializeField] LayoutUGUIButton m_sampleVoiceButton = null;
        /// <summary>
        /// Optional; when null, EvaluationCoroutine only waits EVALUATION_TIME.
        /// </summary>
        [SerializeField] CmnEvaluation m_evaluation = null;

        /// <summary>
        /// May be set in the inspector; Awake only looks it up on the same object when it is still
        /// null.
        /// </summary>
        public VoiceRecognitionManager m_voiceRecognitionManager = null;

        /// <summary>
        /// PackId is set by StartSayIt from PlayGameId; DictId is not assigned in this class, and
        /// PlayModelVoice reads both to pick the pack audio clip.
        /// </summary>
        public int PackId { get; set; }
        public int DictId { get; set; }

        /// <summary>
        /// isNext, isTimeOut and isSkip are the exit conditions of WaitingForInput and stop
        /// FailedProccess from restarting Julius; SetQuestionType clears all three for each
        /// question.
        /// </summary>
        public bool isNext = false;         // 次の問題へ（正解・Nextボタン）
        public bool isTimeOut = false;      // 時間切れ
        public bool isSkip = false;         // スキップ
        /// <summary>
        /// Cleared by SetQuestionType and EnabeleDictAndStartJulius; while false, WaitingForInput
        /// keeps restarting an idle Julius, and once true it enables Next outside quiz mode.
        /// </summary>
        public bool isSpeak = false;        // 一度判定が出た
        public bool isSuccess = false;      // 正解した
        /// <summary>
        /// While true, clicks on the recording button are ignored; InitRecordingButton and
        /// SetQuestionType clear it.
        /// </summary>
        public bool isRecording = false;    // 録音中
        public bool isPlayVoice = false;    // お手本再生中
        /// <summary>
        /// Taken from PlayData.AddPhonemeCheck once in Start.
        /// </summary>
        public bool isPhonemeSend = false;  // 音素情報を送るか
        public bool isCountDown = false;    // 制限時間を数えるか
        /// <summary>
        /// JuliusCheckForSayIt sets this to the matched voiceText on success and to "" on a miss.
        /// </summary>
        public string isSuccessString = ""; // 正解とした文

        /// <summary>評価表示中</summary>
        public bool IsEvaluating { get; private set; }

        /// <summary>
        /// Ten seconds unless SetTimeLimit changes it; copied into m_remainTime by SetQuestionType
        /// and InitializeCountDown.
        /// </summary>
        private float m_timeLimit = 10f;
        private float m_remainTime = 0f;
        /// <summary>
        /// Zero-based index into JuliusManager's loaded dictionary list; question number 3 becomes
        /// 2.
        /// </summary>
        private int m_juliusIndex = 0;
        /// <summary>
        /// Update skips the Julius status handling while false, though the countdown above that
        /// check still runs; Start sets it, and GotoResult and Release clear it.
        /// </summary>
        private bool m_isActive = false;     // Julius の状態を見るか
        /// <summary>
        /// Set the first frame Julius reports Recognition and cleared before a judge starts, on
        /// every restart and on every stop, so one utterance triggers at most one Judge.
        /// </summary>
        private bool m_isJudge = false;      // 聞き取りが始まり、終わったら判定する
        /// <summary>
        /// Set by Judge through SetButtonLock(true); while true, the recording, model-play, next
        /// and retire handlers return without acting.
        /// </summary>
        private bool m_isButtonLock = false; // 判定中はボタンを受け付けない
        /// <summary>
        /// The menu and retire buttons are enabled only when both this flag and
        /// m_isMenuValidPlayVoice are true.
        /// </summary>
        private bool m_isMenuValid = true;
        private bool m_isMenuValidPlayVoice = true;
        /// <summary>
        /// Judge coroutine of the active controller; Update starts Judge only when this is
        /// non-null.
        /// </summary>
        private Func<IEnumerator> m_judge = null;
        /// <summary>
        /// First CSV row of the current question, or null when none is found, in which case
        /// PlayModelVoice plays nothing and Answer shows no answer text.
        /// </summary>
        private QuestionDetails m_questionDetails = null;
        /// <summary>
        /// Sent by Quit on retire; id, lpt and rsc are filled in StartSayIt and retirePart through
        /// SetRetirePart.
        /// </summary>
        private RetireRequest m_retire = new RetireRequest();

        private void Awake()
        {
            // Runs before Start, so Start and StartSayIt can rely on the recognition manager being
            // looked up.
            if (m_voiceRecognitionManager == null)
            {
                m_voiceRecognitionManager = GetComponent<VoiceRecognitionManager>();
            }
        }

        private void Start()
        {
            // Clears the previous game result and initialises the model manager before any
            // controller starts producing results.
            PlayData.Instance.GameResultClear();
            ModelManager.Init();
            isPhonemeSend = PlayData.Instance.AddPhonemeCheck();

            // 発話練習のコントローラーは自分でボタンを付け替える
            m_retireButton.onClick.AddListener(RetireButton_OnClick);
            // Listeners are added once here and never removed by this class.
            m_recordingButton.onClick.AddListener(RecordingButton_OnClick);
            m_modelPlayButton.onClick.AddListener(ModelPlayButton_OnClick);
            // The next and sample-voice buttons are optional; sample voice shares the model-play
            // handler.
            if (m_nextButton != null) m_nextButton.onClick.AddListener(NextButton_OnClick);
            if (m_sampleVoiceButton != null) m_sampleVoiceButton.onClick.AddListener(ModelPlayButton_OnClick);

            // Set before any controller starts, so Update watches Julius from the first frame of
            // the session.
            m_isActive = true;
            // The speech-training branch never runs StartSayIt, so PackId, the retire request, the
            // background, the character and the dictionaries are not set up here by this class.
            if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.SpeachTraining)
            {
                if (PlayData.Instance.isOrganization)
                {
                    // GetOrAdd reuses a controller already on the object instead of adding a
                    // second one.
                    var controller = GetOrAdd<SpeachTrainingControllerORG>();
                    m_judge = controller.SpeachTraininigJuliusJudge;
                    StartCoroutine(controller.StartSpeachTraining());
                }
                else
                {
                    var controller = GetOrAdd<SpeachTrainingController>();
                    m_judge = controller.SpeachTraininigJuliusJudge;
                    StartCoroutine(controller.StartSpeachTraining());
                }
            }
            else
            {
                StartCoroutine(StartSayIt());
            }
        }

        private T GetOrAdd<T>() where T : Component
        {
            T component = GetComponent<T>();
            // Returns the existing component, or adds a new one when GetComponent finds none.
            return component != null ? component : gameObject.AddComponent<T>();
        }

        /// <summary>
        /// Say It: 画面を出し、資材と全問の辞書を読んでから種類ごとのコントローラーを始める
        /// </summary>
        private IEnumerator StartSayIt()
        {
            // The retire request is filled first, so Quit has its id and modes whichever step the
            // session is at.
            PackId = PlayData.Instance.PlayGameId;
            m_retire.id = PackId;
            m_retire.lpt = (int)PlayData.Instance.LPTMode;
            m_retire.rsc = (int)PlayData.Instance.SelectedSayItMode;

            SetBackGround();
            EnterAnimationForSpeachTraining();
            // The organization flag picks the character model, the same rule ChangeAnimation uses.
            string charName = PlayData.Instance.isOrganization ? "EmmyTeacher" : "Emmy";
            GameObject charObj = ModelManager.LoadAndCreateTexture(charName, "", false);
            // The model is optional; when loaded it is parented without keeping its world position
            // and handed to the recognition manager.
            if (charObj != null)
            {
                charObj.transform.SetParent(transform, false);
                m_voiceRecognitionManager.m_charImageObjects = charObj;
            }
            m_voiceRecognitionManager.MicOnOffButton_Init();
            // Every button stays disabled until the controller's flow enables them.
            DisableAllButton();

            // Blocks until the touch-to-start prompt is gone, so the asset bundle and dictionaries
            // load only after the tap.
            yield return ShowTouchToStart();

            DataManager.Instance.LoadSayItAssetBundle(PackId);
            // On failure the pair 0, 1 goes into the error list and an error popup is shown whose
            // callback leaves through EndErrorSayIt; the coroutine ends without starting any
            // controller.
            if (!LoadJuliusDictionary())
            {
                PlayData.Instance.GameResult.errorList.Add(new int[] { 0, 1 });
                PopupManager.ShowErrorPopup("Julius辞書の読込に失敗しました。", () => StartCoroutine(EndErrorSayIt()));
                yield break;
            }

            // Each case stores m_judge before yielding into the play coroutine, so Update can
            // start Judge while the controller runs; any type not listed uses the basic
            // controller.
            switch (PlayData.Instance.SelectedSayItType)
            {
                case PlayData.SayItType.GiveExamples:
                    {
                        var controller = GetOrAdd<SayItGiveExamplesController>();
                        m_judge = controller.GiveExamplesProcess;
                        yield return controller.PlayGiveExamples();
                        break;
                    }
                case PlayData.SayItType.TOEICQuiz:
                    {
                        var controller = GetOrAdd<SayItToeicQuizController>();
                        m_judge = controller.ToeicQuizJuliusJudge;
                        yield return controller.PlayToeicQuiz();
                        break;
                    }
                case PlayData.SayItType.DescribeThePictures:
                    {
                        var controller = GetOrAdd<SayItDescribeThePicturesController>();
                        m_judge = controller.DescribeThePicturesJuliusJudge;
                        yield return controller.PlaySayItDescribeThePictures();
                        break;
                    }
                default:
                    {
                        var controller = GetOrAdd<SayItBasicController>();
                        m_judge = controller.BasicJuliusJudge;
                        yield return controller.PlaySayItBasic();
                        break;
                    }
            }
        }

        /// <summary>
        /// 問題ごとの辞書を出題順に読み、全部止めておく（番号は SetJuliusDictIndex の問題番号 - 1）
        /// </summary>
        private bool LoadJuliusDictionary()
        {
            JuliusManager.Instance.Initialize();
            foreach (Question question in PlayData.Instance.PlayGameInfo.questionInfo.questionList)
            {
                // A question-level packId above zero overrides the session's pack.
                int packId = question.packId > 0 ? question.packId : PackId;
                // Only dictionaries whose file exists are loaded, in question-list order; the rest
                // are passed over without error.
                if (JuliusManager.Instance.ExistsDictionaryFile(packId, question.dictionaryId))
                {
                    JuliusManager.Instance.SetDictionary(packId, question.dictionaryId);
                }
            }
            // Fails only when not a single dictionary was loaded.
            if (JuliusManager.Instance.GetLoadDictionarys.Count <= 0)
            {
                Debug.Log("辞書が1件もロードできなかった");
                return false;
            }
            // All loaded dictionaries are disabled so that none is active until
            // EnabeleDictAndStartJulius enables one by index.
            foreach (string dict in JuliusManager.Instance.GetLoadDictionarys)
            {
                JuliusManager.Instance.DisableDictionary(dict);
            }
            return true;
        }

        /// <summary>
        /// 制限時間の計測と、Julius の聞き取り → 判定の受け渡し
        /// </summary>
        private void Update()
        {
            if (isCountDown)
            {
                // Remaining time is clamped at zero, and the text rounds up: 9.2 seconds shows 10,
                // 0.3 shows 1, and the clamped 0 shows 0 in the same frame the timeout flag is
                // set.
                m_remainTime = Mathf.Max(0f, m_remainTime - Time.deltaTime);
                if (m_timeText != null) m_timeText.text = ((int)Math.Ceiling(m_remainTime)).ToString();
                // Time-out clears isCountDown, so the flag is raised once and the count stops
                // until InitializeCountDown or SetQuestionType resets it.
                if (m_remainTime <= 0f)
                {
                    isCountDown = false;
                    isTimeOut = true;
                }
            }

            if (!m_isActive)
            {
                return;
            }
            // Recognition marks that an utterance began and switches the mic to listening only
            // once; ToEnd sets the judging mic state every frame.
            switch (JuliusManager.GetStatus())
            {
                case JuliusManager.Status.Recognition:
                    if (!m_isJudge)
                    {
                        m_isJudge = true;
                        m_voiceRecognitionManager.ChangeMicStatus(VoiceRecognitionManager.MicStatus.listening);
                    }
                    break;
                case JuliusManager.Status.ToEnd:
                    m_voiceRecognitionManager.ChangeMicStatus(VoiceRecognitionManager.MicStatus.judging);
                    break;
                case JuliusManager.Status.End:
                    // End starts one Judge only when recognition had begun, the recognition
                    // manager is not stopping and a judge is bound; an End with no recognition and
                    // no stop in progress just exits Julius.
                    if (m_isJudge && !m_voiceRecognitionManager.isStopping && m_judge != null)
                    {
                        m_isJudge = false;
                        StartCoroutine(Judge());
                    }
                    else if (!m_voiceRecognitionManager.isStopping)
                    {
                        JuliusManager.Instance.Exit();
                    }
                    break;
            }
        }

        private IEnumerator Judge()
        {
            Debug.Log("-- 音声入力受付終了 --");
            // The buttons are locked before the controller's judge runs, so button presses during
            // judging are ignored.
            SetButtonLock(true);
            yield return m_judge();
        }

        #region 問題
        public void SetTimeLimit(float time)
        {
            m_timeLimit = time;
        }

        public void SetRetirePart(int part)
        {
            m_retire.retirePart = part;
        }

        public void SetJuliusDictIndex(int questionNo)
        {
            // Question numbers are 1-based; the stored index is 0-based.
            m_juliusIndex = questionNo - 1;
        }

        public int GetJuliusDictIndex()
        {
            return m_juliusIndex;
        }

        /// <summary>
        /// 出題内容（sayit.csv: 単語ID, 選択肢, 日本語, 英語, 読み上げ文, Julius文）
        /// </summary>
        public List<QuestionDetails> GetQuestionDetailsList(int packId, int dictId)
        {
            var list = new List<QuestionDetails>();
            TextAsset text = DataManager.Instance.GetSayItText(packId, dictId);
            // A missing text asset gives an empty list, which GetQuestionDetails turns into null.
            if (text == null)
            {
                Debug.Log("詳細情報が取得できない: " + packId + "/" + dictId);
                return list;
            }
            var reader = new System.IO.StringReader(text.text);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                List<string> item = SplitCsvLine(line);
                // Any row that does not split into exactly six fields is skipped.
                if (item.Count != 6)
                {
                    continue;
                }
                var details = new QuestionDetails();
                // An empty first field becomes word id 0; any other text goes through int.Parse,
                // which throws on non-numeric input.
                details.wordId = item[0] == "" ? 0 : int.Parse(item[0]);
                details.choice = item[1];
                details.answerJp = item[2];
                details.answerEn = item[3];
                details.voiceText = item[4];
                details.juliusText = item[5];
                list.Add(details);
            }
            return list;
        }

        public QuestionDetails GetQuestionDetails(int packId, int dictId)
        {
            List<QuestionDetails> list = GetQuestionDetailsList(packId, dictId);
            return list.Count > 0 ? list[0] : null;
        }

        // ダブルクォート内のカンマは区切りにしない
        private static List<string> SplitCsvLine(string line)
        {
            var result = new List<string>();
            var field = new System.Text.StringBuilder();
            bool quoted = false;
            foreach (char c in line)
            {
                // A double quote flips the quoted state and is dropped, so a,"b,c",d splits into
                // a, b,c and d. An empty line still yields one empty field.
                if (c == '"') quoted = !quoted;
                else if (c == ',' && !quoted) { result.Add(field.ToString()); field.Length = 0; }
                else field.Append(c);
            }
            result.Add(field.ToString());
            return result;
        }

        /// <summary>
        /// 問題を画面に出し、この問題の状態を初期化する
        /// </summary>
        public IEnumerator SetQuestionType(int packId, int dictId, Question question)
        {
            // Resets every per-question flag and the remaining time before the question is shown;
            // isSuccess and isPlayVoice are not touched.
            m_questionDetails = GetQuestionDetails(packId, dictId);
            isNext = false;
            isTimeOut = false;
            isSkip = false;
            isSpeak = false;
            isRecording = false;
            isCountDown = false;
            isSuccessString = "";
            m_remainTime = m_timeLimit;
            // Shows the full limit rounded up until the countdown starts.
            if (m_timeText != null) m_timeText.text = ((int)Math.Ceiling(m_timeLimit)).ToString();

            ShowQuestionAnswer("");
            if (m_questionText != null) m_questionText.text = question.questionText;
            if (m_questionImage != null)
            {
                // The image is shown only when imageId is above zero and a texture is found;
                // otherwise the image object is hidden.
                Texture texture = question.imageId > 0 ? DataManager.Instance.GetSayItImage(packId, dictId, question.imageId.ToString()) : null;
                m_questionImage.texture = texture;
                m_questionImage.gameObject.SetActive(texture != null);
            }
            // Half a second pause before the caller continues.
            yield return new WaitForSeconds(0.5f);
        }

        public void SetCharSentence(string charName, string sentenceEn, string sentenceJp)
        {
            // An empty or null character name shows as empty; the other names are looked up
            // through PlayData.GetCharName.
            m_charNameText.text = string.IsNullOrEmpty(charName) ? "" : PlayData.GetCharName(charName);
            m_sentenceEnText.text = sentenceEn;
            m_sentenceJpText.text = sentenceJp;
        }

        public void ShowQuestionAnswer(string answerText)
        {
            m_answerText.text = answerText;
        }

        /// <summary>
        /// いろいろ答える: ここまでに答えた文を並べる
        /// </summary>
        public void SetAnswerForGiveExample(List<string> answerList)
        {
            // One answer per line; an empty list clears the answer text.
            ShowQuestionAnswer(string.Join("\n", answerList));
        }

        public void SetBackGround()
        {
            if (m_backGround != null)
            {
                m_backGround.texture = DataManager.Instance.GetScenarioTextureBackground(m_backGroundName);
            }
        }

        /// <summary>
        /// 画面の登場演出
        /// </summary>
        public void EnterAnimationForSpeachTraining()
        {
            if (m_root != null)
            {
                (m_root.View as AbsoluteLayout).StartAllAnimGoStop("go_in_k01", "st_stop_k01");
            }
        }

        /// <summary>
        /// 「タッチしてはじめます」を出し、タッチで消えるまで待つ
        /// </summary>
        public IEnumerator ShowTouchToStart()
        {
            // Polls each frame until the created prompt reference compares equal to null, as a
            // destroyed Unity object does; a null reference from the start means no wait.
            var touch = ResourceAccessor.GetPrefab("root_touch_to_start_layout_root", transform);
            while (touch != null)
            {
                yield return null;
            }
        }
        #endregion

        #region 出題モード
        /// <summary>
        /// 制限時間の計測を始める（クイズ）
        /// </summary>
        public IEnumerator InitializeCountDown()
        {
            // Restarts the timer from the full limit and lets Update count it down.
            m_remainTime = m_timeLimit;
            isCountDown = true;
            MenuButtonSetValid(true);
            yield return null;
        }

        /// <summary>
        /// チェック: 答えを出してすぐ録音を受け付ける
        /// </summary>
        public IEnumerator CheckModeProccess(int questionNo, string answerText)
        {
            // The answer is shown and Julius started at once; the model-play button is disabled
            // and isRecording set, so recording-button clicks are ignored.
            ShowQuestionAnswer(answerText);
            EnabeleDictAndStartJulius(questionNo);
            ModelVoicePlayButtonSetValid(false);
            isRecording = true;
            MenuButtonSetValid(true);
            NextButtonSetValid(false);
            yield return null;
        }

        /// <summary>
        /// リピート: 答えを出し、お手本を聞かせてから録音を受け付ける
        /// </summary>
        public IEnumerator RepeatModeProccess(int questionNo, string answerText)
        {
            ShowQuestionAnswer(answerText);
            // Buttons stay disabled while the model voice plays, and Julius starts only after
            // playback ends.
            DisableAllButton();
            yield return PlayModelVoice();
            EnabeleDictAndStartJulius(questionNo);
            isRecording = true;
            MenuButtonSetValid(true);
            NextButtonSetValid(false);
            ModelVoicePlayButtonSetValid(true);
        }

        /// <summary>
        /// 正解・Next・時間切れ・スキップのどれかまで待つ。チェック／リピートでは最初の判定のあと Next を押せる
        /// </summary>
        public IEnumerator WaitingForInput()
        {
            bool isNextValid = false;
            // Runs until Next, time-out or skip; until the first judgement it keeps restarting an
            // idle Julius.
            while (!isNext && !isTimeOut && !isSkip)
            {
                if (!isSpeak)
                {
                    CheckStateJudgeAtFirstSpeach();
                }
                // Next is enabled once, after the first judgement, in any mode except Quiz.
                if (!isNextValid && isSpeak && PlayData.Instance.SelectedSayItMode != PlayData.SayItMode.Quiz)
                {
                    isNextValid = true;
                    NextButtonSetValid(true);
                }
                yield return null;
            }
            // Stops the timer and disables every button on exit, whichever flag ended the wait.
            isCountDown = false;
            DisableAllButton();
        }

        /// <summary>
        /// 最初の判定が出るまで、聞き取りが判定なしで終わったら聞き取りを起動し直す
        /// </summary>
        public void CheckStateJudgeAtFirstSpeach()
        {
            // Restarts only when recording is on, no recognition has begun, Julius is back at
            // Initialize and no stop is in progress.
            if (isRecording && !m_isJudge && JuliusManager.GetStatus() == JuliusManager.Status.Initialize && !m_voiceRecognitionManager.isStopping)
            {
                JuliusManager.Instance.StartJulius();
            }
        }

        /// <summary>
        /// クイズで正解: 喜んで、答えとお手本を聞かせる
        /// </summary>
        public IEnumerator QuizNext()
        {
            ChangeAnimation(CORRECT_MOTION);
            // Score is cast to int for the rating display; the evaluation runs as its own
            // coroutine while the answer and model voice play.
            Evaluation((int)PlayData.Instance.Score);
            ShowQuestionAnswer(m_questionDetails != null ? m_questionDetails.answerEn : "");
            yield return PlayModelVoice();
            // Waits for the rating display to end before returning.
            yield return new WaitWhile(() => IsEvaluating);
        }

        /// <summary>
        /// 写真を説明する・クイズで正解: 認識した文を見せる
        /// </summary>
        public IEnumerator QuizNextDescribeThePictures(string successString)
        {
            ChangeAnimation(CORRECT_MOTION);
            Evaluation((int)PlayData.Instance.Score);
            ShowQuestionAnswer(successString);
            yield return new WaitForSeconds(ANSWER_WAIT);
            yield return new WaitWhile(() => IsEvaluating);
        }

        /// <summary>
        /// チェック／リピートで Next: 答えを消して次へ
        /// </summary>
        public IEnumerator CheckRepaetNext()
        {
            // Julius is stopped before the recording button is reset and the answer cleared.
            yield return StopJulius();
            InitRecordingButton();
            ShowQuestionAnswer("");
            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// 答えの表示（時間切れ・スキップ、正解の演出、答えた文）
        /// </summary>
        public IEnumerator Answer(AnswerType type, string answer)
        {
            // Julius always stops first, so no new judge can start while the answer is displayed.
            yield return StopJulius();
            switch (type)
            {
                case AnswerType.Answer:
                    if (m_questionDetails != null)
                    {
                        // Time-out or skip: Japanese and English answers on two lines, then the
                        // model voice.
                        ShowQuestionAnswer(m_questionDetails.answerJp + "\n" + m_questionDetails.answerEn);
                        yield return PlayModelVoice();
                    }
                    break;
                case AnswerType.Correct:
                    // Only Correct starts a rating display; Answer and CorrectAns just wait out
                    // any display already running.
                    Evaluation((int)PlayData.Instance.Score);
                    if (m_questionDetails != null)
                    {
                        ShowQuestionAnswer(m_questionDetails.answerEn);
                    }
                    break;
                case AnswerType.CorrectAns:
                    ShowQuestionAnswer(answer);
                    break;
            }
            yield return new WaitForSeconds(ANSWER_WAIT);
            yield return new WaitWhile(() => IsEvaluating);
        }

        /// <summary>
        /// クイズで不正解: 残念な動きのあと、まだ続くなら聞き取りを再開する
        /// </summary>
        public IEnumerator FailedProccess()
        {
            // -1 is the rating passed for a failed attempt.
            Evaluation(-1);
            ChangeAnimation(FAILED_MOTION);
            yield return ModelManager.WaitAnimEnd();
            // Julius restarts only if none of the exit flags was raised while the animation
            // played.
            if (!isNext && !isTimeOut && !isSkip)
            {
                ReStartJulius(false);
            }
        }

        /// <summary>
        /// チェック／リピートで不正解: 残念な動き
        /// </summary>
        public IEnumerator FailedQuestionProccess()
        {
            ChangeAnimation(FAILED_MOTION);
            yield return ModelManager.WaitAnimEnd();
        }

        /// <summary>
        /// 評価（PERFECT 〜 oncemore）を出し、出している間 IsEvaluating
        /// </summary>
        public void Evaluation(int score)
        {
            StartCoroutine(EvaluationCoroutine(score));
        }

        private IEnumerator EvaluationCoroutine(int score)
        {
            // IsEvaluating covers both the evaluation component's own display and the fixed
            // EVALUATION_TIME after it.
            IsEvaluating = true;
            if (m_evaluation != null)
            {
                yield return m_evaluation.EvaluationValid(score);
            }
            yield return new WaitForSeconds(EVALUATION_TIME);
            IsEvaluating = false;
        }

        private void ChangeAnimation(string motion)
        {
            ModelManager.ChangeAnimation(PlayData.Instance.isOrganization ? "EmmyTeacher" : "Emmy", motion);
        }
        #endregion

        #region Julius 判定
        /// <summary>
        /// 問題の辞書だけ有効にして聞き取りを始める
        /// </summary>
        public void EnabeleDictAndStartJulius(int questionNo, bool withAudioOutput = false)
        {
            // Clears isSpeak and enables only the dictionary at questionNo - 1; question 2 enables
            // list element 1.
            isSpeak = false;
            SetJuliusDictIndex(questionNo);
            JuliusManager.Instance.EnableDictionary(JuliusManager.Instance.GetLoadDictionarys[m_juliusIndex]);
            ReStartJulius(withAudioOutput);
        }

        public void ReStartJulius(bool withAudioOutput)
        {
            // Clearing m_isJudge makes the next Recognition count as a fresh utterance.
            m_isJudge = false;
            m_voiceRecognitionManager.isJuliusRestart = false;
            JuliusManager.Instance.StartJulius(withAudioOutput);
            m_voiceRecognitionManager.SetDefaultMicStatus();
            Debug.Log("-- 音声入力受付開始 --");
        }

        public IEnumerator StopJulius()
        {
            // Cleared before stopping, so the End that the stop produces is never judged by
            // Update.
            m_isJudge = false;
            yield return m_voiceRecognitionManager.StopJulius();
        }

        /// <summary>
        /// 認識した文を返し（先頭の候補、大文字）、RecEnd を待つ
        /// </summary>
        private IEnumerator WaitRecognition(Action<string> onText)
        {
            // Takes the first pass-two candidate, upper-cased and trimmed, or "" when there is
            // none.
            JuliusResult result = JuliusManager.Instance.GetResult();
            string recogText = "";
            if (result.isPass2.Count > 0)
            {
                recogText = result.isPass2[0].GetStrResult().ToUpper().Trim();
            }
            Debug.Log("ユーザー発話結果=" + recogText);
            // The text callback runs before waiting, then the coroutine waits until the RecEnd
            // event time is set.
            onText?.Invoke(recogText);
            while (result.GetEventTime(JuliusResult.EventTime.RecEnd) == DateTime.MinValue)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 答えの候補のどれに当たったか（-1 は当たりなし。発話の終わりが無いときも当たりなし）
        /// </summary>
        private int CheckAnswer(List<string> juliusTexts)
        {
            JuliusResult result = JuliusManager.Instance.GetResult();
            // The returned index lines up with juliusTexts; a result without a SpeechStop time is
            // forced to -1.
            int index = result.CheckAnser(juliusTexts);
            if (result.GetEventTime(JuliusResult.EventTime.SpeechStop) == DateTime.MinValue)
            {
                index = -1;
            }
            return index;
        }

        /// <summary>
        /// 当たった文で採点して PlayData に入れる（流暢さはお手本の長さ、無ければ文字数から）。外れは Score -1
        /// </summary>
        private void SetScore(string juliusText, string answerEn, AudioClip clip)
        {
            // A null text means no match: Score becomes -1 and nothing else is recorded.
            if (juliusText == null)
            {
                PlayData.Instance.Score = -1;
                return;
            }
            JuliusResult result = JuliusManager.Instance.GetResult();
            float playTime = clip != null ? clip.length : answerEn.Length * (answerEn.Contains(" ") ? 0.08f : 0.15f);
            float pronunciation = result.GetPronunciation(juliusText);
            float impression = result.GetImpression();
            float fluency = result.GetFluency(playTime);
            // Pronunciation, impression and fluency go to PlayData with 0 as the fourth value.
            PlayData.Instance.SetQuestResult(pronunciation, impression, fluency, 0);
        }

        private IEnumerator WaitJuliusEnd(bool isWait)
        {
            // With isWait false this returns at once; otherwise it waits while Julius is in Start,
            // Recognition or ToEnd.
            while (isWait && (JuliusManager.GetStatus() == JuliusManager.Status.Start || JuliusManager.GetStatus() == JuliusManager.Status.Recognition || JuliusManager.GetStatus() == JuliusManager.Status.ToEnd))
            {
                yield return null;
            }
        }

        /// <summary>
        /// 一つの答えの判定（Say It）
        /// </summary>
        public IEnumerator JuliusCheckForSayIt(int packId, int dictId, string voiceText, string juliusText, Action<string> onText, bool isWaitJuliusEnd, Action<bool> onResult)
        {
            yield return WaitJuliusEnd(isWaitJuliusEnd);
            yield return WaitRecognition(onText);
            // One candidate, so a hit means index 0.
            bool success = CheckAnswer(new List<string> { juliusText }) >= 0;
            SetScore(success ? juliusText : null, voiceText, DataManager.Instance.GetSayItAudioClip(packId, dictId));
            // On success isSuccessString holds the spoken sentence, not the Julius text.
            isSuccessString = success ? voiceText : "";
            onResult(success);
        }

        /// <summary>
        /// 一つの答えの判定（発話練習。questionCount は組織版の音声番号、0 なら通常版の音声）
        /// </summary>
        public IEnumerator JuliusCheckForSpeachTraining(int questId, string voiceText, string juliusText, Action<string> onText, bool isWaitJuliusEnd, int questionCount, Action<bool> onResult)
        {
            yield return WaitJuliusEnd(isWaitJuliusEnd);
            yield return WaitRecognition(onText);
            bool success = CheckAnswer(new List<string> { juliusText }) >= 0;
            // A positive questionCount selects the organization clip for that number; 0 or less
            // selects the standard clip.
            AudioClip clip = questionCount > 0 ? DataManager.Instance.GetSpkngTrAudioClipORG(questId, questionCount) : DataManager.Instance.GetSpkngTrAudioClip(questId);
            SetScore(success ? juliusText : null, voiceText, clip);
            onResult(success);
        }

        /// <summary>
        /// 候補のどれかに当たれば、その英文を返す（当たりなしは空文字）
        /// </summary>
        private IEnumerator JuliusCheckForList(int packId, int dictId, List<QuestionDetails> questionList, Action<string> onText, Action<QuestionDetails> onResult)
        {
            // Unlike the single-answer checks, this does not wait for Julius to end before reading
            // the result.
            yield return WaitRecognition(onText);
            var juliusTexts = new List<string>();
            foreach (QuestionDetails details in questionList)
            {
                juliusTexts.Add(details.juliusText);
            }
            int index = CheckAnswer(juliusTexts);
            QuestionDetails hit = index >= 0 ? questionList[index] : null;
            // Clip numbers are 1-based, so the hit at index 0 uses clip 1; on a miss SetScore
            // returns before the clip matters.
            SetScore(hit != null ? hit.juliusText : null, hit != null ? hit.voiceText : "", DataManager.Instance.GetSayItAudioClip(packId, dictId, index + 1));
            onResult(hit);
        }

        public IEnumerator JuliusCheckForSayItDescribeThePictures(int packId, int dictId, List<QuestionDetails> questionList, Action<string> onText, Action<string> onResult)
        {
            // Passes the hit's English answer on, or "" when nothing matched.
            yield return JuliusCheckForList(packId, dictId, questionList, onText, hit => onResult(hit != null ? hit.answerEn : ""));
        }

        public IEnumerator JuliusCheckForGiveExample(int packId, int dictId, List<QuestionDetails> questionList, Action<string> onText, Action<string> onResult)
        {
            yield return JuliusCheckForList(packId, dictId, questionList, onText, hit => onResult(hit != null ? hit.answerEn : ""));
        }

        /// <summary>
        /// TOEIC クイズ: 選んだ文を返し、結果は 1 正解（choice が "OK"）/ 0 不正解 / -1 当たりなし
        /// </summary>
        public IEnumerator JuliusCheckForToeicQuiz(int packId, int dictId, List<QuestionDetails> questionList, string selectText, Action<string> onSelect, Action<string> onText, Action<int> onResult)
        {
            QuestionDetails selected = null;
            yield return JuliusCheckForList(packId, dictId, questionList, onText, hit => selected = hit);
            // No match reports -1 and skips onSelect and the choice display.
            if (selected == null)
            {
                onResult(-1);
                yield break;
            }
            onSelect(selected.answerEn);
            var choice = GetComponentInChildren<ChoiceControl>();
            if (choice != null)
            {
                // Three candidates pick the three-choice layout; any other count uses the
                // two-choice layout.
                var type = questionList.Count == 3 ? ChoiceControl.CHOICE_TYPE.TYPE_3P : ChoiceControl.CHOICE_TYPE.TYPE_2P;
                choice.HideOtherChoice(type, selected.answerEn, selected.answerJp);
            }
            // The result is 1 only when the selected row's choice field is exactly "OK"; any other
            // selected row gives 0.
            onResult(selected.choice.Equals("OK") ? 1 : 0);
        }
        #endregion

        #region ボタン
        public GameObject GetRecordingButton()
        {
            return m_recordingButton.gameObject;
        }

        public GameObject GetModelPlayButton()
        {
            return m_modelPlayButton.gameObject;
        }

        public GameObject GetRetireButton()
        {
            return m_retireButton.gameObject;
        }

        /// <summary>
        /// 判定中はボタンを受け付けない
        /// </summary>
        public void SetButtonLock(bool isLock)
        {
            m_isButtonLock = isLock;
        }

        private static void SetValid(LayoutUGUIButton button, bool value)
        {
            // Unassigned buttons are skipped, which keeps the optional menu, next and sample-voice
            // buttons from failing.
            if (button != null)
            {
                button.SetValid(value);
            }
        }

        public void DisableAllButton()
        {
            MenuButtonSetValid(false);
            NextButtonSetValid(false);
            SampleVoiceButtonSetValid(false);
            RecordingButtonSetValid(false, "");
        }

        public void MenuButtonSetValid(bool value)
        {
            m_isMenuValid = value;
            // Both flags must be true: if MenuButtonSetValid(true) arrives during model playback,
            // the menu stays disabled until MenuButtonSetValidPlayVoice(true) reapplies the stored
            // value.
            SetValid(m_menuButton, m_isMenuValid && m_isMenuValidPlayVoice);
            SetValid(m_retireButton, m_isMenuValid && m_isMenuValidPlayVoice);
        }

        /// <summary>
        /// お手本再生中のメニュー無効（MenuButtonSetValid とは別に持つ）
        /// </summary>
        public void MenuButtonSetValidPlayVoice(bool value)
        {
            m_isMenuValidPlayVoice = value;
            MenuButtonSetValid(m_isMenuValid);
        }

        public void NextButtonSetValid(bool value)
        {
            SetValid(m_nextButton, value);
        }

        public void ModelVoicePlayButtonSetValid(bool value)
        {
            SetValid(m_modelPlayButton, value);
        }

        public void SampleVoiceButtonSetValid(bool value)
        {
            SetValid(m_sampleVoiceButton, value);
        }

        /// <summary>
        /// 録音・お手本ボタン: 名前のボタン以外を value にする（名前なしは両方）
        /// </summary>
        public void RecordingButtonSetValid(bool value, string name)
        {
            // The name picks which button to leave alone: the model button's name changes only the
            // recording button, the recording button's name changes only the model button, and an
            // empty name changes both.
            if (string.IsNullOrEmpty(name) || name.Equals(m_modelPlayButton.name))
            {
                m_recordingButton.SetValid(value);
            }
            if (string.IsNullOrEmpty(name) || name.Equals(m_recordingButton.name))
            {
                m_modelPlayButton.SetValid(value);
            }
        }

        /// <summary>
        /// 録音し直せる状態に戻す
        /// </summary>
        public void InitRecordingButton()
        {
            isRecording = false;
            RecordingButtonSetValid(true, "");
            // Returns the mic to its waiting state after the recording button is re-enabled.
            m_voiceRecognitionManager.ChangeMicStatus(VoiceRecognitionManager.MicStatus.justawait);
        }

        /// <summary>
        /// 次の録音を受け付ける
        /// </summary>
        public void EntryRecordingButton()
        {
            // Enables only the recording button and, when it has a UguiInfoComponent, plays its
            // wait animation.
            m_recordingButton.SetValid(true);
            var view = m_recordingButton.GetComponent<UguiInfoComponent>();
            if (view != null)
            {
                view.View.StartAnimGoStop("st_wait_k01");
            }
        }

        /// <summary>
        /// マイクを録音ボタン待ちの表示にする
        /// </summary>
        public void ChangeMicStatusPrePush()
        {
            m_voiceRecognitionManager.ChangeMicStatus(VoiceRecognitionManager.MicStatus.push);
        }

        private void RecordingButton_OnClick()
        {
            if (isRecording || m_isButtonLock)
            {
                return;
            }
            isRecording = true;
            ReStartJulius(false);
            // Passing the recording button's own name disables only the model-play button; the
            // menu is disabled as well.
            RecordingButtonSetValid(false, m_recordingButton.name);
            MenuButtonSetValid(false);
        }

        private void ModelPlayButton_OnClick()
        {
            if (isPlayVoice || m_isButtonLock)
            {
                return;
            }
            StartCoroutine(ModelPlay());
        }

        private IEnumerator ModelPlay()
        {
            isPlayVoice = true;
            MenuButtonSetValidPlayVoice(false);
            // Disables only the recording button while the model voice plays; menu and retire are
            // held off through the play-voice flag.
            RecordingButtonSetValid(false, m_modelPlayButton.name);
            yield return PlayModelVoice();
            RecordingButtonSetValid(true, m_modelPlayButton.name);
            MenuButtonSetValidPlayVoice(true);
            isPlayVoice = false;
        }

        private void NextButton_OnClick()
        {
            if (!m_isButtonLock)
            {
                // Ignored while judging; otherwise ends WaitingForInput.
                isNext = true;
            }
        }

        /// <summary>
        /// お手本（パックの音声、無ければ合成音声）を再生し終わるまで待つ
        /// </summary>
        private IEnumerator PlayModelVoice()
        {
            if (m_questionDetails == null)
            {
                yield break;
            }
            // Reuses one AudioSource on the object and stops anything still playing before
            // starting again.
            AudioSource audioSource = GetOrAdd<AudioSource>();
            if (audioSource.isPlaying)
            {
                audioSource.Stop();
            }
            audioSource.volume = PlayData.Instance.VolumeVoice;
            AudioClip clip = DataManager.Instance.GetSayItAudioClip(PackId, DictId);
            // Passes a callback that plays the pack clip when one exists, or null when there is no
            // clip.
            yield return VoiceManager.PlayVoice(PlayData.Instance.GetSampleVoiceActor(), m_questionDetails.voiceText, audioSource, null,
                clip == null ? (Action)null : () => audioSource.PlayOneShot(clip));
            // Waits at least one frame, then until the source stops playing.
            do
            {
                yield return null;
            }
            while (audioSource.isPlaying);
        }
        #endregion

        #region リタイア・終了
        private void RetireButton_OnClick()
        {
            // Ignored while any popup is open or while judging.
            if (PopupManager.IsExistPopUp() || m_isButtonLock)
            {
                return;
            }
            // OK runs Quit; cancel only releases the popup.
            PopupManager.GetPopupSmall().GetComponent<PopupS_Controller>().OkCancelPopup(
                PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, "リタイアしますか？",
                () => StartCoroutine(Quit()), PopupManager.ReleasePopup);
        }

        private IEnumerator Quit()
        {
            // Closes the popup and waits for Release before any request is sent.
            PopupManager.ReleasePopup();
            yield return Release();
            bool isSuccessRetire = true;
            // Organization sessions skip the retire request and count as successful.
            if (!PlayData.Instance.isOrganization)
            {
                var api = gameObject.AddComponent<SayItApiData>();
                yield return api.SayItRetire(m_retire);
                isSuccessRetire = api.isSuccess;
            }
            // When the retire request reports failure, this method does not change scene.
            if (isSuccessRetire)
            {
                PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;
                SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
            }
        }

        /// <summary>
        /// 全問終了の演出
        /// </summary>
        public IEnumerator GotoResult()
        {
            // Status handling is turned off before Julius stops, so Update neither judges nor
            // exits Julius during the end animation.
            m_isActive = false;
            yield return StopJulius();
            DisableAllButton();
            GameObject goodWork = ResourceAccessor.GetPrefab("root_quest_end_anim_layout_root", transform);
            if (goodWork != null)
            {
                // Moved to the last sibling so it draws above the rest of the screen.
                goodWork.transform.SetAsLastSibling();
                var anim = goodWork.GetComponent<Project.Quest.QuestEndAnimation>();
                // Waits while the end animation plays, then clears the prefab by its name.
                while (anim != null && anim.IsPlaying())
                {
                    yield return null;
                }
                ResourceAccessor.Clear("root_quest_end_anim_layout_root");
            }
        }

        /// <summary>
        /// 終了を送り、結果画面へ
        /// </summary>
        public IEnumerator EndSayIt()
        {
            // Resources are released before the end request; the result scene loads only when the
            // request succeeds.
            yield return Release();
            if (PlayData.Instance.isOrganization)
            {
                var api = gameObject.AddComponent<LessonApiData>();
                yield return api.LessonEnd();
                // The organization result scene loads only when an end response was received.
                if (api.isOrganizationEndResponse != null)
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.ResultORG, SceneChanger.TransType.Loading);
                }
            }
            else
            {
                var api = gameObject.AddComponent<SayItApiData>();
                yield return api.SayItEnd();
                if (api.isSuccess)
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.Result, SceneChanger.TransType.Loading);
                }
            }
        }

        private IEnumerator EndErrorSayIt()
        {
            // Leaves for home after an error without sending an end or retire request.
            yield return Release();
            SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
        }

        /// <summary>
        /// ポップアップ・モデル・資材を解放し、Julius が解放されるまで待つ
        /// </summary>
        public IEnumerator Release()
        {
            // Deactivating first keeps Update from judging or exiting Julius while it is being
            // cleared, and stops the countdown.
            m_isActive = false;
            isCountDown = false;
            PopupManager.ReleasePopup();
            ModelManager.AllUnLoadLive2DModel();
            DataManager.Instance.UnloadSayItAssetBundle();
            JuliusManager.Instance.Clear();
            // Waits until Julius reports Non after Clear, so callers change scene only once Julius
            // has fully released.
            while (JuliusManager.GetStatus() != JuliusManager.Status.Non)
            {
                yield return null;
            }
        }
        #endregion
    }
}
