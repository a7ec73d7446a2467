/*
 * Static in-memory store of purchased amounts per package id. AddPurchasedPackage overwrites a
 * count, IncreasePurchasedPackage adds to it, and a lookup of an unknown id returns 0.
 */
using System.Collections.Generic;

namespace PELSALIA.AoK
{
    public static class PackageModel
    {
        private static Dictionary<int, long> PurchasedPackages { get; } = new Dictionary<int, long>();

        public static void AddPurchasedPackage(int packageId, long amount)
        {
            PurchasedPackages[packageId] = amount;
        }

        public static void IncreasePurchasedPackage(int packageId, long amount)
        {
            PurchasedPackages.Increase(packageId, amount);
        }

        public static long GetPurchasedAmount(int packageId)
        {
            PurchasedPackages.TryGetValue(packageId, out var returnValue);
            return returnValue;
        }
    }
}
