/*
 * Connects the settings panel's toggles and buttons to the saved player data and the game context.
 * The constructor registers the controller under "settings_panel", binds the view's handlers, and
 * copies the saved choices into the context. Each toggle handler changes the PlayerData read from
 * the data provider, mirrors the new value into the context, and then calls Save. Save persists
 * the data and redraws the sound and music buttons from the context. The restore button hands its
 * work to the currency shop's controller.
 */
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.UI.Views;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.UserService;
using BrataRen.Framework.UI;

namespace BrataRen.CityMerge.UI
{
    /// <summary>
    /// Turns sound effects, music and local notifications on and off. The choice is saved with the
    /// player data and set in the context, where the AudioController follows it. Also restores
    /// the purchases and shows the user id.
    /// </summary>
    public class SettingsPanelController : IUIController
    {
        private UINavigationController navigationController;
        private SettingsView panelView;
        private GameDataContext gameDataContext;
        private DataProvider dataProvider;

        public SettingsPanelController(UINavigationController navigationController, GameDataContext gameDataContext)
        {
            this.navigationController = navigationController;
            this.gameDataContext = gameDataContext;
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();

            // The view must already be registered under "settings_panel" when this runs.
            panelView = navigationController.GetRegisteredView<SettingsView>("settings_panel");
            navigationController.RegisterController(this, "settings_panel");
            panelView.BindOnSoundToggle(OnSoundToggle);
            panelView.BindOnMusicToggle(OnMusicToggle);
            panelView.BindOnCloseButton(() => navigationController.CloseView(panelView.viewId));
            // The shop controller is looked up at each press, so it only needs to be registered by
            // the time of the click.
            panelView.BindOnRestorePurchases(() => navigationController.GetController<CurrencyShopPanelController>().RestorePurchases());

            // The saved choice holds from the start of each run.
            PlayerData playerData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            gameDataContext.SetSFXEnabled(playerData.AudioEnabled);
            gameDataContext.SetBGEnabled(playerData.MusicEnabled);
            gameDataContext.SetLocalNotificationsEnabled(playerData.LocalNotifications);
            // This is set before the handler is bound, so the initial value cannot reach
            // OnLocalNotificationsToggle and mark the player as asked.
            panelView.localNotificationsToggle.isOn = playerData.LocalNotifications;
            panelView.BindOnLocalNotificationsEnabled(OnLocalNotificationsToggle);
        }

        /// <summary>The player's answer: the reminders are scheduled on pause only once asked.</summary>
        private void OnLocalNotificationsToggle(bool enabled)
        {
            PlayerData playerData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            playerData.LocalNotifications = enabled;
            // This is set on either answer, on or off.
            playerData.IsAskForLocalNotification = true;
            gameDataContext.SetLocalNotificationsEnabled(enabled);
            Save();
        }

        private void OnSoundToggle()
        {
            PlayerData playerData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            // The saved value is flipped without reading the view, and the buttons catch up
            // through UpdateSettingsMusicSoundButtons in Save.
            playerData.AudioEnabled = !playerData.AudioEnabled;
            gameDataContext.SetSFXEnabled(playerData.AudioEnabled);
            Save();
        }

        private void OnMusicToggle()
        {
            PlayerData playerData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            playerData.MusicEnabled = !playerData.MusicEnabled;
            gameDataContext.SetBGEnabled(playerData.MusicEnabled);
            Save();
        }

        private void Save()
        {
            dataProvider.PersistPlayerData();
            gameDataContext.UpdateSettingsMusicSoundButtons();
        }

        public void OnViewAppear()
        {
            // The buttons are redrawn from the context each time the panel opens.
            gameDataContext.UpdateSettingsMusicSoundButtons();
            panelView.userIdText.text = ServiceLocator.Instance.GetService<IUserService>().GetUserID();
        }

        public void OnViewDisappear()
        {
        }
    }
}
