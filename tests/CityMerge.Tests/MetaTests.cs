// Meta progression played through the program: achievements and their claims, prestige, winter
// chests and their claims, the winter event's popups, the starter-pack cycle, the party and frozen
// houses, land unlock, the tutorial, diamonds, debug options.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using BrataRen.CityMerge.WorldArea;
using CityMerge.Host;
using Newtonsoft.Json.Linq;
using StandIn.Servers;
using UnityEngine.StandIn;
using Xunit;
using static CityMerge.Tests.BoardTests;

namespace CityMerge.Tests
{
    /// <summary>
    /// Each test but the last runs the host program through Game.Play with typed commands, then
    /// checks lines of what it printed, and some also read the playerprefs.json left in the save
    /// folder; the last one drives the game inside this process instead.
    /// </summary>
    public class MetaTests
    {
        [Fact]
        public void DebugOptionsRunMethodsAndToggleBoolProperties()
        {
            // Add1000SoftCurrency is run as a method and ToggleSpecialBuildings is flipped as a
            // property; the second is printed with its new value.
            string output = Game.Play(Game.NewDataPath(), "wait 2", "option Add1000SoftCurrency", "option ToggleSpecialBuildings", "show");
            Assert.Contains("First: level 1, coins 1000", output);
            Assert.Contains("option ToggleSpecialBuildings = False", output);
        }

        [Fact]
        public void ExperienceFillsItsAchievementAndOpensSunsetland()
        {
            string output = Game.Play(Game.NewDataPath(), "wait 2", "show", "option Add_100_Exprience", "show");
            // The last "scene 1" starts the second show's output, so the Sunsetland button must
            // appear after it and not before; if the text were absent, LastIndexOf gives -1 and
            // Substring throws.
            int after = output.LastIndexOf("scene 1");
            Assert.Contains("gamedata ui.button.world.change.sunsetland", output.Substring(after));
            Assert.DoesNotContain("gamedata ui.button.world.change.sunsetland", output.Substring(0, after));
            // Item 3 is filled by the added experience alone, and its button turns to Claim with
            // the new-achievement notice on.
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
            // After 1000 winter currency the bronze chest is the unlocked one and silver is next.
            Assert.Contains("gamedata ui.winter_chest_bonus.states = bronzeChestBonus", shows[0]);
            Assert.Contains("gamedata ui.popup.winter_chest.badge_text = Winterland Silver", shows[0]);
            // Another 10000 moves the next chest on to gold while the bottom button stays up.
            Assert.Contains("gamedata ui.popup.winter_chest.badge_text = Winterland Gold", shows[1]);
            Assert.DoesNotContain("gamedata ui.bottom.button.winter_chest.active = False", shows[1]);
            // A further 10000 unlocks the last chest, and the bottom button goes inactive.
            Assert.Contains("gamedata ui.bottom.button.winter_chest.active = False", shows[2]);
        }

        [Fact]
        public void LegacyDiamondsBecomeCoinsAtAMinuteOfIncomeEach()
        {
            // A first run writes a save, which is then edited and played again.
            string data = Game.NewDataPath();
            Game.Play(data, "wait 2");
            EditSave(data, (prefs, player) =>
            {
                // The diamonds and a level 2 house are put in the first land's saved data between
                // runs.
                player["PlayerHardCurrency"] = 50;
                ((JArray)player["NewWorldData"][0]["Buildings"]).Add(JObject.Parse(
                    "{'Type':'Residential','Level':2,'IsCrate':false,'BuildingId':'residential_2','EntityId':500,'WorldType':0,'GridPosition':{'x':2,'y':2}}"));
            });
            // The 1.1 second wait gives the house time for its first payout.
            string output = Game.Play(data, "wait 1.1", "show");
            // 30 diamonds over the first 20, each worth 1.1867 minutes of 9 coins per 5 seconds (3844),
            // and the building's first 9 coins.
            Assert.Contains("First: level 1, coins 3853", output);
            Assert.Contains("You had <color=#1560e8>50</color> diamonds.", output);
            Assert.Contains("land First, gems 0", output);
            // The conversion also zeroes the saved diamonds, so it does not repeat on a later
            // start.
            Assert.Equal(0, (int)ReadSave(data)["PlayerHardCurrency"]);
        }

        [Fact]
        public void StarterPackOfferOpensAfterTheTutorialAndMovesOnWhenItsTimeIsUp()
        {
            string data = Game.NewDataPath();
            Game.Play(data, "wait 2");
            EditSave(data, (prefs, player) =>
            {
                // Setting these five step keys to 1 in the key/value store marks the tutorial as
                // done.
                foreach (string step in new[] { "Welcome", "OpenSecondCrate", "Stepfff", "TapUICrate", "Shop" }) prefs[step] = 1;
                ((JArray)player["NewWorldData"][0]["Buildings"]).Add(BoardTests.Building(0, 2, 2, "residential_1", 1));
            });
            string output = Game.Play(data, "wait 2", "show");
            Assert.Contains("    starter_pack_panel", output);
            // An hour and a half of 0.6 coins a second.
            Assert.Contains("gamedata ui.starterpack.coins.item.description = <color=#545E66FF>3.24K</color> COINS\n", output);
            Assert.Contains("gamedata ui.starterpack.button.active = True", output);
            // Only the "23:59:5" prefix is checked, so any second from 50 to 59 passes and the run
            // may take some seconds.
            Assert.Contains("gamedata ui.starterpack.remaining.time.text = 23:59:5", output);
            // EndTime is stored as local DateTime ticks; one second in the past makes the offer
            // expire on the next start.
            EditSave(data, (prefs, player) => player["StarterPackData"]["EndTime"] = DateTime.Now.AddSeconds(-1).Ticks);
            output = Game.Play(data, "wait 2", "show");
            Assert.Contains("gamedata ui.starterpack.button.active = False", output);
            // After expiry the saved state has moved on to 1.
            Assert.Equal(1, (int)ReadSave(data)["StarterPackData"]["State"]);
        }

        private static JObject ReadSave(string data)
        {
            // The prefs file is JSON whose "Data/defaultPlayerData" value is itself a JSON string,
            // so it is parsed twice.
            return JObject.Parse((string)JObject.Parse(File.ReadAllText(Path.Combine(data, "playerprefs.json")))["Data/defaultPlayerData"]);
        }

        /// <summary>Changes the saved key/value store and player data, as an older version or the passing of time would have left them.</summary>
        private static void EditSave(string data, Action<JObject, JObject> edit)
        {
            // It must be called between runs; Play waits for the program to exit, so nothing else
            // writes the file meanwhile.
            string file = Path.Combine(data, "playerprefs.json");
            JObject prefs = JObject.Parse(File.ReadAllText(file));
            JObject player = JObject.Parse((string)prefs["Data/defaultPlayerData"]);
            // Both objects go to the edit, so a change to either is kept.
            edit(prefs, player);
            // The player object goes back as a string, in the same shape the game reads.
            prefs["Data/defaultPlayerData"] = player.ToString();
            File.WriteAllText(file, prefs.ToString());
        }

        [Fact]
        public void ADoneAchievementIsClaimedForItsRewardInSecondsOfIncome()
        {
            // Ten clicks on the progress bar button come before the achievements panel is opened
            // and the claim is made.
            string[] commands = new[] { "wait 2" }.Concat(Enumerable.Repeat("click progressBarButton", 10))
                .Concat(new[] { "click achievementsButton", "click claimButton", "show" }).ToArray();
            string show = Game.Play(Saved("{}", "{}", Building(0, 2, 2, "residential_1", 1)), commands);
            // 30 seconds of 9 coins per 5 seconds, over the 6 the building earned.
            Assert.Contains("First: level 1, coins 24", show);
            // With the newline, Done must be the whole value.
            Assert.Contains("gamedata achievements_item.0.buttonState = Done\n", show);
            // Only the start of the reward is matched, so its full printed form is left open.
            Assert.Contains("event achievements {\"achievement_id\":\"1\",\"currency\":\"coin\",\"reward\":\"18", show);
        }
    
        [Fact]
        public void MergingIntoTheMetropolisDoesItsAchievement()
        {
            // The drag moves one level 38 house onto the other; the merge alone completes item 4.
            string show = Game.Play(Saved("{}", "{}", Building(0, 1, 1, "residential_38", 38), Building(0, 2, 2, "residential_38", 38)),
                "wait 2", "drag " + At(1, 1) + " " + At(2, 2), "click achievementsButton", "show");
            Assert.Contains("gamedata achievements_item.4.Name = Metropolis\n", show);
            Assert.Contains("gamedata achievements_item.4.progress = 1/1\n", show);
        }

        [Fact]
        public void PrestigeAtLevelTwentyRestartsTheLandsAndKeepsTheBonus()
        {
            // The first land has enough experience for prestige and 500 coins, and each of the
            // three lands has one house.
            string data = Saved("{NewWorldData: [{Exp: 100000, Currency: 500}, {Exp: 40}]}", "{}", Building(0, 2, 2, "residential_1", 1), Building(1, 2, 2, "sunset_residential_1", 1),
                Building(2, 2, 2, "winter_residential_1", 1));
            // The first show is before the prestige clicks and the second after the accept.
            string[] shows = Shows(Game.Play(data, "wait 2", "show", "click prestigeButton", "click DoItButton", "click Accept", "show"));
            Assert.Contains("gamedata ui.button.world.prestige = True\n", shows[0]);
            // The camera size differs between the two shows, 8 before and 6 after.
            Assert.Contains("camera 9.5 0 size 8\n", shows[0]);
            string show = shows[1];
            Assert.Contains("camera 9.5 0 size 6\n", show);
            // Every land is back at level 1 with no coins.
            Assert.Contains("First: level 1, coins 0\nSecond: level 1, coins 0\nThird: level 1, coins 0\n", show);
            Assert.Contains("    prestige_accept_panel\n", show);
            Assert.Contains("gamedata ui.topbar.prestige.badgeId = 1\n", show);
            Assert.Contains("event restart", show);
            JObject player = JObject.Parse((string)JObject.Parse(File.ReadAllText(Path.Combine(data, "playerprefs.json")))["Data/defaultPlayerData"]);
            // Level 21: 5% and 6% for the levels over 15.
            Assert.All(player["NewWorldData"], land => Assert.Equal(1.11, (double)land["PrestigeBonus"], 6));
            // Every land's buildings are cleared by the restart.
            Assert.All(player["NewWorldData"], land => Assert.Empty(land["Buildings"]));
            // A fresh run still shows badge 1, so the badge comes from the save.
            Assert.Contains("gamedata ui.topbar.prestige.badgeId = 1\n", Game.Play(data, "wait 2", "show"));
        }
    
        [Fact]
        public void ClaimingAReadyWinterChestPaysItsSecondsOfIncome()
        {
            // The ready chest's button shows on the next land change.
            string data = Saved("{NewWorldData: [{Exp: 70}]}", "{}", Building(0, 2, 2, "residential_1", 1));
            // The silver chest unlocks too, but the first land's ready chest is still the bronze one.
            string show = Game.Play(data, "wait 2", "option Add1000ThirdWorldCurrency", "option Add10000ThirdWorldCurrency",
                "click winterChestBonusButton", "click changeSunsetWorldButton", "wait 1", "click changeMainWorldButton", "wait 1", "click winterChestBonusButton", "show");
            // The first click finds no bonus button, since no land change has happened yet.
            Assert.Contains("? no button winterChestBonusButton", show);
            // The bronze chest: 600 seconds of 0.6 coins, over the 3 the building earned.
            Assert.Contains("First: level 5, coins 363", show);
            Assert.Contains("gamedata ui.topbar.winter.badge.state.First = Bronze\n", show);
            // The claim records its badge, and the save keeps the count.
            Assert.Contains("gamedata ui.topbar.winter.badge.count.Bronze = 1\n", show);
            // The claim count lands in the save string as the first of three badge counters.
            Assert.Contains("\"WinterBadges\":[1,0,0]", (string)JObject.Parse(File.ReadAllText(Path.Combine(data, "playerprefs.json")))["Data/defaultPlayerData"]);
        }
    
        [Fact]
        public void AReadyWinterChestShowsItsBonusButtonFromTheStartAndEnteringWinterlandIsAFunnelSuccess()
        {
            // The first land is opened by its experience, and its chest claims are set in the save
            // before the start.
            string[] shows = Shows(Game.Play(Saved("{NewWorldData: [{Exp: 70}, {Exp: 70}], WinterChestData: {HasClaimed: [{Claim: [1, 1, 1]}]}}", "{}"),
                "wait 2", "show", "click changeWinterWorldButton", "wait 1", "show"));
            // The bonus button is up in the first show, before any land change.
            Assert.Contains("gamedata ui.winter_chest_bonus.active = True\n", shows[0]);
            // Entering Winterland from the first land fires the funnel's success step.
            Assert.Contains("event event_funnel {\"event_name\":\"winterland\",\"step\":\"success\"}", shows[1]);
        }

        private static double Coins(string show, string land)
        {
            // First throws if no line starts with the land's name and ": level".
            string line = show.Split('\n').First(l => l.StartsWith(land + ": level"));
            // The number runs from just past "coins " (6 characters) to the end of the line and is
            // parsed with the invariant culture, so a decimal point parses the same on any
            // machine.
            return double.Parse(line.Substring(line.IndexOf("coins ") + 6), CultureInfo.InvariantCulture);
        }

        [Fact]
        public void MergingIntoTheSunsetPartyHouseStartsAPartyThatDoublesTheIncomeAroundIt()
        {
            string data = Saved("{NewWorldData: [{}, {Exp: 30}]}", "{}", Building(1, 2, 2, "sunset_residential_1", 1), Building(1, 2, 3, "sunset_residential_1", 1), Building(1, 1, 1, "sunset_residential_0", 0));
            // The drag is in world coordinates on the second land, and it merges the two level 1
            // houses into a level 2 one.
            string[] shows = Shows(Game.Play(data, "wait 2", "click changeSunsetWorldButton", "wait 1", "drag 37 2 37 0", "show", "wait 10", "show"));
            // Levels 2 and 0 earn 18 and 2 every 5 seconds, doubled.
            Assert.Equal(80, Coins(shows[1], "Second") - Coins(shows[0], "Second"));
            JObject player = JObject.Parse((string)JObject.Parse(File.ReadAllText(Path.Combine(data, "playerprefs.json")))["Data/defaultPlayerData"]);
            // Every building on the second land carries the party flag in the save.
            Assert.All(player["NewWorldData"][1]["Buildings"], b => Assert.True((bool)b["HavingFun"]));
            // The party end time is saved more than two years ahead.
            Assert.True(new DateTime((long)player["PartyEndTime"]) > DateTime.Now.AddYears(2));
        }

        [Fact]
        public void AFrozenWinterHouseEarnsHalfUntilAMergeBreaksTheIce()
        {
            JObject frozen = Building(2, 2, 2, "winter_residential_1", 1);
            // The cooldown, the freeze start and the freeze end are set 10, 8 and 5 minutes back,
            // in that order, so the freeze is already over at start.
            frozen["FreezeCooldown"] = DateTime.Now.AddMinutes(-10).Ticks;
            frozen["FreezeBegin"] = DateTime.Now.AddMinutes(-8).Ticks;
            frozen["FreezeEnd"] = DateTime.Now.AddMinutes(-5).Ticks;
            string data = Saved("{}", "{}", frozen, Building(2, 2, 3, "winter_residential_1", 1), Building(2, 1, 1, "winter_residential_1", 1));
            // Two shows ten seconds apart.
            string[] shows = Shows(Game.Play(data, "wait 2", "show", "wait 10", "show"));
            // Three level 1 houses earn 9 each every 5 seconds, the frozen one half.
            Assert.Equal(45, Coins(shows[1], "Third") - Coins(shows[0], "Third"));
            // The freeze has ended, so one of the other lowest houses cools down.
            JObject player = JObject.Parse((string)JObject.Parse(File.ReadAllText(Path.Combine(data, "playerprefs.json")))["Data/defaultPlayerData"]);
            // Single needs exactly one building whose grid y is not 2 to have a cooldown above
            // zero.
            Assert.Single(player["NewWorldData"][2]["Buildings"], b => (long)b["FreezeCooldown"] > 0 && (int)b["GridPosition"]["y"] != 2);
            // A second run on the same save, where the drag merges two houses.
            shows = Shows(Game.Play(data, "wait 2", "drag 62.5 -2 64.5 0", "show", "wait 10", "show"));
            // The merged level 2 house earns 27 and the other 9.
            Assert.Equal(72, Coins(shows[1], "Third") - Coins(shows[0], "Third"));
        }
    
        [Fact]
        public void ANewSaveStartsTheTutorialWhichGoesOnAsThePlayerTapsOpensTheCratesMergesAndThenMeetsTheShop()
        {
            string data = Game.NewDataPath();
            // The taps and the drag follow the tutorial's crate steps on a new save.
            string output = Game.Play(data, "wait 2", "seed 1", "tap 9.5 0", "wait 1", "tap 7.5 0", "wait 1", "tap 11.5 0", "wait 1",
                "drag 7.5 0 11.5 0", "wait 1", "tap 9.5 0", "show");
            // The merge leaves a level 1 house in cell 3,2.
            Assert.Contains("  cell 3,2: building residential_1 Residential level 1\n", output);
            // No interstitial has been shown during the tutorial.
            Assert.Contains("ads: interstitials shown 0, banner shown\n", output);
            // Each of the first four steps sends its event with its step number.
            foreach (string step in new[] { "\"Welcome\",\"step\":\"1", "\"OpenSecondCrate\",\"step\":\"2", "\"Stepfff\",\"step\":\"3", "\"TapUICrate\",\"step\":\"4" })
                Assert.Contains("event eventName {\"type\":" + step, output);

            // With coins and a building to buy, the shop step comes; a tap ends it and crates drop again.
            string file = Path.Combine(data, "playerprefs.json");
            JObject prefs = JObject.Parse(File.ReadAllText(file));
            JObject player = JObject.Parse((string)prefs["Data/defaultPlayerData"]);
            // The coins and the three unlocked houses let the shop step begin on the next start.
            player["NewWorldData"][0]["Currency"] = 100;
            player["unlockedBuildingIds"] = new JArray("residential_0", "residential_1", "residential_2");
            prefs["Data/defaultPlayerData"] = player.ToString();
            File.WriteAllText(file, prefs.ToString());
            string[] shows = Shows(Game.Play(data, "wait 2", "show", "tap 9.5 0", "wait 20", "show"));
            // The tutorial panel is up at first, with a single item on the first board.
            Assert.Contains("    TutorialPanel(Clone)\n", shows[0]);
            Assert.Single(Board(shows[0], "First"));
            Assert.Contains("event eventName {\"type\":\"Shop\",\"step\":\"5\"}", shows[1]);
            // After the shop step ends, more crates have dropped.
            Assert.True(Board(shows[1], "First").Length > 1);
            // The Shop key is read back from the key/value store as the string "1".
            Assert.Equal("1", (string)JObject.Parse(File.ReadAllText(file))["Shop"]);
        }
    
        [Fact]
        public void TheWinterEventShowsItsStartPopupThenEntersWinterlandOnceTheConnectionAnswers()
        {
            // The start popup shows once, as the default save has not seen it; after it, the stand-in server answers the connectivity
            // check and the player enters Winterland, where the event button shows the chest popup.
            string[] shows = Shows(Game.Play(Saved("{}", "{}"), "wait 2", "click winterEventButton", "show",
                "tap 9.5 5.5", "click winterEventButton", "wait 2", "show", "click winterEventButton", "show"));
            // The first click shows the start popup in its go state.
            Assert.Contains("    event_panel\n", shows[0]);
            Assert.Contains("gamedata ui.eventpopup.state = go\n", shows[0]);
            // After the popup is tapped and the button clicked again, the player is in the third
            // land.
            Assert.Contains("land Third,", shows[1]);
            Assert.Contains("event event_funnel {\"event_name\":\"winterland\",\"step\":\"click\"}", shows[1]);
            Assert.Contains("gamedata ui.eventpopup.state = silvergold\n", shows[2]);
        }

        [Fact]
        public void OnAMachineWithNoNetworkTheWinterEventShowsItsErrorPanel()
        {
            // Seeing the start popup is marked done, so the click goes straight to the
            // connectivity check.
            string show = Game.PlayOffline(Saved("{WinterEventData: {HasSeenStartPopup: true}}", "{}"), "wait 2", "click winterEventButton", "wait 2", "show");
            // The player stays in the first land when the check fails.
            Assert.Contains("land First,", show);
            Assert.Contains("panel event_error_panel", show);
        }

        [Fact]
        public void WhenTheConnectivityCheckGoesUnansweredTheWinterEventShowsItsErrorPanel()
        {
            // In this process, with the network up: the check's address first takes the call and never answers, then refuses it.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            // The old address is kept and put back before the asserts, so a failing assert leaves
            // it unchanged for later tests.
            string url = ServerSettings.ConnectivityUrl;
            ServerSettings.ConnectivityUrl = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port;
            // Game.Start resets the player and statics for this run.
            Game.Start(Saved("{WinterEventData: {HasSeenStartPopup: true}}", "{}"));
            Player.Run(2);
            Panels.Click("winterEventButton", 0);
            // Five seconds give the unanswered check time to give up.
            Player.Run(5);
            // The state is read before the panel is closed.
            bool unanswered = Game.Find("event_error_panel").activeInHierarchy;
            Panels.Click("closeButton", 0);
            // Once the listener stops, the second click's connection is refused.
            silent.Stop();
            Panels.Click("winterEventButton", 0);
            ServerSettings.ConnectivityUrl = url;
            Assert.True(unanswered);
            Assert.True(Game.Find("event_error_panel").activeInHierarchy);
            // The player is still in the first land after both failures.
            Assert.Equal(WorldType.First, World.ActiveWorld);
        }
    }
}
