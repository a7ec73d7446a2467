/*
 * Value type for one resource change, plus helpers that turn balancing cost entries into change
 * arrays and change lists into ItemParam arrays. Amount simply returns NewValue. A change built
 * from a cost therefore carries the cost amount in NewValue, and OldValue stays 0.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public struct ResourceChangeVO : IResourceVO
    {
        public long OldValue;
        public readonly long NewValue;

        public ResourceChangeVO(ResourcesType type, long oldValue, long newValue)
        {
            ResourceType = type;
            OldValue = oldValue;
            NewValue = newValue;
            // PremiumType is always null in both constructors.
            PremiumType = null;
        }

        /// <summary>
        /// The two-argument form sets OldValue to 0.
        /// </summary>
        public ResourceChangeVO(ResourcesType type, long newValue)
        {
            ResourceType = type;
            NewValue = newValue;
            OldValue = 0;
            PremiumType = null;
        }

        public long Amount
        {
            get { return NewValue; }
        }

        public ResourcesType ResourceType { get; }

        public string PremiumType { get; }
    }

    public static class ResourceChangeVOUtils
    {
        public static ResourceChangeVO[] ConvertToResources(costType costType)
        {
            // costType.amount is cast to long, so any fractional part is dropped.
            return new[] {new ResourceChangeVO((ResourcesType) costType.resourceId, (long) costType.amount)};
        }

        public static ResourceChangeVO[] ConvertToResources(costType[] costTypes)
        {
            ResourceChangeVO[] result = new ResourceChangeVO[costTypes.Length];

            for (int i = 0; i < costTypes.Length; i++)
            {
                costType costType = costTypes[i];

                result[i] = new ResourceChangeVO((ResourcesType) costType.resourceId, (long) costType.amount);
            }

            return result;
        }

        /// <summary>
        /// Copies Amount and the int value of ResourceType into a new ItemParam array of the same
        /// length. An empty list gives an empty array.
        /// </summary>
        public static IList<ItemParam> ConvertToItemParams(IList<ResourceChangeVO> resourceChange)
        {
            int count = resourceChange.Count;
            ItemParam[] itemParams = new ItemParam[count];
            for (int i = 0; i < count; i++)
            {
                ResourceChangeVO resourceChangeVO = resourceChange[i];
                ItemParam param = new ItemParam()
                {
                    Amount = resourceChangeVO.Amount,
                    TypeId = (int)resourceChangeVO.ResourceType
                };
                itemParams[i] = param;
            }

            return itemParams;
        }
    }
}
