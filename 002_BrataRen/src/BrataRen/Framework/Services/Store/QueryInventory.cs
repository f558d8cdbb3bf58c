/*
 * Runs one OpenIAB inventory query as a queued store request and reports the result through
 * callbacks. Execute subscribes to the OpenIAB success and failure events before it starts the
 * query. Destroy unsubscribes them, so a request that is never destroyed keeps receiving later
 * inventory events. On success, the code first picks out purchases to restore and then reports the
 * list of available SKUs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OnePF;

namespace BrataRen.Framework.Services.Store
{
    internal class QueryInventory : IStoreRequest
    {
        public Action failureCallback;
        public Action<SkuDetails[]> completionCallback;
        public Action<OnePF.Purchase[]> restoreCallback;

        string[] _productIDs;

        public QueryInventory(string[] productIDs, Action<SkuDetails[]> completionCallback, Action<OnePF.Purchase[]> restoreCallback, Action failureCallback)
        {
            this.completionCallback = completionCallback;
            this.failureCallback = failureCallback;
            this.restoreCallback = restoreCallback;

            this._productIDs = productIDs;
        }

        public void Execute()
        {
            // The handlers are attached before the query starts, so the result is caught even if
            // it is raised during the query call.
            OpenIABEventManager.queryInventorySucceededEvent += OnQuerySuccess;
            OpenIABEventManager.queryInventoryFailedEvent += OnQueryFail;
            OpenIAB.queryInventory(_productIDs);
        }

        public void Destroy()
        {
            OpenIABEventManager.queryInventorySucceededEvent -= OnQuerySuccess;
            OpenIABEventManager.queryInventoryFailedEvent -= OnQueryFail;
        }

        private void OnQuerySuccess(Inventory inventory)
        {
            Debug.Log("@@@ On query success");
            List<OnePF.Purchase> restoreItems = new List<OnePF.Purchase>();

            List<OnePF.Purchase> iapCompletedPurchases = inventory.GetAllPurchases();

            List<OnePF.SkuDetails> availableSkus = inventory.GetAllAvailableSkus();

            // A purchase is kept only when its state is 0 and its Sku equals the Sku of an
            // available item. For example, a state-0 purchase of "gems_10" is kept only if
            // "gems_10" is also in the available list.
            foreach (OnePF.Purchase p in iapCompletedPurchases)
            {
                if (p.PurchaseState == 0)
                {
                    foreach (OnePF.SkuDetails skuDetails in availableSkus)
                    {
                        if (p.Sku == skuDetails.Sku)
                        {
                            restoreItems.Add(p);
                        }
                    }
                }
            }

            // The restore callback is skipped when nothing matched, but the completion callback
            // still receives every available SKU.
            if (restoreItems.Count > 0 && restoreCallback != null)
            {
                restoreCallback(restoreItems.ToArray());
            }

            if (completionCallback != null)
            {
                completionCallback(availableSkus.ToArray());
            }
        }

        private void OnQueryFail(string error)
        {
            Debug.Log("Query Inventory Request : Store query failed with error: " + error);
            if (failureCallback != null)
            {
                failureCallback();
            }
        }
    }
}
