/*
 * Drives the "doubled_panel" view. The constructor registers itself and binds the close button.
 * Each close doubles the total earned coins stored in the shared GameDataContext, so a total of
 * 150 becomes 300.
 */
using BrataRen.CityMerge.UI.Views;
using BrataRen.Framework.UI;

namespace BrataRen.CityMerge.UI
{
    public class DoubledPanelController : IUIController
    {
        private UINavigationController navigationController;
        private DoubledPanelView panelView;

        public DoubledPanelController(UINavigationController navigationController)
        {
            this.navigationController = navigationController;
            panelView = navigationController.GetRegisteredView<DoubledPanelView>("doubled_panel");

            navigationController.RegisterController(this, "doubled_panel");
            panelView.BindOnCloseButton(OnPanelClose);
        }

        private void OnPanelClose()
        {
            navigationController.CloseView(panelView.viewId);
            GameDataContext.Instance.SetTotalEarnedCoin(GameDataContext.Instance.GetTotalEarnedCoin()*2);
        }

        public void OnViewAppear()
        {
        }

        public void OnViewDisappear()
        {
        }
    }
}
