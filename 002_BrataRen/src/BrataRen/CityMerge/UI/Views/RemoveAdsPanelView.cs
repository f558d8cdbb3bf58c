/*
 * Offers the remove-ads purchase. A controller binds the close and buy buttons and can write the
 * price into priceText. Each bind plays the button sound once and adds a listener, so binding
 * twice doubles the callbacks.
 */
using BrataRen.CityMerge.Audio;
using BrataRen.Framework.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BrataRen.CityMerge.UI.Views
{
    public class RemoveAdsPanelView : UIView
    {
        public Button closeButton;
        public Button buyRemoveAdsButton;
        public Text priceText;

        public RemoveAdsPanelView()
        {
        }

        public void BindOnCloseButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.closeButton.onClick.AddListener(callback);
        }

        public void BindOnBuyRemoveAdsButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.buyRemoveAdsButton.onClick.AddListener(callback);
        }
    }
}
