// The panels' jobs, played through the program as a person would: taps on the board, clicks on
// the buttons of the screen and its panels, and what `show` prints.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CityMerge.Tests
{
    public class PanelTests
    {
        /// <summary>
        /// A save folder of a player past the tutorial, with Greenland coins, the buildings already
        /// discovered and crates ("id level x y") on Greenland's board.
        /// </summary>
        private static string Save(double coins, string discovered, params string[] crates)
        {
            JObject player = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Data/defaultPlayerData.json")));
            player["NewWorldData"][0]["Currency"] = coins;
            player["unlockedBuildingIds"] = new JArray(discovered.Split(',', StringSplitOptions.RemoveEmptyEntries));
            int id = 0;
            foreach (string[] c in crates.Select(c => c.Split(' ')))
                ((JArray)player["NewWorldData"][0]["Buildings"]).Add(new JObject { ["CrateId"] = c[0], ["Level"] = int.Parse(c[1]), ["IsCrate"] = true,
                    ["GridPosition"] = new JObject { ["x"] = int.Parse(c[2]), ["y"] = int.Parse(c[3]) }, ["EntityId"] = ++id });
            var prefs = new JObject { ["Data/defaultPlayerData"] = player.ToString() };
            foreach (string step in new[] { "Welcome", "OpenSecondCrate", "Stepfff", "TapUICrate", "Shop" }) prefs[step] = 1;
            string data = Game.NewDataPath();
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "playerprefs.json"), prefs.ToString());
            return data;
        }

        private static string[] Shows(string output)
        {
            return output.Split("scene 1\n").Skip(1).ToArray();
        }

        [Fact]
        public void FirstDiscoveryShowsTheNewBuildingPopupUntilItsCloseButton()
        {
            string[] shows = Shows(Game.Play(Save(0, "", "crate_residential 1 2 2"), "wait 2", "tap 9.5 0", "show", "click closeButton", "show"));
            Assert.Contains("cell 2,2: building residential_1", shows[0]);
            Assert.Contains("panel new_building_panel", shows[0]);
            Assert.Contains("gamedata ui.popup.unlock.title = Hut", shows[0]);
            Assert.DoesNotContain("panel new_building_panel", shows[1]);
        }

        [Fact]
        public void MysteryBoxSpinsRespinsForARewardedAdAndGivesItsBuildingOnClose()
        {
            string[] shows = Shows(Game.Play(Save(0, "", "mystery_box 0 1 1"), "wait 2", "tap 7.5 -2", "tap 9.5 5.5", "show",
                "wait 2", "click rewardedButton", "show", "wait 2", "click closeButton", "show"));
            Assert.Contains("panel mystery_panel", shows[0]);
            Assert.Contains("ui.popup.mystery_box.name = Spinning...", shows[0]);
            Assert.Contains("mystery box mystery_box being opened", shows[0]);
            Assert.Contains("ui.popup.mystery_box.name = Spinning...", shows[1]);
            Assert.Contains("event ui {\"type\":\"rewarded_mystery_box\"", shows[1]);
            Assert.Matches("cell 1,1: building residential_[1-4] ", shows[2]);
            Assert.DoesNotContain("panel mystery_panel", shows[2]);
            Assert.Contains("event ui {\"type\":\"mystery_box_take\"", shows[2]);
        }

        [Fact]
        public void ShopSellsABuildingForCoinsAsACrateAndRefusesWhenShort()
        {
            string[] shows = Shows(Game.Play(Save(15, "residential_0,residential_1,residential_2"),
                "wait 2", "click shopButton", "click buyButton", "show", "click buyButton", "show"));
            Assert.Contains("First: level 1, coins 5\n", shows[0]);
            Assert.Matches("cell \\d,\\d: crate crate_residential of Residential level 0", shows[0]);
            Assert.Contains("  name = Tent\n  cost = 15\n  state = unlockedNotPurchasable\n", shows[0]);
            Assert.Contains("First: level 1, coins 5\n", shows[1]);
            Assert.Single(shows[1].Split('\n'), l => l.Contains(": crate "));
        }
    }
}
