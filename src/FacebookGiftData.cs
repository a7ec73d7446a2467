/*
 * Describes a pending Facebook gift: the package, how many packages were sent, the total reward,
 * whether it came from an invitation, and either one sender's id, name and picture or a
 * multiple-senders flag.
 */
namespace PELSALIA.AoK {
	public class FacebookGiftData {
		public int PackageAmount;
		public int PackageId;
		public string SenderFacebookId;
		public bool MultipleSenders;
		public int RewardAmount;
		public string ProfilePicUrl;
		public string FacebookName;
		public bool HasBeenInvited;

		/// <summary>
		/// Single-sender form; MultipleSenders stays false.
		/// </summary>
		public FacebookGiftData(string profilePicUrl, string facebookName, int rewardAmount, 
			int packageAmount, int packageId, string senderFacebookId, bool hasBeenInvited) {
				this.FacebookName = facebookName;
				this.ProfilePicUrl = profilePicUrl;
				this.PackageAmount = packageAmount;
				this.PackageId = packageId;
				this.SenderFacebookId = senderFacebookId;
				this.RewardAmount = rewardAmount;
				this.HasBeenInvited = hasBeenInvited;
		}

		/// <summary>
		/// Use this constructor if there is multiple senders.
		/// </summary>
		public FacebookGiftData(int rewardAmount, int packageAmount, int packageId, bool multipleSenders,
		                        bool  hasBeenInvited) {
			// In this form the sender id, name and picture stay null.
			this.RewardAmount     = rewardAmount;
			this.PackageAmount    = packageAmount;
			this.PackageId        = packageId;
			this.MultipleSenders  = multipleSenders;
			this.HasBeenInvited = hasBeenInvited;
		}
	}
}
