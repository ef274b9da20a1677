/*
 * Drives a popup for choosing how many of one owned item to sell. SellSetup must be called first:
 * it stores the item and owned count, fills the title, thumbnail and reward icon, and wires the
 * four buttons. The arrow buttons step the selected count from 0 to the owned count, wrapping at
 * each end, and recompute the sale total from the item's per-unit sale value. The OK button starts
 * a coroutine that sends the sale request, with m_onClick blocking repeat presses until it
 * finishes. On success the caller's callback receives the sold count, and a confirmation popup
 * closes both popups.
 */
using Project.Common;
using Project.Home;
using System.Collections;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// 説明：売却数選択ポップアップUI
public class PopupNum : PopupBase
{
    #region インスペクタ
    /// <summary> タイトル </summary>
    [SerializeField]
    public UguiInfoComponent m_title;
    /// <summary> 画像 </summary>
    [SerializeField]
    public ImageEx m_thumbnail;
    /// <summary> 数値 </summary>
    [SerializeField]
    public LayoutUGUINumber m_count;
    /// <summary> 所持数 </summary>
    [SerializeField]
    public Text m_possessionNum;
    /// <summary> 販売総数 </summary>
    [SerializeField]
    public LayoutUGUINumber m_totalCount;
    /// <summary> 減らすボタン </summary>
    [SerializeField]
    public LayoutUGUIButton m_leftButton;
    /// <summary> 増やすボタン </summary>
    [SerializeField]
    public LayoutUGUIButton m_rightButton;
    /// <summary> 報酬アイコン </summary>
    [SerializeField]
    public UguiInfoComponent m_rewardIcon;
    /// <summary> 売却ボタン </summary>
    [SerializeField]
    public LayoutUGUIButton m_okButton;
    /// <summary> キャンセルボタン </summary>
    [SerializeField]
    public LayoutUGUIButton m_cancelButton;
    /// <summary> テキスト文言 </summary>
    [SerializeField]
    public Text m_msg;
    #endregion
    #region Enum
    public enum Direction : int
    {
        Left,
        Right
    }
    public enum RewardType
    {
        /// <summary> 報酬タイプ：ゴールド </summary>
        Gold,
        /// <summary> 報酬タイプ：素材 </summary>
        Material,
    }
    #endregion
    #region private
    /// <summary>
    /// Selected quantity, kept between 0 and m_itemCount by ArrowButton_OnClick. SellSetup does not
    /// reset it, so the count shown there is whatever value it already holds.
    /// </summary>
    private int m_inputCount;
    private int m_itemCount;
    /// <summary>
    /// Only ArrowButton_OnClick sets the total, so it stays 0 until an arrow is pressed, and
    /// OkButton_OnClick refuses to sell until then.
    /// </summary>
    private int m_total;
    /// <summary> 売却するアイテム情報 </summary>
    private Item m_sellData;
    /// <summary>
    /// True while SellResponse is running, so further OK presses are ignored.
    /// </summary>
    private bool m_onClick;
    private UnityAction<int> m_afterSellAction;
    #endregion

    /// <summary> 売却時のセットアップ </summary>
    public void SellSetup(Item sellData, UnityAction<int> afterSellAction)
    {
        m_sellData = sellData;
        m_title.View.StartAnimGoStop("01");
        m_count.GetComponent<LayoutUGUINumber>().SetNumber(m_inputCount);
        Sprite sprite = DataManager.Instance.GetInteriorTn(sellData.itemId.ToString(), false);
        if (sprite != null)
        {
            m_thumbnail.sprite = sprite;
        }
        m_msg.text = "売却する数を選択してください。";
        RewardType rewardType;
        // A salePointType of "2" counts as gold and anything else as material. The enum value
        // becomes a two-digit animation name, so Gold plays "00" and Material plays "01".
        if (InteriorManager.Instance.FindForItemID(sellData.itemId.ToString()).salePointType.Equals("2"))
        {
            rewardType = RewardType.Gold;
        }
        else
        {
            rewardType = RewardType.Material;
        }
        m_rewardIcon.View.StartAnimGoStop(((int)rewardType).ToString("00"));
        m_itemCount = sellData.num;
        m_possessionNum.text = m_itemCount.ToString();
        m_leftButton.onClick.AddListener(() => ArrowButton_OnClick(Direction.Left));
        m_rightButton.onClick.AddListener(() => ArrowButton_OnClick(Direction.Right));
        m_okButton.onClick.AddListener(OkButton_OnClick);
        m_cancelButton.onClick.AddListener(CancelButton_OnClick);
        m_afterSellAction = afterSellAction;
    }

    // 増減のボタン処理
    private void ArrowButton_OnClick(Direction direction)
    {
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
        switch (direction)
        {
            case Direction.Left:
                // The count wraps: with 3 owned, Left at 0 jumps to 3, and Right at 3 returns to
                // 0.
                if (m_inputCount > 0)
                {
                    m_inputCount--;
                }
                else
                {
                    m_inputCount = m_itemCount;
                }
                break;
            case Direction.Right:
                if (m_inputCount < m_itemCount)
                {
                    m_inputCount++;
                }
                else
                {
                    m_inputCount = 0;
                }
                break;
        }
        // The total is recomputed from the per-unit salePointNum on every press, so 4 selected at
        // 25 each gives 100.
        m_total = m_inputCount * InteriorManager.Instance.FindForItemID(m_sellData.itemId.ToString()).salePointNum;
        m_count.SetNumber(m_inputCount);
        m_totalCount.SetNumber(m_total);
    }

    // 売却ボタン処理
    private void OkButton_OnClick()
    {
        if (m_onClick)
        {
            return;
        }
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
        if (m_total <= 0)
        {
            // 個数を選択
            HomeManager.Instance().ShowOkPopup("個数を選択してください。", HomeManager.Instance().ReleasePopupS, false, false);
            return;
        }
        StartCoroutine(SellResponse());
    }

    // 売却
    private IEnumerator SellResponse()
    {
        m_onClick = true;
        // Waits for the inventory sell request for this item's unique id and the selected count;
        // whether it worked is read afterwards from isSuccess.
        yield return HomeManager.Instance().isInventoryApiData.InventorySell(m_sellData.uniqueId, m_inputCount);
        if (HomeManager.Instance().isInventoryApiData.isSuccess)
        {
            // ヘッダー情報UI更新
            HomeManager.Instance().SetHeaderInfo();
            m_afterSellAction(m_inputCount);
            // N0 adds group separators and drops decimals, so a total of 12000 shows as 12,000.
            string msg = m_total.ToString("N0") + "ゴールドで売却しました。";
            HomeManager.Instance().ShowOkPopup(msg,
                CloseAction, false, false);
        }
        // Cleared whether or not the sale succeeded, so after a failed request the player can
        // press OK again.
        m_onClick = false;
    }

    // 閉じる
    private void CancelButton_OnClick()
    {
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
        // The release is passed to ClosePopup as a callback, so this popup is released only when
        // ClosePopup invokes it.
        ClosePopup(() =>
        {
            HomeManager.Instance().ReleasePopupNum();
        });
    }

    /// <summary>
    /// Callback for the success popup: releases that OK popup first and then this number popup.
    /// </summary>
    private void CloseAction()
    {
        HomeManager.Instance().ReleasePopupS();
        HomeManager.Instance().ReleasePopupNum();
    }
}
