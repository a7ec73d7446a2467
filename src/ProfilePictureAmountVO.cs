/*
 * Immutable pairing of a profile picture id with an amount, passed to PlayerInventoryModel through
 * PlayerInventoryService.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class ProfilePictureAmountVO
    {
        public readonly int ProfilePicId;
        public readonly long Amount;

        public ProfilePictureAmountVO(int profilePicId, long amount)
        {
            ProfilePicId = profilePicId;
            Amount = amount;
        }
    }
}
