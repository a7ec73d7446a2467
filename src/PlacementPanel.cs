/*
 * Drives the button bar shown while a building is being placed or moved. Load and Unload attach
 * and detach the click handlers. Show and Hide subscribe to the back button and to the
 * placeability event of whichever service is active, placement or movement. Each button hands its
 * action to those services and then mostly returns the farm to its default state, reopening the
 * build menu or a demolish dialog where needed.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;

namespace PELSALIA.AoK
{
    public sealed class PlacementPanel : APanelView
    {
        /// <summary>
        /// Layout whose bottom padding grows by homeBarOffest on notched devices, see
        /// IPhoneXAdjustments.
        /// </summary>
        [Header("IPhoneX Indent")]
        [SerializeField]
        private HorizontalLayoutGroup horizontalLayoutGroup;
        [SerializeField]
        private int homeBarOffest;

        [Header("References")]
        [SerializeField]
        private Button cancelBtn;
        [SerializeField]
        private Button demolishBtn;
        [SerializeField]
        private Button storageBtn;
        [SerializeField]
        private Button rotateBtn;
        [SerializeField]
        private Button okBtn;
        /// <summary>
        /// Mirrors okBtn's interactable state on a separate widget; the two are set together
        /// everywhere they change.
        /// </summary>
        [SerializeField]
        private InteractableWidget okBtnInteractableWidget;
        [SerializeField]
        private InteractableWidget demolishBtnInteractableWidget;

        /// <summary>
        /// Localized keys turned into the advisor header and body that are passed along when a
        /// building is sent to storage.
        /// </summary>
        [Header("Storage Full")]
        [SerializeField]
        [LocalizedString]
        private string storageFullTitle;
        [SerializeField]
        [LocalizedString]
        private string storageFullContent;

        /// <summary>
        /// Cast from Definition in Load; supplies the build-menu advisor layout used by
        /// OnStorageClicked.
        /// </summary>
        private AdvisorDefinition advisorDefinition;
        /// <summary>
        /// Records which service Show subscribed to, so Hide unsubscribes from the same one.
        /// </summary>
        private bool              isMovementMode;

        public override void Load()
        {
            cancelBtn.onClick.AddListener(OnCancelClicked);
            demolishBtn.onClick.AddListener(OnDemolishClicked);
            rotateBtn.onClick.AddListener(OnRotateClicked);
            okBtn.onClick.AddListener(OnOkClicked);
            storageBtn.onClick.AddListener(OnStorageClicked);
            // The explicit cast throws if Definition is not an AdvisorDefinition, so the panel's
            // definition must be of that type.
            advisorDefinition = (AdvisorDefinition) Definition;
        }

        /// <summary>
        /// Show and Hide must alternate; a second Show without a Hide would subscribe every handler
        /// twice, and each back press would then run OnCancelClicked twice.
        /// </summary>
        public override void Show()
        {
            BackButtonService.PlacementPressed += OnCancelClicked;
            BackButtonService.MovementPressed += OnCancelClicked;

            bool isPlaceable = false;

            if (PlacementService.IsActive)
            {
                PlacementService.IsPlaceableChanged += OnIsPlaceableChanged;
                isPlaceable                         =  PlacementService.IsGhostBuildingPlaceable();
                isMovementMode                      =  false;
            }

            // Checked after placement, so if both services report active, movement decides
            // isPlaceable and isMovementMode. If neither is active, OK stays disabled and
            // isMovementMode keeps its previous value.
            if (MovementService.IsActive)
            {
                MovementService.IsPlaceableChanged += OnIsPlaceableChanged;
                isPlaceable                        =  MovementService.IsGhostBuildingPlaceable();
                isMovementMode                     =  true;
            }

            okBtn.interactable = isPlaceable;
            okBtnInteractableWidget.SetInteractable(isPlaceable);
            
            cancelBtn.gameObject.SetActive(true);
            // Visibility and interactability are separate: the button shows when the moved
            // building can be demolished at all, and is enabled only when it can be demolished
            // right now.
            demolishBtn.gameObject.SetActive(MovementService.IsDemolishable());
            
            bool currentlyDemolishable = MovementService.IsCurrentlyDemolishable();
            demolishBtn.interactable = currentlyDemolishable;
            demolishBtnInteractableWidget.SetInteractable(currentlyDemolishable);
            
            rotateBtn.gameObject.SetActive(true);
            okBtn.gameObject.SetActive(true);
            storageBtn.gameObject.SetActive(BuildingStorageService.IsCurrentlyStoreable());
        }

        public override void Hide()
        {
            BackButtonService.PlacementPressed -= OnCancelClicked;
            BackButtonService.MovementPressed -= OnCancelClicked;

            // Only one service's event is detached, chosen by the mode that Show recorded.
            if (isMovementMode)
            {
                MovementService.IsPlaceableChanged -= OnIsPlaceableChanged;
            }
            else
            {
                PlacementService.IsPlaceableChanged -= OnIsPlaceableChanged;
            }
        }

        public override void Unload()
        {
            cancelBtn.onClick.RemoveListener(OnCancelClicked);
            demolishBtn.onClick.RemoveListener(OnDemolishClicked);
            rotateBtn.onClick.RemoveListener(OnRotateClicked);
            okBtn.onClick.RemoveListener(OnOkClicked);
            storageBtn.onClick.RemoveListener(OnStorageClicked);
        }

        /// <summary>
        /// Follows the active service's placeability, so OK is enabled only while the ghost
        /// building may be placed.
        /// </summary>
        private void OnIsPlaceableChanged(bool b)
        {
            okBtn.interactable = b;
            okBtnInteractableWidget.SetInteractable(b);
        }

        /// <summary>
        /// When placement has an active building type, the farm is reset and the build menu reopens
        /// on its current tab with that building preselected; otherwise only the farm state is
        /// reset.
        /// </summary>
        private static void OnCancelClicked()
        {
            buildingType activeBuildingType = PlacementService.GetActiveBuildingType();

            if (activeBuildingType != null)
            {
                FarmStateService.GoToDefaultState();
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.BuildMenuDialogIdentifier,
                                                      new BuildMenuProperties
                                                      {
                                                          Tab                   = BuildMenuCategoryType.Current,
                                                          PreselectedBuildingId = activeBuildingType.id
                                                      }));
            }
            else
            {
                FarmStateService.GoToDefaultState();
            }
        }

        private static void OnDemolishClicked()
        {
            // The moved building's data and type are read before the state change and then passed
            // to the demolish dialog.
            MovementService.GetMovementData(out var buildingData, out var buildingType);
            FarmStateService.GoToDefaultState();
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.DemolishDialogIdentifier,
                                                  new DemolishDialogUIProperties
                                                  {
                                                      BuildingData = buildingData,
                                                      BuildingType = buildingType
                                                  }));
        }

        private void OnStorageClicked()
        {
            // Dialog geometry and the advisor character come from the advisor definition's
            // build-menu setup, and the storage-full strings are localized at click time.
            var storeBuildingAdvisorProperties = new AdvisorProperties
            {
                Anchor            = advisorDefinition.BuildMenuAdvisorDialogSetup.Anchor,
                AnchoredPosition  = advisorDefinition.BuildMenuAdvisorDialogSetup.AnchoredPosition,
                Size              = advisorDefinition.BuildMenuAdvisorDialogSetup.Size,
                PointerDirection  = advisorDefinition.BuildMenuAdvisorDialogSetup.PointerDirection,
                InputDelay        = advisorDefinition.BuildMenuAdvisorDialogSetup.InputDelay,
                Advisor = new AdvisorTechingVO()
                {
                    AdvisorPicName = advisorDefinition.BuildMenuAdvisorDialogSetup.CharacterName,
                    ContentText    = Core.Localization.Localize.Text(storageFullContent),
                    HeaderText     = Core.Localization.Localize.Text(storageFullTitle)
                }
            };
            BuildingStorageService.StoreBuilding(storeBuildingAdvisorProperties);
            FarmStateService.GoToDefaultState();
        }

        private static void OnRotateClicked()
        {
            // Both services are called without checking which one is active; the sound plays
            // either way.
            PlacementService.RotateGhostBuilding();
            MovementService.RotateGhostBuilding();
            AudioService.PlayInteractionSound(InteractionSoundType.RotateBuilding);
        }

        private static void OnOkClicked()
        {
            // Placement and movement are both asked to commit before the state is reset and the
            // placing sound plays.
            PlacementService.PlaceBuilding();
            MovementService.MoveBuilding();
            FarmStateService.GoToDefaultState();
            AudioService.PlayInteractionSound(InteractionSoundType.PlacingBuilding);
        }

        /// <summary>
        /// Conditional removes calls to this method from builds without UNITY_IOS. Each call adds
        /// homeBarOffest to the existing padding rather than setting it.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_IOS")]
        private void IPhoneXAdjustments()
        {
            if (DeviceInfoService.DeviceHasNotch)
            {
                horizontalLayoutGroup.padding.bottom += homeBarOffest;
            }
        }
    }
}
