/*
 * Accepts every entry and discards it; the factory returns it off Android and in the editor.
 */
namespace BrataRen.Framework.Logger.Plugin
{
    public class PlatformNativeLoggerMock : IPlugin
    {
        public PlatformNativeLoggerMock()
        {
        }

		public void Write(LogFormatter i_logFormatter)
        {
        }
    }
}
