// The engine stand-in keeps one player, so the tests run one at a time, each on a fresh player and
// its own save folder.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using BrataRen.CityMerge;
using Game.Scripts.Controllers;
using Newtonsoft.Json.Linq;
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
            // A start after another one in this process: the game's statics that keep the earlier
            // start's services and objects are cleared, as a new process would have them.
            typeof(CityMergeServices).GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            typeof(StarterPackController).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(GameDataContext).GetField("_dataProvider", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(GameDataContext.Instance, null);
            // Each test a store account that owns nothing yet.
            ((System.Collections.IList)typeof(OnePF.OpenIAB).GetField("owned", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            dataPath = dataPath ?? NewDataPath();
            Application.persistentDataPath = dataPath;
            Scenes.Register();
            Player.Start(0);
            return dataPath;
        }

        /// <summary>
        /// Runs the program as a person would: the start command with its save folder, the typed
        /// commands, then quit; gives what it printed (the engine log, its standard error, is kept in Log).
        /// </summary>
        public static string Play(string dataPath, params string[] commands)
        {
            return Run(new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "CityMerge.Host"), "--data " + dataPath), commands);
        }

        /// <summary>
        /// As Play, on a machine whose only network is loopback: the program runs in a network
        /// namespace of its own (unshare), where loopback is up, so the stand-in servers answer.
        /// </summary>
        public static string PlayOffline(string dataPath, params string[] commands)
        {
            return Run(new ProcessStartInfo("unshare", "-rn sh -c \"ip link set lo up && exec '"
                + Path.Combine(AppContext.BaseDirectory, "CityMerge.Host") + "' --data '" + dataPath + "'\""), commands);
        }

        private static string Run(ProcessStartInfo start, string[] commands)
        {
            start.RedirectStandardInput = start.RedirectStandardOutput = start.RedirectStandardError = true;
            using (Process program = Process.Start(start))
            {
                var log = new StringBuilder();
                program.ErrorDataReceived += (sender, e) => log.AppendLine(e.Data);
                program.BeginErrorReadLine();
                try
                {
                    foreach (string command in commands) program.StandardInput.WriteLine(command);
                    program.StandardInput.WriteLine("quit");
                }
                catch (IOException)
                {
                    // The program ended early (or never started, as when unshare is refused): its log says why.
                }
                string output = program.StandardOutput.ReadToEnd();
                program.WaitForExit();
                Log = log.ToString();
                Assert.True(program.ExitCode == 0, "exit " + program.ExitCode + "\n" + Log);
                return output;
            }
        }

        public static string Log { get; private set; }

        public static string NewDataPath()
        {
            return Path.Combine(Path.GetTempPath(), "citymerge-test-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>Sets the lands' experience in a save folder's player data (70: level 5, which opens the next land).</summary>
        public static string WithExperience(string data, params int[] experience)
        {
            string file = Path.Combine(data, "playerprefs.json");
            var prefs = JObject.Parse(File.ReadAllText(file));
            var player = JObject.Parse((string)prefs["Data/defaultPlayerData"]);
            for (int i = 0; i < experience.Length; i++) player["NewWorldData"][i]["Exp"] = experience[i];
            prefs["Data/defaultPlayerData"] = player.ToString();
            File.WriteAllText(file, prefs.ToString());
            return data;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Player.Objects)
                if (go.name == name) return go;
            return null;
        }
    }
}
