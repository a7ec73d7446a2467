/*
 * Immutable pairing of a profile picture sprite with the Facebook id it belongs to.
 */
using UnityEngine;

namespace PELSALIA.AoK {
	public class FacebookProfilePictureData {
		public readonly Sprite ProfilePicture;
		public readonly string FacebookId;

		public FacebookProfilePictureData(Sprite profilePicture, string facebookId) {
			this.ProfilePicture = profilePicture;
			this.FacebookId     = facebookId;
		}
	}
}
