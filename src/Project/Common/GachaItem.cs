using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using BestHTTP;
using Newtonsoft.Json;

namespace Project.Common
{
    /// <summary>
    /// ガチャ情報
    /// </summary>
    public class GachaItem
    {
        /// <summary>
        /// ガチャID
        /// </summary>
        public int gachaID;

        /// <summary>
        /// ガチャアイテムのリスト
        /// </summary>
        public List<int> itemID = new List<int>();
        
        /// <summary>
        /// ガチャ名
        /// </summary>
        public string gachaName;
        
        /// <summary>
        /// gachaListのinfoType:1の時に有効
        /// 1:初期ガチャ,2:通常ガチャ,3:プレミアムガチャで使用している
        /// </summary>
        public int type;
        /// <summary>
        /// 1回価格
        /// </summary>
        public int simplePrice;
        /// <summary>
        /// 10回価格
        /// </summary>
        public int continuousPrice;
        /// <summary>
        /// ガチャイメージの画像ID
        /// </summary>
        public int imageID;
        /// <summary>
        /// 表示順
        /// </summary>
        public int displayOrder;
        /// <summary>
        /// 初期選択時の表示を行うか
        /// 0:表示しない 1:表示する
        /// </summary>
        public int initalSelectionflg;
        /// <summary>
        /// ガチャの終了時間
        /// </summary>
        public int endTime;
    }
}
