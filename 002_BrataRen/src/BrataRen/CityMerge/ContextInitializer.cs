/*
 * Uses ContextBuilder's fluent chain to build two named contexts. The first is an analytics
 * context holding the environment, asynchronous buffering, the application id, three tokens and an
 * empty custom event token map. The second is an empty notification context. Each setting goes in
 * with PutData under a key from AnalyticsServiceConstants. CityMergeServices.Initialize calls this
 * before it boots its services.
 */
using BrataRen.Framework.Context;
using BrataRen.Framework.Notification;
using BrataRen.Framework.Services.Analytics;
using System.Collections.Generic;

namespace BrataRen.CityMerge
{
    public static class ContextInitializer
    {
        public static void Initialize()
        {
            ContextBuilder.Create()
            .BeginContext(AnalyticsServiceConstants.CONTEXT_NAME)
               .PutData(AnalyticsServiceConstants.ENVIRONMENT,              Environment.Production)
               .PutData(AnalyticsServiceConstants.BUFFER_TYPE,              BufferType.ASYNC)
               .PutData(AnalyticsServiceConstants.APPLICATION_ID,           "YOUR_APPLICATION_ID")
               .PutData(AnalyticsServiceConstants.ADJUST_APP_TOKEN,         "YOUR_ADJUST_APP_TOKEN")
               .PutData(AnalyticsServiceConstants.ADJUST_ATTRIBUTION_EVENT_TOKEN, "...")
               .PutData(AnalyticsServiceConstants.ADJUST_REVENUE_EVENT_TOKEN, "...")
               .PutData(AnalyticsServiceConstants.ADJUST_CUSTOM_EVENT_TOKEN_MAP, new Dictionary<string, string>())
            .EndContext()
            .BeginContext(NotificationServiceConstants.CONTEXT_NAME)
            .EndContext();
        }
    }
}
