/*
 * Shows the demolish confirmation for one building, with its preview, stage, refunds, and demolish
 * requirements. On OK it asks BuildingRequirementsCheckerService whether demolition is allowed. It
 * demolishes right away, opens an insufficient-funds dialog that can still demolish after buying,
 * or opens an advisor dialog with the checker's help text. Demolition itself goes through a
 * quick-skip dialog when the building is busy or another construction is running. Cancel and close
 * put the building back into movement mode.
 */
using DG.Tweening;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Localize = Core.Localization.Localize;

namespace PELSALIA.AoK
{
    public class DemolishDialog : ADialogView<DemolishDialogUIProperties>
    {
        [Header("Demolish")]
        [SerializeField] 
        private PreviewImageWidget previewImage;
        
        [SerializeField] 
        private TMP_Text levelTxt;

        [SerializeField]
        private AttributesWrapperWidget refunds;

        [SerializeField] 
        private RequirementsWidget requirements;
        
        [SerializeField]
        private Button cancleBtn;

        [SerializeField]
        private Button okBtn;

        private AdvisorDefinition advisorDefinition;

        protected override void DialogLoad()
        {
            cancleBtn.onClick.AddListener(OnCancleClicked);
            okBtn.onClick.AddListener(OnOkClicked);
            
            // The dialog definition is cast to AdvisorDefinition. Its build-menu advisor setup
            // supplies every layout value of the advisor dialog that OnOkClicked opens.
            advisorDefinition = (AdvisorDefinition)Definition;
        }

        protected override void PropertiesUpdated(DemolishDialogUIProperties newProperties)
        {
            // The stage is looked up from the building's current level. Refunds and requirements
            // are both read from that stage.
            var stage = newProperties.BuildingType.GetStageType(newProperties.BuildingData.Level);

            SetBuildingWindow(newProperties.BuildingData);
            SetRefunds(stage);
            SetRequierements(stage);
        }

        protected override void DialogUnload()
        {
            cancleBtn.onClick.RemoveListener(OnCancleClicked);
            okBtn.onClick.RemoveListener(OnOkClicked);
        }

        private void OnCancleClicked()
        {
            CloseDialog();
            ReturnToPlacementMode();
        }

        private void OnOkClicked()
        {
            // A null result means every demolish requirement is met. A result carrying a resource
            // result means only funds are missing. Any other result is explained by the advisor.
            BuildingCheckerResult result = BuildingRequirementsCheckerService.CheckDemolishRequirements(oldProperties.BuildingType, oldProperties.BuildingData);
            
            if (result == null)
            {
                DemolishBuilding();
            }
            else if (result.resourceCheckerResult != null)
            {
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.InsufficientFundsDialogIdentifier,
                    new InsufficientFundsDialogProperties
                    {
                        CheckerResult = result.resourceCheckerResult,
                        SuccessBuyAction = DemolishBuilding
                    }, DialogPriority.Foreground));
            }
            else
            {
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.AdvisorDialogIdentifier,
                    new AdvisorProperties
                    {
                        Anchor = advisorDefinition.BuildMenuAdvisorDialogSetup.Anchor,
                        AnchoredPosition = advisorDefinition.BuildMenuAdvisorDialogSetup.AnchoredPosition,
                        Size = advisorDefinition.BuildMenuAdvisorDialogSetup.Size,
                        PointerDirection = advisorDefinition.BuildMenuAdvisorDialogSetup.PointerDirection,
                        InputDelay = advisorDefinition.BuildMenuAdvisorDialogSetup.InputDelay,
                        Advisor = new AdvisorTechingVO
                        {
                            AdvisorPicName = advisorDefinition.BuildMenuAdvisorDialogSetup.CharacterName, 
                            ContentText = result.HelpText,
                            HeaderText = result.HelpTitle
                        },
                        ShowMeType = result.ShowMeType,
                    }, DialogPriority.Foreground));
            }
        }
        
        private void SetBuildingWindow(BuildingData buildingData)
        {
            previewImage.Setup(Configurations.FarmAssetConfiguration.GetBuildingPreviewSprite(buildingData.XmlId, buildingData.Level));
            levelTxt.text = Localize.Text("stageX", buildingData.Level);
        }

        private void SetRefunds(stageType stage)
        {
            refunds.Setup(BuildingAttributeHelper.GetDemolishRefundAttributes(stage));
        }

        private void SetRequierements(stageType stage)
        {
            requirements.Setup(BuildingAttributeHelper.GetDemolishRequierements(stage, out var areRequierementsMet), areRequierementsMet);
        }

        private void DemolishBuilding()
        {
            // Either a running production in this building or another construction sends the
            // player to the quick-skip dialog. ExecuteDemolish then runs only after a successful
            // skip.
            if (BuildingRequirementsCheckerService.CheckIfBuildingIsBusy(oldProperties.BuildingData) != null ||
                BuildingRequirementsCheckerService.CheckForOtherConstructions() != null)
            {
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.QuickSkipDialogIdentifier,
                    new QuickSkipProperties()
                    {
                        Production = ProductionService.GetProductionData(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType,
                            oldProperties.BuildingData.BuildingId),
                        Construction = BuildingService.GetCurrentConstructionData(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType),
                        SuccessSkipAction = ExecuteDemolish
                    },
                    DialogPriority.Foreground));
            }
            else
            {
                ExecuteDemolish();
            }
        }

        private void ExecuteDemolish()
        {
            // The demolition is finished for the building id held in oldProperties before this
            // dialog closes.
            BuildingService.FinishDemolition(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, oldProperties.BuildingData.BuildingId);

            CloseDialog();
        }
        
        protected override void OnCloseButtonClicked()
        {
            base.OnCloseButtonClicked();
            ReturnToPlacementMode();
        }
        
        /// <summary>
        /// Hands the building back to the movement service and switches the farm into movement
        /// state, so the player returns to placing it.
        /// </summary>
        private void ReturnToPlacementMode()
        {
            MovementService.SetBuilding(oldProperties.BuildingData);
    
            FarmStateService.GoToMovementState();
        }
    }
}
