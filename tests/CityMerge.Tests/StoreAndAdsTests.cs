// Ads, in-app purchases, notifications on pause and analytics, played through the program; the paid
// purchases run in-process, where the test itself makes the billing stand-in pay.
using System.IO;
using System.Linq;
using System.Threading;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.Trackers;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.Store;
using Newtonsoft.Json.Linq;
using OnePF;
using StandIn.Servers;
using UnityEngine.StandIn;
using Xunit;

namespace CityMerge.Tests
{
    /// <summary>
    /// Each test drives the game one of two ways: as a whole run through Game.Play, whose printed
    /// output is then searched, or in-process through Game.Start, Player.Run and Click, where the
    /// test reads services directly and can make the next purchase pay.
    /// </summary>
    public class StoreAndAdsTests
    {
        /// <summary>A save folder whose key/value store already holds these keys (a player past the shop tutorial).</summary>
        private static string Saved(string prefs)
        {
            // A new folder per call, so no run sees keys from another; the prefs text is written
            // as given and must be JSON the key/value store can read.
            string data = Game.NewDataPath();
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "playerprefs.json"), prefs);
            return data;
        }

        [Fact]
        public void InterstitialShowsOnShopOpenOnItsCoolDownAndNotOnceAdsAreRemoved()
        {
            // The shop opens at about 2, 12 and 72 seconds of play, and each show prints one ads
            // line; counts of 1, 1, 2 mean the second opening fell inside the cool-down and the
            // third after it.
            string output = Game.Play(Saved("{\"Shop\":1}"), "wait 2", "click shopButton", "show",
                "wait 10", "click shopButton", "show", "wait 60", "click shopButton", "show");
            // Only the trimmed lines starting with "ads:" are kept, one per show, in order.
            Assert.Equal(new[] { "ads: interstitials shown 1, banner hidden", "ads: interstitials shown 1, banner hidden",
                "ads: interstitials shown 2, banner hidden" }, output.Split('\n').Where(l => l.StartsWith("ads:")).Select(l => l.Trim()));

            // The same first opening, with RemoveAds stored, must show no interstitial at all.
            output = Game.Play(Saved("{\"Shop\":1,\"RemoveAds\":1}"), "wait 2", "click shopButton", "show");
            Assert.Contains("ads: interstitials shown 0", output);
        }

        [Fact]
        public void CurrencyShopListsTheStoreCatalogueAndAnUnpaidPurchaseIsRefused()
        {
            // The store's button shows from level 5, the remove-ads button below it once the shop tutorial is done.
            string output = Game.Play(BoardTests.Saved("{NewWorldData: [{Exp: 70}]}", "{}"), "wait 2", "click dropIncreaseButton", "wait 3", "click buyButton 1",
                "wait 1", "show", "click closeButton", "show");
            // The failed purchase's info popup stays until its close button.
            string[] shows = BoardTests.Shows(output);
            // shows[0] is taken after the purchase attempt, and shows[1] after the info popup's
            // close button.
            Assert.Contains("panel info_panel", shows[0]);
            Assert.DoesNotContain("panel info_panel", shows[1]);
            Assert.Contains("panel currency_shop_view", shows[1]);
            // Each show prints the events sent so far: the last show of each run.
            output = shows[1] + Game.Play(Saved("{\"Shop\":1}"), "wait 2", "click removeAdsButton", "click buyRemoveAdsButton", "show");
            // Only what the shop grants.
            Assert.Contains("gamedata currShop.items = store.currency_item.0,store.currency_item.1\n", output);
            // Index 1 of the catalogue is the crate that the later paid test buys through the buy
            // button with index 1.
            Assert.Contains("gamedata store.currency_item.1.id = mergegems_permanent_crate_tier2", output);
            // The price the store gives, not the one in the shop data.
            Assert.Contains("gamedata store.currency_item.1.priceText = $1.99", output);
            Assert.Contains("event store_funnel {\"type\":\"fail\",\"item\":\"mergegems_permanent_crate_tier2\",\"screen\":null}", output);
            Assert.Contains("gamedata ui.popup.info.title = Purchase Failed!", output);
            Assert.DoesNotContain("SUCCESS", output);
            // Only shows[1] is added to the output, not shows[0], so the first run's failure is
            // counted once; the second is the unpaid remove-ads purchase.
            Assert.Equal(2, output.Split('\n').Count(l => l.Contains("\"type\":\"fail\"")));
        }

        [Fact]
        public void TheDropIncreaseOfferShowsItsStorePriceAndAnUnpaidPurchaseGrantsNothing()
        {
            string data = BoardTests.Saved("{}", "{}");
            // Nothing makes this purchase pay, so pressing the purchase button ends in the failure
            // path.
            string output = Game.Play(data, "wait 2", "click dropIncreaseOfferButton", "wait 3", "show", "click purchaseButton", "wait 2", "show");
            Assert.Contains("panel drop_increase_shop_panel", output);
            Assert.Contains("gamedata ui.popup.shop.dropincrease.cost = $2.99", output);
            Assert.Contains("event dropboost_funnel {\"type\":\"fail\",\"item\":\"mergegems_permanent_crate_2x\"", output);
            Assert.Contains("gamedata ui.popup.info.title = ERROR", output);
            // The player data is stored as a JSON string under one key, so it takes two parses:
            // first the file, then that string.
            var player = JObject.Parse((string)JObject.Parse(File.ReadAllText(Path.Combine(data, "playerprefs.json")))["Data/defaultPlayerData"]);
            // The failed purchase must leave the booster flag false in the saved data.
            Assert.False((bool)player["PurchasedDropIncreaseBooster"]);
        }

        [Fact]
        public void TheStarterPackAndRemoveAdsPanelsLeaveNoLoadingPanelOnceTheStoreAnswers()
        {
            string output = Game.Play(Saved("{\"Welcome\":1,\"OpenSecondCrate\":1,\"Stepfff\":1,\"TapUICrate\":1,\"Shop\":1}"),
                "wait 2", "click removeAdsButton", "wait 1", "show");
            Assert.Contains("panel starter_pack_panel", output);
            Assert.Contains("panel remove_ads_popup", output);
            // One second after the click the store has answered, and its loading panel must be
            // gone.
            Assert.DoesNotContain("panel loading_panel", output);
        }

        [Fact]
        public void PausingSchedulesTheRemindersOnceAndResumingKeepsThem()
        {
            string data = Game.NewDataPath();
            // This first run only creates the save, so the player data key exists to edit below.
            Game.Play(data, "wait 2");
            // A player who has been asked for notifications (the asking is not in the code).
            string file = Path.Combine(data, "playerprefs.json");
            var prefs = JObject.Parse(File.ReadAllText(file));
            var player = JObject.Parse((string)prefs["Data/defaultPlayerData"]);
            player["IsAskForLocalNotification"] = true;
            // The edited player is written back with ToString, so the key keeps a string value as
            // the game stored it, not a nested object.
            prefs["Data/defaultPlayerData"] = player.ToString();
            File.WriteAllText(file, prefs.ToString());

            string output = Game.Play(data, "wait 2", "pause", "show", "resume", "wait 1", "pause", "show");
            string[] notifications = output.Split('\n').Where(l => l.StartsWith("notification ")).Select(l => l.Trim()).ToArray();
            // Each pause lists four reminders, eight in all; equal halves mean the resume kept the
            // first four and the second pause scheduled the same ones again.
            Assert.Equal(8, notifications.Length);
            Assert.Equal(notifications.Take(4), notifications.Skip(4));
            // Delays are in seconds: 86400 is one day, 604800 is seven days and 7200 is two hours.
            Assert.StartsWith("notification 1 in 86400 s:", notifications[0]);
            Assert.StartsWith("notification 2 in 604800 s:", notifications[1]);
            Assert.Contains("Your board is full", notifications[2]);
            Assert.StartsWith("notification 4 in 7200 s:", notifications[3]);
        }

        [Fact]
        public void TrackersSendTheirEventsAtTheirMoments()
        {
            // With 70 experience the store's button shows (level 5). The pause and resume come
            // between the clicks and the final show.
            string output = Game.Play(BoardTests.Saved("{NewWorldData: [{Exp: 70}]}", "{}"), "wait 2", "click dropIncreaseButton", "wait 3", "pause", "resume", "wait 2", "show");
            string[] events = output.Split('\n').Where(l => l.StartsWith("event ")).Select(l => l.Trim().Split(' ')[1]).ToArray();
            // Event names are taken in the order sent; the endgame and second start follow the
            // pause and the resume.
            Assert.Equal(new[] { "start", "store_funnel", "ui", "endgame", "start" }, events);
            Assert.Contains("event ui {\"type\":\"dropIncreaseButton\",\"step\":null}", output);
            // The play time up to the pause, counted each frame.
            Assert.Matches("\"type\":\"leave\",\"duration\":\"[45]\\.", output);
        }

        [Fact]
        public void ARewardedVideoShowsTheErrorPanelOnlyWhenItDoesNotLoadInFiveSeconds()
        {
            Game.Start();
            // Two seconds of play let the game finish starting before any click.
            Player.Run(2);
            Click("doubleGoldButton");
            Click("doubleProductionRewardedButton");
            // A load that answers shows no error panel, even after the full five seconds.
            Player.Run(5);
            Assert.False(Game.Find("error_panel").activeSelf);
            // Nor when the panel is closed while its video is still loading.
            GoogleMobileAds.Api.RewardBasedVideoAd.Instance.TestLeaveNextLoadUnanswered();
            Click("doubleProductionRewardedButton");
            Click("closeButton");
            Player.Run(5);
            Assert.False(Game.Find("error_panel").activeSelf);
            Click("doubleGoldButton");
            GoogleMobileAds.Api.RewardBasedVideoAd.Instance.TestLeaveNextLoadUnanswered();
            Click("doubleProductionRewardedButton");
            // Four seconds is still under the five-second limit; the next second crosses it and
            // raises the panel.
            Player.Run(4);
            Assert.False(Game.Find("error_panel").activeSelf);
            Player.Run(1);
            Assert.True(Game.Find("error_panel").activeSelf);
        }

        [Fact]
        public void TheSettingsRestoreGrantsWhatTheStoreListsAsOwned()
        {
            Game.Start(Saved("{\"Shop\":1}"));
            Player.Run(2);
            var dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            // The unpaid store lists nothing as owned: restore grants nothing.
            Click("settingsButton");
            // Nothing has been paid yet, so the store lists nothing as owned.
            Click("restorePurchases");
            Assert.False(dataProvider.IsRemoveAds());
            Click("closeButton");
            Click("removeAdsButton");
            // Makes the next purchase succeed, so the remove-ads buy below is granted.
            OpenIAB.TestPayNextPurchase();
            Click("buyRemoveAdsButton");
            Click("closeButton");
            // As on a new install: the store still lists the purchase, the save no longer has it.
            ((IWDataStore)ServiceLocator.Instance.GetService<IDataStore>()).Remove("RemoveAds");
            Click("settingsButton");
            Click("restorePurchases");
            Assert.True(dataProvider.IsRemoveAds());
            // The restored item ran its whole grant and the store went on.
            Assert.False(ServiceLocator.Instance.GetService<StoreProvider>().isFetchingProducts);
        }

        /// <summary>Presses the shown button as the program's `click` does: the top open panel's first.</summary>
        private static void Click(string name)
        {
            // Index 0 picks the first button with this name in the top open panel; the paid test
            // passes 1 for the second.
            CityMerge.Host.Panels.Click(name, 0);
        }

        [Fact]
        public void PaidPurchasesAreGrantedAndTheRefusedReceiptMarksACheater()
        {
            ServerSettings.StartIfAsked();
            Game.Start(Saved("{\"Shop\":1}"));
            Player.Run(2);
            var dataProvider = ServiceLocator.Instance.GetService<DataProvider>();

            Click("removeAdsButton");
            OpenIAB.TestPayNextPurchase();
            Click("buyRemoveAdsButton");
            // The grant is checked right after the click, so the paid purchase completes within
            // it.
            Assert.True(dataProvider.IsRemoveAds());
            // Once ads are removed, interstitials are refused.
            Assert.False(AdsController.instance.CanShowInterstitial());

            Click("closeButton");
            // Level 5 shows the store's button.
            dataProvider.GainExperience(70, WorldType.First);
            // Half a second lets the store's button appear before it is clicked.
            Player.Run(0.5f);
            Click("dropIncreaseButton");
            OpenIAB.TestPayNextPurchase();
            // Index 1 buys the second catalogue item, which grants the tier-two crate checked
            // next.
            CityMerge.Host.Panels.Click("buyButton", 1);
            Assert.Equal(BetterCrateType.TierTwo, dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType);
            Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.Key == "store_funnel" && (string)e.Value["type"] == "success");

            // This loop polls for up to 500 rounds of 20 ms, about ten seconds. Each round ticks
            // one 1/30 s frame so the game can handle the refused receipt, and it stops as soon as
            // the flag reads "True".
            for (int i = 0; i < 500 && TrackerPayload.IsRevenueCheater() != "True"; i++)
            {
                Thread.Sleep(20);
                Player.Tick(1f / 30f);
            }
            Assert.Equal("True", TrackerPayload.IsRevenueCheater());
        }

        [Fact]
        public void ReturningToGreenlandShowsAnInterstitialFromItsLevelEight()
        {
            // Sunsetland's first entry shows none; the way back does, with the town-switch bonus, at Greenland's level 8 (190 experience).
            string Back(int experience) => Game.Play(BoardTests.Saved("{NewWorldData: [{Exp: " + experience + "}]}", "{FirstChangedWorld: 1}"),
                "wait 2", "click changeSunsetWorldButton", "wait 1", "click changeMainWorldButton", "wait 1", "show");
            // 190 experience is Greenland's level 8, so the way back shows an interstitial with
            // the bonus.
            string show = Back(190);
            Assert.Contains("land First,", show);
            Assert.Contains("ads: interstitials shown 1,", show);
            Assert.Contains("gamedata ui.townswitch.states = greenlandBonus\n", show);
            // 140 experience is below level 8, so the same way back shows none.
            Assert.Contains("ads: interstitials shown 0,", Back(140));
        }
    }
}
