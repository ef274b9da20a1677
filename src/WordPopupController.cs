/*
 * Holds the selected letter's index (0 to 25), which the arrow buttons move one step at a time.
 * After each change it recolors the cells and scrolls their ScrollRect to the selected cell.
 * Callers read the result through GetCurrentAlphabet.
 */
using System.Collections.Generic;
using Project.Home;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ワード選択ポップアップ: A〜Z のセルを横に並べ、左右ボタンで選択中の文字を一つずつ送る
/// </summary>
public class WordPopupController : MonoBehaviour
{
    private const int ALPHABET_COUNT = 26;

    private Dictionary<int, GameObject> m_wordInfo = new Dictionary<int, GameObject>();
    private int m_currentAlphabet = 0;

    /// <summary>
    /// 表示するセル（文字番号 → セル）
    /// </summary>
    public void SetWordInfo(Dictionary<int, GameObject> wordInfo)
    {
        m_wordInfo = wordInfo;
        ShowCurrent();
    }

    /// <summary>
    /// 選択中の文字を設定する（文字以外は A）
    /// </summary>
    public void SetupInfo(VocabularyData.AlphabetData alphabet)
    {
        // Non becomes 0 (A); any other value is kept as its int value.
        m_currentAlphabet = alphabet == VocabularyData.AlphabetData.Non ? 0 : (int)alphabet;
        ShowCurrent();
    }

    public int GetCurrentAlphabet()
    {
        return m_currentAlphabet;
    }

    public void LeftArrowButton_OnClick()
    {
        // Stops at the ends and does not wrap around, so a click at A or Z changes nothing and
        // does not redraw.
        if (m_currentAlphabet > 0)
        {
            m_currentAlphabet--;
            ShowCurrent();
        }
    }

    public void RightArrowButton_OnClick()
    {
        if (m_currentAlphabet < ALPHABET_COUNT - 1)
        {
            m_currentAlphabet++;
            ShowCurrent();
        }
    }

    /// <summary>
    /// 選択中のセルが見える位置まで横スクロールし、選択中だけ明るく表示する
    /// </summary>
    private void ShowCurrent()
    {
        foreach (var pair in m_wordInfo)
        {
            var text = pair.Value.GetComponentInChildren<Text>();
            if (text != null)
            {
                // Every cell is recolored on each call, so only the selected cell is white and the
                // rest are gray.
                text.color = pair.Key == m_currentAlphabet ? Color.white : Color.gray;
            }
        }

        GameObject cell;
        if (m_wordInfo.TryGetValue(m_currentAlphabet, out cell))
        {
            var scroll = cell.GetComponentInParent<ScrollRect>();
            if (scroll != null)
            {
                // Maps the index range 0..25 onto 0..1, so letter 13 gives 13 / 25 = 0.52. The
                // scroll only moves when a cell exists for the index and has a ScrollRect above
                // it.
                scroll.horizontalNormalizedPosition = (float)m_currentAlphabet / (ALPHABET_COUNT - 1);
            }
        }
    }
}
