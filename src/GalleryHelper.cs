/*
 * Stores a QR path string that SetURL sets and Clear resets, and creates a temporary image folder
 * under the app's temporary cache path the first time that path is read.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// テスト用
/// 端末のギャラリーから画像データを取得するテストクラス。
/// </summary>
public class GalleryHelper : MonoBehaviour
{
    private string qrPath;
    public string QRPath {
        get {
            return qrPath;
        }
    }
    private static string m_temporaryImagePath;
    private static string TemporaryImagePath {
        get {
            if (m_temporaryImagePath == null)
            {
                // The folder is built only on first access and the path is then cached in a static
                // field. Directory.CreateDirectory does nothing if the folder already exists.
                m_temporaryImagePath = Path.Combine(Application.temporaryCachePath, "tmpImg");
                Directory.CreateDirectory(m_temporaryImagePath);
            }
            return m_temporaryImagePath;
        }
    }

    /// <summary>
    /// 端末ギャラリーから画像を取得する(テストメソッド)
    /// </summary>
    public void OpenGallery() {
    }

    public void SetURL(string str)
    {
        // A null input is stored as an empty string, so after SetURL the QRPath is never null.
        // Only Clear sets it back to null.
        this.qrPath = string.IsNullOrEmpty(str) ? "" : str;
    }

    public void Clear() {
        qrPath = null;
    }
}
