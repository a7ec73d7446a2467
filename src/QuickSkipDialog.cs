/*
 * Shows a paid prompt to finish a running production, construction or upgrade early, and sends the
 * matching server actions once the cost is covered. The properties supply a ProductionData or a
 * ConstructionData. Production is used when both are set, and UpdateValues fills the texts and
 * button from whichever is present. While the dialog is visible it is registered with TimeService,
 * so UpdateCall moves the progress bar, redraws when the skip cost changes and closes once the
 * timer has run out. A click recomputes the cost and hands it to ResourceCheckerService, with
 * SkipProduction, SkipConstruction or SkipUpgrade as the success callback.
 */
using System;
using Core.Localization;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using Opencoding.Console;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace PELSALIA.AoK {
	public class QuickSkipDialog : ADialogView<QuickSkipProperties>, IUpdate
	{
		[SerializeField] private TMP_Text infoTextTop;
		[SerializeField] private TMP_Text infoTextBottom;
		[SerializeField] private ButtonWidget skipButton;
		[SerializeField] private Progressbar progressbar;
		
		[SerializeField, LocalizedString] private string textIdTitleConstruction;
		[SerializeField, LocalizedString] private string textIdDescTopConstruction;
		[SerializeField, LocalizedString] private string textIdDescBottomConstruction;
		[SerializeField, LocalizedString] private string textIdTitleProduction;
		[SerializeField, LocalizedString] private string textIdDescTopProduction;
		[SerializeField, LocalizedString] private string textIdDescBottomProduction;

		/// <summary>
		/// Both are set from the properties, but only one is acted on, checking production first.
		/// </summary>
		private ConstructionData construction;
		private ProductionData production;
		/// <summary>
		/// Timer of the active item, re-read every frame in UpdateCall and set to null once it has
		/// run out.
		/// </summary>
		private ProgressTime remainingTime;
		/// <summary>
		/// Last cost written to the button. UpdateCall compares the live cost with it to decide
		/// whether to redraw, and SkipProduction sends it to the server.
		/// </summary>
		private int skipCost;
		
		
		// Managing View
		protected override void DialogLoad()
		{
			// Added on load and removed in DialogUnload, so the listener is attached once per
			// load.
			skipButton.AddButtonListener(OnGoldButtonClicked);
		}

		protected override void DialogUnload()
		{
			skipButton.RemoveButtonListener(OnGoldButtonClicked);
		}

		protected override void DialogShow()
		{
			// Per-frame updates run only while the dialog is shown, and DialogHide unregisters
			// them.
			TimeService.AddUpdateCall(this);
		}

		protected override void DialogHide()
		{
			TimeService.RemoveUpdateCall(this);
		}
		
		
		// User Actions
		private void OnGoldButtonClicked()
		{
			CloseDialog();
			
			// Production is checked before construction, and an item whose timer is already at
			// zero is not charged. The cost is recomputed at click time instead of being taken
			// from the display.
			if (production != null && production.RemainingTime.RemainingTime > 0)
			{
				skipCost = ProductionService.GetCurrentProductionSkipCosts(production);
				CheckSkipCosts(SkipProduction);
			}
			else if (construction != null && construction.RemainingTime.RemainingTime > 0)
			{
				skipCost = BuildingService.GetCurrentConstructionSkipCosts(construction);
				// Any other building state passes no callback, so the click only closes the
				// dialog.
				switch (construction.BuildingState)
				{
					case BuildingState.Constructing:
						CheckSkipCosts(SkipConstruction);
						break;
					case BuildingState.Upgrading:
						CheckSkipCosts(SkipUpgrade);
						break;
				}
			}
		}
		
		
		// Check Skip Costs
		private void CheckSkipCosts(Action successCallback)
		{
			var goldCost = new costType { amountSpecified = true, resourceIdSpecified = true, amount = skipCost, resourceId = 2 };
			var requirementParams = new ResourceRequirementsParameters(new costType[] { goldCost }, PlayerInventoryService.InventoryProvider)
				.WithSuccessCallback(successCallback);
			
			// The requirement is handed over together with the success callback, and
			// ResourceCheckerService decides whether that callback runs.
			ResourceCheckerService.CheckResourceRequirements(requirementParams);
		}

		protected override void PropertiesUpdated(QuickSkipProperties newProperties)
		{
			// Both values are copied even when one is null, and UpdateValues picks which one to
			// show.
			construction = newProperties.Construction;
			production = newProperties.Production;
			
			UpdateValues();
		}
		
		
		// Dialog Properties
		private void UpdateValues()
		{
			if (production != null)
			{
				skipCost = ProductionService.GetCurrentProductionSkipCosts(production);
				SetTitleText(Localize.Text(textIdTitleProduction));
				infoTextTop.text = Localize.Text(textIdDescTopProduction);
				infoTextBottom.text = Localize.Text(textIdDescBottomProduction, skipCost);
				skipButton.SetText(Localize.Number(skipCost));
				skipButton.SetActive(true);
			}
			else if (construction != null)
			{
				skipCost = BuildingService.GetCurrentConstructionSkipCosts(construction);
				SetTitleText(Localize.Text(textIdTitleConstruction));
				infoTextTop.text = Localize.Text(textIdDescTopConstruction);
				
				var buildingData = BuildingService.GetBuilding(construction.IsMyPlayer, construction.FarmType, construction.BuildingId);
				// Constructing shows the building's current level, while upgrading shows the level
				// being reached: a level 3 building in upgrade shows 4.
				int buildingLevel = construction.BuildingState == BuildingState.Constructing ? buildingData.Level : buildingData.Level + 1;
				infoTextBottom.text = Localize.Text(textIdDescBottomConstruction, Localize.Text(buildingData.LocaKey), buildingLevel, skipCost);
				
				skipButton.SetText(Localize.Number(skipCost));
				skipButton.SetActive(true);
			}
			else
			{ 
				// With neither kind of data there is nothing to show or charge, so the dialog
				// closes itself.
				CloseDialog();
				GGLog.LogWarning("Quick Skip doesn't have production or construction data!", LogMessageType.GamePlay);
			}
		}
		
		
		// Perform callbacks
		private void SkipProduction()
		{
			int buildingId = production.BuildingId;
			FarmsType farmsType = production.FarmType;
			
			// Sends the last computed skipCost and starts collecting right after sending, without
			// waiting for a reply.
			SkipProductionServerAction.Send(PlayerService.MyPlayerId, farmsType, buildingId, 2, skipCost);
			TryCollectProduction();
		}

		private void TryCollectProduction()
		{
			// Expired construction timers also reach this method from UpdateCall, and they return
			// here.
			if (production == null) {
				return;
			}

			var building = BuildingService.GetBuilding(production.IsMyPlayer, production.FarmType, production.BuildingId);
			if (building == null) {
				GGLog.LogError("Trying to collect production from null building, id: " + production.BuildingId, LogMessageType.Building);
			}
			
			// The success action from the properties is passed on to the collection.
			ProductionService.CollectProducts(production, building, showDialogs: true, oldProperties.SuccessSkipAction);
		}
		
		private void SkipConstruction()
		{
			int buildingId = construction.BuildingId;
			FarmsType farmsType = construction.FarmType;
			
			// The finish action is sent only from the skip action's completion callback, and the
			// success action is dispatched only from the finish callback, so the three run in that
			// order. The cost is recomputed here instead of reading skipCost.
			SkipConstructionServerAction.Send(PlayerService.MyPlayerId, farmsType, buildingId, 2, BuildingService.GetCurrentConstructionSkipCosts(construction), () => {
				FinishConstructionServerAction.Send(PlayerService.MyPlayerId, construction.FarmType, construction.BuildingId, () => {
					oldProperties?.SuccessSkipAction.Dispatch();
				});
			});
		}
		
		private void SkipUpgrade()
		{
			int buildingId = construction.BuildingId;
			FarmsType farmsType = construction.FarmType;

			// Same chain as SkipConstruction, using the upgrade server actions.
			SkipUpgradeServerAction.Send(PlayerService.MyPlayerId, farmsType, buildingId, 2, BuildingService.GetCurrentConstructionSkipCosts(construction), () => {
				FinishUpgradeServerAction.Send(PlayerService.MyPlayerId, construction.FarmType, construction.BuildingId, () => {
					oldProperties?.SuccessSkipAction.Dispatch();
				});
			});
		}
		
		
		// Update
		public void UpdateCall()
		{
			if (production != null)
			{
				// The timer is re-read every frame. Whenever the live cost differs from skipCost,
				// the texts and button are rebuilt.
				remainingTime = production.RemainingTime;
				
				if (ProductionService.GetCurrentProductionSkipCosts(production) != skipCost)
				{
					UpdateValues();
				}
			}
			else if (construction != null)
			{
				remainingTime = construction.RemainingTime;
				
				if (BuildingService.GetCurrentConstructionSkipCosts(construction) != skipCost)
				{
					UpdateValues();
				}
			}
			
			// A remaining time of exactly zero still moves the bar. Only a negative or missing
			// timer collects any production and closes the dialog: 0 of 60 keeps it open, -1
			// closes it.
			if (remainingTime != null && remainingTime.RemainingTime >= 0)
			{
				progressbar.SetProgress(remainingTime.RemainingTime, remainingTime.TotalTime);
			}
			else
			{
				remainingTime = null;
				TryCollectProduction();
				CloseDialog();
			}
		}
	}



	/// <summary>
	/// If both Production and Construction are set, Production takes precedence. With neither, the
	/// dialog closes. SuccessSkipAction fires after a skip completes.
	/// </summary>
	public class QuickSkipProperties : IUIProperties {
		public Action SuccessSkipAction;
		public ProductionData Production;
		public ConstructionData Construction;
	}
}
