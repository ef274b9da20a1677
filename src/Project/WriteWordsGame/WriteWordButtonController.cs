/*
 * Runs a letter-by-letter handwriting exercise: each question is a word, and the player traces its
 * letters one at a time on a paint texture that is backed by an OpenCV Mat. When the pointer is
 * released, a snapshot of the drawing is shrunk, thresholded and compared with the current
 * letter's sample image by normalized template matching on a thread-pool thread. The posted-back
 * score, multiplied by 100, is checked against a threshold that decides whether the judge button
 * can be pressed. Judging or skipping records a result and, for a judged letter, a 50x50 PNG, then
 * moves to the next letter or word. After the last word it plays an end animation, sends totals
 * and drawings to the web API and loads the result scene. Start wires events and then
 * CoTouchToStart loads the settings, question and correction data; that loading must happen before
 * SettingQuestion and ShowNextAlphabet read the data.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

using OpenCVForUnity.ImgprocModule;
using OpenCVForUnity.CoreModule;
using OpenCVForUnity;
using OpenCVForUnity.UnityUtils;
using OpenCVForUnityExample;
using System.Threading;

using System;
using System.Runtime.InteropServices;

using static Project.Common.WebApiManager;

namespace Project.WriteWordsGame
{
    /// <summary>
    /// Its constructor creates the collections, so they already exist when Start and the coroutines
    /// fill and read them.
    /// </summary>
    public class WriteWordButtonController : PrefabObjectBase
    {
        /// <summary>
        /// Its texture is the current letter's sample and also the source that ShowNextAlphabet
        /// converts into questionMat. Outside Learn mode Start makes it fully transparent, but it
        /// still feeds the matcher.
        /// </summary>
        [SerializeField] RawImage sampleImage;
        /// <summary>
        /// Drawing surface. Its rect size fixes the size of paintTexture and paintMat, and its
        /// raycastTarget, switched by SetWriteEnable, decides whether pointer events reach the
        /// drawing handlers.
        /// </summary>
        [SerializeField] RawImage paintImage;
        /// <summary>
        /// Activated only when the settings enable samples; sampleAreaSinior is activated in the
        /// other case.
        /// </summary>
        [SerializeField] GameObject sampleAreaBeginer;
        [SerializeField] GameObject sampleAreaSinior;
        /// <summary>
        /// Parent of the per-letter gray images built in SettingQuestion; its child
        /// "sample_sinior_ans" holds the mark images.
        /// </summary>
        [SerializeField] GameObject sampleWordAreaSinior;
        /// <summary>
        /// Used for the advice message when samples are disabled; adviceText_beginer is used when
        /// they are enabled, and refAdviceText points at the chosen one.
        /// </summary>
        [SerializeField] Text adviceText;
        [SerializeField] Text adviceText_beginer;
        [SerializeField] UguiInfoComponent drawClearBtn;
        [SerializeField] UguiInfoComponent judgeBtn;
        [SerializeField] UguiInfoComponent skipBtn;
        [SerializeField] UguiInfoComponent samplePlayBtn;
        [SerializeField]        public UguiInfoComponent m_PlayVoiceAlphabetBtn;
        [SerializeField]        public UguiInfoComponent m_PlayVoiceWordBtn;
        [SerializeField] RawImage paintArea;
        /// <summary>
        /// Optional; when assigned, Start fetches its CmnEvaluation, and CoEvaluation plays that
        /// evaluation for each judged letter.
        /// </summary>
        [SerializeField] GameObject m_eval;
        /// <summary>
        /// Shows the current letter's sample texture, chosen in NextAlphabetSample or overridden by
        /// debugWord in CoSamplePlay.
        /// </summary>
        [SerializeField] RawImage sampleWordMask;
        /// <summary>
        /// RGBA32 texture the size of paintImage, created in Start. It is refreshed from paintMat
        /// after each stroke, and its raw bytes are the snapshot the judging thread reads.
        /// </summary>
        Texture2D paintTexture;
        [SerializeField] CanvasGroup AnswerObjectCanvasGroup;
        [SerializeField] Text AnswerWordText;
        [SerializeField] Text AnswerJpText;

        /// <summary>
        /// Maps a word index to its word and gets one entry per word that had at least one letter
        /// skipped. Its count is subtracted from the question count to give nAnswer, and each entry
        /// becomes a listNotAnswer item.
        /// </summary>
        Dictionary<int, string> skipQuestion;
        /// <summary>
        /// Total skipped letters across all words. CoSendEndGame compares it with the total letter
        /// count to derive judgement and talkEval.
        /// </summary>
        int skipCount;
        /// <summary>
        /// When not empty, CoSamplePlay parses it with char.Parse, which needs exactly one
        /// character, and plays that letter's sample instead of the current one.
        /// </summary>
        [SerializeField] string debugWord;
        //  文字指示とボケ
        [SerializeField] Transform SampleWardTransform;

        // 回答データ保存
        Dictionary<int, List<SendWriteData>> base64SendPngData;

        /// <summary>
        /// One letter's entry for the end-of-game request: the letter, the base64 PNG of the
        /// drawing (left unset for a skip), and nEval. SetWriteWordData sets nEval to 1 or 0 in
        /// both branches, so the default of 6 is never sent from the shown code.
        /// </summary>
        private class SendWriteData
        {
            /// <summary> 文字id </summary>
            public string strId;
            /// <summary> 文字画像 Base64 png data </summary>
            public string convPngData;
            /// <summary> 自己評価 </summary>
            public int nEval = 6;
        }

        [SerializeField] public GameObject m_PlayVoiceAlphabetRootBtn;

        // ドラッグ状態に使用する位置の前回検知時点
        Vector2 preDragPos;

        /// <summary>
        /// Set from the first settings value being 1. It selects the beginner layout and enables
        /// sample playback, the mask and the per-letter voice button.
        /// </summary>
        bool bSampleEnable;

        /// <summary>
        /// Set from the second settings value being 1. When true, PlaySample runs automatically
        /// whenever a new letter is shown.
        /// </summary>
        bool bSampleAutoEnable;

        /// <summary>
        /// Latest match score times 100, truncated (0.734 gives 73). DrawClear resets it to 0.
        /// </summary>
        int nEvalValue;

        /// <summary>
        /// Threshold for the judge button: the base of 70 plus the game adjustment plus the letter
        /// adjustment, recomputed per letter in ShowNextAlphabet.
        /// </summary>
        int nJudgeValue;

        /// <summary>
        /// Set when a stroke ends while a match is still running. When that match finishes, its
        /// score is dropped and JudgeTask runs again on a fresh snapshot.
        /// </summary>
        bool bNextJudge = false;

        //判定用スレッドID
        int nOtherThreadId = -1;

        /// <summary>
        /// One comma-separated question row: number, English word, Japanese word, voice text, voice
        /// file name and advice message, in that order.
        /// </summary>
        class QuestionData
        {
            public int nNo;
            public string strWords;
            public string strWords_jp;
            public string strVoiceText;
            public string strVoiceFileName;
            public string strMessage;
        };
        /// <summary>
        /// Rows in file order; nQuestionNo indexes it, and GameResult.orgPlayError is built with
        /// the same indices.
        /// </summary>
        List<QuestionData> listQuestionData;

        /// <summary>
        /// One Image per letter of the current word, laid out in SettingQuestion. CoNextQuestion
        /// turns an entry black when its letter is judged and red when it is skipped.
        /// </summary>
        List<Image> listSampleWordsAlphabet;
        /// <summary>
        /// One hidden mark per letter of the current word, shown by CoNextQuestion when that letter
        /// is judged rather than skipped.
        /// </summary>
        List<Image> listSampleWordsSprite;

        /// <summary> 丸の画像 </summary>
        Sprite spriteGJ;
        /// <summary>
        /// Four-channel Mat the same size as paintTexture. Strokes are drawn here and then copied
        /// into paintTexture for display.
        /// </summary>
        Mat paintMat;

        CmnEvaluation mCmnEval;

        /// <summary> サンプル音声種別 </summary>
        DataManager.VoiceType voiceType;
        /// <summary> お手本描画用 </summary>
        DrawLine drawLine;
        /// <summary> 線の太さの初期値 </summary>
        float orizinalLineWidth;
        /// <summary> お手本判定補正値 </summary>
        int nAdjustSimilarity;
        /// <summary>
        /// Per-letter correction taken from correctionValueDic; it is 0 when the letter has no
        /// entry.
        /// </summary>
        int nAlphabetAdjustSimilarity;

        /// <summary>
        /// Index of the current word in listQuestionData and in orgPlayError.
        /// </summary>
        int nQuestionNo;
        /// <summary>
        /// Index of the current letter within the current word; SettingQuestion resets it to 0 and
        /// CoNextQuestion advances it.
        /// </summary>
        int nPlayNo;

        /// <summary>
        /// True once a stroke has been drawn since the last clear. It is passed as
        /// isDrawClearBtnChange, so re-enabling the buttons leaves the clear button untouched
        /// (still disabled by DrawClear) while the canvas is empty.
        /// </summary>
        bool isMojiDraw;

        /// <summary>
        /// Assigned in SettingWriteWordsParam only when the first settings value parses;
        /// ShowNextAlphabet writes each word's message through it.
        /// </summary>
        Text refAdviceText;
        // 文字の横幅デフォルト値
        public static int mojiWidthBase = 270;
                                             // 文字ごとの横幅設定。上記の横幅デフォルト値を元に、文字による差をここで調整する。
        public static Dictionary<string, int> mojiWidthDic = new Dictionary<string, int>()
        {
            {"a", mojiWidthBase},
            {"b", mojiWidthBase},
            {"c", mojiWidthBase},
            {"d", mojiWidthBase},
            {"e", mojiWidthBase},
            {"f", mojiWidthBase},
            {"g", mojiWidthBase},
            {"h", mojiWidthBase},
            {"i", 190},
            {"j", mojiWidthBase},
            {"k", mojiWidthBase},
            {"l", 190},
            {"m", mojiWidthBase + 60},
            {"n", mojiWidthBase},
            {"o", mojiWidthBase},
            {"p", mojiWidthBase},
            {"q", mojiWidthBase},
            {"r", mojiWidthBase},
            {"s", mojiWidthBase},
            {"t", mojiWidthBase},
            {"u", mojiWidthBase},
            {"v", mojiWidthBase},
            {"w", mojiWidthBase + 60},
            {"x", mojiWidthBase},
            {"y", mojiWidthBase},
            {"z", mojiWidthBase},
            
            {"A", mojiWidthBase},
            {"B", mojiWidthBase},
            {"C", mojiWidthBase},
            {"D", mojiWidthBase},
            {"E", mojiWidthBase},
            {"F", mojiWidthBase},
            {"G", mojiWidthBase},
            {"H", mojiWidthBase},
            {"I", 190},
            {"J", mojiWidthBase},
            {"K", mojiWidthBase},
            {"L", mojiWidthBase},
            {"M", mojiWidthBase + 60},
            {"N", mojiWidthBase},
            {"O", mojiWidthBase},
            {"P", mojiWidthBase},
            {"Q", mojiWidthBase},
            {"R", mojiWidthBase},
            {"S", mojiWidthBase},
            {"T", mojiWidthBase},
            {"U", mojiWidthBase},
            {"V", mojiWidthBase},
            {"W", mojiWidthBase + 60},
            {"X", mojiWidthBase},
            {"Y", mojiWidthBase},
            {"Z", mojiWidthBase},
        };

        //ボケピッタリ表示用調整値　
        float mojiOtehonBaseX;
        /// <summary>
        /// Letters whose mask x is set to these absolute values instead of mojiOtehonBaseX; the
        /// constructor assigns the same entries again.
        /// </summary>
        Dictionary<string, int> mojiOtehonDic = new Dictionary<string, int>()
        {
            { "b" ,0},
            { "p" ,0},
            { "k" ,0},
            { "r" ,-4}
        };

        // 判定値
        int judgeValue = 70;
        /// <summary>
        /// Both the drawing and the sample are resized to a quarter of the paint texture size
        /// before matching; an 800x400 canvas, for instance, is compared at 200x100.
        /// </summary>
        private int m_ShrinkRate = 4;

        /// <summary>
        /// Letter-to-adjustment table filled by GetCorrectionValue; only the first line for each
        /// letter is kept.
        /// </summary>
        Dictionary<char, int> correctionValueDic = new Dictionary<char, int>();

        /// <summary>
        /// Binarized, shrunk sample of the current letter, rebuilt by ShowNextAlphabet and used as
        /// the template by the worker thread in JudgeTask.
        /// </summary>
        Mat questionMat;

        /// <summary>
        /// The EventTrigger must already be on paintImage; the three pointer entries are appended
        /// to its existing triggers.
        /// </summary>
        private void Start()
        {
            // The width and height are truncated to ints, so a 600.5-wide rect gives a 600-pixel
            // texture.
            paintTexture = new Texture2D((int)paintImage.rectTransform.rect.width, (int)paintImage.rectTransform.rect.height, TextureFormat.RGBA32, false);

            // MakeCheckMat, which also runs on the worker thread, reads these cached sizes rather
            // than the texture's properties.
            _textureX = paintTexture.width;
            _textureY = paintTexture.height;

            EventTrigger.Entry MouseDown = new EventTrigger.Entry();
            MouseDown.eventID = EventTriggerType.PointerDown;
            MouseDown.callback.AddListener(OnMouseDownPaintImage);

            EventTrigger.Entry MouseRelease = new EventTrigger.Entry();
            MouseRelease.eventID = EventTriggerType.PointerUp;
            MouseRelease.callback.AddListener(OnReleasePaintImage);

            EventTrigger.Entry DragTrigger = new EventTrigger.Entry();
            DragTrigger.eventID = EventTriggerType.Drag;
            DragTrigger.callback.AddListener(OnDragPaintImage);

            EventTrigger eventTrigger = paintImage.GetComponent<EventTrigger>();
            eventTrigger.triggers.Add(MouseDown);
            eventTrigger.triggers.Add(DragTrigger);
            eventTrigger.triggers.Add(MouseRelease);

            paintImage.texture = paintTexture;
            paintImage.gameObject.SetActive(true);

            // Copies the new texture into paintMat; DrawClear then overwrites the Mat with
            // transparent white and pushes it back into the texture.
            paintMat = new Mat(paintTexture.height, paintTexture.width, CvType.CV_8UC4);
            Utils.texture2DToMat(paintTexture, paintMat);

            DrawClear();
            isMojiDraw = false;
            // Found by the scene object name "Line". Its starting width is saved so
            // NextAlphabetSample can restore it after the thicker width used for i and j.
            drawLine = GameObject.Find("Line").GetComponent<DrawLine>();
            orizinalLineWidth = drawLine.LineWidth;

            // お絵かき消しボタン
            LayoutUGUIButton drawClearButton = drawClearBtn.GetComponentInChildren<LayoutUGUIButton>();
            drawClearButton.onClick.AddListener(() =>
            {
                OnClickDrawClearBtn();
            });
            // Stays disabled until the first stroke; after that, SetButtonEnable and
            // SetUnderButtons control it.
            drawClearButton.SetValid(false);
            // 判定ボタン
            LayoutUGUIButton judgeButton = judgeBtn.GetComponentInChildren<LayoutUGUIButton>();
            judgeButton.onClick.AddListener(() =>
            {
                OnClickJudgeBtn();
            });
            // スキップボタン
            LayoutUGUIButton skipButton = skipBtn.GetComponentInChildren<LayoutUGUIButton>();
            skipButton.onClick.AddListener(() =>
            {
                OnClickSkipBtn();
            });

            // 単語音声ボタン
            LayoutUGUIButton playVoiceWordButton = m_PlayVoiceWordBtn.GetComponentInChildren<LayoutUGUIButton>();
            playVoiceWordButton.onClick.AddListener(() =>
            {
                OnClickPlayVoiceWordsBtn();
            });

            switch (PlayData.Instance.LPTMode)
            {
                case PlayData.LPT.Learn:
                    break;
                case PlayData.LPT.Practice:
                    break;
                case PlayData.LPT.Try:
                    break;
            }

            // Loaded from Resources; SettingQuestion uses it as the mark sprite for every letter.
            spriteGJ = Resources.Load<Sprite>("Textures/writewords/hanamaru");

            skipCount = 0;

            // Outside Learn mode the sample starts transparent; CoNextQuestion changes its color
            // only while revealing it after a skip.
            if (PlayData.Instance.LPTMode != PlayData.LPT.Learn)
            {
                var sampleImageColor = sampleImage.color;
                sampleImageColor.a = 0;
                sampleImage.color = sampleImageColor;
            }

            // Captured before any letter moves the transform, so NextAlphabetSample can return to
            // this x for letters not in mojiOtehonDic.
            mojiOtehonBaseX = SampleWardTransform.localPosition.x;
            if (m_eval) mCmnEval = m_eval.GetComponent<CmnEvaluation>();

            // The toggle is disabled here and stays disabled until SetButtonEnable(true) runs
            // after the first letter is ready.
            LayoutUGUIToggle menuButton = m_menuButton.GetComponent<LayoutUGUIToggle>();
            menuButton.onClick.AddListener(() => { MenuButton_OnClick(); });
            //toggle中のボタンを押せないように
            menuButton.SetValid(false);

            LayoutUGUIButtonBase retireButton = m_retireButton.GetComponent<LayoutUGUIButton>();
            retireButton.onClick.AddListener(() => { RetireButton_OnClick(); });

            // Only disabled; no click listener is attached to it.
            LayoutUGUIButtonBase helpButton = m_helpButton.GetComponent<LayoutUGUIButton>();
            // ヘルプボタンを無効化
            helpButton.SetValid(false);

            adviceText.text = "";
            adviceText_beginer.text = "";
            Font_Ctr.Instance.SetFontParam(AnswerWordText, Font_Ctr.FNSC_READING, Font_Ctr.LOC_DOWN_ANSWER, Font_Ctr.FontType.AUTO);

            if (PlayData.Instance.isDebugBuild)
            {
                PlayData.Instance.DebugVoiceLogButton(new Vector2(50, -50), new Vector2(0, -118));
                PlayData.Instance.DebugVoiceCacheLogButton(new Vector2(150, -50));
            }

            // The rest of the setup waits in this coroutine for the touch-to-start sound and
            // layout.
            this.StartCoroutine(CoTouchToStart());
        }

        /// <summary>
        /// Reads only the first line of the settings asset as four comma-separated integers: sample
        /// enable, auto sample, voice type and similarity adjustment. A field that does not parse
        /// leaves its target at the default. This runs once from CoTouchToStart, so the
        /// sample-button listeners are added only once.
        /// </summary>
        void SettingWriteWordsParam()
        {
            TextAsset asset = DataManager.Instance.GetWriteWordsContentsParamData(PlayData.Instance.PlayGameId);
            if (asset != null)
            {
                StringReader reader = new StringReader(asset.text);
                string line = reader.ReadLine();
                string[] split = line.Split(',');
                int index = 0, value;
                if (int.TryParse(split[index++], out value))
                {
                    // Any value other than 1 means samples are off and the senior layout is used.
                    bSampleEnable = (value == 1) ? true : false;
                    if (bSampleEnable)
                    {
                        sampleAreaBeginer.SetActive(true);

                        // お手本再生ボタン
                        LayoutUGUIButton samplePlayButton = samplePlayBtn.GetComponentInChildren<LayoutUGUIButton>();
                        samplePlayButton.onClick.AddListener(() =>
                        {
                            OnClickSamplePlayBtn();
                        });
                        // In Try mode the sample stroke animation cannot be started by hand;
                        // SetButtonEnable also keeps this button disabled in Try mode.
                        if (PlayData.Instance.LPTMode == PlayData.LPT.Try)
                        {
                            samplePlayButton.SetValid(false);
                        }

                        // お手本音声ボタン
                        LayoutUGUIButton playVoiceAlphabetButton = m_PlayVoiceAlphabetBtn.GetComponentInChildren<LayoutUGUIButton>();
                        playVoiceAlphabetButton.onClick.AddListener(() =>
                        {
                            OnClickSamplePlayVoiceBtn();
                        });


                        refAdviceText = adviceText_beginer;
                    }
                    else
                    {
                        // Without samples, the senior area and the advice area are shown and
                        // advice goes to adviceText.
                        sampleAreaSinior.SetActive(true);
                        adviceArea.SetActive(true);
                        refAdviceText = adviceText;
                    }
                }
                if (int.TryParse(split[index++], out value))
                {
                    bSampleAutoEnable = (value == 1) ? true : false;
                }
                if (int.TryParse(split[index++], out value))
                {
                    // Selects which per-letter sample voice PlaySampleVoice asks DataManager for.
                    voiceType = (DataManager.VoiceType)value;
                }
                if (int.TryParse(split[index++], out value))
                {
                    // Added to the base threshold of 70 for every letter of this game.
                    nAdjustSimilarity = value;
                }
            }
        }

        private void Update()
        {
        }

        /// <summary>
        /// Waits for the touch-to-start sound, loads all data, locks input, waits for the touch
        /// layout to go away, then shows the first letter and optionally auto-plays its sample.
        /// </summary>
        IEnumerator CoTouchToStart()
        {
            // Ver.SRP タッチで始めるシーケンスをちょこっと調整
            if (AssetBundleManager.Instance.isStatus != AssetBundleManager.Status.Success)
            {
                // When asset bundles did not reach Success, the frame rate is set to 30 and the
                // lesson content case is forced here.
                Application.targetFrameRate = 30;
                PlayData.Instance.PlayGameInfo.isOrgCase = OrganizationLessonListResponse.ContentCase.WRITEWORDS;
            }

            while (SoundManager.Instance.IsPlaying(SoundManager.AudioData.TouchToStart))
            {
                yield return null;
            }
            
            // The order matters: settings choose refAdviceText and layouts, then questions and
            // corrections must be loaded before SettingQuestion reads them.
            SettingWriteWordsParam();

            GetQuestionData();

            GetCorrectionValue();

            SetButtonEnable(false);
            SetWriteEnable(false);

            m_sideMenu.View.StartAnimGoStop("st_wait", "st_stop");

            GameObject touch = ResourceAccessor.GetPrefab("root_touch_to_start_layout_root", transform.parent);

            // Uses Unity's overloaded equality, so the loop ends once the touch-to-start prefab
            // has been destroyed.
            while (touch != null)
            {
                yield return null;
            }

            SettingQuestion();

            // The mask and line width for the first letter are set before the optional automatic
            // sample playback.
            NextAlphabetSample();
            if (bSampleAutoEnable)
            {
                yield return PlaySample();
            }

            // The clear button is only re-enabled if something has already been drawn.
            SetButtonEnable(true, isMojiDraw);
            SetWriteEnable(true);
        }

        /// <summary>
        /// Each line is "letter,value". A letter field longer than one character fails
        /// char.TryParse and yields '\0', and a bad number yields 0. For example, the line "m,-5"
        /// lowers the threshold for m by 5.
        /// </summary>
        void GetCorrectionValue()
        {
            TextAsset asset = DataManager.Instance.GetWriteWordsContentsCorrectionvalue();
            if (asset != null)
            {
                StringReader reader = new StringReader(asset.text);
                while (reader.Peek() > -1)
                {
                    char char_alphabet;
                    string line = reader.ReadLine();

                    string[] split = line.Split(',');
                    int index = 0;

                    char.TryParse(split[index++], out char_alphabet);

                    int nValue;
                    int.TryParse(split[index++], out nValue);

                    // Only the first line for a letter is kept; later duplicates are ignored.
                    if (!correctionValueDic.Any(x => x.Key == char_alphabet))
                    {
                        correctionValueDic.Add(char_alphabet, nValue);
                    }
                }
            }
        }

        /// <summary>
        /// Excelから問題データの取得
        /// </summary>
        void GetQuestionData()
        {
            // orgPlayError is cleared first so that each row's entry lands at the same index as in
            // listQuestionData, which CoNextQuestion relies on when it appends answer info.
            TextAsset asset = DataManager.Instance.GetWriteWordsContentsQuestionData(PlayData.Instance.PlayGameId);

            PlayData.Instance.GameResult.orgPlayError.Clear();

            if (asset != null)
            {
                StringReader reader = new StringReader(asset.text);

                while (reader.Peek() > -1)
                {
                    string line = reader.ReadLine();

                    string[] split = line.Split(',');
                    int index = 0;

                    QuestionData questionData = new QuestionData();

                    // A non-numeric number field leaves nNo at 0; each row needs at least six
                    // fields, and extra fields are ignored.
                    int.TryParse(split[index++], out questionData.nNo);
                    questionData.strWords = split[index++];
                    questionData.strWords_jp = split[index++];
                    questionData.strVoiceText = split[index++];
                    questionData.strVoiceFileName = split[index++];
                    questionData.strMessage = split[index++];
                    listQuestionData.Add(questionData);

                    // OrgPlayError作成
                    OrgPlayError orgPlayError = new OrgPlayError();
                    // One-based: the first row gets 1, because the count is taken after the row is
                    // added.
                    orgPlayError.isNo = listQuestionData.Count;
                    orgPlayError.answerEn = questionData.strWords;
                    orgPlayError.answerJp = questionData.strWords_jp;
                    orgPlayError.letswriteAnswerInfo.Clear();
                    orgPlayError.VoiceText = questionData.strVoiceText;
                    PlayData.Instance.GameResult.orgPlayError.Add(orgPlayError);
                }
            }
        }

        /// <summary>
        /// 次のアルファベットの画像を出します
        /// </summary>
        void ShowNextAlphabet()
        {
            QuestionData questionData = listQuestionData[nQuestionNo];
            refAdviceText.text = questionData.strMessage;

            // Picks the letter at nPlayNo of the current word; callers must keep nPlayNo within
            // the word length.
            char alphabet = questionData.strWords[nPlayNo];
            Texture2D texture = (Texture2D)DataManager.Instance.GetWriteWordsSampleTexture(alphabet);
            // If the letter has no sample texture, the image and questionMat are left as they
            // were.
            if (texture != null)
            {
                sampleImage.texture = texture;
                sampleImage.gameObject.SetActive(true);

                // Builds the matching template: a copy of the sample, shrunk to the same quarter
                // size as the drawing Mat, transparent pixels made black, then grayscale.
                questionMat = new Mat(sampleImage.texture.height, sampleImage.texture.width, CvType.CV_8UC4);
                Utils.texture2DToMat((Texture2D)sampleImage.texture, questionMat);
                Imgproc.resize(questionMat, questionMat, new Size(paintTexture.width / (float)m_ShrinkRate, paintTexture.height / (float)m_ShrinkRate));
                questionMat = ConvertAlphaZeroToBlack(questionMat);
                Imgproc.cvtColor(questionMat, questionMat, Imgproc.COLOR_RGBA2GRAY);
                // Pixels above 127 become 255 and all others become 0, giving a two-level
                // template.
                Imgproc.threshold(questionMat, questionMat, 127, 255, Imgproc.THRESH_BINARY);
            }

            //  補正値設定
            if (!correctionValueDic.TryGetValue(alphabet, out nAlphabetAdjustSimilarity))
            {
                nAlphabetAdjustSimilarity = 0;
            }

            // For example, 70 + 5 from the game settings + (-3) for the letter gives 72, so a
            // score of 72 or more enables the judge button.
            nJudgeValue = judgeValue + nAdjustSimilarity + nAlphabetAdjustSimilarity;

            // Resets the canvas and the score to 0, so the judge button starts disabled for every
            // new letter.
            DrawClear();
        }

        /// <summary>
        /// 問題の準備
        /// </summary>
        void SettingQuestion()
        {
            QuestionData questionData = listQuestionData[nQuestionNo];

            // With samples enabled, the mask is visible except in Try mode.
            if (bSampleEnable)
            {
                sampleWordMask.gameObject.SetActive(PlayData.Instance.LPTMode != PlayData.LPT.Try);
            }

            Text japaneseWordsText = transform.Find("HeaderImage/WordsJpText").gameObject.GetComponent<Text>();

            GameObject answerMaru = sampleWordAreaSinior.transform.Find("sample_sinior_ans").gameObject;

            RectTransform parent = sampleWordAreaSinior.GetComponent<RectTransform>();
            // Destroys the previous word's letter images and marks before building new ones.
            if (listSampleWordsAlphabet.Count > 0)
            {
                foreach (var go in listSampleWordsAlphabet) {
                    Destroy(go.gameObject);
                }
                listSampleWordsAlphabet.Clear();
            }

            if (listSampleWordsSprite.Count > 0)
            {
                foreach (var go in listSampleWordsSprite) {
                    Destroy(go.gameObject);
                }
                listSampleWordsSprite.Clear();
            }

            // px is the left x of the next letter image; the mark for the same letter is placed at
            // 340 + px.
            int px = 0;

            int prevWidth = 0;  // 直前の文字に依存する横幅補正値
            bool bAlphabetJudge = false; //  文字間隔の大きい文字判定
            
            for (int i = 0; i < questionData.strWords.Length; i++)
            {
                char alphabet = questionData.strWords[i];
                Texture2D texture = (Texture2D)DataManager.Instance.GetWriteWordsSampleTexture(alphabet);
                // The pivot is at the left middle, so px is the left edge of each letter image.
                Sprite sprite = Sprite.Create(texture, new UnityEngine.Rect(0, 0, texture.width, texture.height), new Vector2(0, 0.5f));

                Image image = InterfaceUI.CreateImage(parent, "sampleAplhabet" + i.ToString(), sprite, InterfaceRectTransformType.MiddleLeft, new Vector2(px, 0), new Vector2(texture.width, texture.height));
                // In Try mode letter images stay hidden until CoNextQuestion reveals each one
                // after it is answered.
                if (PlayData.Instance.LPTMode == PlayData.LPT.Try)
                {
                    image.gameObject.SetActive(false);
                }
                image.color = Color.gray;
                image.rectTransform.pivot = new Vector2(0, 0.5f);
                listSampleWordsAlphabet.Add(image);

                // Each mark is placed relative to the answer container at (340 + px, 300) and
                // starts hidden.
                Image hanamaru = InterfaceUI.CreateImage(answerMaru.GetComponent<RectTransform>(), "GJMark", spriteGJ, InterfaceRectTransformType.MiddleLeft, new Vector2(340 + px, 300), new Vector2(200, 160));
                hanamaru.gameObject.SetActive(false);
                listSampleWordsSprite.Add(hanamaru);

                // The step after a letter is computed only when another letter follows; the last
                // letter does not advance px.
                if (i < questionData.strWords.Length - 1)
                {
                    char alphabetNext = questionData.strWords[i + 1];

                    // Words must contain only ASCII letters, because other characters are not keys
                    // of mojiWidthDic and the indexer would throw.
                    int mojiWidthCalc = mojiWidthDic[alphabet.ToString()];
                    int mojiWidthCalcNext = mojiWidthDic[alphabetNext.ToString()];

                    // Traced on "him": at h, the next letter i gives 190 < 270, so the step is
                    // 190; at i, the next letter m gives 330, so the step is 330. The letters sit
                    // at x = 0, 190 and 520.
                    int writeWidth = mojiWidthBase;

                    if (bAlphabetJudge == true)   //  前回の文字に依存して横幅補正が変わる文字が前回フレーム描画されている
                    {
                        //  2文字目以降は前回のフレームの補正値設定を流用する
                        if (i != 1 )
                        {
                            // For example, "xxmx": after the wide step of 330 set at the second x,
                            // the m that follows also steps by 330 even though the next x is
                            // default width, giving x = 0, 270, 600 and 930.
                            writeWidth = prevWidth;
                        }
                        bAlphabetJudge = false;
                    }

                    //  文字の横幅取得
                    int calcWidth = (i == 0) ? (mojiWidthBase > mojiWidthCalcNext) ? mojiWidthCalcNext : mojiWidthCalc : mojiWidthCalcNext;

                    // Any width other than the default replaces writeWidth and marks that the
                    // following step may reuse it.
                    if (calcWidth > mojiWidthBase)    //  デフォルト値より大きいので補正値が必要
                    {
                        writeWidth  = calcWidth;
                        bAlphabetJudge = true;
                    }
                    else if (calcWidth < mojiWidthBase)    //  デフォルト値より小さいので補正値が必要
                    {
                        writeWidth  = calcWidth;
                        bAlphabetJudge = true;
                    }

                    px += writeWidth;
                    prevWidth = writeWidth;
                }
            }

            japaneseWordsText.text = questionData.strWords_jp;
            // Must be reset before ShowNextAlphabet, which reads the letter at nPlayNo.
            nPlayNo = 0;

            ShowNextAlphabet();
        }

        /// <summary>
        /// 正解表示
        /// </summary>
        /// <returns></returns>
        IEnumerator ShowAnswerPopup()
        {
            // Input stays locked through the whole popup; the caller re-enables it after the next
            // letter is set up.
            SetButtonEnable(false);
            SetWriteEnable(false);

            QuestionData questionData = listQuestionData[nQuestionNo];

            AnswerWordText.text = questionData.strWords;
            AnswerJpText.text = questionData.strWords_jp;
            AnswerObjectCanvasGroup.gameObject.SetActive(true);

            // 正解表示 演出と音声と演出
            yield return CoScaleFadeAnswer(isBigger: true,
                initScale: 0.8f,
                finishScale: 1f,
                scaleSpd: 0.06f,
                initAlpha: 0f,
                finishAlpha: 1f,
                alphaSpd: 0.3f
            );

            // Passes false so the word voice does not re-enable the buttons while the popup is
            // still showing.
            yield return CoPlayVoiceWords(false);

            // Scaling from 1 down to 0.8 in steps of 0.06 takes four frames, and alpha falls 1,
            // 0.7, 0.4, 0.1 and is then clamped to 0.
            yield return CoScaleFadeAnswer(isBigger: false,
                initScale: 1f,
                finishScale: 0.8f,
                scaleSpd: 0.06f,
                initAlpha: 1f,
                finishAlpha: 0f,
                alphaSpd: 0.3f
            );
            AnswerObjectCanvasGroup.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.3f);
        }
        /// <summary>
        /// 次の問題作成と表示
        /// </summary>
        /// <returns></returns>
        IEnumerator CoNextQuestion(bool bSkip = false)
        {
            // Captured before nQuestionNo can advance, so the letter-count check below uses the
            // word that was just answered.
            var questionData = listQuestionData[nQuestionNo];

            yield return null;

            // On a skip, the canvas is cleared and the sample is shown in black while its voice
            // plays; without samples the game waits two seconds instead.
            if (bSkip)
            {
                DrawClear();
                sampleImage.gameObject.SetActive(true);
                sampleImage.color = Color.black;
                if (bSampleEnable)
                {
                    yield return CoSamplePlayVoice();
                }
                else
                {
                    yield return new WaitForSeconds(2.0f);
                }
            }

            // The finished letter's image turns black when it was judged and red when it was
            // skipped.
            listSampleWordsAlphabet[nPlayNo].color = bSkip ? Color.red : Color.black;
            if (PlayData.Instance.LPTMode == PlayData.LPT.Try)
            {
                listSampleWordsAlphabet[nPlayNo].gameObject.SetActive(true);
            }

            // 使用するList
            List<OrgPlayError> orgPlayError = PlayData.Instance.GameResult.orgPlayError;

            LetsWriteAnswerInfo answerInfo = new LetsWriteAnswerInfo();
            answerInfo.skip = bSkip;
            if (PlayData.Instance.LPTMode == PlayData.LPT.Try)
            {
                listSampleWordsAlphabet[nPlayNo].gameObject.SetActive(true);
            }

            // Only judged letters show their mark; eval is 1 for judged and 0 for skipped.
            if (!bSkip)
            {
                listSampleWordsSprite[nPlayNo].gameObject.SetActive(true);
                answerInfo.eval = 1;
            }
            else
            {
                answerInfo.eval = 0;
            }

            // After a skip the sample is hidden and made transparent again outside Learn mode, and
            // turned gray in Learn mode.
            if (bSkip)
            {
                if (PlayData.Instance.LPTMode != PlayData.LPT.Learn)
                {
                    sampleImage.gameObject.SetActive(false);

                    var color = sampleImage.color;
                    color.a = 0;
                    sampleImage.color = color;
                }
                else
                {
                    sampleImage.color = Color.gray;
                }
            }

            // Uses the same index as listQuestionData, which GetQuestionData guaranteed by
            // building both lists together.
            orgPlayError[nQuestionNo].letswriteAnswerInfo.Add(answerInfo);

            nPlayNo++;
            // When the last letter of a word is done, the answer popup plays and the next word is
            // set up; after the last word, CoGoodWork starts and this coroutine stops.
            if (nPlayNo == questionData.strWords.Length)
            {
                yield return ShowAnswerPopup();

                nQuestionNo++;
                if (nQuestionNo < listQuestionData.Count)
                {
                    // SettingQuestion resets nPlayNo to 0 and calls ShowNextAlphabet for the new
                    // word.
                    SettingQuestion();
                }
                else
                {
                    // ... ぜんぶ書けました
                    base.StartCoroutine(CoGoodWork());
                    yield break;
                }
            }
            else
            {
                ShowNextAlphabet();
            }

            // Prepares the mask and line width for the letter that is now current.
            NextAlphabetSample();
            if (bSampleAutoEnable)
            {
                // In this branch the buttons are re-enabled at the end of CoSamplePlay or
                // CoSamplePlayVoice, not here.
                yield return PlaySample();
            }
            else
            {
                drawLine.Clear();
                SetButtonEnable(true, isMojiDraw);
                SetWriteEnable(true);
            }

            // Runs on both paths, so drawing input is always restored once the next letter is
            // ready.
            paintImage.raycastTarget = true;
        }

        /// <summary>
        /// 音声再生と、お手本再生
        /// </summary>
        /// <returns></returns>
        IEnumerator PlaySample()
        {
            // With samples on and not in Try mode, the letter voice plays and then the stroke
            // animation runs; otherwise only the voice plays. Both paths end by re-enabling the
            // buttons.
            if (bSampleEnable && PlayData.Instance.LPTMode != PlayData.LPT.Try)
            {
                yield return PlaySampleVoice();
                yield return CoSamplePlay();
            }
            else
            {
                yield return CoSamplePlayVoice();
            }
        }

        /// <summary>
        /// 次のアルファベットのお手本表示
        /// </summary>
        void NextAlphabetSample()
        {
            // Does nothing in Try mode or when samples are off, so the line width then keeps its
            // last value.
            if (bSampleEnable && PlayData.Instance.LPTMode != PlayData.LPT.Try)
            {
                if (!sampleWordMask.gameObject.activeSelf)
                {
                    sampleWordMask.gameObject.SetActive(true);
                }

                QuestionData questionData = listQuestionData[nQuestionNo];
                char alphabet = questionData.strWords[nPlayNo];
                Texture2D texture = (Texture2D)DataManager.Instance.GetWriteWordsSampleTexture(alphabet);
                sampleWordMask.texture = texture;

                Vector3 vecSampleWard = SampleWardTransform.localPosition;
                // The dictionary values are absolute x positions, not offsets: 'r' puts the mask
                // at x = -4 and 'b' at 0, while every other letter returns to the captured base x.
                if (mojiOtehonDic.ContainsKey(alphabet.ToString()))
                {
                    vecSampleWard.x = mojiOtehonDic[alphabet.ToString()];
                }
                else
                {
                    vecSampleWard.x = mojiOtehonBaseX;
                }
                SampleWardTransform.localPosition = vecSampleWard;

                //  文字のおてほん表示が異なるので、線の太さ変更
                if (alphabet == 'i' || alphabet == 'j')
                {
                    //  文字の太さを0.5に上げる
                    drawLine.LineWidth = 0.5f;
                }
                else
                {
                    //  文字の太さはデフォルトのまま
                    drawLine.LineWidth = orizinalLineWidth;
                }
            }
        }

        /// <summary>
        /// ぜんぶ書けました！アニメーション
        /// </summary>
        /// <returns></returns>
        IEnumerator CoGoodWork()
        {
            // The end animation is created under this object and moved to the last sibling so it
            // draws over the game. Input stays locked while the coroutine polls IsPlaying each
            // frame.
            GameObject goodWork = ResourceAccessor.GetPrefab("root_quest_end_anim_layout_root", transform);

            goodWork.transform.SetAsLastSibling();

            SetButtonEnable(false);
            SetWriteEnable(false);

            while (goodWork.GetComponent<Project.Quest.QuestEndAnimation>().IsPlaying())
            {
                yield return null;
            }

            // The cached prefab entry is cleared before the instance is destroyed and the results
            // are sent.
            ResourceAccessor.Clear("root_quest_end_anim_layout_root");
            GameObject.Destroy(goodWork.gameObject);

            // 成績送信
            base.StartCoroutine(CoSendEndGame());
        }

        /// <summary>
        /// 成績送信
        /// </summary>
        /// <returns></returns>
        IEnumerator CoSendEndGame()
        {
            yield return new WaitForSeconds( 1.0f );

            WebApiManager.WriteGameEndApiRequest request = new WriteGameEndApiRequest();
            // Total letters over all words; "cat" and "dog" give 6.
            int allcount = listQuestionData.Select(x => x.strWords.Length).Sum();

            request.nQuestion = listQuestionData.Count;
            // Counts words with no skipped letter; with two words and a skip in one of them,
            // nAnswer is 1.
            request.nAnswer = listQuestionData.Count - skipQuestion.Count;

            PlayData.Instance.StudyEnd = new Project.Common.StudyEnd()
            {
                lpt = (int)PlayData.Instance.LPTMode,
                middleItemName = PlayData.Instance.PlayGameInfo.smallItem.smallItemName,
                correctNum = request.nAnswer,
                questionsNum = request.nQuestion,
                judgement = (allcount == skipCount) ? 0 : 1
            };
            // judgement is 0 only when every letter was skipped, and also when there are no
            // letters at all, so the division below never sees allcount of zero.
            if (PlayData.Instance.StudyEnd.judgement != 0)
            {
                // Ver.1205 評価値を正解値から自信に変更 同時に計算式修正
                int per = ((allcount - skipCount) * 100 / allcount);
                if( per == 100 )
                {
                    PlayData.Instance.StudyEnd.talkEval = 1;    // かなり自信があり流ちょう
                }
                else if( 20 < per && per < 100 )
                {
                    PlayData.Instance.StudyEnd.talkEval = 2;    // まわりの人にきけば分かる
                }
                else
                {
                    PlayData.Instance.StudyEnd.talkEval = 3;    // 説明されてもわかりづらい
                }
            }
            else
            {
                PlayData.Instance.StudyEnd.talkEval = 4;    // ぜんぜんおぼえていない
            }

            request.nEvaluation = PlayData.Instance.StudyEnd.talkEval;
            // Each skipped word is sent as [word index, word].
            if (skipQuestion.Count > 0)
            {
                foreach (KeyValuePair<int, string> kvp in skipQuestion)
                {
                    var array = new object[] { kvp.Key, kvp.Value };
                    request.listNotAnswer.Add(array);
                }
            }
            // 1 only when no word had a skipped letter.
            request.nJudgement = (request.listNotAnswer.Count == 0) ? 1 : 0;

            // Each word with recorded letters is sent as [word index, word, list of [letter,
            // base64 PNG, eval]].
            foreach (KeyValuePair<int, List<SendWriteData>> kvp in base64SendPngData)
            {
                QuestionData qestion = listQuestionData[kvp.Key];
                List<object[]> list = new List<object[]>();
                foreach (var _qestion in kvp.Value)
                {
                    var array = new object[] { _qestion.strId, _qestion.convPngData, _qestion.nEval };
                    list.Add(array);
                }
                var sendData = new object[] { kvp.Key, qestion.strWords, list };
                request.listSendData.Add(sendData);
            }

            // Request
            yield return WebApiManager.Instance.LetsWriteGameEnd(PlayData.Instance.isAffiliationID, PlayData.Instance.isTeachingMaterialsID, request
                ,
                (LetsWriteGameEndResponse res, ApiConnection apiRet) =>
                {

                }
                ,
                (Error error) =>
                {

                }
            );

            SceneChanger.LoadScene(SceneChanger.Scene.ResultORG, SceneChanger.TransType.Loading);
        }

        /// <summary>
        /// Converts a screen point to paintImage's local space, using a null camera as for a
        /// screen-space overlay canvas. Adding half the size moves the origin from the rect's
        /// center to its lower-left corner: on an 800x400 rect, a touch at the center becomes (400,
        /// 200).
        /// </summary>
        Vector2 getTouchPos(Vector2 screenPos)
        {
            Vector2 pos = new Vector2();
            RectTransformUtility.ScreenPointToLocalPointInRectangle(paintImage.rectTransform, screenPos, null, out pos);
            pos += paintImage.rectTransform.sizeDelta / 2;
            return pos;
        }

        /// <summary>
        /// Used after a stroke ends; it turns on clear, judge and skip together, and
        /// OnReleasePaintImage then re-checks the judge button against the threshold.
        /// </summary>
        void SetUnderButtons(bool isActive)
        {
            drawClearBtn.GetComponentInChildren<LayoutUGUIButton>().SetValid(isActive);
            judgeBtn.GetComponentInChildren<LayoutUGUIButton>().SetValid(isActive);
            skipBtn.GetComponentInChildren<LayoutUGUIButton>().SetValid(isActive);
        }

        /// <summary>
        /// Multi-touch presses are ignored. A single press stamps a filled circle of radius 16 in
        /// opaque red and starts a stroke from that point.
        /// </summary>
        public void OnMouseDownPaintImage(BaseEventData baseEventData)
        {
            if (Input.touchCount > 1)
                return;

            var pointerEventData = (PointerEventData)baseEventData;
            if (pointerEventData != null)
            {
                Vector2 pos = getTouchPos(pointerEventData.position);

                Imgproc.circle(paintMat, new Point(pos.x, pos.y), 16, new Scalar(255, 0, 0, 255), -1);

                // flip is false, so Mat rows map directly onto texture rows and the bottom-origin
                // touch coordinates line up with what is shown.
                Utils.matToTexture2D(paintMat, paintTexture, false);
                paintTexture.Apply();

                preDragPos = pos;
                isMojiDraw = true;
            }
        }

        public void OnDragPaintImage(BaseEventData baseEventData)
        {
            var pointerEventData = (PointerEventData)baseEventData;
            // A second finger ends the stroke; zero is used as the "no stroke" marker, so dragging
            // does nothing until the next press.
            if (UnityEngine.Input.touchCount > 1)
            {
                preDragPos = Vector2.zero;
                return;
            }

            if (preDragPos == Vector2.zero) return;


            if (pointerEventData != null)
            {
                Vector2 pos = getTouchPos(pointerEventData.position);

                // The gap to the previous point is filled by stamping radius-22 circles one pixel
                // apart, starting from the new point. A 5-pixel move stamps at distances 1 to 4;
                // the point itself (distance 0) is not stamped.
                Vector2 vec = (preDragPos - pos);

                int length = (int)vec.magnitude;
                Vector2 normalize = vec.normalized;
                for (int i = 1; i < length; i++)
                {
                    Vector2 p = pos + normalize * i;
                    Imgproc.circle(paintMat, new Point(p.x, p.y), 22, new Scalar(255, 0, 0, 255), -1);
                }

                preDragPos = pos;

                Utils.matToTexture2D(paintMat, paintTexture, false);
                paintTexture.Apply();
                isMojiDraw = true;
            }
        }

        /// <summary>
        /// Raw bytes of paintTexture copied on the main thread in JudgeTask. MakeCheckMat reads
        /// this copy on the worker thread and again in SetWriteWordData, so both use the latest
        /// snapshot.
        /// </summary>
        byte[] _texture2DData;
        int _textureX;
        int _textureY;

        /// <summary>
        /// Pins the byte array so the native copy reads a fixed address, and frees the pin right
        /// after. Raw texture data starts at the bottom row, so the flip around the x axis brings
        /// the drawing into the same row order as questionMat.
        /// </summary>
        void Texture2DToMat(Mat retMat)
        {
            GCHandle patternHandle = GCHandle.Alloc(_texture2DData, System.Runtime.InteropServices.GCHandleType.Pinned);

            Utils.copyToMat(patternHandle.AddrOfPinnedObject(), retMat);

            patternHandle.Free();

            Core.flip(retMat, retMat, 0);
        }

        /// <summary>
        /// Builds the drawing to compare: a quarter-size copy of the snapshot with transparent
        /// pixels turned black, then grayscale, an 11x11 blur and a threshold of 10. A cleared
        /// pixel (255,255,255,0) becomes black, and a red stroke pixel (gray about 76) becomes 255;
        /// the blur spreads strokes so nearby faint pixels also reach 255.
        /// </summary>
        Mat MakeCheckMat()
        {
            Mat drawMat = new Mat(_textureY, _textureX, CvType.CV_8UC4);
            Texture2DToMat(drawMat);

            Imgproc.resize(drawMat, drawMat, new Size(_textureX / (float)m_ShrinkRate, _textureY / (float)m_ShrinkRate));

            drawMat = ConvertAlphaZeroToBlack(drawMat);
            Imgproc.cvtColor(drawMat, drawMat, Imgproc.COLOR_RGB2GRAY);
            Imgproc.GaussianBlur(drawMat, drawMat, new Size(11, 11), 0);
            Imgproc.threshold(drawMat, drawMat, 10, 255, Imgproc.THRESH_BINARY);

            return drawMat;
        }

        /// <summary>
        /// The snapshot is taken on the main thread, then matching runs on the thread pool. Because
        /// the drawing and questionMat are both a quarter of the same texture size, matchTemplate
        /// yields a single value, and maxVal is that normalized correlation, between -1 and 1. The
        /// result is posted back through the captured main-thread context.
        /// </summary>
        void JudgeTask()
        {
            var mainSyncContext = SynchronizationContext.Current;

            // textureの転送処理
            _texture2DData = paintTexture.GetRawTextureData();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                // スレッドIDの取得
                nOtherThreadId = Thread.CurrentThread.ManagedThreadId;

                Mat drawMat = MakeCheckMat();

                Mat result = new Mat();
                Imgproc.matchTemplate(drawMat, questionMat, result, Imgproc.TM_CCOEFF_NORMED);
                Core.MinMaxLocResult resultData = Core.minMaxLoc(result);

                // メインスレッドへ処理を依頼する
                mainSyncContext.Post(__ =>
                {
                    nOtherThreadId = -1;
                    // If a stroke ended during this match, the score is dropped and a new match
                    // starts on a fresh snapshot; otherwise the score is stored and the judge
                    // button is re-checked.
                    if (bNextJudge)
                    {
                        JudgeTask();
                        bNextJudge = false;
                    }
                    else
                    {
                        SetEvalValue((float)(resultData.maxVal));
                        SetJudgeButtonEnable(true);
                    }
                }, null);
            });
        }

        /// <summary>
        /// Does nothing if nothing was drawn. SetUnderButtons switches the judge button on
        /// unconditionally, and the call after it re-applies the threshold using the current
        /// nEvalValue.
        /// </summary>
        void OnReleasePaintImage(BaseEventData baseEventData)
        {
            if (isMojiDraw )
            {
                if (nOtherThreadId == -1)
                {
                    JudgeTask();
                }
                else
                {
                    bNextJudge = true;
                }

                SetUnderButtons(true);
                SetJudgeButtonEnable(true);
            }
        }
        void OnClickDrawClearBtn()
        {
            DrawClear();
        }

        /// <summary>
        /// Fills the whole Mat with transparent white, which the matching steps later turn black.
        /// It also resets the score, the judge button, the drawn flag and the clear button.
        /// </summary>
        void DrawClear()
        {
            //	キャンバスを初期化
            Imgproc.rectangle(paintMat, new Point(0, 0), new Point(paintMat.width(), paintMat.height()), new Scalar(255, 255, 255, 0), -1);

            //	画像を表示
            Utils.matToTexture2D(paintMat, paintTexture, true);
            paintTexture.Apply();

            SetEvalValue(0.0f);
            SetJudgeButtonEnable(false);
            isMojiDraw = false;

            drawClearBtn.GetComponentInChildren<LayoutUGUIButton>().SetValid(false);
        }

        /// <summary>
        /// 自己評価記録
        /// </summary>
        void SetWriteWordData(bool isSkip = false)
        {
            if (!base64SendPngData.ContainsKey(nQuestionNo))
            {
                base64SendPngData.Add(nQuestionNo, new List<SendWriteData>());
            }

            if (!isSkip)
            {
                Mat drawMat = MakeCheckMat();
                Mat resize = new Mat();
                Imgproc.resize(drawMat, resize, new Size(50, 50));
                Core.bitwise_not(resize, resize);

                Texture2D texture2 = new Texture2D(resize.width(), resize.height(), TextureFormat.R8, false);
                Utils.matToTexture2D(resize, texture2, true);

                SendWriteData sendData = new SendWriteData();
                sendData.strId = listQuestionData[nQuestionNo].strWords[nPlayNo].ToString();
                sendData.convPngData = System.Convert.ToBase64String(texture2.EncodeToPNG());
                sendData.nEval = 1;

                base64SendPngData[nQuestionNo].Add(sendData);
            }
            else
            {
                SendWriteData sendData = new SendWriteData();
                sendData.strId = listQuestionData[nQuestionNo].strWords[nPlayNo].ToString();
                sendData.nEval = 0;

                base64SendPngData[nQuestionNo].Add(sendData);
            }

        }

        /// <summary>
        /// 判定まわり
        /// </summary>
        /// <returns></returns>
        IEnumerator CoCompleteWrite()
        {
            // Buttons and drawing input are locked before the evaluation plays, so the same letter
            // cannot be judged twice.
            SetButtonEnable(false);
            paintImage.raycastTarget = false;

            yield return CoEvaluation(nEvalValue);

            // 自己評価記録
            SetWriteWordData(false);

            base.StartCoroutine(CoNextQuestion());
        }

        void OnClickJudgeBtn()
        {
            base.StartCoroutine(CoCompleteWrite());
        }

        /// <summary>
        /// A word is added to skipQuestion only once, however many of its letters are skipped,
        /// while skipCount grows for every skipped letter.
        /// </summary>
        void AddSkipData()
        {
            if (!skipQuestion.ContainsKey(nQuestionNo))
            {
                QuestionData questionData = listQuestionData[nQuestionNo];
                skipQuestion.Add(nQuestionNo, questionData.strWords);
            }
            skipCount++;
        }

        /// <summary>
        /// Input is locked first, the skip is recorded for the current letter, and only then does
        /// CoNextQuestion reveal the sample and advance.
        /// </summary>
        void OnClickSkipBtn()
        {
            paintImage.raycastTarget = false;

            SetButtonEnable(false);
            SetWriteEnable(false);

            AddSkipData();

            SetWriteWordData(true);

            base.StartCoroutine(CoNextQuestion(true));
        }

        /// <summary>
        /// Loads the word clip from the voice file name; when it exists, it becomes the AudioSource
        /// clip at the voice volume, and PlayVoice receives an action that plays it with
        /// PlayOneShot. Otherwise that action is null.
        /// </summary>
        IEnumerator PlayVoiceWord()
        {
            QuestionData questionData = listQuestionData[nQuestionNo];
            AudioSource audioSource = GetComponent<AudioSource>();

            AudioClip wordsClip = DataManager.Instance.GetWriteWordsVoice(PlayData.Instance.PlayGameId, questionData.strVoiceFileName);
            if (wordsClip != null)
            {
                audioSource.clip = wordsClip;
                audioSource.volume = PlayData.Instance.VolumeVoice;
            }

            yield return VoiceManager.PlayVoice(
                PlayData.Instance.GetSampleVoiceActor(),
                listQuestionData[nQuestionNo].strVoiceText,
                audioSource,
                null,
                wordsClip != null ? new System.Action( () =>  { audioSource.PlayOneShot(wordsClip); } ) : null );
        }

        /// <summary>
        /// Polls every frame until this object's AudioSource stops playing.
        /// </summary>
        IEnumerator WaitAudioSourcePlayEnd()
        {
            AudioSource audioSource = GetComponent<AudioSource>();
            while (audioSource.isPlaying)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Locks input while the word voice plays and waits for the AudioSource to fall silent.
        /// </summary>
        IEnumerator  CoPlayVoiceWords(bool isbuttonActive = true)    //  isbuttonActiveはボタンを押せるか押せないか
        {
            SetButtonEnable(false);
            SetWriteEnable(false);
            yield return PlayVoiceWord();
            yield return WaitAudioSourcePlayEnd();
            if (isbuttonActive == true)
            {
                SetButtonEnable(true, isMojiDraw);
                SetWriteEnable(true);
            }
        }

        void OnClickPlayVoiceWordsBtn()
        {
            base.StartCoroutine(CoPlayVoiceWords());
        }

        /// <summary>
        /// Same pattern as PlayVoiceWord, but for the current letter, using the clip chosen by
        /// voiceType and the letter itself as the voice text.
        /// </summary>
        IEnumerator PlaySampleVoice()
        {
            QuestionData questionData = listQuestionData[nQuestionNo];
            AudioSource audioSource = GetComponent<AudioSource>();

            AudioClip sampleClip = DataManager.Instance.GetWriteWordsSampleVoice(questionData.strWords[nPlayNo], voiceType);
            if (sampleClip != null)
            {
                audioSource.clip = sampleClip;
                audioSource.volume = PlayData.Instance.VolumeVoice;
            }

            yield return VoiceManager.PlayVoice(
                PlayData.Instance.GetSampleVoiceActor(),
                questionData.strWords[ nPlayNo ].ToString(),
                audioSource,
                null,
                sampleClip != null ? new System.Action(() => { audioSource.PlayOneShot( sampleClip ); }) : null );
        }

        /// <summary>
        /// Locks input, plays the letter voice, waits for the audio to end, then unlocks; the clear
        /// button is unlocked only if something is drawn.
        /// </summary>
        IEnumerator CoSamplePlayVoice()
        {
            SetButtonEnable(false);
            SetWriteEnable(false);

            AudioSource audioSource = GetComponent<AudioSource>();

            yield return PlaySampleVoice();
            yield return WaitAudioSourcePlayEnd();

            SetButtonEnable(true, isMojiDraw);
            SetWriteEnable(true);
        }
        void OnClickSamplePlayVoiceBtn()
        {
            base.StartCoroutine(CoSamplePlayVoice());
        }

        /// <summary>
        /// Locks input while the sample stroke animation for the letter runs in drawLine, then
        /// unlocks.
        /// </summary>
        IEnumerator CoSamplePlay()
        {
            SetButtonEnable(false);
            SetWriteEnable(false);

            char alphabet = listQuestionData[nQuestionNo].strWords[nPlayNo];

            if (debugWord != "")
            {
                alphabet = char.Parse(debugWord);
                Texture2D texture = (Texture2D)DataManager.Instance.GetWriteWordsSampleTexture(alphabet);
                sampleWordMask.texture = texture;
            }

            
            yield return drawLine.OnClickButton(alphabet);

            SetButtonEnable(true, isMojiDraw);
            SetWriteEnable(true);
        }

        void OnClickSamplePlayBtn()
        {
            base.StartCoroutine(CoSamplePlay());
        }

        /// <summary>
        /// The cast truncates toward zero: 0.699 becomes 69, and a negative correlation of -0.2
        /// becomes -20.
        /// </summary>
        void SetEvalValue(float fEvalValue)
        {
            nEvalValue = (int)(fEvalValue * 100);
        }

        /// <summary>
        /// Walks the interleaved bytes, with flag counting the channel position. At the last
        /// channel of a four-channel pixel, a zero alpha turns the pixel into opaque black, so
        /// (255,255,255,0) becomes (0,0,0,255). The Mat is changed in place and returned.
        /// </summary>
        Mat ConvertAlphaZeroToBlack(Mat mat)
        {
            byte[] pixels = new byte[(int)(mat.total() * mat.channels())];
            mat.get(0, 0, pixels);

            int flag = 0;
            for (int i = 0; i < pixels.Length; i++)
            {
                if (mat.channels() - 1 == flag)
                {
                    if (pixels[i] == 0)
                    {
                        pixels[i - 1] = 0;
                        pixels[i - 2] = 0;
                        pixels[i - 3] = 0;
                        pixels[i] = 255;
                    }
                    flag = 0;
                }
                else
                {
                    flag++;
                }
            }
            mat.put(0, 0, pixels);

            return mat;
        }

        /// <summary>
        /// Waits for CmnEvaluation's coroutine when one was found, then always waits another 1.7
        /// seconds.
        /// </summary>
        IEnumerator CoEvaluation(int score)
        {
            Debug.Log("CoEvaluation1 " + score);
            if (mCmnEval)
            {
                yield return mCmnEval.EvaluationValid(score);
            }
            yield return new WaitForSeconds(1.7f);
            Debug.Log("CoEvaluation12 " + score);

        }

        /// <summary>
        /// Runs when Unity creates the component, before Start; it sets up the collections the
        /// coroutines fill and repeats the field initial values.
        /// </summary>
        public WriteWordButtonController() : base()
        {
            skipQuestion = new Dictionary<int, string>();
            base64SendPngData = new Dictionary<int, List<SendWriteData>>();
            nOtherThreadId = -1;
            listQuestionData = new List<QuestionData>();
            listSampleWordsAlphabet = new List<Image>();
            listSampleWordsSprite = new List<Image>();


            mojiOtehonDic = new Dictionary<string, int>()
            {
                { "b" ,0},
                { "p" ,0},
                { "k" ,0},
                { "r" ,-4}
            };


            // 判定値
            judgeValue = 70;
            m_ShrinkRate = 4;

            correctionValueDic = new Dictionary<char, int>();
        }

        /// <summary>
        /// For example, nEvalValue 72 against nJudgeValue 70 passes, while 69 does not.
        /// </summary>
        bool IsJudgeWriteWordEvalValue()
        {
            return nEvalValue >= nJudgeValue;
        }

        /// <summary>
        /// Sample buttons are touched only when samples are enabled, and in Try mode the sample
        /// play button is forced off. The judge button goes through the threshold check.
        /// </summary>
        void SetButtonEnable(bool bSet, bool isDrawClearBtnChange=true)
        {
            if (isDrawClearBtnChange)drawClearBtn.GetComponent<LayoutUGUIButton>().SetValid(bSet);
            skipBtn.GetComponent<LayoutUGUIButton>().SetValid(bSet);

            if (bSampleEnable)
            {
                samplePlayBtn.GetComponent<LayoutUGUIButton>().SetValid(bSet);
                m_PlayVoiceAlphabetBtn.GetComponent<LayoutUGUIButton>().SetValid(bSet);

                if (PlayData.Instance.LPTMode == PlayData.LPT.Try)
                {
                    samplePlayBtn.GetComponent<LayoutUGUIButton>().SetValid(false);
                }
            }

            m_PlayVoiceWordBtn.GetComponent<LayoutUGUIButton>().SetValid(bSet);

            m_menuButton.GetComponent<LayoutUGUIToggle>().SetValid(bSet);

            SetJudgeButtonEnable(bSet);
        }

        /// <summary>
        /// Disabling always works, but enabling only takes effect when the current score meets
        /// nJudgeValue.
        /// </summary>
        void SetJudgeButtonEnable(bool bSet)
        {
            judgeBtn.GetComponent<LayoutUGUIButton>().SetValid((IsJudgeWriteWordEvalValue() ? bSet : false));
        }

        void SetWriteEnable(bool rSet)
        {
            paintImage.raycastTarget = rSet;
        }

        [SerializeField] UguiInfoComponent m_sideMenu;
        [SerializeField] UguiInfoComponent m_menuButton;
        [SerializeField] UguiInfoComponent m_retireButton;
        [SerializeField] UguiInfoComponent m_helpButton;

        [SerializeField] public GameObject m_CenterArea;
        [SerializeField]GameObject adviceArea;

        /// <summary>
        /// Set while MenuButton runs, for 0.2 seconds, to ignore repeated clicks.
        /// </summary>
        bool m_isClick = false;
        bool isMenuOpen;
        GameObject m_blackFilter;

        /// <summary>
        /// StartCoroutine runs MenuButton up to its first yield before isMenuOpen is flipped, so
        /// MenuButton sees the state before the click: closed means open it, open means close it.
        /// During the debounce the toggle is set back instead.
        /// </summary>
        public void MenuButton_OnClick()
        {
            if (!m_isClick)
            {
                base.StartCoroutine(MenuButton());
                isMenuOpen = !isMenuOpen;
                m_menuButton.GetComponent<Toggle>().isOn = isMenuOpen;
            }
            else
            {
                m_menuButton.GetComponent<Toggle>().isOn = !isMenuOpen;
            }
        }

        IEnumerator MenuButton()
        {
            // The filter is created only when opening; its click calls CloseMenu.
            m_isClick = true;
            if (!isMenuOpen)
            {
                CreateFilter(() => CloseMenu());

                ((AbsoluteLayout)m_sideMenu.View).StartAllAnimGoStop("st_wait", "st_stop_k01");
            }
            else
            {
                CloseMenuCommon();
            }
            yield return new WaitForSeconds(0.2f);
            m_isClick = false;
        }

        /// <summary>
        /// Creates one full-screen, 25% black image with a Button at the side menu's sibling index,
        /// which places it just behind the menu. Nothing is created if a filter already exists.
        /// </summary>
        void CreateFilter(UnityEngine.Events.UnityAction action)
        {
            if (m_blackFilter == null)
            {
                m_blackFilter = new GameObject();
                m_blackFilter.name = "blackFilter";
                m_blackFilter.transform.SetParent(m_sideMenu.transform.parent, false);
                m_blackFilter.transform.SetSiblingIndex(m_sideMenu.transform.GetSiblingIndex());

                Image image = m_blackFilter.AddComponent<Image>();
                image.color = new Color(0, 0, 0, 0.25f);

                RectTransform rect = m_blackFilter.GetComponent<RectTransform>();
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.offsetMin = Vector2.zero;
                rect.offsetMax = Vector2.zero;

                Button button = m_blackFilter.AddComponent<Button>();
                button.onClick.AddListener(() => action());
            }
        }

        /// <summary>
        /// Closing from the filter also flips isMenuOpen, so the next menu-button click opens the
        /// menu again.
        /// </summary>
        void CloseMenu()
        {
            m_menuButton.GetComponent<Toggle>().isOn = true;
            isMenuOpen = !isMenuOpen;
            CloseMenuCommon();
        }

        void CloseMenuCommon()
        {
            ((AbsoluteLayout)m_sideMenu.View).StartAllAnimGoStop("go_out_k01", "st_out_k01");
            RemoveFilter();
        }

        void RemoveFilter()
        {
            if (m_blackFilter != null)
            {
                GameObject.Destroy(m_blackFilter.gameObject);
                m_blackFilter = null;
            }
        }

        /// <summary>
        /// もどるボタン処理
        /// </summary>
        public void RetireButton_OnClick()
        {
            // Ignored while any popup is open, so only one confirmation popup can appear.
            if (!PopupManager.IsExistPopUp())
            {
                RetireProccess();
            }
        }

        /// <summary>
        /// リタイアボタン選択時の処理
        /// </summary>
        public void RetireProccess()
        {
            // OK starts Quit and Cancel releases the popup.
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            string info = "リタイアしますか？";

            // ポップアップが存在しなければ、メニュー選択結果画面に遷移
            PopupManager.GetPopupSmall().GetComponent<PopupS_Controller>()
               .OkCancelPopup(PopupS_Controller.TitleType.Empty,
                              PopupS_Controller.InfoLevel.Normal,
                              info,
                              () => StartCoroutine(Quit()),
                              PopupManager.ReleasePopup);
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        /// <returns></returns>
        IEnumerator Quit()
        {
            // Waits one frame, sets the page flags for the home screen, then loads Home.
            yield return null;

            PlayData.Instance.isPageTop = PlayData.Category.Non;
            PlayData.Instance.isPageTopORG = true;
            SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
        }

        // 正解表示の拡大縮小とフェード
        private IEnumerator CoScaleFadeAnswer(
            bool isBigger,
            float initScale = 1f, float finishScale = 1f,
            float scaleSpd = 0.06f,
            float initAlpha = 0f, float finishAlpha = 0.9f, float alphaSpd = 0.06f)
        {

            // Each frame applies the current values and then steps both; alpha only moves while
            // scale has not reached its target. For 0.8 to 1 at 0.06, scale runs 0.86, 0.92, 0.98,
            // 1.0, and alpha with a step of 0.3 runs 0.3, 0.6, 0.9, 1.0.
            float scale = initScale;
            float alpha = initAlpha;


            // Caps the animation at 100 frames even if the target scale is never reached.
            int loopMax = 100;
            for (int count = 0; count < loopMax; count++)
            {
                AnswerObjectCanvasGroup.gameObject.transform.localScale = Vector3.one * scale;
                AnswerObjectCanvasGroup.alpha = alpha;

                if (isBigger)
                {
                    if (scale < finishScale)
                    {
                        scale = scale + scaleSpd;
                        if (scale > finishScale)
                        {
                            scale = finishScale;
                        }

                        alpha = alpha + alphaSpd;
                        if (alpha > finishAlpha)
                        {
                            alpha = finishAlpha;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    if (scale > finishScale)
                    {
                        scale = scale - scaleSpd;
                        if (scale < finishScale)
                        {
                            scale = finishScale;
                        }

                        alpha = alpha - alphaSpd;
                        if (alpha < finishAlpha)
                        {
                            alpha = finishAlpha;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                yield return null;
            }

        }
    }
}
