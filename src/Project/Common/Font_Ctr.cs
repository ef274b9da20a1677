/*
 * Applies font, size and line spacing to UI Text elements from per-font CSV tables, looked up by a
 * scene ID and a text-location ID. Instance lazily finds or creates one persistent object. Only an
 * instance created there runs Init, which loads one table and one Font for each FontType below
 * MAX, preferring the asset-bundle table and falling back to Resources. SetFontParam resolves
 * which font type applies, scans that table for the first row matching both IDs and copies its
 * values onto the Text. The FNSC and LOC constants are the IDs callers pass and the CSV's scene
 * and location columns hold.
 */
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    public class Font_Ctr : MonoBehaviour
    {
        private const string FONT_DIRECTORY_PATH = "Font/";
        private const string INSTANCE_OBJ_NAME = "Font_Ctr";

        /// <summary>
        /// Indexed by fontID, so the order must follow FontType: index 0 is DEFAULT, index 1
        /// TEXT_BOOK.
        /// </summary>
        private readonly string[] FONT_PATHS = { "FOT-UDKakugo/FOT-UDKakugo_SmallPr6-R", "TT-UDDigikyoLatinRegular/TT-UDDigikyoLatin-R" };

        private static Font_Ctr instance = null;

        /// <summary>
        /// Parsed rows for each font type Init found a table for, in file order; types with no
        /// table have no key.
        /// </summary>
        private Dictionary<Font_Ctr.FontType, Font_Ctr.FontParam[]> isFontParamDatas = new Dictionary<FontType, FontParam[]>();
        /// <summary>
        /// Indexed by FontType value; its length must cover every type below MAX, as Init writes
        /// one slot per type.
        /// </summary>
        private Font[] _fonts = new Font[2];

        public static Font_Ctr Instance
        {
            get
            {

                if (instance != null)
                {
                    return instance;
                }

                // FindObjectOfType only searches active objects, so a disabled Font_Ctr in the
                // scene is not found.
                instance = FindObjectOfType(typeof(Font_Ctr)) as Font_Ctr;

                // Outside play mode nothing is created, so in the editor this returns null unless
                // one exists in the scene; a found instance is returned without Init being called
                // here.
                if (instance != null || Application.isPlaying == false)
                {
                    return instance;
                }


                var obj = new GameObject(INSTANCE_OBJ_NAME);
                // Kept across scene loads so the loaded tables survive scene changes.
                DontDestroyOnLoad(obj);
                instance = obj.AddComponent<Font_Ctr>();
                instance.Init();


                return instance;
            }
        }

        //シーンid
        public static readonly int FNSC_SIMULATION = 101;             //シミュレーション編
        /// <summary>
        /// These scene IDs are compared with the second CSV column in SetFontParam.
        /// </summary>
        public static readonly int FNSC_INTRODUCTION = 302;           //自己紹介編
        public static readonly int FNSC_READING = 403;                //音読編
        public static readonly int FNSC_PICTURE = 504;                //絵見て答える編
        public static readonly int FNSC_NUMBER = 505;                 //数を数える編
        public static readonly int FNSC_PRONUNCIATION = 506;          //発音編
        public static readonly int FNSC_GIVE_EXAMPLE = 507;           //例を言う編
        public static readonly int FNSC_TRANSLATION_WORDS = 508;      //言葉英日編
        public static readonly int FNSC_TRANSLATION_SENTENS = 509;    //文章英日編
        public static readonly int FNSC_TOEIC_QUIZ_1 = 510;           //TOEICクイズ1編 
        public static readonly int FNSC_TOEIC_QUIZ_2 = 511;           //TOEICクイズ2編
        public static readonly int FNSC_ROLE_PLAYING = 612;           //ロールプレイング編
        public static readonly int FNSC_INTERVIEW = 613;              //面接編
        public static readonly int FNSC_SENTENCE_SCRAMBLE = 714;      //文章並び替え編
        public static readonly int FNSC_LIGHTNING_GAME = 716;          //ライトニングゲーム編
        public static readonly int FNSC_MENU = 1001;                   //メニュー

        /// <summary>
        /// Each result-screen ID is its scene ID plus 2000 (101 becomes 2101), and each
        /// review-screen ID below is the scene ID plus 3000 (716 becomes 3716).
        /// </summary>
        public static readonly int FNSC_SIMULATION_RESULT = 2101;           //シミュレーション編 結果画面
        public static readonly int FNSC_INTRODUCTION_RESULT = 2302;         //自己紹介編 結果画面
        public static readonly int FNSC_READING_RESULT = 2403;              //音読編 結果画面
        public static readonly int FNSC_PICTURE_RESULT = 2504;              //絵見て答える編 結果画面
        public static readonly int FNSC_NUMBER_RESULT = 2505;               //数を数える編 結果画面
        public static readonly int FNSC_PRONUNCIATION_RESULT = 2506;        //発音編 結果画面
        public static readonly int FNSC_GIVE_EXAMPLE_RESULT = 2507;         //例を言う編 結果画面
        public static readonly int FNSC_TRANSLATION_WORDS_RESULT = 2508;    //言葉英日編 結果画面
        public static readonly int FNSC_TRANSLATION_SENTENS_RESULT = 2509;  //文章英日編 結果画面
        public static readonly int FNSC_TOEIC_QUIZ_1_RESULT = 2510;         //TOEICクイズ1編 結果画面
        public static readonly int FNSC_TOEIC_QUIZ_2_RESULT = 2511;         //TOEICクイズ2編 結果画面
        public static readonly int FNSC_ROLE_PLAYING_RESULT = 2612;         //ロールプレイング編 結果画面
        public static readonly int FNSC_INTERVIEW_RESULT = 2613;            //面接編 結果画面
        public static readonly int FNSC_SENTENCE_SCRAMBLE_RESULT = 2714;    //文章並び替え編 結果画面
        public static readonly int FNSC_LIGHTNING_GAME_RESULT = 2716;       //ライトニングゲーム編 結果画面

        public static readonly int FNSC_SIMULATION_REPEAT_RESULT = 3101;           //シミュレーション編 復習画面
        public static readonly int FNSC_INTRODUCTION_REPEAT_RESULT = 3302;         //自己紹介編 復習画面
        public static readonly int FNSC_READING_REPEAT_RESULT = 3403;              //音読編 復習画面
        public static readonly int FNSC_PICTURE_REPEAT_RESULT = 3504;              //絵見て答える編 復習画面
        public static readonly int FNSC_NUMBER_REPEAT_RESULT = 3505;               //数を数える編 復習画面
        public static readonly int FNSC_PRONUNCIATION_REPEAT_RESULT = 3506;        //発音編 復習画面
        public static readonly int FNSC_GIVE_EXAMPLE_REPEAT_RESULT = 3507;         //例を言う編 復習画面
        public static readonly int FNSC_TRANSLATION_WORDS_REPEAT_RESULT = 3508;    //言葉英日編 復習画面
        public static readonly int FNSC_TOEIC_QUIZ_1_REPEAT_RESULT = 3510;         //TOEICクイズ1編 復習画面
        public static readonly int FNSC_TOEIC_QUIZ_2_REPEAT_RESULT = 3511;         //TOEICクイズ2編 復習画面
        public static readonly int FNSC_ROLE_PLAYING_REPEAT_RESULT = 3612;         //ロールプレイング編 復習画面
        public static readonly int FNSC_INTERVIEW_REPEAT_RESULT = 3613;            //面接編 復習画面
        public static readonly int FNSC_SENTENCE_SCRAMBLE_REPEAT_RESULT = 3714;    //文章並び替え編 復習画面
        public static readonly int FNSC_LIGHTNING_GAME_REPEAT_RESULT = 3716;       //ライトニングゲーム編 復習画面


        // 下記使用しているシーンのみ
        //テキスト位置
        public static readonly int LOC_TITLE = 101;                           // タイトル

        /// <summary>
        /// Location IDs are compared with the third CSV column; a row applies only when both its
        /// scene and location match, so one location ID serves many scenes.
        /// </summary>
        public static readonly int LOC_UP_WINDOW_NAME = 201;                  // 上ウィンドウ ネームプレート
        public static readonly int LOC_UP_WINDOW_ENG = 202;                   // 上ウィンドウ 英文
        public static readonly int LOC_UP_WINDOW_JPN = 203;                   // 上ウィンドウ 和文

        public static readonly int LOC_DOWN_WINDOW_1PC_ENG = 204;             // 下部ウィンドウ回答選択肢 英文1行
        public static readonly int LOC_DOWN_WINDOW_1PC_JPN = 205;             // 下部ウィンドウ回答選択肢 和文1行
        public static readonly int LOC_DOWN_WINDOW_2PC1_ENG = 206;            // 下部ウィンドウ回答選択肢2行 英文1行目
        public static readonly int LOC_DOWN_WINDOW_2PC1_JPN = 207;            // 下部ウィンドウ回答選択肢2行 和文1行目
        public static readonly int LOC_DOWN_WINDOW_2PC2_ENG = 208;            // 下部ウィンドウ回答選択肢2行 英文2行目
        public static readonly int LOC_DOWN_WINDOW_2PC2_JPN = 209;            // 下部ウィンドウ回答選択肢2行 和文2行目
        public static readonly int LOC_DOWN_WINDOW_3PC1_ENG = 210;            // 下部ウィンドウ回答選択肢3行 英文1行目
        public static readonly int LOC_DOWN_WINDOW_3PC1_JPN = 211;            // 下部ウィンドウ回答選択肢3行 和文1行目
        public static readonly int LOC_DOWN_WINDOW_3PC2_ENG = 212;            // 下部ウィンドウ回答選択肢3行 英文2行目
        public static readonly int LOC_DOWN_WINDOW_3PC2_JPN = 213;            // 下部ウィンドウ回答選択肢3行 和文2行目
        public static readonly int LOC_DOWN_WINDOW_3PC3_ENG = 214;            // 下部ウィンドウ回答選択肢3行 英文3行目
        public static readonly int LOC_DOWN_WINDOW_3PC3_JPN = 215;            // 下部ウィンドウ回答選択肢3行 和文3行目

        public static readonly int LOC_DOWN_MESSAGE = 216;                    // 下部ウィンドウ メッセージ（正解/不正解）
        public static readonly int LOC_DOWN_ANSWER = 217;                     // 下部ウィンドウ 答え

        public static readonly int LOC_BOARD_TIME = 218;                      // 残り時間ボード
        public static readonly int LOC_BOARD_HINT = 219;                      // ヒントボード
        public static readonly int LOC_BOARD_Q_TEXT = 220;                    // ボード上部の出題文

        public static readonly int LOC_TALK_LOG_NAME = 221;                   // 会話ログ名前
        public static readonly int LOC_TALK_LOG_TEXT_EN = 222;                // 会話ログテキスト英語
        public static readonly int LOC_TALK_LOG_TEXT_JP = 223;                // 会話ログテキスト日本語
        public static readonly int LOC_TALK_LOG_TEXT_ALL = 224;               // 会話ログモードテキスト全部 
        public static readonly int LOC_TALK_LOG_PLAYER_TEXT_EN = 225;         // プレイヤー会話ログテキスト英語
        public static readonly int LOC_TALK_LOG_PLAYER_TEXT_JP = 226;         // プレイヤー会話ログテキスト日本語
        public static readonly int LOC_TALK_LOG_MONOLOGUE_TEXT = 227;         // つぶやきログテキスト

        public static readonly int LOC_SENTENCE_QUES = 301;                   // 文章並べ替え 設問・リード文
        public static readonly int LOC_SENTENCE_EXPLAIN = 302;                // 文章並べ替え 説明文
        public static readonly int LOC_SENTENCE_WORD = 303;                   // 文章並べ替え ワード
        public static readonly int LOC_SENTENCE_ANSWER = 304;                 // 文章並べ替え 回答文
        public static readonly int LOC_SENTENCE_ANSWER_JPN = 305;             // 文章並べ替え 和訳回答文

        public static readonly int LOC_TOUCH_QUES = 401;                      // タッチ答え 設問
        public static readonly int LOC_TOUCH_TEXT = 402;                      // タッチ答え テキスト

        public static readonly int LOC_RESULT_EVAL_SCENE_NAME = 501;          // 結果評価画面のシーン名
        public static readonly int LOC_RESULT_EVAL_TOPIC_NAME = 502;          // 結果評価画面のトピック名
        public static readonly int LOC_RESULT_EVAL_CHARA_WORDS_JPN = 503;     // 結果評価画面のキャラの言葉(日本語)
        public static readonly int LOC_RESULT_EVAL_SCORE1 = 504;     // 結果評価画面のスコア1 経過時間
        public static readonly int LOC_RESULT_EVAL_COMBOMAX = 505;     // 結果評価画面のスコア2 コンボ数
        public static readonly int LOC_RESULT_EVAL_SCORE2 = 506;     // 結果評価画面のスコア2 コンボ数

        public static readonly int LOC_RESULT_EVAL_QNUM = 507;     // 結果評価画面のスコア3 100秒獲得問題数
        public static readonly int LOC_RESULT_EVAL_SCORE3 = 508;     // 結果評価画面のスコア3 100秒獲得問題数

        public static readonly int LOC_RESULT_REV_QUESTION_TEXT_ENG = 601;     // 結果復習画面の問題文英語
        public static readonly int LOC_RESULT_REV_QUESTION_TEXT_JPN = 602;     // 結果復習画面の問題文日本語
        public static readonly int LOC_RESULT_REV_ANSWER_TEXT_ENG = 603;       // 結果復習画面の答え文英語
        public static readonly int LOC_RESULT_REV_ANSWER_TEXT_JPN = 604;       // 結果復習画面の答え文日本語
        public static readonly int LOC_RESULT_REV_YOUR_ANSWER_TEXT_ENG = 605;  // 結果復習画面のあなたの回答文英語
        public static readonly int LOC_RESULT_REV_YOUR_ANSWER_TEXT_JPN = 606;  // 結果復習画面のあなたの回答文日本語
        public static readonly int LOC_RESULT_REV_CLEAR_TIME = 607;            // 結果復習画面のクリア時間

        //フォント種類
        //Assets/ToolSystem/UGUI_UI/Scripts/UI/CenterContainer.cs
        //Assets/ToolSystem/UGUI_UI/Scripts/UI/CenterContainerMenu.cs
        //PlayData.Instance.fontIDによって切り替える
        public enum FontType
        {
            /// <summary>
            /// Never used as a dictionary key; SetFontParam swaps it for PlayData.Instance.fontID
            /// before the lookup.
            /// </summary>
            AUTO = -1,     //自動 (初期化時に使われる)
            DEFAULT = 0, // おもてなCity フォント
            TEXT_BOOK = 1, // 教科書DCP
            /// <summary>
            /// Bound of Init's loop, so it equals the number of fonts and tables loaded, currently
            /// two.
            /// </summary>
            MAX    // MAX
        }

        // パラメータ内構成
        public class FontParam
        {
            /// <summary>
            /// Init fills these from the CSV columns in the order id, scene, textLocation,
            /// fontSize, lineSpacing, fontApplication.
            /// </summary>
            public int id, scene, textLocation, fontSize, fontApplication; //fontApplication => 0：自フォント適応、それ以外：初期フォント（おもてな）を適応
            public float lineSpacing;
        }

        // パラメータ初期化
        private void Init()
        {
            // Cleared first because the Add below throws on a key that already exists.
            isFontParamDatas.Clear();

            for (int fontID = 0; fontID < (int)FontType.MAX; fontID++)
            {


                TextAsset textAsset = new TextAsset();
                //アセットバンドル取得
                textAsset = DataManager.Instance.GetFontParam(fontID);

                //取得失敗時はローカルから読み込み
                if (textAsset == null)
                {
                    Debug.Log("アセットバンドルに存在しない為ローカルからロード");
                    // The fallback path carries the numeric type: fontID 1 loads
                    // "Font/FontValue_org_1".
                    textAsset = Resources.Load("Font/FontValue_org_" + fontID) as TextAsset;
                }

                if (textAsset == null)
                {
                    // With neither table found, the type gets no dictionary entry and no Font, and
                    // SetFontParam redirects requests for it to DEFAULT.
                    continue;
                }

                //フォントの取得

                List<string[]> csvDatas = new List<string[]>(); // csvの中身を入れるリスト;

                // Fonts come from Resources only, even when the table came from the asset bundle;
                // a failed load leaves this slot null.
                _fonts[fontID] = Resources.Load(FONT_DIRECTORY_PATH + FONT_PATHS[fontID]) as Font;


                StringReader reader = new StringReader(textAsset.text);

                // Every line becomes a row, blank lines included; a row with fewer than six fields
                // or a non-numeric field makes the parsing below throw and ends Init.
                while (reader.Peek() > -1)
                {
                    string line = reader.ReadLine(); // 一行ずつ読み込み
                    Debug.Log("line:" + line);
                    csvDatas.Add(line.Split(new char[] { ',' })); // , 区切りでリストに追加
                }

                List<FontParam> fontParam = new List<FontParam>();
                for (int i = 0; i < csvDatas.Count; i++)
                {

                    // Example row "1,101,201,24,1.0,0" maps to id 1, scene 101, location 201, size
                    // 24, spacing 1.0 and fontApplication 0.
                    FontParam fp = new FontParam();
                    fp.id = int.Parse(csvDatas[i][0]);
                    fp.scene = int.Parse(csvDatas[i][1]);
                    fp.textLocation = int.Parse(csvDatas[i][2]);
                    fp.fontSize = int.Parse(csvDatas[i][3]);
                    fp.lineSpacing = float.Parse(csvDatas[i][4]);
                    fp.fontApplication = int.Parse(csvDatas[i][5]);

                    fontParam.Add(fp);
                }

                // Adding 0 to the cast leaves a FontType, so the key is the font type itself.
                isFontParamDatas.Add((FontType)fontID + 0, fontParam.ToArray());

            }
        }

        //外部のスクリプトから呼び出し scene、textLocationは自分のシーンIDとテキスト位置の数とパラメータで相違点がないか確認に使用
        public bool SetFontParam(Text _text, int _sceneID, int _textLocationID, FontType _fontType = FontType.AUTO)
        {
            bool isResult = false;

            // Resolution order, traced: an organization user with fontID 1 passing AUTO gets
            // TEXT_BOOK; the same user with isOrganization false gets DEFAULT before AUTO is even
            // checked.
            if (PlayData.Instance.isOrganization == false)
            {
                _fontType = FontType.DEFAULT;
            }

            //AUTOの場合はPlayerpref記録から判別
            if (_fontType == FontType.AUTO)
            {
                // The stored ID is cast without range checking; a value with no table, such as 5,
                // is caught by the check below.
                _fontType = (FontType)PlayData.Instance.fontID;
            }

            //なかった場合はおもてなフォント
            if (!isFontParamDatas.ContainsKey(_fontType))
            {
                Debug.LogError("存在しないフォントを指定しています _fontType:" + _fontType.ToString());
                // If DEFAULT itself has no table, the indexer in the loop below throws
                // KeyNotFoundException.
                _fontType = FontType.DEFAULT;
                isResult = false;
            }

            foreach (FontParam fp in isFontParamDatas[_fontType])
            {
                // Only the first matching row counts, so a duplicated scene and location pair
                // later in the file has no effect.
                if (fp.scene == _sceneID && fp.textLocation == _textLocationID)
                {
                    // Example: a TEXT_BOOK row with fontApplication 1 gives the DEFAULT font but
                    // TEXT_BOOK's size and line spacing.
                    if (fp.fontApplication == 0)
                    {
                        _text.font = _fonts[(int)_fontType];
                    }
                    else
                    {
                        _text.font = _fonts[0];
                    }
                    // Size and spacing always come from the matched row, whichever font was
                    // chosen.
                    _text.fontSize = fp.fontSize;
                    _text.lineSpacing = fp.lineSpacing;
                    return true;
                }
            }
            Debug.LogError("パラメータ内に該当するフォントパラメータが存在しない\n" + "_textName:" + _text.name + " _sceneID:" + _sceneID.ToString() + " _textLocationID:" + _textLocationID.ToString());
            // No match leaves the Text untouched and returns false.
            return isResult;
        }

    }
}
