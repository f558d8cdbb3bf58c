/*
 * Lists currency shop items and sends a buy click on any of them to one callback. Each time the
 * list binding reports its items created, Awake's handler rebuilds shopItems from the
 * ShopItemController components under shopItemRoot and rewires their buy events.
 * BindOnItemClickedHandler stores that single callback, while the close button takes listeners
 * directly.
 */
using System.Collections.Generic;
using BrataRen.Framework.DataBinding.UnityComponents;
using BrataRen.Framework.UI;
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.CityMerge.UI.Views
{
    public class CurrencyShopPanelView : UIView
    {
        public Button closeButton;
        public GameObject shopItemRoot;

        private List<ShopItemController> shopItems;
        private ListComponentBinding currencyShopListBinding;

        private UnityEngine.Events.UnityAction<ShopItemController> onStoreitemClicked;

        public CurrencyShopPanelView()
        {

        }

        protected override void Awake()
        {
            base.Awake();
            // Takes the first binding found in the hierarchy, the panel itself included, so a
            // second list binding under this panel is never used.
            currencyShopListBinding = GetComponentInChildren<ListComponentBinding>();
            currencyShopListBinding.OnListItemsCreatedEvent += () =>
            {
                shopItems = new List<ShopItemController>(shopItemRoot.GetComponentsInChildren<ShopItemController>());

                // Removing before adding stops items that survive a rebuild from firing the
                // callback twice.
                DetachEventHandlers();
                AttachEventHandlers();
            };
        }

        #region Event Handlers

        private void DetachEventHandlers()
        {
            foreach (ShopItemController itemController in shopItems)
            {
                itemController.OnClickedBuyEvent -= OnItemBuyButtonClicked;
            }
        }

        private void AttachEventHandlers()
        {
            foreach (ShopItemController itemController in shopItems)
            {
                itemController.OnClickedBuyEvent += OnItemBuyButtonClicked;
            }
        }

        private void OnItemBuyButtonClicked(ShopItemController itemController)
        {
            // A click before a handler is bound is dropped.
            if (onStoreitemClicked != null)
            {
                onStoreitemClicked(itemController);
            }
        }

        public void BindOnItemClickedHandler(UnityEngine.Events.UnityAction<ShopItemController> onClick)
        {
            onStoreitemClicked = onClick;
        }
        public void BindCloseButtonHandler(UnityEngine.Events.UnityAction onClick)
        {
            closeButton.onClick.AddListener(onClick);
        }

        #endregion Event Handlers
    }
}
