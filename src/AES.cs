/*
 * Decodes a Base64 string and decrypts it with AES, using the caller's key and IV and the
 * platform's default AES mode and padding. It then reads the plaintext out as text.
 */
using System.Security.Cryptography;
using System.IO;
using UnityEngine;

using System;

using Project.Common;

/// <summary>
/// AES復号
/// </summary>
public class AES : MonoBehaviour
{
    /// <summary>
    /// aws管理・jsonに記載された文字列を復号
    /// </summary>
    public static string MyDecrypt(string base64_text, byte[]key, byte[] iv)
    {
        var bytes = Convert.FromBase64String(base64_text);

        using (Aes myAes = Aes.Create())
        {
            // 復号
            using (ICryptoTransform decryptor = myAes.CreateDecryptor(key, iv))
            {
                using (MemoryStream msDecrypt = new MemoryStream(bytes))
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                return srDecrypt.ReadToEnd();
            }
        }
    }
}
