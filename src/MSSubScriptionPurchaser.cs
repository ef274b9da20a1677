/*
 * Keeps a subscription store product ID that SetSeubScriptionStoreId can replace;
 * CheckIfUserHasSubscriptionAsync returns false, and SetupSubscriptionInfoAsync does no work.
 */
using UnityEngine;
using System.Threading.Tasks;

public class MSSubScriptionPurchaser : MonoBehaviour
{
    private string subscriptionStoreId = "STORE_PRODUCT_ID";

    public void SetSeubScriptionStoreId(string id){
        subscriptionStoreId = id;
    }
    public async Task SetupSubscriptionInfoAsync()
    {
    }


    // ユーザーが購読しているかどうかを確認するAPI
    private async Task<bool> CheckIfUserHasSubscriptionAsync()
    {
        return false;
    }

}
