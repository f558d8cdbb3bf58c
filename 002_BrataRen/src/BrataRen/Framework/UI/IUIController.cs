namespace BrataRen.Framework.UI
{
    /// <summary>
    /// The controller of a registered view; the navigation controller calls it when its view is
    /// pushed and when it is closed.
    /// </summary>
    public interface IUIController
    {
        void OnViewAppear();

        void OnViewDisappear();
    }
}
