/*
 * Shop panel that lists buildings by tab and reports item clicks and list loads to its controller.
 * When the bound list reports its items created, the handler rebuilds shopItems from the
 * ShopItemController components under shopItemRoot and rewires their buy and reward events. It
 * then refreshes each item's building image for the active world and raises ShopItemsLoaded. Buy
 * and reward clicks each go to one stored callback set by the matching Bind method, while the tab
 * toggles, close button and mystery box button take listeners directly.
 */
using BrataRen.CityMerge.Audio;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.DataBinding.UnityComponents;
using BrataRen.Framework.Services;
using BrataRen.Framework.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.CityMerge.UI.Views
{
    /// <summary>
    /// Signature of the event raised after every rebuild of the item list, carrying the new list.
    /// </summary>
    public delegate void ShopItemsLoaded(List<ShopItemController> shopitems);
    public class ShopPanelView : UIView
    {
        public Toggle defaultTab;
        public Toggle residentialTabButton;
        public Toggle servicesTabButton;
        public Toggle commercialTabButton;
        public Button closeButton;
        public Button mysteryBoxButton;
        public Button mysteryBoxCountDownButton;

        public GameObject shopItemRoot;
        public RectTransform scrollViewContent;
        public List<ShopItemController> shopItems;

        /// <summary>
        /// Each holds one callback. Binding again replaces it, and clicks before binding are
        /// ignored.
        /// </summary>
        private UnityEngine.Events.UnityAction<ShopItemController> onShopitemClicked;
        private UnityEngine.Events.UnityAction<ShopItemController> onItemRewardButtonClicked;
        public event ShopItemsLoaded ShopItemsLoaded;

        public ListComponentBinding shopListComponentBinding;
        public GameDataContext GameDataContext;

        public ShopPanelView()
        {
        }

        protected override void Awake()
        {
            base.Awake();

            
            shopListComponentBinding.OnListItemsCreatedEvent += () =>
            {
                shopItems = new List<ShopItemController>(shopItemRoot.GetComponentsInChildren<ShopItemController>());
                // Detaching and then attaching keeps items that survive a rebuild subscribed once,
                // so one click calls the callback once.
                DetachEventHandlers();
                AttachEventHandlers();
                
                // Images are set before ShopItemsLoaded fires, so listeners see items that already
                // show the active world's buildings.
                UpdateShopBuildings();
                
                OnShopItemsLoaded(shopItems);
            };

        }
        
        public void UpdateShopBuildings()
        {
            var world = World.ActiveWorld;
            // Only residential buildings that can be bought in the active world are looked up, so
            // items of other types keep their images.
            var buildingsInWorld = GameDataContext.GetPurchasableBuildings(BuildingType.Residential, World.ActiveWorld);
            foreach (var shopItem in shopItems)
            {
                // Each item's building id is read from the data context at the item's own path
                // plus ".id".
                var buildingName = GameDataContext.GetValue<string>(shopItem.ContextPath + ".id");
                foreach (var buildingVO in buildingsInWorld)
                {
                    // The first building with the same id and world wins, and an item with no
                    // match keeps its current image. For example, a match at level 3 passes 3 and
                    // the active world to UpdateBuildingImage.
                    if (buildingVO.id == buildingName && buildingVO.worldType == world)
                    {
                        shopItem.UpdateBuildingImage(buildingVO.level, buildingVO.worldType);
                        break;
                    }
                }
            }
        }

        #region EventHandlers

        private void DetachEventHandlers()
        {
            foreach (ShopItemController itemController in shopItems) {
                itemController.OnClickedBuyEvent -= OnItemBuyButtonClicked;
                itemController.OnClickedRewardEvent -= OnItemRewardButtonClicked;
            }
        }

        private void AttachEventHandlers()
        {
            foreach (ShopItemController itemController in shopItems) {
                itemController.OnClickedBuyEvent += OnItemBuyButtonClicked;
                itemController.OnClickedRewardEvent += OnItemRewardButtonClicked;
            }
        }

        private void OnItemBuyButtonClicked(ShopItemController itemController)
        {
            if (onShopitemClicked != null) {
                onShopitemClicked(itemController);
            }
        }

        private void OnItemRewardButtonClicked(ShopItemController itemController)
        {
            if (onItemRewardButtonClicked != null) {
                onItemRewardButtonClicked(itemController);
            }
        }

        public void BindOnMysterBoxClickedHandler(UnityEngine.Events.UnityAction onClick)
        {
            mysteryBoxButton.onClick.AddListener(onClick);
        }

        public void BindOnItemClickedHandler(UnityEngine.Events.UnityAction<ShopItemController> onClick)
        {
            onShopitemClicked = onClick;
        }

        public void BindOnItemRewardedClickedHandler(UnityEngine.Events.UnityAction<ShopItemController> onClick)
        {
            onItemRewardButtonClicked = onClick;
        }

        /// <summary>
        /// Tab handlers receive the toggle's new isOn value, so they run on both selection and
        /// deselection.
        /// </summary>
        public void BindResidentialButtonHandler(UnityEngine.Events.UnityAction<bool> onClick)
        {
            residentialTabButton.onValueChanged.AddListener(onClick);
        }

        public void BindCommercialButtonHandler(UnityEngine.Events.UnityAction<bool> onClick)
        {
            commercialTabButton.onValueChanged.AddListener(onClick);
        }

        public void BindServicesButtonHandler(UnityEngine.Events.UnityAction<bool> onClick)
        {
            servicesTabButton.onValueChanged.AddListener(onClick);
        }

        public void BindCloseButtonHandler(UnityEngine.Events.UnityAction onClick)
        {
            closeButton.onClick.AddListener(onClick);
        }

        #endregion EventHandlers
        protected virtual void OnShopItemsLoaded(List<ShopItemController> shopitems)
        {
            // Does nothing when there are no subscribers.
            ShopItemsLoaded?.Invoke(shopitems);
        }
    }
}
