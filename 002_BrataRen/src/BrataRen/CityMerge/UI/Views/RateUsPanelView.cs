/*
 * Rate-us pop-up with close, like and unlike buttons. Each is bound through its own method, which
 * plays the button sound once and adds the caller's listener.
 */
using System.Collections.Generic;
using BrataRen.CityMerge.Audio;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BrataRen.CityMerge.UI.Views
{
    public class RateUsPanelView : UIView
    {
        public Button closeButton;
        public Button likeButton;
        public Button unlikeButton;
        AnalyticsService analytics;

        public RateUsPanelView()
        {
        }

        /// <summary>
        /// Reports a "ui" custom analytics event with type rate_us and state main on every
        /// activation, so reopening the panel logs it again.
        /// </summary>
        private void OnEnable() 
        {
            string eventName = "ui";
            Analytics.CustomEvent(eventName, new Dictionary<string, object>
             {
                 { "type", "rate_us" },
                 { "state", "main" }
             });
        }

        public void BindOnCloseButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.closeButton.onClick.AddListener(callback);
        }

        public void BindOnLikeButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.likeButton.onClick.AddListener(callback);
        }

        /// <summary>
        /// As with the other binds, repeated calls add more listeners rather than replacing the old
        /// one.
        /// </summary>
        public void BindOnUnlikeButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.unlikeButton.onClick.AddListener(callback);
        }
    }
}
