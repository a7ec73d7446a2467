/*
 * Renders one friend row and opens that player's profile on click. ApplyDataEntry fills the texts,
 * shades the background by list index, requests the profile picture and remembers the row's ids.
 * The picture arrives later through a FacebookService event and is applied only if its Facebook id
 * matches the row's current one, so a reply for an earlier entry does not overwrite the row.
 */
using Facebook.Unity;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

#pragma warning disable 649

namespace PELSALIA.AoK
{
	public class FriendListCellView : AEnhancedScrollerCellView<FriendListCellVO>
	{
		[SerializeField] private TMP_Text facebookNameTextField;
		[SerializeField] private TMP_Text playerNameTextField;
		[SerializeField] private Image darkenBackgroundImage;
		[SerializeField] private Image profilePicture;

		[SerializeField] private TMP_Text playerLevelTextField;
		[SerializeField] private Button playerProfileButton;

		/// <summary>
		/// Stays -1 until an entry is applied; OpenProfile does nothing while it is -1.
		/// </summary>
		private long playerId = -1;
		private string facebookId = string.Empty;
		
		/// <summary>
		/// The click listener and the picture subscription follow the GameObject's active state.
		/// </summary>
		private void OnEnable()
		{
			playerProfileButton.onClick.AddListener(OpenProfile);
			FacebookService.ProfilePictureReceived += OnProfilePictureReceived;
		}

		private void OnDisable()
		{
			playerProfileButton.onClick.RemoveListener(OpenProfile);
			FacebookService.ProfilePictureReceived -= OnProfilePictureReceived;
		}

		protected override void ApplyDataEntry(FriendListCellVO dataEntry, int index)
		{
			var color = darkenBackgroundImage.color;
			// Odd list indices get a fully opaque darkening and even ones a transparent one: index
			// 3 gives alpha 1, and index 4 gives alpha 0.
			color.a = dataEntry.ListIndex % 2 == 1 ? 1 : 0;
			darkenBackgroundImage.color = color;

			facebookNameTextField.text = dataEntry.FacebookName;
			playerLevelTextField.text = dataEntry.PlayerLevel.ToString();
			playerNameTextField.text = dataEntry.PlayerName ?? string.Empty;

			FacebookService.GetFacebookProfilePicture(dataEntry.FacebookID, dataEntry.ProfilePicAddress);

			playerId = dataEntry.PlayerID;
			facebookId = dataEntry.FacebookID;
		}

		private void OpenProfile()
		{
			// only open profile if real data is available
			if (playerId > -1)
			{
				UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.PlayerProfileDialogIdentifier, new PlayerProfileDialogProperties(playerId)));
			}
		}

		private void OnProfilePictureReceived(FacebookProfilePictureData facebookProfilePictureData)
		{
			if (facebookProfilePictureData.FacebookId == facebookId)
			{
				profilePicture.sprite = facebookProfilePictureData.ProfilePicture;
			}
		}
	}
}
