/*
 * Controls the new-building discovery panel: it registers under new_building_panel, closes from
 * its close button, and while shown plays the discovery sound and keeps HasDiscover true.
 */
using BrataRen.CityMerge.Audio;
using BrataRen.CityMerge.UI.Views;
using BrataRen.Framework.Logger;
using BrataRen.Framework.UI;
using UnityEngine.Events;

namespace BrataRen.CityMerge.UI
{
    public class NewBuildingPanelController : IUIController
    {
		/// <summary>
		/// Public flag, true only between OnViewAppear and OnViewDisappear.
		/// </summary>
		public bool HasDiscover;

        private NewBuildingPanelView panelView;
        private UINavigationController navigationController;

		const string _discoveryEventId = "discoveryBuilding";

        public NewBuildingPanelController(UINavigationController navigationController)
        {
            this.navigationController = navigationController;

            this.panelView = this.navigationController.GetRegisteredView<NewBuildingPanelView>("new_building_panel");
            this.navigationController.RegisterController(this, "new_building_panel");

            this.panelView.BindOnCloseButton(OnPanelClose);
        }

        private void OnPanelClose()
        {
            this.navigationController.CloseView(panelView.viewId);
        }

        public void OnViewAppear()
        {
            AudioController.Inst.PlayEffect(_discoveryEventId, false, 1.0f);

			HasDiscover = true;

            GGLogger.GetLogWriter("Global").Info("new_building_panel appeared");
        }
        public void OnViewDisappear()
        {
            // The sound started on appear is stopped through the same event id, so closing the
            // panel cuts it off even mid-play.
            AudioController.Inst.StopEffect(_discoveryEventId);
			HasDiscover = false;
            GGLogger.GetLogWriter("Global").Info("new_building_panel disappeared");
        }
    }
}
