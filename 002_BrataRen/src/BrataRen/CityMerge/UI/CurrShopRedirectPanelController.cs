/*
 * Drives a panel with a close button and a shop button. The constructor takes the view registered
 * under "currency_redirect_shop_view", registers itself as its controller and binds both buttons;
 * the shop button closes this panel before pushing "currency_shop_view".
 */
using BrataRen.CityMerge.UI.Views;
using BrataRen.Framework.UI;

namespace BrataRen.CityMerge.UI
{
    public class CurrShopRedirectPanelController : IUIController
    {

        private UINavigationController navigationController;
        private CurrShopRedirectPanelView panelView;

        public CurrShopRedirectPanelController(UINavigationController navigationController)
        {
            this.navigationController = navigationController;
            // The view must already be registered under this key, because its buttons are bound
            // just below.
            panelView = navigationController.GetRegisteredView<CurrShopRedirectPanelView>("currency_redirect_shop_view");
            navigationController.RegisterController(this, "currency_redirect_shop_view");

            panelView.BindOnCloseButton(OnPanelClose);
            panelView.BindOnShopButton(OnShopRedirect);
        }

        private void OnPanelClose()
        {
            navigationController.CloseView(panelView.viewId);
        }

        private void OnShopRedirect()
        {
            OnPanelClose();
            navigationController.PushView("currency_shop_view");
        }

        public void OnViewAppear()
        {
        }

        public void OnViewDisappear()
        {
        }
    }
}
