/*
 * Base for store providers. It loads the catalogue of store items from the data provider and runs
 * store requests one at a time. MakeRequest queues a request and starts it if none is current. The
 * subclass must call OnRequestComplete when that request finishes; this destroys the request and
 * starts the next queued one. The fetching and purchasing flags come from the type of the current
 * request, and didFetchProducts comes only from whether the catalogue list is set.
 */
using System;
using System.Collections.Generic;
using BrataRen.CityMerge;

namespace BrataRen.Framework.Services.Store
{
    public abstract class StoreProvider : IProvider, IHasOPDependency<CityMerge.Data.DataProvider>
    {
        public List<StoreItemData> storeItems { get; protected set; }

        public virtual bool canMakePurchase { get; protected set; }

        public bool didFetchProducts { get { return this.storeItems != null; } }

        public bool isFetchingProducts { get { return this._currentRequest is QueryInventory; } }

        public bool isPurchasingProduct { get { return this._currentRequest is Purchase; } }

        public bool isRestoringPurchases { get { return false; } }

        public abstract event OnPurchaseProductHandler OnPurchaseProduct;

        protected CityMerge.Data.DataProvider dataProvider;

        protected IStoreRequest _currentRequest;

        protected Queue<IStoreRequest> _requestQueue = new Queue<IStoreRequest>();

        protected StoreProvider() { }

        public virtual void Awake() { }

        public virtual void Start() { }


        public virtual void Destroy() { }

        /// <summary>
        /// Fetches the Store Items in Data/shop_data
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="restoreItemCB"></param>
        public abstract void FetchStoreItem(Action<bool> callback, Action<string> restoreItemCB);

        /// <summary>
        /// Restores the purchase.
        /// </summary>
        /// <param name="callback"></param>
        public abstract void RestorePurchases(Action<bool, StoreItemData[]> callback);

        /// <summary>
        /// Purchases the store item with ID.
        /// </summary>
        /// <param name="productID">Product ID.</param>
        /// <param name="confirmCallback">Confirm callback.</param>
        /// <param name="failureCallback">Failure callback.</param>
        /// <param name="onFinishedPurchase">On finished purchase.</param>
        public abstract void PurchaseStoreItemWithID(string productID, Func<StoreItemData, bool> confirmCallback, Action<StoreError> failureCallback, Action<StoreItemData, string> onFinishedPurchase);

        public void RegisterProvider(CityMerge.Data.DataProvider provider)
        {
            this.dataProvider = provider;
            // Loads the catalogue from "Data/shop_data"; a non-null root makes didFetchProducts
            // true.
            this.storeItems = dataProvider.GetSingleData<StoreData>("Data/shop_data").root;
        }

        /// <summary>
        /// Linear search with exact, case-sensitive comparison. It returns the default
        /// StoreItemData when no item matches or the catalogue is not loaded.
        /// </summary>
        public StoreItemData GetStoreItemWithID(string id)
        {
            if (this.storeItems != null)
            {
                foreach (var item in this.storeItems)
                {
                    if (string.Equals(item.id, id))
                    {
                        return item;
                    }
                }
            }

            return default(StoreItemData);
        }

        /// <summary>
        /// Requests run in FIFO order: if A is running and B is queued here, B waits until
        /// OnRequestComplete is called for A.
        /// </summary>
        protected void MakeRequest(IStoreRequest request)
        {
            UnityEngine.Debug.Log("@@@@ MakeRequest BEGIN!!!!!");
            this._requestQueue.Enqueue(request);

            if (this._currentRequest == null)
            {
                this.ExecutePendingRequest();
            }
        }

        protected void ExecutePendingRequest()
        {
            UnityEngine.Debug.Log("@@@@ EXECUTING PENDING REQUESTS");
            if (this._requestQueue.Count == 0)
            {
                return;
            }

            this._currentRequest = this._requestQueue.Dequeue();
            this._currentRequest.Execute();
        }

        /// <summary>
        /// Call this only while a request is current, because it calls Destroy on it. Destroy
        /// unhooks that request's handlers before the next request starts.
        /// </summary>
        protected void OnRequestComplete()
        {
            this._currentRequest.Destroy();
            this._currentRequest = null;

            this.ExecutePendingRequest();
        }

        /// <summary>
        /// Drops only the pending requests; the current request keeps running.
        /// </summary>
        protected void ClearQueue()
        {
            this._requestQueue.Clear();
        }
    }
}
