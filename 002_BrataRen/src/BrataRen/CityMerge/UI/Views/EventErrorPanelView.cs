/*
 * Error pop-up with only a close button. BindOnCloseButton plays the button sound once and adds
 * the given listener, and calling it again adds a second listener.
 */
using BrataRen.CityMerge.Audio;
using BrataRen.Framework.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services;
using UnityEngine.Analytics;

namespace BrataRen.CityMerge.UI.Views
{
    public class EventErrorPanelView : UIView
    {
        public Button closeButton;

        public EventErrorPanelView()
        {
        }          

        public void BindOnCloseButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.closeButton.onClick.AddListener(callback);
        }
    }
}
