namespace BrataRen.Framework.Services.Store
{
    /// <summary>
    /// One request to the store, run by StoreProvider's queue; Destroy drops its store handlers.
    /// </summary>
    public interface IStoreRequest
    {
        void Execute();

        void Destroy();
    }

    public delegate void OnPurchaseProductHandler(BrataRen.CityMerge.StoreItemData item, bool success);

    /// <summary>
    /// Why the store did not sell: its response code and message.
    /// </summary>
    public class StoreError
    {
        public readonly int code;
        public readonly string message;

        public StoreError(int code, string message)
        {
            this.code = code;
            this.message = message;
        }
    }
}
