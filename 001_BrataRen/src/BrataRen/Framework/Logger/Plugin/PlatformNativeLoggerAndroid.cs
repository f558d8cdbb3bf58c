/*
 * Sends log entries to Android's system log through Unity's Java bridge. It calls the static
 * android.util.Log method matching each level, with the category name as the tag. Custom and
 * unlisted levels go to debug, Critical goes to error, and Fatal goes to 'wtf'. The Java class
 * handle is opened once per instance and released in the finalizer.
 */
using UnityEngine;

namespace BrataRen.Framework.Logger.Plugin {
   public class PlatformNativeLoggerAndroid : IPlugin {

      private readonly AndroidJavaClass pluginClass;

      public PlatformNativeLoggerAndroid() {

         pluginClass = new AndroidJavaClass("android.util.Log");
      }

      ~PlatformNativeLoggerAndroid() {
         pluginClass.Dispose();
      }

      public void Write(LogFormatter i_logFormatter) {

         // Clears the shared configuration's formatCategoryManually flag while the message is
         // built, since the category is passed separately as the tag. It then restores the saved
         // value so that other plugins see the configuration unchanged.
         bool defaultFormatCategoryManually = i_logFormatter.configuration.formatCategoryManually;
         i_logFormatter.configuration.formatCategoryManually = false;
         switch (i_logFormatter.logLevel) {
            case LogLevel.Verbose:
               pluginClass.CallStatic<int>("v", i_logFormatter.category.GetName(), i_logFormatter.BuildMessage());
               break;
            case LogLevel.Info:
               pluginClass.CallStatic<int>("i", i_logFormatter.category.GetName(), i_logFormatter.BuildMessage());
               break;
            case LogLevel.Debug:
            case LogLevel.Custom:
               pluginClass.CallStatic<int>("d", i_logFormatter.category.GetName(), i_logFormatter.BuildMessage());
               break;
            case LogLevel.Warning:
               pluginClass.CallStatic<int>("w", i_logFormatter.category.GetName(), i_logFormatter.BuildMessage());
               break;
            case LogLevel.Critical:
               pluginClass.CallStatic<int>("e", i_logFormatter.category.GetName(), i_logFormatter.BuildMessage());
               break;
            case LogLevel.Fatal:
               pluginClass.CallStatic<int>("wtf", i_logFormatter.category.GetName(), i_logFormatter.BuildMessage());
               break;
            default:
               pluginClass.CallStatic<int>("d", i_logFormatter.category.GetName(), i_logFormatter.BuildMessage());
               break;
         }
         i_logFormatter.configuration.formatCategoryManually = defaultFormatCategoryManually;
      }
   }
}
