/*
 * Shows the remaining time, skip cost and output of whichever production, construction or upgrade
 * runs on the building last clicked for the context menu. Show looks up that building's production
 * and construction data, feeds one of their ProgressTime values to the bar, picks the icon by case
 * and registers UpdateCall for every frame until Hide. UpdateCall moves the bar, closes the menu
 * once the tracked time has run out and otherwise refreshes the skip cost text. The skip button
 * first checks the cost through ResourceCheckerService and, on success, sends a server action with
 * the cost it cached. Boost choice and production update events recompute the amount text and
 * boost visuals while production data is held.
 */
using System;
using Core.Localization;
using DG.Tweening;
using PELSALIA.AoK;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class ContextMenuProgressComponent : AContextMenuComponent, IUpdate
    {
        [SerializeField]
        private Image recipeImage;
        
        [SerializeField]
        private Image boostImage;

        [SerializeField]
        private Button skipButton;

        [SerializeField]
        private Progressbar progressBar;
        
        [SerializeField]
        private Image fakelyFilledProgressBar;

        [SerializeField]
        private TMP_Text goldAmount;
        
        [SerializeField]
        private TMP_Text productionAmountText;
        
        [Header("Boost effect on timer")]

        [SerializeField]
        private TMP_Text textForBoostOverTimer;

        [SerializeField]
        [LocalizedString]
        private string textForBoost;
        
        /// <summary>
        /// Building outlives Hide, while Production and construction are cleared there, so handlers
        /// that test for Production stop acting once the component is hidden.
        /// </summary>
        private BuildingData Building;
        private ProductionData Production;
        private ConstructionData construction;
        private ProgressTime progressTime;

        /// <summary>
        /// Holds the cost read at click time; the skip callbacks send this cached value, not the
        /// one shown in the frame they run.
        /// </summary>
        private int skipCosts;

        /// <summary>
        /// A chosen boost of zero maps to RecipesType.None.
        /// </summary>
        private static int ChoosenBoostId => ContextMenuService.ChosenBoost != 0
            ? (int)ContextMenuService.ChosenBoost
            : (int)RecipesType.None;

        public override void Init()
        {
            // The boost overlay starts hidden, and CheckChosenBuffVisibility turns it on for each
            // production.
            fakelyFilledProgressBar.Enable(false);
            ContextMenuService.ChosenBoostChanged += OnBoostChanged;
            ProductionService.ProductionUpdated += OnProductionUpdated;
            
            // Subscriptions made here are removed in Dispose, so Init and Dispose must come in
            // pairs.
            skipButton.onClick.AddListener(OnSkipButtonClicked);

            boostImage.gameObject.SetActive(false);
            textForBoostOverTimer.SetText(Localize.Text(textForBoost));
        }

        public override void Dispose()
        {
            ContextMenuService.ChosenBoostChanged -= OnBoostChanged;
            ProductionService.ProductionUpdated -= OnProductionUpdated;
            skipButton.onClick.RemoveListener(OnSkipButtonClicked);
        }

        public override void Show()
        {
            bool isProduction = false;
            // Needs a clicked object of this interface with non-null BuildingData; otherwise no
            // data is looked up and only the non-production cleanup below runs.
            if (ContextMenuService.GetClickedBuilding() is IContextMenuBuildingObject {BuildingData: { } data})
            {
                Building = data;
                
                Production = ProductionService.GetProductionData(data.IsMyPlayer, data.FarmType, Building.BuildingId);
                construction = BuildingService.GetConstructionData(data.IsMyPlayer, data.FarmType, data.BuildingId);

                // Production time wins over construction time when both are non-negative. With
                // neither, progressTime becomes null, the bar keeps its old range and UpdateCall
                // stops moving it.
                if (Production != null && Production.RemainingTime.RemainingTime >= 0)
                {
                    UpdateProgress(Production.RemainingTime);
                }
                else if(construction != null && construction.RemainingTime.RemainingTime >= 0)
                {
                    UpdateProgress(construction.RemainingTime);
                }
                else
                {
                    UpdateProgress(null);
                }

                // The layout is chosen apart from the time source: any production data makes it a
                // production, otherwise the building state decides between upgrade and new
                // construction.
                if (Production != null)
                {
                    //production / recipe
                    SetUpAsProduction();
                    isProduction = true;
                }
                else if (Building.BuildingState == BuildingState.Upgrading)
                {
                    //upgrade
                    SetUpAsUpgrading();
                }
                else if (Building.BuildingState == BuildingState.Constructing)
                {
                    //new construction
                    SetUpAsNewConstruction();
                }
                else
                {
                    recipeImage.enabled = false;
                    productionAmountText.gameObject.SetActive(false);
                    boostImage.gameObject.SetActive(false);
                }
            }

            // The boost text and filled bar belong to productions only, so every other case hides
            // them.
            if (!isProduction)
            {
                textForBoostOverTimer.Enable(false);
                fakelyFilledProgressBar.Enable(false);
            }
            
            base.Show();
            // Paired with RemoveUpdateCall in Hide.
            TimeService.AddUpdateCall(this, UpdateIntervall.EveryUpdate);
        }

        private void SetUpAsNewConstruction()
        {
            // The sprite arrives in the callback, so recipeImage is enabled only once loading
            // completes.
            AssetBundleService.Get<Sprite>("ProductionIcn").Then(sprite =>
            {
                recipeImage.sprite = sprite;
                recipeImage.enabled = true;
            });
            
            productionAmountText.gameObject.SetActive(false);
            boostImage.gameObject.SetActive(false);
        }
        
        private void SetUpAsUpgrading()
        {
            AssetBundleService.Get<Sprite>("UpgradeIcn").Then(sprite =>
            {
                recipeImage.sprite = sprite;
                recipeImage.enabled = true;
            });
            
            productionAmountText.gameObject.SetActive(false);
            boostImage.gameObject.SetActive(false);
        }

        private void SetUpAsProduction()
        {
            recipeType recipeData = BalancingDataService.GetBalancingData<recipeType>(Production.RecipeId);
            // The first product of the recipe picks the icon, so the recipe needs at least one
            // product.
            string recipeTypeResourceId = FarmAssetConfiguration.GetResourceNameFromId(recipeData.product[0].resourceId);
            AssetBundleService.Get<Sprite>(recipeTypeResourceId).Then(sprite =>
            {
                recipeImage.sprite = sprite;
                recipeImage.enabled = true;
            });

            CheckChosenBuffVisibility();
            UpdateAmount(Building);
        }

        private void CheckChosenBuffVisibility()
        {
            // A booster already recorded on the production takes precedence over the boost chosen
            // in the menu.
            int boostId = (Production.BoosterId > 0) ? Production.BoosterId : ChoosenBoostId;
            bool visible = false;
            bool buildingContainsBoost = (Building != null) && Building.DoesBuildingContainBoost((RecipesType)boostId);
            // The overlay shows only when the building contains this boost, the id is non-zero and
            // the boost's balancing data has skipProduction set.
            if (buildingContainsBoost && boostId != 0)
            { 
                recipeType boostData = BalancingDataService.GetBalancingData<recipeType>(boostId);
                visible = boostData?.skipProduction == true;
            }

            if (visible)
            {
                // Kills a running tween and restarts the scale from zero on x, so repeated boost
                // changes replay a one-second fill instead of stacking tweens.
                var rt = fakelyFilledProgressBar.transform;
                rt.DOKill();
                Vector3 cached = rt.localScale;
                rt.localScale = new Vector3(0, cached.y, cached.z);
                fakelyFilledProgressBar.transform.DOScaleX(1, 1);
            }
            
            textForBoostOverTimer.Enable(visible);
            fakelyFilledProgressBar.Enable(visible);
        }

        public override void Hide()
        {
            Production = null;
            construction = null;
            base.Hide();
            TimeService.RemoveUpdateCall(this, UpdateIntervall.EveryUpdate);
        }
        
        private void UpdateAmount(BuildingData building)
        {
            recipeType data = BalancingDataService.GetBalancingData<recipeType>(Production.RecipeId);
            productType productData = data.product[0];
            
            // Base output: with Production.Amount 3 and a product amount of 5, value is 15.
            int value = Production.Amount * productData.amount;
            
            //value with buff for building
            var buffValue = BuffService.GetGameBuff(BuffContextType.Production, BuffHierarchyType.Building, building,
                BuffTargetType.Product, productData.resourceId, true);
            
            bool buildingContainsBoost = building.DoesBuildingContainBoost(ContextMenuService.ChosenBoost);
            double addition;
            // addition is the gain for one unit times Production.Amount: if the buff turns 5 into
            // 7, it is (7 - 5) * 3 = 6. The recorded booster is used first, then the chosen boost
            // if the building contains it, else only the plain buff.
            if (Production.BoosterId > 0)
            {
                var boostData = BalancingDataModel.GetBalancingData<recipeType>(Production.BoosterId);
                addition = (buffValue.ApplyToWithModificatons(productData.amount, 0, boostData.buffFactorAddition) -
                            productData.amount) *
                           Production.Amount;
            }
            else if (buildingContainsBoost)
            {
                var boostData = BalancingDataModel.GetBalancingData<recipeType>((int) ContextMenuService.ChosenBoost);
                addition = (buffValue.ApplyToWithModificatons(productData.amount, 0, boostData.buffFactorAddition) -
                            productData.amount) *
                           Production.Amount;
            }
            else
            {
                addition = (buffValue.ApplyTo(productData.amount) - productData.amount) * Production.Amount;
            }
            
            // The highlighted material marks a preview: no booster is recorded yet, but the
            // building contains the boost chosen in the menu.
            SetTextVisualPositive(Production.BoosterId <= 0 && buildingContainsBoost);
            // With addition close to zero only the base value is shown; otherwise the localized
            // value_nominal_add text with the addition is appended to it.
            productionAmountText.text = !Mathd.Approximately(addition, 0)
                ? $"{value.Number()}{"value_nominal_add".Text(addition.Number())}"
                : value.Number();
            productionAmountText.gameObject.SetActive(true);
            
            UpdateBoostImage();
        }

        private void UpdateBoostImage()
        {
            //use boost if it was manually used for the recipe
            if (Production != null && Production.BoosterId > 0)
            {
                recipeType boostData = BalancingDataService.GetBalancingData<recipeType>(Production.BoosterId);
                // The boost icon comes from the resource of the booster recipe's first cost entry.
                SpriteService.ApplySprite(((ResourcesType)boostData.cost[0].resourceId).GetSpriteName(), ref boostImage, true, null, null);
                boostImage.gameObject.SetActive(true);
            }
            else
            {
                boostImage.gameObject.SetActive(false);
            }
        }

        private void SetTextVisualPositive(bool value)
        {
            FarmAssetConfiguration configuration = Configurations.FarmAssetConfiguration;
            productionAmountText.fontSharedMaterial = value ? configuration.PositiveArialMaterial : configuration.DefaultTextArialMaterial;
        }

        public override string ToString()
        {
            return "ProgressComponent";
        }

        public void UpdateCall()
        {
            // With progressType Duration the bar takes the remaining time directly, and it stops
            // updating at zero.
            if (progressTime != null && progressTime.RemainingTime > 0)
            {
                progressBar.SetProgress(progressTime.RemainingTime);
            }

            // Once the tracked production time is zero or below, the resource checker menu for
            // this building and the context menu are both closed; finished construction only
            // closes the context menu.
            if (Production != null && Production.RemainingTime.RemainingTime <= 0)
            {
                ResourceCheckerService.CloseMenu(Production.BuildingId.ToString());
                ContextMenuService.CloseContextMenu();
            }
            else if (construction != null && construction.RemainingTime.RemainingTime <= 0)
            {
                ContextMenuService.CloseContextMenu();
            }
            else
            {
                UpdateSkipCosts();
            }
        }

        private void UpdateSkipCosts()
        {
            if (Production != null)
            {
                goldAmount.text = ProductionService.GetCurrentProductionSkipCosts(Production).Number();
            }
            else if (construction != null)
            {
                goldAmount.text = BuildingService.GetCurrentConstructionSkipCosts(construction).Number();
            }
            else
            {
                // Reached on each frame while shown when neither data object is held, for example
                // when the clicked object had no BuildingData.
                GGLog.LogWarning("Progress component doesn't have production or construction data!", LogMessageType.GamePlay);
            }
        }
        
        private static void CheckSkipCosts(int goldCosts, Action successCallback)
        {
            // A single requirement of goldCosts units of resource id 2, checked against the player
            // inventory; the callback is handed on as the success callback.
            var costs = new costType
            {
                amountSpecified = true,
                resourceIdSpecified = true,
                amount = goldCosts,
                resourceId = 2
            };

            ResourceCheckerService.CheckResourceRequirements(new ResourceRequirementsParameters(
                new[] { costs }, PlayerInventoryService.InventoryProvider).WithSuccessCallback(successCallback));
        }

        private void OnSkipButtonClicked()
        {
            // Running production is checked first, then a running construction by its state; any
            // other state, or a time that has already run out, just closes the menu.
            if (Production != null && Production.RemainingTime.RemainingTime > 0)
            {
                skipCosts = ProductionService.GetCurrentProductionSkipCosts(Production);
                CheckSkipCosts(skipCosts, SkipProduction);
                return;
            }

            if (Building != null && construction != null && construction.RemainingTime.RemainingTime > 0)
            {
                skipCosts = BuildingService.GetCurrentConstructionSkipCosts(construction);

                switch (construction.BuildingState)
                {
                    case BuildingState.Upgrading:
                        CheckSkipCosts(skipCosts, SkipUpgrade);
                        return;
                    case BuildingState.Constructing:
                        CheckSkipCosts(skipCosts, SkipConstruction);
                        return;
                }
            }
            
            ContextMenuService.CloseContextMenu();
        }

        private void SkipProduction()
        {
            // Uses FarmService.CurrentFarmType rather than the building's farm type, together with
            // the cost cached at click time.
            SkipProductionServerAction.Send(PlayerService.MyPlayerId, FarmService.CurrentFarmType, Building.BuildingId,
                2, skipCosts);
        }

        private void SkipConstruction()
        {
            SkipConstructionServerAction.Send(PlayerService.MyPlayerId, FarmService.CurrentFarmType, Building.BuildingId,
                2, skipCosts, null);
        }

        private void SkipUpgrade()
        {
            SkipUpgradeServerAction.Send(PlayerService.MyPlayerId, FarmService.CurrentFarmType, Building.BuildingId,
                2, skipCosts, null);
        }

        private void UpdateProgress(ProgressTime time)
        {
            // A null time only clears the field; the bar range is set only for a real time, with
            // maxValue taken from TotalTime.
            progressTime = time;

            if (progressTime != null)
            {
                progressBar.progressType = ProgressType.Duration;
                progressBar.minValue = 0;
                progressBar.maxValue = progressTime.TotalTime;
            }
        }

        private void OnBoostChanged(RecipesType boost)
        {
            // Boost changes only affect productions, and the amount text and overlay are rebuilt
            // from the new choice.
            if (Production != null)
            {
                CheckChosenBuffVisibility();
                UpdateAmount(Building);
            }
        }
        
        private void OnProductionUpdated(ProductionData production)
        {
            // Accepts updates only from the same side, own or other player, as the shown farm, and
            // only for the building whose production is currently shown.
            if (production != null && production.IsMyPlayer == FarmService.CurrentFarm.IsMyPlayer &&
                Production != null && Building != null && production.BuildingId == Building.BuildingId)
            {
                // Only the amount text is refreshed; the icon and overlay stay as set on Show or
                // the last boost change.
                Production = production;
                UpdateAmount(Building);
            }
        }
    }
}
