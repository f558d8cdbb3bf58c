/*
 * Offers a drop-increase purchase with close and purchase buttons that a controller wires up
 * through the two Bind methods. Each Bind call plays the button sound once and adds a listener, so
 * binding twice makes one click run the callback twice.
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
    public class DropIncreaseShopView : UIView
    {
        public Button closeButton;
        public Button purchaseButton;

        public DropIncreaseShopView()
        {

        }

        public void BindOnCloseButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.closeButton.onClick.AddListener(callback);
        }

        public void BindOnPurchaseButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.purchaseButton.onClick.AddListener(callback);
        }
    }
}
