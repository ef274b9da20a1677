/*
 * Holds a deserialized bundle manifest and derives from it the bundles still to download and the
 * stale cache files to remove. init indexes entries by name for GetHash. MakeDownloardList filters
 * entries by the current PlayData mode and checks each against the cache, filling the download
 * list that the size and count getters read. DeleteList compares the cache directory with the
 * manifest's name_hash file names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Newtonsoft.Json;

namespace Project.Common
{
    [Serializable]
    // バンドル情報クラス
    public class AssetBundleInfoList
    {
        public int termReServer;

        //バージョン
        public int version = 100;

        //期間限定バージョン
        public int termVersion = 100;

        //動画URLのサーバーバージョン
        public int termVersionServer = 100;

        [Serializable]
        public class AssetBundleInfo
        {
            // サイズ
            public long isSize;
            public bool isPack;
            // ダウンロード対象外
            public bool isNonDL;
            public bool isStreamingAssets;
            // HASH
            public string isHath="";
            public string isName="";
        }
        // リスト
        public List<AssetBundleInfo> lists = new List<AssetBundleInfo>();
        // Dictionary
        public Dictionary<string, AssetBundleInfo> isAssetBundleInfoDictionary =
        new Dictionary<string, AssetBundleInfo>();

        /// <summary>
        /// Builds the name lookup GetHash uses; Dictionary.Add throws on a duplicate name, so
        /// calling this twice, or two entries sharing a name, raises an exception.
        /// </summary>
        public void init()
        {
            for (int i = 0; i < lists.Count; i++)
            {
                isAssetBundleInfoDictionary.Add(lists[i].isName, lists[i]);
            }
        }
        // ダウンロード対象のリストを作る
        public IEnumerator MakeDownloardList()
        {
            // Work starts one frame late; the list is then cleared and rebuilt, so the getters see
            // partial results until the coroutine ends.
            yield return null;

            isDownloadlists.Clear();

            // 待機処理開始時間を取得
            Stopwatch astopwatch = new Stopwatch();
            astopwatch.Start();
            // Time slicing: once more than 40 ms pass since the last yield, the loop yields a
            // frame and moves the deadline 40 ms ahead, spreading a long manifest over several
            // frames.
            long apreviousTime = astopwatch.ElapsedMilliseconds + 40;

            for (int i = 0; i < lists.Count; i++)
            {
                // ロード対象外のものはスキップ                
                bool aBreak = false;
                // Voice text mode skips vdd_0; otherwise the three other voice bundles are skipped
                // instead.
                if (PlayData.Instance.isVoiceText){
                    if ("vdd_0".Equals(lists[i].isName)) aBreak = true;
                } else {
                    if ("vdt_0".Equals(lists[i].isName)) aBreak = true;
                    if ("vdd_j_0".Equals(lists[i].isName)) aBreak = true;
                    if ("vdd_p_0".Equals(lists[i].isName)) aBreak = true;
                } 
                if (PlayData.Instance.isOrganization)
                {
                    if (lists[i].isName.StartsWith("org_"))
                    {
                        // Only org bundles under the matching prefix are kept, and the trailing
                        // underscore keeps IDs apart: with teaching materials ID 1 the prefix
                        // org_1_ keeps org_1_a but skips org_12_a. With ID 0 the prefix uses the
                        // organization and affiliation IDs.
                        if (PlayData.Instance.isTeachingMaterialsID != 0) //教務コンテンツの場合
                        {
                            string aName = "org_" + PlayData.Instance.isTeachingMaterialsID.ToString() +  "_";
                            if (!lists[i].isName.StartsWith(aName)) aBreak = true;
                        }
                        else //看板コンテンツの場合
                        {
                            string aName = "org_" + PlayData.Instance.isOrganizationID.ToString() + "_" + PlayData.Instance.isAffiliationID.ToString() + "_";
                            if (!lists[i].isName.StartsWith(aName)) aBreak = true;
                        }
                    }
                    // In organization mode these prefixes are excluded whatever the IDs.
                    if (lists[i].isName.StartsWith("int_")
                    || lists[i].isName.StartsWith("lg_")
                    || lists[i].isName.StartsWith("minigame_project_")
                    || lists[i].isName.StartsWith("sayit_")
                    || lists[i].isName.StartsWith("sayitpack1_")
                    || lists[i].isName.StartsWith("sayitpack2_")
                    || lists[i].isName.StartsWith("sayitpack3_")
                    || lists[i].isName.StartsWith("sayitpack4_")
                    || lists[i].isName.StartsWith("sayitpack5_")
                    || lists[i].isName.StartsWith("sc_")
                    || lists[i].isName.StartsWith("scpack1_")
                    || lists[i].isName.StartsWith("scpack2_")
                    || lists[i].isName.StartsWith("scpack3_")
                    || lists[i].isName.StartsWith("scpack4_")
                    || lists[i].isName.StartsWith("scpack5_")
                    || lists[i].isName.StartsWith("scpack6_")
                    || lists[i].isName.StartsWith("scpack7_")
                    || lists[i].isName.StartsWith("scpack8_")
                    || lists[i].isName.StartsWith("scs_")
                    || lists[i].isName.StartsWith("scsp_")
                    || lists[i].isName.StartsWith("sct_")
                    || lists[i].isName.StartsWith("spkngtr_")
                    || lists[i].isName.StartsWith("spkngtpack1_")
                    || lists[i].isName.StartsWith("spkngtpack2_")
                    || lists[i].isName.StartsWith("spkngtpack3_")
                    || lists[i].isName.StartsWith("spkngtpack4_")
                    || lists[i].isName.StartsWith("spkngtpack5_")
                    || lists[i].isName.StartsWith("spkngtpack6_")
                    || lists[i].isName.StartsWith("spkngtpack7_")
                    || lists[i].isName.StartsWith("spkngtpack8_")
                    || lists[i].isName.StartsWith("srp_")
                    || lists[i].isName.StartsWith("icon_")
                    || lists[i].isName.StartsWith("selectlist_")
                    || lists[i].isName.StartsWith("im_")
                    || lists[i].isName.StartsWith("phonicsfestival_ans")
                    || lists[i].isName.StartsWith("phonicsfestival_ap")) 
                    {
                        aBreak = true;
                    }
                }
                else
                {
                    // Outside organization mode every org_ bundle is excluded.
                    if(lists[i].isName.StartsWith("org_")) aBreak = true;
                }
                if (lists[i].isNonDL) aBreak = true;

                // ロード対象外で無ければ
                if (!aBreak)
                {
                    // HasCache may rename an older unsuffixed file as it checks, so this pass also
                    // moves files to the hashed naming; entries already cached are not added.
                    if (!AssetBundleCacheManager.HasCache(lists[i].isName, Hash128.Parse(lists[i].isHath)))
                    {
                        isDownloadlists.Add(lists[i]);
                    }
                }
                
                // ローディング
                if (astopwatch.ElapsedMilliseconds > apreviousTime)
                {
                    apreviousTime = astopwatch.ElapsedMilliseconds + 40;
                    yield return null;
                }
            }
        }
        // ダウンロード対象のリスト
        public List<AssetBundleInfo> isDownloadlists = new List<AssetBundleInfo>();
        // キャッシュから削除するファイルリスト
        public List<string> isDeleteFiles = new List<string>();
        // 削除リストセッティング
        public List<string> DeleteList()
        {
            // Starts from every file name in the cache directory and removes each manifest entry's
            // name_hash name; what remains, such as files for old hashes or unsuffixed files, is
            // stored and returned, but nothing is deleted here.
            isDeleteFiles.Clear();
            List<string> aAllFiles = GetFileList();
            for (int i = 0; i < lists.Count; i++)
            {
                string aAssetName = lists[i].isName + "_" + lists[i].isHath;
                if (aAllFiles.Contains(aAssetName))
                {
                    aAllFiles.Remove(aAssetName);
                }
            }
            isDeleteFiles = aAllFiles;
            return isDeleteFiles;

        }
        // 全キャッシシュファイルを取得
        public List<string> GetFileList()
        {
            var aDeleteFileList = new List<string>();
            var aBundlePath = FileUtil.GetCachePath();
            if (System.IO.Directory.Exists(aBundlePath))
            {
                foreach (var file in System.IO.Directory.GetFiles(aBundlePath))
                {
                    // GetFiles returns paths that begin with the given directory, so cutting its
                    // length plus one separator leaves the bare file name; only the top directory
                    // is listed, and a missing directory gives an empty list.
                    var aFileName = file.Substring(aBundlePath.Length + 1);
                    aDeleteFileList.Add(aFileName);
                }
            }
            return aDeleteFileList;
        }
        // ハッシュ値の取得
        public Hash128 GetHash(string name)
        {
            // Before init, or for an unknown name, this returns a default-constructed Hash128
            // instead of failing.
            Hash128 aHash;
            aHash = new Hash128();
            if (isAssetBundleInfoDictionary.ContainsKey(name))
            {
                aHash = Hash128.Parse(isAssetBundleInfoDictionary[name].isHath);
            }
            return aHash;
        }

        /// <summary>
        /// Sums isSize over the pending downloads; both getters reflect the list from the last
        /// MakeDownloardList run.
        /// </summary>
        public long GetDownloadMaxSize()
        {
            long aDownloadMaxSize = 0;
            for (int i = 0; i < isDownloadlists.Count; i++)
            {
                aDownloadMaxSize += isDownloadlists[i].isSize;
            }
            return aDownloadMaxSize;
        }
        public int GetDownloadMaxNum()
        {
            return isDownloadlists.Count;
        }
    }
}
