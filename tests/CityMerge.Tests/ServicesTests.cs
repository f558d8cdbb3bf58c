/*
 * Checks the framework services directly rather than through a played session: the user id, local
 * notifications, button analytics, the A/B config request and purchase verification. Each test
 * begins with Game.Start and then sets up only what it needs. BootUser boots ServiceLocator with
 * the store and a user provider registered on it, plus any extra providers. The two network tests
 * aim at the "/down" path of ServerSettings.ABTestUrl and pump frames through RunUntil until a
 * callback has fired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Area730.Notifications;
using BrataRen.CityMerge;
using BrataRen.CityMerge.Trackers;
using BrataRen.DungeonRaiders.Shopping;
using BrataRen.Framework.ConfigABTest;
using BrataRen.Framework.Notification;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.UserService;
using StandIn.Servers;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace CityMerge.Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// A new store reads the prefs that Game.Start set up for the data folder. That is how the
        /// second run in the user-id test finds the saved id.
        /// </summary>
        private static IDataStore NewStore() { return new MultiBackendDatabase(new PlayerPrefsDB(false)); }

        private static UserProvider BootUser(IDataStore db, params KeyValuePair<Type, IProvider>[] more)
        {
            var user = new UserProvider();
            user.RegisterProvider(db);
            var map = new Dictionary<Type, IProvider> { { typeof(IDataStore), db }, { typeof(IUserService), user } };
            // Dictionary.Add throws on a repeated key, so an extra entry for IDataStore or
            // IUserService fails here instead of replacing the default.
            foreach (var entry in more) map.Add(entry.Key, entry.Value);
            ServiceLocator.Boot(map);
            return user;
        }

        private static void RunUntil(Func<bool> done)
        {
            // The loop stops after 300 frames of 1/30 s, ten seconds of game time, or sooner once
            // done is true. It does not fail by itself; the caller's assertion catches a callback
            // that never came.
            for (int frame = 0; frame < 300 && !done(); frame++) Player.Tick(1f / 30f);
        }

        [Fact]
        public void UserIdIsMadeOnceStoredAndTheSameOnTheNextRun()
        {
            string data = Game.Start();
            IDataStore db = NewStore();
            string id = BootUser(db).GetUserID();
            Assert.Matches("^[0-9a-f]{32}$", id);

            Game.Start(data);
            db = NewStore();
            // The id is stored under "userService_UserId". A new user provider on the reopened
            // store returns that value instead of making a new one.
            Assert.Equal(id, db.GetString("userService_UserId", null));
            Assert.Equal(id, BootUser(db).GetUserID());
        }

        [Fact]
        public void NotificationIsScheduledWithTitleTextAndDelayAndCancelledById()
        {
            Game.Start();
            ContextInitializer.Initialize();
            ServiceLocator.Boot(new Dictionary<Type, IProvider> { { typeof(INotification), new NotificationProvider() } });
            var notifications = ServiceLocator.Instance.GetService<INotification>();
            notifications.Add(7, "Crates", "Your crates are ready", 60000);
            // Add only registers the notification. Notify is what schedules it with Android, under
            // the same id 7 and a delay of 60000.
            notifications.Notify(7);
            var scheduled = Assert.Single(AndroidNotifications.Scheduled, n => n.id == 7);
            Assert.Equal(("Crates", "Your crates are ready", 60000L), (scheduled.title, scheduled.body, scheduled.delay));

            notifications.Cancel(7);
            Assert.DoesNotContain(AndroidNotifications.Scheduled, n => n.id == 7);
        }

        [Fact]
        public void ButtonClickSendsAnAnalyticsEventWithItsValues()
        {
            Game.Start();
            var go = new GameObject("ShopButton");
            go.AddComponent<Button>();
            var tracker = go.AddComponent<ButtonTracker>();
            tracker.type = "shop";
            tracker.screen = "main";
            // One frame runs before the click, so the tracker is set up by then.
            Player.Tick(1f / 30f);
            go.GetComponent<Button>().onClick.Invoke();

            var sent = UnityEngine.Analytics.Analytics.Events.Last();
            Assert.Equal("ui", sent.Key);
            Assert.Equal("shop", sent.Value["type"]);
            Assert.Equal("main", sent.Value["step"]);
        }

        [Fact]
        public void ABConfigRunWithAFailingBackendTakesTheFailPath()
        {
            Game.Start();
            ServerSettings.StartIfAsked();
            IDataStore db = NewStore();
            UserProvider user = BootUser(db, new KeyValuePair<Type, IProvider>(typeof(AnalyticsService), new AnalyticsService(null)));
            var config = new ConfigABTestConfig
            {
                configEP = ServerSettings.ABTestUrl + "/config/", abtestEP = ServerSettings.ABTestUrl,
                appVersion = VersionManager.APP_VERSION, appId = "citymerge", platformId = "android", requestType = RequestType.CONFIG_ABTEST
            };
            // Setting abtestEP after the initializer points the A/B request at "/down", so it
            // fails and the fail callback sets failure.
            config.abtestEP = ServerSettings.ABTestUrl + "/down";
            bool succeeded = false;
            Exception failure = null;
            // The provider starts its request from the constructor, so it is never stored. The
            // callbacks are the only way to see the outcome.
            new ConfigABTestProvider(config, user, db, () => succeeded = true, e => failure = e);
            RunUntil(() => failure != null);
            Assert.NotNull(failure);
            Assert.False(succeeded);
        }

        [Fact]
        public void AVerificationRequestTheServerDoesNotAnswerIsNoRefusal()
        {
            Game.Start();
            ServerSettings.StartIfAsked();
            BootUser(NewStore());
            var item = new StoreItemData
            {
                id = "mergegems_removeads",
                purchaseData = new OnePF.Purchase { Sku = "mergegems_removeads", OrderId = "GPA.0001", OriginalJson = "{}", Signature = "unsigned" }
            };
            // A request the server does not answer is no refusal (the refusal: PaidPurchasesAreGrantedAndTheRefusedReceiptMarksACheater).
            string url = ServerSettings.VerificationUrl;
            ServerSettings.VerificationUrl = ServerSettings.ABTestUrl + "/down";
            bool? verified = null;
            new PurchaseVerifier().VerifyPurchase(item, "GPA.0001", ok => verified = ok);
            RunUntil(() => verified != null);
            // The shared URL is put back before the assertion, so a failing assertion still leaves
            // it unchanged for later tests.
            ServerSettings.VerificationUrl = url;
            Assert.True(verified);
        }

    }
}
