// The panels' jobs, played through the program as a person would: taps on the board, clicks on
// the buttons of the screen and its panels, and what `show` prints.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using BrataRen.Framework.DataBinding.Core;
using CityMerge.Host;
using UnityEngine.StandIn;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CityMerge.Tests
{
    public class PanelTests
    {
        /// <summary>
        /// A save folder of a player past the tutorial, with Greenland coins, the buildings already
        /// discovered, and crates or buildings ("id level x y land", e.g. "crate_residential 1 2 2 0")
        /// on the boards; more saved keys may follow as "key=value".
        /// </summary>
        private static string Save(double coins, string discovered, params string[] board)
        {
            // Each save starts from the default player data shipped in the test output folder.
            JObject player = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Data/defaultPlayerData.json")));
            // Coins are set only on the first entry of NewWorldData.
            player["NewWorldData"][0]["Currency"] = coins;
            // RemoveEmptyEntries turns "" into an empty array, so Save(0, "") saves no discovered
            // buildings.
            player["unlockedBuildingIds"] = new JArray(discovered.Split(',', StringSplitOptions.RemoveEmptyEntries));
            // The starter-pack offer is cooling down, so no offer panel opens over the board.
            player["StarterPackData"] = new JObject { ["State"] = 1, ["EndTime"] = new DateTime(2100, 1, 1).Ticks };
            var prefs = new JObject();
            // Five tutorial steps are marked done, so no tutorial step plays over the test.
            foreach (string step in new[] { "Welcome", "OpenSecondCrate", "Stepfff", "TapUICrate", "Shop" }) prefs[step] = 1;
            int id = 0;
            // Splitting on both ' ' and '=' lets one params list carry board entries and saved
            // keys. For example, "crate_residential 1 2 2 0" gives five parts, while
            // "FirstChangedWorld=1" gives two.
            foreach (string[] e in board.Select(e => e.Split(' ', '=')))
            {
                // Two parts make a saved key. A value that parses as an int is stored as a number
                // and anything else as a string. "FirstChangedWorld=1" is stored as 1, while a
                // quit_time from DateTime.ToBinary is too large for int and is stored as text.
                if (e.Length == 2)
                {
                    prefs[e[0]] = int.TryParse(e[1], out int number) ? new JValue(number) : new JValue(e[1]);
                    continue;
                }
                // Only ids that contain "residential_" are buildings. "residential_3" and
                // "sunset_residential_0" become buildings, while "crate_residential" and
                // "mystery_box" become crates. The fifth part picks the land, and EntityId counts
                // up from 1 over the board entries.
                bool crate = !e[0].Contains("residential_");
                ((JArray)player["NewWorldData"][int.Parse(e[4])]["Buildings"]).Add(new JObject { [crate ? "CrateId" : "BuildingId"] = e[0],
                    ["Level"] = int.Parse(e[1]), ["IsCrate"] = crate, ["WorldType"] = int.Parse(e[4]),
                    ["GridPosition"] = new JObject { ["x"] = int.Parse(e[2]), ["y"] = int.Parse(e[3]) }, ["EntityId"] = ++id });
            }
            // The whole player object is stored as text under "Data/defaultPlayerData", the same
            // key Start in PacksTests reads back through GetSingleData.
            prefs["Data/defaultPlayerData"] = player.ToString();
            string data = Game.NewDataPath();
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "playerprefs.json"), prefs.ToString());
            return data;
        }

        private static string[] Shows(string output)
        {
            // The text before the first "scene 1\n" is dropped, so shows[0] holds what follows the
            // first such line, shows[1] what follows the second, and so on.
            return output.Split("scene 1\n").Skip(1).ToArray();
        }

        [Fact]
        public void MysteryBoxSpinsRespinsForARewardedAdAndGivesItsBuildingOnClose()
        {
            // Seed 5: the first spin is not the box's best building, which would lock the respin.
            string output = Game.Play(Save(0, "", "mystery_box 0 1 1 0"), "seed 5", "wait 2", "tap 7.5 -2", "tap 9.5 5.5", "click rewardedButton", "show",
                "wait 2", "click rewardedButton", "show", "wait 2", "click closeButton", "show");
            // Of the three shows, the first two come while the box spins and the third comes after
            // closing.
            string[] shows = Shows(output);
            // The respin button hides with its container while the box spins.
            Assert.Contains("? no button rewardedButton", output.Split("scene 1\n")[0]);
            Assert.Contains("panel mystery_panel", shows[0]);
            Assert.Contains("ui.popup.mystery_box.name = Spinning...", shows[0]);
            Assert.Contains("mystery box mystery_box being opened", shows[0]);
            Assert.Contains("ui.popup.mystery_box.name = Spinning...", shows[1]);
            Assert.Contains("event ui {\"type\":\"rewarded_mystery_box\"", shows[1]);
            // After the close, cell 1,1 holds one of the residential buildings numbered 1 to 4,
            // and the panel is gone.
            Assert.Matches("cell 1,1: building residential_[1-4] ", shows[2]);
            Assert.DoesNotContain("panel mystery_panel", shows[2]);
            Assert.Contains("event ui {\"type\":\"mystery_box_take\"", shows[2]);

            // The box's best building locks the respin: its button hides with the text it lies in.
            output = Game.Play(BoardTests.Saved("{BetterCrateType: 4}", "{}", JObject.Parse("{CrateId: 'mystery_box', IsCrate: true, WorldType: 0, GridPosition: {x: 1, y: 1}, EntityId: 1}")),
                "wait 2", "tap 7.5 -2", "wait 1.5", "click rewardedButton", "show");
            Assert.Contains("? no button rewardedButton", output);
            // The panel shows residential_4, the building that locks the respin.
            Assert.Contains("ui.popup.mystery_box.image_new = residential_4", output);
        }

        [Fact]
        public void TheShopOffersOneBuildingForARewardedVideoAndDropsItFree()
        {
            string[] shows = Shows(Game.Play(Save(2000, "residential_0,residential_1,residential_2,residential_3,residential_4"),
                "wait 2", "click shopButton", "show", "click rewardButton 2", "wait 1", "show"));
            // With five buildings discovered, the shop's offer is in its rewarded-video state.
            Assert.Contains("  state = unlockedRewardedVideo\n", shows[0]);
            // Coins are still 2000 after the reward, so the building cost nothing, and it lands on
            // the board as a level 2 crate.
            Assert.Contains("First: level 1, coins 2000\n", shows[1]);
            Assert.Matches("cell \\d,\\d: crate crate_residential of Residential level 2", shows[1]);
        }

        [Fact]
        public void ShopSellsABuildingForCoinsAsACrateAndRefusesWhenShort()
        {
            string[] shows = Shows(Game.Play(Save(15, "residential_0,residential_1,residential_2"),
                "wait 2", "click shopButton", "click buyButton", "show", "click buyButton", "show"));
            // The first buy takes the coins from 15 to 5 and puts a level 0 crate on the board.
            // The next item, Tent, costs 15 and so is not purchasable.
            Assert.Contains("First: level 1, coins 5\n", shows[0]);
            Assert.Matches("cell \\d,\\d: crate crate_residential of Residential level 0", shows[0]);
            Assert.Contains("  name = Tent\n  cost = 15\n  state = unlockedNotPurchasable\n", shows[0]);
            // The second buy is refused: coins stay at 5 and the board still holds a single crate.
            Assert.Contains("First: level 1, coins 5\n", shows[1]);
            Assert.Single(shows[1].Split('\n'), l => l.Contains(": crate "));
        }

        [Fact]
        public void TappingTheCrateBarBringsTheNextCrateSoonerAndCountsTowardTheTapAchievementAcrossRuns()
        {
            string data = Save(0, "");
            // Three clicks on the crate bar in one run.
            string[] shows = Shows(Game.Play(data, "wait 2", "click progressBarButton", "click progressBarButton", "click progressBarButton", "show"));
            Assert.Contains("gamedata spawn.crateTimer = <color=#E58228FF>5</color>", shows[0]);
            Assert.Contains(" crateProgressTap crateProgressTap crateProgressTap\n", shows[0]);
            // A second run on the same save shows 3 of 10 toward the achievement, so the taps were
            // saved when the first run ended.
            Assert.Contains("gamedata achievements_item.0.progress = 3/10", Game.Play(data, "wait 2", "show"));
        }

        [Fact]
        public void AnInterstitialOnALandChangeOffersTheTownSwitchBonusWhichPaysOnce()
        {
            // Experience 70 and the saved keys put the player past the first visit to the second
            // land, with one building there.
            string output = Game.Play(Game.WithExperience(Save(0, "", "FirstChangedWorld=1", "sunsetFirstEnter=1", "sunset_residential_0 0 1 1 1"), 70),
                "wait 2", "click changeSunsetWorldButton", "wait 1", "show", "click townSwitchBonusButton", "show", "click townSwitchBonusButton", "show");
            string[] shows = Shows(output);
            // The coins of the second land are read from every "Second:" line in order, one value
            // for each show.
            int[] coins = Regex.Matches(output, "Second: level \\d+, coins (\\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
            Assert.Contains("ads: interstitials shown 1", shows[0]);
            Assert.Contains("gamedata ui.townswitch.states = sunsetlandBonus", shows[0]);
            // The bonus shows the land's rate as .4 a second.
            Assert.Contains("gamedata ui.goldpersecond.Second = <color=#ffffff>.4</color>", shows[0]);
            // 0.4 a second (no boost runs) for 20 seconds; the land may earn its own 2 meanwhile.
            Assert.InRange(coins[1] - coins[0], 8, 10);
            Assert.Contains("gamedata ui.townswitch.states = disableBonus", shows[1]);
            Assert.Contains("played buildingUnlocked", shows[1]);
            // The paid button slid off the screen: a second press is refused.
            Assert.Contains("? no button townSwitchBonusButton", output);
            // A refused second press adds at most 1 coin, which is what the land earns on its own
            // meanwhile.
            Assert.InRange(coins[2] - coins[1], 0, 1);
        }

        [Fact]
        public void WelcomeBackAtLevelThreeOffersToDoubleItAgainAndPaysOnceMore()
        {
            // A quit_time one hour back gives an offline gain to double. Experience 425 with a
            // level 3 building reaches the "double it again" offer.
            string data = Game.WithExperience(Save(0, "", "residential_3 3 2 2 0", "quit_time=" + DateTime.Now.AddHours(-1).ToBinary()), 425);
            string output = Game.Play(data, "wait 2", "click doubleOfflineGainRewardedButton", "wait 1", "show", "click extraDoubleOfflineGainRewardedButton", "wait 1", "show");
            string[] shows = Shows(output);
            // The coins of the first land are read from each "First:" line, one value for each
            // show.
            int[] coins = Regex.Matches(output, "First: level \\d+, coins (\\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
            Assert.Contains("gamedata ui.popup.accumulated.title = DOUBLE IT AGAIN?", shows[0]);
            Assert.Contains("panel accumulated_currency_panel", shows[0]);
            Assert.Contains("panel doubled_panel", shows[1]);
            // The second doubling must add at least 1944 coins, with up to 27 more allowed.
            Assert.InRange(coins[1] - coins[0], 1944, 1944 + 27);
        }

        [Fact]
        public void RewardedAdsDoubleGoldProductionAndSpeedUpSunsetCrates()
        {
            // Each land shows its own of these buttons.
            string output = Game.Play(Game.WithExperience(Save(0, ""), 70), "wait 30", "click sunsetCrateTimerRewardedButton", "click winterlandDoubleGoldProduction",
                "click doubleGoldButton", "click doubleProductionRewardedButton", "click doubleProductionRewardedButton", "wait 1", "show",
                "click closeButton", "click changeSunsetWorldButton", "wait 1", "click doubleGoldButton", "click sunsetCrateTimerRewardedButton", "click fasterCratesRewardedButton", "show");
            // Both buttons of the second and third lands are missing while the first land is
            // shown.
            Assert.Contains("? no button sunsetCrateTimerRewardedButton\n? no button winterlandDoubleGoldProduction\n", output);
            string[] shows = Shows(output);
            Assert.Contains("? no button doubleGoldButton", shows[0]);
            Assert.Contains("panel double_gold_production_panel", shows[0]);
            // One video and one reward a press.
            Assert.Matches("ui.popup.doublegoldproduction.time.text = 04:09:5\\d", shows[0]);
            // On the second land, the crate-timer press leaves the timer running with its rewarded
            // button hidden. No faster-crates popup opens.
            Assert.Contains("gamedata ui.sunset.cratetimer.timer.active = True", shows[1]);
            Assert.Contains("gamedata ui.sunset.cratetimerrewarded.button.active = False", shows[1]);
            Assert.DoesNotContain("panel faster_crates_popup", shows[1]);
        }

        [Fact]
        public void TheShopsGiftBoxIsFreeEveryTwoHoursAndOpensAsAGiftBox()
        {
            // Two presses of the gift-box button put only one box on the board, and the second
            // press starts the two-hour wait. The taps that follow open the box and then tap
            // across the board.
            string[] shows = Shows(Game.Play(Save(0, ""), "wait 2", "click shopButton", "click mysteryBoxButton", "click mysteryBoxButton", "show",
                "tap 9.5 5.5", "wait 3", "tap 7.5 -2", "tap 9.5 -2", "tap 11.5 -2", "tap 7.5 0", "tap 9.5 0", "tap 11.5 0", "tap 7.5 2", "tap 9.5 2", "tap 11.5 2", "show"));
            Assert.Single(shows[0].Split('\n'), l => l.Contains(": mystery box gift_box"));
            // The wait starts just under two hours, at 01:59:5x.
            Assert.Contains("gamedata ui.popup.mysteryBox.purchaseTime = 01:59:5", shows[0]);
            Assert.Contains("panel mystery_panel", shows[1]);
            Assert.Contains("gamedata ui.popup.mystery_box.open.title = GIFT BOX", shows[1]);
        }

        [Fact]
        public void TheGiftBoxTurnsFreeWhenItsTimeComes()
        {
            // In this process, as the box waits for the clock: its claim time is two seconds away.
            DateTime claim = DateTime.UtcNow.AddSeconds(2);
            Game.Start(BoardTests.Saved("{NewWorldData: [{MysteryBoxTime: " + claim.Ticks + "}]}", "{}"));
            Player.Run(2);
            Panels.Click("shopButton", 0);
            while (DateTime.UtcNow < claim.AddSeconds(1.5)) Thread.Sleep(100);
            // One short frame lets the open shop panel refresh its text.
            Player.Run(0.1f);
            Assert.Equal("FREE", ContextManager.Inst["gamedata"].GetValue("ui.popup.mysteryBox.purchaseTime"));
        }

        [Fact]
        public void SoundAndMusicSwitchedOffStayOffInTheNextRun()
        {
            // The same save is played twice, so the second run shows what the first one stored.
            string data = Game.WithExperience(Save(0, ""), 70);
            string[] shows = Shows(Game.Play(data, "wait 2", "click settingsButton", "click SoundToggler", "click MusicToggler", "show"));
            Assert.Contains("panel settings_panel", shows[0]);
            Assert.Contains("gamedata ui.settings.soundtext = SOUND 0FF", shows[0]);
            Assert.Contains("gamedata ui.settings.musictext = MUSIC 0FF", shows[0]);
            // In the second run, neither switching land nor tapping the crate bar prints any music
            // or played line, so both switches stayed off.
            shows = Shows(Game.Play(data, "wait 2", "click changeSunsetWorldButton", "click progressBarButton", "show"));
            Assert.Contains("land Second", shows[0]);
            Assert.DoesNotContain("music ", shows[0]);
            Assert.DoesNotContain("played ", shows[0]);
        }

        [Fact]
        public void ALevelOnePlayerFindsTheLockedLandPrestigeAndAnUnreadyChestBonusHidden()
        {
            // This save has no added experience, so all three buttons are missing, the first land
            // stays shown and no panel opens.
            string output = Game.Play(Save(0, ""), "wait 2", "click changeSunsetWorldButton", "click prestigeButton", "click winterChestBonusButton", "show");
            Assert.Contains("? no button changeSunsetWorldButton\n? no button prestigeButton\n? no button winterChestBonusButton\n", output);
            Assert.Contains("land First", output);
            Assert.DoesNotContain("panel ", output);
        }

        [Fact]
        public void TheRateUsButtonOpensThePanelWhoseLikeOpensTheStorePage()
        {
            string[] shows = Shows(Game.Play(Save(0, ""), "wait 2", "click rateUsButton", "show", "click likeButton", "show"));
            Assert.Contains("panel rate_us", shows[0]);
            Assert.Contains("event ui {\"type\":\"rate_us\",\"state\":\"main\"}", shows[0]);
            Assert.DoesNotContain("panel rate_us", shows[1]);
            // Only the like button opens the store page.
            Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=", Game.Log);
            foreach (string button in new[] { "unlikeButton", "closeButton" })
            {
                // Each of the other two buttons gets a fresh save. Each one closes the panel, and
                // Game.Log records no OpenURL.
                shows = Shows(Game.Play(Save(0, ""), "wait 2", "click rateUsButton", "click " + button, "show"));
                Assert.DoesNotContain("panel rate_us", shows[0]);
                Assert.DoesNotContain("OpenURL", Game.Log);
            }
        }

        [Fact]
        public void TheNotificationsToggleKeepsTheAnswerAndOnSchedulesTheRemindersOnPause()
        {
            string data = Save(0, "");
            // The toggle is switched off and the game then pauses. The settings panel shows off, a
            // 32-character hex user id and no notification.
            string[] shows = Shows(Game.Play(data, "wait 2", "click settingsButton", "click localNotificationsToggle", "pause", "show"));
            Assert.Contains("  localNotificationsToggle = off\n", shows[0]);
            Assert.Matches("  userIdText = [0-9a-f]{32}\n", shows[0]);
            Assert.DoesNotContain("notification ", shows[0]);
            // The next run starts with the toggle still off. Switching it back on and pausing
            // schedules notification 1 for 86400 s later, one day.
            shows = Shows(Game.Play(data, "wait 2", "click settingsButton", "show", "click localNotificationsToggle", "pause", "show"));
            Assert.Contains("  localNotificationsToggle = off\n", shows[0]);
            Assert.Contains("gamedata player.local_notifications = True", shows[1]);
            Assert.Contains("notification 1 in 86400 s:", shows[1]);
        }

        [Fact]
        public void TheWarningPopupAsksBeforeARecreateAndCancelClosesIt()
        {
            // Experience 1570 makes the prestige button present. DoIt opens the warning and Cancel
            // closes it.
            string[] shows = Shows(Game.Play(Game.WithExperience(Save(0, ""), 1570), "wait 2", "click prestigeButton", "click DoItButton", "show", "click Cancel", "show"));
            Assert.Contains("panel warning_panel", shows[0]);
            Assert.Contains("gamedata ui.popup.warning.title = YOU SURE!", shows[0]);
            Assert.DoesNotContain("panel warning_panel", shows[1]);
        }

        [Fact]
        public void ATapOutsideClosesThePanelButATapOnItDoesNot()
        {
            // The first tap falls on the settings panel and leaves it open; the second falls
            // outside and closes it.
            string[] shows = Shows(Game.Play(Save(0, ""), "wait 2", "click settingsButton", "tap 9.5 0", "show", "tap 9.5 -5.5", "show"));
            Assert.Contains("panel settings_panel", shows[0]);
            Assert.DoesNotContain("panel settings_panel", shows[1]);
        }
    }
}
