// Stand-in for the Unity engine: Time (game time advanced by StandIn.Player's frames and scaled by
// timeScale), Application (a desktop player; persistentDataPath is the folder the host chooses; the
// internet is reachable while the machine has a network interface up),
// Debug (writes to standard error) and SceneManager/Scene (a load takes effect on the next frame).
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float unscaledDeltaTime { get; private set; }
        internal static float unscaledTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset() { time = deltaTime = unscaledDeltaTime = unscaledTime = 0f; timeScale = 1f; frameCount = 0; }
    }

    public static class Application
    {
        private static string dataPath;

        /// <summary>The host is a player, not the editor.</summary>
        public static bool isEditor { get { return false; } }

        public static string identifier { get { return "com.BrataRen.CityMerge"; } }

        /// <summary>From the machine's network state: reachable while a network interface other than loopback is up.</summary>
        public static NetworkReachability internetReachability
        {
            get
            {
                return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            }
        }

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static string productName { get { return "CityMerge"; } }

        /// <summary>The player opens no browser here: the address is logged.</summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        /// <summary>Where saved data lives: set by the host, else $CITYMERGE_DATA, else ./save.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = dataPath ?? Environment.GetEnvironmentVariable("CITYMERGE_DATA") ?? "save";
                Directory.CreateDirectory(path);
                return path;
            }
            set { dataPath = value; }
        }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Write("", message); }

        public static void LogWarning(object message) { Write("warning: ", message); }

        public static void LogError(object message) { Write("error: ", message); }

        public static void LogException(Exception exception) { Write("exception: ", exception); }

        private static void Write(string prefix, object message) { Console.Error.WriteLine(prefix + message); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { StandIn.Player.LoadScene(sceneBuildIndex); }

        public static Scene GetActiveScene() { return new Scene { buildIndex = StandIn.Player.activeScene }; }
    }
}
