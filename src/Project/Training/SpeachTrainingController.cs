/*
 * Drives one speaking-practice question from setup to the result scene. StartSpeachTraining wires
 * the retire, record and model-voice buttons, shows the character and waits for a tap. It then
 * loads the quest's asset bundle and Julius dictionary and starts PlaySpeachTraining. That
 * coroutine reads the question from the quest's CSV text, builds the answer text for the learning
 * mode and runs one of three mode coroutines that start Julius and wait for a judgement or Next,
 * then records the result and phonemes and ends the session. SayItManager holds the shared flags
 * (isRecording, isSpeak, isSuccess, isNext, isPlayVoice) that button handlers and coroutines read
 * and set between frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ToolSystem;
using ToolSystem.Gfx;
using System.Linq;
using Project.Home;
using Project.StudyHome;
using Project.Common;

namespace Project.Training
{

    /// <summary>
    /// 組織版 発話練習ゲーム メインコントローラ
    /// ・練習者が問題を解いていく上での状態管理を行う
    /// </summary>
    public class SpeachTrainingController : MonoBehaviour
    {
        /// <summary>
        /// 発話練習管理クラス
        /// </summary>
        private SayItManager m_sayItManager;
        /// <summary>
        /// 詳細情報
        /// </summary>
        private QuestionDetails m_questionDetails;
        /// <summary>
        /// クエストID
        /// </summary>
        private int m_questId;
        // 発話API
        private SpkngTrApiData isSpkngTrApiData;
        /// <summary>
        /// Used only for the organization end request in EndSpeachTraining; other sessions report
        /// through isSpkngTrApiData.
        /// </summary>
        private LessonApiData isLessonApiData;
        // コメント
        private List<PhonemeInfo> m_phonemeInfoList = new List<PhonemeInfo>();
        // 解答テキスト（組織）
        protected string isOrgAnswerText = "";
        /// <summary>
        /// クエストのリタイア用
        /// </summary>
        private RetireRequest m_retire = new RetireRequest();
        /// <summary>
        /// 発話練習のメインコントローラ
        /// </summary>
        /// <returns></returns>
        public IEnumerator StartSpeachTraining()
        {
            //各クラス取得
            m_sayItManager = GetComponent<SayItManager>();
            // Both API components are added on each call, so they exist before any button handler
            // can reach Quit or EndSpeachTraining.
            isSpkngTrApiData = gameObject.AddComponent<SpkngTrApiData>();
            isLessonApiData = gameObject.AddComponent<LessonApiData>();

            //モード設定
            PlayData.Instance.SelectedSayItMode = PlayData.SayItMode.Check;

            //リタイアボタン 
            m_sayItManager.GetRetireButton().GetComponent<LayoutUGUIButton>().onClick.RemoveAllListeners();
            // Existing listeners are removed first, so repeated setup does not stack several
            // handlers on the same button.
            m_sayItManager.GetRetireButton().GetComponent<LayoutUGUIButton>().onClick.AddListener(delegate { RetireButton_OnClick(); });
            //録音ボタン
            m_sayItManager.GetRecordingButton().GetComponent<LayoutUGUIButton>().onClick.RemoveAllListeners();
            m_sayItManager.GetRecordingButton().GetComponent<LayoutUGUIButton>().onClick.AddListener(delegate { RecordingButton_OnClick(); });
            //モデル音声再生ボタン
            m_sayItManager.GetModelPlayButton().GetComponent<LayoutUGUIButton>().onClick.RemoveAllListeners();
            m_sayItManager.GetModelPlayButton().GetComponent<LayoutUGUIButton>().onClick.AddListener(delegate { ModelPlayButton_OnClick(); });

            //発話回数を初期化
            PlayData.Instance.SpeechCount = 0;

            // Idを取得
            m_questId = Common.PlayData.Instance.PlayGameId;

            // 中断Dataの基本情報
            m_retire.id = m_questId;
            // The retire request carries the quest id plus the learning mode and training type as
            // integers; retirePart is filled in later by PlaySpeachTraining.
            m_retire.lpt = (int)PlayData.Instance.LPTMode;
            m_retire.rsc = (int)PlayData.Instance.SelectedSpeachTrainingType;

            // 背景の設定
            m_sayItManager.SetBackGround();

            // 各種オブジェクトの表示
            m_sayItManager.EnterAnimationForSpeachTraining();

            // Organization players get the EmmyTeacher model and others get Emmy. Both are
            // parented to this object at sibling index 2, 150 units below center, and handed to
            // the voice recognition manager.
            if (Common.PlayData.Instance.isOrganization)
            {
                //キャラクターの画像表示追加
                // 立ち絵を指定(足アリ仕様)
                GameObject charObj = ModelManager.LoadAndCreateTexture("EmmyTeacher", "", false);
                charObj.transform.SetParent(this.transform, false);
                charObj.transform.SetSiblingIndex(2);
                charObj.transform.localPosition = new Vector3(0, -150, 0);

                //アニメテクスチャ の前に表示
                m_sayItManager.m_voiceRecognitionManager.m_charImageObjects = null;
                m_sayItManager.m_voiceRecognitionManager.m_charImageObjects = charObj;
            }
            else
            {
                //キャラクターの画像表示追加
                // 立ち絵を指定(足アリ仕様)
                GameObject charObj = ModelManager.LoadAndCreateTexture("Emmy", "", false);
                charObj.transform.SetParent(this.transform, false);
                charObj.transform.SetSiblingIndex(2);
                charObj.transform.localPosition = new Vector3(0, -150, 0);

                //アニメテクスチャ の前に表示
                m_sayItManager.m_voiceRecognitionManager.m_charImageObjects = null;
                m_sayItManager.m_voiceRecognitionManager.m_charImageObjects = charObj;
            }

            //マイクボタンを初期化
            m_sayItManager.m_voiceRecognitionManager.MicOnOffButton_Init();

            // タッチしてはじめます表示
            yield return m_sayItManager.ShowTouchToStart();

            // 資材取得
            DataManager.Instance.LoadSpeachTrainingAssetBundle(m_questId);

            //Julius辞書をロード
            if (LoadJuliusDictionary() == false)
            {
                // The error entry is recorded in the game result before the popup opens. The
                // popup's close callback, FatalError, releases textures and returns Home, and
                // PlaySpeachTraining is never started in this case.
                int[] errorData = { 0, 1 };
                PlayData.Instance.GameResult.errorList.Add(errorData);
                PopupManager.ShowErrorPopup("Julius辞書の読込に失敗しました。", FatalError);
            }
            else
            {
                // PlaySpeachTraining runs as its own coroutine, so this method finishes without
                // waiting for the question to end.
                StartCoroutine(PlaySpeachTraining());
            }
        }
        /// <summary>
        /// Julius辞書をロード
        /// </summary>
        /// <returns></returns>
        public bool LoadJuliusDictionary()
        {
            // Succeeds when at least one dictionary is loaded after reinitializing. Only the
            // current quest's file is registered, and only if it exists. Every loaded dictionary
            // is then disabled, so the per-question EnabeleDictAndStartJulius call can turn on the
            // one it needs.
            bool judge = true;
            //辞書リストを初期化
            JuliusManager.Instance.Initialize();
            //辞書ファイルを読み込み
            if (JuliusManager.Instance.ExistsDictionaryFile(m_questId))
            {
                JuliusManager.Instance.SetDictionary(m_questId);
                Debug.Log(m_questId.ToString() + " を辞書登録");
            }
            //1件以上読み込みチェック
            if (JuliusManager.Instance.GetLoadDictionarys.Count <= 0)
            {
                Debug.Log("辞書が1件もロードできなかった");
                judge = false;
            }
            else
            {
                //辞書のみ使用可能に
                for (int i = 0; i < JuliusManager.Instance.GetLoadDictionarys.Count; i++)
                {
                    JuliusManager.Instance.DisableDictionary(JuliusManager.Instance.GetLoadDictionarys[i]);
                }
            }

            return judge;
        }
        /// <summary>
        /// 発話練習ゲーム
        /// </summary>
        /// <returns></returns>
        public IEnumerator PlaySpeachTraining()
        {
            // 音素情報リストの初期化
            m_phonemeInfoList = new List<PhonemeInfo>();
            //本文パートに設定
            m_retire.retirePart = 1;
            //詳細情報
            m_questionDetails = GetQuestionDetails();
            // After the error popup closes, the session is ended and the player returns home.
            if (m_questionDetails == null) //詳細情報を取得できないとき
            {
                //エラーポップアップを表示して、閉じるボタンを押したら解放するように設定
                PopupManager.ShowErrorPopup("出題内容が取得できませんでした。", delegate { PopupManager.ReleasePopup(); });
                // Waits frame by frame until the popup's close button releases it, then tears down
                // and returns Home.
                while (PopupManager.IsExistErrorPopUp())
                    yield return null;
                yield return EndErrorSpeachTraining();
                yield break;
            }
            //　ジュリアン辞書のCountを設定
            m_sayItManager.SetJuliusDictIndex(1);

            //先生の台詞を設定
            m_sayItManager.SetCharSentence("Emmy", "Let's practice speaking!", "発話の練習をしましょう！");
            // The model name matches the one created in StartSpeachTraining for the same
            // organization flag.
            if (PlayData.Instance.isOrganization)
            {
                ModelManager.ChangeAnimation("EmmyTeacher", "F01W01");
            }
            else
            {
                ModelManager.ChangeAnimation("Emmy", "F01W01");
            }
            // 解答を生成
            string answerText = GetAnswer();
            //モード別のプロセスを実行して、終わったらboolに知らせる
            switch (PlayData.Instance.SelectedSpeachTrainingType)
            {
                // Each mode gets question number 1, which it passes on to
                // EnabeleDictAndStartJulius. All three return once a judgement arrives or Next is
                // pressed. A training type not listed here runs no mode and goes straight to
                // waiting for Next.
                case PlayData.SpeachTrainingType.Repeat: //声を真似て言ってみようクエスト
                    yield return RepeatModeProccess(1, answerText);
                    break;
                case PlayData.SpeachTrainingType.Shadowing: //先生の声を真似て言ってみようクエスト
                    yield return ShadowingModeProccess(1, answerText);
                    break;
                case PlayData.SpeachTrainingType.Check: //聞き分け発音チェッククエスト
                    yield return CheckModeProccess(1, answerText);
                    break;
            }
            //次問ボタンのキーを押すまで停止
            yield return m_sayItManager.WaitingForInput();
            //解答リストに登録
            PlayData.Instance.GameResult.answerList.Add(new int[] { m_sayItManager.isSuccess ? 1 : 0 });

            //次の音読へ進む
            yield return m_sayItManager.CheckRepaetNext();

            // Phonemes gathered by SpeachTraininigJuliusJudge are copied into PlayData only when
            // SayItManager asks for them; the list holds at most two entries.
            if (m_sayItManager.isPhonemeSend)
            {
                if (m_phonemeInfoList.Count > 0)
                {
                    foreach (var item in m_phonemeInfoList)
                    {
                        if (string.IsNullOrEmpty(item.phoneme) == true)
                        {
                            yield return null;
                        }

                        // 音素を保存
                        PlayData.Instance.AddPhonemeInfo(item);

                        Debug.Log("音素を追加 part:" + item.part.ToString() + " 正解:" + item.isCorrect + " 内容:" + item.phoneme);
                    }
                }
            }

            //ゲーム画面を非表示
            m_sayItManager.SetCharSentence("", "", "");

            // Julius辞書を閉じる
            JuliusManager.Instance.DisableDictionary(JuliusManager.Instance.GetLoadDictionarys[m_sayItManager.GetJuliusDictIndex()]);
            //ブール初期化
            m_sayItManager.isNext = false;
            // アセットバンドル破棄
            DataManager.Instance.UnLoadSpeachTrainingAssetBundle();
            //ゲームが終了したらリザルトへ
            yield return m_sayItManager.GotoResult();

            //学習終了処理
            yield return EndSpeachTraining();
        }

        /// <summary>
        /// 発話練習詳細問題情報の取得
        /// </summary>
        /// <returns></returns>
        public QuestionDetails GetQuestionDetails()
        {
            //Id
            Debug.Log("クエストId:" + m_questId.ToString() + " のcsvを取得");
            //問題情報
            QuestionDetails qData = null;
            // Reads the quest's text asset as CSV and returns the first row with exactly six
            // fields, or null when the asset is missing.
            List<QuestionDetails> questionDetailsDatas = new List<QuestionDetails>();

            TextAsset texts = DataManager.Instance.GetSpkngTrText(m_questId);
            if (texts != null)
            {
                List<List<string>> source = new List<List<string>>();
                {
                    var sr = new System.IO.StringReader(texts.text);
                    while (sr.Peek() > -1)
                    {
                        // 1行ずつ読み込む
                        var chars = sr.ReadLine().ToCharArray();
                        //1文字ずつ格納する配列
                        string sss = "";
                        //格納先のリスト
                        List<string> tmpList = new List<string>();

                        //クォーテーションの中のカンマを通さないフラグ
                        bool rotesFlg = false;
                        foreach (char b in chars)
                        {
                            //クォーテーションだったら
                            if (b == '\"')
                            {
                                rotesFlg = !rotesFlg;
                            }
                            //カンマだったら
                            else if (b == ',')
                            {
                                //クォーテーションの中だったら
                                if (rotesFlg)
                                {
                                    sss += b;
                                }
                                else
                                {
                                    tmpList.Add(sss);
                                    sss = "";
                                }
                            }
                            else
                            {
                                sss += b;
                            }
                        }
                        // The last field has no trailing comma, so it is added after the loop; an
                        // empty line becomes one empty field.
                        tmpList.Add(sss);
                        source.Add(tmpList);
                    }
                }
                //リストに格納
                questionDetailsDatas.Clear();
                foreach (var item in source)
                {
                    QuestionDetails tmp = new QuestionDetails();
                    //6項目あれば付与
                    if (item.Count == 6)
                    {
                        // An empty id column becomes 0; any other text must parse as an integer.
                        tmp.wordId = item[0] == "" ? 0 : int.Parse(item[0]);
                        tmp.choice = item[1];
                        tmp.answerJp = item[2];
                        tmp.answerEn = item[3];
                        tmp.voiceText = item[4];
                        tmp.juliusText = item[5];

                        Debug.Log("--- CSV ---"
                                              + "\n単語ID：" + tmp.wordId
                                              + "\n選択肢：" + tmp.choice.ToString()
                                              + "\n日本語解答：" + tmp.answerJp
                                              + "\n英語解答：" + tmp.answerEn
                                              + "\nVoiceText：" + tmp.voiceText
                                              + "\nJuliusText：" + tmp.juliusText
                                              + "\n----------------");

                        questionDetailsDatas.Add(tmp);
                    }
                    else
                    {
                        // Rows with any other field count are only logged and left out of the
                        // list.
                        Debug.Log("詳細情報が不正");
                    }
                }
                //先頭の問題を使用
                qData = questionDetailsDatas[0];
            }
            else
            {
                Debug.Log("詳細情報が取得できない");
            }

            return qData;
        }

        /// <summary>
        /// 解答を作る
        /// </summary>
        /// <returns></returns>
        private string GetAnswer()
        {
            //解答文字列
            string ansStr = "";

            // Learn shows Japanese and English. Practice blanks out half of the English words,
            // rounded up. Try shows only Japanese. Any other mode returns an empty string.
            switch (PlayData.Instance.LPTMode)
            {
                //見て学習する
                case PlayData.LPT.Learn:
                    ansStr = m_questionDetails.answerJp + "\n" + m_questionDetails.answerEn;
                    break;
                //練習する
                case PlayData.LPT.Practice:
                    //解答を単語ごとに切り分け
                    string[] strSplit = m_questionDetails.answerEn.Split(' ');
                    //穴埋めの数（切り上げ）
                    float sumRep = strSplit.Length * 0.5f;
                    // For example, a five-word answer gives 2.5, rounded up to three blanks; a
                    // one- or two-word answer gives a single blank.
                    double repX = System.Math.Ceiling(sumRep);
                    //穴埋めインデックス
                    int[] repStrIndex = new int[(int)repX];

                    // 穴が1つならランダム設定せずに穴埋めを指定
                    if (repX <= 1)
                    {
                        // With a single blank, the first word is always the one hidden.
                        repStrIndex[0] = 0;
                    }
                    else
                    {
                        //穴埋めインデックスをランダムに設定
                        for (int r = 0; r < repStrIndex.Length; r++)
                        {
                            //重複が無くなるまで抽選
                            bool overLapFlg = false;
                            int tmpRandomIndex = 0;
                            // Draws word indices until one is not already found in the array by
                            // ArrayExtension.IndexOf, so each blank lands on a distinct word.
                            while (!overLapFlg)
                            {
                                //ランダム取得
                                tmpRandomIndex = Random.Range(0, strSplit.Length);
                                //重複チェック
                                if (ArrayExtension.IndexOf(repStrIndex, tmpRandomIndex) < 0)
                                {
                                    repStrIndex[r] = tmpRandomIndex;
                                    overLapFlg = true;
                                }
                            }

                        }
                    }
                    //指定したインデックスの文字数分、アンダーバーへ置換
                    foreach (var item in repStrIndex)
                    {
                        string tmpStr = "";
                        // Each hidden word becomes as many underscores as it has characters, so
                        // "tennis" becomes six underscores.
                        for (int m = 0; m < strSplit[item].Length; m++)
                        {
                            tmpStr += "_";
                        }
                        strSplit[item] = tmpStr;
                    }
                    //リストから解答文字列を作成
                    string ls = "";
                    foreach (var item in strSplit)
                    {
                        // Words are joined with single spaces, and the trailing space is trimmed
                        // when the answer is built.
                        ls += item + " ";
                    }
                    //解答文字列を作る
                    ansStr = m_questionDetails.answerJp + "\n" + ls.TrimEnd();
                    break;
                //環境音の中でトライする
                case PlayData.LPT.Try:
                    //日本語の解答のみ表示
                    ansStr = m_questionDetails.answerJp;
                    break;
            }

            return ansStr;
        }

        /// <summary>
        /// 見て学習する
        /// </summary>
        /// <returns></returns>
        public IEnumerator RepeatModeProccess(int questionNo, string answerText)
        {
            // 解答を表示
            m_sayItManager.ShowQuestionAnswer(answerText);

            // ボタンの活性非活性
            m_sayItManager.DisableAllButton();
            // モデル音声を本文ページから再生
            yield return PlayVoiceChecking();

            // 辞書の有効化とjulius起動
            m_sayItManager.EnabeleDictAndStartJulius(questionNo);
            // 録音開始
            m_sayItManager.isRecording = true;

            // ボタンの有効化
            // メニュー、次へ
            m_sayItManager.MenuButtonSetValid(true);
            // The model voice has already finished before Julius starts, because its playback
            // above is awaited. Next stays disabled until a judgement arrives.
            m_sayItManager.NextButtonSetValid(false);
            // サンプルボイスボタンの切り替えと有効化
            m_sayItManager.ModelVoicePlayButtonSetValid(true);

            // 判定が出たかOKボタンが押されたら終了
            while ((m_sayItManager.isSpeak == false) && (m_sayItManager.isNext == false))
            {
                // Polls the judgement state each frame. The loop ends when a judgement sets
                // isSpeak or the Next button sets isNext.
                m_sayItManager.CheckStateJudgeAtFirstSpeach();
                yield return null;
            }

            // 録音を終了
            m_sayItManager.DisableAllButton();
            // 失敗処理
            if (m_sayItManager.isSpeak && !m_sayItManager.isSuccess)
            {
                // 失敗問題を取得
                StartCoroutine(m_sayItManager.FailedQuestionProccess());
            }

            // Juliusを止める
            yield return m_sayItManager.StopJulius();
            // Only a real judgement re-enables recording and Next and flags Julius for restart;
            // when Next ended the loop, these steps are skipped.
            if (m_sayItManager.isSpeak)
            {
                // 録音ボタンの書き換え
                m_sayItManager.RecordingButtonSetValid(true, "");
                // 録音を終了
                m_sayItManager.isRecording = false;
                // 録音ボタンの書き換え
                m_sayItManager.EntryRecordingButton();

                // 次へ
                m_sayItManager.NextButtonSetValid(true);
                // マイクがついていれば消す
                m_sayItManager.ChangeMicStatusPrePush();
                // ジュリアン再起動フラグ
                m_sayItManager.m_voiceRecognitionManager.isJuliusRestart = true;
            }
        }

        /// <summary>
        /// 環境音の真似をして言ってみよう
        /// </summary>
        /// <returns></returns>
        public IEnumerator ShadowingModeProccess(int questionNo, string answerText)
        {
            // 解答を表示
            m_sayItManager.ShowQuestionAnswer(answerText);

            // 辞書の有効化とjulius起動
            m_sayItManager.EnabeleDictAndStartJulius(questionNo, true);

            // サンプルボタンの切り替え無効化
            m_sayItManager.ModelVoicePlayButtonSetValid(false);
            // モデル音声を本文ページから再生
            StartCoroutine(PlayVoiceChecking());

            // 録音開始
            m_sayItManager.isRecording = true;

            // ボタンの有効化
            // メニュー、次へ
            m_sayItManager.MenuButtonSetValid(true);
            // Unlike the Repeat flow, Julius starts before the model voice. The voice runs as a
            // separate coroutine, so the player can speak along with it.
            m_sayItManager.NextButtonSetValid(false);
            // ボタンの有効化　最後に入れたので有効化
            m_sayItManager.ModelVoicePlayButtonSetValid(true);


            // 判定が出たかOKボタンが押されたら終了
            while ((m_sayItManager.isSpeak == false) && (m_sayItManager.isNext == false))
            {
                m_sayItManager.CheckStateJudgeAtFirstSpeach();
                yield return null;
            }

            // 録音を終了
            m_sayItManager.DisableAllButton();
            // 失敗処理
            if (m_sayItManager.isSpeak && !m_sayItManager.isSuccess)
            {
                // 失敗問題を取得
                StartCoroutine(m_sayItManager.FailedQuestionProccess());
            }

            // Juliusを止める
            yield return m_sayItManager.StopJulius();
            // Same post-judgement steps as the Repeat flow: recording ends, Next is enabled and
            // Julius is flagged for restart.
            if (m_sayItManager.isSpeak)
            {
                // 録音ボタンの書き換え
                m_sayItManager.RecordingButtonSetValid(true, "");
                // 録音を終了
                m_sayItManager.isRecording = false;
                // 録音ボタンの書き換え
                m_sayItManager.EntryRecordingButton();

                // 次へ
                m_sayItManager.NextButtonSetValid(true);
                // マイクがついていれば消す
                m_sayItManager.ChangeMicStatusPrePush();
                // ジュリアン再起動フラグ
                m_sayItManager.m_voiceRecognitionManager.isJuliusRestart = true;
            }
        }

        /// <summary>
        /// 環境音の中でトライしてみよう
        /// </summary>
        /// <returns></returns>
        public IEnumerator CheckModeProccess(int questionNo, string answerText)
        {
            // 解答を表示
            m_sayItManager.ShowQuestionAnswer(answerText);

            // 辞書の有効化とjulius起動
            m_sayItManager.EnabeleDictAndStartJulius(questionNo);

            // サンプルボイスボタンを無効化
            m_sayItManager.ModelVoicePlayButtonSetValid(false);

            // 録音開始
            m_sayItManager.isRecording = true;

            // ボタンの有効化
            // メニュー、次へ
            m_sayItManager.MenuButtonSetValid(true);
            // No model voice plays before speaking. The loop below waits for the judgement or Next
            // without polling CheckStateJudgeAtFirstSpeach.
            m_sayItManager.NextButtonSetValid(false);

            // 判定が出たかOKボタンが押されたら終了
            while ((m_sayItManager.isSpeak == false) && (m_sayItManager.isNext == false))
            {
                yield return null;
            }

            // 録音を終了
            m_sayItManager.DisableAllButton();
            // 失敗処理
            if (m_sayItManager.isSpeak && !m_sayItManager.isSuccess)
            {
                // 失敗問題を取得
                StartCoroutine(m_sayItManager.FailedQuestionProccess());
            }

            // Juliusを止める
            yield return m_sayItManager.StopJulius();
            // After a judgement, it waits one second and plays the model voice in full before
            // enabling Next.
            if (m_sayItManager.isSpeak)
            {
                // 1秒待つ
                yield return new WaitForSeconds(1);

                // モデル音声を再生
                yield return PlayVoiceChecking();

                // 録音ボタンの書き換え
                m_sayItManager.RecordingButtonSetValid(true, "");
                // 録音を終了
                m_sayItManager.isRecording = false;
                // 録音ボタンの書き換え
                m_sayItManager.EntryRecordingButton();

                // 次へ
                m_sayItManager.NextButtonSetValid(true);
                // マイクがついていれば消す
                m_sayItManager.ChangeMicStatusPrePush();
                // ジュリアン再起動フラグ
                m_sayItManager.m_voiceRecognitionManager.isJuliusRestart = true;
            }
        }

        /// <summary>
        /// モデル音声の再生
        /// </summary>
        private IEnumerator PlayVoiceChecking()
        {
            // オーディオソースの取得
            AudioSource audioSource = GetComponent<AudioSource>();

            //再生されている音声があったら停止
            if (audioSource.isPlaying)
            {
                // Stops any earlier playback so two voices do not overlap on the same source.
                audioSource.Stop();
            }

            // サウンドデータ取得
            AudioClip clip = DataManager.Instance.GetSpkngTrAudioClip(m_questId, 1);
            // ボリューム設定
            audioSource.volume = Common.PlayData.Instance.VolumeVoice;

            // Plays the sample actor's reading of voiceText through this object's AudioSource. The
            // last argument is an action that plays the quest's part 1 clip with PlayOneShot, or
            // null when no clip was found.
            yield return VoiceManager.PlayVoice(PlayData.Instance.GetSampleVoiceActor(),  //サンプルボイスを
                                                m_questionDetails.voiceText,                        //この文章で
                                                GetComponent<AudioSource>(),           //ここで
                                                null,                                   //失敗した時の処理は無し
                                                clip == null ? (System.Action)null : () => audioSource.PlayOneShot(clip));

            //音声再生中は待機
            do
            {
                // The do-while waits at least one fixed step before checking, then keeps waiting
                // while the source still plays.
                yield return new WaitForFixedUpdate();
            }
            while (GetComponent<AudioSource>().isPlaying);
        }


        /// <summary>
        /// モデル音声判断
        /// </summary>
        /// <returns></returns>
        public IEnumerator SpeachTraininigJuliusJudge()
        {
            // 判定
            yield return m_sayItManager.JuliusCheckForSpeachTraining(m_questId,
                                                                     m_questionDetails.voiceText,
                                                                     m_questionDetails.juliusText,
                                                                     (x) => isOrgAnswerText = x,
                                                                     !m_sayItManager.isRecording,
                                                                     0,
                                                                     x => m_sayItManager.isSuccess = x);

            // 原音チェックとそうでないモードの処理
            m_sayItManager.Evaluation((int)PlayData.Instance.Score);

            // 判定が正解ではない時に処理を実行
            if (m_sayItManager.isSpeak && !m_sayItManager.isSuccess)
            {
                // 失敗問題を取得
                StartCoroutine(m_sayItManager.FailedQuestionProccess());
            }

            // 問題の切り替え、もしくはボタンの切り替え
            if (!m_sayItManager.isSpeak) // 判定が出ていない場合
            {
                // 判定を出し次へ進める
                m_sayItManager.isSpeak = true;
            }
            else
            {
                // 録音ボタンを初期色と初期テキストに書き換え
                m_sayItManager.InitRecordingButton();
                // マイクがついていれば消す
                m_sayItManager.ChangeMicStatusPrePush();
                // ジュリアン再起動フラグ
                m_sayItManager.m_voiceRecognitionManager.isJuliusRestart = true;
            }

            // By here the recognized text is in isOrgAnswerText and the outcome is in isSuccess. A
            // first judgement only sets isSpeak, which ends the waiting loop in the mode
            // coroutine. A later one resets the recording button and flags Julius for restart.
            Debug.Log("SpeachTrainingController: SetButtonLock");
            m_sayItManager.SetButtonLock(false);

            PhonemeInfo info = new PhonemeInfo();

            // Julius判定 音素
            while (JuliusManager.Instance.GetResult().GetEventTime(JuliusResult.EventTime.RecEnd) == System.DateTime.MinValue)
            {
                // Waits until Julius reports a recognition end time, since the phoneme string is
                // read from that same result.
                yield return null;
            }

            // 正解(パート1)
            if (m_sayItManager.isSuccess)
            {
                // On a correct answer, an earlier entry returned by CheckMistakeInfo is dropped
                // from the list.
                info.isCorrect = true;

                // パート1の物があれば削除
                var correctInfo = PlayData.Instance.CheckMistakeInfo(m_phonemeInfoList, info.part);
                if (correctInfo != null)
                {
                    m_phonemeInfoList.Remove(correctInfo);
                }
            }

            info.part = 1;
            // The phoneme string arrives through the callback once GetPhoneme completes.
            yield return JuliusManager.Instance.GetResult().GetPhoneme((r) => info.phoneme = r);


            // 2件を超えたら古いものから削除
            while (m_phonemeInfoList.Count > 2)
            {
                // パート1の物を削除
                var correctInfo = PlayData.Instance.CheckMistakeInfo(m_phonemeInfoList, info.part);
                // Trims the list back to two entries, removing whatever CheckMistakeInfo returns
                // for part 1.
                m_phonemeInfoList.Remove(correctInfo);
            }

            // 削除対象のインデックス
            int removeIndex = 0;
            // 2件あるなら今回と同じ正誤結果の物を削除
            if (m_phonemeInfoList.Count == 2)
            {
                // With two entries, the last one whose correctness matches the new result is
                // removed; if none matches, index 0 stays selected and is removed.
                for (int i = 0; i < m_phonemeInfoList.Count; i++)
                {
                    if (info.isCorrect)
                    {
                        if (m_phonemeInfoList[i].isCorrect)
                        {
                            removeIndex = i;
                        }
                    }
                    else if (!m_phonemeInfoList[i].isCorrect)
                    {
                        removeIndex = i;
                    }
                }
                m_phonemeInfoList.RemoveAt(removeIndex);
            }
            // 1件で同じ正誤結果なら削除
            else if (m_phonemeInfoList.Count == 1 && info.isCorrect == m_phonemeInfoList[0].isCorrect)
            {
                // A single entry with the same correctness is replaced by the new one.
                m_phonemeInfoList.RemoveAt(0);
            }

            if (!info.isCorrect)
            {
                // 正解の物が残っているなら追加しない
                foreach (var item in m_phonemeInfoList)
                {
                    if (item.isCorrect)
                    {
                        // A new miss is not stored while any correct entry remains. A new correct
                        // entry instead removes the entry CheckMistakeInfo returns.
                        yield break;
                    }
                }
            }
            else
            {
                // パート1の物を削除
                var mistakeInfo = PlayData.Instance.CheckMistakeInfo(m_phonemeInfoList, info.part);
                m_phonemeInfoList.Remove(mistakeInfo);
            }

            // Example: an empty list plus a miss gives one miss. Another miss removes that one and
            // stores the new one. Once a hit is stored, any later miss ends at the check above.
            m_phonemeInfoList.Add(info);
        }

        /// <summary>
        /// Back
        /// </summary>
        public void RetireButton_OnClick()
        {
            // ポップアップが無い時に処理を実行
            if (!Common.PopupManager.IsExistPopUp())
            {
                // Ignored while any popup is open, so repeated presses open only one confirmation.
                RetireProccess();
            }
        }

        /// <summary>
        /// リタイアする場合のポップアップ
        /// </summary>
        public void RetireProccess()
        {
            string text = "リタイアしますか？";
            // Adds a battery warning line when the played item's battery value is above zero.
            if (Common.PlayData.Instance.PlayGameInfo.smallItem.battery > 0)
            {
                text += "\n※バッテリーは消費されます。";
            }

            // OK runs SpeachTrainingQuit; Cancel only releases the popup.
            Common.PopupManager.GetPopupSmall()
                               .GetComponent<PopupS_Controller>()
                               .OkCancelPopup(PopupS_Controller.TitleType.Empty,
                                              PopupS_Controller.InfoLevel.Normal,
                                              text, SpeachTrainingQuit,
                                              Common.PopupManager.ReleasePopup);
        }

        /// <summary>
        /// Recordingボタンを押した時の処理
        /// </summary>
        private void RecordingButton_OnClick()
        {
            if (m_sayItManager.isRecording)
            {
                // isRecording also guards re-entry, so presses made during recording are ignored.
                return;
            }

            Debug.Log("録音");
            // 処理重複防止
            m_sayItManager.isRecording = true;

            // Juliusを再起動させる
            m_sayItManager.ReStartJulius(PlayData.Instance.SelectedSpeachTrainingType == PlayData.SpeachTrainingType.Shadowing);

            // 録音ボタンの書き換え
            // Recordingボタン(文字 → 小文字)
            m_sayItManager.RecordingButtonSetValid(false, m_sayItManager.GetRecordingButton().name);

            // ボタンの無効化
            // Menuボタン
            m_sayItManager.MenuButtonSetValid(false);
            // サンプルボイス
            m_sayItManager.SampleVoiceButtonSetValid(false);

            // Shadowingならば2秒待って27エラー抑止後、もう一度音声再生
            if (PlayData.Instance.SelectedSpeachTrainingType == PlayData.SpeachTrainingType.Shadowing)
            {
                // Shadowing replays the model voice two seconds after Julius restarts, so the
                // player can speak along again.
                StartCoroutine(ShadowingRetry());
            }
        }

        private IEnumerator ShadowingRetry()
        {
            yield return new WaitForSeconds(2);
            // The replay runs as its own coroutine, which first stops anything still playing on
            // the source.
            StartCoroutine(PlayVoiceChecking());
        }

        /// <summary>
        /// isPlayVoice blocks a second press until PlayModelVoice clears it at its end.
        /// </summary>
        private void ModelPlayButton_OnClick()
        {
            // 処理重複防止
            if (m_sayItManager.isPlayVoice)
            {
                return;
            }

            Debug.Log("お手本再生");
            // 重複再生防止用
            m_sayItManager.isPlayVoice = true;

            // お手本を聞く上での処理
            StartCoroutine(PlayModelVoice());
        }

        /// <summary>
        /// お手本を聞く上での処理
        /// </summary>
        /// <returns></returns>
        private IEnumerator PlayModelVoice()
        {
            // 録音中か
            bool bisRecording = m_sayItManager.isRecording;

            // The mic is set to wait and its button is disabled while the model voice plays.
            m_sayItManager.m_voiceRecognitionManager.ChangeMicStatus(VoiceRecognitionManager.MicStatus.justawait);
            m_sayItManager.m_voiceRecognitionManager.MicButtonSetValid(false);

            bool isValidSkipButton = false;

            // Menuボタン
            m_sayItManager.MenuButtonSetValidPlayVoice(false);

            // 旧スキップボタンの処理
            if (m_sayItManager.m_voiceRecognitionManager.GetSkipButton().IsValidTouch)
            {
                // Remembers whether either skip button was usable, so both are re-enabled
                // afterwards only in that case.
                isValidSkipButton = true;
                m_sayItManager.m_voiceRecognitionManager.GetSkipButton().SetValid(false);
            }

            // 新スキップボタンの処理
            if (m_sayItManager.m_voiceRecognitionManager.GetNewSkipButton().interactable)
            {
                isValidSkipButton = true;
                m_sayItManager.m_voiceRecognitionManager.GetNewSkipButton().interactable = false;
            }

            if (bisRecording)
            {
                // 録音ボタンの無効化
                m_sayItManager.ModelVoicePlayButtonSetValid(false);
            }

            // While recording, Julius is stopped for playback. Otherwise the recording button is
            // switched to the model-play state and restored after playback.
            if (bisRecording)
            {
                // Juliusを止める
                yield return m_sayItManager.m_voiceRecognitionManager.StopJulius();
            }
            else
            {
                // 録音ボタンの書き換え
                m_sayItManager.RecordingButtonSetValid(false, m_sayItManager.GetModelPlayButton().name);
            }

            // ボタンの無効化
            // Menuボタン
            m_sayItManager.MenuButtonSetValid(false);
            // サンプルボイス
            m_sayItManager.SampleVoiceButtonSetValid(false);

            // お手本再生
            yield return PlayVoiceChecking();

            // Restores the state saved at the start. A recording session restarts Julius and waits
            // 0.2 seconds before its button returns; a non-recording one gets its recording button
            // back.
            if (bisRecording)
            {
                // ジュリアン再起動
                m_sayItManager.ReStartJulius(false);
                // 再起動が完了するまで待機
                yield return new WaitForSeconds(0.2f);
                // 録音ボタンの有効化
                m_sayItManager.ModelVoicePlayButtonSetValid(true);
            }
            else
            {
                // 録音ボタンの有効化
                m_sayItManager.RecordingButtonSetValid(true, m_sayItManager.GetModelPlayButton().name);

                m_sayItManager.ChangeMicStatusPrePush();
            }
            // Menuボタン
            m_sayItManager.MenuButtonSetValidPlayVoice(true);


            if (isValidSkipButton)
            {
                // 旧スキップボタンの処理
                m_sayItManager.m_voiceRecognitionManager.GetSkipButton().SetValid(true);

                // 新スキップボタンの処理
                m_sayItManager.m_voiceRecognitionManager.GetNewSkipButton().interactable = true;
            }
            // サンプルボイス
            m_sayItManager.SampleVoiceButtonSetValid(true);

            // お手本再生中か
            m_sayItManager.isPlayVoice = false;
        }

        /// <summary>
        /// リタイア処理
        /// </summary>
        public void SpeachTrainingQuit()
        {
            StartCoroutine(Quit());
        }

        private IEnumerator Quit()
        {
            // テクスチャを解放
            yield return m_sayItManager.Release();
            // Organization sessions skip the retire request and set the success flag directly, so
            // the same Home transition below runs.
            if (PlayData.Instance.isOrganization)
            {
                yield return null;
                // boolをtrueに
                isSpkngTrApiData.isSuccess = true;
            }
            else
            {
                // クエストのリタイアを送信
                yield return isSpkngTrApiData.SpkngTrRetire(m_retire);
            }

            // 通信に成功したら
            if (isSpkngTrApiData.isSuccess)
            {
                // リタイア時に遷移するTOPを指定
                Common.PlayData.Instance.isPageTop = Common.PlayData.Instance.PlayGameInfo.category;
                // If the retire request fails, no scene change happens and the player stays on
                // this screen.
                Common.SceneChanger.LoadScene(Common.SceneChanger.Scene.Home, Common.SceneChanger.TransType.Loading);
            }
        }

        /// <summary>
        /// 学習終了処理
        /// </summary>
        public IEnumerator EndSpeachTraining()
        {
            // テクスチャを解放
            yield return m_sayItManager.Release();
            // Organization sessions report through LessonApiData and go to ResultORG when an end
            // response exists; others report through SpkngTrApiData and go to Result on success.
            if (Common.PlayData.Instance.isOrganization)
            {
                yield return isLessonApiData.LessonEnd();
                // 通信に成功したら
                if (isLessonApiData.isOrganizationEndResponse != null)
                {
                    Common.SceneChanger.LoadScene(Common.SceneChanger.Scene.ResultORG, Common.SceneChanger.TransType.Loading);
                }
            }
            else
            {
                // 学習終了処理
                yield return isSpkngTrApiData.SpkngTrEnd();

                // 通信に成功したら
                if (isSpkngTrApiData.isSuccess)
                {
                    Common.SceneChanger.LoadScene(Common.SceneChanger.Scene.Result, Common.SceneChanger.TransType.Loading);
                }
            }
        }

        /// <summary>
        /// ロードなどで致命的なエラーが発生した場合に処理を中断する
        /// </summary>
        public void FatalError()
        {
            StartCoroutine(EndErrorSpeachTraining());
        }

        /// <summary>
        /// Used both as the fatal error callback and when the question cannot be read; textures are
        /// released before Home loads.
        /// </summary>
        public IEnumerator EndErrorSpeachTraining()
        {
            // テクスチャを解放
            yield return m_sayItManager.Release();

            //ホームに戻る
            Common.SceneChanger.LoadScene(Common.SceneChanger.Scene.Home, Common.SceneChanger.TransType.Loading);
        }

        //デバッグ
        public void DebugJuliusVoiceLevelInit()
        {
            // 資材取得
            DataManager.Instance.LoadSpeachTrainingAssetBundle(m_questId);

            //Julius辞書をロード
            if (LoadJuliusDictionary() == false)
            {
                // This debug entry repeats the asset and dictionary loading of
                // StartSpeachTraining. On failure it records the same error and shows the same
                // popup; on success it starts nothing.
                int[] errorData = { 0, 1 };
                PlayData.Instance.GameResult.errorList.Add(errorData);
                PopupManager.ShowErrorPopup("Julius辞書の読込に失敗しました。", FatalError);
            }
        }
    }
}
