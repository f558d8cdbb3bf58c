/*
 * Debug-menu options for the game: each public property or method is a tweak or cheat, and its
 * Category attribute groups it with related entries. Most entries go through a DataProvider that
 * is looked up lazily, and ad entries go through CityMergeServices' ad manager. Experience and
 * land-tier entries change stored player data, then copy the new total into the "gamedata" context
 * and ask the world's grid controller to unlock cells. These steps must run in that order so the
 * context and grid see the updated value.
 */
using System.ComponentModel;
using BrataRen.CityMerge;
using BrataRen.CityMerge.Data;
using UnityEngine;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.DataBinding.Core;
using BrataRen.Framework.Services;

public class SROptions {

	/// <summary>
	/// Cached on first use by the DataProvider property. Some methods below read this field
	/// directly and depend on that property having filled it first.
	/// </summary>
	DataProvider dataProvider;
	/// <summary>
	/// Cached on first use by the Context property.
	/// </summary>
	GameDataContext gameContext;

	public SROptions ()
	{
	}

	/// <summary>
	/// Asks the ServiceLocator only while the cache is null, so later reads reuse one instance. A
	/// null result is not cached, and the next read asks again.
	/// </summary>
	private DataProvider DataProvider {
		get {
			if (dataProvider == null) {
				dataProvider = ServiceLocator.Instance.GetService<DataProvider> ();
			}
			return dataProvider;
		}
	}

	/// <summary>
	/// Looks up the context registered under "gamedata" and casts it. If that entry holds another
	/// type, the cast throws InvalidCastException.
	/// </summary>
	private GameDataContext Context {
		get {
			if (gameContext == null) {
				gameContext = ((GameDataContext)ContextManager.Inst ["gamedata"]);
			}
			return gameContext;
		}
	}

	#region GameConfig
	[Category ("Game Config")]
	public bool ToggleSpecialBuildings {
		// The getter and the setter both go to the DataProvider, so this entry always shows and
		// changes the stored flag, not a copy held here.
		get { return DataProvider.GetCanSpawnSpecialBuilding (); }
		set { DataProvider.SetCanSpawnSpecialBuilding (value); }
	}
	#endregion

	#region IAP
	[Category ("IAP Testing")]
	public void ForceConsumeAll(){
	}
	#endregion

	#region Ads
	[Category ("Ad Tests")]
	public void showBanner(){
		CityMergeServices.GetAdManager().ShowBanner();
	}

	[Category ("Ad Tests")]
	public void hideBaner(){

		CityMergeServices.GetAdManager().HideBanner();
	}

	[Category ("Ad Tests")]
	public void setBannerPositionTopCenter(){
		CityMergeServices.GetAdManager ().SetBannerPosition (BrataRen.Framework.Services.Advertising.BannerPosition.TopCenter);
	}

	[Category ("Ad Tests")]
	public void setBannerPositionBottomCenter(){
		CityMergeServices.GetAdManager ().SetBannerPosition (BrataRen.Framework.Services.Advertising.BannerPosition.BottomCenter);
	}

	[Category ("Ad Tests")]
	public void isBannerShown(){
		// The result of this first call is discarded. Only the second call, inside the log line,
		// is shown.
		CityMergeServices.GetAdManager ().IsBannerShown ();
		Debug.Log ("********** isBannerShown : " + CityMergeServices.GetAdManager ().IsBannerShown ());
	}

	[Category ("Ad Tests")]
	public void prepareInterstitial(){
		CityMergeServices.GetAdManager().PrepareInterstitial();
	}

	[Category ("Ad Tests")]
	public void showInterstitial(){
		CityMergeServices.GetAdManager().ShowInterstitial();
	}

	[Category ("Ad Tests")]
	public void prepareRewarded(){
		CityMergeServices.GetAdManager().PrepareRewardedVideo();
	}

	[Category ("Ad Tests")]
	public void showRewarded(){
		// The Add1000SoftCurrency method group becomes the reward delegate. Each time the ad
		// manager invokes it, 1000 soft currency goes to the first world.
		CityMergeServices.GetAdManager().ShowRewardedVideo(Add1000SoftCurrency);
	}
	#endregion

	#region CurrencyCheats
	[Category ("Game Cheats")]
	public void Add100SoftCurrency() {
		DataProvider.AddSoftCurrency(100, WorldType.First);
	}

	[Category ("Game Cheats")]
	public void Add1000SoftCurrency() {
		DataProvider.AddSoftCurrency(1000, WorldType.First);
	}

	[Category ("Game Cheats")]
	public void Add100BucksCurrency() {
		// Despite the "Bucks" name, this uses the same AddSoftCurrency call with the second world
		// as the target.
		DataProvider.AddSoftCurrency(100, WorldType.Second);
	}

	[Category ("Game Cheats")]
	public void Add1000BucksCurrency() {
		DataProvider.AddSoftCurrency(1000, WorldType.Second);
	}

	[Category ("Game Cheats")]
	public void Add1000ThirdWorldCurrency() {
		DataProvider.AddSoftCurrency(1000, WorldType.Third);
	}

	[Category ("Game Cheats")]
	public void Add10000ThirdWorldCurrency() {
		DataProvider.AddSoftCurrency(10000, WorldType.Third);
	}

	[Category ("Game Cheats")]
	public void Add100000ThirdWorldCurrency() {
		DataProvider.AddSoftCurrency(100000, WorldType.Third);
	}

	[Category ("Game Cheats")]
	public void Add10MillionThirdWorldCurrency() {
		DataProvider.AddSoftCurrency(10000000, WorldType.Third);
	}

	[Category ("Game Cheats")]
	public void Add100MillionThirdWorldCurrency() {
		DataProvider.AddSoftCurrency(100000000, WorldType.Third);
	}

	[Category ("Game Cheats")]
	public void AddBillionThirdWorldCurrency() {
		DataProvider.AddSoftCurrency(1000000000, WorldType.Third);
	}

	[Category ("Game Cheats")]
	public void Add10BillionThirdWorldCurrency() {
		// Ten billion is larger than int.MaxValue, so this literal is typed as long.
		DataProvider.AddSoftCurrency(10000000000, WorldType.Third);
	}
	#endregion

	#region UnlockBuildings
	[Category ("Game Cheats")]
	public void UnlockAllResidentialBuildings() {
		DataProvider.UnlockAllBuildingsOfType(BuildingType.Residential);
	}

	[Category ("Game Cheats")]
	public void UnlockAllCommercialBuildings() {
		DataProvider.UnlockAllBuildingsOfType(BuildingType.Commercial);
	}

	[Category ("Game Cheats")]
	public void UnlockAllParkBuildings() {
		DataProvider.UnlockAllBuildingsOfType(BuildingType.Park);
	}

	[Category ("Game Cheats")]
	public void UnlockAllServiceBuildings() {
		DataProvider.UnlockAllBuildingsOfType(BuildingType.Service);
	}

	[Category ("Game Cheats")]
	public void UnlockAllMonumentBuildings() {
		DataProvider.UnlockAllBuildingsOfType(BuildingType.Monument);
	}

	[Category ("Unlock all the Buildings!")]
	public void UnlockAllTheBuildings() {
		DataProvider.UnlockAllBuildingsOfAllTypes();
	}

	[Category ("Unlock All And Cash")]
	public void UnlockAllAndGiveCash() {
		// Unlocks run before the cash grant. The same 9999999 goes only to the first world.
		DataProvider.UnlockAllBuildingsOfAllTypes();
		DataProvider.AddSoftCurrency(9999999d, WorldType.First);
	}
	#endregion

	#region Examples
	[Category ("Game Cheats")]
	public void AddALotOfSoftCurrency() {
		// The float literal is converted to the method's parameter type. The same amount is added
		// separately to the first world and the second world.
		DataProvider.AddSoftCurrency(10000000000000000000000000000000f, WorldType.First);
		DataProvider.AddSoftCurrency(10000000000000000000000000000000f, WorldType.Second);
	}

	[Category ("Game Cheats")]
	public void AddALotOfSoftCurrencyWinterland() {		
		DataProvider.AddSoftCurrency(130700000000000d, WorldType.Third);
	}

	[Category ("Game Cheats")]
	public void Add_1_Exprience() {
		// Changes the stored experience first. The next line reads the new total back, so the
		// context gets the summed value and not just the amount added.
		DataProvider.GainExperience(1, WorldType.First);

		// Reads the field directly. This works only because the DataProvider property on the line
		// above has already set it.
		int expTo  = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").GetExperience(WorldType.First);
		Context.SetCurrPlayerExperience(expTo, WorldType.First);
		// Runs after the context update, so the unlock check sees the new experience for this
		// world.
		Main.GetGridController(WorldType.First).TryUnlockCells();
	}

	[Category ("Game Cheats")]
	public void Add_10_Exprience() {
		// Same three steps as Add_1_Exprience, with an amount of 10.
		DataProvider.GainExperience(10, WorldType.First);
		
		int expTo  = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").GetExperience(WorldType.First);
		Context.SetCurrPlayerExperience(expTo, WorldType.First);
		Main.GetGridController(WorldType.First).TryUnlockCells();
	}

	[Category ("Game Cheats")]
	public void Add_100_Exprience() {
		DataProvider.GainExperience(100, WorldType.First);
		
		int expTo  = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").GetExperience(WorldType.First);
		Context.SetCurrPlayerExperience(expTo, WorldType.First);
		Main.GetGridController(WorldType.First).TryUnlockCells();
	}


	[Category ("Game Cheats")]
	public void ShowThirdWorldTotalCurrency() {
		// Reads the total straight from stored player data and only logs it. Nothing is changed.
		var thirdworldTotal = DataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").TotalThirdWorldCurrency;
		Debug.Log("--TotalThirdWorldCurrency " + thirdworldTotal);
	}


	[Category ("Game Cheats")]
	public void Add_1000_Exprience() {
		DataProvider.GainExperience(1000, WorldType.First);
		
		int expTo  = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").GetExperience(WorldType.First);
		Context.SetCurrPlayerExperience(expTo, WorldType.First);
		Main.GetGridController(WorldType.First).TryUnlockCells();
	}

	[Category ("Game Cheats")]
	public void Add_10_Exprience_Third() {
		// Each call here uses the third world for the gain, the read-back, the context update and
		// the grid controller. Mixing worlds would leave the context out of step with stored data.
		DataProvider.GainExperience(10, WorldType.Third);
		
		int expTo  = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").GetExperience(WorldType.Third);
		Context.SetCurrPlayerExperience(expTo, WorldType.Third);
		Main.GetGridController(WorldType.Third).TryUnlockCells();
	}

	[Category ("Game Cheats")]
	public void Add_100_Exprience_Third() {
		DataProvider.GainExperience(100, WorldType.Third);
		
		int expTo  = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").GetExperience(WorldType.Third);
		Context.SetCurrPlayerExperience(expTo, WorldType.Third);
		Main.GetGridController(WorldType.Third).TryUnlockCells();
	}

	[Category ("Game Cheats")]
	public void Add_1000_Exprience_Third() {
		DataProvider.GainExperience(1000, WorldType.Third);
		
		int expTo  = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").GetExperience(WorldType.Third);
		Context.SetCurrPlayerExperience(expTo, WorldType.Third);
		Main.GetGridController(WorldType.Third).TryUnlockCells();
	}

	[Category ("Game Cheats")]
	public void Add_1_Exprience_Second() {
		// Same pattern for the second world. The world value is repeated in all four calls.
		DataProvider.GainExperience(1, WorldType.Second);
		
		int expTo  = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").GetExperience(WorldType.Second);
		Context.SetCurrPlayerExperience(expTo, WorldType.Second);
		Main.GetGridController(WorldType.Second).TryUnlockCells();
	}

	[Category ("Game Cheats")]
	public void Add_10_Exprience_Second() {
		DataProvider.GainExperience(10, WorldType.Second);
		
		int expTo  = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").GetExperience(WorldType.Second);
		Context.SetCurrPlayerExperience(expTo, WorldType.Second);
		Main.GetGridController(WorldType.Second).TryUnlockCells();
	}

	[Category ("Game Cheats")]
	public void Add_100_Exprience_Second() {
		DataProvider.GainExperience(100, WorldType.Second);
		
		int expTo  = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").GetExperience(WorldType.Second);
		Context.SetCurrPlayerExperience(expTo, WorldType.Second);
		Main.GetGridController(WorldType.Second).TryUnlockCells();
	}

	[Category ("Game Cheats")]
	public void Add_1000_Exprience_Second() {
		DataProvider.GainExperience(1000, WorldType.Second);
		
		int expTo  = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").GetExperience(WorldType.Second);
		Context.SetCurrPlayerExperience(expTo, WorldType.Second);
		Main.GetGridController(WorldType.Second).TryUnlockCells();
	}

	[Category ("Game Data")]
	public void ClearPlayerPrefs() {
		// After this, stored player data is cleared, but the cached context and grids are not told
		// here.
		DataProvider.ClearPlayerData();
		Debug.Log("All the data in PlayerPrefs is cleared!");
	}
	#endregion

	#region Debug clicking unlockagent

	[Category ("Unlock next land tier greenland")]
	public void UnlockNextLandTierGreenland() {
		// When the world is already at max level, nothing happens, not even the log.
		if (! DataProvider.HasReachedMaxLevel(WorldType.First)) {
			
			// Reads the field directly, which relies on the DataProvider property in the if
			// condition having just filled it.
			int currentLevel = dataProvider.GetPlayerLevel(WorldType.First);
			// Experience is set to exactly the next level's requirement. For example, at level 3
			// it becomes GetExperienceRequired(4, First), so the player has just enough for one
			// more level.
			int unlockExpRequirement = dataProvider.GetExperienceRequired(currentLevel + 1, WorldType.First);
			var playerData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
			playerData.SetExperience(unlockExpRequirement, WorldType.First);
			// The value is written both through SetExperience and directly so the two stay equal.
			playerData.NewWorldData[(int)WorldType.First].Exp = unlockExpRequirement;
			Context.SetCurrPlayerExperience(unlockExpRequirement, WorldType.First);
			// Runs only after the stored and context values both hold the new experience.
			Main.GetGridController(WorldType.First).TryUnlockCells();

			// Logs the level from before the change.
			Debug.Log(currentLevel);
		}
	}

	[Category ("Unlock next land tier sunsetland")]
	public void UnlockNextLandTierSunset() {
		// Same steps as UnlockNextLandTierGreenland, for the second world.
		if (! DataProvider.HasReachedMaxLevel(WorldType.Second)) {
			
			int currentLevel = dataProvider.GetPlayerLevel(WorldType.Second);
			int unlockExpRequirement = dataProvider.GetExperienceRequired(currentLevel + 1, WorldType.Second);
			var playerData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
			playerData.SetExperience(unlockExpRequirement, WorldType.Second);
			playerData.NewWorldData[(int)WorldType.Second].Exp = unlockExpRequirement;
			Context.SetCurrPlayerExperience(unlockExpRequirement, WorldType.Second);
			Main.GetGridController(WorldType.Second).TryUnlockCells();

			Debug.Log(currentLevel);
		}
	}

	[Category ("Unlock next land tier winterland")]
	public void UnlockNextLandTierWinter() {
		// Same steps for the third world.
		if (! DataProvider.HasReachedMaxLevel(WorldType.Third)) {
			
			int currentLevel = dataProvider.GetPlayerLevel(WorldType.Third);
			int unlockExpRequirement = dataProvider.GetExperienceRequired(currentLevel + 1, WorldType.Third);
			var playerData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
			playerData.SetExperience(unlockExpRequirement, WorldType.Third);
			playerData.NewWorldData[(int)WorldType.Third].Exp = unlockExpRequirement;
			Context.SetCurrPlayerExperience(unlockExpRequirement, WorldType.Third);
			Main.GetGridController(WorldType.Third).TryUnlockCells();

			Debug.Log(currentLevel);
		}
	}
	#endregion
}
