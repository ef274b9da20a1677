/*
 * Defines the sentence categories and their display names, and loads the sentence master CSV into
 * one list per category. SentenceManager.Instance creates the singleton and loads the data on
 * first access. Each list begins with a label row named after its category, followed by the CSV
 * rows whose category code maps to it. The dictionary is static and public, so code that reads
 * isDatas directly sees it empty until Instance has been accessed once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Project.Home
{
    public class SentenceData
    {
        public enum Category
        {
            Tell = 0,           //基本センテンス
            Description,        //説明する
            Apologize,          //あやまる
            Rejoice,            //よろこぶ
            Confirmation,       //確認
            Dissatisfaction,    //不満
            Plans,              //予定
            PermissionCasual,   //許可（カジュアル）
            PermissionPolite,   //許可（丁寧）
            RequestCasual,      //依頼（カジュアル）
            RequestPolite,      //依頼（丁寧）
            Proposal,           //提案する
            /// <summary>
            /// Non means "no category", and its value, 12, is also the count of real categories
            /// that the screens use as a loop bound.
            /// </summary>
            Non,                //データなし
        }

        //カテゴリ文字列で返す
        public static string GetCategoryName(SentenceData.Category category)
        {
            // Non and any value without a case return this empty string.
            string categoryName = string.Empty;
            switch (category)
            {
                case Category.Tell: categoryName = "伝える"; break;
                case Category.Description: categoryName = "説明する"; break;
                case Category.Apologize: categoryName = "あやまる"; break;
                case Category.Rejoice: categoryName = "よろこぶ"; break;
                case Category.Confirmation: categoryName = "確認"; break;
                case Category.Dissatisfaction: categoryName = "不満"; break;
                case Category.Plans: categoryName = "予定"; break;
                case Category.PermissionCasual: categoryName = "許可(カジュアル)"; break;
                case Category.PermissionPolite: categoryName = "許可(丁寧)"; break;
                case Category.RequestCasual: categoryName = "依頼(カジュアル)"; break;
                case Category.RequestPolite: categoryName = "依頼(丁寧)"; break;
                case Category.Proposal: categoryName = "提案する"; break;
                case Category.Non: categoryName = ""; break;
            }

            return categoryName;
        }

        //カテゴリ列挙で返す
        public static SentenceData.Category GetCategory(string category)
        {
            // Codes are one-based: "1" maps to Tell (0) and "12" to Proposal (11); anything else,
            // including null, gives Non.
            SentenceData.Category sentenceCategory = Category.Non;
            switch (category)
            {
                case "1": sentenceCategory = Category.Tell; break;
                case "2": sentenceCategory = Category.Description; break;
                case "3": sentenceCategory = Category.Apologize; break;
                case "4": sentenceCategory = Category.Rejoice; break;
                case "5": sentenceCategory = Category.Confirmation; break;
                case "6": sentenceCategory = Category.Dissatisfaction; break;
                case "7": sentenceCategory = Category.Plans; break;
                case "8": sentenceCategory = Category.PermissionCasual; break;
                case "9": sentenceCategory = Category.PermissionPolite; break;
                case "10": sentenceCategory = Category.RequestCasual; break;
                case "11": sentenceCategory = Category.RequestPolite; break;
                case "12": sentenceCategory = Category.Proposal; break;
                default: sentenceCategory = Category.Non; break;
            }

            return sentenceCategory;
        }
    }

    public class SentenceManager
    {
        private static SentenceManager instance = null;
        public static SentenceManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // instance is assigned before LoadData runs, so later accesses never load
                    // again, even if this load found no CSV.
                    instance = new SentenceManager();
                    LoadData();
                }
                return instance;
            }
        }

        public static Dictionary<SentenceData.Category, List<SentenceNodeNodeData>> isDatas = new Dictionary<SentenceData.Category, List<SentenceNodeNodeData>>();

        public Dictionary<SentenceData.Category, List<SentenceNodeNodeData>> GetData() { return isDatas; }

        private static void LoadData()
        {
            // The dictionary is cleared first, because Add below would throw for a category that
            // is already present.
            isDatas.Clear();
            TextAsset csv = Project.Common.DataManager.Instance.GetSentenceMaster();

            // If no CSV asset comes back, nothing is added and the dictionary stays empty.
            if (csv)
            {
                List<string[]> Lines = new List<string[]>();
                var Reader = new System.IO.StringReader(csv.text);

                while (Reader.Peek() > -1) // -1は終端文字
                {
                    string line = Reader.ReadLine(); // 一行ずつ読み込む
                    // Fields are split on a quote-comma-quote sequence, and the outer quotes are
                    // then trimmed from the first and last fields; for example,
                    // "5","1","Hi","やあ","v1" gives 5, 1, Hi, やあ and v1.
                    string[] fields = line.Split(new string[] { "\",\"" }, System.StringSplitOptions.None);
                    fields[0] = fields[0].TrimStart('"');
                    fields[fields.Length - 1] = fields[fields.Length - 1].TrimEnd('"');
                    Lines.Add(fields);
                }

                //カテゴリ登録
                for (int i = 0; i < (int)SentenceData.Category.Non; i++)
                {
                    SentenceData.Category category = (SentenceData.Category)i;
                    List<SentenceNodeNodeData> list = new List<SentenceNodeNodeData>();
                    // The label row has ID 0, status lavel, the category name as its Japanese text
                    // and an empty English text.
                    SentenceNodeNodeData element = new SentenceNodeNodeData();
                    element.isID = 0;
                    element.isStatus = SentenceNodeNodeData.Status.lavel;
                    element.isJp = SentenceData.GetCategoryName(category);
                    element.isEn = "";
                    list.Add(element);

                    isDatas.Add(category, list);
                }

                //データ登録
                for (int i = 3; i < Lines.Count; i++)
                {
                    // The first three lines are skipped. The columns are read as ID, category
                    // code, English, Japanese and audio file name.
                    SentenceNodeNodeData element = new SentenceNodeNodeData();

                    int id = 0;
                    // An ID that fails to parse leaves id at 0, the same ID the label rows use.
                    int.TryParse(Lines[i][0], out id);
                    element.isID = id;
                    element.isStatus = SentenceNodeNodeData.Status.NormalOff;
                    element.isEn = Lines[i][2];
                    element.isJp = Lines[i][3];
                    element.fileName = Lines[i][4];

                    SentenceData.Category category = SentenceData.GetCategory(Lines[i][1]);
                    // Rows with an unknown category code are dropped.
                    if (category != SentenceData.Category.Non) { isDatas[category].Add(element); }
                }
            }
        }
    }
}
