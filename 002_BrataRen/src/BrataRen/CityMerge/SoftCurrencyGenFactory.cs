/*
 * Computes per-level soft currency generation for a building entity from three serialized
 * per-world tables, held on a ScriptableObject loaded lazily from Resources. The table value at
 * the building's level is multiplied by that world's prestige bonus from the stored player data.
 * In the first and second worlds, a party house having fun doubles the result. In the third world,
 * a frozen house halves it.
 */
using BrataRen.CityMerge.Components;
using BrataRen.CityMerge.Data;
using BrataRen.Framework.Services;
using UnityEngine;

namespace BrataRen.CityMerge
{
	[CreateAssetMenu]
	public class SoftCurrencyGenFactory : ScriptableObject
	{
        [SerializeField]
		double[] softCurrencyGen;
		[SerializeField]
		double[] softCurrencyGenSecondWorld;
		[SerializeField]
		double[] softCurrencyGenThirdWorld;

		static SoftCurrencyGenFactory instance;
       
      
		private SoftCurrencyGenFactory() {}

		public static SoftCurrencyGenFactory Instance
        {
            get
            {
                // The asset must sit in a Resources folder under the name
                // "SoftCurrencyGenFactory". It is loaded once and cached.
                return instance ?? (instance = Resources.Load<SoftCurrencyGenFactory>(
                    "SoftCurrencyGenFactory"));
            }
        }
      

        public double GetsoftCurrencyGen(Entitas.Entity entitiy, WorldArea.WorldType worldType)
        {
            int buildingLevel = entitiy.building.level;
			int partyMultiplier = (entitiy.hasPartyHouse && entitiy.partyHouse.HavingFun) ? 2 : 1;        
			float frozenMultiplier = (entitiy.hasFrozenHouse && entitiy.frozenHouse.State == FrozenHouseState.Frozen) ? 0.5f:  1;
            DataProvider dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            PlayerData playerData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            double results = 0;
        	double prestigeBonus = playerData.NewWorldData[(int)worldType].PrestigeBonus;
            // Example: level 3 in the first world with a table value of 10, a party running and a
            // prestige bonus of 1.5 gives 10 * 2 * 1.5 = 30. The frozen multiplier only applies in
            // the third world and the party multiplier only outside it. Any other world type
            // returns 0. A level past the table's end throws IndexOutOfRangeException.
            switch (worldType)
            {
                case WorldArea.WorldType.First:
                    results = softCurrencyGen[buildingLevel] * partyMultiplier*prestigeBonus;
					break;
                case WorldArea.WorldType.Second:
					results = softCurrencyGenSecondWorld[buildingLevel] *partyMultiplier*prestigeBonus;
                    break;
				case WorldArea.WorldType.Third:
					results = softCurrencyGenThirdWorld[buildingLevel]*frozenMultiplier*prestigeBonus;
                    break;
            }

            return results;
        }
    }
}
