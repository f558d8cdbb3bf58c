/*
 * Runs the first-play tutorial as an Entitas system: it chooses which tutorial sequence to start
 * from saved flags, ticks the running TutorialController every frame, and records progress as
 * sequences complete. TriggerTutorial picks the first unfinished step in a fixed order:
 * crate_tutorial until Stepfff is saved, then crate_ui_tutorial until TapUICrate, then
 * shop_tutorial until Shop, the last only while no building discovery is pending. Completion names
 * arrive through TutorialController.OnComplete, set flags in the data store, persist them, and may
 * trigger the next step. The static methods read the same store through a static field that the
 * constructor sets.
 */
using System.Collections.Generic;
using Entitas;
using BrataRen.CityMerge;
using BrataRen.CityMerge.Controllers;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.UI;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.UI;
using UnityEngine;

namespace BrataRen.CityMerge.Tutorial
{
	public class TutorialScriptLibrary : IInitializeSystem, IExecuteSystem
	{
		private WGridController      gridController;
		private CrateSpawnController crateSpawnController;
		/// <summary>
		/// Static and set only in the constructor, so CanGameDrag, CanShowPopup and
		/// IsTutorialStepComplete need an instance to have been built first.
		/// </summary>
		private static IDataStore    database;
		private DataProvider         dataProvider;
		private TutorialController   tutorialController;
		private UINavigationController uiNavigationController;
		private MergeCityNavigationController mergeCityNavigationController;
		private GameDataContext gameDataContext;

		public TutorialScriptLibrary(CrateSpawnController crateSpawnController, WGridController gridController, UINavigationController uiNavigationController, MergeCityNavigationController mergeCityNavigationController, GameDataContext gameDataContext)
		{
			this.mergeCityNavigationController = mergeCityNavigationController;
			this.gridController           = gridController;
			this.crateSpawnController     = crateSpawnController;
			this.uiNavigationController   = uiNavigationController;
			this.gameDataContext          = gameDataContext;
			dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
			database     = ServiceLocator.Instance.GetService<IDataStore>();
			
			
			// The subscription is to a static event, so it stays in place until the handler
			// removes itself after the last tutorial crate.
			CrateOpenerController.OnTutorialCrateOpen += TutorialCrateOpenerControllerOnTutorialOnTutorialCrateOpen;
		}

		/// <summary>
		/// Each call spawns one crate at the next stored position and drops that position; an empty
		/// list does nothing. E.g. with [(2,3),(4,1)], the first call spawns at (2,3), and the
		/// second spawns at (4,1) and unsubscribes.
		/// </summary>
		private void TutorialCrateOpenerControllerOnTutorialOnTutorialCrateOpen()
		{
			// spawn crates at tutorial positions
			if (tutorialPositions.Count > 0)
			{
				var position = tutorialPositions[0];
				crateSpawnController.SpawnTutorialCrateAt(position);
				tutorialPositions.RemoveAt(0);
				// remove event
				if (tutorialPositions.Count <= 0)
				{
					CrateOpenerController.OnTutorialCrateOpen -=
						TutorialCrateOpenerControllerOnTutorialOnTutorialCrateOpen;
				}
			}
		}

		public NewBuildingPanelController NewBuildingPanelController { get; set; }
		public BottomPanelController     BottomPanelController     { get; set; }
		public CurrencyShopPanelController CurrencyShopPanelController { get; set; }

		/// <summary>
		/// Filled from Data/tutorial_crates only while TapUICrate is unset; otherwise it stays
		/// empty and the crate-open handler does nothing.
		/// </summary>
		private List<CityIntVector2> tutorialPositions = new List<CityIntVector2>();

		public void Initialize()
		{
			TutorialController.OnComplete += OnTutorialComplete;
			// tutorial final
			if (!database.GetBool("Stepfff", false) || !database.GetBool("TapUICrate", false))
				TriggerTutorial();

			// tutorial initial crate
			if (!database.GetBool("TapUICrate", false))
			{
				// set positions of tutorial crates
				tutorialPositions = dataProvider.GetSingleData<TutorialCrates>("Data/tutorial_crates").positions;
				// While the crate UI step is unfinished, every unlocked cell loses its temporary
				// lock.
				foreach (var cell in gridController.GetUnlockedCells())
				{
					cell.isTempLocked = false;
				}
			}
		}

		public void Execute()
		{
			// Once a controller exists, only that controller is ticked. The shop check below runs
			// only while no tutorial is active and Shop is unset.
			if (tutorialController != null)
			{
				// already has tutorial triggered
				tutorialController.Update(Time.deltaTime);
			}
			else if (!database.GetBool("Shop", false))
			{
				// is there anything that can be purchased
				var canPurchase        = dataProvider.CanPurchaseAnyBuilding();
				// Asks for a free 1 by 1 spawn point; the checks below accept it only when both
				// coordinates are valid for a size of 1.
				var validSpawningCells = crateSpawnController.GetFreeSpawnPoint(new CityIntVector2(1, 1));

				// if enough cells to spawn and there's something to purchase and we're not showing any panel
				// (nor has a building been discovered, which skips the shop stage)
				if (gridController.IsValidX(validSpawningCells.x, 1) &&
				    gridController.IsValidY(validSpawningCells.y, 1) &&
				    canPurchase && !uiNavigationController.IsShowingPanel() && !NewBuildingPanelController.HasDiscover)
				{
					// Crate spawning stays paused while the shop tutorial runs, until
					// Shop_completed unpauses it.
					CrateSpawnController.Pause=true;
					TriggerTutorial();
				}
			}
		}
		
		/// <summary>
		/// While Stepfff is unset, the earlier step flags are cleared so those steps count as not
		/// done again; nothing is persisted here.
		/// </summary>
		public void CheckTutorialCompletion()
		{
			// uncompleted any steps
			if (!database.GetBool("Stepfff",false))
			{
				database.SetBool("OpenSecondCrate",false);
				database.SetBool("Welcome",false);
				database.SetBool("TapUICrate",false);
			}
		}

		/// <summary>
		/// Returns at once when Stepfff, Shop and TapUICrate are all saved. Otherwise it tags the
		/// first missing step, e.g. Stepfff true and TapUICrate false gives crate_ui_tutorial, and
		/// builds a new controller from Data/tutorial that replaces any current one.
		/// </summary>
		private void TriggerTutorial()
		{
			if (database.GetBool("Stepfff") && database.GetBool("Shop") && database.GetBool("TapUICrate"))
				return;

			var triggerTag = string.Empty;

			if (!database.GetBool("Stepfff"))
			{
				triggerTag = "crate_tutorial";
			}
			else if (!database.GetBool("TapUICrate"))
			{
				triggerTag = "crate_ui_tutorial";
			}
			else if (!database.GetBool("Shop") && !NewBuildingPanelController.HasDiscover)
			{
				// When a discovered building is pending, the tag stays empty and no controller is
				// created.
				triggerTag = "shop_tutorial";
			}

			//only add tutorial if valid
			if (!string.IsNullOrEmpty(triggerTag))
			{
				TutorialController.context.AddTrigger(triggerTag);
				var tutorial = dataProvider.GetSingleData<TutorialDataRoot>("Data/tutorial");
				tutorialController           = new TutorialController(tutorial.tutorialData);
				tutorialController.isEnabled = true;
			}
		}

		/// <summary>
		/// Handles the completion name of each sequence. Any name not matched changes no flag, but
		/// the store is still persisted at the end.
		/// </summary>
		public void OnTutorialComplete(string tutorial)
		{
			if (tutorial.Equals("Welcome_completed") && !database.GetBool("Welcome"))
			{
				// Spawns the first tutorial crate directly instead of waiting for a crate-open
				// event. Welcome is saved only with Stepfff, and that guard stops it from
				// repeating.
				TutorialCrateOpenerControllerOnTutorialOnTutorialCrateOpen();
				Debug.Log("11111111");
			}
			else if (tutorial.Equals("OpenSecondCrate_completed") && !database.GetBool("OpenSecondCrate"))
			{
				database.SetBool("OpenSecondCrate",true);
			}
			else if (tutorial.Equals("Stepfff_completed"))
			{
				if (database.GetBool("Stepfff") == false)
				{
					Debug.Log("******");
					// Stepfff also saves Welcome, then removes the crate tag and triggers the next
					// step, which replaces the controller.
					database.SetBool("Stepfff",true);
					database.SetBool("Welcome",true);
					foreach (var cell in gridController.GetUnlockedCells())
					{
						cell.isTempLocked = false;
					}
					TutorialController.context.RemoveTrigger("crate_tutorial");
					TriggerTutorial();
				}
			}
			else if (tutorial.Equals("TapUICrate_completed"))
			{
				TutorialController.context.RemoveTrigger("crate_ui_tutorial");
				database.SetBool("TapUICrate", true);
				AdsController.instance.VisibleBanner();
				if (CurrencyShopPanelController !=null) CurrencyShopPanelController.RestorePurchases();
				// Dropping the controller lets Execute run its shop check on the frames that
				// follow.
				tutorialController = null;
			}
			else if (tutorial.Equals("Shop_completed"))
			{
				TutorialController.context.RemoveTrigger("shop_tutorial");
				database.SetBool("Shop", true);
				BottomPanelController.UpdateAchievementButton(true);
				mergeCityNavigationController.RestartCoolDown();
				gameDataContext.UpdateRemoveAdsButton();
				gameDataContext.UpdateDoubleGoldProductionActive(true, WorldType.First); // auto turn on for 1st world
				// Undoes the pause that Execute set before starting the shop tutorial.
				CrateSpawnController.Pause=false;
			}

			database.PersistData();
		}

		/// <summary>
		/// Dragging is allowed only once the OpenSecondCrate step is saved.
		/// </summary>
		public static bool CanGameDrag()
		{
			return database.GetBool("OpenSecondCrate", false);
		}

		/// <summary>
		/// Popups wait until both the crate UI step and the shop step are saved.
		/// </summary>
		public static bool CanShowPopup()
		{
			return database.GetBool("TapUICrate", false) && database.GetBool("Shop", false);
		}

		public static bool IsTutorialStepComplete(string tutorial)
		{
			return database.GetBool(tutorial, false);
		}
	}
}
