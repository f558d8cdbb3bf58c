/*
 * Shows a popup for rewarded-video errors. The static Show writes one of two messages into the
 * data context and pushes the error_panel view, the id under which the constructor registers this
 * controller. The close button only closes that view.
 */
using UnityEngine;
using BrataRen.Framework.UI;
using BrataRen.CityMerge.UI.Views;
using BrataRen.CityMerge.WorldArea;

namespace BrataRen.CityMerge.UI
{
    public class ErrorPanelController : IUIController
    {
        private UINavigationController navigationController;
        private ErrorPanelView panelView;
        
        private static string _noVideo = "Sorry,there are no videos\navailable.Try again later.";
        private static string _failedToPlay = "Sorry, something is wrong!\nTry again later.";


        public ErrorPanelController(UINavigationController navigationController)
        {
            this.navigationController = navigationController;
            
            panelView = navigationController.GetRegisteredView<ErrorPanelView>("error_panel");
            navigationController.RegisterController(this, "error_panel");
            panelView.BindOnCloseButton(OnPanelClose);
        }

        private void OnPanelClose()
        {
            navigationController.CloseView(panelView.viewId);
        }

        public void OnViewAppear()
        {
        }

        /// <summary>
        /// Passing isFailed as true picks the failed-to-play text, which the panels use after a
        /// load failure. The default picks the no-videos text, used when a load times out. The text
        /// is set before the push so the view opens with it.
        /// </summary>
        public static void Show(UINavigationController navigation, GameDataContext gameDataContext, bool isFailed = false)
        {
            gameDataContext.SetValue("ui.popup.rewarded.error.text", isFailed ? _failedToPlay : _noVideo, WorldType.First);
            navigation.PushView("error_panel");
        }

        public void OnViewDisappear()
        {

        }
    }
}
