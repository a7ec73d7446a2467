/*
 * Static front end for package purchases, built over PackageModel. Purchase info from the server
 * overwrites stored counts and raises PackagesUpdated. Granted packages with a purchase limit add
 * to their count and raise PackageWasPurchased, and instant-grant packages are consumed on the
 * server straight away. LimitReached compares the stored count with the balancing limit, and
 * BuyPackage forwards to the buy server action.
 */
using System;
using System.Collections.Generic;
using Core;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public static class PackageService
    {
        public static event Action<int> PackageWasPurchased;
        public static event Action PackagesUpdated;

        public static void SetPurchasedPackages(List<KeyValuePair<int, long>> packages)
        {
            for (int i = 0; i < packages.Count; i++)
            {
                PackageModel.AddPurchasedPackage(packages[i].Key, packages[(i)].Value);
            }

            PackagesUpdated.Dispatch();
        }

        public static long GetPurchasedAmount(int packageId)
        {
            return PackageModel.GetPurchasedAmount(packageId);
        }

        public static void AddPackage(packageType packageType, int amount)
        {
            // Only packages with a purchase limit are counted here, which is what LimitReached
            // reads.
            if (packageType.maxPurchasesSpecified)
            {
                PackageModel.IncreasePurchasedPackage(packageType.id, amount);
                PackageWasPurchased.Dispatch(packageType.id);
            }

            if (packageType.instantGrantSpecified)
            {
                // Both flags must hold: instantGrantSpecified marks the value as present, and
                // instantGrant must be true.
                if (packageType.instantGrant)
                {
                    ConsumePackageServerAction.Send(packageType.id, amount);
                }
            }
        }

        public static bool LimitReached(int packageId)
        {
            var package = BalancingDataService.GetBalancingData<packageType>(packageId);
            // With maxPurchases 3, counts 0 to 2 return false and 3 or more return true. A package
            // without a limit always returns false.
            return package.maxPurchasesSpecified && !(GetPurchasedAmount(package.id) < package.maxPurchases);
        }

        public static void BuyPackage(int packageId, int amount, Action successCallback, Action<StatusCode> failureCallback)
        {
            BuyPackageServerAction.Send(packageId, amount, successCallback, failureCallback);
        }
    }
}
