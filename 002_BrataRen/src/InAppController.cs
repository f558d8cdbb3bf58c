/*
 * Sets up in-app purchasing through OpenIAB once, when the component starts. Each product id is
 * mapped to a Google store SKU. Then an Options object with a single store, its key and timeout
 * and verify settings is passed to OpenIAB.init. The mappings are made before init so they are
 * already in place when the store is set up.
 */
using System.Collections.Generic;
using UnityEngine;
using OnePF;


public class InAppController : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        //Map the business IDs to they real SKU 
        OpenIAB.mapSku("mergegems_permanent_crate_2x", OpenIAB_Android.STORE_GOOGLE, "mergegems_permanent_crate_2x");
        // For every product here, the id used in game and the store SKU are the same string. A new
        // product needs its own line before init runs.
        OpenIAB.mapSku("mergegems_permanent_crate_4x", OpenIAB_Android.STORE_GOOGLE, "mergegems_permanent_crate_4x");
        OpenIAB.mapSku("mergegems_permanent_mystery_chance", OpenIAB_Android.STORE_GOOGLE, "mergegems_permanent_mystery_chance");
        OpenIAB.mapSku("mergegems_permanent_mystery_chance_tier2", OpenIAB_Android.STORE_GOOGLE, "mergegems_permanent_mystery_chance_tier2");
        OpenIAB.mapSku("mergegems_permanent_crate_tier2", OpenIAB_Android.STORE_GOOGLE, "mergegems_permanent_crate_tier2");
        OpenIAB.mapSku("mergegems_permanent_crate_tier3", OpenIAB_Android.STORE_GOOGLE, "mergegems_permanent_crate_tier3");
        OpenIAB.mapSku("mergegems_permanent_crate_tier4", OpenIAB_Android.STORE_GOOGLE, "mergegems_permanent_crate_tier4");
        OpenIAB.mapSku("mergegems_permanent_crate_tier5", OpenIAB_Android.STORE_GOOGLE, "mergegems_permanent_crate_tier5");
        OpenIAB.mapSku("mergegems_permanent_crate_tier6", OpenIAB_Android.STORE_GOOGLE, "mergegems_permanent_crate_tier6");
        OpenIAB.mapSku("mergegems_permanent_crate_tier7", OpenIAB_Android.STORE_GOOGLE, "mergegems_permanent_crate_tier7");
        OpenIAB.mapSku("mergegems_starterpack", OpenIAB_Android.STORE_GOOGLE, "mergegems_starterpack");
        OpenIAB.mapSku("mergegems_speedygems", OpenIAB_Android.STORE_GOOGLE, "mergegems_speedygems");
        OpenIAB.mapSku("mergegems_explorerpack", OpenIAB_Android.STORE_GOOGLE, "mergegems_explorerpack");
        OpenIAB.mapSku("mergegems_removeads", OpenIAB_Android.STORE_GOOGLE, "mergegems_removeads");

        //Set the public key and init the OpenIAB module
        string googleKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        Options options = new Options();
        // Both values are in milliseconds: 20 seconds for an inventory check and 10 seconds for
        // store discovery.
        options.checkInventoryTimeoutMs = 20000;
        options.discoveryTimeoutMs = 10000;
        // No inventory check runs during setup.
        options.checkInventory = false;
        // Purchases are verified only for stores that have a key in storeKeys below.
        options.verifyMode = OptionsVerifyMode.VERIFY_ONLY_KNOWN;
        options.prefferedStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE };
        // Both the preferred and the available lists hold only the Google store, so no other store
        // can be chosen.
        options.availableStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE };
        options.storeKeys = new Dictionary<string, string> {
            { OpenIAB_Android.STORE_GOOGLE, googleKey },
        };
        // The store that installed the app is tried first, and the best fit among the available
        // ones after that.
        options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;
        OpenIAB.init(options);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
