/*
 * Controls the event error popup: opening it logs a Unity Analytics custom event, and closing it
 * records the offline step of the event funnel.
 */
using UnityEngine;
using BrataRen.Framework.UI;
using BrataRen.CityMerge.UI.Views;
using UnityEngine.Analytics;
using System.Collections.Generic;
using BrataRen.CityMerge.Trackers;

namespace BrataRen.CityMerge.UI
{
    public class EventErrorPanelController : IUIController
    {
        private UINavigationController navigationController;
        private EventErrorPanelView panelView;
        
        public EventErrorPanelController(UINavigationController navigationController)
        {
            this.navigationController = navigationController;
            
            panelView = navigationController.GetRegisteredView<EventErrorPanelView>("event_error_panel");
            navigationController.RegisterController(this, "event_error_panel");
            panelView.BindOnCloseButton(OnPanelClose);
        }

        private void OnPanelClose()
        {
            navigationController.CloseView(panelView.viewId);

            // The step is sent after the view is closed, so it fires only when the player
            // dismisses the popup with the close button.
            EventFunnelTracker.SendEvent(EventFunnelStepType.Offline);
        }

        public void OnViewAppear()
        {
            var type = "ui";
            var param = "failed_load";
            // Logs event name ui with type failed_load and screen event_error_popup on each
            // appearance.
            Analytics.CustomEvent(type, new Dictionary<string, object>
            {
                   {"type", param},
                   {"screen", "event_error_popup"}
            });
        }

        public void OnViewDisappear()
        {

        }
    }
}
