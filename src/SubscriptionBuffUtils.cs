/*
 * Works out the extra amount that the player's Offer-context Revenue buff adds on the main farm
 * for target id 2, and wraps such an amount into a PaymentOfferRewardVO for display.
 */
namespace PELSALIA.AoK
{
 
    public static class SubscriptionBuffUtils
    {
        public static int GetRewardBonusGoldBuffValue(int originalValue)
        {
            var gameBuff = BuffService.GetGameBuff(Generated.Protobuf.BuffContextType.Offer,
                                                   Generated.Protobuf.BuffHierarchyType.Player,
                                                   Generated.Balancing.FarmsType.MainFarm,
                                                   Generated.Protobuf.BuffTargetType.Revenue,
                                                   2, true);
            // Only the difference is returned: if the buff turns 100 into 120 the result is 20,
            // and a neutral buff gives 0.
            var boostedValue = gameBuff.ApplyTo(originalValue);
            var bonusValue = boostedValue - originalValue;
            return bonusValue;
        }
        
        public static PaymentOfferRewardVO CreateRewardVOForBonusGoldBuff(int buffValue)
        {
            // The icon is looked up with the same id 2 used as the buff target, and buffValue is
            // shown as given.
            var reward = new PaymentOfferRewardVO
            {
                iconName = FarmAssetConfiguration.GetResourceNameFromId(2),
                description = Core.Localization.Localize.Text("offers_subscriptionBonus"),
                value = buffValue
            };
            return reward;
        }
    }
}
