/*
 * Tells the player why something can't be afforded and offers a way out. PropertiesUpdated chooses
 * one of three modes from the ResourceCheckerResult: missing gold, missing offer-only items, or
 * ordinary missing resources. It fills the texts, the buttons and the missing-resource widgets for
 * that mode and stores the mode in dialogStatus. In the first two modes the gold button opens the
 * payment shop; for ordinary resources it checks the gold price and buys the missing amounts
 * through a server action. The show-me button leads to where a missing resource can be obtained.
 * Both buttons depend on the state that PropertiesUpdated left behind.
 */
using System.Collections.Generic;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class InsufficientFundsDialog : ADialogView<InsufficientFundsDialogProperties>
    {
        /// <summary>
        /// Slots are filled from index 0 and the rest are hidden, so the array length caps how many
        /// missing resources can be listed.
        /// </summary>
        [SerializeField] private AttributeWidget[] missingResourcesWidgets;
        [SerializeField] private TMPro.TMP_Text descriptionText;
        [SerializeField] private TMPro.TMP_Text buttonText;
        [SerializeField] private BuyWithResourceWidget goldCost;
        [SerializeField] private Button showMeButton;
        [SerializeField] private GameObject costContainer;

        [SerializeField] [LocalizedString] private string textIdTitleGold;
        [SerializeField] [LocalizedString] private string textIdDescGold;
        [SerializeField] [LocalizedString] private string textIdButtonGold;

        [SerializeField] [LocalizedString] private string textIdTitleDollar;
        [SerializeField] [LocalizedString] private string textIdDescDollar;
        [SerializeField] [LocalizedString] private string textIdButtonDollar;

        [SerializeField] [LocalizedString] private string textIdTitleOfferOnly;
        [SerializeField] [LocalizedString] private string textIdDescOfferOnly;
        [SerializeField] [LocalizedString] private string textIdButtonOfferOnly;

        /// <summary>
        /// Resource id treated as gold, both for the price widget and for balancing lookups.
        /// </summary>
        private const int kGoldResourceId = 2;

        /// <summary>
        /// The possible values of dialogStatus. PropertiesUpdated picks one, and it decides both
        /// what the gold button does and how missing resources are listed.
        /// </summary>
        private const int kDialogStatusResources = 0;
        private const int kDialogStatusOfferOnly = 1;
        private const int kDialogStatusGold = 2;

        /// <summary>
        /// Holds the first missing offer-only item in offer-only mode and ResourcesType.None
        /// otherwise. It is passed on to the payment dialog.
        /// </summary>
        private ResourcesType missingResource;

        private int dialogStatus;

        private readonly ShowMeObtainResources showMeObtainResources = new ShowMeObtainResources();

        private readonly SpecialShowMeResourcesFilter specialShowMeResourcesFilter =
            new SpecialShowMeResourcesFilter();

        #region APopupView implementation

        /// <summary>
        /// Handlers are attached once on load and removed on unload, so they stay attached across
        /// repeated show and hide cycles.
        /// </summary>
        protected override void DialogLoad()
        {
            goldCost.Init();
            goldCost.ButtonClicked += OnGoldButtonClicked;
            showMeButton.onClick.AddListener(OnShowMeButtonClicked);
        }

        protected override void DialogUnload()
        {
            goldCost.ButtonClicked -= OnGoldButtonClicked;
            showMeButton.onClick.RemoveListener(OnShowMeButtonClicked);
            // Clears any show-me state prepared for the last set of properties.
            showMeObtainResources.Reset();
        }

        protected override void DialogHide()
        {
            // Closes any tooltip info box still open when the dialog hides.
            TooltipService.HideInfoBox();
        }

        #endregion

        #region Button callbacks

        private void OnGoldButtonClicked()
        {
            // In gold and offer-only modes, all dialogs are closed first. The payment dialog then
            // opens with a click source that matches the mode.
            if (dialogStatus != kDialogStatusResources)
            {
                UIService.CloseAllDialogs();

                FarmPaymentService.OpenPaymentDialog(
                    dialogStatus == kDialogStatusGold ? ShopClickSource.MissingGold : ShopClickSource.MissingOfferOnlyItem,
                    false,
                    DialogPriority.Foreground,
                    missingResource);
            }
            else
            {
                // For ordinary missing resources, the price comes from GetGoldCost and is checked
                // against the player's inventory, with OnGoldCheckSuccess as the success callback.
                costType costType = new costType
                {
                    amountSpecified = true,
                    resourceIdSpecified = true,

                    amount = GetGoldCost(oldProperties.CheckerResult),
                    resourceId = kGoldResourceId,
                };

                ResourceCheckerService.CheckResourceRequirements(
                    new ResourceRequirementsParameters(costType, PlayerInventoryService.InventoryProvider)
                        .WithSuccessCallback(OnGoldCheckSuccess));
            }
        }

        private void OnGoldCheckSuccess()
        {
            // Sends the missing types and amounts from the stored checker result to the server,
            // then runs the caller's success action and closes the dialog.
            BuyProductsByGoldServerAction.Send(PlayerService.MyPlayerId, oldProperties.CheckerResult.missingResources, oldProperties.CheckerResult.missingResourcesValues);

            oldProperties.SuccessBuyAction.Dispatch();
            CloseDialog();
        }

        #endregion

        protected override void PropertiesUpdated(InsufficientFundsDialogProperties newProperties)
        {
            // Reset first, so a value left from an earlier offer-only call can't carry over into
            // another mode.
            missingResource = ResourcesType.None;

            ResourceCheckerResult result = newProperties.CheckerResult;

            // Modes are checked in priority order: missing gold wins over offer-only items, which
            // win over ordinary resources.
            if (result.missingGold > 0)
            {
                dialogStatus = kDialogStatusGold;

                SetTitleText(Localize.Text(textIdTitleGold));
                descriptionText.text = Localize.Text(textIdDescGold);
                buttonText.text = Localize.Text(textIdButtonGold);

                // In gold mode the price row is hidden and show-me is disabled, leaving only the
                // button that leads to the shop.
                costContainer.SetActive(false);
                goldCost.ChangeButtonVisibility(true);
                showMeButton.gameObject.Enable(false);
            }
            else if (result.missingOfferOnly != null)
            {
                dialogStatus = kDialogStatusOfferOnly;

                SetTitleText(Localize.Text(textIdTitleOfferOnly));
                descriptionText.text = Localize.Text(textIdDescOfferOnly);
                buttonText.text = Localize.Text(textIdButtonOfferOnly);

                costContainer.SetActive(false);

                // Only the first missing offer-only item is handed to the shop.
                missingResource = result.missingOfferOnly[0];
                goldCost.ChangeButtonVisibility(true);
                showMeButton.gameObject.Enable(false);
            }
            else
            {
                dialogStatus = kDialogStatusResources;

                SetTitleText(Localize.Text(textIdTitleDollar));
                descriptionText.text = Localize.Text(textIdDescDollar);
                buttonText.text = Localize.Text(textIdButtonDollar);

                costContainer.SetActive(true);

                // This local shadows the widget field, which is why the widget is reached through
                // this.goldCost.
                int goldCost = GetGoldCost(result);
                this.goldCost.Setup(kGoldResourceId, goldCost);

                // A price of 0 or less hides the buy button. GetGoldCost returns -1 when a
                // gold-priced resource lacks a positive gold amount.
                this.goldCost.ChangeButtonVisibility(goldCost > 0);

                if (goldCost <= 0)
                {
                    // Replaces the description set just above with an alternative text for the
                    // case where no gold price is offered.
                    descriptionText.text = Localize.Text("notEnoughResourcesDialog_desc2");
                }

                IList<ResourcesType> nonSpecialResources;
                var specialResourceShowUp =
                    specialShowMeResourcesFilter.Filter(result.missingResources, out nonSpecialResources);

                // If every missing resource is special, the button is enabled and a click opens
                // the special show-me for the first one. Otherwise the regular show-me is prepared
                // from the non-special resources, and the button is enabled only if it can show
                // something.
                if (specialResourceShowUp ==
                    SpecialShowMeResourcesFilter.FilterResult.AllElementsWereFiltered)
                {
                    showMeObtainResources.Reset();
                    showMeButton.gameObject.Enable(true);
                }
                else
                {
                    showMeObtainResources.Init(nonSpecialResources);
                    showMeButton.gameObject.Enable(showMeObtainResources.CanShowMe());
                }
            }

            ShowMissingResources(result);
        }

        private void ShowMissingResources(ResourceCheckerResult result)
        {
            // i is shared by all branches, so after filling it points at the first unused slot for
            // HideUnusedSlots.
            int i = 0;

            if (dialogStatus == kDialogStatusGold)
            {
                resourceType goldData =
                    BalancingDataService.GetBalancingData<resourceType>(kGoldResourceId);
                missingResourcesWidgets[i].SetTooltipText(Localize.Text(goldData.descLocakey));
                // Gold mode fills exactly one slot with the missing gold amount, which leaves i at
                // 1.
                missingResourcesWidgets[i++].Setup(FarmAssetConfiguration.GetResourceNameFromId(kGoldResourceId),
                    Localize.Number(result.missingGold));
            }
            else if (dialogStatus == kDialogStatusOfferOnly)
            {
                int offerOnlyCount = result.missingOfferOnly.Count;

                // Entries beyond the number of widgets are logged and dropped, so indexing never
                // runs past the array.
                if (missingResourcesWidgets.Length < offerOnlyCount)
                {
                    GGLog.LogWarning(
                        "Can't display all missing resources! Not enough space! Resources to display: " +
                        offerOnlyCount, LogMessageType.GamePlay);
                    offerOnlyCount = missingResourcesWidgets.Length;
                }

                // Types and amounts come from parallel lists: missingOfferOnly[i] pairs with
                // missingOfferOnlyValues[i].
                for (i = 0; i < offerOnlyCount; i++)
                {
                    resourceType resourceType = BalancingDataService.GetBalancingData<resourceType>((int)result.missingOfferOnly[i]);
                    missingResourcesWidgets[i].Setup(
                        FarmAssetConfiguration.GetResourceNameFromId((int) result.missingOfferOnly[i]),
                        Localize.Number(result.missingOfferOnlyValues[i]));
                    missingResourcesWidgets[i].SetTooltipText(Localize.Text(resourceType.descLocakey));
                }
            }
            else
            {
                // Same capping and pairing as the offer-only branch, this time using
                // missingResources and missingResourcesValues.
                int resourceCount = result.missingResources.Count;

                if (missingResourcesWidgets.Length < resourceCount)
                {
                    GGLog.LogWarning(
                        "Can't display all missing resources! Not enough space! Resources to display: " +
                        resourceCount, LogMessageType.GamePlay);
                    resourceCount = missingResourcesWidgets.Length;
                }

                for (i = 0; i < resourceCount; i++)
                {
                    resourceType resourceType =
                        BalancingDataService.GetBalancingData<resourceType>((int)result.missingResources[i]);

                    missingResourcesWidgets[i].Setup(
                        FarmAssetConfiguration.GetResourceNameFromId((int)result.missingResources[i]),
                        Localize.Number(result.missingResourcesValues[i]));
                    missingResourcesWidgets[i].SetTooltipText(Localize.Text(resourceType.descLocakey));
                }
            }

            // Example: with 5 widgets and 2 entries filled, slots 2 to 4 are deactivated.
            HideUnusedSlots(i, missingResourcesWidgets);
        }

        /// <summary>
        /// Deactivates every entry from startIndex to the end. A startIndex at or past Count does
        /// nothing.
        /// </summary>
        private static void HideUnusedSlots(int startIndex, IReadOnlyList<AttributeWidget> array)
        {
            for (int i = startIndex; i < array.Count; i++)
            {
                array[i].SetActive(false);
            }
        }

        /// <summary>
        /// Gold mode returns the missing gold directly. Otherwise the method adds up gold amount
        /// times missing amount for each resource whose gold value is priced in gold, skips
        /// resources priced in another id, and rounds any fractional total up. It returns -1 as
        /// soon as a gold-priced resource has no positive amount. Example: 3 of one resource at 2
        /// gold plus 5 of another at 1 gold gives 11.
        /// </summary>
        private int GetGoldCost(ResourceCheckerResult result)
        {
            if (dialogStatus == kDialogStatusGold)
                return (int) result.missingGold;

            int count = result.missingResources.Count;

            double sum = 0;

            for (int i = 0; i < count; i++)
            {
                ResourcesType missingResource = result.missingResources[i];
                long missingValue = result.missingResourcesValues[i];

                resourceType data = BalancingDataService.GetBalancingData<resourceType>((int)missingResource);
                goldValueType goldValue = data.goldValue;

                if (goldValue.resourceId == kGoldResourceId)
                {
                    if (!goldValue.amountSpecified || goldValue.amount <= 0)
                        return -1;

                    sum += goldValue.amount * missingValue;
                }
            }

            return (int) System.Math.Ceiling(sum);
        }

        private void OnShowMeButtonClicked()
        {
            // Reads the result stored by the last Filter call in PropertiesUpdated, so the click
            // matches the current properties.
            if (specialShowMeResourcesFilter.LastFilterResult ==
                SpecialShowMeResourcesFilter.FilterResult.AllElementsWereFiltered)
            {
                IList<ResourcesType> elements = specialShowMeResourcesFilter.LastFilteredElements;
                SpecialShowMeResourcesFilter.OpenShowMeForSpecialResource(elements[0]);
            }
            else
                showMeObtainResources.RunShowMe();
        }
    }
}
