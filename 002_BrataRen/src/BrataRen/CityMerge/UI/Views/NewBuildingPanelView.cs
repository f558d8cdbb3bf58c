/*
 * Shows a newly unlocked building through buildingImage and lets a controller attach a close
 * listener. Unlike most panels here, binding plays no sound.
 */
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BrataRen.CityMerge.UI.Views
{
    public class NewBuildingPanelView : UIView
    {
        public Button closeButton;
        public RectTransform buildingImage;

        public NewBuildingPanelView()
        {
        }

        public void BindOnCloseButton(UnityAction callback)
        {
            this.closeButton.onClick.AddListener(callback);
        }
    }
}
