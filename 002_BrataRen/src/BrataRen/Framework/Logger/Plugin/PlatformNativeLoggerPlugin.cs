/*
 * Forwards entries to a platform backend that PlatformNativeLoggerFactory picks once at
 * construction. Entries whose isEnabled is false are dropped here, so backends receive only
 * enabled ones.
 */
namespace BrataRen.Framework.Logger.Plugin
{
    public class PlatformNativeLoggerPlugin : IPlugin
    {
#region Public/Interface Methods

        public PlatformNativeLoggerPlugin()
		{
			this.platformBackend = PlatformNativeLoggerFactory.Create();
		}

        public void Write(LogFormatter i_logFormatter)
        {
			if (i_logFormatter.isEnabled)
			{
				platformBackend.Write(i_logFormatter);
			}
        }
        #endregion Public/Interface Methods

#region Private/Internal Methods

        private IPlugin platformBackend; 
        #endregion Private/Internal Methods
    }
}
