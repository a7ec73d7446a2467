/*
 * Side panel for the selected good. It shows the good's name, storage and stats, plus either a
 * buy/sell area with a slider or, when the good can be neither bought nor sold, its description
 * texts. Init must run before use, because the slider bounds and the buy button's enabled state
 * come from callbacks that Init stores. Callers pass a good to SetSelectedGoods and then pick a
 * mode with SelectBuyModeIfPossible, which resets the slider and updates the conversion display.
 * Buy and sell clicks are raised as events carrying the slider value.
 */
using PELSALIA.AoK.Generated.Balancing;
using System;
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    [Serializable]
    public class FarmManagementSideWidget
    {
        [Header("Description")]
        [SerializeField] private AttributeWidget selectedResourceAttribute;

        [SerializeField] Image selectedResourceDisplayBackground;
        [SerializeField] Image selectedResourcePremiumShine;
        
        [Header("Tabs")]
        [SerializeField] private SelectButtonWidget buyModeButton;
        [SerializeField] private SelectButtonWidget sellModeButton;
        [SerializeField] private GameObject buySellArea;
        [SerializeField] private Image[] buySellBackgroundImages;
        [SerializeField] private Image[] infoOnlyImages;

        [Header("Conversion")]
        [SerializeField] private AttributeWidget buySellResourceInput;
        [SerializeField] private AttributeWidget buySellResourceOutput;
        [SerializeField] private Slider slider;

        [Header("Buy/Sell")]
        [SerializeField] private Button buyButton;
        [SerializeField] Image buyButtonImage;
        [SerializeField] private InteractableWidget greyOutBuyButtonWidget;

        [SerializeField] private Button sellButton;
        [SerializeField] private InteractableWidget greyOutSellButtonWidget;

        [SerializeField] Image decoration;
        [SerializeField] TMP_Text descriptionText1;
        [SerializeField] TMP_Text descriptionText2;
        [SerializeField] GameObject sellOnlyButton;
        [SerializeField] GameObject buyOnlyButton;

        [SerializeField] AttributeWidget[] resourceAttributes;
        [SerializeField] GameObject attributeView;

        [SerializeField] Sprite normalBuyButtonSprite;
        [SerializeField] Sprite normalBuyButtonPressedSprite;
        [SerializeField] Sprite premiumBlueBuyButtonSprite;
        [SerializeField] Sprite premiumBlueBuyButtonPressedSprite;

        /// <summary>
        /// Fills in the slider's minimum, maximum and starting value for the current good and mode.
        /// </summary>
        public delegate void GetSliderBoundsDelegate(out long min, out long max, out long start);

        /// <summary>
        /// Derived from a VO's IsBuyable and IsSellable flags.
        /// </summary>
        private enum SidePanelMode
        {
            None = 0,
            BuyAndSell = 1,
            Buy = 2,
            Sell = 3,
        }

        private GetSliderBoundsDelegate valueCallback;
        private Func<ResourcesType, bool> hasBuyableAmountCallback;

        public bool IsCurrentlyInBuyMode { get; private set; }
        public event Action<int> BuyClicked;
        public event Action<int> SellClicked;

        /// <summary>
        /// Balancing data of the selected good. It is null until SetSelectedGoods runs, which
        /// UpdateSliderDisplay and SetupInputOutputIcons check for.
        /// </summary>
        private resourceType currentType;
        /// <summary>
        /// Stored by SwithPanelMode; the display updates skip their work while it is None.
        /// </summary>
        private SidePanelMode currentPanelMode;

        public void Init(GetSliderBoundsDelegate sliderCallback, Func<ResourcesType, bool> hasBuyableAmount)
        {
            valueCallback = sliderCallback;
            hasBuyableAmountCallback = hasBuyableAmount;

            // Both tab buttons share one handler, and the index given here (0 for buy, 1 for sell)
            // tells them apart.
            buyModeButton.Setup(0);
            buyModeButton.ItemClicked += OnBuyModeTabClicked;

            sellModeButton.Setup(1);
            sellModeButton.ItemClicked += OnBuyModeTabClicked;

            slider.onValueChanged.AddListener(OnSliderChanged);
            buyButton.onClick.AddListener(OnBuyClicked);
            sellButton.onClick.AddListener(OnSellClicked);
        }

        public void Dispose()
        {
            slider.onValueChanged.RemoveListener(OnSliderChanged);
            buyModeButton.ItemClicked -= OnBuyModeTabClicked;
            sellModeButton.ItemClicked -= OnBuyModeTabClicked;
            buyButton.onClick.RemoveListener(OnBuyClicked);
            sellButton.onClick.RemoveListener(OnSellClicked);
        }

        /// <summary>
        /// Toggles the panel parts for a mode. Only None hides the buy/sell area and shows the
        /// description texts, and anyUsed records this. In None it enables the info-only images and
        /// disables the buy/sell backgrounds; every other mode does the reverse.
        /// </summary>
        private void SwithPanelMode(FarmManagementGoodVO vo, SidePanelMode mode)
        {
            bool anyUsed;
            switch (mode)
            {
                case SidePanelMode.BuyAndSell:
                    buySellArea.SetActive(true);
                    decoration.gameObject.SetActive(false);
                    descriptionText1.gameObject.SetActive(false);
                    descriptionText2.gameObject.SetActive(false);
                    buyModeButton.SetActive(true);
                    sellModeButton.SetActive(true);
                    buyOnlyButton.SetActive(false);
                    sellOnlyButton.SetActive(false);
                    anyUsed = false;
                    break;
                case SidePanelMode.Buy:
                    buySellArea.SetActive(true);
                    decoration.gameObject.SetActive(false);
                    descriptionText1.gameObject.SetActive(false);
                    descriptionText2.gameObject.SetActive(false);
                    buyModeButton.SetActive(false);
                    sellModeButton.SetActive(false);
                    buyOnlyButton.SetActive(true);
                    sellOnlyButton.SetActive(false);
                    anyUsed = false;
                    break;
                case SidePanelMode.Sell:
                    buySellArea.SetActive(true);
                    decoration.gameObject.SetActive(false);
                    descriptionText1.gameObject.SetActive(false);
                    descriptionText2.gameObject.SetActive(false);
                    buyModeButton.SetActive(false);
                    buyOnlyButton.SetActive(false);
                    sellModeButton.SetActive(false);
                    sellOnlyButton.SetActive(true);
                    anyUsed = false;
                    break;
                case SidePanelMode.None:
                    buySellArea.SetActive(false);
                    decoration.gameObject.SetActive(true);
                    buyModeButton.SetActive(false);
                    sellModeButton.SetActive(false);
                    sellOnlyButton.SetActive(false);
                    buyOnlyButton.SetActive(false);
                    anyUsed = true;

                    // Each description key is localized with the good's localized name as an
                    // argument. The decoration stays visible only when both descriptions are
                    // empty.
                    if (!string.IsNullOrEmpty(vo.Description1))
                    {
                        descriptionText1.text = Localize.Text(vo.Description1, Localize.Text(currentType.locaKey));
                        descriptionText1.gameObject.SetActive(true);
                        decoration.gameObject.SetActive(false);
                    }
                    else
                    {
                        descriptionText1.gameObject.SetActive(false);
                    }

                    if (!string.IsNullOrEmpty(vo.Description2))
                    {
                        descriptionText2.text = Localize.Text(vo.Description2, Localize.Text(currentType.locaKey));
                        descriptionText2.gameObject.SetActive(true);
                        decoration.gameObject.SetActive(false);
                    }
                    else
                    {
                        descriptionText2.gameObject.SetActive(false);
                    }

                    break;
                default:
                    GGLog.LogWarning("Not defined panel mode " + mode, LogMessageType.UserInterface);
                    anyUsed = false;
                    break;
            }

            for (int i = 0; i < infoOnlyImages.Length; i++)
            {
                var img = infoOnlyImages[i];
                img.enabled = anyUsed;
            }

            for (int i = 0; i < buySellBackgroundImages.Length; i++)
            {
                var img = buySellBackgroundImages[i];
                img.enabled = !anyUsed;
            }

            currentPanelMode = mode;
        }

        /// <summary>
        /// Slot 0 shows storage. A capacity of long.MaxValue shows the amount alone; any other
        /// capacity shows amount/capacity, e.g. 40/100. Stats fill the slots from 1 onward, limited
        /// by the free slots, e.g. 4 widgets and 5 stats show 3 stats.
        /// </summary>
        private void SetupResourceAttributes(ResourcesType resourcesType)
        {
            attributeView.SetActive(true);
            var capacity = PlayerInventoryService.GetStorageCapacity(resourcesType);
            var aboveZero = capacity == long.MaxValue;
            var value = aboveZero
                ? Localize.Number(PlayerInventoryService.GetValue(resourcesType), 0)
                : Localize.Number(PlayerInventoryService.GetValue(resourcesType), 0) + "/" +
                  Localize.Number(capacity, 0);
            resourceAttributes[0].Setup("StorageIcn", value);

            if (currentType.shownStat.Length > 0)
            {
                var shownStat = currentType.shownStat;
                var loopTarget = Mathf.Min(resourceAttributes.Length - 1, shownStat.Length);
                for (int i = 0; i < loopTarget; i++)
                {
                    var stat = shownStat[i];
                    resourceAttributes[i + 1].Setup(stat.icon,
                        ValueTypeTypes.GetLocalizedText(stat.valueType, stat.bonusValue, true));
                }
            }

            // Hiding starts after the last stat slot. With more stats than slots, the start index
            // is past the array end and nothing is hidden.
            HideUnusedSlots(currentType.shownStat.Length + 1, resourceAttributes);
        }

        private static void HideUnusedSlots(int startIndex, AttributeWidget[] array)
        {
            for (int i = startIndex; i < array.Length; i++)
            {
                array[i].SetActive(false);
            }
        }

        /// <summary>
        /// Buyable and sellable gives BuyAndSell, only one of the two gives Buy or Sell, and
        /// neither gives None.
        /// </summary>
        private void SwithPanelMode(FarmManagementGoodVO vo)
        {
            SidePanelMode mode;
            if (vo.IsBuyable && vo.IsSellable)
            {
                mode = SidePanelMode.BuyAndSell;
            }
            else if (vo.IsBuyable)
            {
                mode = SidePanelMode.Buy;
            }
            else if (vo.IsSellable)
            {
                mode = SidePanelMode.Sell;
            }
            else
            {
                mode = SidePanelMode.None;
            }

            SwithPanelMode(vo, mode);
        }

        /// <summary>
        /// The Blue, Golden and Purple premium types all use the premium blue sprites. The disabled
        /// and highlighted sprites are carried over from the button's current state.
        /// </summary>
        private void UpdateBuyButton()
        {
            var spriteState = buyButton.spriteState;
            switch (currentType.premiumType)
            {
                case "Blue":
                case "Golden":
                case "Purple":
                    buyButtonImage.sprite = premiumBlueBuyButtonSprite;
                    buyButton.spriteState = new SpriteState()
                    {
                        disabledSprite = spriteState.disabledSprite, highlightedSprite = spriteState.highlightedSprite,
                        pressedSprite = premiumBlueBuyButtonPressedSprite
                    };
                    break;
                default:
                    buyButtonImage.sprite = normalBuyButtonSprite;
                    buyButton.spriteState = new SpriteState()
                    {
                        disabledSprite = spriteState.disabledSprite, highlightedSprite = spriteState.highlightedSprite,
                        pressedSprite = normalBuyButtonPressedSprite
                    };
                    break;
            }
        }

        /// <summary>
        /// currentType is set first because the panel mode and attribute steps below read it. Sell
        /// is interactable when the player holds any of the good; buy is interactable when the
        /// callback reports a buyable amount above zero. The slider is not touched here, so callers
        /// follow this with SelectBuyModeIfPossible.
        /// </summary>
        public void SetSelectedGoods(FarmManagementGoodVO selectedGoodVO)
        {
            currentType = BalancingDataService.GetBalancingData<resourceType>((int) selectedGoodVO.ResourceType);
            selectedResourceAttribute.Setup(FarmAssetConfiguration.GetResourceNameFromId(currentType.id),
                currentType.locaKey.Localize());
            selectedResourceAttribute.SetTooltipText(currentType.descLocakey.Localize());

            SpriteService.ApplySprite(FarmAssetConfiguration.GetResourceInnerContainerSprite(currentType.premiumType), ref selectedResourceDisplayBackground);
            // The premium shine shows for any non-empty premium type.
            selectedResourcePremiumShine.enabled = !string.IsNullOrEmpty(currentType.premiumType);

            var anyInStore = selectedGoodVO.Amount > 0;
            var hasBuyableAmount = hasBuyableAmountCallback((ResourcesType) currentType.id);
            greyOutSellButtonWidget.SetInteractable(anyInStore);
            sellButton.interactable = anyInStore;
            greyOutBuyButtonWidget.SetInteractable(hasBuyableAmount);
            buyButton.interactable = hasBuyableAmount;

            SwithPanelMode(selectedGoodVO);
            SetupResourceAttributes(selectedGoodVO.ResourceType);
        }

        /// <summary>
        /// Buy mode is used when buying is preferred and the good has a buy price, or when buying
        /// is not preferred but the good has no sell price. Otherwise sell mode is used.
        /// </summary>
        public void SelectBuyModeIfPossible(bool buyModeIsPreferred)
        {
            if (buyModeIsPreferred)
            {
                SelectBuyMode(currentType.buyValue.amount > 0);
            }
            else
            {
                SelectBuyMode(currentType.sellValue.amount <= 0);
            }
        }

        /// <summary>
        /// IsCurrentlyInBuyMode is set before ResetSlider because the bounds callback reads it to
        /// choose between buy and sell limits. The icons and the display then follow the new mode.
        /// </summary>
        private void SelectBuyMode(bool buying)
        {
            buyModeButton.SetSelection(buying);
            buyButton.gameObject.SetActive(buying);

            sellModeButton.SetSelection(!buying);
            sellButton.gameObject.SetActive(!buying);

            IsCurrentlyInBuyMode = buying;

            ResetSlider();
            SetupInputOutputIcons();
            UpdateSliderDisplay();

            if (buying)
            {
                UpdateBuyButton();
            }
        }

        /// <summary>
        /// The listener is removed while the bounds and value are set, so those assignments do not
        /// trigger OnSliderChanged. The caller refreshes the display afterwards.
        /// </summary>
        private void ResetSlider()
        {
            valueCallback(out var min, out var max, out var start);
            slider.onValueChanged.RemoveListener(OnSliderChanged);
            slider.maxValue = max;
            slider.minValue = min;
            slider.value = start;
            slider.onValueChanged.AddListener(OnSliderChanged);
        }

        private void UpdateSliderDisplay()
        {
            if (currentType == null)
            {
                return;
            }

            if (currentPanelMode == SidePanelMode.None)
            {
                return;
            }

            // Buying turns the price resource into the good, and selling turns the good into the
            // sell resource. For example, a buy price of 5 with the slider at 12 shows 60 in and
            // 12 out; a sell price of 3 with the slider at 10 shows 10 in and 30 out.
            var value = slider.value;
            string inputValue, outputValue;
            if (IsCurrentlyInBuyMode)
            {
                inputValue = Localize.Number(currentType.buyValue.amount * value, 0);
                outputValue = Localize.Number(value, 0);
            }
            else
            {
                inputValue = Localize.Number(value, 0);
                outputValue = Localize.Number(currentType.sellValue.amount * value, 0);
            }

            buySellResourceInput.SetTextValue(inputValue);
            buySellResourceOutput.SetTextValue(outputValue);
        }

        private void SetupInputOutputIcons()
        {
            if (currentType == null)
            {
                return;
            }

            if (currentPanelMode == SidePanelMode.None)
            {
                return;
            }

            // The input icon is what is paid and the output icon is what is received, matching the
            // amounts in UpdateSliderDisplay.
            string icon1;
            string icon2;
            if (IsCurrentlyInBuyMode)
            {
                icon1 = FarmAssetConfiguration.GetResourceNameFromId(currentType.buyValue.resourceId);
                icon2 = FarmAssetConfiguration.GetResourceNameFromId(currentType.id);
            }
            else
            {
                icon1 = FarmAssetConfiguration.GetResourceNameFromId(currentType.id);
                icon2 = FarmAssetConfiguration.GetResourceNameFromId(currentType.sellValue.resourceId);
            }
            buySellResourceInput.SetIcon(icon1);
            buySellResourceOutput.SetIcon(icon2);
        }

        /// <summary>
        /// Fires when the user moves the slider; ResetSlider suppresses it during programmatic
        /// changes.
        /// </summary>
        private void OnSliderChanged(float value)
        {
            UpdateSliderDisplay();
        }

        private void OnBuyModeTabClicked(int index)
        {
            SelectBuyMode(index == 0);
        }

        private void OnBuyClicked()
        {
            // The float slider value is cast to int for the event.
            BuyClicked?.Dispatch((int) slider.value);
        }

        private void OnSellClicked()
        {
            SellClicked?.Dispatch((int) slider.value);
        }
    }
}
