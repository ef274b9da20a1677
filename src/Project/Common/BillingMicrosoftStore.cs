/*
 * Holds Microsoft Store purchase state behind one lazily created shared instance. Its async
 * methods report results through callbacks rather than return values. MakeToken and
 * CheckSubscription call their callbacks synchronously, before the returned task completes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using System.Threading.Tasks;

namespace Project.Common
{
    public class BillingMicrosoftStore
    {
        private static BillingMicrosoftStore _root = null;
        public static BillingMicrosoftStore Current
        {
            get
            {
                // Created on the first read of Current and reused afterwards; nothing here resets
                // it.
                if (_root == null) _root = new BillingMicrosoftStore();
                return _root;
            }
        }
        //マイクロソフトから発行された認証符号
        private string _microsoftStoreId = "";
        public string MicrosoftStoreId => _microsoftStoreId;
        //購入ステータス
        public enum PurchaseStatus
        {
            NONE = 0,
            OK = 1,
            CANCEL = 2,
            NETWORKERROR = 3,
            PURCHASED = 4,
        }
        /// <summary>
        /// Starts as NONE, the enum's zero value, and Status only reads it.
        /// </summary>
        private PurchaseStatus _purchaseStatus;
        public PurchaseStatus Status => _purchaseStatus;

        private string _subscriptionStoreId = "";
        public string SubscriptionStoreId { set => _subscriptionStoreId = value; }

        //購入を行うメソッド
        public async Task BuyAsync(Action endAction)
        {
            //NOTE:空の実装です
        }

        //クライアントアプリケーショントークンを作成する
        public async Task MakeToken(string adToken, string userId, Action<string> endAction)
        {
            //NOTE:空の実装です
            _microsoftStoreId = "";
            // The ?. call skips a null callback; the same string stays in _microsoftStoreId for
            // MicrosoftStoreId.
            endAction?.Invoke(_microsoftStoreId);
        }

        //for WebAPI: サブスクリプションの有無
        public async Task CheckSubscription(Action<bool> endAction)
        {
            //NOTE:空の実装です
            var hasSubscription = false;
            // Always reports false to the callback.
            endAction?.Invoke(hasSubscription);
        }
        //for WebAPI サブスクリプションの期限(画面表示用)
        public async Task CheckExpirationDate(Action<DateTimeOffset?> endAction)
        {
            //NOTE:空の実装です
        }

        public async Task SetupSubscriptionInfoAsync()
        {
            //NOTE:空の実装です
        }

        //ユーザーがサブスクライブしているか
        private async Task<bool> CheckIfUserHasSubscriptionAsync()
        {
            //NOTE:空の実装です
            return false;
        }
    }
}
