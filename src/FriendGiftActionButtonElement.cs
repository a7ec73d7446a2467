/*
 * Main-farm action button for a pending friend gift. A click fetches the pending gift from
 * FacebookService and opens the friend reward dialog, choosing between two property constructors
 * depending on whether the gift came from several senders; with no pending gift it only logs an
 * error.
 */
using UnityEngine;

using Core.Localization;

using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public class FriendGiftActionButtonElement : AActionButtonElement
	{
		#region IActionButtonElement

		public override ActionButtonType ActionType => ActionButtonType.PI_FriendGift;

		public override FarmsType FarmsType => FarmsType.MainFarm;

		public override bool RemoveOnClick => true;

		public override void OnClick()
		{
			FacebookGiftData fbGiftData = FacebookService.GetPendingGift();

			if (fbGiftData != null) {
				// The multiple-sender variant passes no sender picture, name or id, but does pass
				// the package amount.
				if (fbGiftData.MultipleSenders) {
					UIService.OpenDialog(new OpenDialogVO(
							Generated.ScreenIdentifierType.FriendRewardDialogIdentifier,
							new FriendRewardDialogProperties(
								fbGiftData.RewardAmount,
								fbGiftData.HasBeenInvited,
								fbGiftData.PackageId,
								fbGiftData.PackageAmount
							)
						)
					);
				}
				else {
					// The single-sender variant passes the sender's picture URL, name and id
					// instead of the package amount.
					UIService.OpenDialog(new OpenDialogVO(
							Generated.ScreenIdentifierType.FriendRewardDialogIdentifier,
							new FriendRewardDialogProperties(
								fbGiftData.ProfilePicUrl,
								fbGiftData.FacebookName,
								fbGiftData.RewardAmount,
								fbGiftData.HasBeenInvited,
								fbGiftData.PackageId,
								fbGiftData.SenderFacebookId
							)
						)
					);
				}
			}
			else {
				GGLog.LogError($"{nameof(FriendGiftActionButtonElement)} doesn't exist!", LogMessageType.Facebook);
			}
		}
		#endregion
	}
}
