/*
 * Writes log entries to Android's native log through android.util.Log, passing the category name
 * as the tag and the built message as the text. The Java class handle is opened once per instance
 * and released in the finalizer.
 */
using UnityEngine;

namespace BrataRen.Framework.Logger.Plugin
{
	public class PlatformNativeLoggerAndroid : IPlugin
    {
#region Initializers

        public PlatformNativeLoggerAndroid()
		{
			pluginClass = new AndroidJavaClass("android.util.Log");
		}

		~PlatformNativeLoggerAndroid()
		{
			pluginClass.Dispose();
		}
		#endregion Initializers

#region Public/Interface Methods

		public void Write(LogFormatter i_logFormatter)
        {
			// formatCategoryManually is switched off only while the message is built and is then
			// restored. Because the flag lives on the shared configuration, other readers see
			// false during the call, and an exception from BuildMessage or the Java call leaves it
			// false.
			bool defaultFormatCategoryManually = i_logFormatter.configuration.formatCategoryManually;
			i_logFormatter.configuration.formatCategoryManually = false;
			switch (i_logFormatter.logLevel)
			{
				case LogLevel.Verbose:
				pluginClass.CallStatic<int>("v", i_logFormatter.category.GetName(), i_logFormatter.BuildMessage());
				break;
				
				case LogLevel.Info:
				pluginClass.CallStatic<int>("i", i_logFormatter.category.GetName(), i_logFormatter.BuildMessage());
				break;
				
				case LogLevel.Debug:
				pluginClass.CallStatic<int>("d", i_logFormatter.category.GetName(), i_logFormatter.BuildMessage());
				break;
				
				case LogLevel.Warning:
				pluginClass.CallStatic<int>("w", i_logFormatter.category.GetName(), i_logFormatter.BuildMessage());
				break;
				
				// Critical maps to Log.e and Fatal to Log.wtf; Custom and any unlisted level fall
				// back to Log.d.
				case LogLevel.Critical:
				pluginClass.CallStatic<int>("e", i_logFormatter.category.GetName(), i_logFormatter.BuildMessage());
				break;
				
				case LogLevel.Fatal:
				pluginClass.CallStatic<int>("wtf", i_logFormatter.category.GetName(), i_logFormatter.BuildMessage());
				break;

				case LogLevel.Custom:
				pluginClass.CallStatic<int>("d", i_logFormatter.category.GetName(), i_logFormatter.BuildMessage());
				break;
				
				default: 
				pluginClass.CallStatic<int>("d", i_logFormatter.category.GetName(), i_logFormatter.BuildMessage());
				break;
			}
			i_logFormatter.configuration.formatCategoryManually = defaultFormatCategoryManually;
		}
        #endregion Public/Interface Methods

#region Private/Internal Methods

        private readonly AndroidJavaClass pluginClass;
        #endregion Private/Internal Methods
    }
}
