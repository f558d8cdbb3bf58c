/*
 * Exposes the panel's close button so a controller can attach a click listener. Binding plays the
 * button sound once, and each further bind adds another listener.
 */
using BrataRen.CityMerge.Audio;
using BrataRen.CityMerge.Data;
using BrataRen.Framework.DataBinding.Core;
using BrataRen.Framework.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BrataRen.CityMerge.UI.Views
{
    public class DoubledPanelView : UIView
    {
        public Button closeButton;

        public void BindOnCloseButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.closeButton.onClick.AddListener(callback);
        }
    }
}
