/*
 * Popup that asks whether to save the shop layout being edited before leaving edit mode.
 * Initialize wires up three buttons and finds the edit header. Cancel closes the popup and clears
 * the popups under the edit root. No-save drops the selection, restores the furniture behind the
 * page transition and returns home. Save builds the diff through ShopEditManager and runs a
 * coroutine that sends it, waits for the confirmation popup to close and then returns home, and a
 * flag set when saving begins stops all three buttons from acting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Project.Common;
using Project.Home;
using Project.Title;
using ToolSystem.Component;

// ｢編集終了ポップアップ上ボタンControllerクラス｣
public class EditEndPopupButtonController : Project.Common.PopupBase
{
    /// <summary>
    /// ｢閉じるで示すボタン｣
    /// </summary>
    [SerializeField] private ToolSystem.Gfx.LayoutUGUIButton m_cancelButton;
    /// <summary>
    /// 保存せずに～ボタン
    /// </summary>
    [SerializeField] private ToolSystem.Gfx.LayoutUGUIButton m_noSaveButton;
    /// <summary>
    /// 保存して編集を終了する。ボタン
    /// </summary>
    [SerializeField] private ToolSystem.Gfx.LayoutUGUIButton m_saveButton;

    /// <summary>
    /// テキスト
    /// </summary>
    [SerializeField] private Text m_text;

    /// <summary>
    /// Only InventorySave sets this to true and no code in this class clears it, so once saving
    /// starts this popup ignores further clicks.
    /// </summary>
    private bool m_onClick = false;
    private Project.Home.EditHeaderController m_header;

    /// <summary>
    /// ポップアップ初期化
    /// </summary>
    public override void Initialize()
    {
        // ボタンを押下した時のイベント登録
        m_cancelButton.onClick.AddListener(this.CancelButton_OnClick);
        m_noSaveButton.onClick.AddListener(this.NoSaveButton_OnClick);
        m_saveButton.onClick.AddListener(this.SaveButton_OnClick);
        // ヘッダー取得
        m_header = GameObject.Find("uGuiCanvas/Main").transform.GetComponentInChildren<EditHeaderController>();
        m_text.color = new Color32(75, 39, 6, 255);
        m_text.text = "編集中の配置を保存して\n終了しますか？";
    }

    /// <summary>
    ///  ｢保存して終了ボタン押下時｣
    /// </summary>
    public void SaveButton_OnClick()
    {
        if (m_onClick == false)
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            ShopEditManager.Save data = ShopEditManager.Instance.ShopSaveSetup();
            // StartCoroutine runs InventorySave up to its first yield at once, so m_onClick is
            // already true when this handler returns and a second click is ignored.
            StartCoroutine(InventorySave(PlayData.Instance.isStoreNo, data.isInteriors, data.isFloorGredNum, data.isScore, data.isAdds, data.isDells));
        }
    }

    /// <summary>
    ///  ｢保存せずに終了ボタン押下時｣
    /// </summary>
    public void NoSaveButton_OnClick()
    {
        if (m_onClick == false)
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            UnityAction closePopup = () =>
            {
                ShopEditManager.Instance.ResetSelectData();

                HomeManager.Instance().SetFadeOutAction(() =>
                {
                    m_header.RenovationAnimation(false);
                });

                // 編集モードから抜けてUIを表示するトランジション登録
                HomeManager.Instance().SetBehindAction(() => {
                    // ShopSetup resets the furniture through the interior controller, so the
                    // unsaved layout is discarded while the page behind the popup changes.
                    ShopEditManager.Instance.ShopSetup();
                });
                // 背後のページをトランジションする
                HomeManager.Instance().PageJump(HomeManager.PageType.Home);
                ResourceAccessor.PopupClear("root_edit_base_layout_root");
            };
            ClosePopup(closePopup);

        }
    }

    /// <summary>
    /// 閉じるボタン押下時
    /// </summary>
    public void CancelButton_OnClick()
    {
        if (m_onClick == false)
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            UnityAction closePopup = () =>
            {
                ResourceAccessor.PopupClear("root_edit_base_layout_root");
            };

            ClosePopup(closePopup);
        }
    }

    /// <summary>
    ///  保存処理
    /// </summary>
    IEnumerator InventorySave(int shopId, string interiorData, int totalGridNum, int totalInteriorScore, int[][] furnList, int[][] returnList)
    {
        m_onClick = true;
        yield return HomeManager.Instance().isInventoryApiData.InventrorySave(shopId, interiorData, totalGridNum, totalInteriorScore, furnList, returnList);
        ShopEditManager.Instance.ResetSelectData();
        HomeManager.Instance().ShowOkPopup("編集中の配置を保存しました。");

        // This polls once per frame until no popup remains, so the page jump waits for the player
        // to dismiss the message.
        while (HomeManager.Instance().IsExistPopUp()) {
            yield return null;
        }

        // Unlike the no-save path, no behind action resets the furniture here, so the saved layout
        // stays as it was placed.
        HomeManager.Instance().SetFadeOutAction(() =>
        {
            m_header.RenovationAnimation(false);
        });
        // 背後のページをトランジションする
        HomeManager.Instance().PageJump(HomeManager.PageType.Home);
        ResourceAccessor.PopupClear("root_edit_base_layout_root");
    }
}
