/*
 * Error pop-up for a failed rewarded action that exposes its close button for a controller to
 * bind.
 */
using BrataRen.CityMerge.Audio;
using BrataRen.Framework.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services;
using UnityEngine.Analytics;
using System.Collections.Generic;

namespace BrataRen.CityMerge.UI.Views
{
    public class ErrorPanelView : UIView
    {
        public Button closeButton;
        AnalyticsService analytics;

        public ErrorPanelView()
        {
        }  
        
        /// <summary>
        /// Logs a "ui" custom analytics event tagged rewarded_failed on every activation, so the
        /// pop-up is counted again each time it reappears.
        /// </summary>
        private void OnEnable()
        {
            string eventName = "ui";
            Analytics.CustomEvent(eventName, new Dictionary<string, object>
             {
                 { "type", "rewarded_failed" },
                 { "screen", "error_popup" }
             });
        }

        public void BindOnCloseButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.closeButton.onClick.AddListener(callback);
        }
    }
}
