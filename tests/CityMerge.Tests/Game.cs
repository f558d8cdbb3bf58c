// The engine stand-in keeps one player, so the tests run one at a time, each on a fresh player and
// its own save folder.
using System;
using System.IO;
using CityMerge.Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CityMerge.Tests
{
    public static class Game
    {
        public static string Start(string dataPath = null)
        {
            Player.Reset();
            dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "citymerge-test-" + Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = dataPath;
            Scenes.Register();
            Player.Start(0);
            return dataPath;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Player.Objects)
                if (go.name == name) return go;
            return null;
        }
    }
}
