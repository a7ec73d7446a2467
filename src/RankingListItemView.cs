/*
 * Binds one ranking entry to a row of widgets and forwards clicks on the profile button with that
 * entry's id. ApplyData rebinds the click listener, stores the entry, fills the texts and sets
 * visibility. A null entry hides the row. SetRowConfiguration styles the background separately and
 * can be called in either order.
 */
using System;
using Core.Localization;
using TMPro;
using UnityEngine;
using Opencoding.CommandHandlerSystem;
using UnityEngine.UI;

namespace PELSALIA.AoK
{

[Serializable]
public class RankingListItemView
{
    [SerializeField] private CanvasGroup parentObjectCanvasGroup;
    [SerializeField] private TMP_Text rankNumberText = default;
    [SerializeField] private PreviewImageWidget profilePicture = default;
    [SerializeField] private TMP_Text nameText = default;
    [SerializeField] private TMP_Text levelText = default;
    [SerializeField] private TMP_Text experienceText = default;
    [SerializeField] private Image BackgroundImage;
    [SerializeField] private Button playerProfileButton = default;
    [SerializeField] private CanvasGroup disabledContainerGroup;

    public Action<long> PlayerProfileButtonClicked;

    private RankingEntryVO CurrentRankingEntryVO;
    
    public void ApplyData(RankingEntryVO dataEntry)
    {
        // Removing before adding keeps a single subscription of this handler when a reused row
        // gets ApplyData many times.
        playerProfileButton.onClick.RemoveListener(OnPlayerProfileButtonClicked);
        playerProfileButton.onClick.AddListener(OnPlayerProfileButtonClicked);
        
        // Stored even when null, so a click on an emptied row dispatches nothing.
        CurrentRankingEntryVO = dataEntry;
        
        if (dataEntry == null)
        {
            IsVisible = false;
            return;
        }
        profilePicture.Setup(PlayerInventoryService.GetProfilePictureAssetName(dataEntry.ProfilePictureId));
        nameText.text = dataEntry.Name;
        rankNumberText.text = Localize.Number(dataEntry.Rank, 0);
        // The level text is optional; rows without it skip only this field.
        if (levelText != null)
        {
            levelText.text = Localize.Number(dataEntry.Level, 0);
        }
        experienceText.text = Localize.Number(dataEntry.Experience, 0);
        IsVisible = true;
    }

    public void SetRowConfiguration(Color backgroundColor, string backgroundImageName = null)
    {
        BackgroundImage.color = backgroundColor;
        SpriteService.ApplySprite(backgroundImageName, ref BackgroundImage);
    }
    
    /// <summary>
    /// Write-only. True shows the main group and hides the disabled group; false does the reverse.
    /// Either group may be unassigned.
    /// </summary>
    public bool IsVisible
    {
        set
        {
            if (parentObjectCanvasGroup != null)
            {
                // Convert.ToInt32 maps true to 1 and false to 0, so the alpha is either fully on
                // or fully off.
                parentObjectCanvasGroup.alpha = Convert.ToInt32(value);
            }

            if (disabledContainerGroup != null)
            {
                disabledContainerGroup.alpha = Convert.ToInt32(!value);
            }
        }
    }

    private void OnPlayerProfileButtonClicked()
    {
        if (CurrentRankingEntryVO != null)
        {
            PlayerProfileButtonClicked.Dispatch(CurrentRankingEntryVO.Id);    
        }
    }
}

}
