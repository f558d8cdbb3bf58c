// The banner, the drop-increase offer and the starter-pack offers; paid purchases run in-process, where
// the test itself makes the billing stand-in pay.
using System.IO;
using System.Linq;
using BrataRen.CityMerge.Data;
using BrataRen.Framework.Services;
using OnePF;
using StandIn.Servers;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace CityMerge.Tests
{
    public class PacksTests
    {
        /// <summary>
        /// Marks five tutorial steps as done, TapUICrate and Shop among them. The banner test
        /// leaves out those two so it can play the TapUICrate step itself.
        /// </summary>
        private const string TutorialDone = "{\"Welcome\":1,\"OpenSecondCrate\":1,\"Stepfff\":1,\"TapUICrate\":1,\"Shop\":1}";

        /// <summary>
        /// Writes the prefs JSON as playerprefs.json in a new data folder and returns that folder's
        /// path. Game.Play and Start both take this path as the save.
        /// </summary>
        private static string Saved(string prefs)
        {
            string data = Game.NewDataPath();
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "playerprefs.json"), prefs);
            return data;
        }

        /// <summary>Starts the game in this process on the save and gives its player data.</summary>
        private static PlayerData Start(string data)
        {
            // The servers start before the game does, so the purchase flow has something to reach.
            ServerSettings.StartIfAsked();
            Game.Start(data);
            // Two seconds is past the loader's switch to the game scene (see StartTests), so the
            // player data asked for next belongs to the running game.
            Player.Run(2);
            return ServiceLocator.Instance.GetService<DataProvider>().GetSingleData<PlayerData>("Data/defaultPlayerData");
        }

        private static void Click(string name)
        {
            // First throws if no active object of that name has a Button, so a button that is
            // hidden or missing fails the test at this line.
            Player.Objects.First(go => go.name == name && go.activeInHierarchy && go.GetComponent<Button>() != null)
                .GetComponent<Button>().onClick.Invoke();
            // Half a second lets the click's panel or purchase play out before the next step.
            Player.Run(0.5f);
        }

        [Fact]
        public void BannerShowsAfterTheUICrateTutorialStepAndNotOnceAdsAreRemoved()
        {
            // This save stops before TapUICrate. The first show has the banner hidden; after the
            // tap plays that step, the second show has it shown, and neither counts an
            // interstitial.
            string output = Game.Play(Saved("{\"Welcome\":1,\"OpenSecondCrate\":1,\"Stepfff\":1}"), "wait 2", "show", "tap 9.5 0", "wait 1", "show");
            Assert.Equal(new[] { "ads: interstitials shown 0, banner hidden", "ads: interstitials shown 0, banner shown" },
                output.Split('\n').Where(l => l.StartsWith("ads:")));

            // RemoveAds=1 is the only change here. The tap still sends the TapUICrate event, yet
            // the banner stays hidden.
            output = Game.Play(Saved("{\"Welcome\":1,\"OpenSecondCrate\":1,\"Stepfff\":1,\"RemoveAds\":1}"), "wait 2", "tap 9.5 0", "wait 1", "show");
            Assert.Contains("event eventName {\"type\":\"TapUICrate\"", output);
            Assert.Contains("ads: interstitials shown 0, banner hidden", output);
        }

        [Fact]
        public void ThePaidDropIncreaseOfferGrantsTheDoubleDropAndRemovesAds()
        {
            PlayerData player = Start(Saved(TutorialDone));
            Click("dropIncreaseOfferButton");
            // The payment is set up before the purchase click, so that purchase is the one that
            // pays.
            OpenIAB.TestPayNextPurchase();
            Click("purchaseButton");
            Assert.True(player.PurchasedDropIncreaseBooster);
            Assert.True(ServiceLocator.Instance.GetService<DataProvider>().IsRemoveAds());
            Assert.True(Game.Find("dropIncreaseIndicator").activeSelf);
        }

        [Fact]
        public void StarterPackIsRefusedUnpaidAndPaidGrantsItsContents()
        {
            // No payment is set up in this run, so the buy click fails. The player then gets the
            // failure popup, keeps the offer's button active and still has 0 coins.
            string output = Game.Play(Saved(TutorialDone), "wait 2", "click buyButton", "show");
            Assert.Contains("event offers {\"type\":\"purchase_failed\"", output);
            Assert.Contains("gamedata ui.popup.info.title = Purchase Failed!", output);
            Assert.Contains("gamedata ui.starterpack.button.active = True", output);
            Assert.Contains("First: level 1, coins 0", output);

            // The paid half runs in this process on a fresh copy of the same save, so the player
            // object can be checked directly.
            PlayerData data = Start(Saved(TutorialDone));
            var dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            OpenIAB.TestPayNextPurchase();
            Click("buyButton");
            Assert.True(data.PurchasedStarterpack);
            Assert.Equal(BetterCrateType.TierThree, data.BetterCrateType);
            Assert.True(dataProvider.IsRemoveAds());
        }
    }
}
