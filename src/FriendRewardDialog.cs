/*
 * Shows the reward for a friend invitation, in either direction, and sends it off when the player
 * confirms. PropertiesUpdated picks the header and body strings by HasBeenInvited. It then shows
 * either a single-friend layout with name and profile picture or a multi-package layout with a
 * count. The picture arrives through the FacebookService.ProfilePictureReceived event, which the
 * dialog leaves on first delivery or on unload. FriendRewardDialogProperties carries the data, and
 * its two constructors match those two layouts.
 */
using Core.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class FriendRewardDialog : ADialogView<FriendRewardDialogProperties>
    {
        [SerializeField]
        private TMPro.TMP_Text goldAmountTextfield;
        [SerializeField]
        private TMPro.TMP_Text friendNameTextfield;
        [SerializeField]
        private TMPro.TMP_Text friendDisplayTitle;
        [SerializeField]
        private TMPro.TMP_Text multipleFriendsTextfield;
        [SerializeField]
        private Button confirmButton;
        [SerializeField]
        private Image profilePic;
        [SerializeField, LocalizedString]
        private string hasBeenInvitedTitle;
        [SerializeField, LocalizedString]
        private string hasInvitedFriendTitle;
        [SerializeField, LocalizedString]
        private string hasBeenInvitedBody;
        [SerializeField, LocalizedString]
        private string hasInvitedFriendBody;
        [SerializeField, LocalizedString]
        private string multipleFriendsText;
        [SerializeField]
        private GameObject oneFriendContainer;
        [SerializeField]
        private GameObject multipleFriendsContainer;

        /// <summary>
        /// Runs with each new set of properties. The texts depend only on HasBeenInvited and the
        /// layout only on PackageAmount, so a PackageAmount of 0 or 1 both lead to the
        /// single-friend layout.
        /// </summary>
        protected override void PropertiesUpdated(FriendRewardDialogProperties newProperties)
        {
            if (newProperties.HasBeenInvited)
            {
                frame.HeaderText.text = Localize.Text(hasBeenInvitedTitle);
                friendDisplayTitle.text = Localize.Text(hasBeenInvitedBody);
            }
            else
            {
                frame.HeaderText.text = Localize.Text(hasInvitedFriendTitle);
                friendDisplayTitle.text = Localize.Text(hasInvitedFriendBody);
            }

            goldAmountTextfield.text = Localize.Number(newProperties.GoldAmount, 0);

            // With PackageAmount 3, the single-friend container is hidden and the localized count
            // text is filled with 3. The friend name and picture are not touched on this path.
            if (newProperties.PackageAmount > 1)
            {
                oneFriendContainer.SetActive(false);
                multipleFriendsContainer.SetActive(true);
                multipleFriendsTextfield.text = Localize.Text(multipleFriendsText, newProperties.PackageAmount);
            }
            else
            {
                oneFriendContainer.SetActive(true);
                multipleFriendsContainer.SetActive(false);
                // A null or empty URL skips the request, leaving whatever sprite profilePic
                // already has.
                if (!string.IsNullOrEmpty(newProperties.ProfilePicUrl))
                {
                    // Subscribing before the request means a reply raised during
                    // GetFacebookProfilePicture itself is still caught.
                    FacebookService.ProfilePictureReceived += OnPictureReceived;

                    FacebookService.GetFacebookProfilePicture(newProperties.FriendFacebookId, newProperties.ProfilePicUrl);
                }

                friendNameTextfield.text = newProperties.FriendName;
            }
        }

        protected override void DialogLoad()
        {
            confirmButton.onClick.AddListener(OnConfirmButtonClicked);
        }

        protected override void DialogUnload()
        {
            confirmButton.onClick.RemoveListener(OnConfirmButtonClicked);
            // Also detaches the picture handler here, in case the dialog unloads before any
            // picture arrives.
            FacebookService.ProfilePictureReceived -= OnPictureReceived;
        }

        private void OnPictureReceived(FacebookProfilePictureData picData)
        {
            // Detaching on the first delivery makes the handler run once per request.
            FacebookService.ProfilePictureReceived -= OnPictureReceived;
            profilePic.sprite = picData.ProfilePicture;
        }

        private void OnConfirmButtonClicked()
        {
            // The package amount sent here is the count shown, so a multi-package dialog consumes
            // all of them in one call before closing.
            ConsumePackageServerAction.Send(oldProperties.PackageId, oldProperties.PackageAmount);
            FacebookService.GiftCollected();
            CloseDialog();
        }
    }

    public class FriendRewardDialogProperties : IUIProperties
    {
        public readonly string ProfilePicUrl;
        public readonly string FriendName;
        public readonly int GoldAmount;
        public readonly bool HasBeenInvited;
        public int PackageId;
        public readonly int PackageAmount;
        public readonly string FriendFacebookId;

        /// <summary>
        /// Single-friend form: PackageAmount is fixed to 1, which selects the layout with name and
        /// picture.
        /// </summary>
        public FriendRewardDialogProperties(string profilePicUrl, string friendName, int goldAmount, bool hasBeenInvited, int packageId, string friendFacebookId)
        {
            ProfilePicUrl = profilePicUrl;
            FriendName = friendName;
            GoldAmount = goldAmount;
            HasBeenInvited = hasBeenInvited;
            PackageId = packageId;
            PackageAmount = 1;
            FriendFacebookId = friendFacebookId;
        }

        /// <summary>
        /// Count form: name, picture URL and Facebook id stay null. With PackageAmount above 1 the
        /// dialog never reads them, and with 1 or less the picture request is skipped because the
        /// URL is null.
        /// </summary>
        public FriendRewardDialogProperties(int goldAmount, bool hasBeenInvited, int packageId, int packageAmount)
        {
            GoldAmount = goldAmount;
            HasBeenInvited = hasBeenInvited;
            PackageId = packageId;
            PackageAmount = packageAmount;
        }
    }
}
