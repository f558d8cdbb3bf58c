/*
 * Drives the achievement panel. It binds the view's close and item buttons and takes over the
 * singleton AchievementManager's two events from any earlier instance. It writes each visible
 * achievement's text, reward, star and badge states into GameDataContext under keys of the form
 * achievements_item.{index}.{field}. LoadAchievements and OnAchievementClaimed build the same
 * filtered list the same way, so an item's Id from the view is a position in that list. Progress
 * sliders are set one second after StartItems is called.
 */
using BrataRen.CityMerge.Controllers;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.UI.Views;
using BrataRen.Framework.Services;
using BrataRen.Framework.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Scripts.Controllers.GAchievement;
using Game.Scripts.Data.GAchievement;
using UnityEngine.Analytics;

namespace BrataRen.CityMerge.UI
{
    public class AchievementPanelController : IUIController
    {        
        private readonly DataProvider _dataProvider;
        private readonly GameDataContext _gameDataContext;
        private readonly UINavigationController _navigationController;
        private readonly AchievementPanelView _achievementPanelView;
        /// <summary>
        /// The controller whose handlers the singleton manager holds; a newer one takes them over.
        /// </summary>
        private static AchievementPanelController _current;
        
        /// <summary>
        /// Order matters: the view is looked up and this controller registered under the same
        /// "achievement_panel" id before BindButtonHandlers, which needs _achievementPanelView set.
        /// If no UINavigationController is in the scene, the next call throws
        /// NullReferenceException.
        /// </summary>
        public AchievementPanelController(GameDataContext gameDataContext)
        {
            _gameDataContext = gameDataContext;
            _dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            _navigationController = UnityEngine.Object.FindObjectOfType<UINavigationController>();
            _achievementPanelView = _navigationController.GetRegisteredView<AchievementPanelView>("achievement_panel");
            _navigationController.RegisterController(this, "achievement_panel");

            BindButtonHandlers();
        }

        private void BindButtonHandlers()
        {
            _achievementPanelView.BindCloseButtonHandler(OnCloseButtonPressed);
            _achievementPanelView.BindOnItemClickedHandler(OnAchievementClaimed);

            // The manager is a singleton, so an earlier instance of this controller (from an earlier
            // scene) gives up its pair of handlers to this one.
            if (_current != null)
            {
                AchievementManager.Instance.CanClaimAchievement -= _current.CanClaimAchievementHandler;
                AchievementManager.Instance.AchievementClaimEvent -= _current.ClaimAchievementHandler;
            }
            _current = this;
            AchievementManager.Instance.CanClaimAchievement += CanClaimAchievementHandler;
            AchievementManager.Instance.AchievementClaimEvent += ClaimAchievementHandler;
            // Called only after subscribing, so anything UpdatePlayerData raises through the two
            // events reaches this instance's handlers.
            AchievementManager.Instance.UpdatePlayerData();
        }

        /// <summary>
        /// Reports a claim to Unity Analytics as the custom event "achievements". The id and reward
        /// are sent as strings, the reward through string concatenation with the double's default
        /// formatting.
        /// </summary>
        private void ClaimAchievementHandler(Achievement achievement, double achievementReward)
        {
            // The first world pays in coins and every other world pays in bucks.
            var currency = WorldArea.World.ActiveWorld == WorldArea.WorldType.First ? "coin" : "bucks";
            Analytics.CustomEvent("achievements", new Dictionary<string, object>
            {
                {"achievement_id", achievement.Id.ToString()},
                {"currency", currency},
                {
                    "reward", achievementReward + string.Empty
                }
            });
        }

        /// <summary>
        /// Stores whether anything can be claimed in the data context, then rebuilds every row so
        /// states and rewards stay current.
        /// </summary>
        private void CanClaimAchievementHandler(bool canClaim)
        {
            _gameDataContext.UpdateAchievementUIState(canClaim);
            LoadAchievements();
        }

        private void OnAchievementClaimed(AchievementItemController achievementItemController)
        {
            var playerAchievements = _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").Achievements;
            var allAchievements = _dataProvider.GetSingleData<AchievementList>(DataProvider.ACHIEVEMENTS_PATH).Achievements;
            // Cross join filtered back to matching Ids. The result follows the order of the
            // player's entries and keeps only definitions of the active world. A definition
            // appears once per matching player entry, so duplicate player Ids give duplicate rows.
            // This must stay identical to the list in LoadAchievements, since the clicked item's
            // Id indexes into it.
            var achievements = playerAchievements.SelectMany(playerAchievementData => allAchievements, (playerAchievementData, allAchievement) => new
            {
                playerAchievementData,
                allAchievement
            })
            .Where(pair => pair.allAchievement.Id == pair.playerAchievementData.Id && pair.allAchievement.World == WorldArea.World.ActiveWorld)
            .Select(pair => pair.allAchievement).ToList();

            // Walks backwards so RemoveAt does not shift entries not yet visited. A definition
            // whose Prerequisites contain -1 stays only if every player entry with its Id is in
            // the Claim state.
            for (var i = achievements.Count - 1; i >= 0; i--)
            {
                var t = achievements[i];
                if (t.Prerequisites.Contains(-1) && playerAchievements.Any(playerAchievementData => playerAchievementData.Id == t.Id && playerAchievementData.State != AchievementState.Claim))
                {
                    achievements.RemoveAt(i);
                }
            }
            
            // The item controller's Id is used as a position in the filtered list, not as an
            // achievement Id. A position outside the list throws ArgumentOutOfRangeException.
            var achievement = achievements[achievementItemController.Id];
            var achievementPlayerData = playerAchievements.FirstOrDefault(playerAchievementData => playerAchievementData.Id == achievement.Id);

            // Claims only when the player entry is in the Claim state. The manager is asked by
            // achievement Type and active world, and the panel is reloaded afterwards.
            if (achievementPlayerData != null && achievement != null && achievementPlayerData.State == AchievementState.Claim)
            {
                AchievementManager.Instance.Claim(achievement.Type, WorldArea.World.ActiveWorld);
                LoadAchievements();
            }
        }

        private void OnCloseButtonPressed()
        {
            _navigationController.CloseView(_achievementPanelView.viewId);
        }

        public void OnViewAppear()
        {
            LoadAchievements();
        }

        /// <summary>
        /// Runs on view appear, on every CanClaimAchievement event and after a claim. It filters
        /// the list, writes per-row text and reward, then per-row star, badge and button states,
        /// then loads the list into the context and sets sliders after a delay.
        /// </summary>
        private void LoadAchievements()
        {
            var achievementPropertyString = "achievements_item";
            var playerAchievements = _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").Achievements;
            var allAchievements = _dataProvider.GetSingleData<AchievementList>(DataProvider.ACHIEVEMENTS_PATH).Achievements;

            var achievements = playerAchievements.SelectMany(playerAchievementData => allAchievements, (playerAchievementData, allAchievement) => new
            {
                playerAchievementData,
                allAchievement
            })
            .Where(pair => pair.allAchievement.Id == pair.playerAchievementData.Id && pair.allAchievement.World == WorldArea.World.ActiveWorld)
            .Select(pair => pair.allAchievement).ToList();

            for (var i = achievements.Count - 1; i >= 0; i--)
            {
                var t = achievements[i];
                if (t.Prerequisites.Contains(-1) && playerAchievements.Any(playerAchievementData => playerAchievementData.Id == t.Id && playerAchievementData.State != AchievementState.Claim))
                {
                    achievements.RemoveAt(i);
                }
            }
            
            // Rewards are shown scaled by the world's raw currency per second: a Reward of 30 with
            // a rate of 2.5 gives 75 before formatting.
            var cps = AchievementManager.Instance.GetRawCurrencyPerSecond(WorldArea.World.ActiveWorld);
            for (var i = 0; i < achievements.Count; i++)
            {
                var achievement = achievements[i];
                    
                // Every key is written for WorldType.First, whichever world is active.
                _gameDataContext.SetValue(achievementPropertyString + "." + i + ".displayName", achievement.Name, WorldArea.WorldType.First);
                _gameDataContext.SetValue(achievementPropertyString + "." + i + ".descriptionName", achievement.Description, WorldArea.WorldType.First);
                var achievementProgress = AchievementManager.Instance.GetAchievementProgress(achievement.Id);
                // Progress is shown as element 0 over element 1 of the manager's array, for
                // example "3/10".
                _gameDataContext.SetValue(achievementPropertyString + "." + i + ".progress", string.Format("{0}/{1}", achievementProgress[0], achievementProgress[1]), WorldArea.WorldType.First);
                var rewardValue = achievement.Reward * cps;
                var currency = rewardValue;
                // GetFormattedValue takes rewardValue by ref and its return value is used as a
                // suffix, so the printed number may differ from the product. "#.##" keeps at most
                // two decimals: 75.456 prints as 75.46, and zero prints as an empty string.
                var currencyTail = Utils.GetFormattedValue(currency, ref rewardValue);
                _gameDataContext.SetValue(achievementPropertyString + "." + i + ".reward", rewardValue.ToString("#.##") + currencyTail, WorldArea.WorldType.First);
            }

            for (var i = 0; i < achievements.Count; i++)
            {
                var achievement = achievements[i];
                // level becomes the zero-based position of this definition among all definitions
                // sharing its Type and World, in list order, and achievementCounter becomes the
                // size of that chain. In a chain of three, the second gives level 1 and counter 3.
                var level = 0;
                                
                var achievementCounter = 0;
                foreach (var achievementData in allAchievements)
                {
                    if (achievement.Type == achievementData.Type && achievementData.World == achievement.World)
                    {
                        if (achievementData.Id == achievement.Id)
                        {
                            level = achievementCounter;
                        }
                        achievementCounter += 1;
                    }
                }
                
                level = level != -1 ? level : 0;
                // With no matching player entry, this is the enum's default value.
                var state = playerAchievements.Where(playerAchievementData => playerAchievementData.Id == achievement.Id).Select(playerAchievementData => playerAchievementData.State).FirstOrDefault();
                
                var badgeState = "unstarted";
                var starEmptyState = "first";
                
                // badgeState picks the badge from the tier position and starEmptyState picks the
                // empty-star art from the chain length. For example, the second of three tiers gives
                // "first" and "third". Combinations not listed keep their defaults.
                switch (achievementCounter)
                {
                    case 1:
                        badgeState = level == 0 ? "unstarted" : "third";
                        break;
                    case 2:
                        switch (level)
                        {
                            case 1:
                                badgeState = "first";
                                break;
                            case 2:
                                badgeState = "third";
                                break;
                        }
                        starEmptyState = "second";
                        break;
                    case 3:
                        switch (level)
                        {
                            case 1:
                                badgeState = "first";
                                break;
                            case 2:
                                badgeState = "second";
                                break;
                            case 3:
                                badgeState = "third";
                                break;
                        }
                        starEmptyState = "third";
                        break;
                }
                                
                var starFullState = "unstarted";
                        
                // The filled stars follow the position alone: level 0 keeps "unstarted", and the
                // second tier (level 1) gives "first".
                switch (level)
                {
                    case 1:
                        starFullState = "first";
                        break;
                    case 2:
                        starFullState = "second";
                        break;
                    case 3:
                        starFullState = "third";
                        break;
                }

                // A Done achievement overrides both choices, showing full stars and the "fourth"
                // badge whatever its position.
                if (state == AchievementState.Done)
                {
                    starFullState = "third";
                    badgeState = "fourth";
                }
                
                _gameDataContext.SetValue(achievementPropertyString + "." + i + ".badgeState", badgeState, WorldArea.WorldType.First);
                _gameDataContext.SetValue(achievementPropertyString + "." + i + ".starEmptyState", starEmptyState, WorldArea.WorldType.First);
                _gameDataContext.SetValue(achievementPropertyString + "." + i + ".starFullState", starFullState, WorldArea.WorldType.First);
                // The button state is the enum member's name.
                _gameDataContext.SetValue(achievementPropertyString + "." + i + ".buttonState", state.ToString(), WorldArea.WorldType.First);
            }

            // The list is loaded under the same "achievements_item" prefix the per-row keys used,
            // and the result is stored under "achievements.items" before the view builds its
            // items.
            var achievementList = _gameDataContext.LoadObjectListIntoContext(achievements.ConvertAll(item => (object)item), achievementPropertyString);
            _gameDataContext.SetValue("achievements.items", achievementList, WorldArea.WorldType.First);
            _achievementPanelView.StartItems();
            // The callback runs one second later on this call's list. The active world is read
            // again at that point, so rows are skipped if it changed meanwhile, and positions past
            // the view's item count are skipped.
            LeanTween.delayedCall(1f, () =>
            {
                for (var i = 0; i < achievements.Count; i++)
                {
                    var achievement = achievements[i];
                    if (achievement.World == WorldArea.World.ActiveWorld)
                    {
                        var achievementProgress = AchievementManager.Instance.GetAchievementProgress(achievement.Id);
                        
                        var itemsCount = _achievementPanelView.achievementItems.Count;
                        if (i < itemsCount)
                        {
                            var achievementItem = _achievementPanelView.achievementItems[i];
                            // The division happens in the array's element type, and only the
                            // quotient is cast to float.
                            var value = (float) (achievementProgress[0] / achievementProgress[1]);
                            achievementItem.ProgressSlider.value = value;
                        }
                    }
                }
            });
        }
        
        public void OnViewDisappear()
        {}
    }
}
