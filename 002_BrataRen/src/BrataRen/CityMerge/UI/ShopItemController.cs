using BrataRen.Framework.DataBinding.UnityComponents;
using UnityEngine.UI;
using BrataRen.CityMerge.WorldArea;

namespace BrataRen.CityMerge.UI
{
    /// <summary>
    /// One row of a shop list, bound to its item under ContextPath. It reports its buy and its
    /// rewarded video button to its listeners.
    /// </summary>
    public class ShopItemController : ListItemComponentBinding
    {
        public Button buyButton;
        public Button rewardButton;
        public Image buildingImage;

        public delegate void OnClickedDelegate(ShopItemController item);

        public event OnClickedDelegate OnClickedBuyEvent;
        public event OnClickedDelegate OnClickedRewardEvent;

        protected override void Start()
        {
            base.Start();
            buyButton.onClick.AddListener(OnBuy);
            rewardButton.onClick.AddListener(OnReward);
        }

        public void UpdateBuildingImage(int level, WorldType worldType)
        {
            buildingImage.sprite = BuildingImageFactory.Instance.GetBuildingImage(level, worldType);
        }

        private void OnBuy()
        {
            if (OnClickedBuyEvent != null) OnClickedBuyEvent(this);
        }

        private void OnReward()
        {
            if (OnClickedRewardEvent != null) OnClickedRewardEvent(this);
        }
    }
}
