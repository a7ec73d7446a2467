/*
 * Tutorial step that fires the Spotlight trigger on each spotlight click reported by the tutorial
 * service while the state is active.
 */
namespace PELSALIA.AoK
{
	public class IsSpotlightClickAction : ATutorialAction
	{
		protected override void Enter()
		{
			TutorialService.SpotlightClicked += OnSpotlightClicked;
		}

		protected override void Exit()
		{
			TutorialService.SpotlightClicked -= OnSpotlightClicked;
		}

		private void OnSpotlightClicked()
		{
			Tutorial.SetTrigger(TutorialConstant.Spotlight);
		}
	}
}
