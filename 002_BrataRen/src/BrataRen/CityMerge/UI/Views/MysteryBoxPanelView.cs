/*
 * Mystery box pop-up that exposes its buttons, images, ribbon, title and spinning object as fields
 * for a controller to set up. Only the close and rewarded buttons have Bind methods.
 */
using BrataRen.CityMerge.Audio;
using BrataRen.CityMerge.Data;
using BrataRen.Framework.DataBinding.Core;
using BrataRen.Framework.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace BrataRen.CityMerge.UI.Views
{
    public class MysteryBoxPanelView : UIView
    {
        public Button closeButton;
        public Button rewardedButton;
        public GameObject rewardedContainer;
        public GameObject watchAdsText;        
        public GameObject houseImage;
        public GameObject buildingImage;
        public GameObject spinning;
        public Image ribbon;
        public TMPro.TextMeshProUGUI title;
        public GameObject lockButton2;

        public MysteryBoxPanelView()
        {
        }

        public void BindOnCloseButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.closeButton.onClick.AddListener(callback);
        }

        public void BindOnRewardedButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.rewardedButton.onClick.AddListener(callback);
        }

        /// <summary>
        /// Closing is allowed only while the close button exists and is active on its own
        /// GameObject, so a controller can block closing by hiding that button.
        /// </summary>
        public override bool CanClose()
        {
            return closeButton != null && closeButton.gameObject.activeSelf;
        }
    }
}
