/*
 * Fills the side panel for the selected package: header, reward output, buy area with its amount
 * slider, and statistics rows. Setup loads the package balancing entry into CurrentPackage and
 * fills every part from it and the cell entry. The slider then drives the cost and reward texts
 * and the count sent with BuyClicked. Init and Dispose add and remove the UI listeners, and
 * OnSliderChanged does nothing until Setup has run.
 */
using System;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Handles the farm dollar purchasing panel at the side of purchasing dialog
    /// </summary>
    [Serializable]
    public class FarmPackagesSideWidget
    {
	    // Serialized Fields
	    [SerializeField] private Image packageImage;
	    [SerializeField] private Image packageIconOverlay;
	    [SerializeField] private Image backgroundImage;
	    [SerializeField] private Image backgroundShine;
	    [SerializeField] private TextMeshProUGUI packageTitle;

	    [SerializeField] private Image packageGridSizeImage;
	    [SerializeField] private TextMeshProUGUI packageGridSizeText;
	    [SerializeField] private AttributeWidget packageResourceInput;
	    [SerializeField] private AttributeWidget packageResourceOutput;
	    [SerializeField] private Image outputIconOverlay;
	    [SerializeField] private Slider slider;
	    [SerializeField] private AttributeWidget[] packageAttributes;
	    [SerializeField] private Button buyButton;
	    [SerializeField] private GameObject buyAreaHolder;
	    [SerializeField] private GameObject maxLimitReachedHolder;
	    [SerializeField] private Button showAllButton;

	    // Events
	    public event Action<int> BuyClicked;
	    public event Action ShowMoreClicked;

	    // Properties
	    public packageType CurrentPackage { get; private set; }

	    /// <summary>
	    /// The slider value is truncated to an int.
	    /// </summary>
	    public int CurrentAmount => (int) slider.value;

	    /// <summary>
	    /// Gives the reward per purchased unit: the first resource reward, otherwise the first
	    /// building reward, otherwise 1, as for random pool packages.
	    /// </summary>
	    private int CurrentRewardAmount
	    {
		    get
		    {
			    if (CurrentPackage.resourceReward != null && CurrentPackage.resourceReward.Length > 0)
			    {
				    return CurrentPackage.resourceReward[0].amount;
			    }
			    return CurrentPackage.buildingReward != null && CurrentPackage.buildingReward.Length > 0 ? CurrentPackage.buildingReward[0].amount : 1;
		    }
	    }

	    public void Init()
	    {
		    slider.onValueChanged.AddListener(OnSliderChanged);
		    buyButton.onClick.AddListener(OnBuyClicked);
		    showAllButton.onClick.AddListener(OnShowMoreClicked);
	    }

	    private void OnBuyClicked()
	    {
		    BuyClicked?.Invoke((int) slider.value);
	    }

	    private void OnShowMoreClicked()
	    {
		    ShowMoreClicked?.Dispatch();
	    }

	    /// <summary>
	    /// For example, a cost of 50, a reward of 1000 and a slider value of 3 show 150 as input
	    /// and 3000 as output.
	    /// </summary>
	    private void OnSliderChanged(float sliderValue)
	    {
		    if (CurrentPackage == null) return;
		    packageResourceInput.SetTextValue(Localize.Number(CurrentPackage.cost[0].amount * sliderValue));
		    packageResourceOutput.SetTextValue(Localize.Number(CurrentRewardAmount * sliderValue));
	    }

	    public void Dispose()
	    {
		    slider.onValueChanged.RemoveListener(OnSliderChanged);
		    buyButton.onClick.RemoveListener(OnBuyClicked);
		    showAllButton.onClick.RemoveListener(OnShowMoreClicked);
	    }

	    public void Setup(FarmPackagesCellVO packageCellVO)
	    {
		    // Must come first, because SetupBuyArea and the statistics below read CurrentPackage.
		    CurrentPackage = BalancingDataService.GetBalancingData<packageType>(packageCellVO.PackageId);

		    //Header
		    SpriteService.ApplySprite(packageCellVO.IconResource, ref packageImage);
		    packageTitle.text = packageCellVO.TitleText;

		    //Resource Output
		    if (packageCellVO.ResourceRewardId > 0)
		    {
			    packageResourceOutput.Setup(((ResourcesType)packageCellVO.ResourceRewardId).GetSpriteName(), Localize.Number(packageCellVO.ResourceRewardAmount));
		    }
		    else if (packageCellVO.BuildingRewardId > 0)
		    {
			    var buildingData = BalancingDataService.GetBalancingData<buildingType>(packageCellVO.BuildingRewardId);
			    var buildingSprite = Configurations.FarmAssetConfiguration.GetBuildingPreviewSprite(buildingData.id, 1);
			    packageResourceOutput.Setup(buildingSprite, Localize.Number(packageCellVO.BuildingRewardAmount));
			    // The grid text reads like "2x3" from the building extents, and it is visible only
			    // for building rewards.
			    packageGridSizeText.text = $"{buildingData.xExtent}x{buildingData.yExtent}";
		    }
		    else if (packageCellVO.HasRandomRewards)
		    {
			    packageResourceOutput.Setup(this.CurrentPackage.packageIcon, Localize.Number(1.0d));
		    }

		    //Overlay Icon
		    if (!string.IsNullOrEmpty(packageCellVO.PackageTypeIcon))
		    {
			    SpriteService.ApplySprite(packageCellVO.PackageTypeIcon, ref packageIconOverlay);
			    SpriteService.ApplySprite(packageCellVO.PackageTypeIcon, ref outputIconOverlay);
		    }
		    else
		    {
			    packageIconOverlay.enabled = false;
			    outputIconOverlay.enabled = false;
		    }

		    packageGridSizeImage.enabled = packageCellVO.BuildingRewardId > 0;
		    packageGridSizeText.enabled = packageCellVO.BuildingRewardId > 0;

		    SetupBuyArea(packageCellVO);

		    //Background
		    SpriteService.ApplySprite(FarmAssetConfiguration.GetResourceInnerContainerSprite(packageCellVO.BackgroundColorName), ref backgroundImage);
		    backgroundShine.enabled = packageCellVO.IsBackgroundColorDefined;
        

		    //Show Statistics
		    if (CurrentPackage.shownStat != null && CurrentPackage.shownStat.Length > 0)
		    {
			    for (int i = 0; i < CurrentPackage.shownStat.Length; i++)
			    {
				    shownStat2Type data = CurrentPackage.shownStat[i];
				    packageAttributes[i].Setup(data.icon, ValueTypeTypes.GetLocalizedText(data.valueType, data.bonusValue, true));
				    packageAttributes[i].SetActive(true);
			    }
			    HideAttributes(CurrentPackage.shownStat.Length);
		    }
		    else if (CurrentPackage.useResourceStatsSpecified && CurrentPackage.useResourceStats)
		    {
			    SetupResourceAttributes((ResourcesType)CurrentPackage.resourceReward[0].resourceId);
		    }
		    else
		    {
			    HideAttributes(0);
		    }

		    // Resetting to 1 after every Setup raises OnSliderChanged when the value differs,
		    // which recalculates the texts for one unit.
		    slider.value = 1;
	    }

	    private void SetupBuyArea(FarmPackagesCellVO packageCellVO)
	    {
		    // The limit counts as reached only when the purchased amount equals a positive limit;
		    // for example, 5 of 5 swaps the buy area for the limit notice.
		    var isLimitReached = packageCellVO.PurchaseLimit > 0 && packageCellVO.PurchasedAmount == packageCellVO.PurchaseLimit;
		    buyAreaHolder.SetActive(!isLimitReached);
		    maxLimitReachedHolder.SetActive(isLimitReached);
		    
		    costType cost = CurrentPackage.cost[0];
		    var costResourceType = (ResourcesType)cost.resourceId;
		    var resourceIcon = costResourceType.GetSpriteName();
		    packageResourceInput.Setup(resourceIcon, Localize.Number(cost.amount));

		    // Other currencies allow up to 1000. Loyalty points and tournament coins allow what
		    // the player can afford, kept between 1 and 100; for example, 1000 points at a cost of
		    // 50 allow 20, and 20000 allow 100.
		    float maxSliderValue = 1000f;
		    if (costResourceType == ResourcesType.LoyaltyPoints || costResourceType == ResourcesType.TournamentCoins)
		    {
			    maxSliderValue = Math.Min(100f, Mathf.Max(1f, PlayerInventoryService.GetValue(costResourceType) / cost.amount));
		    }
		    
		    // Random reward packages hide the slider and always enable show-all. When exactly one
		    // purchase is left, the slider is hidden as well.
		    if (packageCellVO.HasRandomRewards)
		    {
			    this.slider.gameObject.SetActive(false);
			    this.showAllButton.interactable = true;
		    }
		    else if (packageCellVO.PurchaseLimit > 0 && packageCellVO.PurchasedAmount == packageCellVO.PurchaseLimit - 1)
		    {
			    this.slider.gameObject.SetActive(false);
			    this.showAllButton.interactable = packageCellVO.BuildingRewardId > 0;
		    }
		    else
		    {
			    this.slider.gameObject.SetActive(true);
			    // A limited package caps the slider at its remaining purchases; for example, a
			    // limit of 10 with 4 bought gives 6. The cap never drops below minValue.
			    this.slider.maxValue = Mathf.Max(packageCellVO.PurchaseLimit > 0 ? packageCellVO.PurchaseLimit - packageCellVO.PurchasedAmount : maxSliderValue, this.slider.minValue);
			    this.showAllButton.interactable = packageCellVO.BuildingRewardId > 0;
		    }
	    }
	    
	    /// <summary>
	    /// Row 0 always shows storage, and resource stats follow from row 1, bounded by the rows
	    /// left. A capacity of long.MaxValue shows only the current amount; otherwise the text is
	    /// amount over capacity.
	    /// </summary>
	    private void SetupResourceAttributes(ResourcesType resourcesType)
	    {
		    var resourceData = BalancingDataService.GetBalancingData<resourceType>((int) resourcesType);
			var storageCapacity = PlayerInventoryService.GetStorageCapacity(resourcesType);
			var storageText = storageCapacity == long.MaxValue ? Localize.Number(PlayerInventoryService.GetValue(resourcesType)) :
				Localize.Text("value_proportional_value", Localize.Number(PlayerInventoryService.GetValue(resourcesType)), Localize.Number(storageCapacity));
		    packageAttributes[0].Setup("StorageIcn", storageText);
		    packageAttributes[0].SetActive(true);
		    if (resourceData.shownStat != null && resourceData.shownStat.Length > 0)
		    {
			    shownStatType[] resourceStats = resourceData.shownStat;
			    int maxIndex = Mathf.Min(packageAttributes.Length - 1, resourceStats.Length);
			    for (int i = 0; i < maxIndex; i++)
			    {
				    var resourceStat = resourceStats[i];
				    packageAttributes[i+1].Setup(resourceStat.icon, ValueTypeTypes.GetLocalizedText(resourceStat.valueType, resourceStat.bonusValue, true));
				    packageAttributes[i+1].SetActive(true);
			    }
		    }

		    // Hiding starts after the stat rows plus the storage row; a start at or past the row
		    // count hides nothing.
		    HideAttributes((resourceData.shownStat?.Length ?? 0) + 1);
	    }

	    private void HideAttributes(int startPoint)
	    {
		    for (var j = startPoint; j < packageAttributes.Length; j++)
		    {
			    packageAttributes[j].SetActive(false);
		    }
	    }
    }
}
