using System;
using System.Collections.Generic;
using BrataRen.CityMerge;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using Entitas;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace CityMerge.Tests
{
    public class DataTests
    {
        /// <summary>The data services as CityMergeServices boots and wires them.</summary>
        public static DataProvider Boot(string data = null)
        {
            Game.Start(data);
            IDataStore db = new MultiBackendDatabase(new PlayerPrefsDB(false));
            var dataProvider = new DataProvider();
            var stackable = new StackableService();
            ServiceLocator.Boot(new Dictionary<Type, IProvider>
            {
                { typeof(IDataStore), db }, { typeof(DataProvider), dataProvider }, { typeof(StackableService), stackable }
            });
            // Both services register the one database instance, so they save to and read from the
            // same store.
            dataProvider.RegisterProvider(db);
            stackable.RegisterProvider(db);
            Pools.sharedInstance.SetAllPools();
            return dataProvider;
        }

        [Fact]
        public void ProgressCurrencyAndDiscoveriesAreSavedAndReadBack()
        {
            DataProvider dataProvider = Boot();
            var levelChanges = new List<(int, int, WorldType)>();
            dataProvider.PlayerLevelChangeHandler += (oldLevel, level, world) => levelChanges.Add((oldLevel, level, world));

            // Nine experience leaves the first land at level 1. Twenty more, 29 in all, take it
            // straight to level 3, and the handler fires once with old level 1 and new level 3,
            // not once per level.
            dataProvider.GainExperience(9, WorldType.First);
            Assert.Equal(1, dataProvider.GetRealPlayerLevel(WorldType.First));
            dataProvider.GainExperience(20, WorldType.First);
            Assert.Equal(new[] { (1, 3, WorldType.First) }, levelChanges);
            Assert.Equal(1, dataProvider.GetRealPlayerLevel(WorldType.Second));

            // Soft currency is kept per land, so the 150 goes to the second land only.
            dataProvider.AddSoftCurrency(150, WorldType.Second);
            Assert.Equal(0, dataProvider.GetPlayerSoftCurrency(WorldType.First));
            Assert.True(dataProvider.AddUnlockedBuilding("residential_2", WorldType.First));
            // Adding an id that is already unlocked returns false.
            Assert.False(dataProvider.AddUnlockedBuilding("residential_2", WorldType.First));
            Assert.True(dataProvider.HasMetPurchaseConditionForBuildingId("residential_0"));
            // Hard currency belongs to no land. From 5, spending 6 fails and spends nothing;
            // spending 4 leaves the 1 that is read back after the reboot.
            dataProvider.SetPlayerHardCurrency(5);
            Assert.False(dataProvider.SpendHardCurrency(6));
            Assert.True(dataProvider.SpendHardCurrency(4));
            dataProvider.PersistPlayerData();

            // The second boot reads the folder the first one wrote.
            DataProvider next = Boot(Application.persistentDataPath);
            Assert.Equal(150, next.GetPlayerSoftCurrency(WorldType.Second));
            Assert.Equal(3, next.GetRealPlayerLevel(WorldType.First));
            Assert.Equal(1, next.GetPlayerHardCurrency());
            Assert.True(next.IsBuildingUnlocked("residential_2"));
            Assert.False(next.IsBuildingUnlocked("residential_3"));
        }

        [Fact]
        public void DoubleGoldTimeIsCappedCountsDownAndIsKept()
        {
            Boot();
            var stackable = ServiceLocator.Instance.GetService<StackableService>();
            stackable.AddStackableTime(28000, WorldType.First);
            stackable.AddStackableTime(1200, WorldType.First);
            // 28000 + 1200 = 29200, which is capped at 28800 s, eight hours.
            Assert.Equal(28800, stackable.RemainingTime[0]);

            Player.Run(3.5f);
            // 3.5 s of play leave 28796.5, inside the range. Only the first land, which has time
            // left, produces double gold.
            Assert.InRange(stackable.RemainingTime[0], 28796f, 28798f);
            Assert.True(stackable.EnableGoldProduction[0]);
            Assert.False(stackable.EnableGoldProduction[2]);
            // Time added after an idle spell counts from when it is added.
            stackable.AddStackableTime(600, WorldType.Third);
            Player.Run(1.5f);
            // The third land's time counts from when it was added: 600 − 1.5 = 598.5.
            Assert.InRange(stackable.RemainingTime[2], 598f, 600f);
            // Stopped, neither land's time counts down.
            stackable.KillCoroutine();
            float first = stackable.RemainingTime[0], third = stackable.RemainingTime[2];
            Player.Run(2);
            Assert.Equal(new[] { first, third }, new[] { stackable.RemainingTime[0], stackable.RemainingTime[2] });
            // The saved first-land time is what the next boot reads back.
            stackable.SaveRemainingTime();
            Player.Quit();

            Boot(Application.persistentDataPath);
            Assert.Equal(first, ServiceLocator.Instance.GetService<StackableService>().RemainingTime[0]);
        }

    }
}
