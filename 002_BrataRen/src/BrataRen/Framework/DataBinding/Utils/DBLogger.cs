/*
 * Logging hooks for the data-binding code; their bodies are empty, so every call discards its
 * message and arguments.
 */
namespace BrataRen.Framework.DataBinding.Utils
{
    internal class DBLogger
    {

        public static void LogFormat(string message, params object[] args)
        {
        }

        public static void LogWarningFormat(string message, params object[] args)
        {
        }

        public static void LogWarning(string message)
        {
        }

    }
}
