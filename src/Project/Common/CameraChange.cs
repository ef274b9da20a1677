/*
 * Fills a popup with one button per camera device name and reports the chosen name through a
 * callback. Open destroys the rows from the previous call, builds new rows from the prefab under
 * m_content, disables the row whose name equals currentName, and shows the popup. A row click runs
 * Select, which hides the popup and then invokes the stored callback. The close button, wired in
 * Awake, only hides the popup, so the callback is not called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    /// <summary>
    /// カメラ切り替えポップアップ: 端末のカメラ名を一覧にし、選ばれた名前を返して閉じる
    /// </summary>
    public class CameraChange : MonoBehaviour
    {
        /// <summary>一覧の親</summary>
        [SerializeField]
        Transform m_content = null;
        /// <summary>一行分（Button と子の Text）</summary>
        [SerializeField]
        GameObject m_itemPrefab = null;
        [SerializeField]
        Button m_closeButton = null;

        private List<GameObject> m_items = new List<GameObject>();
        private Action<string> m_onSelect;

        private void Awake()
        {
            m_closeButton.onClick.AddListener(Close);
        }

        /// <summary>
        /// 一覧を作り直して開く。使用中のカメラの行は押せない
        /// </summary>
        public void Open(string[] deviceNames, Action<string> onSelect, string currentName)
        {
            m_onSelect = onSelect;
            foreach (var item in m_items)
            {
                Destroy(item);
            }
            m_items.Clear();

            foreach (var deviceName in deviceNames)
            {
                string name = deviceName;
                GameObject item = Instantiate(m_itemPrefab, m_content, false);
                item.GetComponentInChildren<Text>().text = name;
                Button button = item.GetComponent<Button>();
                // The comparison is an exact string match; a null or unmatched currentName leaves
                // every row pressable.
                button.interactable = name != currentName;
                button.onClick.AddListener(() => Select(name));
                item.SetActive(true);
                m_items.Add(item);
            }
            gameObject.SetActive(true);
        }

        private void Select(string name)
        {
            // The popup is hidden before the callback runs, so a callback that calls Open again
            // ends with the popup visible.
            Close();
            m_onSelect?.Invoke(name);
        }

        private void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
