/*
 * Exposes the panel's close button so a controller can add a click listener. The bind call plays
 * the button sound once, and each further call adds another listener.
 */
using BrataRen.CityMerge.Audio;
using BrataRen.Framework.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BrataRen.CityMerge.UI.Views
{
    public class DiamondPanelView : UIView
    {
        public Button closeButton;

        public void BindOnCloseButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.closeButton.onClick.AddListener(callback);
        }
    }
}
