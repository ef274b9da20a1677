/*
 * Builds the local cache paths and the server URLs for asset bundles. It also wraps file reads and
 * writes so that failures come back as null, false or a returned exception rather than a thrown
 * one. The text helpers sit on the binary ones, which call SaveToFile or LoadBinary.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.IO;
using System.Text;

namespace Project.Common
{
    public class FileUtil
    {
        /// <summary>
        /// Version folder inserted into bundle URLs: for a server root R,
        /// GetAssetBundleURLBase(false) yields R + "/AssetBundle/" + "/219/Base".
        /// </summary>
        static string strAD_Ver = "219";

        //キャッシュファイルパス
        public static string GetCachePath()
        {
            return GetTemporaryCachePath() + "/ab";
        }

        public static string GetTemporaryCachePath()
        {
            // Where the platform cache path contains the product name, it is swapped for a fixed
            // folder name, so the cache location does not follow the product name.
            return Application.temporaryCachePath.Replace(Application.productName, "おもてなCity");
        }

        /// <summary>
        /// アセットバンドルのルートとなるURLを返す
        /// </summary>
        static string GetStreamingAssets()
        {
            return "";
        }

        /// <summary>
        /// ビルドターゲットを文字列で返す
        /// </summary>
        public static string GetAssetBundlePlatform()
        {
            return GetPlatformNameForAssetBundles(Application.platform);
        }

        /// <summary>
        /// ビルドターゲットを文字列に変換
        /// </summary>
        public static string GetPlatformNameForAssetBundles(RuntimePlatform platform)
        {
            // Unlisted platforms, including the editor, yield null, which string concatenation
            // would treat as empty.
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.WebGLPlayer:
                    return "WebGL";
                case RuntimePlatform.WindowsPlayer:
                    return "Windows";
                case RuntimePlatform.WSAPlayerX64:
                    return "UWP";
                case RuntimePlatform.OSXPlayer:
                    return "OSX";
                default:
                    return null;
            }
        }

        /// <summary>
        /// アセットバンドルのルートとなるURLを返す
        /// </summary>
        public static string GetAssetBundleURLVer()
        {
            return GetAssetBundleURL(false) + "/" + strAD_Ver;
        }

        public static string GetAssetBundleURLBase(bool isStreamingAssets)
        {
            return GetAssetBundleURL(isStreamingAssets) + "/" + strAD_Ver + "/Base";
        }

        public static string GetAssetBundleURL(bool isStreamingAssets)
        {
            string retURL = WebApiManager.SwitchUrl() + "/AssetBundle/";

            if (isStreamingAssets == true)
            {
                Debug.Log("StremingAssetsから取得");
                // With isStreamingAssets true the server URL is replaced entirely by
                // GetStreamingAssets' return value, and the Ver and Base forms append to that
                // instead.
                retURL = GetStreamingAssets();
            }

            return retURL;
        }

        /// <summary>
        /// ファイルを削除する
        /// </summary>
        // <returns>削除に失敗した場合は例外を、成功した場合はnullを返す</returns>
        public static Exception SafeDeleteFile(FileInfo fileInfo)
        {
            // A null FileInfo returns null, the same as a successful delete, and FileInfo.Delete
            // does not throw for an absent file, so null does not prove a file was removed.
            if (fileInfo == null) return null;

            try
            {
                fileInfo.Delete();
                return null;
            }
            catch (Exception error)
            {
                return error;
            }
        }

        /// <summary>
        /// ファイルを削除する
        /// </summary>
        // <returns>削除に失敗した場合は例外を、成功した場合はnullを返す</returns>
        public static Exception SafeDeleteFile(string filePath)
        {
            if (filePath == null) return null;

            return SafeDeleteFile(new FileInfo(filePath));
        }

        /// <summary>
        /// byteデータをファイルへ保存する
        /// </summary>
        public static bool SaveToFile(string filePath, byte[] bytes)
        {
            try
            {
                // Create truncates an existing file; a missing directory or denied access is
                // caught, logged and reported as false.
                using (var file = new FileInfo(filePath).Create())
                {
                    file.Write(bytes, 0, bytes.Length);
                    file.Flush();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// byteデータをファイルへ保存する
        /// </summary>
        public static bool SaveBinary(string filePath, byte[] bytes)
        {
            return SaveToFile(filePath, bytes);
        }

        /// <summary>
        /// stringデータ保存
        /// </summary>
        public static bool SaveText(string filePath, string text)
        {
            // Encodes as UTF-8 without a byte-order mark.
            return SaveBinary(filePath, Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// byteデータをファイルから読み込む
        /// </summary>
        public static byte[] LoadBinary(string filePath)
        {
            var fileInfo = new FileInfo(filePath);

            // A missing file returns null without logging, while a read error logs and also
            // returns null, so callers cannot tell the two apart.
            if (!fileInfo.Exists)
            {
                return null;
            }

            try
            {
                using (var file = fileInfo.OpenRead())
                {
                    byte[] buf = new byte[(int)fileInfo.Length];
                    file.Read(buf, 0, buf.Length);
                    return buf;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return null;
            }
        }

        /// <summary>
        /// text読み込み
        /// </summary>
        public static string LoadText(string filePath)
        {
            byte[] dat = LoadBinary(filePath);
            if (dat == null)
            {
                return null;
            }
            return Encoding.UTF8.GetString(dat);
        }

        /// <summary>
        /// text読み込み ASCII
        /// </summary>
        public static string LoadTextASCII(string filePath)
        {
            byte[] dat = LoadBinary(filePath);
            if (dat == null)
            {
                return null;
            }
            // Bytes above 0x7F decode as '?' with ASCII.
            return Encoding.ASCII.GetString(dat);
        }
    }
}
