/*
 * Shows a list of achievement items and sends a claim on any of them to one handler set by the
 * owner. When the bound list finishes creating its item objects, the view collects their
 * controllers from under achievementItemRoot and rewires each claim event to OnItemClaimed, which
 * calls the stored callback. StartItems initialises the collected controllers, so it relies on
 * that collection having run or on the list being filled in the inspector.
 */
using System.Collections.Generic;
using BrataRen.Framework.DataBinding.UnityComponents;
using BrataRen.Framework.UI;
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.CityMerge.UI.Views
{
    public class AchievementPanelView : UIView
    {
        public Button closeButton;
        public List<AchievementItemController> achievementItems;
        public ListComponentBinding achievementListComponentBinding;

        /// <summary>
        /// Holds a single callback: BindOnItemClickedHandler replaces it rather than adding to it.
        /// </summary>
        private UnityEngine.Events.UnityAction<AchievementItemController> onItemClicked;

        public GameObject achievementItemRoot;

        public AchievementPanelView()
        {
        }

        public void BindCloseButtonHandler(UnityEngine.Events.UnityAction onClick)
        {
            closeButton.onClick.AddListener(onClick);
        }

        public void BindOnItemClickedHandler(UnityEngine.Events.UnityAction<AchievementItemController> onClick)
        {
            onItemClicked = onClick;
        }

        protected override void Awake()
        {
            base.Awake();
            achievementListComponentBinding.OnListItemsCreatedEvent += () => {
                // GetComponentsInChildren without arguments skips inactive children, so hidden
                // items are neither collected nor wired.
                achievementItems = new List<AchievementItemController>(achievementItemRoot.GetComponentsInChildren<AchievementItemController>());

                // Detaching before attaching keeps each surviving item subscribed once when the
                // list is rebuilt more than once.
                DetachEventHandlers();
                AttachEventHandlers();
            };  
        }

        public void StartItems ()
        {
            foreach (AchievementItemController controller in achievementItems)
                controller.Init();
        }


        private void DetachEventHandlers()
        {
            foreach (AchievementItemController itemController in achievementItems) {
                itemController.OnClaimedEvent -= OnItemClaimed;
            }
        }

        private void AttachEventHandlers()
        {
            foreach (AchievementItemController itemController in achievementItems) {
                itemController.OnClaimedEvent += OnItemClaimed;
            }
        }

        private void OnItemClaimed(AchievementItemController itemController)
        {
            if (onItemClicked != null) {
                onItemClicked(itemController);
            }
        }
    }
}
