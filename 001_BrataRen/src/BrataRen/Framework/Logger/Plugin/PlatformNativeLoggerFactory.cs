/*
 * Supplies the platform backend, which here is always the no-op mock.
 */
namespace BrataRen.Framework.Logger.Plugin {

   public static class PlatformNativeLoggerFactory {

      public static IPlugin Create() {

         return new PlatformNativeLoggerMock();
      }
   }
}
