/*
 * Shows a shared confirmation popup that callers reach through the static Instance. CreateInstance
 * builds the controller, registers it under "warning_panel" and stores it, replacing any earlier
 * instance. Instance is null until CreateInstance has run. Each Show writes the three texts to the
 * game data context, binds accept and cancel wrappers and pushes the view. OnViewDisappear removes
 * those listeners so the next Show starts without them.
 */
namespace Game.Scripts.Controllers.UI.Panels
{
    using BrataRen.CityMerge;
    using BrataRen.CityMerge.Audio;
    using BrataRen.CityMerge.WorldArea;
    using BrataRen.Framework.Services;
    using BrataRen.Framework.UI;
    using UnityEngine.Events;
    using UnityEngine.UI;

    /// <summary>
    /// Panelctrl for wanning panel
    /// </summary>
    public class WarningPanelController : IUIController
    {
        private readonly GameDataContext _gameDataContext;
        private readonly UINavigationController _navigationController;

        private static WarningPanelController _instance;

        public static WarningPanelController Instance => _instance;

        private readonly WarningPanelView _warningPanelView;

        private WarningPanelController(GameDataContext gameDataContext, UINavigationController navigationController)
        {
            this._gameDataContext = gameDataContext;
            this._navigationController = navigationController;
            this._warningPanelView = navigationController.GetRegisteredView<WarningPanelView>("warning_panel");
            navigationController.RegisterController(this, "warning_panel");
        }

        public static WarningPanelController CreateInstance(GameDataContext gameDataContext, UINavigationController navigationController)
        {
            _instance = new WarningPanelController(gameDataContext, navigationController);
            return _instance;
        }
        /// <summary>
        /// Both callbacks are called directly, so neither may be null. Each wrapper runs its
        /// callback first and then closes the view.
        /// </summary>
        public void Show(string title, string description, string accepetText, UnityAction accept, UnityAction cancel)
        {
            this._gameDataContext.SetValue("ui.popup.warning.title", title, WorldType.First);
            this._gameDataContext.SetValue("ui.popup.warning.description", description, WorldType.First);
            this._gameDataContext.SetValue("ui.popup.warning.accept", accepetText, WorldType.First);
            this._warningPanelView.BindAcceptButton(() =>
            {
                accept();
                this._navigationController.CloseView(this._warningPanelView.viewId);
            });
            this._warningPanelView.BindCancelButton(() =>
            {
                cancel();
                this._navigationController.CloseView(this._warningPanelView.viewId);
            });
            this._navigationController.PushView(this._warningPanelView.viewId);
        }

        public void OnViewAppear()
        {
        }

        public void OnViewDisappear()
        {
            // Without this, listeners from every earlier Show would stay on the buttons and all
            // fire on the next press.
            this._warningPanelView.RemoveAllListeners();
        }
    }

    /// <summary>
    /// The UI View for warning panel.
    /// </summary>
    public class WarningPanelView : UIView
    {
        public Button Accept;
        public Button Cancel;
        public void BindAcceptButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.Accept.onClick.AddListener(callback);
        }

        public void BindCancelButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.Cancel.onClick.AddListener(callback);
        }

        /// <summary>
        /// Removes every listener from both buttons, including any added outside Show.
        /// </summary>
        public void RemoveAllListeners()
        {
            this.Accept.onClick.RemoveAllListeners();
            this.Cancel.onClick.RemoveAllListeners();
        }
    }
}
