namespace BrataRen.Framework.Services
{
    /// <summary>
    /// A provider that is handed another provider after the locator has booted.
    /// </summary>
    public interface IHasOPDependency<T>
    {
        void RegisterProvider(T provider);
    }
}
