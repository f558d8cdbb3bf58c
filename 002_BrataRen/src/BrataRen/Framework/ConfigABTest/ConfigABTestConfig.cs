namespace BrataRen.Framework.ConfigABTest
{
    public enum RequestType
    {
        CONFIG_ONLY,
        ABTEST_ONLY,
        CONFIG_ABTEST,
        ABTEST_MULTIPLECONFIG
    }

    /// <summary>
    /// The endpoints and app details ConfigABTestProvider hands to the backends.
    /// </summary>
    public class ConfigABTestConfig
    {
        public string configEP;
        public string abtestEP;
        public string appVersion;
        public string appId;
        public string platformId;
        public RequestType requestType;
    }

    /// <summary>
    /// The A/B backend's answer to a register: the test and the variant given to the player, with
    /// the config values of the variant.
    /// </summary>
    public class RegisterSuccessResponse
    {
        public string test_key;
        public Variant variants;

        public class Variant
        {
            public string key;
            public object data;
        }
    }
}
