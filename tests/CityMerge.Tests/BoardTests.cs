// The board jobs, played through the program on a save whose tutorial is done. A first land's cell x,y
// is at world position 5.5 + 2x, -4 + 2y; the second land's starts at 33.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BrataRen.CityMerge;
using BrataRen.CityMerge.Data;
using BrataRen.Framework.Notification;
using BrataRen.Framework.Pooling;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.Store;
using BrataRen.Framework.Services.UserService;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CityMerge.Tests
{
    /// <summary>
    /// Each test builds a save folder with Saved, runs the game on it through Game.Play with a list
    /// of commands, and checks the text the run printed. Shows cuts that text into one piece per
    /// show command, and Board cuts out the cell lines of one land.
    /// </summary>
    public class BoardTests
    {
        /// <summary>
        /// Counter behind the EntityId of every entry that Building and Crate make. It is static
        /// and never reset, so ids stay distinct across all the tests of one run, not only within
        /// one save.
        /// </summary>
        private static int entityId;

        /// <summary>
        /// A building entry for the board of land world (0 first, 1 second, 2 third); Saved appends
        /// it to that land by its WorldType. The anonymous GridPosition object serialises with
        /// properties named x and y, and IsCrate false marks the entry as a building.
        /// </summary>
        internal static JObject Building(int world, int x, int y, string id, int level)
        {
            return JObject.FromObject(new { Type = 0, Level = level, GridPosition = new { x, y }, IsCrate = false, BuildingId = id, WorldType = world, EntityId = ++entityId });
        }

        /// <summary>
        /// A crate entry whose WorldType is fixed at 0, so crates made here always go on the first
        /// land; its CrateId is always crate_residential.
        /// </summary>
        private static JObject Crate(int x, int y, int level)
        {
            return JObject.FromObject(new { Type = 0, Level = level, GridPosition = new { x, y }, IsCrate = true, CrateId = "crate_residential", WorldType = 0, EntityId = ++entityId });
        }

        /// <summary>
        /// A save folder where the tutorial is done: the bundled default player data with the changes
        /// merged in and the entries on their lands' boards, and the other saved values.
        /// </summary>
        internal static string Saved(string player, string prefs, params JObject[] entries)
        {
            string data = Game.NewDataPath();
            Directory.CreateDirectory(data);
            // Starts from the default player data copied next to the test binaries, so every save
            // begins from the same bundled state before the test's changes.
            JObject playerData = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Data/defaultPlayerData.json")));
            // The starter-pack offer is cooling down, so no offer panel opens over the board.
            playerData["StarterPackData"] = new JObject { ["State"] = 1, ["EndTime"] = new DateTime(2100, 1, 1).Ticks };
            // Arrays merge item by item at the same index. A change such as {NewWorldData: [{Exp:
            // 23}]} therefore alters only the first land's Exp and keeps the rest of that land's
            // data, and the other lands, as they are.
            playerData.Merge(JObject.Parse(player), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Merge });
            // Entries are added after the merge, each to the Buildings array of the land that its
            // WorldType indexes, so they follow any buildings the default data already holds.
            foreach (JObject entry in entries) ((JArray)playerData["NewWorldData"][(int)entry["WorldType"]]["Buildings"]).Add(entry);
            JObject saved = JObject.Parse(prefs);
            // These keys are set to 1 after the caller's prefs are parsed, so they overwrite any
            // value the caller gave them.
            foreach (string step in new[] { "Welcome", "OpenSecondCrate", "Stepfff", "TapUICrate", "Shop" }) saved[step] = 1;
            // The whole player data is stored as one JSON string under this key, inside the same
            // playerprefs.json that holds the other saved values.
            saved["Data/defaultPlayerData"] = playerData.ToString();
            File.WriteAllText(Path.Combine(data, "playerprefs.json"), saved.ToString());
            return data;
        }

        /// <summary>
        /// World position of first-land cell x,y, as the tap and drag commands take it: At(2, 2)
        /// gives 9.5 0 and At(0, 0) gives 5.5 -4. Invariant formatting keeps the decimal point a
        /// dot whatever the machine's culture.
        /// </summary>
        internal static string At(int x, int y)
        {
            return FormattableString.Invariant($"{5.5 + 2 * x} {-4 + 2 * y}");
        }

        /// <summary>What each `show` printed.</summary>
        internal static string[] Shows(string output)
        {
            // Text before the first scene 1 line is dropped, so element 0 is the first show. With
            // no show command the array is empty.
            return output.Split("scene 1\n").Skip(1).ToArray();
        }

        /// <summary>The lines of a land's board in one `show`.</summary>
        internal static string[] Board(string show, string land)
        {
            // Skips to the first line that starts with the land's name and a colon, then keeps the
            // cell lines that directly follow it. A missing land or an empty board gives an empty
            // array. Only the first such section in the text is read, so Board also works on a
            // whole output.
            return show.Split('\n').SkipWhile(l => !l.StartsWith(land + ":")).Skip(1).TakeWhile(l => l.StartsWith("  cell")).ToArray();
        }

        [Fact]
        public void CratesDropOnEmptyOpenCellsOnTheirTimerUpToTheMaximum()
        {
            // Three shows, at about 2, 17 and 77 seconds of play: no crate, then one, then five on
            // the first land.
            string[] shows = Shows(Game.Play(Saved("{}", "{}"), "wait 2", "show", "wait 15", "show", "wait 60", "show"));
            Assert.Empty(Board(shows[0], "First"));
            Assert.Single(Board(shows[1], "First"));
            string[] full = Board(shows[2], "First");
            Assert.Equal(5, full.Length);
            // Every crate lands in cells 1 to 3 on both axes, the open cells of a new land. Each
            // is either a plain crate or a mystery box, of level 0 or 1.
            Assert.All(full, l => Assert.Matches("cell [1-3],[1-3]: (crate crate_residential|mystery box mystery_box) of Residential level [01]", l));
            Assert.Contains("gamedata maxCrates = True", shows[2]);
        }

        /// <summary>
        /// Both mystery-booster purchases are flagged, and the index-wise merge raises Exp to 100
        /// on the first two lands only.
        /// </summary>
        private const string MysteryBought = "{PurchasedMoreMysteryBooster: true, PurchasedMoreMysteryBooster75: true, NewWorldData: [{Exp: 100}, {Exp: 100}]}";

        [Fact]
        public void TheBoughtMysteryBoosterDropsMysteryBoxesAtItsChance()
        {
            // seed 1 fixes the random draws. At 75% the expected count of the fifteen is 11.25,
            // and the range 8 to 15 leaves room on either side.
            string show = Game.Play(Saved(MysteryBought, "{}"), "seed 1", "wait 80", "show");
            // Fifteen crates over the three lands, each a mystery box at 75%.
            Assert.InRange(show.Split('\n').Count(l => l.Contains(": mystery box mystery_box_75")), 8, 15);
        }

        [Fact]
        public void ASeedRepeatsTheCratesAndMysteryBoxesThatDrop()
        {
            // Runs the same seeded game twice from fresh saves and joins the cell lines of all
            // three lands. Equal arrays mean each land got the same crates and mystery boxes in
            // the same cells.
            Func<string[]> boards = () =>
            {
                string show = Game.Play(Saved(MysteryBought, "{}"), "seed 1", "wait 80", "show");
                return new[] { "First", "Second", "Third" }.SelectMany(land => Board(show, land)).ToArray();
            };
            Assert.Equal(boards(), boards());
        }

        [Fact]
        public void TappingACrateOpensItsBuildingWithExperienceAndADiscoveryWhosePopupStaysUntilItsCloseButton()
        {
            // A level 1 crate at 2,2 is tapped after two seconds, before any timed crate has
            // dropped, so the single cell line is the opened building.
            string[] shows = Shows(Game.Play(Saved("{}", "{}", Crate(2, 2, 1)), "wait 2", "tap " + At(2, 2), "show", "click closeButton", "show"));
            string show = shows[0];
            Assert.Equal(new[] { "  cell 2,2: building residential_1 Residential level 1" }, Board(show, "First"));
            Assert.Contains("gamedata player.curr_level = 1\n", show);
            // 4 of the 10 experience needed for the next level gives the 0.4 shown as
            // curr_experience.
            Assert.Contains("gamedata player.curr_experience = 0.4\n", show);
            Assert.Contains("gamedata player.curr_exp.text = 4/10\n", show);
            Assert.Contains("gamedata ui.popup.unlock.title = Hut\n", show);
            Assert.Contains("panel new_building_panel", show);
            Assert.DoesNotContain("panel new_building_panel", shows[1]);
        }

        [Fact]
        public void DraggingMovesABuildingGoesBackFromATakenOrLockedCellAndMergesOnAnEqualOne()
        {
            // The drags in order: 1,1 to the empty 1,2 moves the building. Then 1,2 onto the level
            // 1 building at 3,3, and 1,2 onto the locked 0,0, both send it back to 1,2. Last, 1,2
            // onto the equal residential_0 at 2,2 merges the two.
            string[] shows = Shows(Game.Play(Saved("{}", "{}", Building(0, 1, 1, "residential_0", 0), Building(0, 2, 2, "residential_0", 0), Building(0, 3, 3, "residential_1", 1)),
                "wait 2", "drag " + At(1, 1) + " " + At(1, 2), "show", "drag " + At(1, 2) + " " + At(3, 3), "drag " + At(1, 2) + " " + At(0, 0), "show",
                "drag " + At(1, 2) + " " + At(2, 2), "show"));
            string[] moved = { "  cell 1,2: building residential_0 Residential level 0", "  cell 2,2: building residential_0 Residential level 0", "  cell 3,3: building residential_1 Residential level 1" };
            Assert.Equal(moved, Board(shows[0], "First"));
            // Both failed drags left the board exactly as it was after the first move.
            Assert.Equal(moved, Board(shows[1], "First"));
            Assert.Equal(new[] { "  cell 2,2: building residential_1 Residential level 1", "  cell 3,3: building residential_1 Residential level 1" }, Board(shows[2], "First"));
            // The merge grants the same 4 of 10 experience as opening a crate, and the new
            // residential_1 is announced as the Hut discovery.
            Assert.Contains("gamedata player.curr_exp.text = 4/10\n", shows[2]);
            Assert.Contains("event merge {\"item_fid\":\"Residential\",\"item\":\"residential_1\",\"item_level\":\"1\"}", shows[2]);
            Assert.Contains("gamedata ui.popup.unlock.title = Hut\n", shows[2]);
            Assert.Contains("    new_building_panel\n", shows[2]);
        }

        [Fact]
        public void AConfiguredMergeDropsASpecialCrate()
        {
            // Each call plays a fresh save with two residential_5 buildings and merges them after
            // setting the option. The merge happens at two seconds, before the first timed crate,
            // so any crate line on the board is the one the merge dropped.
            Func<string, string[]> merge = option => Board(Game.Play(Saved("{}", "{}", Building(0, 1, 1, "residential_5", 5), Building(0, 2, 2, "residential_5", 5)),
                "wait 2", option, "drag " + At(1, 1) + " " + At(2, 2), "show"), "First");
            string[] board = merge("option ToggleSpecialBuildings true");
            Assert.Contains("  cell 2,2: building residential_6 Residential level 6", board);
            // Exactly one line holds a crate. Its cell is not fixed; only its kind and level 1
            // are.
            Assert.Matches("cell \\d,\\d: crate crate_residential of Residential level 1", Assert.Single(board, l => l.Contains("crate")));
            Assert.DoesNotContain(merge("option ToggleSpecialBuildings false"), l => l.Contains("crate"));
        }

        [Fact]
        public void BuildingsEarnTheirLandsCurrencyDoubledWhileTheBoostRuns()
        {
            // remainingTime 600 in the prefs starts the double gold boost with ten minutes left.
            // Each of the first two lands has one level 1 residential.
            string[] shows = Shows(Game.Play(Saved("{}", "{remainingTime: 600.0}", Building(0, 2, 2, "residential_1", 1), Building(1, 2, 2, "sunset_residential_1", 1)),
                "wait 2", "show", "wait 11", "show"));
            Assert.Contains("First: level 1, coins 6\n", shows[0]);
            Assert.Contains("Second: level 1, coins 6\n", shows[0]);
            // Both lands go from 6 to 18 coins in the eleven seconds between the shows. The third
            // land has no building and stays at 0.
            Assert.Contains("First: level 1, coins 18\n", shows[1]);
            Assert.Contains("Second: level 1, coins 18\n", shows[1]);
            Assert.Contains("gamedata player.curr_soft_currency.Third = 0\n", shows[0]);
            Assert.Contains("gamedata player.curr_soft_currency.Second = 18\n", shows[1]);
            // About 13 seconds into the 600, some 587 seconds remain, shown as 00:09:47. Only the
            // prefix up to the tens digit of the seconds is checked, so 40 to 49 seconds all pass.
            Assert.Contains("gamedata ui.popup.doublegoldproduction.time.text = 00:09:4", shows[1]);
        }

        [Fact]
        public void ExperienceRaisesTheLevelAndTheNewLevelUnlocksCells()
        {
            // Exp 23 puts the first land at level 2, where cell 0,0 is still locked, so the first
            // drag sends the building back to 1,1. Opening the crate adds experience that takes
            // the land to level 3, after which the same drag lands on 0,0.
            string show = Game.Play(Saved("{NewWorldData: [{Exp: 23}]}", "{}", Crate(2, 2, 1), Building(0, 1, 1, "residential_0", 0)),
                "wait 2", "drag " + At(1, 1) + " " + At(0, 0), "show", "tap " + At(2, 2), "click closeButton", "drag " + At(1, 1) + " " + At(0, 0), "wait 1", "show");
            string[] shows = Shows(show);
            Assert.Contains("First: level 2,", shows[0]);
            Assert.Contains("  cell 1,1: building residential_0 Residential level 0", Board(shows[0], "First"));
            Assert.Contains("First: level 3,", shows[1]);
            Assert.Contains("gamedata player.curr_level = 3\n", shows[1]);
            Assert.Contains("camera 9.5 0 size 8\n", shows[1]);
            Assert.Contains("  cell 0,0: building residential_0 Residential level 0", Board(shows[1], "First"));
        }

        [Fact]
        public void SideButtonsSwitchTheLandWithItsTransitionCameraAndMusicAndEachLandKeepsItsBoard()
        {
            // Exp 70 on the first two lands. The first land holds a residential_1 at 2,2 and the
            // second a sunset_residential_0 at 1,1, and every show must still list both unchanged.
            string[] shows = Shows(Game.Play(Saved("{NewWorldData: [{Exp: 70}, {Exp: 70}]}", "{}", Building(0, 2, 2, "residential_1", 1), Building(1, 1, 1, "sunset_residential_0", 0)),
                "wait 2", "show", "click changeSunsetWorldButton", "show", "wait 1", "show", "click changeWinterWorldButton", "wait 1", "show",
                "click changeMainWorldButton", "wait 1", "show"));
            Assert.Contains("land First, gems 0\n", shows[0]);
            Assert.Contains("camera 9.5 0 size 8\nmusic backgroundMusic\n", shows[0]);
            Assert.Contains("land Second, gems 0\n", shows[1]);
            // Right after the click the transition panel is open and the land is already Second. A
            // second later the panel is gone and the camera has moved to x 37, with the same size
            // 8.
            Assert.Contains("panel transitions_panel", shows[1]);
            Assert.Contains("gamedata ui.area.transitions = sunsetland", shows[1]);
            Assert.Contains("music MusicSunsetLand", shows[1]);
            Assert.Contains("camera 37 0 size 8\n", shows[2]);
            Assert.DoesNotContain("panel transitions_panel", shows[2]);
            Assert.Contains("land Third, gems 0\n", shows[3]);
            // The third land's camera is centred at x 64.5 with the smaller size 6.
            Assert.Contains("camera 64.5 0 size 6\nmusic MusicWinterland\n", shows[3]);
            Assert.Contains("land First, gems 0\n", shows[4]);
            Assert.Contains("camera 9.5 0 size 8\n", shows[4]);
            Assert.All(shows, show => Assert.Equal(new[] { "  cell 2,2: building residential_1 Residential level 1" }, Board(show, "First")));
            Assert.All(shows, show => Assert.Equal(new[] { "  cell 1,1: building sunset_residential_0 Residential level 0" }, Board(show, "Second")));
        }

        [Fact]
        public void ResumingAfterMoreThanTwoMinutesPaysTheOfflineEarningsARewardedVideoPaysThemAgainAndTheCratesDrop()
        {
            // The save gives the second land Exp 30 and puts a residential_1 at 2,2 on the first.
            string data = Saved("{NewWorldData: [{}, {Exp: 30}]}", "{}", Building(0, 2, 2, "residential_1", 1));
            // Pausing and resuming at once pays no offline earnings. At two seconds no crate has
            // dropped, so the first land holds only its building.
            string soon = Game.Play(data, "wait 2", "pause", "resume", "show", "pause");
            Assert.DoesNotContain("ui.popup.accumulated", soon);
            Assert.Single(Board(soon, "First"));

            // The app stayed in the background for ten minutes.
            string prefsFile = Path.Combine(data, "playerprefs.json");
            JObject prefs = JObject.Parse(File.ReadAllText(prefsFile));
            // quit_time is read as the string form of DateTime.ToBinary, which for a local time
            // encodes the time and its kind in one long. This differs from the plain Ticks that
            // the freeze fields use further down.
            prefs["quit_time"] = DateTime.Now.AddMinutes(-10).ToBinary().ToString();
            File.WriteAllText(prefsFile, prefs.ToString());
            string output = Game.Play(data, "wait 2", "resume", "show", "click doubleOfflineGainRewardedButton", "wait 1", "show", "click closeButton", "show");
            string[] shows = Shows(output);
            // All the first land's coin counts, in the order the shows printed them, so coins[0]
            // is before the video and coins[1] after it.
            int[] coins = Regex.Matches(output, "First: level \\d+, coins (\\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
            Assert.Contains("gamedata ui.popup.accumulated.description = You earned : 36\n", shows[0]);
            Assert.Contains("panel accumulated_currency_panel", shows[0]);
            // Five cells without a building: the crates timed while the app was away drop at once
            // on resume.
            Assert.Equal(5, Board(shows[0], "First").Count(l => !l.Contains("building")));
            // A rewarded video pays it again, below level 3 with no offer to double it again.
            Assert.Contains("\"offline_coin_greenland\":\"36\"", shows[1]);
            // The video pays the 36 again; up to 2 more coins allow for what the building earns
            // during the wait 1.
            Assert.InRange(coins[1] - coins[0], 36, 38);
            Assert.Contains("panel doubled_panel", shows[1]);
            Assert.DoesNotContain("panel accumulated_currency_panel", shows[1]);
            Assert.DoesNotContain("panel doubled_panel", shows[2]);
            // Sunsetland's crates drop a second later.
            Assert.Equal(5, Board(shows[1], "Second").Length);
        }

        [Fact]
        public void QuittingAndStartingAgainShowsTheSameBoardCurrenciesAndLevels()
        {
            // Exp 8 with a level 0 crate at 2,2: opening the crate lifts the first land to level
            // 2. The residential_1 is then moved from 1,1 to 1,2 before the run ends.
            string data = Saved("{NewWorldData: [{Exp: 8}]}", "{}", Crate(2, 2, 0), Building(0, 1, 1, "residential_1", 1));
            string before = Game.Play(data, "wait 2", "tap " + At(2, 2), "drag " + At(1, 1) + " " + At(1, 2), "show");
            string after = Game.Play(data, "wait 1.1", "show");
            Assert.Contains("First: level 2, coins 3\n  cell 1,2: building residential_1 Residential level 1\n  cell 2,2: building residential_0", before);
            // Cuts each output from its first land line up to its first gamedata line, which takes
            // in the land, currencies and boards, so the comparison ignores the rest of the
            // printout.
            Func<string, string> game = show => show.Substring(show.IndexOf("\nland "), show.IndexOf("\ngamedata ") - show.IndexOf("\nland "));
            Assert.Equal(game(before), game(after));
            Assert.Contains("gamedata player.curr_level = 2\n", after);
        }

        [Fact]
        public void ABConfigRunOfTheGameStoresTheConfigAndTheTestAndVariantKeys()
        {
            // A run on a fresh save stores the A/B configuration: the test key, the chosen variant
            // and that variant's values.
            string data = Saved("{}", "{}");
            Game.Play(data, "wait 3");
            JObject prefs = JObject.Parse(File.ReadAllText(Path.Combine(data, "playerprefs.json")));
            Assert.Equal("crate_drop_test", (string)prefs["test_key"]);
            Assert.Equal("fast_drop", (string)prefs["variant_key"]);
            Assert.Equal("6", (string)prefs["crate_drop_seconds"]);
            Assert.Equal("True", (string)prefs["starter_pack_enabled"]);
            // A later run checks the test's status and keeps the variant's value over the config's.
            Game.Play(data, "wait 3");
            Assert.Equal("6", (string)JObject.Parse(File.ReadAllText(Path.Combine(data, "playerprefs.json")))["crate_drop_seconds"]);
        }

        [Fact]
        public void ServicesInitializeBootsEveryServiceOnceAndASecondCallKeepsThem()
        {
            Game.Start();
            // The private static isInitialized flag is cleared by reflection, so the next
            // Initialize boots every service again even though Game.Start already ran in this
            // process.
            typeof(CityMergeServices).GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            CityMergeServices.Initialize();
            Type[] named = { typeof(IDataStore), typeof(IUserService), typeof(DataProvider), typeof(StoreProvider), typeof(PoolProvider),
                typeof(INotification), typeof(StackableService), typeof(AnalyticsService), typeof(IAdvertising), typeof(IAdProvider) };
            MethodInfo get = typeof(ServiceLocator).GetMethod("GetService");
            // GetService is generic, so it is closed over each type at run time and called on the
            // locator's single Instance.
            Func<Type, object> service = type => get.MakeGenericMethod(type).Invoke(ServiceLocator.Instance, null);
            List<object> booted = named.Select(service).ToList();
            Assert.DoesNotContain(null, booted);

            CityMergeServices.Initialize();
            // A second Initialize, made with the flag the first one set, must hand back each of
            // the ten services as the same instance.
            Assert.Equal(booted, named.Select(service));
        }

        [Fact]
        public void TwoOfTheLandsHighestBuildingsDoNotMerge()
        {
            // Greenland's line ends at the Metropolis, residential_39: the dragged one goes back.
            string show = Game.Play(Saved("{}", "{}", Building(0, 1, 1, "residential_39", 39), Building(0, 2, 2, "residential_39", 39)),
                "wait 2", "drag " + At(1, 1) + " " + At(2, 2), "show");
            // Both Metropolises stay where they were, and no merge event is printed.
            Assert.Equal(new[] { "  cell 1,1: building residential_39 Residential level 39", "  cell 2,2: building residential_39 Residential level 39" }, Board(show, "First"));
            Assert.DoesNotContain("event merge ", show);
        }

        [Fact]
        public void TheBuildingShopSpendsNothingWhenTheBoardIsFull()
        {
            // The land's nine open cells hold a Tent each (1 coin per 5 s); the Tent costs 10.
            JObject[] full = Enumerable.Range(0, 9).Select(i => Building(0, 1 + i % 3, 1 + i / 3, "residential_0", 0)).ToArray();
            // 15 coins are enough for the 10 coin Tent, so only the lack of a free cell can stop
            // the buy.
            string show = Game.Play(Saved("{NewWorldData: [{Currency: 15}], unlockedBuildingIds: ['residential_0', 'residential_1', 'residential_2']}", "{}", full),
                "wait 2", "click shopButton", "click buyButton", "show");
            // 24 is the starting 15 plus 9, with no 10 taken. A buy would have left 14 coins and a
            // tenth building.
            Assert.Contains("First: level 1, coins 24\n", show);
            Assert.Equal(9, Board(show, "First").Length);
        }

        [Fact]
        public void OfflineEarningsStopAtTheConfiguredMaximumTime()
        {
            // Ten hours away pay as two (maxOfflineTime, 7200 s): twelve times the ten minutes' 36.
            string show = Game.Play(Saved("{}", "{quit_time: '" + DateTime.Now.AddHours(-10).ToBinary() + "'}", Building(0, 2, 2, "residential_1", 1)), "wait 2", "show");
            Assert.Contains("gamedata ui.popup.accumulated.description = You earned : 432\n", show);
            // A frozen house is paid for the same two hours, though its freeze ended later.
            JObject frozen = Building(2, 2, 2, "winter_residential_1", 1);
            // The freeze fields hold DateTime ticks: cooldown 12 hours ago, and the freeze from
            // 11.5 to 5 hours ago, across the ten hours away.
            frozen["FreezeCooldown"] = DateTime.Now.AddHours(-12).Ticks;
            frozen["FreezeBegin"] = DateTime.Now.AddHours(-11.5).Ticks;
            frozen["FreezeEnd"] = DateTime.Now.AddHours(-5).Ticks;
            show = Game.Play(Saved("{}", "{quit_time: '" + DateTime.Now.AddHours(-10).ToBinary() + "'}", frozen), "wait 2", "show");
            // 1440 periods of 9 coins, a tenth paid, and the 4.5 its first frame may earn.
            Assert.Matches("Third: level 1, coins 1(296|300.5)\n", show);
        }
    }
}
