/*
 * Declares the in-app billing operations a store backend implements. These cover setup with
 * options, mapping SKUs to store-specific ids, inventory queries, purchases and subscriptions,
 * consumption, restoring transactions, and debug logging. Alongside it sit enums for the verify
 * mode and store search strategy options.
 */
using UnityEngine;

namespace OnePF
{
	public interface IOpenIAB
	{
		void init(Options options);

		void mapSku(string sku, string storeName, string storeSku);
		
		void unbindService();
		
		bool areSubscriptionsSupported();
		
		void queryInventory();
		
		void queryInventory(string[] inAppSkus);
		
		void purchaseProduct(string sku, string developerPayload = "");
		
		void purchaseSubscription(string sku, string developerPayload = "");
		
		void consumeProduct(Purchase purchase);
		
		void restoreTransactions();
		
		bool isDebugLog();
		
		void enableDebugLogging(bool enabled);

		void enableDebugLogging(bool enabled, string tag); 
	}
	
	public enum OptionsVerifyMode
	{
	    VERIFY_EVERYTHING = 0,
	    VERIFY_SKIP = 1,
	    VERIFY_ONLY_KNOWN = 2
	}
	
	public enum SearchStrategy
	{
		INSTALLER = 0,
		BEST_FIT = 1,
		INSTALLER_THEN_BEST_FIT = 2
	}
}
