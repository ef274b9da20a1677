/*
 * Casts the letter number to VocabularyData.AlphabetData and writes the enum's name into the first
 * Text found on the cell or its children.
 */
using Project.Home;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ワード選択ポップアップの一文字分のセル
/// </summary>
public class WordCellController : MonoBehaviour
{
    /// <summary>
    /// 文字番号（0 = A）を受け取り、その文字を表示する
    /// </summary>
    public void SetupInfo(int alphabetNumber)
    {
        var text = GetComponentInChildren<Text>();
        if (text != null)
        {
            text.text = ((VocabularyData.AlphabetData)alphabetNumber).ToString();
        }
    }
}
