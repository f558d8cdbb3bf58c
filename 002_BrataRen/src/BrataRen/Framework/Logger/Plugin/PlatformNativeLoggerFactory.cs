namespace BrataRen.Framework.Logger.Plugin
{
    public static class PlatformNativeLoggerFactory
    {
#region Constructors/Destructors

        public static IPlugin Create()
        {
        #if UNITY_ANDROID && !UNITY_EDITOR
			return new PlatformNativeLoggerAndroid();
        #else
			return new PlatformNativeLoggerMock();
        #endif
        }
        #endregion Constructors/Destructors
    }
}
