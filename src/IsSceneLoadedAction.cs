/*
 * Tutorial step that waits in two stages and then fires the Scene trigger. It first waits until
 * the configured scene is current, then until the farm state's class name equals the configured
 * state; an empty state skips the second stage. Each stage checks the present value before falling
 * back to a listener, and Exit removes both listeners.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public class IsSceneLoadedAction : ATutorialAction
	{
		[SerializeField]
		[Tooltip("The scene to wait for")]
		private SceneType scene;

		[SerializeField]
		[Tooltip("The state to wait for")]
		private string state;

		protected override void Enter()
		{
			if (LoadingService.CurrentScene == scene)
			{
				CheckState();
			}
			else
			{
				LoadingService.SceneLoadingCompleted += OnSceneLoaded;
			}
		}

		private void CheckState()
		{
			// Matching uses the runtime type's short name, so the configured string must equal the
			// state class name exactly.
			if (string.IsNullOrEmpty(state)
				|| (FarmStateService.GetCurrentState() != null
				    && FarmStateService.GetCurrentState().GetType().Name == state))
			{
				Tutorial.SetTrigger(TutorialConstant.Scene);
			}
			else
			{
				FarmStateService.AddStateEnteredListener(OnGameStateChanged);
			}
		}

		private void OnSceneLoaded(SceneType sceneName)
		{
			if (sceneName == scene)
			{
				CheckState();
			}
		}

		protected override void Exit()
		{
			LoadingService.SceneLoadingCompleted -= OnSceneLoaded;

			FarmStateService.RemoveStateEnteredListener(OnGameStateChanged);
		}

		private void OnGameStateChanged(FarmStateService.AFarmState oldState, FarmStateService.AFarmState newState)
		{
			// Unlike CheckState, an empty state never fires here, because CheckState already
			// handled that case before this listener was added.
			if (!string.IsNullOrEmpty(state)
				&& newState.GetType().Name == state)
			{
				Tutorial.SetTrigger(TutorialConstant.Scene);
			}
		}
	}
}
