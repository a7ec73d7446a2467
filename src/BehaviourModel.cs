/*
 * Static store for the tap behaviours that are active now, plus two click flags that default to
 * true. Farm states install and clear behaviours through the setters, and input code calls the
 * Execute methods. Each Execute method does nothing while its behaviour is null, for example after
 * a state has cleared it.
 */
namespace PELSALIA.AoK
{
	/// <summary>
	/// Tap handling model.
	/// </summary>
	public static class BehaviourModel
	{
		private static IBuildingClickBehaviour activeBuildingClickBehaviour;
		private static ILockedExpansionClickBehavior activeLockedExpansionClickBehavior;

		/// <summary>
		/// Only stored here; setting it to false has no effect inside this class.
		/// </summary>
		public static bool IsOutskirtClicksActive { get; private set; } = true;

		public static bool IsFenceClicksActive { get; private set; } = true;

		public static void ActivateOutskirtClicks(bool active)
		{
			IsOutskirtClicksActive = active;
		}

		public static void ActivateFenceClicks(bool active)
		{
			IsFenceClicksActive = active;
		}

		public static void SetActiveBuildingClickBehaviour(IBuildingClickBehaviour clickBehaviour)
		{
			activeBuildingClickBehaviour = clickBehaviour;
		}

		public static void SetActiveLockedExpansionClickBehavior(ILockedExpansionClickBehavior clickBehavior)
		{
			activeLockedExpansionClickBehavior = clickBehavior;
		}

		public static void ExecuteActiveTapBehaviour(IsoBuildingComponent clickedBuilding)
		{
			if (activeBuildingClickBehaviour == null)
			{
				return;
			}

			activeBuildingClickBehaviour.ExecuteTap(clickedBuilding);
			// The sound plays only after a handled short tap, not for long taps or locked
			// expansions.
			AudioService.PlayInteractionSound(InteractionSoundType.TapInteractableItem);
		}

		public static void ExecuteActiveLongTapBehaviour(IsoBuildingComponent clickedBuilding)
		{
			if (activeBuildingClickBehaviour == null)
			{
				return;
			}

			activeBuildingClickBehaviour.ExecuteLongTap(clickedBuilding);
		}

		public static void ExecuteActiveLockedExpansionTapBehavior(int expansionId)
		{
			if (activeLockedExpansionClickBehavior == null)
			{
				return;
			}

			activeLockedExpansionClickBehavior.Execute(expansionId);
		}
	}
}
