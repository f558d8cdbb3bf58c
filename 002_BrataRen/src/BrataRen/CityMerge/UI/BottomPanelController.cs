/*
 * Handles the bottom panel. Tapping its progress control plays a sound, shortens the active
 * world's crate spawn timer and reports one Tap to the achievement manager.
 * UpdateAchievementButton shows or hides the achievement button.
 */
using BrataRen.CityMerge.Audio;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.UI.Views;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.UI;

using BrataRen.CityMerge.Trackers;
using BrataRen.CityMerge.WorldArea;
using UnityEngine;

namespace BrataRen.CityMerge.UI
{
    public class BottomPanelController : IUIController
    {
        /// <summary>
        /// Indexed by (int)World.ActiveWorld, so the array order must match the WorldType values.
        /// </summary>
        private readonly World[] _worlds;

        private DataProvider dataProvider;
        private GameDataContext gameDataContext;
        private UINavigationController navigationController;
        private BottomPanelView bottomView;
        private IDataStore database;
    
        /// <summary>
        /// Needs a UINavigationController in the scene with a view registered as
        /// "bottom_panel_view". Unlike the achievement panel, this controller does not register
        /// itself.
        /// </summary>
        public BottomPanelController(World[] worlds)
        {
            _worlds = worlds;
            database = ServiceLocator.Instance.GetService<IDataStore>();
            navigationController = Object.FindObjectOfType<UINavigationController>();
            bottomView = navigationController.GetRegisteredView<BottomPanelView>("bottom_panel_view");
            
            BindButtonHandlers();
        }

        private void BindButtonHandlers()
        {
            bottomView.BindOnProgressClickedHandler(OnProgressTapped);
        }

        private void OnProgressTapped()
        {
            AudioController.Inst.PlayEffect("crateProgressTap");
            var spawnController = _worlds[(int) World.ActiveWorld].CrateSpawnController;

            // When the stored "TapUICrate" flag is set, a tap takes 1 off the spawn time and
            // counts toward EndGameTracker; otherwise it takes 100.
            if (database.GetBool("TapUICrate"))
            {
                spawnController.SubtractTimeFromSpawnTime(1f);
                EndGameTracker.IncreaseCounter();
            }
            else
            {
                spawnController.SubtractTimeFromSpawnTime(100f);
            }

            // Each tap counts as one Tap for the active world, tagged "native".
            Game.Scripts.Controllers.GAchievement.AchievementManager.Instance.Update(Game.Scripts.Data.GAchievement.AchievementType.Tap, WorldArea.World.ActiveWorld, 1d, "native");
        }
        
        public void OnViewAppear()
        {}

        public void OnViewDisappear()
        { }
        
        public void UpdateAchievementButton(bool value)
        {
            bottomView.UpdateLastAchievementButtonState(value);
            bottomView.achievementButton.SetActive(value);
        }
    }
}
