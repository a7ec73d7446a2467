/*
 * Value object for one coop member row in a scroller list, with identity, equality and copy
 * overrides for the base class. IsSameDataSet treats rows with the same PlayerId as one member,
 * while Equals and Copy each work over their own chosen set of fields.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class CoopMember : AEnhancedScrollerCellVO<CoopMember>
    {
        public long PlayerId;
        public coopRoleType Role;
        public coopPermissionType[] Permissions;
        public string Name;
        public long XP;
        public long LP;
        public int JoinTimeStamp;
        public int PlayerProfilePictureId;
        public int TimeSinceLastLoginInSeconds;
        public long DonatedAmount;
        public float SecondsUntilCoopProjectAccess;

        public int ListIndex;
        /// <summary>
        /// IsKickable is read by the kick-all cheat to skip members; IsInMyCoop is neither compared
        /// nor copied here.
        /// </summary>
        public bool IsKickable;
        public bool IsInMyCoop;

        
        public override string MiniDebugInfo
        {
            get
            {
                return "Coop-Member: " + "PlayerId = " + PlayerId + ", "
                       + "Role = " + Role
                       + ", Name = " + Name + ", "
                       + "Xp = " + XP + ", "
                       + "LP = " + LP + ", "
                       + "Joined: " + JoinTimeStamp;
            }
        }

        public CoopMember()
        {
        }

        public override bool IsSameDataSet(CoopMember otherVO)
        {
            return this.PlayerId.Equals(otherVO.PlayerId);
        }

        public override bool Equals(CoopMember otherVO)
        {
            // Permissions is compared by array reference, so two distinct arrays with the same
            // entries count as different. PlayerProfilePictureId and SecondsUntilCoopProjectAccess
            // are not compared.
            return !(otherVO == null
                || this.ListIndex != otherVO.ListIndex
                     || this.PlayerId != otherVO.PlayerId
                     || this.Role != otherVO.Role
                     || this.Name != otherVO.Name
                     || this.XP != otherVO.XP
                     || this.LP != otherVO.LP
                     || this.JoinTimeStamp != otherVO.JoinTimeStamp
                     || this.IsKickable != otherVO.IsKickable
                     || this.Permissions != otherVO.Permissions
                     || this.TimeSinceLastLoginInSeconds != otherVO.TimeSinceLastLoginInSeconds
                     || this.DonatedAmount != otherVO.DonatedAmount);
        }

        public override void Copy(CoopMember otherVO)
        {
            // The Permissions array reference is shared after copying;
            // SecondsUntilCoopProjectAccess and IsInMyCoop are not copied.
            this.PlayerProfilePictureId = otherVO.PlayerProfilePictureId;
            this.PlayerId = otherVO.PlayerId;
            this.Role = otherVO.Role;
            this.Name = otherVO.Name;
            this.XP = otherVO.XP;
            this.LP = otherVO.LP;
            this.JoinTimeStamp = otherVO.JoinTimeStamp;
            this.IsKickable = otherVO.IsKickable;
            this.ListIndex = otherVO.ListIndex;
            this.Permissions = otherVO.Permissions;
            this.TimeSinceLastLoginInSeconds = otherVO.TimeSinceLastLoginInSeconds;
            this.DonatedAmount = otherVO.DonatedAmount;
        }
    }
}
