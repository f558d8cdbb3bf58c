/*
 * Checks the loading scene on its own. The loader keeps its root up through 0.9 s; by 1.1 s scene
 * 1 is active and the root has been destroyed. version.log in the data folder gets one entry, and
 * a second start on the same folder adds none. Input sent while the loader is up must not stop the
 * switch.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace CityMerge.Tests
{
    public class StartTests
    {
        [Fact]
        public void LoaderHidesItsRootLoadsTheGameSceneAndLogsTheVersionOnce()
        {
            string data = Game.Start();
            GameObject loadingRoot = Game.Find("LoadingSceneRoot");
            // At 0.9 s the root is still active and scene 0 is still the active scene.
            Player.Run(0.9f);
            Assert.True(loadingRoot.activeInHierarchy);
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

            Player.Run(0.2f);
            Assert.False(loadingRoot.activeSelf);
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            // Unity's == reports a destroyed object as null, so this checks that the root was
            // destroyed, not just hidden.
            Assert.True(loadingRoot == null);
            JArray versions = (JArray)JObject.Parse(File.ReadAllText(Path.Combine(data, "version.log")))["appVersions"];
            Assert.Equal("2.7.2", (string)Assert.Single(versions)["version"]);

            // Starting again on the same folder leaves a single entry.
            Game.Start(data);
            Player.Run(1.1f);
            Assert.Single((JArray)JObject.Parse(File.ReadAllText(Path.Combine(data, "version.log")))["appVersions"]);

            // An unreadable log throws in the loader's coroutine: the engine logs it and the game goes on.
            File.WriteAllText(Path.Combine(data, "version.log"), "");
            Assert.Contains("scene 1", Game.Play(data, "wait 2", "show"));
        }

        [Fact]
        public void ATapOrDragWhileTheLoaderIsUpIsIgnored()
        {
            Assert.Contains("scene 1", Game.Play(Game.NewDataPath(), "tap 9.5 0", "drag 7.5 -2 9.5 0", "wait 2", "show"));
        }
    }
}
