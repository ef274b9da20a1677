/*
 * Shows one interior item in a reusable list cell and keeps its selection mark in step with the
 * cell's data. SetData fills and shows the cell, and Hide empties it. A tap clears every sibling
 * cell's mark through HideActionMark before marking this one.
 */
using Project.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// インテリア一覧の一マス: サムネイルと所持数。押すと選択の印を出し、編集画面ではその家具を選択にする
    /// </summary>
    public class ReuseInteriorCellController : MonoBehaviour
    {
        [SerializeField]
        Image m_itemImage = null;
        [SerializeField]
        Text m_numText = null;
        /// <summary>選択中の印</summary>
        [SerializeField]
        GameObject m_actionMark = null;
        [SerializeField]
        Button m_button = null;

        /// <summary>
        /// Data the cell shows now; it is null after Hide, which makes taps do nothing.
        /// </summary>
        private ReuseInteriorCellData m_data;

        private void Awake()
        {
            m_button.onClick.AddListener(Cell_OnClick);
        }

        public void SetData(ReuseInteriorCellData data)
        {
            m_data = data;
            gameObject.SetActive(true);
            m_itemImage.sprite = DataManager.Instance.GetInteriorTn(data.m_item.itemId.ToString(), true);
            m_numText.text = data.m_item.num.ToString();
            // The mark follows the data's onTap flag, so a reused cell restores or drops the mark
            // of whichever item it now shows.
            m_actionMark.SetActive(data.onTap);
            m_button.interactable = data.m_item.num > 0;
        }

        public void Hide()
        {
            m_data = null;
            gameObject.SetActive(false);
        }

        public void HideActionMark()
        {
            if (m_data != null)
            {
                m_data.onTap = false;
            }
            m_actionMark.SetActive(false);
        }

        private void Cell_OnClick()
        {
            if (m_data == null)
            {
                return;
            }
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // 同じ一覧の他のセルの印は消す
            foreach (ReuseInteriorCellController cell in transform.parent.parent.GetComponentsInChildren<ReuseInteriorCellController>())
            {
                cell.HideActionMark();
            }
            m_data.onTap = true;
            m_actionMark.SetActive(true);
            // Only edit-type cells pass the item on to the shop editor; other cells just show the
            // mark.
            if (m_data.m_type == InteriorData.IconType.Edit)
            {
                ShopEditManager.Instance.SetSelectedItem(m_data.m_item);
            }
        }
    }
}
