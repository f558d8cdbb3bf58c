/*
 * A plugin whose Write does nothing, discarding every entry it receives.
 */
namespace BrataRen.Framework.Logger.Plugin {

   public class PlatformNativeLoggerMock : IPlugin {

      public void Write(LogFormatter i_logFormatter) {
      }
   }
}
