/*
 * Fills a debug panel about voice caching: list rows for voice file paths and three labels for
 * free storage, cache size and file count.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Project.Common;

public class DebugVoiceCacheLog : MonoBehaviour
{
    [SerializeField]
    Text _deviceStrogeText;
    [SerializeField]
    Text _voiceCacheText;
    [SerializeField]
    Text _voiceFileNumText;
    [SerializeField]
    Transform _scrollContent;
    [SerializeField]
    GameObject _contentPrefab;

    /// <summary>
    /// Appends one row without clearing earlier ones.
    /// </summary>
    public void SetContent(string fileName)
    {
        GameObject go = Instantiate(_contentPrefab);
        go.transform.SetParent(_scrollContent, false);
        var text = go.GetComponentInChildren<Text>();

        // Shows the third '/'-separated part, so "a/b/c.wav" shows "c.wav"; a path with fewer than
        // three parts leaves the prefab's default text.
        string[] splitTexts = fileName.Split('/');
        if (splitTexts.Length >= 3)
        {
            text.text = splitTexts[2];
        }

    }
    public void SetContent(Dictionary<string, int> dic)
    {
        // Destroy takes effect at the end of the frame, so old rows are removed after this call
        // returns; dictionary values are not used.
        foreach (Transform n in _scrollContent.transform)
        {
            Destroy(n.gameObject);
        }
        foreach (KeyValuePair<string, int> pair in dic)
        {
            GameObject go = Instantiate(_contentPrefab);
            go.transform.SetParent(_scrollContent, false);
            var text = go.GetComponentInChildren<Text>();

            string[] splitTexts = pair.Key.Split('/');
            if (splitTexts.Length >= 3)
            {
                text.text = splitTexts[2];
            }

        }
    }

    public void Set(long? deviceStrogeKB, int? voiceCacheKB, string voiceFileNumText)
    {
        float Kb = 1024f;
        float Gb = 1048576f;
        // Each null argument leaves its label unchanged.
        if (deviceStrogeKB != null)
        {
            // 3,145,728 KB gives 3072 MB and, floored to whole gigabytes, 3 GB.
            var deviceMB = System.Math.Round((float)deviceStrogeKB / Kb, 2);
            var deviceGB = System.Math.Floor((float)deviceStrogeKB / Gb);
            _deviceStrogeText.text = $"端末空き容量：{deviceMB}MB ({deviceGB}GB)";
        }
        if(voiceCacheKB != null)
        {
            var cacheMB = System.Math.Round((float)voiceCacheKB / Kb, 2);
            // The maximum goes through the same division by 1024 as the cache size, so 1536 gives
            // 1.5.
            var maxCacheMB = System.Math.Round(PlayData.Instance.VoiceMaxCacheSize / Kb, 2);
            _voiceCacheText.text = $"音声キャッシュ値：{cacheMB}MB / {maxCacheMB}MB";
        }

        if (voiceFileNumText != null)
        {
            _voiceFileNumText.text = "音声ファイル数：" + voiceFileNumText;
        }
    }
}
