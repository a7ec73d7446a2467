/*
 * Checks a list of costs against an inventory, collects shortfalls into a ResourceCheckerResult,
 * then opens a dialog or runs the success callback. Special currencies go into dedicated fields.
 * Other resources go into lists, split by whether balancing data marks them as offer-only. With
 * nothing missing, a ruby cost at or above the gold confirmation threshold opens a confirmation
 * dialog; smaller costs dispatch the success callback directly. With shortfalls, an advisor dialog
 * or an insufficient-funds dialog opens when allowed. Dialogs are keyed by a unique id that
 * defaults to "Default", and CloseMenu uses that id to close them.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK {
    using Core.Localization;

    public static class ResourceCheckerService {

        /// <summary>
        /// The id must match the uniqueId given to the check, which also becomes "Default" when
        /// left empty, or these dialogs stay open.
        /// </summary>
        public static void CloseMenu(string uniqueId = "Default") {
            UIService.CloseDialog(new ScreenIdentifier("AdvisorDialog", uniqueId));
            UIService.CloseDialog(new ScreenIdentifier("InsufficientFundsDialog", uniqueId));
            UIService.CloseDialog(new ScreenIdentifier("ConfirmationDialog", uniqueId));
        }

        /// <summary>
        /// Free storage bounds the result. With includeCurrencyCheck and a buy price in another
        /// resource, the affordable count also caps it. Example: 50 free, 120 currency and price 10
        /// give min(50, 12) = 12.
        /// </summary>
        public static long GetBuyableResourceAmount(ResourcesType resourceType, bool includeCurrencyCheck) {
            long freeStorage = PlayerInventoryService.GetFreeStorageCapacity(resourceType);
            if(freeStorage <= 0) {
                return 0;
            }
            if(!includeCurrencyCheck) {
                return freeStorage;
            }

            resourceType resourceData = BalancingDataModel.GetBalancingData<resourceType>((int)resourceType);
            buyValueType buyValue = resourceData.buyValue;
            if(buyValue.resourceIdSpecified) {
                long currencyStorage = PlayerInventoryModel.GetValue((ResourcesType)buyValue.resourceId);
                return System.Math.Min(freeStorage, currencyStorage / buyValue.amount);
            }else {
                return freeStorage;
            }
        }

        /// <summary>
        /// The result is limited by the stock held and by free storage for the currency received.
        /// Example: 30 held, 100 free currency and 5 per unit give min(20, 30) = 20. No stock, no
        /// sell currency or a full currency store gives 0.
        /// </summary>
        public static long GetSellableResourceAmount(ResourcesType resourceType) {
            long collectedStorage = PlayerInventoryModel.GetValue(resourceType);
            if(collectedStorage <= 0) {
                return 0;
            }

            resourceType resourceData = BalancingDataModel.GetBalancingData<resourceType>((int)resourceType);
            sellValueType sellValue = resourceData.sellValue;
            if(!sellValue.resourceIdSpecified) {
                return 0;
            }

            long currencyStorage = PlayerInventoryService.GetFreeStorageCapacity((ResourcesType)sellValue.resourceId);
            if(currencyStorage <= 0) {
                return 0;
            }
            // A sell amount of 0 returns 0 rather than dividing.
            return sellValue.amount == 0 ? 0 : System.Math.Min(currencyStorage / sellValue.amount, collectedStorage);
        }

        /// <summary>
        /// Unpacks the parameter struct and turns the two DialogDisplay flags into separate
        /// booleans.
        /// </summary>
        public static ResourceCheckerResult CheckResourceRequirements(ResourceRequirementsParameters requirements) {
            return CheckResourceRequirements(
                requirements.Costs,
                requirements.InventoryProvider,
                requirements.SuccessCallback,
                requirements.CancelCallback,
                (requirements.DialogDisplay & ResourceCheckDialogDisplay.ShowConfirmGoldDialog) != 0,
                (requirements.DialogDisplay & ResourceCheckDialogDisplay.ShowMissingResourcesDialog) != 0,
                requirements.UniqueId,
                requirements.Multiplier
            );
        }

        /// <summary>
        /// Returns null both when nothing is missing and when no inventory provider is given; in
        /// the second case it logs an error first.
        /// </summary>
        static ResourceCheckerResult CheckResourceRequirements(IList<costType> costs, IInventoryProvider inventoryProvider, System.Action successCallback = null, System.Action cancelCallback = null, bool showConfirmGoldDialog = true, bool showMissingResourcesDialog = true, string uniqueId = null, int multiplier = 1) {

            if (inventoryProvider == null) {
                GGLog.LogError($"No inventory provider has been set! Can't check missing resources.", LogMessageType.Coop);
                return null;
            }

            ResourceCheckerResult missingResources = null;
            // Sum of ruby costs, counted whether or not they are affordable; it is compared later
            // with the confirmation threshold.
            int paidAmount = 0;
            // Amounts already required per resource by earlier entries of the cost list.
            Dictionary<int, long> requiredSoFar = new Dictionary<int, long>();

            // Normalizes the id so the dialogs match the "Default" key that CloseMenu uses by
            // default.
            if (string.IsNullOrEmpty(uniqueId)) {
                uniqueId = "Default";
            }

            for (int i = 0; i < costs.Count; i++) {
                costType cost = costs[i];

                // Null entries, and entries lacking either a resource id or an amount, are skipped
                // and never count as missing.
                if (cost == null) {
                    continue;
                }

                if (!cost.resourceIdSpecified || !cost.amountSpecified) {
                    continue;
                }

                long inventoryAmount = inventoryProvider.GetValue((ResourcesType)cost.resourceId);
                long alreadyRequired;
                // TryGetValue leaves alreadyRequired at 0 for a resource not yet seen. Example:
                // costs Wood 5 then Wood 3 with 6 in stock. The first passes (5 ≤ 6); the second
                // sees 6 - 5 = 1 available and records a shortfall of 2.
                requiredSoFar.TryGetValue(cost.resourceId, out alreadyRequired);
                // Stock already claimed by earlier entries of the same resource is not available again.
                inventoryAmount -= alreadyRequired;
                // The multiplier scales each entry: amount 4 with multiplier 2 requires 8, and
                // requiredSoFar tracks that scaled amount.
                int requiredAmount = cost.amount * multiplier;
                requiredSoFar[cost.resourceId] = alreadyRequired + requiredAmount;

                if (cost.resourceId == (int)ResourcesType.Rubies) {
                    paidAmount += requiredAmount;
                }

                // Affordable entries stop here. The result object is created only on the first
                // shortfall, so it stays null when everything is affordable.
                if (requiredAmount <= inventoryAmount) {
                    continue;
                }

                if (missingResources == null) {
                    missingResources = new ResourceCheckerResult();
                }

                // For each special currency, the first shortfall stores the gap to the available
                // stock. Each later shortfall of the same currency adds its full scaled amount.
                if (cost.resourceId == (int)ResourcesType.Rubies) {
                    if (missingResources.missingGold > 0) {
                        missingResources.missingGold += requiredAmount;
                    }
                    else {
                        missingResources.missingGold = requiredAmount - inventoryAmount;
                    }
                }
                else if (cost.resourceId == (int)ResourcesType.LoyaltyPoints) {
                    if (missingResources.missingLp > 0) {
                        missingResources.missingLp += requiredAmount;
                    }
                    else {
                        missingResources.missingLp = requiredAmount - inventoryAmount;
                    }
                }
                else if (cost.resourceId == (int)ResourcesType.TournamentCoins) {
                    if (missingResources.missingTournamentCoints > 0) {
                        missingResources.missingTournamentCoints += requiredAmount;
                    }
                    else {
                        missingResources.missingTournamentCoints = requiredAmount - inventoryAmount;
                    }
                }
                else if (cost.resourceId == (int)ResourcesType.LuckyCoins) {
                    if (missingResources.missingPawPrints > 0) {
                        missingResources.missingPawPrints += requiredAmount;
                    }
                    else {
                        missingResources.missingPawPrints = requiredAmount - inventoryAmount;
                    }
                }
                else if (cost.resourceId == (int)ResourcesType.CoopFunds) {
                    if (missingResources.missingCoopFunds > 0) {
                        missingResources.missingCoopFunds += requiredAmount;
                    }
                    else {
                        missingResources.missingCoopFunds = requiredAmount - inventoryAmount;
                    }
                }
                else {
                    // Other resources are routed by the balancing data's onlyFromOfferSpecified
                    // flag, either into the offer-only lists or into the regular lists.
                    resourceType resourceType = BalancingDataService.GetBalancingData<resourceType>(cost.resourceId);

                    if (resourceType.onlyFromOfferSpecified) {
                        if (missingResources.missingOfferOnly == null) {
                            missingResources.missingOfferOnly = new List<ResourcesType>(1) { (ResourcesType)cost.resourceId };
                            missingResources.missingOfferOnlyValues = new List<long>(1) { requiredAmount - inventoryAmount };
                        }
                        else {
                            // Looking up by type keeps each resource once. A repeat adds its full
                            // scaled amount at the same index, and a new resource appends its gap,
                            // so both lists stay the same length.
                            int listId = missingResources.missingOfferOnly.IndexOf((ResourcesType)cost.resourceId);
                            if (listId > -1) {
                                missingResources.missingOfferOnlyValues[listId] += requiredAmount;
                            }
                            else {
                                missingResources.missingOfferOnly.Add((ResourcesType)cost.resourceId);
                                missingResources.missingOfferOnlyValues.Add(requiredAmount - inventoryAmount);
                            }
                        }
                    }
                    else {
                        if (missingResources.missingResources == null) {
                            missingResources.missingResources = new List<ResourcesType>(1) { (ResourcesType)cost.resourceId };
                            missingResources.missingResourcesValues = new List<long>(1) { requiredAmount - inventoryAmount };
                        }
                        else {
                            int listId = missingResources.missingResources.IndexOf((ResourcesType)cost.resourceId);
                            if (listId > -1) {
                                missingResources.missingResourcesValues[listId] += requiredAmount;
                            }
                            else {
                                missingResources.missingResources.Add((ResourcesType)cost.resourceId);
                                missingResources.missingResourcesValues.Add(requiredAmount - inventoryAmount);
                            }
                        }
                    }
                }
            }

            // With nothing missing, the confirmation dialog replaces the direct success call only
            // when ruby spend reaches GoldConfirmationValue and the flag allows it. The dialog's
            // buttons then run the callbacks.
            if (missingResources == null) {
                if (paidAmount >= BalancingDataService.GoldConfirmationValue && showConfirmGoldDialog) {
                    ShowConfirmCostDialog(paidAmount, successCallback, cancelCallback, uniqueId);
                }
                else {
                    successCallback.Dispatch();
                }
            }
            else {
                // With shortfalls and this flag off, no dialog opens and the success callback is
                // not run; the caller gets only the returned result.
                if (showMissingResourcesDialog) {
                    ShowMissingResourcesDialog(missingResources, successCallback, uniqueId);
                }
            }

            return missingResources;
        }

        /// <summary>
        /// Shows the ruby amount with no decimals. Confirm runs successCallback; close and cancel
        /// both run cancelCallback.
        /// </summary>
        static void ShowConfirmCostDialog(int goldAmount, System.Action successCallback = null, System.Action cancelCallback = null, string uniqueId = "Default"){

            UIService.OpenDialog(new OpenDialogVO(
                new ScreenIdentifier("ConfirmationDialog", uniqueId),
                new ConfirmationDialogProperties {
                    HeaderText = Localize.Text("spendGoldConfDialog_title"),
                    BodyText = Localize.Text("spendGoldConfDialog_desc", Localize.Number(goldAmount, 0)),
                    IsCloseButtonVisible = true,
                    IsConfirmButtonVisible = true,
                    ConfirmAction = successCallback,
                    CloseAction = cancelCallback,
                    CancelAction = cancelCallback,
                    IsCancelButtonVisible = true,
                },
            DialogPriority.Foreground));
        }


        /// <summary>
        /// Missing loyalty points, tournament coins, lucky coins or coop funds open the advisor
        /// dialog. They are checked in that order, so only the first missing one is explained. Any
        /// other shortfall opens the insufficient-funds dialog with the whole result.
        /// </summary>
        static void ShowMissingResourcesDialog(ResourceCheckerResult result, System.Action callback, string uniqueId = "Default") {
            if (result.missingLp > 0 || result.missingTournamentCoints > 0 || result.missingPawPrints > 0 || result.missingCoopFunds > 0) {
                string headerText;
                string contentText;
                AdvisorShowMeType showMeType;

                if (result.missingLp > 0) {
                    headerText = Localize.Text("help_notEnoughLoyaltyPoints_title");
                    contentText = Localize.Text("help_notEnoughLoyaltyPoints_desc");
                    // The show-me link points to loyalty only when the player has a coop.
                    showMeType = CoopService.PlayerHasCoop() ? AdvisorShowMeType.Loyalty : AdvisorShowMeType.None;
                }
                else if (result.missingTournamentCoints > 0) {
                    headerText = Localize.Text("help_notEnoughTournamentCoins_title");
                    contentText = Localize.Text("help_notEnoughTournamentCoins_desc");
                    showMeType = AdvisorShowMeType.Tournament;
                }
                else if (result.missingPawPrints > 0) {
                    headerText = Localize.Text("help_notEnoughLuckyCoins_title");
                    contentText = Localize.Text("help_notEnoughLuckyCoins_desc");
                    showMeType = AdvisorShowMeType.PawPrints;
                }else if(result.missingCoopFunds > 0) {
                    headerText = Localize.Text("help_notEnoughCoopFunds_title");
                    contentText = Localize.Text("help_notEnoughCoopFunds_desc");
                    showMeType = AdvisorShowMeType.CoopFunds;
                }
                else {
                    headerText = Localize.Text("help_notEnoughRoyalCoupons_title");
                    contentText = Localize.Text("help_notEnoughRoyalCoupons_desc");
                    showMeType = AdvisorShowMeType.SpecialCoupons;
                }

                // The picture and name come from the default advisor character in balancing data.
                characterType advisor = BalancingDataService.GetBalancingData<characterType>(Configurations.FarmAssetConfiguration.DefaultAdvisorCharacterId);

                UIService.OpenDialog(new OpenDialogVO(
                    new ScreenIdentifier("AdvisorDialog", uniqueId),
                    new AdvisorProperties
                    {
                        Anchor = AnchorPresets.BottomLeft,
                        AnchoredPosition = new UnityEngine.Vector2(516, 0),
                        Size = new UnityEngine.Vector3(-1, 1, 1),
                        PointerDirection = QuestIntroPointerDirectionType.Left,
                        InputDelay = 0.3f,
                        Advisor = new AdvisorTechingVO {
                            AdvisorPicName = advisor.fullBodyAsset,
                            HeaderText = headerText,
                            ContentText = contentText,
                            CharacterName = Localize.Text(advisor.locakey)
                        },
                        ShowMeType = showMeType
                    },
                    DialogPriority.Foreground));
            }
            else {
                // Reached when only rubies or ordinary or offer-only resources are missing. The
                // dialog gets the full result and the callback as SuccessBuyAction.
                UIService.OpenDialog(new OpenDialogVO(
                    new ScreenIdentifier("InsufficientFundsDialog", uniqueId),
                new InsufficientFundsDialogProperties { CheckerResult = result, SuccessBuyAction = callback },
                DialogPriority.Foreground));
            }
        }
    }
}
