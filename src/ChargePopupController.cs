/*
 * Battery charge popup that fetches the player's battery items and material from the inventory
 * API, fills one row per entry, and opens only once that data has arrived. Initialize starts
 * GetItemAmount, which wires each row's button to UseButton_OnCLick; that runs BatteryCharge to
 * confirm, call the recovery request, update the row and report the battery gained. The
 * InventoryApiData component created in GetItemAmount is shared with BatteryCharge. Rows below
 * index BatteryItemType.Max are items, and the row at Max is material.
 */
using System.Collections;
using System.Collections.Generic;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Project.Common;
using Project.Home;

/// <summary>
/// バッテリーチャージ画面クラス
/// </summary>
public class ChargePopupController : PopupBase
{
    [SerializeField]
    public Text m_explainText;

    [SerializeField]
    public List<UguiInfoComponent> m_itemList;

    [SerializeField]
    public LayoutUGUIButton m_cancelButton;

    /// <summary>
    /// 起動Initialize
    /// </summary>
    public override void Initialize()
    {
        isOpen = false;

        m_explainText.text = "アイテムを使用して\nバッテリーをチャージします。"; 

        m_cancelButton.onClick.AddListener(CancelButton_OnClick);

        StartCoroutine(GetItemAmount());
    }

    /// <summary>
    /// Created by GetItemAmount and kept for BatteryCharge, which reads its item list, material
    /// cost and isSuccess after each request.
    /// </summary>
    InventoryApiData isInventoryApiData = null;

    private System.Collections.IEnumerator GetItemAmount()
    {
        isInventoryApiData = this.gameObject.AddComponent<InventoryApiData>();

        yield return null;

        // 通信取得
        yield return isInventoryApiData.InventoryAmount();

        // The rows are filled and the popup opened only when the request succeeded and returned
        // exactly BatteryItemType.Max battery items; otherwise the coroutine ends and the popup is
        // never opened.
        if (isInventoryApiData.isSuccess && isInventoryApiData.isBatteryItems.Count == (int)BatteryItemType.Max)
        {
            var itemList = isInventoryApiData.isBatteryItems;
            {
                for (int i = 0;i < m_itemList.Count; i++)
                {
                    // Copies the loop index so each listener captures its own row number;
                    // capturing i directly would give every button the value i has after the loop
                    // ends.
                    int btnIdx = i;
                    var button = m_itemList[i].transform.GetComponentInChildren<LayoutUGUIButton>();
                    button.onClick.AddListener(() => {
                        UseButton_OnCLick(btnIdx);
                    });

                    var texts = m_itemList[i].transform.GetComponentsInChildren<Text>();

                    // Rows with an index below Max show the matching battery item; any later row
                    // shows the material entry.
                    if (i < (int)BatteryItemType.Max)
                    {
                        var item = itemList[i];

                        foreach (var text in texts)
                        {
                            // Child texts are matched by name, checked in this order, so a text
                            // whose name contains "number" never receives the description or the
                            // item name.
                            if (text.name.Contains("number")) text.text = item.num.ToString();
                            else if (text.name.Contains("explain")) text.text = item.description;
                            else if (text.name.Contains("name")) text.text = item.itemName;
                        }

                        var img = m_itemList[i].transform.GetComponentInChildren<ImageEx>();
                        img.sprite = DataManager.Instance.GetThumbnail((int)ImageType.ITEM, item.itemId, (int)ItemThumbnailType.NORMAL);

                        if(item.num <= 0)
                        {
                            button.SetValid(false);
                        }
                    }
                    else
                    {
                        foreach (var text in texts)
                        {
                            if (text.name.Contains("number")) text.text = isInventoryApiData.haveMaterial.ToString("N0");
                            else if (text.name.Contains("explain")) text.text = isInventoryApiData.needMaterial.ToString() + "個消費して最大値まで\nバッテリーをチャージ";
                            else if (text.name.Contains("name")) text.text = "マテリアル";
                        }
                        // マテリアル半分 ： 最大値チャージ
                        if (PlayData.Instance.isMaterial < 50)
                        {
                            button.SetValid(false);
                        }

                        var img = m_itemList[i].transform.GetComponentInChildren<ImageEx>();
                        img.sprite = DataManager.Instance.GetThumbnail((int)ImageType.MATERIAL, 0, (int)MaterialThumbnailType.ITEM);
                    }
                }

                OpenPopup();
            }
        }
    }

    /// <summary>
    /// 使用するボタンが押された 
    /// </summary>
    /// <param name="idx"></param>
    public void UseButton_OnCLick(int idx)
    {
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

        StartCoroutine(BatteryCharge(idx));
    }

    /// <summary>
    /// 閉じるボタンが押された
    /// </summary>
    public void CancelButton_OnClick()
    {
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

        ClosePopup(() =>
        {
            Project.Common.PopupManager.ReleasePopupCharge();
        });
    }

    /// <summary>
    /// Asks for confirmation, then spends the chosen row through InventoryRecovery and updates the
    /// row, the Home header and a result message; nothing is sent if the player cancels.
    /// </summary>
    private System.Collections.IEnumerator BatteryCharge(int idx)
    {
        string itemName = "";
        var texts = m_itemList[idx].transform.GetComponentsInChildren<Text>();
        foreach (var text in texts)
        {
            if (text.name.Contains("name")) itemName = text.text;
        }

        // Set only by the OK callback of the confirmation popup; the lambda captures this local,
        // so the value can be read after the wait below.
        bool isExecute = false;
        
        string str = "「" + itemName + "」";

        // The material row adds the material cost to the prompt, e.g. needMaterial 50 gives
        // "「マテリアル」50個" before the question.
        if (idx != (int)BatteryItemType.Max)
        {
            str += "\n";
        }
        else
        {
            str += isInventoryApiData.needMaterial.ToString() + "個\n";
        }

        str += "を使用しますか？";
        var popup = PopupManager.GetPopupSmall();
        var popUpSmall = popup.GetComponent<PopupS_Controller>();
        popUpSmall.OkCancelPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, str,
        () =>
        {
            isExecute = true;
            PopupManager.ReleasePopupS();
        },
        () =>
        {
            PopupManager.ReleasePopupS();
        });

        // Waits frame by frame until PopupManager reports no popup; both confirmation callbacks
        // release the small popup, and only after this wait is isExecute read.
        while (PopupManager.IsExistPopUp())
        {
            yield return null;
        }

        if (isExecute)
        {
            // Stamina before the request, used to work out how much was charged, e.g. 40 before
            // and 100 after reports 60.
            int prevBattery = PlayData.Instance.isStamina;

            if (idx != (int)BatteryItemType.Max)
            {
                yield return isInventoryApiData.InventoryRecovery(isInventoryApiData.isBatteryItems[idx].uniqueId);
                if (isInventoryApiData.isSuccess)
                {
                    int amount = 0;

                    foreach (var text in texts)
                    {
                        if (text.name.Contains("number"))
                        {
                            // Decrements the displayed count instead of fetching again; it parses
                            // the plain number written by GetItemAmount, e.g. "3" becomes "2", and
                            // reaching 0 disables the button below.
                            amount = (int.Parse(text.text) - 1);
                            text.text = amount.ToString();
                        }
                    }

                    if (amount <= 0)
                    {
                        m_itemList[idx].transform.GetComponentInChildren<LayoutUGUIButton>().SetValid(false);
                    }

                    // 在庫一覧から押されたチャージを使用
                    if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals("Home"))
                    {
                        if (HomeManager.Instance().GetNowPage() == HomeManager.PageType.Inventory)
                        {
                            var itemCellList = UnityEngine.Object.FindObjectsOfType<InventoryDataCell>();
                            int itemId = isInventoryApiData.isBatteryItems[idx].itemId;
                            for(int i = 0;i < itemCellList.Length; i++)
                            {
                                if (itemCellList[i].ChargePopupUseCheck(itemId)) break;
                            }
                        }
                    }
                }
            }
            else
            {
                // The material row sends 0 as the id; on success the row's count shows the
                // player's material, and the button is disabled once it falls below needMaterial.
                yield return isInventoryApiData.InventoryRecovery(0);
                if (isInventoryApiData.isSuccess)
                {
                    foreach (var text in texts)
                    {
                        if (text.name.Contains("number")) text.text = PlayData.Instance.isMaterial.ToString("N0");
                    }
                    if (PlayData.Instance.isMaterial < isInventoryApiData.needMaterial)
                    {
                        m_itemList[idx].transform.GetComponentInChildren<LayoutUGUIButton>().SetValid(false);
                    }
                }
            }

            if (isInventoryApiData.isSuccess)
            {
                if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals("Home"))
                {
                    HomeManager.Instance().SetHeaderInfo();
                }

                string txt = "バッテリーを ";
                int value = PlayData.Instance.isStamina - prevBattery;
                txt += value.ToString() + " チャージしました。";

                var popup2 = PopupManager.GetPopupSmall();
                var popUpSmall2 = popup2.GetComponent<PopupS_Controller>();
                popUpSmall2.OkPopup(
                PopupS_Controller.TitleType.Empty,
                PopupS_Controller.InfoLevel.Normal,
                txt,
                PopupManager.ReleasePopupS);
            }
        }
    }
}
