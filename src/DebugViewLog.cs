/*
 * Static helpers for named on-screen debug windows. Watcher_String clones the parent of
 * m_textDebug under the object named uGuiCanvas the first time a name is seen, and records it in
 * m_listTexts. Later calls with the same name only replace that window's text. The clone's close
 * button calls DeleteText, which destroys the window and removes its entry. PrintLog only writes
 * to the Unity console with a prefix and increments logTotalCount.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugViewLog : MonoBehaviour
{
    // デバックテキストのUI
    private static Text m_textDebug = null;

    // class定義
    public class TextContent
    {
        /// <summary>
        /// Used as the lookup key by CheckContent.
        /// </summary>
        public string name;                     // 名前、ログウィンドウの場合log、それ以外Watcher_"ウィンドウの名前"
        public RectTransform textRectTransform; // RectTransform（子windowを生成する場合に使用）
        /// <summary>
        /// Watcher windows store WATCHER_CLOSE_TIME here.
        /// </summary>
        public float closeTime;                 // 消える秒数
        public Text textComponent;              // Text
    }

    // LogWindowのTextContentリスト
    private static List<TextContent> m_listTexts = new List<TextContent>();

    /// <summary>
    /// Stored in closeTime for every watcher window created.
    /// </summary>
    private const int WATCHER_CLOSE_TIME = -9999;   // ウィンドウを閉じる時間
    private const float START_POS_Y = 50.0f;        // 開始時の生成位置

    // ウィンドウの色
    private static readonly Color WATCHER_WINDOW_COLOR = new Color(1.0f, 0.9f, 0.1f, 0.7f);

    private static int logTotalCount = 0; // 合計出力数

    // ログウィンドウのテキストプレハブのパス
    private const string DEBUG_TEXT_PREFUB_PATH = "Debug/Prefabs/DebugViewLog";
    // テキスト生成時にペアレントにしたときのルートTransform
    private const string TRANSFORM_ROOT = "uGuiCanvas";

    /// <summary>
    /// 文字列表示
    /// </summary>
    public static Text PrintLog(string printText, float time = 3.0f)
    {
        Debug.Log("DebugViewLog_" + printText);
        logTotalCount++;     // 出力総数
        return null;
    }

    /// <summary>
    /// ウィンドウの生成 文字列出力
    /// </summary>
    /// <param name="name">ウィンドウの名前</param>
    /// <param name="value">出力する文字列</param>
    /// <returns></returns>
    public static Text Watcher_String(string name, string value)
    {
        // A name that is already registered reuses its existing window instead of creating a new
        // one.
        TextContent content = CheckContent(name);

        // 生成前
        if (content == null)
        {
            // GameObject.Find only finds an active object named uGuiCanvas. If none is found,
            // .transform throws.
            GameObject objWindow = Instantiate(m_textDebug.transform.parent.gameObject, GameObject.Find(TRANSFORM_ROOT).transform);
            objWindow.name = "Watcher_" + name;
            objWindow.GetComponent<Image>().color = WATCHER_WINDOW_COLOR;
            Text windowText = objWindow.GetComponentInChildren<Text>();
            RectTransform windowRectTransform = objWindow.GetComponent<RectTransform>();

            windowText.text = value;
            // 閉じるボタンの設定
            windowText.GetComponentInChildren<Button>().onClick.AddListener(delegate { DeleteText(name); });

            // コンテンツのインスタンス化
            TextContent newTexCont = new TextContent()
            {
                name = name,
                textRectTransform = windowRectTransform,
                textComponent = windowText,
                closeTime = WATCHER_CLOSE_TIME
            };
            m_listTexts.Add(newTexCont);

            // On creation this returns m_textDebug itself. Only later calls with the same name
            // return the window's own Text.
            return m_textDebug;
        }
        // 生成後
        else
        {
            content.textComponent.text = value;
        }
        return content.textComponent;
    }

    /// <summary>
    /// コンテンツ削除
    /// </summary>
    /// <param name="name">コンテンツネーム</param>
    public static void DeleteText(string name)
    {
        // An unknown name does nothing.
        TextContent delTextCont = CheckContent(name);
        if (delTextCont == null)
        {
            return;
        }

        // オブジェクトの削除
        Destroy(delTextCont.textRectTransform.gameObject);
        // リストからの削除
        m_listTexts.Remove(delTextCont);
    }

    /// <summary>
    /// コンテンツのチェック
    /// </summary>
    /// <param name="name">コンテンツ名</param>
    /// <returns>対象があった場合はTextContent 対象がなかった場合はnull</returns>
    private static TextContent CheckContent(string name)
    {
        // A linear search that returns the first match. Watcher_String adds an entry only when no
        // match exists, so names stay unique.
        foreach (TextContent content in m_listTexts)
        {
            if (content.name == name)
            {
                return content; // 該当するコンテンツ
            }
        }
        return null;     // 該当なし
    }
}
