/*
 * Pop-up offering doubled gold production for a rewarded action. It exposes close and rewarded
 * buttons for a controller to bind, and it reports a custom "ui" analytics event each time it is
 * enabled.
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
    public class DoubleGoldProductionPanelView : UIView
    {
        public Button closeButton;
        public Button doubleProductionRewardedButton;
        AnalyticsService analytics;

        public DoubleGoldProductionPanelView()
        {
        } 

        /// <summary>
        /// OnEnable runs on every activation, so reopening the panel logs the event again.
        /// </summary>
        private void OnEnable()
        {
            string eventName = "ui";
            Analytics.CustomEvent(eventName, new Dictionary<string, object>
             {
                 { "type", "double_production_pop_up" },
                 { "screen", "double_production_pop_up" }
             });
        }

        public void BindOnCloseButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.closeButton.onClick.AddListener(callback);
        }

        public void BindOnRewardedButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.doubleProductionRewardedButton.onClick.AddListener(callback);
        }

        /// <summary>
        /// The panel counts as closable only while the close button exists and its own GameObject
        /// is active. activeSelf ignores inactive parents, so hiding the button is how closing is
        /// blocked.
        /// </summary>
        public override bool CanClose()
        {
            return closeButton != null && closeButton.gameObject.activeSelf;
        }
    }
}
