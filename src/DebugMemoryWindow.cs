/*
 * Debug panel that recomputes memory figures every frame and writes them into its Text fields. It
 * shows the managed heap size, the total system memory, and the count, per-texture size and total
 * size of loaded textures. The close button destroys the panel.
 */
using Cysharp.Threading.Tasks;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.UI;

/// <summary>
/// メモリ管理などを表示するデバック画面
/// </summary>
public class DebugMemoryWindow : MonoBehaviour
{
    [SerializeField] private Text m_totalMemory = null;
    [SerializeField] private Text m_textureCount = null;
    [SerializeField] private Text m_textureMemory = null;
    [SerializeField] private Text m_resourceMemory = null;
    [SerializeField] private Text m_heapAndTextureMemory = null;

    [SerializeField] private Button m_closeButton = null;
    /// <summary>
    /// Reused each frame and emptied by setting Length to 0, so the list is rebuilt rather than
    /// appended to.
    /// </summary>
    StringBuilder sb = new StringBuilder();
    private long size;

    // Start is called before the first frame update
    void Start()
    {
        m_closeButton.onClick.AddListener(CloseButton_OnClick);
    }

    private void Update()
    {
        // Integer division turns the byte count into whole MB. SystemInfo.systemMemorySize is
        // already reported in MB.
        var mbSize = Profiler.usedHeapSizeLong / 1024 / 1024;
        m_totalMemory.text = string.Format("{0:#,0}MB / {1:#,0}MB", mbSize, SystemInfo.systemMemorySize);

        sb.Length = 0;
        size = 0;
        // FindObjectsOfTypeAll also returns loaded assets that are not in a scene. Textures
        // flagged NotEditable or HideAndDontSave are filtered out.
        var contentList = Resources.FindObjectsOfTypeAll<Texture2D>()
                .Where(c => (c.hideFlags & HideFlags.NotEditable) == 0)
                .Where(c => (c.hideFlags & (HideFlags.HideAndDontSave | HideFlags.NotEditable)) == 0).ToArray();

        m_textureCount.text = contentList.Length.ToString();
        foreach (var content in contentList)
        {
            var sizeByte = Profiler.GetRuntimeMemorySizeLong(content);
            size += sizeByte;
            // Example: 3,145,728 bytes shifted right by 10 gives 3072, and dividing by 1024 gives
            // 3.00 MB.
            var sizeMB = (sizeByte >> 10) / 1024f;
            sb.AppendFormat("{0}: {1} MB\n", content.name, sizeMB.ToString("0.00"));
        }

        var textureMB = (size >> 10) / 1024f;
        m_resourceMemory.text = sb.ToString();
        m_textureMemory.text = textureMB.ToString() + "MB";
        // Adds the whole-MB heap figure to the fractional texture figure.
        m_heapAndTextureMemory.text = (mbSize + textureMB).ToString() + "MB";
    }

    /// <summary>
    /// 閉じるボタン
    /// </summary>
    public void CloseButton_OnClick()
    {
        Destroy(gameObject);
    }
}
