using BrataRen.CityMerge;
using Entitas;
using UnityEngine;

namespace Game.Scripts.Controllers
{
    /// <summary>
    /// The Sunsetland boost from a rewarded video: crates drop twice as fast while RemainingTime
    /// counts down. The timer shows while it runs, the rewarded button while it does not.
    /// </summary>
    public class FasterCratesController : IInitializeSystem, IExecuteSystem
    {
        private readonly GameDataContext gameDataContext;
        private bool wasActive;

        /// <summary>
        /// Seconds the boost still runs.
        /// </summary>
        public float RemainingTime { get; set; }

        public FasterCratesController(GameDataContext gameDataContext)
        {
            this.gameDataContext = gameDataContext;
        }

        public void Initialize()
        {
            ShowState(false);
        }

        public void Execute()
        {
            if (RemainingTime > 0)
            {
                RemainingTime = Mathf.Max(0, RemainingTime - Time.deltaTime);
                gameDataContext.UpdateCrateTimerRemaining(RemainingTime);
            }

            if (RemainingTime > 0 != wasActive)
            {
                ShowState(!wasActive);
            }
        }

        private void ShowState(bool active)
        {
            wasActive = active;
            gameDataContext.UpdateCrateTimerRewardedActive(!active);
            gameDataContext.UpdateCrateTimerActive(active);
        }
    }
}
