// Stand-in for the Unity engine: SystemInfo. The device id is the name of this machine.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return System.Environment.MachineName; } }
    }
}
