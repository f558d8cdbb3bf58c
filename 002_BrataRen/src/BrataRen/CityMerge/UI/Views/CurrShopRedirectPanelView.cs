/*
 * Exposes the close and shop buttons of a redirect panel so a controller can attach click
 * callbacks. Each Bind call plays the button sound once and adds a listener, and repeated binds
 * stack listeners on the same button.
 */
using BrataRen.CityMerge.Audio;
using BrataRen.Framework.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BrataRen.CityMerge.UI.Views
{
    public class CurrShopRedirectPanelView : UIView
    {
        public Button closeButton;
        public Button shopButton;

        public void BindOnCloseButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.closeButton.onClick.AddListener(callback);
        }

        public void BindOnShopButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.shopButton.onClick.AddListener(callback);
        }
    }
}
