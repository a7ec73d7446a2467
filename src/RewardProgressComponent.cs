/*
 * Pooled UI item showing one reward with a progress marker: Setup fills the attribute widget,
 * stores the progress type and then draws the marker from it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    
public class RewardProgressComponent : AGameObjectPoolable
{
    #region Inspector

    [SerializeField] private Sprite completedSprite;
    [SerializeField] private Sprite lockedSprite;
    [SerializeField] private Image progressImage;
    [SerializeField] private AttributeWidget attributeWidget;

    #endregion

    /// <summary>
    /// Kept so DisplayProgress can read the type that Setup received.
    /// </summary>
    private RewardProgressType ProgressType;

    public void Setup(IRewardVO rewardData, RewardProgressType progressType)
    {
        ProgressType = progressType;
        attributeWidget.Setup(rewardData.PicName, rewardData.Description);
        attributeWidget.SetTooltipText(rewardData.TooltipText);
        DisplayProgress();
    }

    public void SetActive(bool isActive)
        => gameObject.SetActive(isActive);

    /// <summary>
    /// Completed and Locked show the image with their own sprite; any other RewardProgressType
    /// hides the image and leaves its sprite as it was.
    /// </summary>
    private void DisplayProgress()
    {
        switch (ProgressType)
        {
            case RewardProgressType.Completed:
                progressImage.sprite = completedSprite;
                progressImage.gameObject.SetActive(true);
                break;
            case RewardProgressType.Locked:
                progressImage.sprite = lockedSprite;
                progressImage.gameObject.SetActive(true);
                break;
            default:
                progressImage.gameObject.SetActive(false);
                break;
        }
    }
}
}
