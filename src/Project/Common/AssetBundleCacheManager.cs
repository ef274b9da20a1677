/*
 * Keeps downloaded asset bundles in a local cache directory, each file named bundle name,
 * underscore, hash, and starting with the hash text as a header before the bundle bytes. Save
 * writes that layout, and Load checks the header against the expected hash before opening the
 * bundle past it. HasCache reports whether such a file exists, renaming an older file stored under
 * the bare bundle name once its header matches. LoadOrDownload tries the cache and otherwise runs
 * the retrying download coroutine, whose result reaches the caller only through callbacks; nothing
 * here writes downloaded bytes to the cache.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Project.Common
{
    // バンドル
    public class AssetBundleCacheManager : MonoBehaviour
    {
        // インスタンス
        private static AssetBundleCacheManager instance;
        /// <summary>
        /// Lazily finds an existing component in the scene, and in play mode otherwise adds one to
        /// the PlayData object; outside play mode with none in the scene it returns null, and the
        /// next call searches again.
        /// </summary>
        public static AssetBundleCacheManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType(typeof(AssetBundleCacheManager)) as AssetBundleCacheManager;
                    if (instance == null && Application.isPlaying)
                    {
                        instance = PlayData.Instance.gameObject.AddComponent<AssetBundleCacheManager>();
                    }
                }
                return instance;
            }
        }

        // キャッシュファイルパス取得
        public static string GetPath(string assetBundleName)
        {
            return FileUtil.GetCachePath() + "/" + assetBundleName;
        }

        // キャッシュがあれば true
        public static bool HasCache(string assetBundleName, Hash128 hash)
        {
            // Hashed file name: only the length is checked, so any file at least as long as the
            // header counts as cached without its contents being read.
            var fileTemp = new System.IO.FileInfo($"{GetPath(assetBundleName + "_" + hash.ToString())}");
            if (fileTemp.Exists)
            {
                try
                {
                    var hashBytes = System.Text.Encoding.UTF8.GetBytes(hash.ToString());
                    if (fileTemp.Length < hashBytes.Length)
                    {
                        return false;
                    }
                    return true;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    return false;
                }
            }
            // Older file named without the hash: its first bytes must equal the hash text, and a
            // match renames it to the hashed name so later checks take the path above.
            var file = new System.IO.FileInfo($"{GetPath(assetBundleName)}");
            if (file.Exists)
            {
                try
                {
                    var hashBytes = System.Text.Encoding.UTF8.GetBytes(hash.ToString());
                    var cacheHashBytes = new byte[hashBytes.Length];
                    using (var fs = file.OpenRead())
                    {
                        if (fs.Read(cacheHashBytes, 0, cacheHashBytes.Length) != hashBytes.Length)
                        {
                            return false;
                        }
                    }
                    
                    // With an invalid hash the header is not compared, and the unsuffixed file is
                    // accepted where it is, without renaming.
                    if (hash.isValid)
                    {
                        if (cacheHashBytes.SequenceEqual(hashBytes))
                        {
                            // 正常にファイル名にhashを含むファイルを取得できた
                            file.MoveTo($"{GetPath(assetBundleName + "_" + hash.ToString())}");
                        }
                        else
                        {
                            return false;
                        }
                    }
                    return true;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    return false;
                }
            }
            return false;
        }

        // ファイルがない場合は非同期で取得する
        IEnumerator LoadAsync(
            string url,
            UnityAction<UnityWebRequest> onComplete,
            UnityAction<UnityWebRequest> onFailed,
            UnityAction<UnityWebRequest> onTimeOut,
            UnityAction<UnityWebRequest> onRuntime,
            float inTimeOut = 5f)
        {
            var www = new UnityWebRequest();
            var isTimeOut = false;
            // Up to six attempts, each with a fresh request; the loop stops after the first
            // attempt whose request reports done.
            for (var i = 0; i < 6; i++)
            {
                // Appends a second-resolution timestamp parameter so each attempt's URL differs,
                // using & when the URL already has a query and ? otherwise.
                var cacheUrl = url + (url.Contains("?") ? "&" : "?") + "t=" + DateTime.Now.ToString("yyyyMMddHHmmss");

                www = UnityWebRequest.Get(cacheUrl);
                isTimeOut = false;
                var time = 0f;
                var progress = 0f;
                www.SendWebRequest();
                while (!www.isDone)
                {
                    // A timeout of 0 disables stall detection. Otherwise time adds up frame time
                    // only while downloadProgress stays unchanged and resets when it moves, so
                    // with the default 5 seconds a slow but moving download never times out, but
                    // five seconds without progress does.
                    if (0.0f != inTimeOut)
                    {
                        // ダウンロード途中で停止した場合

                        if (progress == www.downloadProgress)
                        {
                            // 無通信の時間を計測
                            time += Time.deltaTime;
                            // 一定時間無通信のタイムアウト判定
                            if (time >= inTimeOut) isTimeOut = true;
                        }
                        else
                        {
                            // 何かしら通信している
                            time = 0f;
                        }
                        progress = www.downloadProgress;
                    }
                    // A stalled attempt is aborted; the outer loop retries only if the aborted
                    // request does not report done.
                    if (isTimeOut)
                    {
                        // 無通信が一定時間継続したらループから抜ける
                        www.Abort();
                        break;
                    }
                    // 進捗便りは動作に影響しない
                    onRuntime(www);
                    yield return null;
                }

                if (www.isDone)
                {
                    // 成功したので、抜ける
                    break;
                }
            }

            // Only the last attempt decides the outcome: a timeout wins over an error, and only an
            // error-free, non-stalled request reaches onComplete.
            if (isTimeOut)
            {
                onTimeOut(www);
            }
            else if (!string.IsNullOrEmpty(www.error))
            {
                // 通信に失敗したらエラー
                onFailed(www);
            }
            else
            {
                onComplete(www);
            }

            // The request is disposed right after the callback returns, so callbacks must copy out
            // any data they need before returning.
            www.Dispose();
        }

        public IEnumerator Download(
            string url,
            string assetBundleName,
            UnityAction<UnityWebRequest> onComplete,
            UnityAction<UnityWebRequest> onFailed,
            UnityAction<UnityWebRequest> onTimeOut,
            UnityAction<UnityWebRequest> onRuntime,
            float inTimeOut = 5f)
        {
            // Returns the coroutine without starting it; the caller must run it with
            // StartCoroutine or yield it. The bundle name is joined to the base URL with a slash.
            return LoadAsync(
                url + "/" + assetBundleName,
                onComplete,
                onFailed,
                onTimeOut,
                onRuntime,
                inTimeOut);
        }

        public static AssetBundle Load(string assetBundleName, Hash128 hash)
        {
            // Only the hashed file name is read; an older unsuffixed file is found only after
            // HasCache has renamed it.
            var fileTemp = new System.IO.FileInfo
                ($"{GetPath(assetBundleName + "_" + hash.ToString())}");
            if (!fileTemp.Exists)
            {
                Debug.Log(string.Format("{0} が存在しない", GetPath(assetBundleName)));
                return null;
            }
            try
            {
                var hashBytes = System.Text.Encoding.UTF8.GetBytes(hash.ToString());
                using (var fs = fileTemp.OpenRead())
                {
                    var cacheHashBytes = new byte[hashBytes.Length];
                    if (fs.Read(cacheHashBytes, 0, cacheHashBytes.Length) != hashBytes.Length)
                    {
                        return null;
                    }
                    // A mismatch under a valid hash deletes the file, so the next HasCache reports
                    // it missing and it is downloaded again.
                    if (hash.isValid)
                    {
                        if (!cacheHashBytes.SequenceEqual(hashBytes))
                        {
                            // 一致せず。破損してるかもしれないのでキャッシュファイルを削除する
                            fileTemp.Delete();
                            return null;
                        }
                    }
                    // Opens the bundle at an offset equal to the header length, skipping the hash
                    // text Save wrote first; a CRC of 0 means no CRC check.
                    return AssetBundle.LoadFromFile(fileTemp.FullName, 0, (ulong)cacheHashBytes.Length);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return null;
            }
        }

        public IEnumerator LoadOrDownload(
            string url,
            string assetBundleName,
            Hash128 hash,
            UnityAction<UnityWebRequest> onComplete,
            UnityAction<UnityWebRequest> onFailed,
            UnityAction<UnityWebRequest> onTimeOut,
            UnityAction<UnityWebRequest> onRuntime,
            float inTimeOut = 5f)
        {
            // キャッシュから読めなければダウンロードする
            var cachedBundle = AssetBundleCacheManager.Load(assetBundleName, hash);
            // A cache hit invokes none of the callbacks, so the caller learns of it only by
            // loading from the cache itself.
            if (cachedBundle != null)
            {
                // 確認用に読んだバンドルは解放し、呼び出し側が改めて読めるようにする
                cachedBundle.Unload(false);
                yield return null;
            }
            else
            {
                yield return Download(
                    url,
                    assetBundleName,
                    onComplete,
                    onFailed,
                    onTimeOut,
                    onRuntime,
                    inTimeOut);
            }
        }
        // データを保存
        public static bool Save(string assetBundleName, Hash128 hash, byte[] bytes)
        {

            var hashBytes = System.Text.Encoding.UTF8.GetBytes(hash.ToString());
            var fileTemp = new System.IO.FileInfo($"{GetPath(assetBundleName + "_" + hash.ToString())}");
            try
            {
                // Creates the cache directory if missing; Create truncates an existing file of the
                // same name, so saving again replaces it whole.
                fileTemp.Directory.Create();
                using (var fs = fileTemp.Create())
                {
                    // The hash text goes first; Load uses its byte length as the offset of the
                    // bundle data.
                    fs.Write(hashBytes, 0, hashBytes.Length);
                    fs.Write(bytes, 0, bytes.Length);
                }
                return true;
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("AssetBundle 保存エラー({0}:{1})", assetBundleName, e.ToString());
                return false;
            }
        }
        // ファイルを削除
        public static bool Delete(string assetBundleName)
        {
            // The name is used as the exact file name, so hashed files need their suffix, as in
            // the names DeleteList returns.
            var file = new System.IO.FileInfo($"{GetPath(assetBundleName)}");
            if (file.Exists)
            {
                try
                {
                    file.Delete();
                    return true;
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("AssetBundle 削除エラー({0} : {1})", assetBundleName, e.ToString());
                    return false;
                }
            }
            return true;
        }
    }
}
