/*
 * Plain data holders for a play session: the player's current selection, per-answer records, the
 * accumulated GameResult, the per-mode end payloads, and the result and ranking values of a study
 * or mini game. None of these types has methods, so all state lives in public fields that other
 * code fills and reads. SolvitraLogControl reads PlayGameInfo.isOrgCase through PlayData.Instance
 * to choose its log prefab and font set. Lists start as empty lists and nested objects as new
 * instances, so callers can add without a null check; the exceptions are noted on the fields
 * concerned.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Project.Common
{
    /// <summary>
    /// Reached elsewhere as PlayData.Instance.PlayGameInfo, so changes to these fields are seen by
    /// every reader of that instance.
    /// </summary>
    public class PlayGameInfo
    {
        // モード選択情報
        public PlayData.Category category;              // 選択したカテゴリ _select
        public PlayData.QuestGenre questGenre = PlayData.QuestGenre.Non; // ２次選択したクエストジャンル _select
        //新規追加
        public PlayData.Character storyCharacter = PlayData.Character.Non; //ストーリーのキャラクター
        /// <summary>
        /// trainingInfo, middleItem, smallItem and questionInfo are created with the object, so
        /// they are non-null until something assigns null to them.
        /// </summary>
        public TrainingInfo trainingInfo = new TrainingInfo();     // トレーニング情報 _select
        public PlayData.MiniGameType miniGameType = PlayData.MiniGameType.Non;  // 選択したミニゲーム _select
        public PlayData.SpecialType specialType = PlayData.SpecialType.Non;   // 選択したスペシャル _select

        // 学習する教材情報
        public MiddleItem middleItem = new MiddleItem();
        public SmallItem smallItem = new SmallItem();
        /// <summary>
        /// lptMode starts at Learn, while the separate int bkLptMode further down starts at 0.
        /// </summary>
        public PlayData.LPT lptMode = PlayData.LPT.Learn;

        public int unitCount;                   // 選択されたユニット数
        public int lessonCount;                 // 選択されたレッスン数
        /// <summary>
        /// Neither field has an initializer, so both read 0 until assigned.
        /// </summary>
        public int bkNowExp;
        public int bkExpMax;

        /// <summary>
        /// CreateHistory compares this with AITALK to pick the AI talk prefab, and maps
        /// INTRODUCTION, ROLEPLAYING and INTERVIEW to font sets; any other case leaves fonts
        /// unchanged there.
        /// </summary>
        public WebApiManager.OrganizationLessonListResponse.ContentCase isOrgCase;

        //Lightning計測をするゲーム情報
        public WebApiManager.MiniGameLevelList2Response isMiniGameLevelList2Response;
        /// <summary>
        /// These response and info references have no initializer and stay null until assigned, so
        /// readers must check them before use.
        /// </summary>
        public WebApiManager.MiniGamePatternListResponse isMiniGamePatternListResponse;
        public WebApiManager.MiniGamePackListResponse isMiniGamePackListResponse;
        public MiniGameLevelInfo isLitningLevel;    //Lightning用：見本が何かわからないのでatomik流用
        public MiniGamePatternInfo isLitningPattern;
        public MiniGamePackInfo isLitningPack;

        //Lightning用fontをどのモードで処理したかを入れる：atomik流用
        public int bkLptMode;

        // 問題情報
        public QuestionInfo questionInfo = new QuestionInfo();    // 問題リスト
    }

    // トレーニング情報
    public class TrainingInfo
    {
        /// <summary>
        /// The enum fields start at Non; level starts at 1 rather than 0.
        /// </summary>
        public PlayData.TrainingType trainingType = PlayData.TrainingType.Non;    // 選択したトレーニング
        public PlayData.SayItType sayItType = PlayData.SayItType.Non;             // 言って見よう内容（中項目）
        public PlayData.SayItMode sayItMode = PlayData.SayItMode.Non;             // 言って見よう様式
        public int level = 1;                                 // 難易度（難易度あるのは言って見よう（決め台詞）とスキット）
        public PlayData.SpeachTrainingType speachTrainingType = PlayData.SpeachTrainingType.Non;
        public PlayData.RolePlayType rolePlayType = PlayData.RolePlayType.Non;  // 言って見よう内容（小項目）
    }

    /// <summary>
    /// VoiceText starts as an empty string rather than null, and letswriteAnswerInfo starts as an
    /// empty list.
    /// </summary>
    public class OrgPlayError
    {
        public int Id;
        public string answerEn;
        public string answerJp;
        public string errorEn;
        public string errorJp;
        public string VoiceText = "";
        public int score;
        public bool crrect;
        public List<LetsWriteAnswerInfo> letswriteAnswerInfo = new List<LetsWriteAnswerInfo>();
        public float time;
        public float realTime;
        public int isNo;
        public string isString;
        public string isAnser;
        /// <summary>
        /// Starts at -1 rather than the int default of 0, so 0 remains a distinct value from an
        /// unassigned one.
        /// </summary>
        public int lightningIsNo = -1;
    }

    /// <summary>
    /// Has the same six fields as MiniGameListORG, in the same order, except that the first one is
    /// utteranceID instead of wordSentenceID.
    /// </summary>
    public class OrgPlayRecord
    {
        /// <summary>
        /// 発話ID
        /// </summary>
        public int utteranceID;

        /// <summary>
        /// 正解不正解フラグ
        /// </summary>
        public int correctIncorrectFlag;

        public int answerTime;

        /// <summary>
        /// お題文のテキスト
        /// </summary>
        public string questionText;

        /// <summary>
        /// 正解文のテキスト
        /// </summary>
        public string correctText;

        /// <summary>
        /// 回答文のテキスト
        /// </summary>
        public string answerText;
    }

    /// <summary>
    /// Has exactly the fields of QuestionListORG (flag, three texts, juliusText and part) and,
    /// unlike OrgPlayRecord, no utteranceID or answerTime.
    /// </summary>
    public class OrgPlayRecord2
    {

        /// <summary>
        /// 正解不正解フラグ
        /// </summary>
        public int correctIncorrectFlag;

        /// <summary>
        /// お題文のテキスト
        /// </summary>
        public string questionText;

        /// <summary>
        /// 正解文のテキスト
        /// </summary>
        public string correctText;

        /// <summary>
        /// 回答文のテキスト
        /// </summary>
        public string answerText;

        /// <summary>
        /// 回答文のテキスト
        /// </summary>
        public string juliusText;

        /// <summary>
        /// part has no initializer, so a record that never set it reads 0.
        /// </summary>
        public int part;

    }

    // プレイ終了時の結果
    public class GameResult
    {
        /// <summary>
        /// Counters and scores start at 0 and every list starts empty, so a fresh GameResult
        /// describes a play with nothing recorded yet.
        /// </summary>
        public int speechCount;       // ＡＳＲ利用回数
        /// <summary>
        /// Rows are object[], so one row can mix types; the row layout is not fixed by the type,
        /// and writer and reader must agree on the element order and types.
        /// </summary>
        public List<object[]> phonemeList = new List<object[]>(); // 音素・不正解音素のリスト
        public List<object[]> chatGPTPhonemeList = new List<object[]>(); // 音素・不正解音素のリスト ChatGPT
        public int switchCount;       // ゲームスイッチ入室回数
        public int maxPointCount;     // クエスト時にゲージ全回復回数
        /// <summary>
        /// Same caveat for the int[] rows of errorList, answerList and OrgAnswerLists: their
        /// element positions are a convention between the code that fills them and the code that
        /// reads them.
        /// </summary>
        public List<int[]> errorList = new List<int[]>(); // エラー情報
        public List<int[]> answerList = new List<int[]>();
        public List<string> questionList = new List<string>();
        public int questionCount;     // 挑戦数（問題数）
        public int pronunciationScore; // 発音正確性評価点
        public int impressionScore;   // インパクト・インタビュー評価点
        public int fluencyScore;      // 流暢さ評価点
        public int talkScore;
        public List<OrgPlayError> orgPlayError = new List<OrgPlayError>();
        public int skipPart;
        public List<int[]> OrgAnswerLists = new List<int[]>();
        public List<OrgPlayRecord> orgPlayRecord = new List<OrgPlayRecord>();
        public List<OrgPlayRecord2> orgPlayRecord2 = new List<OrgPlayRecord2>();
        public int Noruma;
        public int minigameTotalItme;
    }

    // クエストあきらめた場合の送信内容
    public class RetireRequest
    {
        /// <summary>
        /// id, lpt and rsc default to 0, and failedList starts empty.
        /// </summary>
        public int id;
        public int lpt;
        public int rsc;
        public int retirePart;      // あきらめた問題
        public List<int[]> failedList = new List<int[]>(); // 失敗情報
    }

    // クエスト終了時に送信する内容
    public class QuestEndRequest
    {
        /// <summary>
        /// talkScore defaults to 0 here, while StoryEndRequest starts the same field at -1.
        /// </summary>
        public int questId;
        public int lpt;
        public int skipPart;
        //
        public int pronunciation;   // 発音正確性
        public int impression;      // インパクト
        public int fluency;         // 流暢さ
        public int talkScore;         // 発話評価
        public List<object[]> phonemeList = new List<object[]>(); // 音素・不正解音素のリスト
        public List<int[]> errorList = new List<int[]>();         // 失敗情報
    }

    // ストーリー終了時に送信する内容
    public class StoryEndRequest
    {
        public int questId;
        public int lpt;         // メインモード（目標或いは学ぶなど）
        public int skipPart;    // パスした問題数
        //
        public int pronunciation;   // 発音正確性
        public int impression;      // インパクト
        public int fluency;         // 流暢さ
        /// <summary>
        /// Starts at -1, unlike the 0 default of talkScore in the quest, speaking-training and
        /// roleplay requests.
        /// </summary>
        public int talkScore = -1;       // 発話評価
        public List<object[]> phonemeList = new List<object[]>(); // 音素・不正解音素のリスト
        public List<int[]> errorList = new List<int[]>();         // 失敗情報
    }

    // 言ってみようモード終了時に送信する内容
    public class SayItEndRequest
    {
        public int packId;              // お話ID
        public int qcr;                 // 回答素数
        /// <summary>
        /// Has no initializer, unlike every other list in these types, so it is null until assigned
        /// and calling Add on it first throws NullReferenceException.
        /// </summary>
        public List<int[]> answerList;  // 回答情報（問題のID、正解フラグ、回答時間）
        //
        public int pronunciation;   // 発音正確性
        public int impression;      // インパクト
        public int fluency;         // 流暢さ
        public List<object[]> phonemeList = new List<object[]>(); // 音素・不正解音素のリスト
        public List<int[]> errorList = new List<int[]>();         // 失敗情報
    }

    // スピーキングトレーニング終了時に送信する内容
    public class SpkngTrEndRequest
    {
        /// <summary>
        /// Holds the same fields as QuestEndRequest plus rsc.
        /// </summary>
        public int questId;
        public int rsc;
        public int lpt;
        public int skipPart;    // パスした問題数
        public int pronunciation;   // 発音正確性
        public int impression;      // インパクト
        public int fluency;         // 流暢さ
        public int talkScore;         // 発話評価
        public List<object[]> phonemeList = new List<object[]>(); // 音素・不正解音素のリスト
        public List<int[]> errorList = new List<int[]>();         // 失敗情報
    }

    // ミニゲーム終了時に送信する内容
    public class MiniLessonEndRequest
    {
        /// <summary>
        /// Has no lpt or talkScore field, unlike the quest, story and roleplay requests.
        /// </summary>
        public int lessonId;
        public int skipPart;
        //
        public int pronunciation;   // 発音正確性
        public int impression;      // インパクト
        public int fluency;         // 流暢さ
        public List<object[]> phonemeList = new List<object[]>(); // 音素・不正解音素のリスト
        public List<int[]> errorList = new List<int[]>();         // 失敗情報
    }

    // ロールプレイ終了時に送信する内容
    public class RoleplayEndRequest
    {
        /// <summary>
        /// Matches QuestEndRequest field for field, except that the id is named rolePlayId.
        /// </summary>
        public int rolePlayId;
        public int lpt;         // メインモード（目標或いは学ぶなど）
        public int skipPart;    // パスした問題数
        //
        public int pronunciation;   // 発音正確性
        public int impression;      // インパクト
        public int fluency;         // 流暢さ
        public int talkScore;       // 発話評価
        public List<object[]> phonemeList = new List<object[]>(); // 音素・不正解音素のリスト
        public List<int[]> errorList = new List<int[]>();         // 失敗情報
    }



    /// <summary>
    /// Solvitra：お題一覧
    /// </summary>
    public class QuestionListORG
    {
        /// <summary>
        /// 正解不正解フラグ
        /// </summary>
        public int correctIncorrectFlag;

        /// <summary>
        /// お題文のテキスト
        /// </summary>
        public string questionText;

        /// <summary>
        /// 正解文のテキスト
        /// </summary>
        public string correctText;

        /// <summary>
        /// 回答文のテキスト
        /// </summary>
        public string answerText;

        /// <summary>
        /// 回答文のテキスト
        /// </summary>
        public string juliusText;

        /// <summary>
        /// パートid
        /// </summary>
        public int part;
    }

    /// <summary>
    /// Solvitra：ミニゲーム成績情報
    /// </summary>
    public class MiniGameListORG
    {
        /// <summary>
        /// 単語文ID
        /// </summary>
        public int wordSentenceID;

        /// <summary>
        /// 正解不正解フラグ
        /// </summary>
        public int correctIncorrectFlag;

        /// <summary>
        /// 回答時間
        /// </summary>
        public int answerTime;

        /// <summary>
        /// お題文のテキスト
        /// </summary>
        public string questionText;

        /// <summary>
        /// 正解文のテキスト
        /// </summary>
        public string correctText;

        /// <summary>
        /// 回答文のテキスト
        /// </summary>
        public string answerText;
    }

    /// <summary>
    /// Solvitra：コース終了情報
    /// </summary>
    public class ORGEndRequest
    {
        /// <summary>
        /// コース種別
        /// </summary>
        public int contentCase;

        /// <summary>
        /// コンテンツID
        /// </summary>
        public int contentID;

        /// <summary>
        /// パス回数
        /// </summary>
        public int skipPart;

        /// <summary>
        /// 発声
        /// </summary>
        public int pronunciation;

        /// <summary>
        /// インパクト
        /// </summary>
        public int impression;

        /// <summary>
        /// 流暢さ
        /// </summary>
        public int fluency;

        /// <summary>
        /// 喋る
        /// </summary>
        public int talkScore;
        
        /// <summary>
        /// ノルマ回答数
        /// </summary>
        public int Noruma;

        /// <summary>
        /// LPT画面種別 (体験モードのみ)
        /// </summary>
        public int lpt;

        /// <summary>
        /// ミニゲーム時間
        /// </summary>
        public int minigameTotalTime;

        /// <summary>
        /// 途中経過送信で使用 : 最大得点
        /// </summary>
        public int scoreMax = 100;

        /// <summary>
        /// 回答数
        /// </summary>
        public List<int> answerCnts = new List<int>();

        /// <summary>
        /// 問題文回答できていない人
        /// </summary>
        public List<int[]> notAnswerList = new List<int[]>();

        /// <summary>
        /// 音素　正解フラグ : {問題番号, お題文リスト番号, 正解フラグ }
        /// </summary>
        public List<object[]> phonemeList = new List<object[]>();

        /// <summary>
        /// エラー文 : {問題番号, お題文リスト番号 }
        /// </summary>
        public List<int[]> errorList = new List<int[]>();

        /// <summary>
        /// 問題文リスト
        /// </summary>
        public List<QuestionListORG> questtionList = new List<QuestionListORG>();

        /// <summary>
        /// ミニゲーム成績リスト
        /// </summary>
        public List<int[]> minigameList = new List<int[]>();

        /// <summary>
        /// ミニゲーム成績リスト2
        /// </summary>
        public List<MiniGameListORG> minigameList2 = new List<MiniGameListORG>();
    }

    // 学習終了時の結果
    public class StudyEnd
    {
        /// <summary>
        /// The ints default to 0; levelUpReward stays null until assigned, while reward and
        /// userInfo are created with the object.
        /// </summary>
        public int middleItemNo;        // 中項目番号
        public int smallItemNo;         // 小項目番号
        public int rsc;
        public int lpt;
        public int correctNum;          // 正解数
        public int questionsNum;        // 挑戦数
        public int judgement;           // 判定
        public int getExp;              // ゲットした経験値
        public int isLevelUp;           // レベルアップしたか
        public LevelUpReward levelUpReward; // レベルアップ報酬
        public int accuracy;            // 正解率
        public int averageTime;         // 平均タイム
        public int bestAverageTime;     // ベスト平均タイム
        public int bestTime;            // ベストタイム
        public int medal;
        public string middleItemName = "";
        public string smallItemName = "";
        /// <summary>
        /// The three evaluations start at 6 and talkEval at 7 rather than 0, so a result whose
        /// evaluations were never set still carries these values.
        /// </summary>
        public int pronunciationEval = 6;   // 発音正確性評価
        public int impressionEval = 6;      // インパクト評価
        public int fluencyEval = 6;         // 流暢さ評価
        public int talkEval = 7;            // 発話評価
        public Reward reward = new Reward();                                  // 報酬
        public ResponseUserInfo userInfo = new ResponseUserInfo();            // ユーザー情報
    }

    // 通常ミニゲームプレイ開始時に受信する内容
    public class MiniGameStart
    {
        /// <summary>
        /// penaltySec and limitTime default to 0; levelMagnification defaults to 1, so multiplying
        /// by it leaves a value unchanged when the server sent none.
        /// </summary>
        public int penaltySec;      // ミスした時のペナルティ秒数
        public int limitTime;       // 制限時間
        public float levelMagnification = 1f;  // 難易度倍率
    }

    // 通常ミニゲームプレイ終了時に送信する内容
    public class MiniGameEnd
    {
        /// <summary>
        /// totalScore is stored, not derived: the class has no logic tying it to score,
        /// timeBonusScore or comboScore.
        /// </summary>
        public int score;       // 問題ごとの合計スコア
        public int timeBonusScore;// 残り時間ボーナスのスコア
        public int totalScore;  // 全体のスコア
        public bool isTimeUp;   // 時間切れチェック
        /// <summary>
        /// isHighScoreUpdate and isLevelUp are ints, while isTimeUp is a bool.
        /// </summary>
        public int isHighScoreUpdate;   // スコア更新したか
        public int getExp;              // ゲットした経験値
        public int isLevelUp;           // レベルアップしたか
        /// <summary>
        /// levelUpReward stays null until assigned, whereas scoreInfoList, reward and userInfo are
        /// created with the object.
        /// </summary>
        public LevelUpReward levelUpReward; // レベルアップ報酬
        public int comboCount;          // コンボの回数
        public int comboScore;          // コンボのスコア
        public int lighningCount;       // ライトニングの回数
        public int lighningCount2;      // ライトニングの回数2
        public int lighningScore;       // ライトニングのスコア
        public List<MiniGameScoreInfo> scoreInfoList = new List<MiniGameScoreInfo>(); // スコア情報
        //
        public int judgement;       // N=0,C=1,D=2,B=3,A=4,S=5
        public int accuracy;        // 正解率
        public int averageTime;     // 平均タイム
        public int bestAverageTime; // ベスト平均タイム
        public int bestTime;        // ベストタイム
        public int correctNum;      // 正解数
        public int questionsNum;    // 挑戦数


        //　報酬ループ回避のため新規追加
        public Reward reward = new Reward();                                          // 報酬
        public ResponseUserInfo userInfo = new ResponseUserInfo();   // ユーザー情報
        public string middleItemName = "";
    }

    /// <summary>
    /// One row of a score ranking.
    /// </summary>
    public class MiniGameScoreInfo
    {
        public int rank;                // 順位
        public int score;               // スコアの数値
        public int isThisTime;          // 今回のプレイのスコアなら1　それ以外は0
    }

    // 統計
    public class Statistics
    {
        /// <summary>
        /// question starts as an empty string rather than null.
        /// </summary>
        public string question = "";
        public int missCount;   // ミスの数
        public float answerTime;   // 回答にかかった時間
        public int score;          // スコア
    }

    // 音素判定情報
    public class PhonemeInfo
    {
        /// <summary>
        /// phoneme starts as an empty string rather than null.
        /// </summary>
        public int part;            // 問題ID
        public bool isCorrect;      // 正解不正解
        public string phoneme = ""; // 音素
    }

    // 音素判定情報
    public class ChatGPTPhonemeInfo
    {
        /// <summary>
        /// Keeps PhonemeInfo's part and phoneme, drops isCorrect, and adds speechOrder and
        /// recognitionText; both strings start empty.
        /// </summary>
        public int part;            // 問題ID
        public int speechOrder;      // 音声順
        public string phoneme = ""; // 音素
        public string recognitionText = "";//認識文
    }

    // リトライ数
    public class SpeakFailed
    {
        /// <summary>
        /// Both counts default to 0 until assigned.
        /// </summary>
        public int failedPart;      // 問題ID
        public int failedCount;     // リトライ回数
    }

    // solvitra
    public class OrgGame // pract
    {
        /// <summary>
        /// All three fields are ints, timeUp included.
        /// </summary>
        public int Id;
        public int Count;
        public int timeUp;
    }

    /// <summary>
    /// scenarioJsonData starts as an empty string and dictList as an empty list.
    /// </summary>
    public class GuildQuestInfo
    {
        public string scenarioJsonData = "";
        public List<GuildQuestDictionary> dictList = new List<GuildQuestDictionary>();
    }

    public class GuildQuestDictionary
    {
        /// <summary>
        /// Both byte arrays have no initializer and stay null until assigned.
        /// </summary>
        public byte[] dictData;
        public byte[] dfaData;
    }
}
