namespace PELSALIA.AoK
{
    /// <summary>
    /// Util class containing the Data about a friend from Facebook
    /// </summary>
    public class FriendFacebookData
    {
        public readonly string Id;
        public readonly string Name;
        public readonly string ProfilePicUrl;

        public FriendFacebookData(string id, string name, string profilePicUrl)
        {
            Id = id;
            Name = name;
            ProfilePicUrl = profilePicUrl;
        }
    }

    /// <summary>
    /// Util class containing the Data about a friend from the Game-Server
    /// </summary>
    public class FriendServerData
    {
        /// <summary>
        /// Mutable unlike the other fields; set per friend from the server and matched against
        /// social-network ids when merging the two data sets.
        /// </summary>
        public string FacebookId;
        public readonly long PlayerId;
        public long Xp;
        public string PlayerName;
        /// <summary>
        /// Points this friend has sent that are waiting to be collected; zero when not given.
        /// </summary>
        public long SentPoints;

        public FriendServerData(string facebookId, long playerId, long xp, string playerName, long sentPoints = 0)
        {
            FacebookId = facebookId;
            PlayerId = playerId;
            Xp = xp;
            PlayerName = playerName;
            SentPoints = sentPoints;
        }
    }
}
