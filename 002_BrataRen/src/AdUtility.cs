/*
 * Builds a string dictionary describing an ad event, but only once an analytics provider has been
 * registered, and merges in any extra parameters that were set beforehand.
 */
using System.Collections.Generic;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Database;

public class AdUtility : IHasOPDependency<IAnalytics>
{
    /// <summary>
    /// Stays null until RegisterProvider is called, and while it is null TrackAdEvent does nothing.
    /// </summary>
    private IAnalytics _analyticsProvider;
    /// <summary>
    /// Extra pairs merged into every event; only the reference is stored, so later changes by the
    /// caller show up in later events.
    /// </summary>
    private Dictionary<string, string> _analyticsParameters;

    public void RegisterProvider(IAnalytics provider)
    {
        _analyticsProvider = provider;
    }

    public void TrackAdEvent(string type, string adUnitID, string networkType = null, Dictionary<string, object> networkData = null)
    {
        if (_analyticsProvider != null)
        {
            var parameters = new Dictionary<string, string>()
            {
                {"type", type},
                {"ad_unit_id", adUnitID},
                {"network_type", networkType ?? string.Empty},
            };

            if (null != networkData && networkData.ContainsKey("adUnitID"))
            {
                parameters.Add("mp_adUnitID", networkData ["adUnitID"].ToString());
            }

            AppendAnalyticsParameters(ref parameters);
        }
    }

    public void SetExtraAnalyticParameters(Dictionary<string, string> parameters)
    {
        _analyticsParameters = parameters;
    }

    private void AppendAnalyticsParameters(ref Dictionary<string, string> parameters)
    {
        if (null != _analyticsParameters)
        {
            foreach (var kv in _analyticsParameters)
            {
                // Add throws on a duplicate key, e.g. an extra "type" entry colliding with the
                // built-in one.
                parameters.Add(kv.Key, kv.Value);
            }
        }
    }
}
