/*
 * Abstract settings holder whose subclasses supply the Google store key.
 */
namespace BrataRen.Framework.Services.StoreSystem
{
    public abstract class Config
    {
        public abstract string GOOGLE_STOREKEY { get; }

        const string IS_FIRST_PURCHASE_KEY = "purchase_is_first_purchase";
    }
}
