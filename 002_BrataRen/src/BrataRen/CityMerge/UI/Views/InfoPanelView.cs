/*
 * Information pop-up whose only control is a close button. The bind call plays the button sound
 * once and adds the caller's listener.
 */
using BrataRen.CityMerge.Audio;
using BrataRen.Framework.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BrataRen.CityMerge.UI.Views
{
    public class InfoPanelView : UIView
    {
        public Button closeButton;

        public void BindOnCloseButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.closeButton.onClick.AddListener(callback);
        }
    }
}
