/*
 * Shows the fuel panel for the clicked farm machine, where the player picks how much of the chosen
 * fuel to burn for a timed buff. RefreshInfo loads the chosen fuel, the machine and buff balancing
 * data, and the base buff, plus a subscription buff when the active subscription includes one. It
 * then resets the slider and redraws the texts. Slider moves redraw only the texts through
 * RefreshDisplayedValues. Building and recipe changes rerun RefreshInfo in full. While a buff from
 * this machine is running, the panel registers for once-per-second updates to count down the
 * remaining time. Start verifies the fuel is available, then spends it and closes the menu.
 */
using System;
using System.Collections.Generic;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Slider = UnityEngine.UI.Slider;

namespace PELSALIA.AoK
{
    [UsedImplicitly]
    public class ContextMenuFuelComponent : AContextMenuComponent, IUpdate
    {
        [SerializeField]
        private TMP_Text recipeTitle;

        [SerializeField]
        private Slider slider;

        [SerializeField]
        private Button startButton;

        [SerializeField]
        private Transform recipeInputTransformParent;

        [SerializeField]
        private RecipeIngredientComponent recipeComponentPrefab;

        [SerializeField]
        private TMP_Text timeTextField;

        [SerializeField]
        private TMP_Text remainingBuffTimeTextField;

        [SerializeField]
        private TMP_Text valueTextField;

        [SerializeField]
        private TMP_Text buffValueTextField;

        [SerializeField]
        private PreviewImageWidget buffImageWidget;

        [SerializeField] 
        [LocalizedString] 
        private string inStorageTextId = "inStorage";

        [SerializeField]
        [LocalizedString]
        private string buffValuePercentageTextId;

        [SerializeField]
        [LocalizedString]
        private string buffValueAddTextId;

        [SerializeField]
        [LocalizedString]
        private string buffAdditionalTimeTextId;

        /// <summary>
        /// The fields below cache what RefreshInfo loaded. The Show helpers read them, so they are
        /// only valid after a RefreshInfo that got past its early returns.
        /// </summary>
        private OutskirtsType currentFarmMachine;
        private outsideBuildingType currentFarmMachineData;
        private ResourcesType currentFuel;
        private resourceType currentFuelData;
        private BuffData activeBuffFromCurrentFarmMachine;
        private buffType currentBuffType;
        /// <summary>
        /// The list grows lazily in AddIngredientComponent. Index 0 holds the single fuel input
        /// widget.
        /// </summary>
        private readonly List<AttributeWidget> recipeInput = new List<AttributeWidget>(4);
        /// <summary>
        /// Tracks whether this panel is registered with TimeService, so RefreshInfo does not
        /// register it a second time.
        /// </summary>
        private bool hasRegisteredUpdate;
        private ISelectValueWidget selectValueWidget;
        private string localizedStorageText;
        private string storageText;

        /// <summary>
        /// The base buff comes from the machine's buff type. The subscription buff and the combined
        /// buff are set only when the active subscription includes the stage's club buff, and they
        /// are null otherwise.
        /// </summary>
        private GameBuff baseFarmMachineBuff;
        private GameBuff subscriptionFarmMachineBuff;
        private GameBuff combinedFarmMachineBuff;

        /// <summary>
        /// Runs every second while registered. It shows and refreshes the remaining-time text as
        /// long as the active buff has time left. Once the time runs out, it unregisters and clears
        /// the flag so a later RefreshInfo can register again.
        /// </summary>
        public void UpdateCall()
        {
            if (activeBuffFromCurrentFarmMachine != null && activeBuffFromCurrentFarmMachine.RemainingTime > 0.0f)
            {
                if (!remainingBuffTimeTextField.gameObject.activeSelf)
                {
                    remainingBuffTimeTextField.gameObject.SetActive(true);
                }

                ShowRemainingBuffTime();
            }
            else
            {
                TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
                hasRegisteredUpdate = false;
            }
        }

        public override void Init()
        {
            // Localized once here and reused by every SetResourceTitle call.
            localizedStorageText = inStorageTextId.Localize();

            // The widget must exist before RefreshInfo, because RefreshSliderValues and the Show
            // helpers read it.
            selectValueWidget = new BasicSelectValueWidget().AddSlider(slider);

            RefreshInfo();
        }

        public override void Dispose()
        {
        }

        public override void Show()
        {
            // Every subscription added here is removed in Hide. Without that, reopening the menu
            // would stack duplicate handlers.
            startButton.onClick.AddListener(OnStartClicked);
            selectValueWidget.ValueChanged += OnSelectedValueChanged;

            OutskirtsService.ChosenRecipeChanged += OnChosenRecourceChanged;
            ContextMenuService.ClickedBuildingChanged += OnClickedBuildingChanged;

            RefreshInfo();

            base.Show();
        }

        public override void Hide()
        {
            startButton.onClick.RemoveListener(OnStartClicked);
            selectValueWidget.ValueChanged -= OnSelectedValueChanged;

            OutskirtsService.ChosenRecipeChanged -= OnChosenRecourceChanged;
            ContextMenuService.ClickedBuildingChanged -= OnClickedBuildingChanged;

            base.Hide();
        }

        private void RefreshInfo()
        {
            // The clicked building is cast directly to a farm machine, so this panel assumes the
            // menu was opened on one.
            currentFarmMachine = ((IFarmMachineContextMenuObject)ContextMenuService.GetClickedBuilding()).OutskirtsType;

            //Nothing selected. Error State
            if (currentFarmMachine == OutskirtsType.None)
            {
                return;
            }

            // Without a saved fuel for this machine, the cached fields and texts keep their
            // previous values.
            if (!OutskirtsService.TryGetChosenChosenRecipe(currentFarmMachine, out currentFuel))
            {
                return;
            }

            //Nothing selected, no need to continue.
            if (currentFuel == ResourcesType.None)
            {
                return;
            }

            currentFuelData = BalancingDataService.GetBalancingData<resourceType>((int)currentFuel);
            currentFarmMachineData = BalancingDataService.GetBalancingData<outsideBuildingType>((int)currentFarmMachine);

            var buffType = OutskirtsModel.GetBuffType(currentFarmMachine, true);
            currentBuffType = BalancingDataService.GetBalancingData<Generated.Balancing.buffType>((int)buffType);

            activeBuffFromCurrentFarmMachine = BuffService.GetBuffDataByTypeId(currentBuffType.id);

            baseFarmMachineBuff = BuffBuilder.CreateGameBuffFromBuffId(currentBuffType.id);

            //Check if active subscription has better buff and use it instead
            var bonusSubscriptionBuffType = currentFarmMachineData.outsideBuildingStage[OutskirtsService.GetOutskirtLevel(currentFarmMachine) - 1].farmClubBuffId;
            subscriptionFarmMachineBuff = null;
            combinedFarmMachineBuff = null;
            if (SubscriptionsService.IsBuffIncludedInActiveSubscription(bonusSubscriptionBuffType))
            {
                subscriptionFarmMachineBuff = BuffBuilder.CreateGameBuffFromBuffId(bonusSubscriptionBuffType);

                combinedFarmMachineBuff = GameBuff.Combine(baseFarmMachineBuff, subscriptionFarmMachineBuff);
            }

            // Registration happens only when the buff has time left and the panel is not already
            // registered. UpdateCall later removes it once the buff expires.
            if (activeBuffFromCurrentFarmMachine != null && activeBuffFromCurrentFarmMachine.RemainingTime > 0 && !hasRegisteredUpdate)
            {
                TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);
                hasRegisteredUpdate = true;
            }

            SetResourceTitle(currentFuel, currentFuelData.locaKey);

            // The slider resets to 1 before the texts are drawn, because every displayed value
            // depends on the selected amount.
            RefreshSliderValues();
            RefreshDisplayedValues();
        }

        private void RefreshDisplayedValues()
        {
            ShowInput();
            ShowAdditionalBuffTime();
            ShowRemainingBuffTime();
            ShowBuffValue();
            ShowBuffIcon();
        }

        private void ShowBuffIcon()
        {
            buffImageWidget.Setup(currentFarmMachineData.buffIcon);
        }

        private void SetResourceTitle(ResourcesType resourceType, string locaKey)
        {
            // A capacity of long.MaxValue is treated as unlimited, so only the owned amount is
            // shown. Otherwise the amount and the capacity both go through the
            // "value_proportional_value" text.
            long maxCapacity = PlayerInventoryService.GetStorageCapacity(resourceType);

            long currentAmount = PlayerInventoryService.GetValue(resourceType);

            if (maxCapacity == long.MaxValue)
            {
                storageText = Core.Localization.Localize.Number(currentAmount);
            }
            else
            {
                storageText = "value_proportional_value".Localize(Core.Localization.Localize.Number(currentAmount), Core.Localization.Localize.Number(maxCapacity));
            }

            recipeTitle.text = string.Format("{0} ({1} {2})", locaKey.Localize(), localizedStorageText, storageText);
        }

        private void RefreshSliderValues()
        {
            // The slider is hidden when the player owns 1 or fewer. The maximum is clamped to at
            // least 1, so owning 0 still gives a range of 1 to 1.
            long ownedItemAmount = PlayerInventoryService.GetValue(currentFuel);

            slider.gameObject.SetActive(ownedItemAmount > 1);

            selectValueWidget.SetMinValue(1);
            selectValueWidget.SetMaxValue(Math.Max(1, ownedItemAmount));
            selectValueWidget.SetSelectedValue(1);
        }

        /// <summary>
        /// Reuses the one input widget and shows owned/selected, for example 5/2 when 5 are owned
        /// and 2 are selected. The text is drawn with the negative material when nothing is owned.
        /// </summary>
        private void ShowInput()
        {
            AddIngredientComponent(recipeInput, recipeInputTransformParent, 0);

            AttributeWidget attributeWidget = recipeInput[0];

            long ownedItemAmount = PlayerInventoryService.GetValue(currentFuel);
            string attributeValueDisplay = Core.Localization.Localize.Number(ownedItemAmount) + "/" + Core.Localization.Localize.Number(selectValueWidget.SelectedValue);

            if (attributeWidget.Setup(currentFuel.GetSpriteName(), attributeValueDisplay))
            {
                attributeWidget.SetActive(true);

                attributeWidget.SetTextMaterial(ownedItemAmount > 0 ? Configurations.FarmAssetConfiguration.PositiveArialMaterial : Configurations.FarmAssetConfiguration.NegativeArialMaterial);
            }
        }

        private void ShowAdditionalBuffTime()
        {
            // The buff time in seconds is divided by 86400 to get days. For example, a timeValue
            // of 3600 with 48 selected gives 172800 seconds, which is passed as 2.
            timeTextField.text = "+ " + buffAdditionalTimeTextId.Localize(GetSelectedBuffTimeInSeconds() / 86400f);
        }

        /// <summary>
        /// Picks a display mode from whichever value the base buff has set. A factor addition shows
        /// as a percentage, for example 0.25 becomes 25. A multiplication target also shows as a
        /// percentage, and its bonus is taken from the combined buff's target. A flat addition
        /// shows the balancing addition, and its bonus is the subscription buff applied to it minus
        /// the base, for example 15 minus 10 gives 5. The bonus line is shown only when that bonus
        /// is above 0.
        /// </summary>
        private void ShowBuffValue()
        {
            string subscriptionText = string.Empty;
            string localKey = buffValueAddTextId;
            double baseBuffValue = 0;
            double subscriptionBuffValue = 0;

            if (baseFarmMachineBuff.FactorAddition > 0)
            {
                baseBuffValue = baseFarmMachineBuff.FactorAddition;

                if (subscriptionFarmMachineBuff != null)
                {
                    subscriptionBuffValue = subscriptionFarmMachineBuff.FactorAddition;
                }

                baseBuffValue *= 100;
                subscriptionBuffValue *= 100;

                localKey = buffValuePercentageTextId;
            }
            else if (baseFarmMachineBuff.FactorAdditionMultiplicationTarget > 0)
            {
                baseBuffValue = baseFarmMachineBuff.FactorAdditionMultiplicationTarget;

                if (subscriptionFarmMachineBuff != null && subscriptionFarmMachineBuff.FactorAdditionMultiplication > 0)
                {
                    subscriptionBuffValue = combinedFarmMachineBuff.FactorAdditionMultiplicationTarget;
                }

                baseBuffValue *= 100;
                subscriptionBuffValue *= 100;

                localKey = buffValuePercentageTextId;
            }
            else if (baseFarmMachineBuff.Addition > 0)
            {
                baseBuffValue = currentBuffType.addition;

                if (subscriptionFarmMachineBuff != null)
                {
                    subscriptionBuffValue = subscriptionFarmMachineBuff.ApplyTo(baseBuffValue) - baseBuffValue;
                }

                localKey = buffValueAddTextId;
            }
            else
            {
                GGLog.LogWarning("Unknown buff values! BuffId: " + currentBuffType.Id, LogMessageType.BuffSystem);
            }

            if (subscriptionBuffValue > 0)
            {
                subscriptionText = $"{localKey.Localize(Core.Localization.Localize.Number(subscriptionBuffValue))}";
            }

            var mainText = $"{localKey.Localize(Core.Localization.Localize.Number(baseBuffValue))}";

            valueTextField.text = mainText;
            buffValueTextField.text = subscriptionText;
            buffValueTextField.transform.gameObject.SetActive(!string.IsNullOrEmpty(subscriptionText));
        }

        /// <summary>
        /// Adds the time that the selected fuel amount would grant to the time left on the running
        /// buff. The sum is shown as a duration.
        /// </summary>
        private void ShowRemainingBuffTime()
        {
            float time = GetSelectedBuffTimeInSeconds();

            if (activeBuffFromCurrentFarmMachine != null && activeBuffFromCurrentFarmMachine.RemainingTime > 0)
            {
                time += activeBuffFromCurrentFarmMachine.RemainingTime;
            }

            remainingBuffTimeTextField.text = Core.Localization.Localize.Duration(time);
        }

        private float GetSelectedBuffTimeInSeconds()
        {
            // The fuel's balancing timeValue is the buff time for one unit of fuel, so it is
            // multiplied by the selected count.
            return currentFuelData.timeValue * (float)selectValueWidget.SelectedValue;
        }

        /// <summary>
        /// Instantiates a prefab only when index is past the end of the list. For example, an empty
        /// list has Count - 1 = -1, so index 0 creates one widget, and later calls reuse it.
        /// </summary>
        private void AddIngredientComponent(ICollection<AttributeWidget> componentList, Transform parent, int index)
        {
            if (index > componentList.Count - 1)
            {
                RecipeIngredientComponent recipeIngredientComponent = Instantiate(recipeComponentPrefab, parent);

                componentList.Add(recipeIngredientComponent.AttributeWidget);
            }
        }

        private void OnSelectedValueChanged(SelectedValueChangedVO changeVO)
        {
            RefreshDisplayedValues();
        }

        private void OnClickedBuildingChanged(IContextMenuObject contextMenuObject)
        {
            RefreshInfo();
        }

        private void OnStartClicked()
        {
            // StartFarmMachine runs only as the checker's success callback, after the requirement
            // for the selected amount of the current fuel has been checked.
            ResourceRequirementsParameters parameter = new ResourceRequirementsParameters((int)currentFuel, (int)selectValueWidget.SelectedValue, PlayerInventoryService.InventoryProvider).WithSuccessCallback(StartFarmMachine);
            ResourceCheckerService.CheckResourceRequirements(parameter);
        }

        private void StartFarmMachine()
        {
            // Reads the slider value again at callback time, then closes the whole context menu.
            FarmMachineService.UseFuelOnFarmMachine(currentFarmMachine, currentFuel, (int)selectValueWidget.SelectedValue);
            ContextMenuService.CloseContextMenu();
        }

        private void OnChosenRecourceChanged(OutskirtsType outskirtsType, ResourcesType resourcesType)
        {
            RefreshInfo();
        }

        public override string ToString()
        {
            return "FuelComponent";
        }
    }
}
