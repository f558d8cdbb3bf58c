/*
 * Sends a Unity Analytics ui event each time the Button on the same GameObject is clicked, tagged
 * with the inspector-set type and screen; screen is sent under the step key. A Button component is
 * required when Start runs.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using System.Collections.Generic;

namespace BrataRen.CityMerge.Trackers
{
    public class ButtonTracker: MonoBehaviour
    {
        public string type;
        public string screen;

        private Button button;

        private void Start()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(TrackButtonPressed);
        }
        
        private void TrackButtonPressed()
        {
            string name = "ui";
            
            Analytics.CustomEvent(name, new Dictionary<string, object>
            {
                {"type", type},
                {"step", screen}
            });
        }
    }
}
