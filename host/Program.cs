// The program: starts the player at scene 0 and reads typed commands from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using BrataRen.CityMerge;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.DataBinding.Core;
using BrataRen.Framework.Services;
using Entitas;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Area730.Notifications;
using StandIn.Servers;

namespace CityMerge.Host
{
    /// <summary>
    /// Runs a typed command loop over the player: each line is split into words and dispatched by
    /// its first word.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Only "--data PATH" is read: ++i skips the path. The bound i + 1 < args.Length
            // ignores a trailing "--data" that has no path.
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--data") Application.persistentDataPath = args[++i];
            ServerSettings.StartIfAsked();
            // The scene builders are registered before Player.Start(0) needs the one for scene 0.
            Scenes.Register();
            Player.Start(0);
            string line;
            // The loop ends at end of input or at "quit"; either way Player.Quit runs before Main
            // returns.
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (words[0] == "quit") break;
                // Only parse failures and missing words are caught. For example, "wait" without a
                // number throws IndexOutOfRangeException and prints "? wait"; any other exception
                // leaves Main and ends the program.
                try
                {
                    Run(words);
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine("? " + line);
                }
            }
            Player.Quit();
            return 0;
        }

        private static void Run(string[] words)
        {
            switch (words[0])
            {
                case "wait":
                    Player.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    Console.WriteLine("time " + Time.time.ToString("0.##", CultureInfo.InvariantCulture));
                    break;
                case "show":
                    Show();
                    break;
                case "tap":
                    Drag(Number(words, 1), Number(words, 2), Number(words, 1), Number(words, 2));
                    break;
                case "drag":
                    Drag(Number(words, 1), Number(words, 2), Number(words, 3), Number(words, 4));
                    break;
                case "click":
                    // The button's index among same-named shown buttons is optional and defaults
                    // to 0, the first.
                    Panels.Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 0);
                    break;
                case "pause":
                    Player.Pause(true);
                    break;
                case "resume":
                    Player.Pause(false);
                    break;
                case "option":
                    Option(words);
                    break;
                case "seed":
                    Device.SeedRandom(int.Parse(words[1]));
                    break;
                default:
                    Console.WriteLine("? " + string.Join(" ", words));
                    break;
            }
        }

        /// <summary>
        /// One instance serves every option command, so a value set by one command holds for the
        /// next.
        /// </summary>
        private static readonly SROptions Options = new SROptions();

        /// <summary>
        /// Runs a debug option as the debug panel would: a method is called, a bool property is
        /// toggled, or set to the value given; prints the property's value after.
        /// </summary>
        private static void Option(string[] words)
        {
            // Only a public parameterless method matches, since Type.EmptyTypes is given. When a
            // method and a property share the name, the method wins.
            MethodInfo method = typeof(SROptions).GetMethod(words[1], BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes);
            PropertyInfo property = typeof(SROptions).GetProperty(words[1], BindingFlags.Public | BindingFlags.Instance);
            if (method != null)
                try
                {
                    method.Invoke(Options, null);
                }
                catch (TargetInvocationException e)
                {
                    // Errors inside the option are logged, not rethrown, so the command loop goes
                    // on.
                    Debug.LogException(e.InnerException);
                }
            else if (property != null && property.PropertyType == typeof(bool))
            {
                // With no value the bool flips, for example true to false. With a value,
                // bool.Parse sets it; a value such as "yes" throws FormatException, which Main
                // reports.
                property.SetValue(Options, words.Length > 2 ? bool.Parse(words[2]) : !(bool)property.GetValue(Options));
                Console.WriteLine("option " + words[1] + " = " + property.GetValue(Options));
            }
            else
                Console.WriteLine("? option " + words[1]);
        }

        private static float Number(string[] words, int index)
        {
            // Invariant culture keeps "1.5" a number whatever the machine's locale.
            return float.Parse(words[index], CultureInfo.InvariantCulture);
        }

        /// <summary>The screen point where the main camera shows a world position.</summary>
        private static Vector3 ToScreen(float x, float y)
        {
            Camera camera = Camera.main;
            // This is world units per pixel, since the orthographic size is half the view height.
            // With size 5 on a 1000-pixel-high screen, a pixel is 0.01 units, and world x 1 with
            // the camera at x 0 on a 600-pixel-wide screen lands at 1 / 0.01 + 300 = 400.
            float unit = 2f * camera.orthographicSize / Device.ScreenSize.y;
            return new Vector3((x - camera.transform.position.x) / unit + Device.ScreenSize.x / 2,
                (y - camera.transform.position.y) / unit + Device.ScreenSize.y / 2, 0);
        }

        /// <summary>
        /// Presses the pointer at one world position, moves it to the other over a few frames and
        /// lets go there; a tap is a drag that does not move. An open panel takes the pointer where
        /// it covers the screen. Before the game scene's camera is up (scene 0) it is ignored.
        /// </summary>
        private static void Drag(float x1, float y1, float x2, float y2)
        {
            // There are five moves after the press, one tick of 1/30 s each; a drag from x 0 to 10
            // passes x 2, 4, 6, 8 and 10.
            const int steps = 5;
            if (Camera.main == null) return;
            Device.MousePosition = ToScreen(x1, y1);
            // What lies under the pointer is set before each press and move, so the events of that
            // tick go to it.
            Pointer();
            Device.Press(KeyCode.Mouse0);
            Player.Tick(1f / 30f);
            for (int i = 1; i <= steps; i++)
            {
                Device.MousePosition = ToScreen(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
                Pointer();
                Player.Tick(1f / 30f);
            }
            Pointer();
            Device.Release(KeyCode.Mouse0);
            // Half a second runs after the release while the last targets still lie under the
            // pointer; only then are they dropped.
            Player.Run(0.5f);
            Device.UnderPointer.Clear();
        }

        /// <summary>
        /// What lies under the pointer: the open panel where it covers the screen, and the active UI
        /// graphics whose rect holds the point, topmost (drawn last) first; a tap there reaches
        /// them, not the land behind.
        /// </summary>
        private static void Pointer()
        {
            Panels.Cover();
            Vector3 point = Device.MousePosition;
            // Each match is inserted at the front, so the last of Player.Objects comes first. The
            // rect test takes the point relative to the object's position, without rotation or
            // scale: a rect from (-50,-50) of size 100 at (200,300) holds the point (220,310).
            foreach (GameObject go in Player.Objects)
                if (go.transform is RectTransform t && go.activeInHierarchy && go.GetComponent<UnityEngine.UI.Graphic>() != null
                    && t.rect.Contains((Vector2)(point - t.position)))
                    Device.UnderPointer.Insert(0, go);
        }

        private static void Show()
        {
            Console.WriteLine("scene " + SceneManager.GetActiveScene().buildIndex);
            foreach (GameObject go in Player.Objects)
                if (go.transform.parent == null) ShowObject(go.transform, "  ");
            // Build index 1 is the game scene that Scenes registers, the only one with lands to
            // show.
            if (SceneManager.GetActiveScene().buildIndex == 1) ShowGame();
            foreach (Notification n in AndroidNotifications.Scheduled)
                Console.WriteLine("notification " + n.id + " in " + n.delay / 1000 + " s: " + n.title + " - " + n.body);
            Console.WriteLine("ads: interstitials shown " + GoogleMobileAds.Api.MobileAds.InterstitialsShown + ", banner " + (GoogleMobileAds.Api.MobileAds.BannerShown ? "shown" : "hidden"));
            foreach (var e in UnityEngine.Analytics.Analytics.Events)
                Console.WriteLine("event " + e.Key + " " + JsonConvert.SerializeObject(e.Value));
        }

        /// <summary>
        /// What the game screen shows: the active land, each land's level, currency and board, and
        /// the values of the "gamedata" context.
        /// </summary>
        private static void ShowGame()
        {
            var dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            Console.WriteLine("land " + World.ActiveWorld + ", gems " + dataProvider.GetPlayerHardCurrency());
            foreach (WorldType type in Enum.GetValues(typeof(WorldType)))
            {
                Console.WriteLine(type + ": level " + dataProvider.GetRealPlayerLevel(type) + ", coins " + dataProvider.GetPlayerSoftCurrency(type));
                foreach (Cell cell in global::Main.GetGridController(type).Cells)
                {
                    Entity e = global::Main.GetGridController(type).GetEntity(cell.coordinate.x, cell.coordinate.y);
                    if (e == null) continue;
                    // A building prints its own data. An entity with neither building nor crate is
                    // taken as a mystery box being opened. A crate prints as "mystery box" when it
                    // also has a MysteryBox component, else as "crate", with its building data.
                    string what = e.hasBuilding ? "building " + e.building.id + " " + e.building.buildingType + " level " + e.building.level
                        : !e.hasCrate ? "mystery box " + e.mysteryBox.crateId + " being opened"
                        : (e.hasMysteryBox ? "mystery box " : "crate ") + e.crate.crateId + " of " + e.crate.buildingData.buildingType + " level " + e.crate.buildingData.level;
                    Console.WriteLine("  cell " + cell.coordinate.x + "," + cell.coordinate.y + ": " + what);
                }
            }
            ShowNode(ContextManager.Inst["gamedata"].Root, "");
            Panels.Show();
        }

        /// <summary>
        /// Reads DataNode's private "children" field, so DataNode must keep an instance field of
        /// that name holding a List&lt;DataNode&gt;.
        /// </summary>
        private static readonly FieldInfo Children = typeof(DataNode).GetField("children", BindingFlags.NonPublic | BindingFlags.Instance);

        private static void ShowNode(DataNode node, string path)
        {
            // Only nodes with a value print. Paths join ids with dots and the root's path is
            // empty, so a root child "shop" with a child "items" prints as "shop.items".
            if (node.GetValue() != null) Console.WriteLine("gamedata " + path + " = " + node.GetValue());
            foreach (DataNode child in (List<DataNode>)Children.GetValue(node))
                ShowNode(child, path.Length == 0 ? child.NodeId : path + "." + child.NodeId);
        }

        private static void ShowObject(Transform t, string indent)
        {
            // activeSelf is checked, so an inactive object hides its whole subtree; each level
            // adds two spaces of indent.
            if (!t.gameObject.activeSelf) return;
            Console.WriteLine(indent + t.name);
            for (int i = 0; i < t.childCount; i++) ShowObject(t.GetChild(i), indent + "  ");
        }
    }
}
