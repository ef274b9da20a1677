/*
 * Keeps the disk used by cached AzureTTS voice files within PlayData.VoiceMaxCacheSize. Each
 * connection environment has a running KB total under the PlayerPrefs key
 * "<env>_AzureTTSCacheSize" and an index file of "name,sizeKB" lines in the AudioCacheFile folder.
 * SetAzureTTSCache appends to both after a file is saved; OldVoiceDelete checks the total, with or
 * without a pending stream, deletes index entries until enough KB are freed, then rewrites the
 * index. DeleteCacheFile wipes the folder and zeroes the total, and IsFewStorageCheck compares
 * free disk space with a reserve plus the cache limit.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using Project.Common;
using Microsoft.CognitiveServices.Speech;
using UnityEngine.Events;
using static Project.Common.WebApiManager;

/// <summary>
/// Azure使用時の音声ファイルの保存容量を管理 PlayerPrefs など
/// </summary>
public class VoiceSaveCapacityManager : MonoBehaviour
{
    /// <summary>
    /// Component on the VoiceCacheLog debug instance; reassigned each time the display is looked
    /// up.
    /// </summary>
    static DebugVoiceCacheLog _debugVoiceCacheLog = null;
    /// <summary>
    /// 1024*1024 KB, i.e. 1 GiB, reserved on top of the cache limit in IsFewStorageCheck.
    /// </summary>
    static long systemUseKB = 1024 * 1024; // システム用 1GB

    /// <summary>
    /// Incremented on each add, reset from the remaining index entries after deletion or when the
    /// debug display is first built, and zeroed by DeleteCacheFile.
    /// </summary>
    static int voiceFileCount = 0; // キャッシュ音声ファイルのファイル数
    public static int VoiceFileCount
    {
        get { return voiceFileCount; }
    }

    /// <summary>
    /// Set by IsFewStorageCheck; unchanged while a popup is open, because that check returns early.
    /// </summary>
    static bool isFewStorage = false; // デバイスストレージが足りていない
    public static bool IsFewStorage
    {
        get { return isFewStorage; }
    }

    /// <summary>
    /// AzureTTSの音声キャッシュ保存
    /// </summary>
    /// <param name="cacheAudioPath">キャッシュ音声保存パス</param>
    /// <param name="voiceFileName">キャッシュ音声ファイル名</param>
    public static void SetAzureTTSCache(string cacheAudioPath, string voiceFileName)
    {
        // The index stream is opened first; each exit after this point closes it, either directly
        // or through CacheFileAddWrite.
        var fs = CacheFileOpen();
        if (fs == null) { return; }

        // 本番環境AzureTTSのトークン取得にERRORが出た場合はPlayerPrefsを本番環境と検証環境に分ける
        var env = WebApiManager.dbgStringConnectionType[(int)PlayData.Instance.isConnectionType];

        // The environment prefix gives each connection environment its own total, matching the
        // per-environment index file from GetFileName.
        var cacheSize = PlayerPrefs.GetInt(env + "_AzureTTSCacheSize", 0);

        // voiceFileNameの文字に「,」がないか
        voiceFileName = voiceFileName.Replace(",", "_");

        // 新しく追加する音声ファイルのサイズを取得
        var fileInfo = new System.IO.FileInfo(cacheAudioPath + "/" + voiceFileName);
        // The lookup uses the comma-free name, which the index needs because its lines are split
        // on ','. A missing or empty file records nothing.
        if (fileInfo == null || !fileInfo.Exists || fileInfo.Length == 0)
        {
            Debug.Log("音声ファイルキャッシュ：音声ファイルがありません");
            fs.Close();
            return;
        }

        // float型： 1024 (1KB) / int型： 1024*1024 (1MB)
        float v = 1024;
        // Size in whole KB, rounded down: a 3,500-byte file gives 3500/1024 = 3.42, stored as 3; a
        // file under 1,024 bytes adds 0.
        int fileInfoLength = (int)(Math.Floor(fileInfo.Length / v));
        var totalSize = cacheSize + fileInfoLength;

        // The total is saved before the index line is written.
        PlayerPrefs.SetInt(env + "_AzureTTSCacheSize", totalSize);

        Debug.Log($"音声ファイルキャッシュ：ファイル追加：{cacheSize}KB + {fileInfoLength}KB = {totalSize}KB");

        CacheFileAddWrite(fs, voiceFileName, fileInfoLength); // fileInfoLengthは音声ファイルのKB数

        voiceFileCount += 1;

        // Not awaited; the debug display refreshes later with the new total, count and file name.
        VoiceCacheDebugLogUpdate(totalSize, voiceFileCount.ToString(), voiceFileName); //フォルダ内のファイルを総サイズを加えて表示
    }

    public async static Task VoiceCacheDebugLogUpdate(int? newTotalSize, string voiceFileCount, string voiceFileName, Dictionary<string, int> fileDic = null)
    {
        // Free disk space is fetched first, then passed along with the caller's values to the
        // display.
        ShowVoiceCacheDebugLog(await GetFreeDiscSpaceKB(), newTotalSize, voiceFileCount, voiceFileName, fileDic); //フォルダ内のファイルを総サイズを加えて表示
    }

    /// <summary>
    /// 設定した音声ファイルの保存容量を超えていたら古い音声ファイルを削除する
    /// </summary>
    /// <throws> SpeechSynthesisException(AudioDataStream readVoiceStream) </throws>
    public static void OldVoiceDelete(string cacheAudioPath, AudioDataStream audioDataStream = null, bool isOptionSetting = false)
    {
        // 本番環境のトークン取得にERRORが出た場合はPlayerPrefsを本番環境と検証環境に分ける
        var env = dbgStringConnectionType[(int)PlayData.Instance.isConnectionType];
        // The current size comes only from PlayerPrefs, not from the files on disk.
        var currentCacheSize = PlayerPrefs.GetInt(env + "_AzureTTSCacheSize", 0);

        // 新しく追加する音声ファイルのサイズを取得
        if (audioDataStream == null)
        {
            // オプションの音声データ保存容量設定の場合
            // 設定値を超えていなければ以下の処理は行わない

            if (currentCacheSize == 0 || currentCacheSize < PlayData.Instance.VoiceMaxCacheSize)
            {
                // Without a stream only the stored total is checked: with a 10,000 KB limit, a
                // 9,999 KB total returns here, while 10,000 KB goes on to delete.
                return;
            }

            // 設定値を超えるか
            Debug.Log($"音声ファイルキャッシュ：音声ファイルのキャッシュ設定値を超えています。\r\n音声ファイルサイズ合計：{currentCacheSize}KB >= 音声ファイル設定値：{PlayData.Instance.VoiceMaxCacheSize}KB");
        }
        else
        {
            // 読み上げする音声サイズの取得

            // float型： 1024 (1KB) / int型： 1024*1024 (1MB)
            byte[] buffer = new byte[1024];
            float readVoiceSize = 0;
            float readLenth;
            float v = 1024;
            // The stream is read to its end in 1 KB chunks, summing fractional KB; e.g. 2,560
            // bytes read as 1,024+1,024+512 gives 2.5, truncated to 2 when compared. The stream's
            // read position is left at its end.
            while ((readLenth = audioDataStream.ReadData(buffer)) > 0)
            {
                readVoiceSize = readVoiceSize + (readLenth / v);
            }

            Debug.Log($"音声ファイルキャッシュ：ファイルのサイズ：{(int)readVoiceSize}KB");

            // 設定値を超えるか
            if (currentCacheSize + (int)readVoiceSize < PlayData.Instance.VoiceMaxCacheSize)
            {
                // Deletion is skipped while the total plus the pending file stays under the limit:
                // 9,000 + 900 < 10,000 returns, but 9,000 + 1,000 does not.
                return;
            }
            Debug.Log($"音声ファイルキャッシュ：音声ファイルのキャッシュ設定値を超えています。\r\n音声ファイルサイズ合計：{currentCacheSize + (int)readVoiceSize}KB >= 音声ファイル設定値：{PlayData.Instance.VoiceMaxCacheSize}KB");
        }


        // ファイルを読み込む（ファイル名,音声データの容量）キー,バリュー
        Dictionary<string, int> dic = new Dictionary<string, int>();

        var fileName = GetFileName();
        // Without an index file nothing can be deleted, and the PlayerPrefs total is left as it
        // is.
        if (!File.Exists(GetFileName()))
        {
            return;
        }
        string[] lines = File.ReadAllLines(fileName);
        foreach (var line in lines)
        {
            string[] str = line.Split(',');
            // Only well-formed "name,size" lines are kept; others are logged and skipped. A name
            // appearing twice makes Dictionary.Add throw.
            if (str.Length == 2 && int.TryParse(str[1], out int v))
            {
                dic.Add(str[0], v);
            }
            else
            {
                Debug.Log("音声ファイルキャッシュ：ファイル名が認識できませんでした。");
            }
        }

        // 削除する最大容量の取得
        var deleteMaxKB = 0f;
        // From the options screen exactly the excess is targeted, e.g. a 12,000 KB total with a
        // 10,000 KB limit gives 2,000 KB. Otherwise a tenth of the limit is freed, e.g. 1,000 KB
        // for 10,000.
        if (isOptionSetting)
        {
            deleteMaxKB = currentCacheSize - PlayData.Instance.VoiceMaxCacheSize;
            Debug.Log($"音声ファイルキャッシュ：{currentCacheSize} - {PlayData.Instance.VoiceMaxCacheSize} = {deleteMaxKB}");
        }
        else
        {
            // 設定値 / 10　で音声ファイルが少し余裕が出来る
            deleteMaxKB = PlayData.Instance.VoiceMaxCacheSize / 10f;
        }

        // 削除する対象の音声ファイル名とサイズを取得
        var deleteCommandList = "";
        var deleteSize = 0;
        var deleteFileList = new List<string>();

        // Entries are taken in the dictionary's enumeration order. Each one is deleted from disk
        // if present and passed to AzureSpeechServiceManager.DeleteFile, and its size counts even
        // if the file was already missing. With sizes 600, 300 and 400 KB and a 1,000 KB target,
        // all three go, freeing 1,300 KB.
        foreach (KeyValuePair<string, int> element in dic)
        {
            // 音声ファイルを削除
            var filePath = cacheAudioPath + "/" + element.Key;
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            AzureSpeechServiceManager.DeleteFile(element.Key);
            deleteCommandList = deleteCommandList + filePath + "\r\n";
            
            deleteFileList.Add(element.Key);

            // 音声ファイル同士を引いた容量の結果
            deleteSize += element.Value;

            // The check comes after the deletion, so at least one entry goes whenever the index is
            // non-empty, even if the target is 0 or below.
            if (deleteSize >= deleteMaxKB)
            {
                break;
            }
        }

        Debug.Log($"音声ファイルキャッシュ：削除したファイル：{deleteFileList.Count}\r\n" + deleteCommandList);

        //削除リストを作る
        foreach (var s in deleteFileList)
        {
            dic.Remove(s);
        }
        // The count now reflects the index entries that remain.
        voiceFileCount = dic.Count;

        // PlayerPrefsを削除したファイルの量だけ減らす
        var newTotalSize = currentCacheSize - deleteSize;
        // New total = old total minus the freed sizes, e.g. 12,000 - 1,300 = 10,700 KB; the
        // pending stream's size is not added here.
        PlayerPrefs.SetInt(env + "_AzureTTSCacheSize", newTotalSize);

        Debug.Log($"音声ファイルキャッシュ：ファイル削除：{currentCacheSize}KB - {deleteSize}KB = {newTotalSize}KB");

        // キャッシュファイルは全音声ファイルの合計を持っているので削除した容量だけ減らす　全削除
        // キャッシュファイルの書き込み用ストリームを削除した音声ファイルの音声データを引いて全削除する
        File.WriteAllText(fileName, string.Empty);
        // The index was emptied just above, so reopening it in append mode and writing the
        // remaining entries rewrites it in full.
        var fs = CacheFileOpen();
        if (fs != null)
        {
            CacheFileAddWrite(fs, dic);
        }

        if (PlayData.Instance.isDebugBuild)
        {
            if (isOptionSetting == false)
            {
                // Started with Task.Run and not awaited, so OldVoiceDelete returns before the
                // display updates; calls from the options screen skip this.
                _ = Task.Run(async () =>
                {
                    await VoiceCacheDebugLogUpdate(newTotalSize, voiceFileCount.ToString(), "", dic); //フォルダ内のファイルを総サイズを加えて表示
                });
            }
        }
    }

    static FileStream CacheFileOpen()
    {
        string fileName = GetFileName();
        FileStream fs = null;
        // Creates the folder and an empty index on first use; otherwise it opens the existing
        // index for appending, so writes always add lines at the end. The caller owns the returned
        // stream and must close it.
        if (!File.Exists(fileName))
        {
            if (!Directory.Exists(GetFolderName()))
            {
                Directory.CreateDirectory(GetFolderName());
            }
            fs = File.Create(fileName);
            Debug.Log("音声ファイルキャッシュ：キャッシュファイル作成");
        }
        else
        {
            fs = new FileStream(fileName, FileMode.Append, FileAccess.Write);
        }
        if (fs != null)
        {
            return fs;
        }
        else
        {
            Debug.Log("音声ファイルキャッシュ：キャッシュファイルが見つかりません");
            return null;
        }
    }

    static void CacheFileAddWrite(FileStream fs, string voiceFileName, int voiceFileSize)
    {
        // Each entry is written as "name,sizeKB" followed by CRLF, the format that OldVoiceDelete
        // and ShowVoiceCacheDebugLog split on ','. Disposing the writer also closes fs.
        using (var sw = new StreamWriter(fs))
        {
            sw.Write(string.Format("{0},{1}\r\n", voiceFileName, voiceFileSize));
        }
        fs.Close();
    }

    /// <summary>
    /// Writes every remaining entry in the same line format, used after OldVoiceDelete has emptied
    /// the index.
    /// </summary>
    static void CacheFileAddWrite(FileStream fs, Dictionary<string, int> dictionary)
    {
        using (var sw = new StreamWriter(fs))
        {
            foreach (KeyValuePair<string, int> element in dictionary)
            {
                sw.Write(string.Format("{0},{1}\r\n", element.Key, element.Value));
            }
        }
        fs.Close();
    }

    /// <summary>
    /// デバイスの空き容量が少ない場合にエラーを出す
    /// </summary>
    public async static Task IsFewStorageCheck()
    {
        // While any popup is open, the check is skipped and IsFewStorage keeps its previous value.
        if (PopupManager.IsExistPopUp())
        {
            return;
        }

        // Space is short when free KB is below 1,048,576 plus the cache limit; e.g. a 512,000 KB
        // limit needs at least 1,560,576 KB free, and a free-space result of 0 always counts as
        // short. This local shadows the static field, hence the qualified names below.
        var isFewStorage = await GetFreeDiscSpaceKB() < systemUseKB + PlayData.Instance.VoiceMaxCacheSize;
        if (isFewStorage)
        {
            // メッセージ
            if (PlayData.Instance.IsSolvitraFlag)
            {
                // The popup style depends on IsSolvitraFlag; both show the same message and
                // release their popup on OK.
                PopupManager.GetSolvitra_OkMediumPopup().GetComponent<Solvitra_PopupController>().DataRepair(
                    "音声再生",
                    "音声を再生できません。",
                    "端末の空き容量が不足していますので、不要なデータを削除して再度お試しください。",
                    () => PopupManager.ReleasePopupSolvitra_OkMedium()
                );
            }
            else
            {
                PopupManager.GetOkPopupSmall(
                      "音声を再生できません。\r\n端末の空き容量が不足していますので、不要なデータを削除して再度お試しください。",
                      () => PopupManager.ReleasePopup()
                );
            }

            VoiceSaveCapacityManager.isFewStorage = true;
        }
        else
        {
            VoiceSaveCapacityManager.isFewStorage = false;
        }
    }

    /// <summary>
    /// デバイスの空き容量を取得
    /// </summary>
    async static Task<long> GetFreeDiscSpaceKB()
    {
        // float型 1024(1KB)
        var v = 1024f;
        // The ready drive that holds the cache folder counts; when none is found 0 is returned.
        var root = Path.GetPathRoot(Path.GetFullPath(FileUtil.GetCachePath()));
        var targetDrive = DriveInfo.GetDrives().FirstOrDefault(x => x.IsReady && x.Name == root);
        if (targetDrive != null)
        {
            // Bytes are divided by 1024 as a float and then truncated: 2,147,483,648 bytes gives
            // 2,097,152 KB.
            return (long)(targetDrive.AvailableFreeSpace / v);
        }
        return 0;
    }

    static string GetFileName()
    {
        var env = dbgStringConnectionType[(int)PlayData.Instance.isConnectionType];
        // One index file per connection environment, named AzureTTSCache_ plus the environment
        // string, inside AudioCacheFile.
        return GetFolderName() + "/AzureTTSCache_" + env;
    }

    static string GetFolderName()
    {
        return FileUtil.GetCachePath() + "/AudioCacheFile";
    }

    /// <summary>
    /// キャッシュした音声ファイルを全削除
    /// </summary>
    public static void DeleteCacheFile()
    {
        var env = WebApiManager.dbgStringConnectionType[(int)PlayData.Instance.isConnectionType];
        var cacheAudioPath = GetFolderName();

        // Removes the folder together with every cached file and the index; if the folder is
        // absent, the PlayerPrefs total and file count are left untouched.
        if (Directory.Exists(cacheAudioPath))
        {
            Directory.Delete(cacheAudioPath, true);
            PlayerPrefs.SetInt(env + "_AzureTTSCacheSize", 0);
            voiceFileCount = 0;
            Debug.Log($"音声ファイルキャッシュ：音声ファイルキャッシュ削除");
        }
    }

    /// <summary>
    /// 音声保存情報ログ
    /// </summary>
    static void ShowVoiceCacheDebugLog(
        long? deviceStrogeKB,
        int? voiceCacheKB,
        string voiceFileNumText,
        string fileName = "",
        Dictionary<string, int> fileDic = null)
    {
        // デバッグ用ログ
        if (PlayData.Instance.isDebugBuild && PlayData.Instance.isDebugVoiceCacheLog)
        {
            // デバッグログが生成がされていない
            if (GameObject.Find("uGuiCanvas/Main/LetterBox/VoiceCacheLog") == null)
            {
                // The display is built once from the VoiceCacheLog prefab under LetterBox. The
                // first build reloads the total from PlayerPrefs and the entries from the index,
                // and ignores the voiceCacheKB, file-name and list arguments.
                GameObject voiceCacheLog = GameObject.Instantiate((GameObject)Resources.Load("VoiceCacheLog"), new Vector3(-10, -30, 0), Quaternion.identity);
                voiceCacheLog.transform.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false);
                // Dropping the "(Clone)" suffix lets the Find path above match on later calls.
                voiceCacheLog.name = voiceCacheLog.name.Replace("(Clone)", "");
                if (voiceCacheLog.TryGetComponent<DebugVoiceCacheLog>(out _debugVoiceCacheLog))
                {
                    var env = dbgStringConnectionType[(int)PlayData.Instance.isConnectionType];
                    var currentCacheSize = PlayerPrefs.GetInt(env + "_AzureTTSCacheSize", 0);

                    Dictionary<string, int> dic = new Dictionary<string, int>();
                    if (File.Exists(GetFileName()))
                    {
                        var lines = File.ReadAllLines(GetFileName());
                        foreach (var line in lines)
                        {
                            var str = line.Split(',');
                            if (str.Length == 2 && int.TryParse(str[1], out int v))
                            {
                                dic.Add(str[0], v);
                            }
                        }
                        // The count is refreshed only when the index file exists.
                        voiceFileCount = dic.Count;
                    }

                    _debugVoiceCacheLog.SetContent(dic);
                    // A null device size is shown as 0 here.
                    _debugVoiceCacheLog.Set(deviceStrogeKB ?? 0, currentCacheSize, voiceFileCount.ToString());
                }
            }
            else
            {
                // すでにデバッグログ表示がある場合は更新
                var voiceCacheLog = GameObject.Find("uGuiCanvas/Main/LetterBox/VoiceCacheLog");
                if (voiceCacheLog.TryGetComponent<DebugVoiceCacheLog>(out _debugVoiceCacheLog))
                {
                    // Later calls add either a single file name or the whole list, the file name
                    // taking precedence, and pass the nullable values through unchanged.
                    if (fileName != "")
                    {
                        _debugVoiceCacheLog.SetContent(fileName);
                    }
                    else if (fileDic != null)
                    {
                        _debugVoiceCacheLog.SetContent(fileDic);
                    }
                    _debugVoiceCacheLog.Set(deviceStrogeKB, voiceCacheKB, voiceFileNumText);
                }
            }
        }
    }
}
