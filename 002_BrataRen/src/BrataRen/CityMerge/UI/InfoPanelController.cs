/*
 * Runs the shared info popup used for success and error messages, and lets a caller attach one
 * action to run when it closes. Create stores the new controller in the static Instance; a
 * controller built directly with the constructor is not stored there. On close the view is shut
 * first, then the attached handler runs once and is cleared.
 */
using UnityEngine;
using BrataRen.Framework.UI;
using BrataRen.CityMerge.UI.Views;
using BrataRen.Framework.Services;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.Controllers;

namespace BrataRen.CityMerge.UI
{
    public class InfoPanelController : IUIController
    {
        private UINavigationController navigationController;
        private InfoPanelView panelView;
        private DataProvider dataProvider;
        private BackgroundSpawnController backgroundSpawnController;

        private static InfoPanelController _instance;

        public InfoPanelController(UINavigationController navigationController, BackgroundSpawnController backgroundSpawnController)
        {
            this.navigationController = navigationController;

            panelView = navigationController.GetRegisteredView<InfoPanelView>("info_panel");
            navigationController.RegisterController(this, "info_panel");
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            this.backgroundSpawnController = backgroundSpawnController;
            panelView.BindOnCloseButton(OnPanelClose);
        }

        /// <summary>
        /// Holds a single handler. AddCloseEventHandler assigns to it, so a second call replaces
        /// the first handler instead of adding to it.
        /// </summary>
        private event CloseEventHandler _closeButtonEventHandler;

        public static InfoPanelController Instance
        {
            get
            {
                return _instance;
            }
        }

        public static InfoPanelController Create(UINavigationController navigationController, BackgroundSpawnController backgroundSpawnController)
        {
            _instance = new InfoPanelController(navigationController, backgroundSpawnController);
            return _instance;
        }

        private void OnPanelClose()
        {
            navigationController.CloseView(panelView.viewId);
            if (_closeButtonEventHandler != null)
            {
                _closeButtonEventHandler();
                // The handler is cleared after running, so the next opening does not repeat it
                // unless a handler is set again.
                _closeButtonEventHandler = null;
            }
        }

        public void OnViewAppear()
        {

        }

        public void AddCloseEventHandler(CloseEventHandler closeEventHandler)
        {
            _closeButtonEventHandler = closeEventHandler;
        }

        public void OnViewDisappear()
        {

        }
    }
}
