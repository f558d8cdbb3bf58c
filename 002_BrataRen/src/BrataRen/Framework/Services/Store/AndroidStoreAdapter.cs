/*
 * Implements the store provider on Android with two request kinds. QueryInventory reports product
 * details, owned purchases and failure through three callbacks. Purchase reports success, or an
 * error code and message. Fetching fills store items with product details, restoring gathers owned
 * purchases into item data, and buying fires OnPurchaseProduct before the caller's callbacks.
 */
using System;
using System.Collections.Generic;
using BrataRen.CityMerge;

namespace BrataRen.Framework.Services.Store
{
    /// <summary>
    /// The store on Android, through OpenIAB. Each call queues one request; its callbacks run after
    /// the request has completed, so a callback may make the next request.
    /// </summary>
    public class AndroidStoreAdapter : StoreProvider
    {
        public override event OnPurchaseProductHandler OnPurchaseProduct;

        public override void FetchStoreItem(Action<bool> callback, Action<string> restoreItemCB)
        {
            // Only items marked isIAP are queried; skus with no matching store item are skipped.
            MakeRequest(new QueryInventory(GetIAPIds(), skus =>
            {
                foreach (var sku in skus)
                {
                    var item = GetStoreItemWithID(sku.Sku);
                    if (item != null)
                    {
                        item.PopulateFromStore(sku);
                    }
                }
                OnRequestComplete();
                callback(true);
            }, purchases =>
            {
                foreach (var purchase in purchases)
                {
                    // Each owned purchase's sku is passed to the caller as it arrives, whether or
                    // not it matches a store item.
                    restoreItemCB(purchase.Sku);
                }
            }, () =>
            {
                OnRequestComplete();
                callback(false);
            }));
        }

        public override void RestorePurchases(Action<bool, StoreItemData[]> callback)
        {
            var restored = new List<StoreItemData>();
            MakeRequest(new QueryInventory(GetIAPIds(), skus =>
            {
                OnRequestComplete();
                // The array holds whatever the purchases callback added before this callback ran;
                // purchases with no matching store item are left out.
                callback(true, restored.ToArray());
            }, purchases =>
            {
                foreach (var purchase in purchases)
                {
                    var item = GetStoreItemWithID(purchase.Sku);
                    if (item != null)
                    {
                        item.purchaseData = purchase;
                        restored.Add(item);
                    }
                }
            }, () =>
            {
                OnRequestComplete();
                // On failure the caller still gets the items gathered so far.
                callback(false, restored.ToArray());
            }));
        }

        public override void PurchaseStoreItemWithID(string productID, Func<StoreItemData, bool> confirmCallback, Action<StoreError> failureCallback, Action<StoreItemData, string> onFinishedPurchase)
        {
            var item = GetStoreItemWithID(productID);
            MakeRequest(new Purchase(productID, purchase =>
            {
                item.purchaseData = purchase;
                OnRequestComplete();
                if (OnPurchaseProduct != null)
                {
                    // Listeners of OnPurchaseProduct hear of the outcome before the caller's own
                    // callbacks: true here, false on failure.
                    OnPurchaseProduct(item, true);
                }
                // The goods are granted first; the finished purchase then goes on to verification.
                if (confirmCallback(item))
                {
                    // The order id is what the finished-purchase callback receives, and nothing
                    // follows when confirmCallback returns false.
                    onFinishedPurchase(item, purchase.OrderId);
                }
            }, (code, message) =>
            {
                OnRequestComplete();
                if (OnPurchaseProduct != null)
                {
                    OnPurchaseProduct(item, false);
                }
                // The store's code and message are wrapped into a StoreError for the caller.
                failureCallback(new StoreError(code, message));
            }));
        }

        private string[] GetIAPIds()
        {
            var ids = new List<string>();
            foreach (var item in storeItems)
            {
                if (item.isIAP)
                {
                    ids.Add(item.id);
                }
            }
            return ids.ToArray();
        }
    }
}
