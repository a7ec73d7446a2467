using System;
using Core.Localization;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
/// <summary>
/// Lets the player sell part of a resource when collecting would overflow storage; the slider
/// starts at the amount that must go.
/// </summary>
public class QuickSellDialog : ADialogView<QuickSellDialogProperties>
{
    public enum QuickSellGoToType
    {
        GoesToContracts,
        GoesToNursery
    }

    /// <summary>
    /// This struct relates resource type to a GoToTextId key and a given
    /// sprite to use aside the GoToText.
    /// </summary>
    [Serializable]
    public class ResourceQuickSell
    {
        public QuickSellGoToType GoToType;
        [LocalizedString]
        public string GoToTextId;
        public Sprite GoToImage;
    }
    
    [SerializeField, LocalizedString]
    private string quickSellTextId;
    [Header("Resource types")]
    [SerializeField] 
    private ResourceQuickSell[] quickSellResourceTypes;
    [Header("View links")]
    [SerializeField]
    private LockableInteractableWidget contractsButtonWidget;
    [SerializeField]
    private Button sellButton;
    [SerializeField]
    private TextMeshProUGUI contractsText;
    [SerializeField]
    private TextMeshProUGUI quickSellText;
    [SerializeField]
    private Image resourceIcon;
    [SerializeField]
    private Image goToIcon;
    [SerializeField]
    private TextMeshProUGUI currentAmountText;
    [SerializeField]
    private AttributeWidget resourceInput;
    [SerializeField]
    private AttributeWidget resourceOutput;
    [SerializeField]
    private Slider sellSlider;

    private resourceType currentType;
    private long minAmountToSell;
    private bool isSelling;
    private ResourceQuickSell currentResourceQuickSell;

    /// <summary>
    /// Used as the default until PropertiesUpdated picks the action for the resource.
    /// </summary>
    private Action currentGoToAction = goToNurseryTowerAction;
    
    protected override void PropertiesUpdated(QuickSellDialogProperties newProperties)
    {
        currentType = BalancingDataService.GetBalancingData<resourceType>((int)newProperties.Resource);
        currentResourceQuickSell = GetResourceQuickSellFromCurrentType(currentType, out currentGoToAction);
        // Surplus that does not fit. Example: collecting 50 with 20 free gives 30. Can be zero or
        // negative when everything fits.
        minAmountToSell = newProperties.CollectableAmount - PlayerInventoryService.GetFreeStorageCapacity(newProperties.Resource);
        var maxAmountOwned = PlayerInventoryService.GetValue(newProperties.Resource);
        
        UpdateTexts(newProperties.Resource);
        UpdateGoToIcon();
        
        sellSlider.minValue = minAmountToSell;
        sellSlider.maxValue = maxAmountOwned;
        sellSlider.value = minAmountToSell;

        var resourceName = FarmAssetConfiguration.GetResourceNameFromId(currentType.id);
        SpriteService.ApplySprite(resourceName, ref resourceIcon);
        resourceInput.SetIcon(resourceName);
        resourceOutput.SetIcon(FarmAssetConfiguration.GetResourceNameFromId(currentType.sellValue.resourceId));
        
        UpdateValues();

        isSelling = false;

        // Without any stock nothing can be sold, so slider and button are locked.
        sellSlider.interactable = maxAmountOwned > 0;
        sellButton.interactable = maxAmountOwned > 0;
    }

    /// <summary>
    /// Mana goes to the nursery tower products tab, every other type goes to contracts.
    /// </summary>
    private ResourceQuickSell GetResourceQuickSellFromCurrentType(resourceType resourceType, out Action actionToRun)
    {
        ResourceQuickSell result;
        switch (resourceType.type.ToLowerInvariant())
        {
            case "mana":
                actionToRun = goToNurseryTowerAction;
                result = GetResourceQuickSellByGoToType(QuickSellGoToType.GoesToNursery);
                break;
            default:
                actionToRun = goToMarketAction;
                result = GetResourceQuickSellByGoToType(QuickSellGoToType.GoesToContracts);
                break;
        }

        return result;
    }

    private ResourceQuickSell GetResourceQuickSellByGoToType(QuickSellGoToType goToType)
    {
        for (int i = 0; i < quickSellResourceTypes.Length; i++)
        {
            var resourceQuickSell = quickSellResourceTypes[i];
            if (resourceQuickSell.GoToType == goToType)
                return resourceQuickSell;
        }

        // Thrown when the inspector list has no entry for the needed GoToType.
        throw new IndexOutOfRangeException($"No quick sell found for GoToType {goToType}");
    }

    private void UpdateGoToIcon()
    {
        goToIcon.sprite = currentResourceQuickSell.GoToImage;
    }

    protected override void DialogLoad()
    {
        contractsButtonWidget.Initialize();
        this.sellButton.onClick.AddListener(OnSellClicked);
        this.contractsButtonWidget.AddButtonClickedListener(OnContractsClicked);
        this.sellSlider.onValueChanged.AddListener(OnSliderChanged);
    }

    protected override void DialogUnload()
    {
        this.sellButton.onClick.RemoveListener(OnSellClicked);
        this.contractsButtonWidget.RemoveButtonClickedListener(OnContractsClicked);
        this.sellSlider.onValueChanged.RemoveListener(OnSliderChanged);
    }

    protected override void DialogShow()
    {
    }

    protected override void DialogHide()
    {
    }

    private void OnSellClicked()
    {
        // Blocks double taps while the server call runs; reset only by the next PropertiesUpdated.
        if (!isSelling)
        {
            isSelling = true;
            
            // Slider value is cut to int; it sells from the resource in oldProperties.
            SellProductsServerAction.Send(PlayerService.MyPlayerId, (int)oldProperties.Resource, (int)this.sellSlider.value, null, OnSellSuccess, OnSellFailed);
            AudioService.PlayInteractionSound(InteractionSoundType.SellingItems);
        }
    }

    private void OnSellSuccess()
    {
        oldProperties.SuccessSellAction.Dispatch();
        CloseDialog();
    }

    private void OnSellFailed(StatusCode statusCode)
    {
        // The dialog closes on failure too, without a message.
        CloseDialog();
    }

    private static readonly Action goToNurseryTowerAction = () => UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.WaterTowerDialogIdentifier, new WaterTowerDialogProperties{PreselectedTab = WaterTowerDialogProperties.WaterTowerTab.Products}));
    private static readonly Action goToMarketAction = MarketService.OpenContractsDialog;

    private void OnContractsClicked()
    {
        currentGoToAction();
        CloseDialog();
    }
    
    private void OnSliderChanged(float newValue)
    {
        UpdateValues();
    }

    private void UpdateValues()
    {
        // Output total is the unit sell value times the slider amount, e.g. 5 per unit at 30 gives
        // 150.
        string allttv = Localize.Number(currentType.sellValue.amount * sellSlider.value);
        resourceOutput.SetTextValue(allttv);
        resourceInput.SetTextValue(Localize.Number(sellSlider.value));
    }
    
    private void UpdateTexts(ResourcesType resourceType)
    {
        var goToTextId = currentResourceQuickSell.GoToTextId;
        this.contractsText.text = Localize.Text(goToTextId, resourceType.LocalizedName());
        this.quickSellText.text = Localize.Text(quickSellTextId, this.minAmountToSell, resourceType.LocalizedName());
        this.currentAmountText.text = Localize.Text("value_proportional_value", Localize.Number(PlayerInventoryService.GetValue(resourceType)), Localize.Number(PlayerInventoryService.GetStorageCapacity(resourceType)));
    }
}
}
