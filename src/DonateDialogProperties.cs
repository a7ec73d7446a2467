/*
 * Holds the values for one donation target as read-only fields, and DonateDialog builds a new
 * instance after each partial donation.
 */
namespace PELSALIA.AoK
{
    using Balancing = PELSALIA.AoK.Generated.Balancing;

    public class DonateDialogProperties : IUIProperties
    {
        public readonly Balancing.ResourcesType ResourceType;

        /// <summary>
        /// The total the target requires; DonateDialog compares the paid amount plus the selection
        /// against it.
        /// </summary>
        public readonly int NeededResourcesAmount;

        /// <summary>
        /// Already donated; the slider maximum is NeededResourcesAmount minus this, capped by what
        /// the player owns.
        /// </summary>
        public readonly int PaidResourcesAmount;

        public readonly string ResourceSpriteName;

        public DonateDialogProperties(Balancing.ResourcesType resourceType, string resourceSpriteName, int neededResourcesAmount, int paidResourcesAmount)
        {
            ResourceType = resourceType;
            NeededResourcesAmount = neededResourcesAmount;
            PaidResourcesAmount = paidResourcesAmount;
            ResourceSpriteName = resourceSpriteName;
        }
    }
}
