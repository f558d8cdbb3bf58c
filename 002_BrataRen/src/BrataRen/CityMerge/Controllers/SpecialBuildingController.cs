/*
 * Gives a merge a chance to spawn a special building crate. TrySpawn rolls a percentage for the
 * merge id, and on a hit ChooseSpecialBuilding makes a weighted pick from the results unlocked at
 * the player's First world level. The chosen building is spawned through the crate controller.
 * Both tables are loaded once in the constructor.
 */
using UnityEngine;
using System.Collections.Generic;
using Entitas;
using BrataRen.CityMerge.Data;
using BrataRen.Framework.Services;
using BrataRen.CityMerge.WorldArea;

namespace BrataRen.CityMerge.Controllers
{		
	public class SpecialBuildingController :  IInitializeSystem
	{
		CrateSpawnController crateSpawnController;
		private DataProvider dataProvider;
		private List<BuildingSpawnChance> buildingSpawnChance;
		private List<BuildingSpawnResult> buildingSpawnResults;

		public SpecialBuildingController(CrateSpawnController crateSpawnController)
		{
			this.crateSpawnController = crateSpawnController;
			dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
			buildingSpawnChance = dataProvider.GetSingleData<BuildingSpawnChanceRoot> ("Data/Buildings/building_spawn_chance_data").buildingSpawnChance;
			buildingSpawnResults = dataProvider.GetSingleData<BuildingSpawnResultRoot> ("Data/Buildings/building_spawn_result_data").buildingSpawnResult;
		}

		public void Initialize ()
		{
		}
			
		public void TrySpawn (string mergeId)
		{	
			foreach (var chance in buildingSpawnChance) {
				// Each matching row with a positive chance gets its own 0–100 roll; the first hit
				// spawns and stops the loop.
				if (string.Equals (mergeId, chance.mergeId) && chance.spawnChance > 0) {
					if (chance.spawnChance > Random.Range(0f, 100f)) {
						ChooseSpecialBuilding(chance.mergeId);
						break;
					}
				}
			}
		}

		void ChooseSpecialBuilding (string mergeId)
		{
			List<BuildingSpawnResult> eligibleResults = new List<BuildingSpawnResult>();
			float totalWeight = 0.0f;
			foreach (var result in buildingSpawnResults) {
				// Rows whose minLevel is above the player's level are left out of both the
				// candidate list and the weight total.
				if (string.Equals(mergeId, result.mergeId) && result.minLevel <= dataProvider.GetPlayerLevel(WorldType.First)) {
					eligibleResults.Add(result);
					totalWeight += result.weight;
				}
			}

			// Cumulative weights pick the result: with weights 1 and 3 the total is 4, and a roll
			// of 2.5 passes 1 but falls below 4, so the second result is chosen.
			var randomSpecialCrate = Random.Range(0, totalWeight);
			totalWeight = 0;

			foreach (var result in eligibleResults) {
				totalWeight += result.weight;

				if (randomSpecialCrate < totalWeight) {
					
					BuildingVO buildingVO = dataProvider.GetBuildingById (result.resultId);
					// The crate id depends on whether the better-crates upgrade has been bought.
					var normalResidentialCrateID = !dataProvider.HasPurchasedTierTwoBetterCratesIncrease() ? DataProvider.CRATE_NORMAL_RESIDENTIAL_ID : DataProvider.CRATE_NORMAL_RESIDENTIAL_ID2;
					crateSpawnController.SpawnCrate (buildingVO, true, normalResidentialCrateID);
					break;
				}
			}
		}
	}
}
