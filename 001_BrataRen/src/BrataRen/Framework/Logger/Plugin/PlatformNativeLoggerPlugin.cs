/*
 * Forwards only enabled entries to a backend picked once at construction by
 * PlatformNativeLoggerFactory, so disabled entries never reach platform code.
 */
namespace BrataRen.Framework.Logger.Plugin {

   public class PlatformNativeLoggerPlugin : IPlugin {

      private IPlugin platformBackend;

      public PlatformNativeLoggerPlugin() {

         platformBackend = PlatformNativeLoggerFactory.Create();
      }

      public void Write(LogFormatter i_logFormatter) {
         if (i_logFormatter.isEnabled) {

            platformBackend.Write(i_logFormatter);
         }
      }
   }
}
