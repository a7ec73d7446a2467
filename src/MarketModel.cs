/*
 * Static in-memory store for market state: contracts grouped by farm id and keyed by contract id,
 * improvement stages keyed by id, a base send duration per farm type, and the last send timer per
 * farm type. The readers build new lists, so callers cannot change the stored dictionaries through
 * what they return. Improvement writes can raise MarketImprovementsUpdated, which MarketService
 * listens to so it can pass the change on.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public static class MarketModel
    {
        /// <summary>
        /// Outer key is the contract's FarmId and inner key is its Id; a farm's inner dictionary
        /// survives ClearContracts as an empty map.
        /// </summary>
        private static readonly Dictionary<int, Dictionary<int, ContractData>> currentContracts = new Dictionary<int, Dictionary<int, ContractData>>();
        private static readonly Dictionary<int, int> marketImprovements = new Dictionary<int, int>(4);
        
        /// <summary>
        /// Only MainFarm has a base send duration, 15; for any other farm type, TryGetSendDuration
        /// leaves the duration at 0.
        /// </summary>
        private static readonly Dictionary<FarmsType, int> sendDurations = new Dictionary<FarmsType, int>
        {
            { FarmsType.MainFarm, 15 }
        };
        private static readonly Dictionary<FarmsType, ProgressTime> sendTimersStamp = new Dictionary<FarmsType, ProgressTime>();
        
        public static event Action<MarketImprovementsType> MarketImprovementsUpdated;

        public static bool CanFulfilContract { get; set; } = false;

        /// <summary>
        /// The first contract for a farm creates that farm's inner map; a later contract with the
        /// same Id in the same farm replaces the earlier one.
        /// </summary>
        private static void AddContract(ContractData contract)
        {
            if (!currentContracts.ContainsKey(contract.FarmId))
            {
                var contractsForFarmId = new Dictionary<int, ContractData>{{contract.Id, contract}};
                currentContracts.Add(contract.FarmId, contractsForFarmId);
            }
            else
            {
                currentContracts[contract.FarmId][contract.Id] = contract;
            }
        }

        public static void AddContracts(List<ContractData> contracts)
        {
            for (var i = 0; i < contracts.Count; i++)
            {
                AddContract(contracts[i]);
            }
        }

        /// <summary>
        /// An unknown farm id is ignored; a known farm is emptied, so ContractCount reports 0 for
        /// it.
        /// </summary>
        public static void ClearContracts(int farmId)
        {
            if (currentContracts.ContainsKey(farmId))
            {
                currentContracts[farmId].Clear();
            }
        }

        /// <summary>
        /// Flattens the contracts of all farms into a new list, in dictionary enumeration order.
        /// </summary>
        public static List<ContractData> GetAllContracts()
        {
            var contractList = new List<ContractData>();
            foreach (var farmContracts in currentContracts.Values)
            {
                foreach (var contracts in farmContracts.Values)
                {
                    contractList.Add(contracts);
                }
            }
            return contractList;
        }

        public static List<ContractData> GetContracts(int farmId)
        {
            var contractList = new List<ContractData>();
            if (currentContracts.TryGetValue(farmId, out var contractsForFarm))
            {
                foreach (var contractData in contractsForFarm)
                {
                    contractList.Add(contractData.Value);
                }
            }
            
            return contractList;
        }

        public static ContractData GetContract(int farmId, int contractId)
        {
            ContractData contract = null;
            
            if (currentContracts.TryGetValue(farmId, out var contractsForFarm))
            {
                contractsForFarm.TryGetValue(contractId, out contract);
            }
            
            // Returns null when either the farm or the contract id is unknown.
            return contract;
        }
        
        /// <summary>
        /// The stage is overwritten, not added to; passing notify as false lets bulk loads fill the
        /// map without raising an event for each entry.
        /// </summary>
        public static void AddImprovement(int id, int stage, bool notify = true)
        {
            marketImprovements[id] = stage;
            if (notify)
            {
                MarketImprovementsUpdated?.Dispatch((MarketImprovementsType)id);
            }
        }
        
        public static void ClearImprovements(bool notify = false)
        {
            // The ids are copied before clearing, so listeners run after the map is empty and read
            // level 0 for every improvement.
            var marketImprovementsType = new List<MarketImprovementsType>(marketImprovements.Count);
            
            foreach (var improvementId in marketImprovements.Keys)
            {
                marketImprovementsType.Add((MarketImprovementsType)improvementId);
            }
            
            marketImprovements.Clear();

            if (notify)
            {
                for (var i = 0; i < marketImprovementsType.Count; i++)
                {
                    MarketImprovementsUpdated?.Dispatch(marketImprovementsType[i]);
                }
            }
        }
        
        public static int GetLevelOfImprovement(int bookId)
        {
            marketImprovements.TryGetValue(bookId, out var level);
            // An improvement that is not stored reads as level 0.
            return level;
        }

        public static int ContractCount(int farmId)
        {
            return currentContracts.TryGetValue(farmId, out var contractsForFarm) ? contractsForFarm.Count : 0;
        }
        
        public static int GetUnlockedContractSlotsCount(int farmId)
        {
            // Returns the same value as ContractCount: the number of contracts stored for the
            // farm.
            return currentContracts.TryGetValue(farmId, out var contractsForFarm) ? contractsForFarm.Count : 0;
        }

        public static void TryGetSendDuration(FarmsType type, out int duration)
        {
            var found = sendDurations.TryGetValue(type, out duration);

            if (found)
            {
                // The buff is applied only when a base duration exists; otherwise the out value
                // stays at the default 0.
                duration = BuffProvider.GetMarketTruckDuration(duration, type);
            }
        }

        public static void TryGetSendTimeStamp(FarmsType type, out ProgressTime timeStamp)
        {
            // A farm type with no stored stamp yields the default value of ProgressTime.
            sendTimersStamp.TryGetValue(type, out timeStamp);
        }

        /// <summary>
        /// Inserts the stamp or overwrites it, so each farm type holds only its latest send timer.
        /// </summary>
        public static void SetTimeStamp(FarmsType type, ProgressTime progressTime)
        {
            if (sendTimersStamp.ContainsKey(type))
            {
                sendTimersStamp[type] = progressTime;
            }
            else
            {
                sendTimersStamp.Add(type, progressTime);
            }
        }
    }
}
