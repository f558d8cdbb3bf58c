// Meta progression played through the program: achievements, prestige, winter chests, the
// starter-pack cycle, the party and frozen houses, land unlock, tutorial, diamonds, debug options.
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CityMerge.Tests
{
    public class MetaTests
    {
        [Fact]
        public void DebugOptionsRunMethodsAndToggleBoolProperties()
        {
            string output = Game.Play(Game.NewDataPath(), "wait 2", "option Add1000SoftCurrency", "option ToggleSpecialBuildings", "show");
            Assert.Contains("First: level 1, coins 1000", output);
            Assert.Contains("option ToggleSpecialBuildings = False", output);
        }

        [Fact]
        public void ExperienceFillsItsAchievementAndOpensSunsetland()
        {
            string output = Game.Play(Game.NewDataPath(), "wait 2", "show", "option Add_100_Exprience", "show");
            int after = output.LastIndexOf("scene 1");
            Assert.Contains("gamedata ui.button.world.change.sunsetland", output.Substring(after));
            Assert.DoesNotContain("gamedata ui.button.world.change.sunsetland", output.Substring(0, after));
            Assert.Contains("gamedata achievements_item.3.progress = 100/100", output);
            Assert.Contains("gamedata achievements_item.3.buttonState = Claim", output);
            Assert.Contains("gamedata ui.ingame.notification.achievement.new = True", output);
        }

        [Fact]
        public void WinterCurrencyUnlocksBronzeThenSilverThenGold()
        {
            // The chest panel shows the next chest to unlock.
            string[] shows = BoardTests.Shows(Game.Play(Game.NewDataPath(), "wait 2", "option Add1000ThirdWorldCurrency", "click winterChestButton", "show",
                "click CloseButton", "option Add10000ThirdWorldCurrency", "click winterChestButton", "show", "click CloseButton", "option Add10000ThirdWorldCurrency", "show"));
            Assert.Contains("gamedata ui.winter_chest_bonus.states = bronzeChestBonus", shows[0]);
            Assert.Contains("gamedata ui.popup.winter_chest.badge_text = Winterland Silver", shows[0]);
            Assert.Contains("gamedata ui.popup.winter_chest.badge_text = Winterland Gold", shows[1]);
            Assert.DoesNotContain("gamedata ui.bottom.button.winter_chest.active = False", shows[1]);
            Assert.Contains("gamedata ui.bottom.button.winter_chest.active = False", shows[2]);
        }

        [Fact]
        public void LegacyDiamondsBecomeCoinsAtAMinuteOfIncomeEach()
        {
            string data = Game.NewDataPath();
            Game.Play(data, "wait 2");
            EditSave(data, (prefs, player) =>
            {
                player["PlayerHardCurrency"] = 50;
                ((JArray)player["NewWorldData"][0]["Buildings"]).Add(JObject.Parse(
                    "{'Type':'Residential','Level':2,'IsCrate':false,'BuildingId':'residential_2','EntityId':500,'WorldType':0,'GridPosition':{'x':2,'y':2}}"));
            });
            string output = Game.Play(data, "wait 1.1", "show");
            // 30 diamonds over the first 20, each worth 1.1867 minutes of 9 coins per 5 seconds (3844),
            // and the building's first 9 coins.
            Assert.Contains("First: level 1, coins 3853", output);
            Assert.Contains("You had <color=#1560e8>50</color> diamonds.", output);
            Assert.Contains("land First, gems 0", output);
            Assert.Equal(0, (int)ReadSave(data)["PlayerHardCurrency"]);
        }

        [Fact]
        public void StarterPackOfferOpensAfterTheTutorialAndMovesOnWhenItsTimeIsUp()
        {
            string data = Game.NewDataPath();
            Game.Play(data, "wait 2");
            EditSave(data, (prefs, player) =>
            {
                foreach (string step in new[] { "Welcome", "OpenSecondCrate", "Stepfff", "TapUICrate", "Shop" }) prefs[step] = 1;
                ((JArray)player["NewWorldData"][0]["Buildings"]).Add(BoardTests.Building(0, 2, 2, "residential_1", 1));
            });
            string output = Game.Play(data, "wait 2", "show");
            Assert.Contains("    starter_pack_panel", output);
            // An hour and a half of 0.6 coins a second.
            Assert.Contains("gamedata ui.starterpack.coins.item.description = <color=#545E66FF>3.24K</color> COINS\n", output);
            Assert.Contains("gamedata ui.starterpack.button.active = True", output);
            Assert.Contains("gamedata ui.starterpack.remaining.time.text = 23:59:5", output);
            EditSave(data, (prefs, player) => player["StarterPackData"]["EndTime"] = DateTime.Now.AddSeconds(-1).Ticks);
            output = Game.Play(data, "wait 2", "show");
            Assert.Contains("gamedata ui.starterpack.button.active = False", output);
            Assert.Equal(1, (int)ReadSave(data)["StarterPackData"]["State"]);
        }

        private static JObject ReadSave(string data)
        {
            return JObject.Parse((string)JObject.Parse(File.ReadAllText(Path.Combine(data, "playerprefs.json")))["Data/defaultPlayerData"]);
        }

        /// <summary>Changes the saved key/value store and player data, as an older version or the passing of time would have left them.</summary>
        private static void EditSave(string data, Action<JObject, JObject> edit)
        {
            string file = Path.Combine(data, "playerprefs.json");
            JObject prefs = JObject.Parse(File.ReadAllText(file));
            JObject player = JObject.Parse((string)prefs["Data/defaultPlayerData"]);
            edit(prefs, player);
            prefs["Data/defaultPlayerData"] = player.ToString();
            File.WriteAllText(file, prefs.ToString());
        }
    }
}
