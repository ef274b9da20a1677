/*
 * Subscription status popup. SetExpire, called before Start, chooses between a body built from the
 * stored expiry date and contract state and a fixed not-expired message. Besides the base close
 * coroutine, the OK button either opens a second OK/cancel popup that leads to the subscription
 * page or, when not expired, goes straight to that page. All texts come from DataManager's
 * subscription-cancel entries.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Solvitra_PopupPurchase : Solvitra_PopupController
{
    [SerializeField] private Button m_restoreButton;

    private bool m_isExpire = false;

    /// <summary>
    /// Must be called before Start, which reads this flag to build the body; each OK press reads it
    /// again.
    /// </summary>
    public void SetExpire(bool isExpire)
    {
        m_isExpire = isExpire;
    }

    public override void Start()
    {
        base.Start();

        if (m_okButton != null)
        {
            m_okButton.onClick.AddListener(PurchaseCancelButton_OnClick);
        }

        if (m_isExpire)
        {
            PurchaseCheckPopup(Project.Common.PlayData.Instance.m_dateIapExpire);
        }
        else
        {
            PurchaseCheckPopup_NotExpire();
        }

    }

    /// <summary>
    /// The period template receives year, month, day, hour and minute as {0} to {4}. A time of 9:05
    /// passes 9 and 5, so any zero padding comes from the template, and with no date the period is
    /// empty. isIAP picks the contract template, which gets the period as {0}.
    /// </summary>
    private void PurchaseCheckPopup(DateTime? updateTime, UnityEngine.Events.UnityAction reStore = null)
    {
        if (reStore != null && m_restoreButton != null)
        {
            m_restoreButton.onClick.AddListener(reStore);
        }

        string sPeriod = "";

        if (updateTime.HasValue)
        {
            sPeriod = string.Format(Project.Common.DataManager.Instance.GetSubscriptionCancel(Project.Common.DataManager.PurchaseCheckType.PeriodText).text,
                updateTime.Value.Year, updateTime.Value.Month, updateTime.Value.Day, updateTime.Value.Hour, updateTime.Value.Minute);
        }

        string sContract = "";

        if (Project.Common.PlayData.Instance.isIAP)
        {
            sContract = Project.Common.DataManager.Instance.GetSubscriptionCancel(Project.Common.DataManager.PurchaseCheckType.ContractDialogText).text;
        }
        else
        {
            sContract = Project.Common.DataManager.Instance.GetSubscriptionCancel(Project.Common.DataManager.PurchaseCheckType.NoContractDialogText).text;
        }

        m_bodyText.text = string.Format(sContract, sPeriod);
    }

    private void PurchaseCheckPopup_NotExpire(UnityEngine.Events.UnityAction reStore = null)
    {
        if (reStore != null && m_restoreButton != null)
        {
            m_restoreButton.onClick.AddListener(reStore);
        }

        m_bodyText.text = Project.Common.DataManager.Instance.GetSubscriptionCancel(Project.Common.DataManager.PurchaseCheckType.NotExpireText).text;
    }

    private void PurchaseCancelButton_OnClick()
    {
        if (m_isExpire)
        {
            Debug.Log("解約ボタン押下");
            // 「解約」
            var popupController = Project.Common.PopupManager.GetSolvitra_HomeOkCancelLargePopup(null).GetComponent<Solvitra_PopupController>();

            // A null title leaves the title unchanged. OK opens the subscription deep link and
            // then releases the confirmation popup; cancel only releases it.
            popupController.DataRepair(null, "プレミアムプラン", Project.Common.DataManager.Instance.GetSubscriptionCancel(Project.Common.DataManager.PurchaseCheckType.PurchaseCancel).text, () =>
            {
                Project.Common.WebApiManager.Instance.JumpSubscriptionDeepLink();
                Project.Common.PopupManager.ReleasePopupSolvitra_HomeOkCancelLarge();
            }, () =>
            {
                Project.Common.PopupManager.ReleasePopupSolvitra_HomeOkCancelLarge();
            });

        }
        else
        {
            Debug.Log("確認ボタン押下");
            Project.Common.WebApiManager.Instance.JumpSubscriptionDeepLink();
        }
    }
}
