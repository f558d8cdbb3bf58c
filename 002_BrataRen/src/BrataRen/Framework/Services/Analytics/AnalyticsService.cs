using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Analytics
{
    /// <summary>
    /// Keeps the values that go with every event, each as its getter, and the backend it is made
    /// with; it sends no event itself.
    /// Its settings are in the context group AnalyticsServiceConstants.CONTEXT_NAME.
    /// </summary>
    public class AnalyticsService : IAnalytics, IProvider
    {
        private Dictionary<string, Func<string>> configFromContext = new Dictionary<string, Func<string>>();

        private IAnalytics backend;

        public AnalyticsService(IAnalytics backend)
        {
            this.backend = backend;
        }

        public void Awake() { }

        public void Start() { }

        public void Destroy() { }

        public void AddConfigFromContext(string key, Func<string> valueProvider)
        {
            configFromContext[key] = valueProvider;
        }
    }

    public static class AnalyticsServiceConstants
    {
        public static readonly string CONTEXT_NAME = "AnalyticsContext";
        public static readonly string ENVIRONMENT = "Environment";
        public static readonly string BUFFER_TYPE = "BufferType";
        public static readonly string APPLICATION_ID = "ApplicationId";
        public static readonly string ADJUST_APP_TOKEN = "AdjustAppToken";
        public static readonly string ADJUST_ATTRIBUTION_EVENT_TOKEN = "AdjustAttributionEventToken";
        public static readonly string ADJUST_REVENUE_EVENT_TOKEN = "AdjustRevenueEventToken";
        public static readonly string ADJUST_CUSTOM_EVENT_TOKEN_MAP = "AdjustCustomEventTokenMap";
    }

    public enum Environment
    {
        Production
    }

    public enum BufferType
    {
        ASYNC
    }
}
