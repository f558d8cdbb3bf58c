// Stand-in for the OpenIAB billing SDK (OnePF): a store that knows the products in billing.json
// beside the program and takes no payment. A query answers on the next frame, as the store does
// through its events, with the details of the asked SKUs that the store knows (through the store
// SKUs mapped to them) and the asked ones owned: those a test's own call paid for (nothing consumes
// them); a purchase fails at once as a store without payment would, unless a test has asked for
// the next one to be paid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace OnePF
{
    public class Options
    {
        public int checkInventoryTimeoutMs;
        public int discoveryTimeoutMs;
        public bool checkInventory;
        public OptionsVerifyMode verifyMode;
        public string[] prefferedStoreNames;
        public string[] availableStoreNames;
        public Dictionary<string, string> storeKeys;
        public SearchStrategy storeSearchStrategy;
    }

    public class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }

    public class SkuDetails
    {
        public string Sku { get; set; }
        public string Price { get; set; }
        public string CurrencyCode { get; set; }
    }

    public class Purchase
    {
        public string OrderId { get; set; }
        public string Sku { get; set; }
        public int PurchaseState { get; set; }
        public string OriginalJson { get; set; }
        public string Signature { get; set; }
    }

    public class Inventory
    {
        private readonly List<SkuDetails> skus;
        private readonly List<Purchase> purchases;

        public Inventory(List<SkuDetails> skus, List<Purchase> purchases)
        {
            this.skus = skus;
            this.purchases = purchases;
        }

        public List<SkuDetails> GetAllAvailableSkus() { return skus; }

        public List<Purchase> GetAllPurchases() { return purchases; }
    }

    public static class OpenIABEventManager
    {
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<int, string> purchaseFailedEvent;

        internal static void QuerySucceeded(Inventory inventory) { queryInventorySucceededEvent?.Invoke(inventory); }

        internal static void QueryFailed(string error) { queryInventoryFailedEvent?.Invoke(error); }

        internal static void PurchaseSucceeded(Purchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }

        internal static void PurchaseFailed(int code, string error) { purchaseFailedEvent?.Invoke(code, error); }
    }

    /// <summary>The hidden object whose Update raises the store's answers, one queued a frame.</summary>
    internal class StoreCallbacks : MonoBehaviour
    {
        private static StoreCallbacks instance;
        private readonly Queue<Action> pending = new Queue<Action>();

        internal static void Later(Action callback)
        {
            if (instance == null)
            {
                var go = new GameObject("OpenIABCallbacks");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<StoreCallbacks>();
            }
            instance.pending.Enqueue(callback);
        }

        private void Update()
        {
            if (pending.Count > 0) pending.Dequeue()();
        }
    }

    public static class OpenIAB
    {
        /// <summary>The billing response code of a purchase the store could not charge for.</summary>
        public const int BILLING_RESPONSE_RESULT_ERROR = 6;

        private static readonly Dictionary<string, string> storeSkus = new Dictionary<string, string>();
        private static readonly List<Purchase> owned = new List<Purchase>();
        private static bool payNextPurchase;
        private static int orders;

        /// <summary>The options choose among real stores and their keys; this store has no choice to make.</summary>
        public static void init(Options options) { }

        /// <summary>Maps an app SKU to the SKU the store (here Google Play, the only one) sells it under.</summary>
        public static void mapSku(string sku, string storeName, string storeSku) { storeSkus[sku] = storeSku; }

        private static string StoreSku(string sku) { return storeSkus.TryGetValue(sku, out string storeSku) ? storeSku : sku; }

        /// <summary>Only for a test's own call (the game and the host never call it): the next purchase is paid.</summary>
        public static void TestPayNextPurchase() { payNextPurchase = true; }

        public static void queryInventory(string[] inAppSkus)
        {
            StoreCallbacks.Later(() =>
            {
                string file = Path.Combine(AppContext.BaseDirectory, "billing.json");
                if (!File.Exists(file))
                {
                    OpenIABEventManager.QueryFailed("Billing service unavailable");
                    return;
                }
                List<SkuDetails> catalogue = JsonConvert.DeserializeObject<List<SkuDetails>>(File.ReadAllText(file));
                OpenIABEventManager.QuerySucceeded(new Inventory(catalogue.Where(s => inAppSkus.Select(StoreSku).Contains(s.Sku)).ToList(),
                    owned.Where(p => inAppSkus.Contains(p.Sku)).ToList()));
            });
        }

        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            if (payNextPurchase)
            {
                payNextPurchase = false;
                string orderId = "TEST." + ++orders;
                var purchase = new Purchase { OrderId = orderId, Sku = sku, PurchaseState = 0, Signature = "",
                    OriginalJson = JsonConvert.SerializeObject(new { orderId, productId = StoreSku(sku), developerPayload }) };
                owned.Add(purchase);
                OpenIABEventManager.PurchaseSucceeded(purchase);
                return;
            }
            OpenIABEventManager.PurchaseFailed(BILLING_RESPONSE_RESULT_ERROR, "No payment method: " + sku + " was not bought");
        }
    }
}
