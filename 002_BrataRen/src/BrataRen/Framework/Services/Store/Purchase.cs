using System;
using OnePF;

namespace BrataRen.Framework.Services.Store
{
    /// <summary>
    /// One store request that buys a product and reports the store's purchase, or its failure code
    /// and message; it stays subscribed to the global store events until Destroy is called.
    /// </summary>
    internal class Purchase : IStoreRequest
    {
        public Action<OnePF.Purchase> successCallback;
        public Action<int, string> failureCallback;

        string _productID;

        public Purchase(string productID, Action<OnePF.Purchase> successCallback, Action<int, string> failureCallback)
        {
            this.successCallback = successCallback;
            this.failureCallback = failureCallback;
            this._productID = productID;
        }

        public void Execute()
        {
            OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSuccess;
            OpenIABEventManager.purchaseFailedEvent += OnPurchaseFail;
            OpenIAB.purchaseProduct(_productID);
        }

        public void Destroy()
        {
            OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSuccess;
            OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFail;
        }

        private void OnPurchaseSuccess(OnePF.Purchase purchase)
        {
            successCallback(purchase);
        }

        private void OnPurchaseFail(int code, string error)
        {
            failureCallback(code, error);
        }
    }
}
