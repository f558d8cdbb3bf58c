/*
 * JSON-mapped store catalogue: a root list of items. Each item holds its display data, price tier
 * and currency, with enum fields serialized by name. After the Android store query, each item can
 * also carry the store's SKU details and purchase record.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using OnePF;

namespace BrataRen.CityMerge
{
public class StoreData{

	public List<StoreItemData> root;

}

public class StoreItemData
{
    public string id;
    public string title;
    public string iconPath;
    public double price;
	public string amount;
	public string amountFormatted;
    public bool isPurchased;
    public double amountMult;
    public bool isIAP;
	[JsonConverter(typeof(StringEnumConverter))]
	public StoreItemType type;
	public string currencyCode;
	[JsonConverter(typeof(StringEnumConverter))]
	public PriceCurrency priceCurrency;
	public int tierPrice;
	public string priceText;
	public string currencySymbol;
	public string currencyText;

	public bool includeInStore;

	public SkuDetails storeData;
	
	public Purchase purchaseData;
	/// <summary>
	/// The store's currency code fills the symbol, text and code fields alike. The price text is
	/// replaced only for in-app purchase items, so other items keep their configured text.
	/// </summary>
	public void PopulateFromStore(SkuDetails androidSKU)
	{
		if (isIAP) {
			priceText = androidSKU.Price;
		}
		currencySymbol = androidSKU.CurrencyCode;
		currencyText = androidSKU.CurrencyCode;
		currencyCode = androidSKU.CurrencyCode;
		storeData = androidSKU;
	}
}
}
