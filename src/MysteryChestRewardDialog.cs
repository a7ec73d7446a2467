/*
 * Result dialog after a mystery chest purchase, showing the granted rewards and offering to buy
 * again or to collect. Rewards that were turned into snippets appear after the regular ones, with
 * a note of their snippet value. Repeat checks the player's resources against the package cost
 * times the amount, buys the same package again through BuyPackageServerAction, and drops the
 * current rewards once the purchase succeeds. Collect drops the rewards and closes the dialog.
 * Button listeners exist only between DialogShow and DialogHide.
 */
using PELSALIA.AoK.Generated.Balancing;
using System.Collections.Generic;
using Core.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class MysteryChestRewardDialog : ADialogView<MysteryChestRewardProperties>
    {
        [SerializeField] private Button repeatButton;
        [SerializeField] private Button collectButton;
        [SerializeField] private TMPro.TMP_Text costText;
        [SerializeField] private Image costImage;
        [SerializeField, LocalizedString] private string duplicatedPictureText;

        [SerializeField] private MysteryChestRewardWidget[] rewardWidgets;
       
        protected override void DialogShow()
        {
            base.DialogShow();

            repeatButton.onClick.AddListener(OnRepeatButtonPressed);
            collectButton.onClick.AddListener(OnCollectButtonPressed);
        }

        protected override void DialogHide()
        {
            base.DialogHide();

            repeatButton.onClick.RemoveListener(OnRepeatButtonPressed);
            collectButton.onClick.RemoveListener(OnCollectButtonPressed);
        }

        private void OnRepeatButtonPressed()
        {
            // The check uses the package id and amount from the base dialog's oldProperties, and
            // the purchase happens only if OnCheckSuccess is called.
            ResourceCheckerService.CheckResourceRequirements(
                new ResourceRequirementsParameters(
                        GetCostType(oldProperties.PackageId, oldProperties.PackageAmount), PlayerInventoryService.InventoryProvider)
                    .WithSuccessCallback(OnCheckSuccess));
        }

        /// <summary>
        /// Only the first cost entry of the package counts. Its amount is multiplied by the number
        /// of packages, so a cost of 50 with an amount of 3 gives 150.
        /// </summary>
        private static costType GetCostType(int id, int amount)
        {
            var package = BalancingDataService.GetBalancingData<packageType>(id);

            var result = new costType
            {
                resourceIdSpecified = true,
                amountSpecified = true,
                resourceId = package.cost[0].resourceId,
                amount = package.cost[0].amount*amount
            };
            return result;
        }

        private void OnCheckSuccess()
        {
            BuyPackageServerAction.Send(oldProperties.PackageId, oldProperties.PackageAmount, delegate
            {
                // After a repeat purchase, the rewards dropped are the ones already shown, taken
                // from oldProperties and tagged with this dialog's identifier. The dialog stays
                // open.
                DropRewards("MysteryChestRewardDialog");
            });   
        }

        private void OnCollectButtonPressed()
        {
            DropRewards("ShopDialog");
            CloseDialog();
        }
        
        private void DropRewards(string identifier)
        {
            foreach (var reward in oldProperties.Rewards)
            {
                RewardPelletsService.DropPellet(reward.PicName, reward.Amount, identifier);
            }

            // Converted rewards are paid out as snippets: the picture's snippetsValue times the
            // reward amount, so 20 and 2 give 40.
            foreach (var reward in oldProperties.ConvertedRewards)
            {
                var profilePictureType = BalancingDataService.GetBalancingData<profilePictureType>(reward.TypeId);
                RewardPelletsService.DropPellet(ResourcesType.Snippets.GetSpriteName(), profilePictureType.snippetsValue*reward.Amount, identifier);
            }
        }
        
        protected override void PropertiesUpdated(MysteryChestRewardProperties newProperties)
        {
            base.PropertiesUpdated(newProperties);

            // Example: 2 rewards, 3 converted rewards and 6 widgets give slots 0 and 1 to the
            // rewards, slots 2 to 4 to converted entries 0 to 2, and clear slot 5. Regular rewards
            // pass no name, which hides the speech bubble.
            var totalRewardCount = newProperties.Rewards.Count;
            var totalConvertedCount = newProperties.ConvertedRewards.Count;
            
            // Each widget slot i shows Rewards[i] first. Converted rewards fill the slots after
            // the last entry of Rewards, in their own order.
            for (var i = 0; i < rewardWidgets.Length; i++)
            {
                var widget = rewardWidgets[i];
                if (totalRewardCount > i)
                {
                    var reward = newProperties.Rewards[i];
                    widget.Setup(reward.PicName, null, reward.Description);
                }else if (totalConvertedCount > i - totalRewardCount)
                {
                    var converted = newProperties.ConvertedRewards[i - totalRewardCount];
                    var data = BalancingDataService.GetBalancingData<profilePictureType>(converted.TypeId);
                    widget.Setup(converted.PicName, Localize.Text(duplicatedPictureText, data.snippetsValue * converted.Amount), converted.Description);
                }
                else
                {
                    widget.Clear();
                }
            }
            
            var cost = GetCostType(newProperties.PackageId, newProperties.PackageAmount);
            var type = (ResourcesType)cost.resourceId;
            var currentResource = PlayerInventoryService.GetValue(type);
            var requiredResource = cost.amount;
            // The cost text switches to the negative material when the player holds less than the
            // required amount. The current and required amounts are both passed to the
            // value_proportional_value text.
            costText.fontSharedMaterial = currentResource < requiredResource
                ? Configurations.FarmAssetConfiguration.NegativeArialMaterial
                : Configurations.FarmAssetConfiguration.PositiveArialMaterial;
            
            SpriteService.ApplySprite(type.GetSpriteName(), ref costImage);
            costText.text = Localize.Text("value_proportional_value", 
                Localize.Number(currentResource, 0), Localize.Number(requiredResource, 0));
        }

    }

    public class MysteryChestRewardProperties : IUIProperties
    {
        public List<GrantRewardVO> Rewards { get; set; }
        public List<GrantRewardVO> ConvertedRewards { get; set; }
        public int PackageId { get; set; }
        public int PackageAmount { get; set; }

    }
}
