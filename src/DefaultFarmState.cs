using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;

namespace PELSALIA.AoK
{
	/// <summary>
	/// Is the standard farming state.
	/// </summary>
	public class DefaultFarmState : FarmStateService.AFarmState
	{
		private static PanelData[] usedPanels = new PanelData[]
		{
			new PanelData
			{
				PanelType = PanelLayerType.Hud,
				Properties = null,
				ScreenId = new ScreenIdentifier("HudBottomMenu", "Default")
			},
			new PanelData
			{
				PanelType = PanelLayerType.Hud,
				Properties = null,
				ScreenId = new ScreenIdentifier("HudTopPanel", "Default")
			},
#if DEBUG || TOUCH_CONSOLE_PRO
			new PanelData
			{
				PanelType = PanelLayerType.Hud,
				Properties = null,
				ScreenId = new ScreenIdentifier("ConsolePanel", "Default")
			},
			new PanelData
			{
				PanelType = PanelLayerType.Hud,
				Properties = null,
				ScreenId = new ScreenIdentifier("ProfilePanel", "Default")
			},
#endif
		};

		public override IEnumerable<PanelData> UsedPanels
		{
			get { return usedPanels; }
		}

		public override Type[] ValidTransitionStates
		{
			get { return null; }
		}

		public override bool IsAccessibleFromAnyState
		{
			get { return true; }
		}

		public override bool HasLongTapBehavior
		{
			get { return true; }
		}

		/// <summary>
		/// The loading screen is removed only once the base enter promise resolves, which happens
		/// in the next line.
		/// </summary>
		public override Promise Enter(FarmStateService.AFarmState previousState)
		{
			var result = base.Enter(previousState);
			result.Then(LoadingService.DestroyLoadingScreen, null);
			result.Resolve();
			return result;
		}

		public override Promise Exit(FarmStateService.AFarmState nextState)
		{
			var result = base.Exit(nextState);
			result.Resolve();
			return result;
		}

		/// <summary>
		/// While this state is active, taps use the default building and locked expansion
		/// behaviours.
		/// </summary>
		protected override void RegisterBehaviours()
		{
			BehaviourModel.SetActiveBuildingClickBehaviour(new DefaultBuildingClickBehaviour());
			BehaviourModel.SetActiveLockedExpansionClickBehavior(new DefaultLockedExpansionClickBehavior());
		}

		/// <summary>
		/// Clears both behaviours, so no taps are handled until the next state registers its own.
		/// </summary>
		protected override void UnregisterBehaviours()
		{
			BehaviourModel.SetActiveBuildingClickBehaviour(null);
			BehaviourModel.SetActiveLockedExpansionClickBehavior(null);
		}
	}
}
