using System;
using System.Collections.Generic;
using BrataRen.CityMerge;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.UserService;
using BrataRen.Framework.Services.Verification;
using UnityEngine;

namespace BrataRen.DungeonRaiders.Shopping
{
    /// <summary>
    /// Sends the receipt of a finished store purchase to the verification server and tells the
    /// caller whether the server accepted it; a request that fails (a Server error) is no refusal.
    /// </summary>
    public class PurchaseVerifier
    {
        private VerifierAbstract verifier = new GooglePlayVerifier(new CoroutineContollerImpl());

        public void VerifyPurchase(StoreItemData item, string transactionId, Action<bool> onResult)
        {
            var receipt = new Dictionary<string, string>
            {
                { "appId", Application.identifier },
                { "bundleId", Application.identifier },
                { "appVersion", VersionManager.APP_VERSION },
                { "userId", ServiceLocator.Instance.GetService<IUserService>().GetUserID() },
                { "productId", item.id },
                { "receipt", item.purchaseData.OriginalJson },
                { "signature", item.purchaseData.Signature }
            };
            verifier.Verify(receipt, (status, error) =>
            {
                if (error != null)
                {
                    GGLogger.GetLogWriter("Global").Warning("Purchase " + transactionId + " not verified: " + error.type + " " + error.message);
                }
                onResult(status == VerificationStatus.Ok || error.type == VerificationErrorType.Server);
            });
        }
    }
}
