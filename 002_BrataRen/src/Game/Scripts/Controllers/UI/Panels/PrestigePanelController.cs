/*
 * Drives the prestige panel. It turns on the prestige button once the first or second world
 * reaches MaxLevel, and it fills the panel text with the bonus a reset would add. On confirmation
 * it resets all three worlds. The constructor registers the controller under the same id as its
 * view, binds both buttons and subscribes to level changes. The do-it button closes the panel and
 * opens the shared warning popup. Only that popup's accept action runs OnDoIt, which removes
 * entities, resets and saves player data, clears the grids, returns to the first world and shows
 * the accept panel.
 */
namespace Game.Scripts.Controllers.UI.Panels
{
    using System;
    using System.Linq;
    using BrataRen.CityMerge;
    using BrataRen.CityMerge.Data;
    using BrataRen.CityMerge.WorldArea;
    using BrataRen.Framework.Services;
    using BrataRen.Framework.Services.Database;
    using BrataRen.Framework.UI;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    /// <summary>
    /// Panelctrl for prestige panel
    /// </summary>
    public class PrestigePanelController : IUIController
    {
        /// <summary>
        /// Level the first or second world must reach before prestige is offered. It is static and
        /// writable, so a change affects every instance and shows at the next level change.
        /// </summary>
        public static int MaxLevel = 20;
        private readonly GameDataContext _gameDataContext;
        private readonly UINavigationController _navigationController;
        private readonly DataProvider _dataProvider;
        private readonly World[] _worlds;
        private readonly PrestigePanelView _prestigePanelView;

        public PrestigePanelController(GameDataContext gameDataContext, UINavigationController navigationController, DataProvider dataProvider, World[] worlds)
        {
            this._gameDataContext = gameDataContext;
            this._navigationController = navigationController;
            this._dataProvider = dataProvider;
            this._worlds = worlds;
            // Fetches the view registered under "prestige_panel"; the two button bindings below
            // depend on it being present.
            this._prestigePanelView = navigationController.GetRegisteredView<PrestigePanelView>("prestige_panel");
            navigationController.RegisterController(this, "prestige_panel");
            this._prestigePanelView.BindOnCloseButton(this.OnClose);
            this._prestigePanelView.BindOnDoItButton(this.ShowWarningPopup);
            dataProvider.PlayerLevelChangeHandler += this.OnLevelChanged;
            // Called once with placeholder arguments, which OnLevelChanged ignores, so the button
            // state matches the stored levels before any level event fires.
            this.OnLevelChanged(0, 0, WorldType.First);
        }

        /// <summary>
        /// Looked up through the data provider by key on each access; the methods below change this
        /// record and then save it through the provider.
        /// </summary>
        private PlayerData PlayerData => this._dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");

        /// <summary>
        /// shows up warning message
        /// </summary>
        private void ShowWarningPopup()
        {
            // The panel closes before the warning opens. The cancel action is an empty delegate
            // rather than null because Show calls it directly.
            this.OnClose();
            WarningPanelController.Instance.Show("YOU SURE!", "This will reset your progress. Are you sure?", "Recreate!", this.OnDoIt, delegate
            {
            });
        }

        /// <summary>
        /// Resets the progress of the worlds and applies the prestige bonus
        /// </summary>
        private void OnDoIt()
        {
            this.OnClose();

            // Entities are removed before player data is reset and saved, and grid cells are
            // cleared after that. GoGreenLand then switches back to the first world and refreshes
            // all three sets of world buttons.
            this.CleanBuildings();
            this.ClearPlayerData();
            this.CleanCells();

            this.GoGreenLand();
            this.ClearFullLandNotification();

            this.ShowPrestigeAcceptPanel();
            BrataRen.CityMerge.Trackers.RestartGameTracker.SendEvent();
        }

        private void ClearFullLandNotification()
        {
            this._gameDataContext.SetValue("ui.ingame.notification.greenland.full", false);
            this._gameDataContext.SetValue("ui.ingame.notification.sunset.full", false);
            this._gameDataContext.SetValue("ui.ingame.notification.winter.full", false);
        }

        private void ShowPrestigeAcceptPanel()
        {
            this._navigationController.PushView("prestige_accept_panel");
            this._worlds[0].MergeCityNavigationController.prestigeButton.gameObject.SetActive(false);
        }

        private void GoGreenLand()
        {
            this._worlds[0].MergeCityNavigationController.GoGreenLand(false);
            this._gameDataContext.UpdateGreenlandWorldButtons(false);
            this._gameDataContext.UpdateSunsetWorldButtons(false);
            this._gameDataContext.UpdateWinterWorldButtons(false);
        }

        private void ClearPlayerData()
        {
            var level = this._dataProvider.GetRealPlayerLevel(WorldType.First);
            // Only levels above 15 count, capped at 40: level 25 gives 10, level 10 gives 0 and
            // level 70 gives 40.
            level = Mathf.Clamp(level - 15, 0, 40);
            for (var i = 0; i < 3; i++)
            {
                this.PlayerData.NewWorldData[i].Currency = 0;
                this.PlayerData.NewWorldData[i].Exp = 0;
                this.PlayerData.NewWorldData[i].PrestigeState++;
                // Compounds the stored bonus. With a clamped level of 10 the factor is 1 + 15 ×
                // 0.01 = 1.15, so a bonus of 1.0 becomes 1.15; the factor ranges from 1.05 to
                // 1.45. All three worlds get the same factor, taken from the first world's level.
                this.PlayerData.NewWorldData[i].PrestigeBonus *= 1d + ((5 + level) * 0.01);
                var wt = (WorldType) i;
                this._gameDataContext.SetCurrPlayerExperience(0, wt);
                this._gameDataContext.SetCurrPlayerSoftCurrency(0, wt);
                this._gameDataContext.UpdatePrestigeBadges(this.PlayerData.NewWorldData[i].PrestigeState);
                if (this.PlayerData.WinterChestData != null)
                {
                    this.PlayerData.WinterChestData.Init();
                }
            }

            this.PlayerData.StarterPackData.Restart();
            this._gameDataContext.SetValue("ui.starterpack.button.active", false);
            this.PlayerData.TotalThirdWorldCurrency = 0;


            // Purchased and unlocked buildings are dropped before the data is saved, so the saved
            // state already reflects the reset.
            this._dataProvider.RemoveAllPurchasedBuildings();
            this._dataProvider.RemoveAllUnlockedBuildings();
            this._dataProvider.PersistPlayerData();
            // Every world except the first is deactivated and notified with its level, read after
            // the reset above.
            foreach (var world in this._worlds)
            {
                if (world.Type != WorldType.First)
                {
                    world.IsActive = false;
                    world.OnActivateHandler(0, this._dataProvider.GetRealPlayerLevel(world.Type), world.Type);
                }
            }
        }

        private void CleanCells()
        {
            for (var i = 0; i < 3; i++)
            {
                var world = this._worlds[i];
                world.GridController.ClearCells();
                world.GridController.UpdateSizeAndPositionInstant();
                if (i != 0)
                {
                    world.IsActive = false;
                }
            }
        }

        private void CleanBuildings()
        {
            for (var i = 0; i < 3; i++)
            {
                var world = this._worlds[i];
                // Only the world at index 1 has its party house flagged to abort before its
                // entities are removed.
                if (i == 1)
                {
                    world.PartyHouseController.Abort = true;
                }

                // ToArray takes a fixed copy, so the loops walk a snapshot rather than the live
                // sequence. Every entity is removed first, then all are destroyed in reverse
                // order.
                var entities = this._worlds[i].GetAllEntities().ToArray();
                foreach (var entity in entities)
                {
                    world.WorldManager.RemoveEntity(entity, true);
                }

                for (var j = entities.Length - 1; j >= 0; j--)
                {
                    world.WorldManager.DestroyEntity(entities[j]);
                }
            }
        }

        private void OnClose()
        {
            this._navigationController.CloseView(this._prestigePanelView.viewId);
        }

        private void OnLevelChanged(int oldlevel, int level, WorldType worldtype)
        {
            int green = this._dataProvider.GetRealPlayerLevel(WorldType.First);
            int sunset = this._dataProvider.GetRealPlayerLevel(WorldType.Second);
            // Either world at or above MaxLevel enables the button; the third world's level is not
            // checked.
            var canPrestige = (green >= MaxLevel || (sunset >= MaxLevel));
            this._gameDataContext.SetValue("ui.button.world.prestige", canPrestige);
            if (canPrestige)
            {
                IDataStore store = ServiceLocator.Instance.GetService<IDataStore>();
                // While the prestige tutorial flag is unset in the data store, the button
                // animation is switched on. Once the flag is set this step is skipped, and the
                // animation is not switched off here.
                bool prestigeUnlocked = store.GetBool("prestigeTutorial");
                if (!prestigeUnlocked)
                {
                    this._gameDataContext.UpdatePrestigeButtonAnimation(true);
                }
            }
        }

        public void OnViewAppear()
        {
            var level = this._dataProvider.GetRealPlayerLevel(WorldType.First);
            level = Mathf.Clamp(level - 15, 0, 40);
            // Shows the growth a reset would add, not the new total. With a clamped level of 5 and
            // a stored bonus of 1.0: 1.0 × 0.10 = 0.10, times 100 gives 10, shown as 10%. The
            // modulo keeps only the part below 100, so a stored bonus of 12 gives 120, shown as
            // 20. The "#.##" format prints at most two decimals and an empty string for zero.
            var bonus = this.PlayerData.NewWorldData[0].PrestigeBonus * (0.01 * (5 + level));
            bonus *= 100d;
            bonus %= 100d;
            var infoText = "- Keep <color=#98229B>purchased upgrades</color>\n" +
                           "- Receive permanent <color=#98229B>" + bonus.ToString("#.##") + "%</color>\n" +
                           "bonus production to <color=#98229B>All</color>\n" +
                           "lands\n- Receive a <color=#98229B>special badge</color>\n";
            this._gameDataContext.SetValue("ui.popup.prestige.infotext", infoText);
            var prestigeCount = this._dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").NewWorldData[0].PrestigeState;
            // The badge shown is the one the next prestige would award, one above the first
            // world's current count.
            this._gameDataContext.SetValue("ui.popup.prestige.badgeid.info", prestigeCount + 1);
        }

        public void OnViewDisappear()
        { }
    }


    /// <summary>
    /// The UI View for prestige panel.
    /// </summary>
    public class PrestigePanelView : UIView
    {
        /// <summary>
        /// Close rect
        /// </summary>
        public Button CloseButton;
        public Button DoItButton;
        public void BindOnCloseButton(UnityAction callback)
        {
            this.CloseButton.onClick.AddListener(callback);
        }

        public void BindOnDoItButton(UnityAction callback)
        {
            this.DoItButton.onClick.AddListener(callback);
        }
    }
}
