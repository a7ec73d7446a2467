/*
 * Coordinates contracts between the server, the player's inventory and the UI, with MarketModel
 * holding the data. The static constructor subscribes to inventory, feature restriction and
 * improvement events and creates the cooldown timer for dismissed contracts. When the server sends
 * a contract list, ReplaceContracts swaps the farm's contracts in the model, announces the change,
 * recomputes whether any contract can be fulfilled, and points the cooldown timer at the dismissed
 * contract that ends soonest. When that timer fires, contracts for that farm are requested again,
 * and a new-contract flag stays set until the contracts dialog is opened. The remaining members
 * wrap improvement, send timer and level reads and compute the skip cost.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public static class MarketService
    {
        public static event Action ContractsReplaced;
        public static event Action<bool> ContractsCanBeFulfilled;
        public static event Action<bool> NewContractAfterDismiss;
        public static event Action MarketImprovementsUpdated;
        public static event Action<FarmsType> SendContractEvent;

        /// <summary>
        /// Set when a dismiss cooldown ends and cleared the next time the contracts dialog opens.
        /// </summary>
        private static bool newContract = false;
        private static readonly GenericTimer<int> contractCooldownTimer;
        
        static MarketService()
        {
            PlayerInventoryService.ResourceValueChanged += OnInventoryChanged;
            FeatureRestrictionService.FeatureRestrictionChanged += RestrictedFeatureChanged;
            MarketModel.MarketImprovementsUpdated += OnMarketImprovementChanged;
            // The timer's parameter carries the farm id of the dismissed contract, and the
            // callback receives it when the timer ends.
            contractCooldownTimer = new GenericTimer<int>("ContractsDismissTimer", 0, DismissedContractCooldownIsFinished);
        }

        private static void OnMarketImprovementChanged(MarketImprovementsType marketImprovementsType)
        {
            MarketImprovementsUpdated?.Dispatch();
            
            // Every improvement change is forwarded as the parameterless event, but only
            // ContractSlotBonus also requests the contract list again.
            if (marketImprovementsType != MarketImprovementsType.ContractSlotBonus)
            {
                return;
            }
            ContractsInfoServerAction.Send(PlayerService.MyPlayerId);
        }

        public static void ReplaceContracts(int farmId, List<ContractData> contracts)
        {
            // Clearing before adding makes contracts missing from the new list disappear from the
            // farm.
            MarketModel.ClearContracts(farmId);
            MarketModel.AddContracts(contracts);
            ContractsReplaced?.Dispatch();
            CheckContractsStatus();
            CheckDismissTimer();
        }

        private static void CheckDismissTimer()
        {
            if (TryGetShortestDismissedContract(out var time, out var farmTypeId))
            {
                contractCooldownTimer.UpdateParameter(farmTypeId);
                // The timer ends after the shortest remaining time counted from now, and it
                // carries that contract's farm id.
                contractCooldownTimer.UpdateEndTimeStamp(TimeUtil.RealTimeSinceStartup + time);
            }
            else
            {
                // With no dismissed contract left, any pending cooldown is cancelled.
                contractCooldownTimer.Cancel();
            }
        }

        public static List<ContractData> GetContracts(int farmId)
        {
            return MarketModel.GetContracts(farmId);
        }

        public static ContractData GetContract(int farmId, int contractId)
        {
            return MarketModel.GetContract(farmId, contractId);
        }
        
        private static void OnInventoryChanged(ResourceChangeVO[] obj)
        {
            // Inventory changes are ignored while the contracts feature is restricted.
            if (FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Contracts))
            {
                return;
            }
            CheckContractsStatus();
        }

        public static void CheckContractsStatus()
        {
            // The flag is reset first; the first contract that can be fulfilled sets it,
            // dispatches true and stops the loop, and if none can, false is dispatched.
            MarketModel.CanFulfilContract = false;
            var contracts = MarketModel.GetAllContracts();

            for (var i = 0; i < contracts.Count; i++)
            {
                // Contracts with RewardId 0 are the dismissed ones tracked by the cooldown, so
                // they never count as fulfillable.
                if (contracts[i].RewardId == 0)
                {
                    continue;
                }

                if (CanFulfilContract(contracts[i].ContractCosts))
                {
                    MarketModel.CanFulfilContract = true;
                    ContractsCanBeFulfilled?.Dispatch(true);
                    return;
                }
            }

            ContractsCanBeFulfilled?.Dispatch(false);
        }

        private static bool CanFulfilContract(IList<costType> contractCosts)
        {
            var resourceCheck = ResourceCheckerService.CheckResourceRequirements(new ResourceRequirementsParameters(contractCosts, PlayerInventoryService.InventoryProvider)
                .WithDisplayDialog(ResourceCheckDialogDisplay.DoNotShowDialog));
            // A null result from the checker means every cost is covered; no dialog is shown
            // during this check.
            return resourceCheck == null;
        }

        private static void RestrictedFeatureChanged(RestrictedFeature feature, bool isRestricted)
        {
            // When the contracts feature is unlocked, the contract list is requested at once.
            if (feature == RestrictedFeature.Contracts && !isRestricted)
            {
                ContractsInfoServerAction.Send(PlayerService.MyPlayerId);
            }
        }
        
        public static bool CanFulfilContract()
        {
            return MarketModel.CanFulfilContract;
        }
        
        public static int GetSkipCost(float trashRemainingTime)
        {
            // Seconds are rounded up to whole minutes and the cost is rounded up again; 90 seconds
            // gives 2 minutes, and with a factor of 3 that costs 6.
            var trashRemainingTimeInMinutes = Math.Ceiling(trashRemainingTime / 60f);
            var cost = Math.Ceiling(trashRemainingTimeInMinutes * BalancingDataService.Constants.skipTrashingFactor);
            return Convert.ToInt32(cost);
        }

        private static bool TryGetShortestDismissedContract(out float time, out int farmTypeId)
        {
            // The found flag lets the first dismissed contract win whatever its time, and later
            // ones replace it only when strictly shorter.
            time = int.MaxValue;
            farmTypeId = 0;
            var found = false;
            
            var contracts = MarketModel.GetAllContracts();
            for (var i = 0; i < contracts.Count; i++)
            {
                if (contracts[i].RewardId == 0)
                {
                    if (!found || contracts[i].RemainingTime.RemainingTime < time)
                    {
                        time = contracts[i].RemainingTime.RemainingTime;
                        farmTypeId = contracts[i].FarmId;
                        found = true;
                    }
                }
            }
            
            return found;
        }

        private static void DismissedContractCooldownIsFinished(int farmTypeId)
        {
            // The flag is set as soon as the request is sent; the NewContractAfterDismiss true
            // event waits for the reply callback.
            ContractsInfoServerAction.Send(PlayerService.MyPlayerId, farmTypeId, ContractsUpdatedAfterDismiss);
            newContract = true;
        }

        private static void ContractsUpdatedAfterDismiss()
        {
            NewContractAfterDismiss?.Dispatch(true);
        }

        public static void OpenContractsDialog()
        {
            OpenContractsDialog(MarketMenuCategoryType.MainMarket);
        }

        private static void OpenContractsDialog(MarketMenuCategoryType preselectedTab)
        {
            // Opening the dialog clears a pending new-contract flag and tells listeners with
            // false.
            if (newContract)
            {
                newContract = false;
                NewContractAfterDismiss?.Dispatch(false);
            }
            UIService.OpenDialog(new OpenDialogVO(Generated.ScreenIdentifierType.ContractsDialogIdentifier,
                new ContractDialogProperties { PreselectionTab = preselectedTab}));
        }

        public static void SendContract(FarmsType type)
        {
            var time = GetSendDuration(type);
            // Remaining and total are both the full send duration, so the stamp starts a fresh
            // countdown.
            SetTimerStamp(type, time, time);
            SendContractEvent?.Dispatch(type);
        }

        public static void AddImprovement(int id, int stage, bool notify)
        {
            MarketModel.AddImprovement(id, stage, notify);
        }
        
        public static void ClearImprovements(bool notify = false)
        {
            MarketModel.ClearImprovements(notify);
        }
        
        /// <summary>
        /// Reads the market outskirt for the farm currently shown, which may belong to this player
        /// or to another player.
        /// </summary>
        public static int MarketLevel => OutskirtsModel.GetLevel(FarmModel.CurrentFarmData.IsMyPlayer, OutskirtsType.Market);
        public static long MarketXp => OutskirtsModel.GetOutskirtsXp(FarmModel.CurrentFarmData.IsMyPlayer, OutskirtsType.Market);

        public static int GetLevelOfImprovement(int improvementId)
        {
            return MarketModel.GetLevelOfImprovement(improvementId);
        }

        public static int ContractCount(FarmsType type)
        {
            return MarketModel.ContractCount((int)type);
        }
	
        
        private static int GetSendDuration(FarmsType type)
        {
            MarketModel.TryGetSendDuration(type, out var time);
            return time;
        }

        public static ProgressTime GetTimeStamp(FarmsType type)
        {
            MarketModel.TryGetSendTimeStamp(type, out var timeStamp);
            return timeStamp;
        }

        private static void SetTimerStamp(FarmsType type, float remainingTime, float totalTime)
        {
             MarketModel.SetTimeStamp(type, new ProgressTime(remainingTime, totalTime));
        }
    }
}
