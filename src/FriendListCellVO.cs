/*
 * Holds the data for one row of the Facebook friend list. Every property setter sets WasUpdated,
 * so any change made through a setter, Copy included, flags the entry. IsSameDataSet matches rows
 * by Facebook id and player id only, while Equals compares all seven fields. Together they tell
 * the same friend with changed details apart from a different friend.
 */
namespace PELSALIA.AoK
{
    public class FriendListCellVO : AEnhancedScrollerCellVO<FriendListCellVO>
    {
        private string facebookID;
        private string facebookName;
        private long playerID;
        private string playerName;
        private string profilePicAddress;
        private int listIndex;
        private int playerLevel;

        public string FacebookID
        {
            get => facebookID;
            set
            {
                facebookID = value;
                WasUpdated = true;
            }
        }
        
        public string FacebookName
        {
            get => facebookName;
            set
            {
                facebookName = value;
                WasUpdated = true;
            }
        }

        public long PlayerID
        {
            get => playerID;
            set
            {
                playerID = value;
                WasUpdated = true;
            }
        }

        public string PlayerName
        {
            get => playerName;
            set
            {
                playerName = value;
                WasUpdated = true;
            }
        }

        public string ProfilePicAddress
        {
            get => profilePicAddress;
            set
            {
                profilePicAddress = value;
                WasUpdated = true;
            }
        }
        
        public int ListIndex
        {
            get => listIndex;
            set
            {
                listIndex = value;
                WasUpdated = true;
            }
        }

        public int PlayerLevel
        {
            get => playerLevel;
            set
            {
                playerLevel = value;
                WasUpdated = true;
            }
        }

        public override string MiniDebugInfo => "What";

        /// <summary>
        /// Two entries for the same friend match here even when the name, level, picture or list
        /// position differ.
        /// </summary>
        public override bool IsSameDataSet(FriendListCellVO otherVO)
        {
            return FacebookID == otherVO.FacebookID && PlayerID == otherVO.PlayerID;
        }

        /// <summary>
        /// Compares with ==, so the string fields are compared by value.
        /// </summary>
        public override bool Equals(FriendListCellVO otherVO)
        {
            return FacebookID == otherVO.FacebookID 
                   && FacebookName == otherVO.FacebookName
                   && PlayerLevel == otherVO.PlayerLevel
                   && ProfilePicAddress == otherVO.ProfilePicAddress
                   && ListIndex == otherVO.ListIndex
                   && PlayerID == otherVO.PlayerID
                   && PlayerName == otherVO.PlayerName;
        }

        /// <summary>
        /// Goes through the setters, so copying always sets WasUpdated to true, even when every
        /// value is already equal.
        /// </summary>
        public override void Copy(FriendListCellVO otherVO)
        {
            FacebookID = otherVO.FacebookID;
            FacebookName = otherVO.FacebookName;
            PlayerLevel = otherVO.PlayerLevel;
            ProfilePicAddress = otherVO.ProfilePicAddress;
            ListIndex = otherVO.ListIndex;
            PlayerID = otherVO.PlayerID;
            PlayerName = otherVO.PlayerName;
        }
    }
}
