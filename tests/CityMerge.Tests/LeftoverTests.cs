// The jobs left over from steps 5 and 6, played through the program on a save past the tutorial.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CityMerge.Tests
{
    public class LeftoverTests
    {
        /// <summary>
        /// A save folder past the tutorial with the starter-pack offer cooling down, the buildings
        /// ("id level x y land") on the boards and more saved keys ("key=value").
        /// </summary>
        private static string Save(params string[] entries)
        {
            JObject player = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Data/defaultPlayerData.json")));
            player["StarterPackData"] = new JObject { ["State"] = 1, ["EndTime"] = new DateTime(2100, 1, 1).Ticks };
            var prefs = new JObject();
            foreach (string step in new[] { "Welcome", "OpenSecondCrate", "Stepfff", "TapUICrate", "Shop" }) prefs[step] = 1;
            int id = 0;
            foreach (string[] e in entries.Select(e => e.Split(' ', '=')))
            {
                if (e.Length == 2) prefs[e[0]] = int.Parse(e[1]);
                else ((JArray)player["NewWorldData"][int.Parse(e[4])]["Buildings"]).Add(new JObject { ["BuildingId"] = e[0], ["Level"] = int.Parse(e[1]),
                    ["WorldType"] = int.Parse(e[4]), ["GridPosition"] = new JObject { ["x"] = int.Parse(e[2]), ["y"] = int.Parse(e[3]) }, ["EntityId"] = ++id });
            }
            prefs["Data/defaultPlayerData"] = player.ToString();
            string data = Game.NewDataPath();
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "playerprefs.json"), prefs.ToString());
            return data;
        }

        private static int[] Coins(string output, string land)
        {
            return Regex.Matches(output, land + ": level \\d+, coins (\\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        }

        [Fact]
        public void TheTownSwitchBonusPaysTwentySecondsOfHalfTheLandsIncome()
        {
            string output = Game.Play(Game.WithExperience(Save("FirstChangedWorld=1", "sunsetFirstEnter=1", "sunset_residential_0 0 1 1 1"), 70),
                "wait 2", "click changeSunsetWorldButton", "wait 1", "show", "click townSwitchBonusButton", "show", "click townSwitchBonusButton", "show");
            int[] coins = Coins(output, "Second");
            // The paid button slid off the screen: a second press is refused.
            Assert.Contains("? no button townSwitchBonusButton", output);
            Assert.InRange(coins[2] - coins[1], 0, 1);
            Assert.Contains("gamedata ui.goldpersecond.Second = <color=#ffffff>.4</color>", output);
            // 0.4 a second halved, for 20 seconds; the land may earn its own 2 meanwhile.
            Assert.InRange(coins[1] - coins[0], 4, 6);
        }

        [Fact]
        public void StartingAnHourAfterQuittingWelcomesBack()
        {
            string data = Save("residential_3 3 2 2 0");
            Game.Play(data, "wait 2", "pause");
            string file = Path.Combine(data, "playerprefs.json");
            JObject prefs = JObject.Parse(File.ReadAllText(file));
            prefs["quit_time"] = DateTime.FromBinary(long.Parse((string)prefs["quit_time"])).AddHours(-1).ToBinary().ToString();
            File.WriteAllText(file, prefs.ToString());
            string output = Game.Play(data, "wait 2", "show");
            Assert.Contains("panel accumulated_currency_panel", output);
            Assert.Contains("gamedata ui.popup.accumulated.description = You earned : 1.94K", output);
        }

        [Fact]
        public void NoErrorPanelFollowsAPlayedRewardedVideo()
        {
            string output = Game.Play(Save(), "wait 2", "click doubleGoldButton", "click doubleProductionRewardedButton", "wait 6", "show");
            Assert.Matches("ui.popup.doublegoldproduction.time.text = 02:0", output);
            Assert.DoesNotContain("panel error_panel", output);
        }

        [Fact]
        public void CrateBarTapsCountTowardTheTapAchievementAcrossRuns()
        {
            string data = Save();
            Game.Play(data, "wait 2", "click progressBarButton", "click progressBarButton", "click progressBarButton");
            Assert.Contains("gamedata achievements_item.0.progress = 3/10", Game.Play(data, "wait 2", "show"));
        }

        [Fact]
        public void AFailedPurchaseShowsTheInfoPopupUntilItsCloseButton()
        {
            string[] shows = Game.Play(Game.WithExperience(Save(), 70), "wait 2", "click dropIncreaseButton", "wait 3", "click buyButton", "wait 1", "show", "click closeButton", "show")
                .Split("scene 1\n").Skip(1).ToArray();
            Assert.Contains("panel info_panel", shows[0]);
            Assert.DoesNotContain("panel info_panel", shows[1]);
            Assert.Contains("panel currency_shop_view", shows[1]);
        }
    }
}
