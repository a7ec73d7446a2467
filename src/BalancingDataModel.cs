/*
 * Holds balancing records per type, each registered once as a raw array and looked up by id
 * through a per-type cache that fills lazily. A lookup that misses the cache scans the raw array
 * and caches every record it passes, so repeated ids resolve through a dictionary.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public static class BalancingDataModel
    {
        // Stores loaded not-yet-parsed balancing data
        private static readonly Dictionary<Type, IBalancingID[]> unCachedBalancingData = new Dictionary<Type, IBalancingID[]>();

        // Stores already used balancing data
        // Type = IBalancingConfig Type, int = Id, IBalancingID = Config Structure
        private static readonly Dictionary<Type, Dictionary<int, IBalancingID>> cachedBalancingData = new Dictionary<Type, Dictionary<int, IBalancingID>>();

        /// <summary>Only use the struct type declaring a cast operation into an array</summary>
        public static T GetBalancingData<T>(int id) where T : IBalancingID
        {
            if (unCachedBalancingData.TryGetValue(typeof(T), out var configs) == false)
            {
                GGLog.LogError(new BalancingLogVO(7001, "Balancing type has not been defined yet: " + typeof(T) + "; Check BalancingDataService.Initialize method!"), LogMessageType.Balancing);
                return default;
            }

            if (cachedBalancingData.TryGetValue(typeof(T), out var dictionary) == false)
            {
                dictionary = new Dictionary<int, IBalancingID>();
                cachedBalancingData.Add(typeof(T), dictionary);
            }

            // Example: with raw ids [3, 5, 9], a request for 5 caches 3 and 5 and returns 5; a
            // later request for 9 skips those two and adds 9. An absent id caches the whole array,
            // returns null and logs error 7002, and every later request for that id scans again.
            if (dictionary.TryGetValue(id, out var data) == false)
            {
                var parsedData = ParseBalancingData<T>(id, configs);
                if (parsedData == null)
                {
                    GGLog.LogError(new BalancingLogVO(7002, "No balancing data available: " + typeof(T) + " ID: " + id), LogMessageType.Balancing);
                    return default;
                }
                data = parsedData;
            }

            return (T)data;
        }

        /// <summary>Only use the struct type declaring a cast operation into an array</summary>
        public static T[] GetBalancingData<T>() where T : IBalancingID
        {
            if (unCachedBalancingData.TryGetValue(typeof(T), out var configs) == false)
            {
                GGLog.LogError(new BalancingLogVO(7001, "Balancing type has not been defined yet: " + typeof(T) + "; Check BalancingDataService.Initialize method!"), LogMessageType.Balancing);
                return null;
            }
            // The as cast returns the same array that was registered for T, not a copy, so callers
            // share it with the id lookups.
            return configs as T[];
        }

        private static IBalancingID ParseBalancingData<T>(int id, IEnumerable<IBalancingID> unparsedData) where T : IBalancingID
        {
            var parsedDataDictionary = cachedBalancingData[typeof(T)];
            foreach (var unparsedDatum in unparsedData)
            {
                // With duplicate ids only the first record is cached, and the scan also returns
                // that first match, so both paths agree.
                if (parsedDataDictionary.ContainsKey(unparsedDatum.Id) == false)
                {
                    parsedDataDictionary.Add(unparsedDatum.Id, unparsedDatum);
                }
                if (unparsedDatum.Id == id)
                {
                    return unparsedDatum;
                }
            }

            return null;
        }

        /// <summary>Only use the struct type declaring a cast operation into an array</summary>
        public static void SetUnparsedBalancingData<T>(T[] data) where T : class, IBalancingID
        {
            // The first registration for a type wins; later calls only log a warning, so data
            // cannot be replaced through this method.
            if (unCachedBalancingData.ContainsKey(typeof(T)))
            {
                GGLog.LogWarning("Balancing data has been set already! Type: " + typeof(T), LogMessageType.Balancing);
                return;
            }
            unCachedBalancingData.Add(typeof(T), data);
        }
    }
}
