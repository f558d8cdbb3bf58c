/*
 * Controls the rate-us panel registered as rate_us: the close, like and unlike buttons each close
 * it, and like also opens the game's store page through Application.OpenURL.
 */
using BrataRen.CityMerge.UI.Views;
using BrataRen.Framework.UI;
using UnityEngine;
using UnityEngine.Events;

namespace BrataRen.CityMerge.UI
{
    public class RateUsPanelController : IUIController
    {

        private UINavigationController navigationController;   
        private RateUsPanelView panelView;



        public RateUsPanelController(UINavigationController navigationController)
        {
            this.navigationController = navigationController;

            this.panelView = this.navigationController.GetRegisteredView<RateUsPanelView>("rate_us");
            this.navigationController.RegisterController(this, "rate_us");
            this.panelView.BindOnCloseButton(this.OnPanelClose);
            this.panelView.BindOnLikeButton(this.OnLikePressed);

            this.panelView.BindOnUnlikeButton(OnUnlikePressed);
        }

        void OnPanelClose()
        {
            navigationController.CloseView(panelView.viewId);
        }

        /// <summary>
        /// The panel is closed before the store page opens, so it is already gone when the page is
        /// shown.
        /// </summary>
        private void OnLikePressed()
        {
            navigationController.CloseView(panelView.viewId);
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.citygame");
        }

        /// <summary>
        /// Unlike only closes the panel; no rating page or feedback screen is opened.
        /// </summary>
        private void OnUnlikePressed()
        {
            navigationController.CloseView(panelView.viewId);
        }
        

        /// <summary>
        /// The panel holds no state here, so appearing and disappearing need no setup or teardown.
        /// </summary>
        public void OnViewAppear()
        {
           
        }

        public void OnViewDisappear()
        {
            
        }
    }
}
