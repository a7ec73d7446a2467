/*
 * Drives the loading flow. It records the current initialization step in LoadingModel and
 * announces it through StateChanged. It fades a shared loading panel in or out, and swaps Unity
 * scenes behind promises. LoadScene stores a promise in LoadingModel and subscribes a one-shot
 * SceneManager handler. That handler finishes when the matching scene event arrives, frees unused
 * assets and resolves the promise. LoadingModel holds the current and next scene between the call
 * and the callback.
 */
using System;
using Facebook.Unity;
using PELSALIA.AoK.Generated;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PELSALIA.AoK
{
	public static class LoadingService
	{
		public static event Action<InitializationStep, string> StateChanged;

		public static event Action LoadingScreenDestroy;

		public static event Action<SceneType> SceneLoadingCompleted;

		public static void SetCurrentState(InitializationStep currentStep)
		{
			LoadingModel.CurrentStep = currentStep;
			StateChanged.Dispatch(currentStep, string.Empty);
		}

		public static void DestroyLoadingScreen()
		{
			LoadingScreenDestroy.Dispatch();
		}

		public static InitializationStep GetCurrentState()
		{
			return LoadingModel.CurrentStep;
		}

		/// <summary>
		/// Any step other than Done, None included, counts as still loading.
		/// </summary>
		public static bool IsLoading => LoadingModel.CurrentStep != InitializationStep.Done;

		/// <summary>
		/// Fades the panel from 1 to 0; the panel resolves the promise it is given, and this method
		/// then closes it.
		/// </summary>
		public static IPromise HideLoading(float fadeDuration, Color topColor, Color bottomColor)
		{
			var loadingPromise = new Promise();

			var screenIdentifier = new ScreenIdentifier("LoadingPanel", "Default");

			var properties = new LoadingPanelProperties
			{
				StartValue = 1.0f,
				EndValue = 0.0f,
				FadeDuration = fadeDuration,
				LoadingPromise = loadingPromise,
				TopColor = topColor,
				BottomColor = bottomColor
			};
			UIService.OpenPanel(new OpenPanelVO(new ScreenIdentifier("LoadingPanel", "Default") , PanelLayerType.Loading, properties));

			// A rejection is swallowed, and the panel then stays open because only the success
			// branch closes it.
			loadingPromise.Then(() => UIService.ClosePanel(screenIdentifier), exception => { });

			return loadingPromise;
		}

		/// <summary>
		/// Fades the panel from 0 to 1 under the same identifier and leaves it open; HideLoading is
		/// what later closes it.
		/// </summary>
		public static IPromise ShowLoading(float fadeDuration, Color topColor, Color bottomColor)
		{
			var loadingPromise = new Promise();

			var properties = new LoadingPanelProperties
			{
				StartValue = 0.0f,
				EndValue = 1.0f,
				FadeDuration = fadeDuration,
				LoadingPromise = loadingPromise,
				TopColor = topColor,
				BottomColor = bottomColor
			};
			UIService.OpenPanel(new OpenPanelVO(new ScreenIdentifier("LoadingPanel", "Default"), PanelLayerType.Loading, properties));

			return loadingPromise;
		}

		public static IPromise LoadScene(SceneType sceneType)
		{
			// Switching to the Loading scene completes when the previous scene has unloaded, not
			// when Loading has loaded, and does not change CurrentScene.
			if (sceneType == SceneType.Loading)
			{
				LoadingModel.UnloadingCompletePromise = new Promise();
				SceneManager.sceneUnloaded += OnPreviousSceneUnloaded;
				SceneManager.LoadScene(sceneType.ToString());
				return LoadingModel.UnloadingCompletePromise;
			}

			LoadingModel.LoadingCompletePromise = new Promise();
			LoadingModel.NextScene = sceneType;
			// Subscribing before LoadScene makes sure the sceneLoaded callback is not missed.
			SceneManager.sceneLoaded += OnSceneLoaded;
			SceneManager.LoadScene(sceneType.ToString());
			return LoadingModel.LoadingCompletePromise;
		}

		private static void OnPreviousSceneUnloaded(Scene unloadedScene)
		{
			// Unload events for other scenes are ignored and the handler stays subscribed until
			// the scene recorded as current goes away.
			if (LoadingModel.CurrentScene.ToStringNullOk() == unloadedScene.name)
			{
				SceneManager.sceneUnloaded -= OnPreviousSceneUnloaded;
				// Runs after the old scene is gone so its assets are no longer referenced and can
				// be released before the promise resolves.
				Resources.UnloadUnusedAssets();
				GC.Collect();
				LoadingModel.UnloadingCompletePromise.Resolve();
			}
		}

		private static void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
		{
			// Only the scene named by NextScene completes the load; other sceneLoaded events leave
			// the handler attached.
			if (!string.IsNullOrEmpty(scene.name) && scene.name == LoadingModel.NextScene.ToString())
			{
				SceneManager.sceneLoaded -= OnSceneLoaded;
				// CurrentScene is updated before the promise resolves and the event fires, so
				// listeners already read the new scene.
				LoadingModel.CurrentScene = scene.name.ToEnum<SceneType>();
				LoadingModel.NextScene = SceneType.None;
				Resources.UnloadUnusedAssets();
				GC.Collect();
				LoadingModel.LoadingCompletePromise.Resolve();
				SceneLoadingCompleted.Dispatch(LoadingModel.CurrentScene);
			}
		}

		public static SceneType CurrentScene => LoadingModel.CurrentScene;
	}
}
