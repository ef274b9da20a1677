/*
 * Watches the InputField on the same object and rewrites its text without any UTF-16 surrogate
 * code units whenever a change introduces them.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    /// <summary>
    /// 同じオブジェクトの InputField からサロゲートペア文字（絵文字など）を取り除く。
    /// 表示用フォントにも通信先にも通せない文字を、入力・貼り付けのどちらでも残さない
    /// </summary>
    public class InputFieldSurrogate : MonoBehaviour
    {
        private InputField m_inputField;

        private void Awake()
        {
            m_inputField = GetComponent<InputField>();
            // Without an InputField nothing is hooked up, and the component has no effect.
            if (m_inputField != null)
            {
                m_inputField.onValueChanged.AddListener(OnValueChanged);
            }
        }

        private void OnValueChanged(string text)
        {
            string removed = RemoveSurrogate(text);
            // Assigning text raises onValueChanged again; that second pass finds nothing to strip,
            // so this check ends the cycle.
            if (removed != text)
            {
                m_inputField.text = removed;
            }
        }

        private static string RemoveSurrogate(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            var builder = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                // Both halves of a pair are dropped, and so is a lone half. For "a" + an emoji +
                // "b" (four UTF-16 units), only the two non-surrogate units remain, giving "ab".
                if (!char.IsSurrogate(c))
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }
    }
}
