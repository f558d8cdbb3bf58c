/*
 * Converts the player's leftover diamonds into coins once and shows the result. Create keeps one
 * shared instance, and Ready is the entry point. On its first call, Ready looks up the data
 * service and the diamond panel view and registers itself. It then exchanges the diamonds above a
 * starting allowance of 20 at a rate scaled by the current gold per minute and sets the diamond
 * balance to zero. The panel appears only if some coins were granted.
 */
using BrataRen.CityMerge;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.UI.Views;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services;
using BrataRen.Framework.UI;

namespace BrataRen.CityMerge.UI
{
    public class DiamondPanelController : IUIController
    {
        /// <summary>
        /// Coins per diamond per unit of gold per minute; the product is truncated to whole coins.
        /// </summary>
        private const float DiamondPrice = 1.1866666f;
        
        private const int InitialHardCurrencyValue = 20;

        private readonly UINavigationController _navigationController;
        private readonly GameDataContext _context;

        private DiamondPanelView _panelView;
        private DataProvider _dataProvider;

        private bool _isOpenedBefore;

        private static DiamondPanelController _instance;

        public DiamondPanelController(
            UINavigationController navigationController,
            GameDataContext context
        ) {
            _navigationController = navigationController;
            _context = context;
        }

        public static DiamondPanelController Instance => _instance;

        public static DiamondPanelController Create(UINavigationController uiNavigationController,
            GameDataContext gameDataContext)
        {
            // Later calls return the first instance and ignore their arguments.
            return _instance ?? (_instance = new DiamondPanelController(uiNavigationController, gameDataContext));
        }

        private void OnPanelClose()
        {
            _navigationController.CloseView(_panelView.viewId);
        }

        public void OnViewAppear()
        {
        }

        public void OnViewDisappear()
        {
        }

        private void Show(double diamonds, int exchangeDiamonds)
        {
            string description = $"Diamonds are being removed.\n" +
                                 $"You had <color=#1560e8>{diamonds}</color> diamonds.\n" +
                                 $"You have been rewarded with\n" +
                                 $"<color=#c95200>{exchangeDiamonds}</color> coins. Happy spending!";
            
            _context.SetDiamondPopupDescription(description);
            
            _navigationController.PushView("diamond_panel");
        }

        public void Ready(double currentGoldPerMinuteCurrency)
        {
            // Only the first Ready call on the shared instance does anything, so the exchange
            // happens at most once.
            if (_isOpenedBefore) return;
            
            _dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            _panelView = _navigationController.GetRegisteredView<DiamondPanelView>("diamond_panel");
            _navigationController.RegisterController(this, "diamond_panel");

            _panelView.BindOnCloseButton(OnPanelClose);

            // Read before ExchangeDiamonds sets the balance to zero, so the popup shows what the
            // player had.
            var hardCurrency = _dataProvider.GetPlayerHardCurrency();
            var exchanged = ExchangeDiamonds(currentGoldPerMinuteCurrency);
            
            if (exchanged > 0)
            {
                Show(hardCurrency, exchanged);
            }
            
            _isOpenedBefore = true;
        }

        private int ExchangeDiamonds(double currentGoldPerMinuteCurrency)
        {
            int exchanged = 0;
            // The first 20 diamonds are not exchanged. For example, 50 diamonds at 10 gold per
            // minute gives 30 × 1.1866666 × 10 ≈ 355.99998, which truncates to 355 coins added to
            // the first world's soft currency.
            var diamonds = _dataProvider.GetPlayerHardCurrency() - InitialHardCurrencyValue;

            if (diamonds > 0)
            {
                double exchangeRate = (float) diamonds * DiamondPrice * currentGoldPerMinuteCurrency;
                exchanged = (int) exchangeRate;
                _dataProvider.SetPlayerSoftCurrency(_dataProvider.GetPlayerSoftCurrency(WorldType.First) + exchanged);
            }
            // Diamonds are zeroed even when nothing above the allowance was exchanged.
            _dataProvider.SetPlayerHardCurrency(0);
            
            return exchanged;
        }
    }
}
