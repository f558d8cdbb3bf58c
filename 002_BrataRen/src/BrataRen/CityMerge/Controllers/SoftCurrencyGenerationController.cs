/*
 * Pays out soft currency each frame for every generator entity in one world and shows a pooled
 * floating-number effect, a coin-pop animation and, in the active world, a sound for each payout.
 * Execute also sums a per-second income figure for display and, at most once per update period
 * after a payout, refreshes residential shop costs and availability. A snapshot of purchasable
 * buildings, taken on the first check and renewed by OnShopClosed, is compared with the current
 * list to raise the shop notice. The event then reports which buildings are new since that
 * snapshot.
 */
using System.Collections.Generic;
using Entitas;
using UnityEngine;
using BrataRen.CityMerge.Audio;
using System.Linq;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.Components;
using BrataRen.Framework.Services;
using BrataRen.Framework.Pooling;
using BrataRen.CityMerge.WorldArea;

namespace BrataRen.CityMerge.Controllers
{	
	/// <summary>
	/// Listeners receive the purchasable residential buildings whose ids were absent from the last
	/// snapshot, plus the world they belong to.
	/// </summary>
	public delegate void UpdateNewShopBuildingsBanners (List<BuildingVO> newbuildings, WorldType worldtype);
					
	public class SoftCurrencyGenerationController :  IInitializeSystem, IExecuteSystem
	{	
		public event UpdateNewShopBuildingsBanners UpdateNewShopBuildingsBanners;
		
		private WorldManager worldManager;
		private DataProvider dataProvider;
		
		/// <summary>
		/// Earliest time the shop refresh may run; Initialize seeds it and each refresh pushes it
		/// forward by updateTimePeriod.
		/// </summary>
		private float nextShopUpdateTime = 0.0f;
		private float updateTimePeriod = 1.0f;
		/// <summary>
		/// Set by any payout and cleared by the refresh, so shop data is only recomputed after
		/// currency has actually been gained.
		/// </summary>
		private bool needShopUpdate = false;
		
		readonly World _world;
		private GameDataContext gameDataContext;
		
		/// <summary>
		/// Snapshot of purchasable buildings used as the baseline for spotting new shop items; null
		/// until the first notification check in the active world.
		/// </summary>
		List<BuildingVO> _availableBuildings = null;
		
		bool _hasNewItemInShop;
		
		/// <summary>
		/// Setting the flag also pushes it to the shop button's notice image, so the two stay in
		/// step.
		/// </summary>
		public bool HasNewItemInShop { 
			get
			{
				return _hasNewItemInShop;
			}
			set
			{
				_hasNewItemInShop = value;
				gameDataContext.SetShopButtonNoticationImage(_hasNewItemInShop);
			}
		}
		
		public SoftCurrencyGenerationController(World world, GameDataContext gameDataContext)
		{	
			dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
			
			_world = world;
			worldManager = _world.WorldManager;
			this.gameDataContext = gameDataContext;
		}
		
		public void Initialize()
		{
			nextShopUpdateTime = Time.time + updateTimePeriod;
		}

		public void HideShopNotification()
		{
			gameDataContext.SetShopButtonNoticationImage(false);
		}
		
		GameObject fx;
		
		public void Execute()
		{
			// World-specific house controllers are ticked here first, ahead of this frame's
			// generator payouts.
			if (_world.Type == WorldType.Second && _world.PartyHouseController != null)
				_world.PartyHouseController.CheckForUpdate (false);
			
			if (_world.Type == WorldType.Third && _world.FrozenHouseController != null)
				_world.FrozenHouseController.Execute();
			
			List<Entity> allEntities = worldManager.GetAllSoftCurrGenEntities();
			double perSecond = 0;
			foreach (Entity entity in allEntities)
			{	
				// The entity list spans all worlds, so entities from other worlds are skipped.
				if (entity.world.WorldType != _world.Type)
					continue;
				
				SoftCurrencyGenerator softGenerator = entity.softCurrencyGenerator;
				
				double quantity = SoftCurrencyGenFactory.Instance.GetsoftCurrencyGen(entity, _world.Type );
				
				// Double production applies to the First and Third worlds only; in the Second
				// world the flag is still passed to the floating effect but the amount is
				// unchanged.
				if (CityMergeServices.GetStackableService().EnableGoldProduction[(int)_world.Type])
				if (_world.Type == BrataRen.CityMerge.WorldArea.WorldType.First || _world.Type == BrataRen.CityMerge.WorldArea.WorldType.Third)
					quantity *= 2;
				// Crates and mystery boxes add nothing to income; e.g. quantity 5 doubled to 10
				// with a 2-second period adds 5 to perSecond.
				if (!entity.hasCrate && !entity.hasMysteryBox) perSecond += quantity / softGenerator.softCurrencyGenPeriod;
				
				// A generator pays only once its timer has expired; its next time is counted from
				// now, not from the missed deadline.
				if (Time.time >= softGenerator.nextSoftCurrGenTime && quantity >= 0 && !entity.hasCrate && !entity.hasMysteryBox) {
					
					dataProvider.AddSoftCurrency (quantity, _world.Type);
					softGenerator.nextSoftCurrGenTime = Time.time + softGenerator.softCurrencyGenPeriod; 
					Color32 white = new Color32 (255, 255, 255, 255);
					switch (_world.Type) {
					case WorldType.First:
						fx = ServiceLocator.Instance.GetService<PoolProvider> ().RequestGameObject ("floatingCoinFX");
						break;
					case WorldType.Second:
						string key = entity.hasPartyHouse && entity.partyHouse.HavingFun ? "floatingPartyBucksFX" : "floatingBucksFX";
						fx = ServiceLocator.Instance.GetService<PoolProvider> ().RequestGameObject (key);
						break;
					case WorldType.Third:
						bool snowBoost = CityMergeServices.GetStackableService ().RemainingTime [(int)_world.Type] > 0;
						string winterKey = entity.hasFrozenHouse && entity.frozenHouse.State == Components.FrozenHouseState.Frozen
							? "floatingWinterCoinLowFX"
							: snowBoost ? "floatingWinterCoinHighFX" : "floatingWinterCoinFX";
						fx = ServiceLocator.Instance.GetService<PoolProvider>().RequestGameObject(winterKey);
						break;
					}						
					
					
					Vector3 pos = entity.view.view.transform.position;
					// The effect is placed at the entity's x and y, but at a depth one unit past
					// the camera's own z.
					pos.z = Camera.main.transform.position.z + 1;
					fx.transform.position = pos;
					FloatingGameObject floating = fx.GetComponent<FloatingGameObject>();
					floating.SetDoubleCoinProduction (CityMergeServices.GetStackableService().EnableGoldProduction[(int)_world.Type]);
					double number = quantity;
					string suffix = Utils.GetFormattedValue(quantity, ref number);
					// A zero value is written out explicitly, because the "#.##" format turns 0
					// into an empty string.
					floating.SetText((number != 0 ? number.ToString("#.##") : 0.ToString()) + suffix, white);
					floating.Animate();
				
					entity.animator.animator.SetTrigger("CoinPop");
					
					
					// The sound plays only for the world on screen, while payouts still happen in
					// background worlds.
					if (World.ActiveWorld == _world.Type)
						AudioController.Inst.PlayEffect("goldGain");					

					needShopUpdate = true;
				}
			}

			// Written every frame, even when nothing paid out, so the display tracks entities as
			// they are added or boxed.
			gameDataContext.SetGoldPerSec(perSecond, _world.Type);

			// Throttles the shop refresh: e.g. with a 1-second period, many payouts within a
			// second cause a single refresh.
			if (needShopUpdate && Time.time > nextShopUpdateTime)
			{
				gameDataContext.UpdateBuildingCostsForShop(BuildingType.Residential);
				gameDataContext.SetItemsAvailableInShop(BuildingType.Residential);
				nextShopUpdateTime = Time.time + updateTimePeriod;
				needShopUpdate = false;
				
				UpdateShopNotification();
			}
		}
		
		void UpdateShopNotification()
		{
			// Notice and banner updates are skipped while another world is on screen.
			if (World.ActiveWorld == _world.Type)
			{
				List<BuildingVO> purchasableBuildings = gameDataContext.GetPurchasableBuildings(BuildingType.Residential, _world.Type);
				
				// On the first check, the current list becomes the baseline, so nothing counts as
				// new yet.
				if (_availableBuildings == null)
					_availableBuildings = purchasableBuildings;
				
				int availableBuildingsCount = _availableBuildings?.Count ?? 0;
				// Only the counts are compared here; a change in count sets the flag, while an
				// already set flag is re-sent to the image, and otherwise the image is cleared.
				if (!HasNewItemInShop && availableBuildingsCount != 0 && availableBuildingsCount != purchasableBuildings.Count)
				{
					HasNewItemInShop = true;
				}
				else if (HasNewItemInShop)
				{
					gameDataContext.SetShopButtonNoticationImage(true);
				}
				else if(availableBuildingsCount != 0)
				{
					gameDataContext.SetShopButtonNoticationImage(false);
				}
				
				if (HasNewItemInShop && _availableBuildings != null)
				{
					// New buildings are those whose id is missing from the snapshot, with
					// "residential_1" always excluded.
					var newbuildings = purchasableBuildings.Select(availableBuilding => new
						                                                    {
							                                                    availableBuilding,
							                                                    isIn = _availableBuildings.Any(buildingVo => buildingVo.id == availableBuilding.id)
						                                                    })
						                                       .Where(
							                                       _ => !_.isIn && _.availableBuilding.id != "residential_1")
						                                       .Select(_ => _.availableBuilding).ToList();
					OnUpdateNewShopBuildingsBanners(newbuildings, _world.Type);
				}
			}
		}
		
		protected virtual void OnUpdateNewShopBuildingsBanners(List<BuildingVO> newbuildings, WorldType worldtype)
		{
			UpdateNewShopBuildingsBanners handler = UpdateNewShopBuildingsBanners;
			if (handler != null) 
				handler(newbuildings, worldtype);
		}
		
		public void OnShopClosed()
		{
			// Closing the shop makes the current list the new baseline and clears the notice.
			_availableBuildings = gameDataContext.GetPurchasableBuildings(BuildingType.Residential, _world.Type);
			HasNewItemInShop = false;
		}
	}
}
