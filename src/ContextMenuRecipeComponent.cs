/*
 * Fills the recipe panel of a building's context menu. It shows the product title with the current
 * storage amount, the ingredient costs, the outputs with buff bonuses and XP, the production time,
 * and a stack-size slider. Show subscribes to recipe, building and slider changes, and Hide
 * removes the same handlers, so the two calls must be paired. Every refresh asks ProductionService
 * for a preview for the clicked building and its chosen recipe, then renders from that preview.
 * Moving the slider rewrites the preview's stack size and re-renders the costs and time. The Start
 * button runs a resource check scaled by the stack size and, on success, sends the production
 * request to the server.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Protobuf;
using System;
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace PELSALIA.AoK
{
	public class ContextMenuRecipeComponent : AContextMenuComponent
	{
		[SerializeField] private Button startButton;
		[SerializeField] private Image startButtonImage;
		[SerializeField] private Sprite sowSprite;
		[SerializeField] private Sprite produceSprite;
		[SerializeField] private int[] buildingIdsToShowSowButton;
		[SerializeField] [LocalizedString] private string inStorageTextId = "inStorage";
		[SerializeField] private Slider slider;
		[SerializeField] private TMP_Text recipeTitle;
		[SerializeField] private TMP_Text recipeTime;
		[SerializeField] private Transform recipeInputTransformParent;
		[SerializeField] private Transform recipeOutputTransformParent;
		[SerializeField] private RecipeIngredientComponent recipeComponentPrefab;
		/// <summary>
		/// Pools of widgets created on demand and reused across refreshes; slots past the used
		/// count are deactivated rather than destroyed.
		/// </summary>
		private readonly List<AttributeWidget> _recipeInput = new List<AttributeWidget>(4);
		private readonly List<AttributeWidget> _recipeOutput = new List<AttributeWidget>(4);
		private string _localizedStorageText;
		private string _storageText;
		private BuildingData _buildingData;
		private ProductionPreviewData _previewData;
		private ISelectValueWidget _selectValueWidget;
		private int _attributeId;

		#region Init and Dispose

		public override void Init()
		{
			_localizedStorageText = Localize.Text(inStorageTextId);
			// Slider events reach this component through this widget's ValueChanged, which Show
			// and Hide subscribe to and unsubscribe from.
			_selectValueWidget = new BasicSelectValueWidget().AddSlider(slider);
			RefreshInfo();
		}

		public override void Dispose() { }

		#endregion

		public override void Show()
		{
			startButton.onClick.AddListener(OnStartClicked);
			ContextMenuService.ChosenRecipeChanged += OnChosenRecipeChanged;
			ContextMenuService.ClickedBuildingChanged += OnClickedBuildingChanged;
			_selectValueWidget.ValueChanged += OnSelectedValueChanged;
			RefreshInfo();
			base.Show();
		}

		public override void Hide()
		{
			startButton.onClick.RemoveListener(OnStartClicked);
			ContextMenuService.ChosenRecipeChanged -= OnChosenRecipeChanged;
			ContextMenuService.ClickedBuildingChanged -= OnClickedBuildingChanged;
			_selectValueWidget.ValueChanged -= OnSelectedValueChanged;
			base.Hide();
		}

		public override string ToString() => "RecipeComponent";

		#region Events

		private void OnClickedBuildingChanged(IContextMenuObject building) => RefreshInfo();

		private void RefreshInfo()
		{
			// Both type checks must pass and BuildingData must be set; otherwise the panel keeps
			// showing whatever it last rendered.
			if (!(ContextMenuService.GetClickedBuilding() is IContextMenuRecipeObject recipeObject))
			{
				return;
			}

			if (ContextMenuService.GetClickedBuilding() is IContextMenuBuildingObject buildingObject && buildingObject.BuildingData != null)
			{
				_buildingData = buildingObject.BuildingData;

				var recipeType = ContextMenuService.GetChosenRecipe(recipeObject.RecipeMappingId);
				// A chosen recipe of None falls back to the building's first available recipe, so
				// AvailableRecipes must not be empty.
				_previewData = recipeType != RecipesType.None
					? ProductionService.GetProductionPreview(_buildingData, (int) recipeType)
					: ProductionService.GetProductionPreview(_buildingData, (int) _buildingData.AvailableRecipes[0]);

				// The five render steps all read _previewData and _buildingData, which were just
				// assigned.
				RefreshSliderValues();
				SetRecipeTitle();
				ShowRecipeInputOutput();
				ShowRecipeTime();
				SetButtonImage();
			}
		}

		private void RefreshSliderValues()
		{
			// With a maximum stack of 1 or less there is nothing to choose, so the slider is
			// hidden; otherwise its range becomes 1..MaxStackSize and the selection resets to 1.
			if (_previewData.MaxStackSize <= 1)
			{
				slider.gameObject.SetActive(false);
				return;
			}

			slider.gameObject.SetActive(true);
			_selectValueWidget.SetMinValue(1);
			_selectValueWidget.SetMaxValue(_previewData.MaxStackSize);
			_selectValueWidget.SetSelectedValue(1);
		}

		private void SetRecipeTitle()
		{
			// The title uses only the first product, so Products must have at least one entry.
			var inv = (ResourcesType) _previewData.Products[0].resourceId;
			var productInformation = BalancingDataService.GetBalancingData<resourceType>(_previewData.Products[0].resourceId);
			var storageCap = PlayerInventoryService.GetStorageCapacity(inv);

			// long.MaxValue is treated as unlimited storage, so only the count is shown; otherwise
			// it reads count against cap, e.g. 40 of 100.
			if (storageCap == long.MaxValue)
			{
				_storageText = Localize.Number(PlayerInventoryService.GetValue(inv), 0);
			}
			else
			{
				_storageText = Localize.Text("value_proportional_value", Localize.Number(PlayerInventoryService.GetValue(inv), 0), Localize.Number(storageCap, 0));
			}

			recipeTitle.text = $"{Localize.Text(productInformation.locaKey)} ({_localizedStorageText} {_storageText})";
		}

		private void ShowRecipeTime()
		{
			recipeTime.text = Localize.Duration(_previewData.ProductionTime);
		}

		private void AddIngredientComponent(ICollection<AttributeWidget> componentList, Transform parent, int index)
		{
			// Creates a widget only when index is past the end of the pool; if a widget already
			// sits at that index, it is reused.
			if (index > componentList.Count - 1)
			{
				var newComponent = Instantiate(recipeComponentPrefab, parent);
				var attributeWidget = newComponent.AttributeWidget;

				componentList.Add(attributeWidget);
			}
		}

		private void ShowRecipeInputOutput()
		{
			// aggregate all repeating cost entries into the same cost per resource id 
			var ingredientCostCounter = new Dictionary<int, long>(_previewData.Costs.Length);
			TooltipService.HideInfoBox();
			foreach (var costObject in _previewData.Costs)
			{
				if (costObject == null)
				{
					continue;
				}

				// Costs are scaled by the stack size and summed per resource id: entries for id 5
				// with amounts 3 and 2 at stack size 4 become 12 + 8 = 20.
				long cost = costObject.amount * _previewData.StackSize;
				var resId = costObject.resourceId;
				if (ingredientCostCounter.TryGetValue(resId, out long currentCost))
				{
					ingredientCostCounter[resId] = currentCost + cost;
				}
				else
				{
					ingredientCostCounter.Add(resId, cost);
				}
			}

			int currentIdx = 0;
			foreach (KeyValuePair<int, long> model in ingredientCostCounter)
			{
				//- create attribute widgets which are not created yet
				AddIngredientComponent(_recipeInput, recipeInputTransformParent, currentIdx);

				string value = string.Empty;
				string icon = string.Empty;
				var resType = (ResourcesType) model.Key;
				long modelValue = model.Value;
				// Coins and rubies show just the required amount. Other resources show
				// "owned/required". A non-currency entry with a total of zero or less keeps an
				// empty icon and text.
				if (resType == ResourcesType.Coins || resType == ResourcesType.Rubies)
				{
					value = Localize.Number(modelValue, 0);
					icon = resType.GetSpriteName();
				}
				else if (modelValue > 0)
				{
					value = Localize.Number(PlayerInventoryService.GetValue(resType), 0) + "/" + Localize.Number(modelValue, 0);
					icon = resType.GetSpriteName();
				}

				//- set the values
				var spawnedWidget = _recipeInput[currentIdx];
				// The index advances only when Setup returns true, so a slot that was not filled
				// is reused by the next entry and later hidden by HideUnusedSlots.
				if (spawnedWidget.Setup(icon, value))
				{
					spawnedWidget.SetActive(true);
					var resourceObject = BalancingDataService.GetBalancingData<resourceType>((int) resType);
					spawnedWidget.SetTooltipText(Localize.Text(resourceObject.descLocakey));

					// The text material is positive when the player owns at least the required
					// total, and negative otherwise.
					var textMat = PlayerInventoryService.GetValue(resType) >= modelValue ? Configurations.FarmAssetConfiguration.PositiveArialMaterial : Configurations.FarmAssetConfiguration.NegativeArialMaterial;
					spawnedWidget.SetTextMaterial(textMat);

					currentIdx++;
				}
			}

			HideUnusedSlots(currentIdx, _recipeInput.ToArray());

			//Product && XP
			currentIdx = 0;
			foreach (var productModel in _previewData.Products) //Output
			{
				//- create attribute widgets which are not created yet
				AddIngredientComponent(_recipeOutput, recipeOutputTransformParent, currentIdx);
				// The base output is scaled by the stack size, and a zero total leaves the text
				// empty.
				string value = productModel.amount * _previewData.StackSize > 0 ? Localize.Number(productModel.amount * _previewData.StackSize, 0) : string.Empty;

				var buff = BuffService.GetGameBuff(BuffContextType.Production, BuffHierarchyType.Building, _buildingData,
					BuffTargetType.Product, productModel.resourceId, true);
				// The bonus is the buffed amount minus the plain amount, per stack: amount 2
				// buffed to 3 at stack size 4 shows "8" followed by a +4 suffix.
				int diff = buff.ApplyTo(productModel.amount) - productModel.amount;
				int Diff = diff * _previewData.StackSize;
				if (Diff > 0)
				{
					value = $"{value}{Localize.Text("value_nominal_add", Localize.Number(Diff, 0))}";
				}

				var resourceType = (ResourcesType) productModel.resourceId;
				//- set the values
				_recipeOutput[currentIdx].Setup(resourceType.GetSpriteName(), value);
				var resourceObject = BalancingDataService.GetBalancingData<resourceType>((int) resourceType);
				_recipeOutput[currentIdx].SetTooltipText(Localize.Text(resourceObject.descLocakey));
				_recipeOutput[currentIdx++].SetActive(true);
			}

			if (_previewData.Xp > 0)
			{
				AddIngredientComponent(_recipeOutput, recipeOutputTransformParent, currentIdx);
				// XP uses the same pattern: the base XP and the bonus from BuffProvider are both
				// multiplied by the stack size.
				string value = Localize.Number(_previewData.Xp * _previewData.StackSize, 0);

				int XpDiff = BuffProvider.GetPlayerXpProductionBonusAmount(_previewData.Xp, _buildingData.FarmType);
				if (XpDiff > 0)
				{
					value = $"{value}{Localize.Text("value_nominal_add", Localize.Number(XpDiff * _previewData.StackSize, 0))}";
				}

				_recipeOutput[currentIdx].Setup("XpIcn", value);
				_recipeOutput[currentIdx].SetTooltipText(Localize.Text(BalancingDataService.Constants.xpDescLocakey));
				_recipeOutput[currentIdx++].SetActive(true);
			}

			// The XP slot continues from the products' index, so a single HideUnusedSlots call
			// covers both.
			HideUnusedSlots(currentIdx, _recipeOutput.ToArray());
		}

		private static void HideUnusedSlots(int startIndex, IReadOnlyList<AttributeWidget> array)
		{
			for (int i = startIndex; i < array.Count; i++)
			{
				array[i].SetActive(false);
			}
		}

		private void SetButtonImage()
		{
			// Shows the sow sprite when the building's XmlId is in buildingIdsToShowSowButton;
			// every other building gets the produce sprite.
			for (var i = 0; i < buildingIdsToShowSowButton.Length; i++)
			{
				if (buildingIdsToShowSowButton[i] != _buildingData.XmlId)
				{
					continue;
				}

				startButtonImage.sprite = sowSprite;
				return;
			}

			startButtonImage.sprite = produceSprite;
		}

		private void OnSelectedValueChanged(SelectedValueChangedVO changeVo)
		{
			// The stack size is written into the preview object itself, so OnStartClicked and
			// StartProduction later use the value the player picked.
			_previewData.StackSize = Convert.ToInt32(changeVo.NewValue);
			ShowRecipeInputOutput();
			ShowRecipeTime();
		}

		private void OnStartClicked()
		{
			TooltipService.HideInfoBox();
			// _buildingData is assigned just before _previewData in RefreshInfo, so a set preview
			// means building data is present; production starts only from the Idle state.
			if (_previewData == null || _buildingData.BuildingState != BuildingState.Idle)
			{
				return;
			}

			// The costs checked are the unscaled preview costs with the stack size as multiplier;
			// StartProduction runs only from the success callback.
			var parameters = new ResourceRequirementsParameters(_previewData.Costs, PlayerInventoryService.InventoryProvider)
				.WithSuccessCallback(StartProduction)
				.WithMultiplier(_previewData.StackSize);

			ResourceCheckerService.CheckResourceRequirements(parameters);
		}

		private void StartProduction()
		{
			// The full preview, including the chosen stack size, is sent to the server. The
			// context menu is closed afterwards.
			StartProductionServerAction.Send(PlayerService.MyPlayerId, FarmService.CurrentFarmType, _buildingData.BuildingId, _previewData);
			ContextMenuService.CloseContextMenu();
			ParticleService.ShowParticle(_buildingData, ParticleType.ProductionStart);
		}

		private void OnChosenRecipeChanged(ChosenRecipeChangedVO eventVo) => RefreshInfo();
		#endregion
	}
}
