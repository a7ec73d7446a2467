/*
 * Shows a league promotion or demotion notice, choosing title, body text, character art and icon
 * from the properties. PropertiesUpdated drives all content: a PromotionType of 0 closes the
 * dialog, a positive value counts as a promotion and a negative one as a demotion. Localization
 * ids come from serialized fields, while character asset paths come from the
 * LeaguePromoteDialogDefinition held in Definition. The rewards button, shown only after a
 * promotion, closes this dialog and opens the league dialog on its overview tab.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Core.Localization;

namespace PELSALIA.AoK {
    public class LeaguePromoteDialog : ADialogView<LeaguePromoteDialogProperties> {
        [SerializeField] private Image characterImage;
        [SerializeField] private Image promoteImage;
        [SerializeField] private TMP_Text titleTextfield;
        [SerializeField] private TMP_Text bodyTextfield;
        [SerializeField] private GameObject showMeLeagueRewardsObject;
        [SerializeField] private Button showMeLeagueRewardsButton;
        [SerializeField] private Sprite promoteIcon;
        [SerializeField] private Sprite demoteIcon;
        [SerializeField] private bool flipCharacterForPromote;
        [SerializeField] private bool flipCharacterForDemote;
        [SerializeField, LocalizedString] private string playerPromotionTitleId;
        [SerializeField, LocalizedString] private string coopPromotionTitleId;
        [SerializeField, LocalizedString] private string collectPromotionTitleId;
        [SerializeField, LocalizedString] private string playerPromotionBodyId;
        [SerializeField, LocalizedString] private string coopPromotionBodyId;
        [SerializeField, LocalizedString] private string collectPromotionBodyId;
        [SerializeField, LocalizedString] private string playerDemotionBodyId;
        [SerializeField, LocalizedString] private string coopDemotionBodyId;
        [SerializeField, LocalizedString] private string collectDemotionBodyId;
        [SerializeField] private string leagueNameTextPrefix;
        
        /// <summary>
        /// The listener is added on show and removed on hide, so repeated show and hide cycles
        /// never stack handlers; the null check lets a prefab leave the button out.
        /// </summary>
        protected override void DialogShow() {
            if (showMeLeagueRewardsButton != null) {
                showMeLeagueRewardsButton.onClick.AddListener(OpenLeagueRewards);
            }
        }
        
        protected override void DialogHide() {
            if (showMeLeagueRewardsButton != null) {
                showMeLeagueRewardsButton.onClick.RemoveListener(OpenLeagueRewards);
            }
        }
        
        protected override void PropertiesUpdated(LeaguePromoteDialogProperties newProperties) {
            if (newProperties.PromotionType == 0) {
                CloseDialog();
                return;
            }
            
            // These stay null for an event type the switch does not match; then the character
            // image, title and body keep their previous contents, while the icon and reward button
            // are still updated below.
            string imagePath = null;
            string titleString = null;
            string bodyString = null;
            bool showRewardButton = false;
            
            LeaguePromoteDialogDefinition definition = ((LeaguePromoteDialogDefinition)Definition);
            
            // Each branch uses one title for both outcomes; only body text, art and flip differ.
            // The body arguments are the league name, localized from leagueNameTextPrefix with the
            // LeagueType number appended (LeagueType 2 appends "2"), and LeagueLevel.
            switch(newProperties.EventType) {
                case eventType.coopLeague: {
                    titleString = Localize.Text(coopPromotionTitleId);
                    if (newProperties.PromotionType > 0) {
                        bodyString = Localize.Text(coopPromotionBodyId, Localize.Text(leagueNameTextPrefix + newProperties.LeagueType), newProperties.LeagueLevel);
                        imagePath = definition.promoteCoopCharacterAsset;
                        this.FlipCharacter(flipCharacterForPromote);
                        showRewardButton = true;
                    } else {
                        bodyString = Localize.Text(coopDemotionBodyId, Localize.Text(leagueNameTextPrefix + newProperties.LeagueType), newProperties.LeagueLevel);
                        imagePath = definition.demoteCoopCharacterAsset;
                        this.FlipCharacter(flipCharacterForDemote);
                    }
                    break;
                }
                case eventType.playerLeague: {
                    titleString = Localize.Text(playerPromotionTitleId);
                     if (newProperties.PromotionType > 0) {
                        bodyString = Localize.Text(playerPromotionBodyId, Localize.Text(leagueNameTextPrefix + newProperties.LeagueType), newProperties.LeagueLevel);
                        imagePath = definition.promotePlayerCharacterAsset;
                        this.FlipCharacter(flipCharacterForPromote);
                        showRewardButton = true;
                    } else {
                        bodyString = Localize.Text(playerDemotionBodyId, Localize.Text(leagueNameTextPrefix + newProperties.LeagueType), newProperties.LeagueLevel);
                        imagePath = definition.demotePlayerCharacterAsset;
                        this.FlipCharacter(flipCharacterForDemote);
                    }
                    break;
                }
                // Collect leagues reuse the player character assets, since the definition holds
                // only player and co-op art.
                case eventType.collectLeague: {
                    titleString = Localize.Text(collectPromotionTitleId);
                    if (newProperties.PromotionType > 0) {
                        bodyString = Localize.Text(collectPromotionBodyId, Localize.Text(leagueNameTextPrefix + newProperties.LeagueType), newProperties.LeagueLevel);
                        imagePath = definition.promotePlayerCharacterAsset;
                        this.FlipCharacter(flipCharacterForPromote);
                        showRewardButton = true;
                    } else {
                        bodyString = Localize.Text(collectDemotionBodyId, Localize.Text(leagueNameTextPrefix + newProperties.LeagueType), newProperties.LeagueLevel);
                        imagePath = definition.demotePlayerCharacterAsset;
                        this.FlipCharacter(flipCharacterForDemote);
                    }
                    break;
                }
            }
            
            if (imagePath != null) {
                SpriteService.ApplySprite(imagePath, ref characterImage);
            }
            
            if (titleString != null) {
                titleTextfield.text = titleString;
            }
            
            if (bodyString != null) {
                bodyTextfield.text = bodyString;
            }
            
            // Zero has already returned above, so any negative value shows the demote icon and any
            // positive one the promote icon.
            promoteImage.sprite = newProperties.PromotionType < 0 ? demoteIcon : promoteIcon;
            
            // The rewards entry is visible only for promotions of a matched event type.
            showMeLeagueRewardsObject.Enable(showRewardButton);
        }
        
        /// <summary>
        /// Only the x scale changes, to -1 or 1 with y and z kept, so any other x magnitude on the
        /// prefab is replaced.
        /// </summary>
        private void FlipCharacter(bool flipped) {
            Transform characterTransform = characterImage.transform;
            Vector3 scale = characterTransform.localScale;
            scale.x = flipped ? -1 : 1;
            characterTransform.localScale = scale;
        }
        
        /// <summary>
        /// The event type is read before CloseDialog. For PlayerPoints the league dialog gets null
        /// instead of an event; any other type passes LeagueService's current league event for that
        /// type.
        /// </summary>
        private void OpenLeagueRewards() {
            FarmEventsType currentEventType = LeagueService.GetCurrentFarmEventsType();
            CloseDialog();
            UIService.OpenDialog(currentEventType == FarmEventsType.PlayerPoints
                                     ? new OpenDialogVO(ScreenIdentifierType.LeagueDialogIdentifier,
                                                        new LeagueDialogProperties(null, -1)
                                                        { OverrideWithOverviewTabActive = true })
                                     : new OpenDialogVO(ScreenIdentifierType.LeagueDialogIdentifier,
                                                        new LeagueDialogProperties(LeagueService.GetCurrentLeagueEvent(currentEventType), -1)
                                                        { OverrideWithOverviewTabActive = true }));
        }
    }
}
