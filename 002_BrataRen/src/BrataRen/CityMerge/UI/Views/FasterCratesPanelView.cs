/*
 * Pop-up offering faster crates for a rewarded action, with close and rewarded buttons that a
 * controller binds through the two Bind methods.
 */
using BrataRen.CityMerge.Audio;
using BrataRen.CityMerge.Data;
using BrataRen.Framework.DataBinding.Core;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.UI;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

namespace BrataRen.CityMerge.UI.Views
{
    public class FasterCratesPanelView : UIView
    {
        public Button closeButton;
        public Button fasterCratesRewardedButton;
        AnalyticsService analytics;

        public FasterCratesPanelView()
        {
        }        

        /// <summary>
        /// Sends a "ui" custom analytics event each time the panel becomes active, so each repeated
        /// opening is counted.
        /// </summary>
        private void OnEnable()
        {
            string eventName = "ui";
            Analytics.CustomEvent(eventName, new Dictionary<string, object>
             {
                 { "type", "faster_crates_pop_up" },
                 { "screen", "faster_crates_pop_up" }
             });
        }

        public void BindOnCloseButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.closeButton.onClick.AddListener(callback);
        }

        /// <summary>
        /// Listeners added here stay until they are removed somewhere else, and binding twice makes
        /// one click run the callback twice.
        /// </summary>
        public void BindOnRewardedButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.fasterCratesRewardedButton.onClick.AddListener(callback);
        }
    }
}
