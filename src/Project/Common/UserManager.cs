/*
 * Plain data holders for a user's status, currency, rewards, items, interior sets, collection
 * entries, profile, grade statistics, play history, presents and news. Each class exposes public
 * fields with defaults, so a new instance starts at zero, empty strings or the listed defaults
 * until server data is copied in. Only Reward carries logic, which chooses which of its two counts
 * to report.
 */
namespace Project.Common
{
    using System.Collections.Generic;

    using BestHTTP.JSON.LitJson;
    using UnityEngine;
    using UnityEngine.UI;

    public class ResponseUserInfo
    {
        public int level = 0;
        public int battery = 0;
        public int maxBattery = 0;
        public int batteryDate = 0;
        public int nowExp = 0;
        public int maxExp = 0;
        /// <summary>
        /// Each ResponseUserInfo gets its own Currency instance, so currency fields can be written
        /// without a null check; ProfileView.currency is created the same way.
        /// </summary>
        public Currency currency = new Currency();
        public string errorCode = "";
        public string errorMessage = "";
    }

    public class Currency
    {
        public int material = 0;
        public int gold = 0;
        public int iinePoint = 0;
    }

    /// <summary>
    /// ItemType counts up from Point = 1, so Interior is 2, Item is 3 and Icon is 4; PointType has
    /// Material 1 and Coin 2. GetNum compares the raw itemType integer rather than these enums.
    /// </summary>
    public class Reward
    {
        // 報酬の種類（itemType）: 1 ポイント、2 インテリア、3 アイテム、4 アイコン
        public enum ItemType { Point = 1, Interior, Item, Icon }
        // ポイントの種類（pointType）: 1 マテリアル、2 ゴールド
        public enum PointType { Material = 1, Coin }

        public int itemId = 0;
        public int itemType = 1;    //1: Item, 2: Gold, 3: IinePoint, 4: Exp, 5: Calorie
        public int itemNum = 0;
        public int pointType = 1;   //1: Item, 2: Gold, 3: IinePoint, 4: Exp, 5: Calorie
        public int pointNum = 0;
        public bool isGet = false;

        /// <summary>
        /// Returns pointNum only when itemType is 1 and itemNum for every other type; itemType 3
        /// with itemNum 5 gives 5, while itemType 1 with pointNum 200 gives 200 whatever itemNum
        /// holds.
        /// </summary>
        public int GetNum()
        {
            if (itemType != 1)
            {
                return itemNum;
            }
            return pointNum;
        }
    }

    public class Item
    {
        public int uniqueId = 0;
        public int itemId = 0;
        public int rarity = 0;
        public int category = 0;
        public int classification = 0;
        public int num = 0;
        /// <summary>
        /// Starts at 99 when no value is supplied, unlike the other counts, which start at 0.
        /// </summary>
        public int maxNum = 99;
        public string itemName = "";
        public string description = "";
        public int displayOrder;
    }

    public class MySet
    {
        public int mySetNo;
        public string mySetName = "";
        public string interiorData = "";
    }

    public class CollectionData
    {
        public int index = 0;  //bool配列の場所
        public int id = 0;  //何番のアイテムか
        public bool isOpen = false;  //手に入れたか
        public InteriorData.Category category = InteriorData.Category.NONE;
    }

    public class LevelUpReward
    {
        public int baseLevel;
        public int updateLevel;
        /// <summary>
        /// Created empty for each instance, so rewards can be added without first creating the
        /// list.
        /// </summary>
        public List<Reward> rewardList = new List<Reward>();
    }

    public class ProfileView
    {
        public int userLevel = 0;
        public int takeOverFlg = 0;
        public int isPurchase = 0;  //プレミアムパス所持フラグ（ルーム引継ぎ分けに使う）
        public int userIconId = 0;
        public int userIconNum = 0;
        public string userName = "";
        public string userCode = "";
        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        public List<Item> iconList = new List<Item>();
        public int iineCount = 0; //ステージ内で利用する

        public int storeCount = 1;

        public Currency currency = new Currency();
        /// <summary>
        /// Both ticket counts start at -1 rather than 0, so a value that was never set can be told
        /// apart from a real zero.
        /// </summary>
        public int remainingTicket = -1;
        public int exRemainingTicket = -1;
    }

    public class Grade
    {
        public int pronunciationEval;//発音問題正答率
        public int impressionEval;//感想問題正答率
        public int fluencyEval;//流暢さ問題正答率

        public int judgement;//ユーザー判断質問数正答率

        public int questPlayCount;//「クエスト」プレイ回数
        public int questClearCount;//「クエスト」クリア回数
        public int storyPlayCount;//「ストーリー」プレイ回数
        public int storyClearCount;//「ストーリー」クリア回数

        public int miniLessonPlayCount;//「ミニレッスン」プレイ回数
        public int miniLessonClearCount;//「ミニレッスン」クリア回数
        public int speechTrainingPlayCount;//「スピーチトレーニング」プレイ回数
        public int speechTrainingClearCount;//「スピーチトレーニング」クリア回数
        public int sayItPlayCount;//「Say it」プレイ回数
        public int sayItClearCount;//「Say it」クリア回数
        public int rolePlayPlayCount;//「ロールプレイ」プレイ回数
        public int rolePlayClearCount;//「ロールプレイ」クリア回数

        public int specialPlayCount;//「ミニコラム」プレイ回数
        public int specialClearCount;//「ミニコラム」クリア回数
    }

    public class History
    {
        public int contentCategory;         //コンテンツカテゴリ
        public string contentName = string.Empty;         //コンテンツ名
        public int mode;       //プレイモード
        public int pronunciation;       //発音得点
        public int impression;          //感情表現得点
        public int fluency;             //流暢さ得点
        public int talkScore;     //会話得点
        public int overall;          //総合得点
        public int playTime;      //プレイ時間
        public string correctNum = string.Empty;          //抽出正解数
    }

    public class PresentData
    {
        public int cellNo;          //プレゼントボックスのセル番号
        public int pageNo;          //プレゼントボックスのページ番号
        public int itemType;
        public int itemId;          //アイテム種別ID(Item:1～, Gold:2, Iinepoint:3, Exp:4, Calorie:5)
        public int itemNum;        //アイテム所持数
        public int pointType;       //種別(Item:1～, Gold:2, Iinepoint:3, Exp:4, Calorie:5)
        public int pointNum;       //所持数
        public string presentTitle = string.Empty;//受け取ったプレゼントの宛名
    }

    public class News
    {
        public bool isNew;
        public int newsType;
        public string updateDate;
        public string newsText;
        public string newsTitle;
    }
}
