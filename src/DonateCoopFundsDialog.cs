/*
 * Lets the player turn coins and rubies into co-op funds, chosen in whole stacks whose sizes come
 * from balancing constants. On show it computes how many stacks the player can afford and caps
 * each picker at that and at the maximum stack size. It locks a picker when nothing is affordable,
 * or, for rubies, when the feature is restricted for a non-paying player. Donating checks the full
 * coin and ruby cost against the player inventory and then sends the stack counts to the server.
 */
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace PELSALIA.AoK
{
    public class DonateCoopFundsDialog : ADialogView
    {
        [SerializeField]
        private DonateInputOutputWidget donateDollar;
        [SerializeField]
        private DonateInputOutputWidget donateGold;

        [Header("Button Area")]
        [SerializeField]
        private Button donateButton;

        [Header("Lock Text Ids")]
        [SerializeField, LocalizedString]
        private string isNotPayUserAndLowLevelTextId;
        [SerializeField, LocalizedString]
        private string notEnoughDollar;
        [SerializeField, LocalizedString]
        private string notEnoughGold;


        /// <summary>
        /// Coins per stack and rubies per stack, read in DialogLoad; they are used as integer
        /// divisors, so they must be non-zero.
        /// </summary>
        private int dollarPerStack;
        private int goldPerStack;

        protected override void DialogLoad()
        {
            dollarPerStack = BalancingDataService.Constants.coopFundsDollarPerStack;
            goldPerStack = BalancingDataService.Constants.coopFundsGoldPerStack;            
            donateDollar.Load();
            donateGold.Load();
        }

        protected override void DialogUnload()
        {
            donateDollar.Unload();
            donateGold.Unload();
        }

        protected override void DialogShow()
        {
            donateDollar.Show();
            donateGold.Show();
            donateButton.onClick.AddListener(OnDonateButtonClicked);
            PlayerService.MyPlayerLevelChanged += OnPlayerLevelChanged;
            // Integer division floors: 2500 coins at 1000 per stack gives 2 affordable stacks.
            var affordableDollarStacks = PlayerInventoryService.GetValue(ResourcesType.Coins) / dollarPerStack;
            var affordableGoldStacks = PlayerInventoryService.GetValue(ResourcesType.Rubies) / goldPerStack;
            donateDollar.SelectedValueChanged += OnSelectedDollarValueChanged;
            donateGold.SelectedValueChanged += OnSelectedGoldValueChanged;
            SetupDonateWidgets(affordableDollarStacks, affordableGoldStacks);
            CheckPossibleLocks(affordableDollarStacks, affordableGoldStacks);
        }

        protected override void DialogHide()
        {
            donateDollar.SelectedValueChanged -= OnSelectedDollarValueChanged;
            donateGold.SelectedValueChanged -= OnSelectedGoldValueChanged;
            donateDollar.Hide();
            donateGold.Hide();
            donateButton.onClick.RemoveListener(OnDonateButtonClicked);
            PlayerService.MyPlayerLevelChanged -= OnPlayerLevelChanged;
        }

        private void CheckPossibleLocks(long affordableDollarStacks, long affordableGoldStacks)
        {
            // Coin donation locks only when not even one stack is affordable; rubies also check
            // the pay-user restriction, and that message shows the restriction level.
            var dollarLocked = affordableDollarStacks == 0;
            donateDollar.SetLock(dollarLocked, Localize.Text(notEnoughDollar, dollarPerStack));
            if (affordableGoldStacks == 0)
            {
                donateGold.SetLock(true, Localize.Text(notEnoughGold, goldPerStack));
            }
            else if (!FarmPaymentService.IsPayUser && FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.DonateCoopGoldFunds))
            {
                donateGold.SetLock(true, Localize.Text(isNotPayUserAndLowLevelTextId, FeatureRestrictionService.GetRestrictionLevel(RestrictedFeature.DonateCoopGoldFunds)));
            }
            else
            {
                donateGold.SetLock(false);
            }
        }

        private void SetupDonateWidgets(long affordableDollarStacks, long affordableGoldStacks)
        {
            // Example: 2 affordable stacks with a maximum stack size of 10 caps the coin picker at
            // 2; each picker starts at 0.
            var maxDollarValue = Math.Min(BalancingDataService.Constants.coopFundMaxStackSize, affordableDollarStacks);
            var maxGoldValue = Math.Min(BalancingDataService.Constants.coopFundMaxStackSize, affordableGoldStacks);
            var dollarSprite = ResourcesType.Coins.GetSpriteName();
            var goldSprite = ResourcesType.Rubies.GetSpriteName();
            var fundsSprite = ResourcesType.CoopFunds.GetSpriteName();
            donateDollar.Setup(0, maxDollarValue, 0, dollarSprite, fundsSprite);
            donateGold.Setup(0, maxGoldValue, 0, goldSprite, fundsSprite);
        }

        private void OnDonateButtonClicked()
        {
            var dollarInput = donateDollar.GetSelectedValue();
            var goldInput = donateGold.GetSelectedValue();

            // With nothing selected, the dialog just closes without a check or server call.
            if (dollarInput > 0 || goldInput > 0)
            {
                // Costs are in resource units: 3 coin stacks at 1000 per stack require 3000 coins,
                // and a zero entry is still included for an unused resource.
                var parameters = new ResourceRequirementsParameters(new costType[] { new costType() { amount = (int)dollarInput * dollarPerStack, amountSpecified = true, resourceId = (int)ResourcesType.Coins, resourceIdSpecified = true }, new costType() { amount = (int)goldInput * goldPerStack, amountSpecified = true, resourceId = (int)ResourcesType.Rubies, resourceIdSpecified = true } }, PlayerInventoryService.InventoryProvider);
                ResourceCheckerService.CheckResourceRequirements(parameters.WithSuccessCallback(() =>
                {
                    // The server receives stack counts, not resource amounts; Convert.ToInt32
                    // throws if a count exceeds the int range.
                    DonateToCoopServerAction.Send(PlayerService.MyPlayerId, CoopService.MyCoopId, Convert.ToInt32(dollarInput), Convert.ToInt32(goldInput), null, null);
                    CloseDialog();
                }));
            }
            else
            {
                CloseDialog();
            }           
        }

        private void OnPlayerLevelChanged(int newPlayerLevel)
        {
            // Locks are re-evaluated with the same affordability math used in DialogShow.
            var affordableDollarStacks = PlayerInventoryService.GetValue(ResourcesType.Coins) / dollarPerStack;
            var affordableGoldStacks = PlayerInventoryService.GetValue(ResourcesType.Rubies) / goldPerStack;
            CheckPossibleLocks(affordableDollarStacks, affordableGoldStacks);
        }

        private void OnSelectedDollarValueChanged(SelectedValueChangedVO vo)
        {
            // Both texts scale with the chosen stack count: 3 stacks show 3 times dollarPerStack
            // coins and 3 times the per-stack fund value from BuffProvider.
            var dollaValueString = Localize.Number(dollarPerStack * vo.NewValue);
            var fundsString = Localize.Number(BuffProvider.GetDollarToFund() * vo.NewValue);
            donateDollar.SetTexts(dollaValueString, fundsString);
        }

        private void OnSelectedGoldValueChanged(SelectedValueChangedVO vo)
        {
            var costString = Localize.Number(goldPerStack * vo.NewValue);
            var fundsString = Localize.Number(BuffProvider.GetGoldToFund() * vo.NewValue);
            donateGold.SetTexts(costString, fundsString);
        }
    }
}
