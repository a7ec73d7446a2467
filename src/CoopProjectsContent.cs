/*
 * Drives the co-op projects dialog: a scrolling list of projects, a detail view for the selected
 * one (picture, difficulty stars, required resources, and start or running controls), a
 * contribution list and a co-op XP footer. Load caches button graphics and hands OnProjectSelected
 * to the list controller as its selection callback. Show wires button clicks and service events
 * and fills the list, and Hide undoes the same subscriptions. The selection handler sets
 * projectData, projectType and difficultyLevel, which every Update* method reads. Starting or
 * cancelling a project goes through a confirmation dialog before a server action is sent.
 */
using System;
using DG.Tweening;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK {
	using Core.Localization;

	/// <summary>
	/// Implements IUpdate so TimeService can call UpdateCall every second, but only while the
	/// running-project area is visible.
	/// </summary>
	public class CoopProjectsContent: ADialogContent, IUpdate {

		[SerializeField]
		private CoopProjectListController projectsScrollController;

		[SerializeField]
		private CoopProjectContributionListController contributionListController;

		[Header("ProjectInfo")]
		[SerializeField]
		private GameObject ProjectInfoAreaContainer;

		[SerializeField]
		private Image projectPicture;

		[SerializeField]
		private TMP_Text projectName;

		[SerializeField]
		private TMP_Text projectDifficulty;

		[SerializeField]
		private TMP_Text projectXp;

		[SerializeField]
		private GameObject projectBoostContainer;

		[SerializeField]
		private TMP_Text projectBoostText;

		[SerializeField]
		private InfoButton projectBoostTooltip;

		[SerializeField]
		[LocalizedString]
		private string projectBoostTooltipTextId;
		
		[Header("Difficulty")]
		[SerializeField]
		private GameObject difficultyAreaContainer;

		[SerializeField]
		private Image[] starsGameImages;

		[SerializeField]
		private GameObject[] starsLocks;

		[SerializeField]
		private Button[] starsButtons;

		[SerializeField]
		private Sprite ActiveStarSprite;
		[SerializeField]
		private Sprite InActiveStarSprite;

		[Header("Tasks")]
		[SerializeField]
		private GameObject taskAreaContainer;

		[SerializeField]
		private float taskDistance;

		[SerializeField]
		private GameObject[] tasksContainers;

		[SerializeField]
		private Image[] tasksImages;

		[SerializeField]
		private TMP_Text[] tasksAmounts;

		[SerializeField]
		private GameObject[] tasksCheckMarks;
		
		[Header("Button Area Not Running")]
		[SerializeField]
		private GameObject notRunningAreaContainer;

		[SerializeField]
		private Button startButton;

		[SerializeField]
		private TMP_Text startButtonLabel;
		
		[SerializeField]
		private TMP_Text projectDurationText;

		[Header("Button Area Running")]
		[SerializeField]
		private GameObject runningAreaContainer;

		[SerializeField]
		private Button contributionButton;

		[SerializeField]
		private Button cancelButton;

		[SerializeField]
		private Progressbar projectRemaningTimeProgressbar;

		[Header("Contribution")]
		[SerializeField]
		private GameObject contributionAreaContainer;

		[SerializeField]
		private Button backButton;

		[Header("XpFooter")]
		[SerializeField]
		private Progressbar coopXpProgressbar;

		[SerializeField]
		private TMP_Text coopLevelText;

		[SerializeField]
		private Button coopXpHitArea;

		[SerializeField]
		[LocalizedString]
		private string coopXpTabbedTextId;

		[SerializeField]
		private int xpTooltipOffset = 50;

		[SerializeField]
		private CoopProjectBonusTimer bonusTimer;

		[Header("Settings")]
		[SerializeField]
		private Sprite disabledButtonSprite;

		[Header("Blocker")]
		[SerializeField]
		private CoopProjectsBlockController blockController;

		[Header("Texts")]
		[SerializeField]
		[LocalizedString]
		private string difficultyTextId;

		[SerializeField]
		[LocalizedString]
		private string doNotHavePermissionsTextId;

		[SerializeField]
		[LocalizedString]
		private string onlyOneProjectAllowedTextId;

		[SerializeField]
		[LocalizedString]
		private string difficultyLockedTextId;

		[SerializeField]
		[LocalizedString]
		private string comingSoonLockedTextId;

		[SerializeField]
		[LocalizedString]
		private string startProjectConfirmTitleTextId;

		[SerializeField]
		[LocalizedString]
		private string startProjectConfirmBodyTextId;

		[SerializeField]
		[LocalizedString]
		private string cancelProjectConfirmTitleTextId;

		[SerializeField]
		[LocalizedString]
		private string cancelProjectConfirmBodyTextId;

		/// <summary>
		/// Sprite name of the last picture request, so an unchanged project does not reload its
		/// picture and late load results can be told apart.
		/// </summary>
		private String requestedProjectPicture;

		private CoopProjectData projectData;

		private coopProjectType projectType;

		private projectDifficultyLevelType difficultyLevel;

		/// <summary>
		/// Zero-based index into projectType.difficultyLevel. The start confirmation shows it as
		/// index + 1.
		/// </summary>
		private Int32 selectedDifficultyIndex;

		/// <summary>
		/// Enabled-state sprites captured in Load, so the buttons can be restored after being
		/// swapped to disabledButtonSprite.
		/// </summary>
		private Sprite startButtonSprite;

		private Sprite cancelButtonSprite;

		/// <summary>
		/// Screen position of the XP hit area, captured once in Load and used as the anchor for the
		/// XP tooltip.
		/// </summary>
		private Vector3 xpTooltipPos;

		private Int32 xpTabbedCount;

		/// <summary>
		/// Set after the cancel confirmation opens. OnProjectProgress clears it and closes that
		/// dialog once the project is no longer running.
		/// </summary>
		private Boolean waitingForCancelConfirmation;
		
		private Image startButtonImage;
		private Image cancelButtonImage;

		/// <summary>
		/// The sprites must be read here, before any Update* call swaps in disabledButtonSprite,
		/// otherwise the disabled sprite would be cached as the enabled one.
		/// </summary>
		public override void Load() {
			startButtonImage = startButton.image;
			cancelButtonImage = cancelButton.image;
			projectsScrollController.Init(OnProjectSelected);
			contributionListController.Init();
			startButtonSprite = ((Image)startButton.targetGraphic).sprite;
			cancelButtonSprite = ((Image)cancelButton.targetGraphic).sprite;
			xpTooltipPos = coopXpHitArea.transform.position;
			// Starting hidden means the first UpdateRunningButtonArea(true) sees a visibility
			// change, which is what registers the per-second update.
			runningAreaContainer.SetActive(false);
		}

		public override void Show() {
			// Fills the list before any listeners are attached, so the selection this triggers
			// runs without the service events being hooked up yet.
			FillProjectScroller();
			
			for (Int32 i = 0; i < starsButtons.Length; i++) {
				starsButtons[i].onClick.AddListener(OnStarButtonClicked);
			}
			
			startButton.onClick.AddListener(OnStartButtonClicked);
			cancelButton.onClick.AddListener(OnCancelButtonClicked);
			contributionButton.onClick.AddListener(OnContributionButtonClicked);
			backButton.onClick.AddListener(OnBackButtonClicked);
			coopXpHitArea.onClick.AddListener(OnCoopXpClicked);
			
			CoopProjectBonusEventService.CoopProjectBonusUpdated += OnCoopProjectsUpdated;
			CoopProjectsService.CoopProjectsUpdated += OnCoopProjectsUpdated;
			CoopProjectsService.CoopProjectsProgressUpdated += OnProjectProgress;
			CoopProjectsService.RunningProjectStatusChanged += OnRunningProjectStatusChanged;
			CoopProjectsService.CoopProjectsContributionUpdated += OnContributionUpdated;
			UnityEventHook.Resumed += OnAppResumed;
			AppStateService.AddListenerToEnterState(OnEnterState);
			bonusTimer.Setup();
			// The blocker is set up only when the player may not take part in projects. Hide calls
			// Stop on it either way.
			if (!CoopService.IsPlayerAbleToParticipateOnProjects()) {
				blockController.Init();
				blockController.Update();
			}

			projectBoostTooltip.Enter += OnProjectBoostTooltipEnter;
			projectBoostTooltip.Exit += OnProjectBoostTooltipExit;
		}

		public override void Hide() {
			for (Int32 i = 0; i < starsButtons.Length; i++) {
				starsButtons[i].onClick.RemoveListener(OnStarButtonClicked);
			}
			
			startButton.onClick.RemoveListener(OnStartButtonClicked);
			cancelButton.onClick.RemoveListener(OnCancelButtonClicked);
			contributionButton.onClick.RemoveListener(OnContributionButtonClicked);
			backButton.onClick.RemoveListener(OnBackButtonClicked);
			coopXpHitArea.onClick.RemoveListener(OnCoopXpClicked);
			CoopProjectBonusEventService.CoopProjectBonusUpdated -= OnCoopProjectsUpdated;
			CoopProjectsService.CoopProjectsUpdated -= OnCoopProjectsUpdated;
			CoopProjectsService.CoopProjectsProgressUpdated -= OnProjectProgress;
			CoopProjectsService.RunningProjectStatusChanged -= OnRunningProjectStatusChanged;
			CoopProjectsService.CoopProjectsContributionUpdated -= OnContributionUpdated;
			UnityEventHook.Resumed -= OnAppResumed;
			AppStateService.RemoveListenerToEnterState(OnEnterState);

			// Show never adds this update call; UpdateRunningButtonArea adds it. Hiding the
			// running area as well keeps activeSelf false, so the next Show registers the call
			// again instead of skipping it.
			TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
			runningAreaContainer.SetActive(false);
			bonusTimer.Dispose();
			blockController.Stop();

			projectBoostTooltip.Enter -= OnProjectBoostTooltipEnter;
			projectBoostTooltip.Exit -= OnProjectBoostTooltipExit;
		}

		public override void Unload() { }

		/// <summary>
		/// Chooses which project type to select. An explicit preSelectionType wins if it is in the
		/// list, otherwise the running project, otherwise the current projectType if the co-op
		/// level allows it, and finally the first project. For example, preSelectionType 5 with no
		/// project of type 5 falls back to projects[0], and the running project is not considered.
		/// </summary>
		private void FillProjectScroller(Int32 preSelectionType = 0) {
			projectsScrollController.Reset();
			CoopProjectData[] projects = CoopProjectsService.GetAllProjects();
			Int32 selectedTypeId = projects != null && projects.Length > 0 ? projects[0].ProjectTypeId : 0;
			if (preSelectionType != 0) {
				if (projects != null) {
					for (Int32 i = 0; i < projects.Length; i++) {
						if (projects[i].ProjectTypeId == preSelectionType) {
							selectedTypeId = preSelectionType;
							break;
						}
					}
				}
			} else if (CoopProjectsService.HasRunningProject) {
				selectedTypeId = CoopProjectsService.RunningProjectTypeId;
			} else if (projectType != null && projectType.requCoopLevel <= CoopService.MyCoop.Level) {
				selectedTypeId = projectType.id;
			}

			CoopProjectBonusEventData bonusEvent = CoopProjectBonusEventService.GetActiveEvent();

			if (projects != null) {
				for (Int32 i = 0; i < projects.Length; i++) {
					CoopProjectData coopProjectData = projects[i];
					// Recomputes the lock state from the current co-op level. WasUpdated is set
					// only when the value actually changes.
					if (coopProjectData.IsLocked != (coopProjectData.RequiredCoopLevel > CoopService.MyCoop.Level)) {
						coopProjectData.WasUpdated = true;
						coopProjectData.IsLocked = coopProjectData.RequiredCoopLevel > CoopService.MyCoop.Level;
					}

					// The multiplier is factorAddition + 1 cast to an int, so 1.0 gives 2 and 0.5
					// gives 1. A value of 0 means no boost, which UpdateProjectArea hides.
					Int32 boostMultiply = 0;
					if (bonusEvent != null) {
						// This local int hides the projectType field inside this block.
						Int32 projectType = coopProjectData.ProjectTypeId;
						if (projectType == bonusEvent.ProjectTypeId && CoopProjectBonusEventService.TryGetCoopProjectBoost(projectType, out buffType boost)) {
							boostMultiply = (Int32)(boost.factorAddition + 1d);
						}
					}

					if (coopProjectData.BoostMultiply != boostMultiply) {
						coopProjectData.WasUpdated = true;
						coopProjectData.BoostMultiply = boostMultiply;
					}
				}
			}
			
			projectsScrollController.SetData(projects);
			// SelectItem is called only for a non-empty list, since selectedTypeId is 0 when there
			// are no projects.
			if (projects != null && projects.Length > 0) {
				projectsScrollController.SelectItem(selectedTypeId);
			}
		}
		
		/// <summary>
		/// The contribution list and the detail areas are never shown together. Outside the
		/// contribution list, exactly one of the not-running or running button areas is visible.
		/// projectData must already be set, because IsRunning is read here.
		/// </summary>
		private void UpdateDetailView(Boolean showContributionList) {
			UpdateProjectArea(!showContributionList);
			UpdateDifficultyInfoArea(!showContributionList);
			UpdateTasksArea(!showContributionList);
			
			UpdateNotRunningButtonArea(!showContributionList && !projectData.IsRunning);
			UpdateRunningButtonArea(!showContributionList && projectData.IsRunning);
			
			UpdateContributionArea(showContributionList);

			Int32 myLevel = CoopService.MyCoop.Level;
			Int64 xp = CoopService.MyCoop.Xp;
			cooplevelType[] levels = BalancingDataService.GetBalancingData<cooplevelType>();
			coopLevelText.text = Localize.Number(myLevel);
			// levels[myLevel] holds the next level's XP threshold and levels[myLevel - 1] the
			// current one. For example, at level 3 the bar runs from levels[2] to levels[3]. At or
			// past the last entry, the bar is shown full as xp, xp, xp.
			if (myLevel < levels.Length) {
				coopXpProgressbar.SetProgress(xp, levels[myLevel].requiredCoopXp, levels[myLevel-1].requiredCoopXp);
			} else {
				coopXpProgressbar.SetProgress(xp, xp, xp);
			}
		}

		private void UpdateProjectArea(Boolean isVisible) {
			ProjectInfoAreaContainer.SetActive(isVisible);
			if (!isVisible) {
				return;
			}

			projectName.text = Localize.Text(projectType.locakey);
			projectDifficulty.text = Localize.Text(difficultyTextId, difficultyLevel.level);

			// A boost tints the XP text with the positive material and shows the multiplier badge.
			// Without a boost, the default material is restored.
			if (projectData.BoostMultiply > 0) {
				projectBoostText.text = Localize.Text("xTimes", projectData.BoostMultiply);
				projectXp.fontSharedMaterial = Configurations.FarmAssetConfiguration.PositiveArialMaterial;
				projectBoostContainer.Enable(true);
			} else {
				projectBoostContainer.Enable(false);
				projectXp.fontSharedMaterial = Configurations.FarmAssetConfiguration.DefaultTextArialMaterial;
			}

			projectXp.text = Localize.Number(BuffProvider.GetProjectXP(difficultyLevel.coopXpReward, projectType.id));

			// The picture is reloaded only when the picture name changes, and it stays hidden
			// until the load completes.
			if (requestedProjectPicture != projectData.ProjectPictureName) {
				requestedProjectPicture = projectData.ProjectPictureName;
				projectPicture.enabled = false;
				AssetBundleService.Get<Sprite>(requestedProjectPicture)
					.Then(OnProjectPictureLoaded, OnProjectPictureFailed);
			}
		}

		private void OnProjectPictureFailed(Exception exception) {
			projectPicture.enabled = false;
		}

		/// <summary>
		/// A result whose name differs from the latest request belongs to an earlier selection and
		/// is ignored, so a slow load cannot overwrite a newer picture.
		/// </summary>
		private void OnProjectPictureLoaded(Sprite sprite) {
			if (requestedProjectPicture != sprite.name) {
				return;
			}
			
			projectPicture.sprite = sprite;
			projectPicture.enabled = true;
		}

		/// <summary>
		/// Each star is in one of three states. Below difficultyLevel.level it is active. Below
		/// PossibleDifficulty it is inactive but unlocked. Beyond that it is locked. For example,
		/// with level 2, PossibleDifficulty 3 and 5 stars, you get two active stars, one unlocked
		/// star and two locked stars.
		/// </summary>
		private void UpdateDifficultyInfoArea(Boolean isVisible) {
			difficultyAreaContainer.SetActive(isVisible);
			if (!isVisible) {
				return;
			}

			for (Int32 i = 0; i < starsGameImages.Length; i++) {
				if (i < difficultyLevel.level) {
					starsGameImages[i].sprite = ActiveStarSprite;
					starsLocks[i].SetActive(false);
				} else if (i < projectData.PossibleDifficulty) {
					starsGameImages[i].sprite = InActiveStarSprite;
					starsLocks[i].SetActive(false);
				} else {
					starsGameImages[i].sprite = InActiveStarSprite;
					starsLocks[i].SetActive(true);
				}
			}
		}

		/// <summary>
		/// All stars share this listener, so the clicked star is found by matching the
		/// EventSystem's currently selected object.
		/// </summary>
		private void OnStarButtonClicked() {
			Int32 index = -1;
			for (Int32 i = 0; i < starsButtons.Length; i++) {
				if (starsButtons[i].gameObject == UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject) {
					index = i;
					break;
				}
			}

			if (index < 0) {
				return;
			}

			if (selectedDifficultyIndex == index) {
				return;
			}

			// A locked star shows how many completions of the previous level are still needed. For
			// the next level to unlock (index == PossibleDifficulty), existing completions are
			// subtracted: a requirement of 5 with 3 completions shows 2, and Max clamps negative
			// results to 0. An index beyond the defined levels shows the coming-soon text instead.
			if (starsLocks[index].activeSelf) {
				string message;
				if (index < projectType.difficultyLevel.Length) {
					Int32 requiredProjects = projectType.difficultyLevel[index].requAccompsPrevLvl;
					if (index == projectData.PossibleDifficulty) {
						requiredProjects -= projectData.Completions;
					}
					message = Localize.Text(difficultyLockedTextId, Mathf.Max(0, requiredProjects), index);
				} else {
					message = Localize.Text(comingSoonLockedTextId);
				}
				TooltipService.DropTooltip(message, starsLocks[index].transform.position, FarmSpaceType.Screenspace, 0);
			} else if (!projectData.IsRunning) {
				// unlocked, open up
				OnDifficultySelected(index);
			}
		}

		/// <summary>
		/// While a project runs, each resource shows progress against the required amount, with a
		/// check mark once it is reached. Otherwise only the required amount is shown.
		/// </summary>
		private void UpdateTasksArea(Boolean isVisible) {
			taskAreaContainer.SetActive(isVisible);
			if (!isVisible) {
				return;
			}

			for (Int32 i = 0; i < difficultyLevel.requiredRes.Length; i++) {
				requiredResType required = difficultyLevel.requiredRes[i];
				if (projectData.IsRunning) {
					Int32 progress = CoopProjectsService.GetTaskProgress(required.resourceId);
					tasksAmounts[i].text = Localize.Text("value_proportional_value", Localize.Number(progress), Localize.Number(required.amount));
					tasksCheckMarks[i].SetActive(progress >= required.amount);
				} else {
					tasksAmounts[i].text = Localize.Number(required.amount);
					tasksCheckMarks[i].SetActive(false);
				}

				SpriteService.ApplySprite(FarmAssetConfiguration.GetResourceNameFromId(required.resourceId),
					ref tasksImages[i]);
			}
			
			// Centres n tasks around x = 0, with the first at -(n - 1) * taskDistance / 2. For
			// example, taskDistance 100 and n = 3 give an offset of -50 and a first x of -150 + 50
			// = -100, so the tasks sit at -100, 0 and 100. Extra containers are hidden.
			float offset = taskDistance * -0.5f;
			float firstPosX = difficultyLevel.requiredRes.Length * offset - offset; 
			for (Int32 i = 0; i < tasksContainers.Length; i++) {
				GameObject task = tasksContainers[i];
				if (i < difficultyLevel.requiredRes.Length) {
					Vector3 pos = task.transform.localPosition;
					pos.x = firstPosX + i * taskDistance;
					task.transform.localPosition = pos;
					task.SetActive(true);
				} else {
					task.SetActive(false);
				}
			}
		}

		private void UpdateNotRunningButtonArea(Boolean isVisible) {
			notRunningAreaContainer.SetActive(isVisible);
			if (!isVisible) {
				return;
			}

			// Starting requires that no project is running in the co-op and that the role has
			// canEditProjects. When disabled, the button stays clickable: only the sprite and
			// transition change, and OnStartButtonClicked detects that sprite.
			Boolean canStart = !CoopProjectsService.HasRunningProject && CoopService.HasPermission(CoopService.MyCoopRole, coopPermissionType.canEditProjects);
			if (canStart) {
				startButton.transition = Selectable.Transition.SpriteSwap;
				startButtonLabel.fontSharedMaterial = Configurations.FarmAssetConfiguration.PositiveButtonTextMaterial;
				((Image)startButton.targetGraphic).sprite = startButtonSprite;
			} else {
				startButtonLabel.fontSharedMaterial = Configurations.FarmAssetConfiguration.DeactivatedButtonTextMaterial;
				startButton.transition = Selectable.Transition.None;
				startButtonImage.sprite = disabledButtonSprite;
			}

			// The duration shown goes through BuffProvider, the same value used as the total for
			// the running progress bar.
			projectDurationText.text = Localize.Duration(BuffProvider.GetProjectTime(difficultyLevel.duration));
		}

		/// <summary>
		/// The per-second update is added or removed only when visibility actually changes, so
		/// repeated refreshes do not register it twice. The bar is set right away so it does not
		/// wait a second for the first UpdateCall.
		/// </summary>
		private void UpdateRunningButtonArea(Boolean isVisible) {
			Boolean wasShowing = runningAreaContainer.activeSelf;
			runningAreaContainer.SetActive(isVisible);
			if (wasShowing != isVisible) {
				if (isVisible) {
					projectRemaningTimeProgressbar.SetProgress(CoopProjectsService.EndTimestamp - TimeUtil.RealTimeSinceStartup, BuffProvider.GetProjectTime(difficultyLevel.duration));
					TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);
				} else {
					TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
				}
			}
			
			if (!isVisible) {
				return;
			}

			// Uses the same permission and disabled-sprite pattern as the start button.
			Boolean canCancel = CoopService.HasPermission(CoopService.MyCoopRole, coopPermissionType.canEditProjects);
			if (canCancel) {
				cancelButton.transition = Selectable.Transition.SpriteSwap;
				((Image)cancelButton.targetGraphic).sprite = cancelButtonSprite;
			} else {
				cancelButton.transition = Selectable.Transition.None;
				cancelButtonImage.sprite = disabledButtonSprite;
			}
		}

		private void UpdateContributionArea(Boolean isVisible) {
			contributionAreaContainer.SetActive(isVisible);
			if (!isVisible) {
				return;
			}

			contributionListController.SetData(CoopProjectsService.ContributionRecords);
		}

		/// <summary>
		/// A running project uses the server's one-based RunningDifficulty converted to an index.
		/// Otherwise the previous index is kept only if it is still unlocked: index 2 with
		/// PossibleDifficulty 2 fails the check (2 &gt; 1) and resets to 0.
		/// </summary>
		private void OnProjectSelected(CoopProjectData coopProjectData) {
			projectData = coopProjectData;
			projectType = BalancingDataService.GetBalancingData<coopProjectType>(projectData.ProjectTypeId);
			if (projectData == null) {
				selectedDifficultyIndex = 0;
			} else if (projectData.IsRunning){
				selectedDifficultyIndex = CoopProjectsService.RunningDifficulty - 1;
			} else {
				if (selectedDifficultyIndex > projectData.PossibleDifficulty - 1) {
					selectedDifficultyIndex = 0;
				}
			}
			
			difficultyLevel = projectType.difficultyLevel[selectedDifficultyIndex];
			
			// The contribution list stays open only if it was already open and the newly selected
			// project is running.
			UpdateDetailView(projectData != null && projectData.IsRunning && contributionAreaContainer.activeSelf);
		}
		
		private void OnDifficultySelected(Int32 difficultyIndex) {
			selectedDifficultyIndex = difficultyIndex;
			difficultyLevel = projectType.difficultyLevel[selectedDifficultyIndex];

			UpdateDetailView(false);
		}

		private void OnBackButtonClicked() {
			UpdateDetailView(false);
		}

		private void OnContributionButtonClicked() {
			UpdateDetailView(true);
		}

		private void OnCancelButtonClicked() {
			// The disabled state is detected by comparing sprite names with disabledButtonSprite.
			if (((Image)cancelButton.targetGraphic).sprite.name == disabledButtonSprite.name) {
				TooltipService.DropTooltip(Localize.Text(doNotHavePermissionsTextId), startButton.transform.position, FarmSpaceType.Screenspace, 0);
				return;
			}
			
			ConfirmationDialogProperties properties = new ConfirmationDialogProperties {
				ConfirmButtonTextId = "yes",
				CancelButtonTextId = "no",
				HeaderText = Localize.Text(cancelProjectConfirmTitleTextId),
				BodyText = Localize.Text(cancelProjectConfirmBodyTextId),
				ConfirmAction = CancelProject,
				IsCancelButtonVisible = true
			};
			UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, properties));
			
			waitingForCancelConfirmation = true;
		}

		/// <summary>
		/// Stops the project the service reports as running, not necessarily the one selected in
		/// the list.
		/// </summary>
		private static void CancelProject() {
			StopCoopProjectServerAction.Send(CoopProjectsService.RunningProjectDataId);
		}

		private void OnStartButtonClicked() {
			if (((Image)startButton.targetGraphic).sprite.name == disabledButtonSprite.name) {
				// When the role has the permission, the only remaining reason for the disabled
				// state is that another project is already running.
				String errorText = Localize.Text(CoopService.HasPermission(CoopService.MyCoopRole, coopPermissionType.canEditProjects)? onlyOneProjectAllowedTextId : doNotHavePermissionsTextId);
				TooltipService.DropTooltip(errorText, startButton.transform.position, FarmSpaceType.Screenspace, 0);
				return;
			}
			
			ConfirmationDialogProperties properties = new ConfirmationDialogProperties {
				HeaderText = Localize.Text(startProjectConfirmTitleTextId),
				BodyText = Localize.Text(startProjectConfirmBodyTextId, projectName.text, selectedDifficultyIndex + 1),
				ConfirmAction = StartProject,
				IsCancelButtonVisible = true
			};
			UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, properties));
		}

		private void OnCoopXpClicked() {
			Int32 myLevel = CoopService.MyCoop.Level;
			cooplevelType[] levels = BalancingDataService.GetBalancingData<cooplevelType>();
			// Shows the XP still needed, which is the next level's threshold minus the current XP,
			// or the max-level text once no next entry exists.
			String message = myLevel < levels.Length ? Localize.Text(coopXpTabbedTextId, Localize.Number(levels[myLevel].requiredCoopXp - CoopService.MyCoop.Xp)) : Localize.Text("maxLevelReached");
			TooltipService.DropTooltip(message, xpTooltipPos, FarmSpaceType.Screenspace, xpTooltipOffset);
		}

		private void StartProject() {
			// Reads projectType and difficultyLevel when the confirm action runs, not when the
			// dialog was opened.
			StartCoopProjectServerAction.Send(projectType.id, difficultyLevel.level);
		}

		public void UpdateCall() {
			// Remaining time is EndTimestamp minus the real time since startup, measured against
			// the buffed total duration.
			projectRemaningTimeProgressbar.SetProgress(CoopProjectsService.EndTimestamp - TimeUtil.RealTimeSinceStartup, BuffProvider.GetProjectTime(difficultyLevel.duration));
		}

		private void OnProjectProgress() {
			if (projectData.IsRunning) {
				// Passing activeSelf refreshes the task amounts without showing the area if the
				// contribution list currently hides it.
				UpdateTasksArea(taskAreaContainer.activeSelf);
			} else if (waitingForCancelConfirmation) {
				UIService.CloseDialog(ScreenIdentifierType.ConfirmationDialogIdentifier);
				waitingForCancelConfirmation = false;
			}
		}

		private void OnCoopProjectsUpdated() {
			bonusTimer.UpdateProgress();
			// Passes the current type id so the refilled list keeps the same project selected.
			FillProjectScroller(projectType?.id ?? 0);
		}

		private void OnContributionUpdated() {
			if (contributionAreaContainer.activeSelf) {
				UpdateContributionArea(true);
			}
		}

		private void OnRunningProjectStatusChanged(CoopProjectData coopProjectData) {
			// Rebuilds the list from the service and does not use the project data passed in.
			FillProjectScroller(projectType?.id ?? 0);
		}

		/// <summary>
		/// After the app resumes, reopens the co-op menu on its Projects tab.
		/// </summary>
		private static void OnAppResumed(Single pauseTime) {
			UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.CoopMenuDialogIdentifier, new CoopMenuDialogProperties {
				PreselectedTab = CoopMenuDialogProperties.CoopMenuTab.Projects
			}));
		}

		private static void OnEnterState(AppStateService.AAppState prevState, AppStateService.AAppState newState) {
			// Does the same whenever the app enters a state derived from AIsoGameState.
			if (newState is AIsoGameState) {
				UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.CoopMenuDialogIdentifier, new CoopMenuDialogProperties {
					PreselectedTab = CoopMenuDialogProperties.CoopMenuTab.Projects
				}));
			}
		}

		private void OnProjectBoostTooltipEnter() {
			// The info box text is filled in with the selected project's boost multiplier.
			TooltipService.ShowInfoBox(Localize.Text(projectBoostTooltipTextId, projectData.BoostMultiply), projectBoostTooltip.transform.position, TooltipService.TopRightInfoBoxOffset, 500f);
		}

		private static void OnProjectBoostTooltipExit() {
			TooltipService.HideInfoBox(1f);
		}
	}

	/// <summary>
	/// Immutable display data for one rank entry. Its readonly fields are set only by the
	/// constructor.
	/// </summary>
	public class RankDisplayData {
		public readonly String RankIconName;
		public readonly String RankName;
		public readonly Int32 RoleId;
		public readonly Boolean IsInteractable;
		public readonly String NotInteractableReasonKey;
		public readonly Boolean IsSelected;

		public RankDisplayData(String rankIconName, String rankName, Int32 roleId, Boolean isInteractable, String notInteractableReasonKey, Boolean isSelected) {
			this.RankIconName = rankIconName;
			this.RankName = rankName;
			this.RoleId = roleId;
			this.IsInteractable = isInteractable;
			this.NotInteractableReasonKey = notInteractableReasonKey;
			this.IsSelected = isSelected;
		}
	}
}
