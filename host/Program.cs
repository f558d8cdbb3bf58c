// The program: starts the player at scene 0 and reads typed commands from standard input.
using System;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Area730.Notifications;
using StandIn.Servers;

namespace CityMerge.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--data") Application.persistentDataPath = args[++i];
            ServerSettings.StartIfAsked();
            Scenes.Register();
            Player.Start(0);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (words[0] == "quit") break;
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
                default:
                    Console.WriteLine("? " + string.Join(" ", words));
                    break;
            }
        }

        private static void Show()
        {
            Console.WriteLine("scene " + SceneManager.GetActiveScene().buildIndex);
            foreach (GameObject go in Player.Objects)
                if (go.transform.parent == null) ShowObject(go.transform, "  ");
            foreach (Notification n in AndroidNotifications.Scheduled)
                Console.WriteLine("notification " + n.id + " in " + n.delay / 1000 + " s: " + n.title + " - " + n.body);
            foreach (var e in UnityEngine.Analytics.Analytics.Events)
                Console.WriteLine("event " + e.Key + " " + JsonConvert.SerializeObject(e.Value));
        }

        private static void ShowObject(Transform t, string indent)
        {
            if (!t.gameObject.activeSelf) return;
            Console.WriteLine(indent + t.name);
            for (int i = 0; i < t.childCount; i++) ShowObject(t.GetChild(i), indent + "  ");
        }
    }
}
