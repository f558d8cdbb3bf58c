namespace BrataRen.CityMerge
{
    /// <summary>
    /// What a store item is paid with; read from Data/shop_data by name.
    /// </summary>
    public enum PriceCurrency
    {
        RealMoney
    }

    /// <summary>
    /// The kind of a store item; read from Data/shop_data by name. The names come with the shop data.
    /// </summary>
    public enum StoreItemType
    {
    }
}
