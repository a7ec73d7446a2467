/*
 * Displays one row of a league ranking list. Each entry is either a headline row (a reward tier
 * with trophy, resource rewards and a promotion or demotion marker) or a rank row for a player or
 * coop. ApplyDataEntry activates exactly one of the two child objects and fills it. The button
 * listeners live only while the cell is enabled. The tooltip reads the marker's current sprite,
 * and the profile button reads the first entry of oldDataSet.
 */
using Core.Localization;


using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace PELSALIA.AoK
{
    public class LeagueRankingCellView : AEnhancedScrollerCellView<LeagueRankingVO>
    {
        [SerializeField]
        [UnityEngine.HeaderAttribute("Headline")]
        GameObject headlineGO;
        
        [SerializeField]
        Image headerBackgroundImage;

        [SerializeField]
        Image trophyImage;
        [SerializeField]
        TMP_Text topLabel;
        /// <summary>
        /// Parallel to resourceAmounts: the loop runs over this array's length and uses the same
        /// index for resourceAmounts, so that array must be at least as long.
        /// </summary>
        [SerializeField]
        Image[] resourceImages;
        [SerializeField]
        TMP_Text[] resourceAmounts;
        /// <summary>
        /// The plus signs between reward icons appear when there are more than one, two or three
        /// resources respectively.
        /// </summary>
        [SerializeField]
        TMP_Text resourcePlus2;
        [SerializeField]
        TMP_Text resourcePlus3;
        [SerializeField]
        TMP_Text resourcePlus4;
        [SerializeField]
        Image promoteImage;
        [SerializeField]
        Button promoteButton;

        
        [SerializeField]
        [UnityEngine.HeaderAttribute("Rank entry")]
        GameObject rankEntryGO;

        [SerializeField]
        Image rankBackgroundImage;

        [SerializeField]
        TMP_Text position;
        [SerializeField]
        Image profilePicture;
        [SerializeField]
        Image XpIconImage;
        [SerializeField]
        TMP_Text level;
        [SerializeField]
        TMP_Text name;
        [SerializeField]
        TMP_Text points;
        [SerializeField]
        Button profilePictureButton;

        [SerializeField]
        [UnityEngine.HeaderAttribute("Settings")]
        Sprite trophy1Sprite;
        [SerializeField]
        Sprite trophy2Sprite;
        [SerializeField]
        Sprite trophy3Sprite;
        /// <summary>
        /// OnPromoteButtonClicked picks its tooltip by comparing the marker's sprite name with this
        /// sprite's name.
        /// </summary>
        [SerializeField]
        Sprite promoteSprite;
        [SerializeField]
        Sprite demoteSprite;

        [SerializeField]
        [LocalizedString]
        string promoteTooltip;
        [SerializeField]
        [LocalizedString]
        string demoteTooltip;

        [SerializeField]
        Sprite playerXpSprite;
        [SerializeField]
        Sprite coopXpSprite;

        [SerializeField]
        [UnityEngine.HeaderAttribute("Settings Backgrounds")]
        Sprite meBackground;
        
        /// <summary>
        /// Rows other than the player's own get no sprite and alternate between these two colors
        /// according to IsDarken.
        /// </summary>
        [SerializeField]
        Color lightBackgroundColor;
        [SerializeField]
        Color darkBackgroundColor;

        [SerializeField]
        Sprite trophy1Background;
        [SerializeField]
        Sprite trophy2Background;
        [SerializeField]
        Sprite trophy3Background;
        [SerializeField]
        Sprite defaultHeadBackground;


        private void OnEnable()
        {
            // Each listener added here is removed in OnDisable, so a cell that is re-enabled does
            // not stack duplicate handlers.
            promoteButton.onClick.AddListener(OnPromoteButtonClicked);
            profilePictureButton.onClick.AddListener(OpenProfile);
        }

        private void OnDisable()
        {
            promoteButton.onClick.RemoveListener(OnPromoteButtonClicked);
            profilePictureButton.onClick.RemoveListener(OpenProfile);
        }
        

        protected override void ApplyDataEntry(LeagueRankingVO dataEntry, int index)
        {
            // Headline and rank row share the cell. Each branch hides the other child object
            // before filling its own.
            if (dataEntry.IsHeadline)
            {
                rankEntryGO.SetActive(false);
                // Positions 0, 1 and 2 get the three trophies and their backgrounds. Any other
                // position uses the default background with the trophy image hidden.
                switch (dataEntry.Position)
                {
                    case 0:
                    {
                        trophyImage.sprite = trophy1Sprite;
                        headerBackgroundImage.sprite = trophy1Background;
                        trophyImage.enabled = true;
                        break;
                    }
                    case 1:
                    {
                        trophyImage.sprite = trophy2Sprite;
                        headerBackgroundImage.sprite = trophy2Background;
                        trophyImage.enabled = true;
                        break;
                    }
                    case 2:
                    {
                        trophyImage.sprite = trophy3Sprite;
                        headerBackgroundImage.sprite = trophy3Background;
                        trophyImage.enabled = true;
                        break;
                    }
                    default:
                    {
                        headerBackgroundImage.sprite = defaultHeadBackground;
                        trophyImage.sprite = null;
                        trophyImage.enabled = false;
                        break;
                    }
                }

                topLabel.text = dataEntry.TopLevelText;

                int resourceIconsLenght = dataEntry.ResourcesIds.Length;
                int numSlots = resourceImages.Length;
                
                // Slots up to the number of resource ids get a sprite and a formatted amount, and
                // the remaining slots hide both. ResourcesAmounts is read with the same index as
                // ResourcesIds.
                for(int i = 0; i < numSlots; ++i)
                {
                    if (i < resourceIconsLenght)
                    {
                        SpriteService.ApplySprite(FarmAssetConfiguration.GetResourceNameFromId(dataEntry.ResourcesIds[i]), ref resourceImages[i]);
                        resourceAmounts[i].text = Core.Localization.Localize.Number(dataEntry.ResourcesAmounts[i], 0);
                        resourceAmounts[i].enabled = true;
                    }
                    else
                    {
                        resourceImages[i].enabled = false;
                        resourceAmounts[i].enabled = false;
                    }
                }
                
                resourcePlus2.enabled = resourceIconsLenght > 1;
                resourcePlus3.enabled = resourceIconsLenght > 2;
                resourcePlus4.enabled = resourceIconsLenght > 3;

                // The sign of PromotionState picks the marker: positive shows promote, negative
                // shows demote and zero hides it.
                if (dataEntry.PromotionState != 0)
                {
                    promoteImage.sprite = dataEntry.PromotionState > 0 ? promoteSprite : demoteSprite;
                    promoteImage.enabled = true;
                }
                else
                {
                    promoteImage.enabled = false;
                }

                headlineGO.SetActive(true);
            }
            else
            {
                headlineGO.SetActive(false);

                // The player's own row uses its special sprite with a white tint so the sprite
                // shows untinted.
                if (dataEntry.IsItMe)
                {
                    rankBackgroundImage.sprite = meBackground;
                    rankBackgroundImage.color = Color.white; 
                }
                else
                {
                    rankBackgroundImage.sprite = null;
                    rankBackgroundImage.color = dataEntry.IsDarken ? darkBackgroundColor : lightBackgroundColor;
                }

                // Coop rows disable the profile button and use the coop XP icon and a different
                // level text material.
                if(dataEntry.IsCoopRanking)
                {
                    XpIconImage.sprite = coopXpSprite;
                    level.fontSharedMaterial = Configurations.FarmAssetConfiguration.DefaultTextArialMaterial;

                    profilePictureButton.enabled = false;
                }
                else
                {
                    XpIconImage.sprite = playerXpSprite;
                    level.fontSharedMaterial = Configurations.FarmAssetConfiguration.XpOutlinedTextArialMaterial;

                    profilePictureButton.enabled = true;
                }

                position.text = dataEntry.Position.ToString();
                level.text = dataEntry.Level.ToString();
                name.text = dataEntry.Name;
                points.text = Core.Localization.Localize.Number(dataEntry.Points, 0);

                // The profile picture Image is passed by ref to SpriteService.ApplySprite.
                SpriteService.ApplySprite(dataEntry.ProfilePictureAssetName, ref profilePicture);

                rankEntryGO.SetActive(true);
            }
        }

        private void OnPromoteButtonClicked()
        {
            // The tooltip appears only while a marker is visible. Its text is chosen by the sprite
            // name, not by the stored promotion state.
            if(promoteImage.enabled)
            {
                string tooltip = Core.Localization.Localize.Text(promoteImage.sprite.name == promoteSprite.name ? promoteTooltip : demoteTooltip);
                TooltipService.DropTooltip(tooltip, promoteButton.transform.position, FarmSpaceType.Screenspace, 0);
            }
        }

        private void OpenProfile()
        {
            // Opens the profile dialog for the Id of oldDataSet[0] unless that entry is a coop
            // ranking.
            if(!oldDataSet[0].IsCoopRanking)
            {
                var properties = new PlayerProfileDialogProperties(oldDataSet[0].Id);
                UIService.OpenDialog(new OpenDialogVO(PELSALIA.AoK.Generated.ScreenIdentifierType.PlayerProfileDialogIdentifier, properties, DialogPriority.Foreground));
            }
        }
    }
}
