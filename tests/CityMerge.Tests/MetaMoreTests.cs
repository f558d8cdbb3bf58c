// More meta progression played through the program: claiming achievements, prestige, winter chest
// claims and the event's popups, the party and frozen houses, the tutorial's later steps.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using static CityMerge.Tests.BoardTests;

namespace CityMerge.Tests
{
    public class MetaMoreTests
    {
        [Fact]
        public void ADoneAchievementIsClaimedForItsRewardInSecondsOfIncome()
        {
            string[] commands = new[] { "wait 2" }.Concat(Enumerable.Repeat("click progressBarButton", 10))
                .Concat(new[] { "click achievementsButton", "click claimButton", "show" }).ToArray();
            string show = Game.Play(Saved("{}", "{}", Building(0, 2, 2, "residential_1", 1)), commands);
            // 30 seconds of 9 coins per 5 seconds, over the 6 the building earned.
            Assert.Contains("First: level 1, coins 24", show);
            Assert.Contains("gamedata achievements_item.0.buttonState = Done\n", show);
            Assert.Contains("event achievements {\"achievement_id\":\"1\",\"currency\":\"coin\",\"reward\":\"18", show);
        }
    
        [Fact]
        public void PrestigeAtLevelTwentyRestartsTheLandsAndKeepsTheBonus()
        {
            string data = Saved("{NewWorldData: [{Exp: 100000, Currency: 500}, {Exp: 40}]}", "{}", Building(0, 2, 2, "residential_1", 1), Building(1, 2, 2, "sunset_residential_1", 1));
            string show = Game.Play(data, "wait 2", "click prestigeButton", "click DoItButton", "click Accept", "show");
            Assert.Contains("First: level 1, coins 0\nSecond: level 1, coins 0\nThird: level 1, coins 0\n", show);
            Assert.Contains("    prestige_accept_panel\n", show);
            Assert.Contains("gamedata ui.topbar.prestige.badgeId = 1\n", show);
            Assert.Contains("event restart", show);
            JObject player = JObject.Parse((string)JObject.Parse(File.ReadAllText(Path.Combine(data, "playerprefs.json")))["Data/defaultPlayerData"]);
            // Level 21: 5% and 6% for the levels over 15.
            Assert.All(player["NewWorldData"], land => Assert.Equal(1.11, (double)land["PrestigeBonus"], 6));
        }
    
        [Fact]
        public void ClaimingAReadyWinterChestPaysItsSecondsOfIncome()
        {
            string show = Game.Play(Saved("{}", "{}", Building(0, 2, 2, "residential_1", 1)),
                "wait 2", "option Add1000ThirdWorldCurrency", "click winterChestBonusButton", "show");
            // The bronze chest: 600 seconds of 0.6 coins, over the 3 the building earned.
            Assert.Contains("First: level 1, coins 363", show);
            Assert.Contains("gamedata ui.topbar.winter.badge.state.First = Bronze\n", show);
        }
    }
}
