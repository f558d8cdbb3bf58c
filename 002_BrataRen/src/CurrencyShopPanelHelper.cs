/*
 * Upgrades every world's crates and buildings to a newly bought crate tier, reacting to
 * better-crate purchases from both the currency shop and the starter pack panel. The handler reads
 * the player's stored crate tier and reorganizes only when the new tier is at least that high,
 * then refreshes the starter pack button in either case. Reorganizing unlocks residential
 * buildings up to the tier, raises crate contents, and swaps lower-level placed buildings for new
 * entities on the same grid cells.
 */
using BrataRen.CityMerge;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.UI;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services;
using Game.Scripts.Controllers.UI.Panels;
using Entitas;

public class CurrencyShopPanelHelper
{
    private readonly World[] _worlds;
    private readonly GameDataContext _gameDataContext;

    public CurrencyShopPanelHelper(CurrencyShopPanelController currencyShopPanelController,
      World[] worlds, StarterPackPanelController starterPackPanelController,
      GameDataContext gameDataContext)
    {
        this._worlds = worlds;
        this._gameDataContext = gameDataContext;        
        currencyShopPanelController.OnBetterCratesPurchaseHandler += this.OnBetterCratePurchased;
        starterPackPanelController.OnBetterCratesPurchaseHandler += this.OnBetterCratePurchased;
    }

    public void OnBetterCratePurchased(BetterCrateType type)
    {
        var dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
        var currentCrate = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData", null)
            .BetterCrateType;

        // Using >= means buying the tier already stored still reruns the upgrade.
        if (type >= currentCrate)
        {
            this.ReOrganizeCrates(type);
        }

        this._gameDataContext.UpdateStarterpackButtonActive();
    }

    private void ReOrganizeCrates(BetterCrateType type)
    {
        var dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
        foreach (var world in this._worlds)
        {
            // Loops type + 1 times, so a tier whose value is 2 unlocks residential_0 through
            // residential_2.
            for (int i = 0; i < (int)(type + 1); i++)
            {
                var name = "residential_" + i;
                // Second worlds get a sunset_ prefix and third worlds get winter_, as in
                // winter_residential_1; other worlds use the plain name.
                if (world.Type == WorldType.Second)
                {
                    name = "sunset_" + name;
                }
                else if (world.Type == WorldType.Third)
                {
                    name = "winter_" + name;
                }

                dataProvider.AddUnlockedBuilding(name, world.Type);
            }

            var crateEntities = world.GetAllCrateEntities();
            foreach (var entity in crateEntities)
            {
                // Crates holding a mystery box are left alone; others below the tier level get
                // that level's building data.
                if (!entity.hasMysteryBox && entity.crate.buildingData.level < (int)type)
                {
                    entity.crate.buildingData = dataProvider
                        .GetBuildingDataByTypeAndLevel(entity.crate.buildingData.buildingType,
                            world.Type, (int)type, true);
                }
            }

            var buidlingEntities = world.GetAllBuildingEntities();
            foreach (var entity in buidlingEntities)
            {
                if (entity.hasBuilding && entity.building.level < (int)type)
                {
                    var newLevelBuilidng = dataProvider
                        .GetBuildingByTypeAndLevel(entity.building.buildingType,
                            world.Type, (int)type, false);
                    // The old entity is removed from the world but destroyed only after its grid
                    // position has been used to place the replacement.
                    world.WorldManager.RemoveEntity(entity, true);
                    world.GridController.PositionEntity(newLevelBuilidng,
                        entity.grid.gridPosition.x, entity.grid.gridPosition.y, true, null);
                    world.WorldManager.DestroyEntity(entity);
                }
            }
        }
    }
}
