namespace BrataRen.CityMerge
{
    /// <summary>
    /// What a store item is paid with; RealMoney items go through in-app billing.
    /// </summary>
    public enum PriceCurrency
    {
        SoftCurrency,
        HardCurrency,
        RealMoney
    }
}
