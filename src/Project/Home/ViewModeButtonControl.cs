/*
 * A page that reports ready on Start and shows a chosen interior's Japanese and English names.
 */
using Project.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// 閲覧モードのページ: 選んだインテリアの名前（日本語・英語）を出す。空なら名前欄を閉じる
    /// </summary>
    public class ViewModeButtonControl : PrefabObjectBase
    {
        [SerializeField]
        GameObject m_namePanel = null;
        [SerializeField]
        Text m_nameJpText = null;
        [SerializeField]
        Text m_nameEnText = null;

        void Start()
        {
            isReady = true;
        }

        public void SetInteriorName(string nameJp, string nameEn)
        {
            m_nameJpText.text = nameJp;
            m_nameEnText.text = nameEn;
            if (m_namePanel != null)
            {
                // The name panel is optional. When present, it stays open if either name has text
                // and closes only when both are null or empty.
                m_namePanel.SetActive(!string.IsNullOrEmpty(nameJp) || !string.IsNullOrEmpty(nameEn));
            }
        }
    }
}
