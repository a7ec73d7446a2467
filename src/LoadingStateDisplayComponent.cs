/*
 * Shows loading progress on the loading screen. On enable it subscribes to
 * LoadingService.StateChanged and draws the current step at once. Each step picks a localized text
 * by the step's position in the InitializationStep enum, and the enum value sets the progress bar.
 * The object destroys itself when LoadingService.LoadingScreenDestroy fires.
 */
using System;
using Core.Localization;
using TMPro;
using UnityEngine;
using Localize = Core.Localization.Localize;

namespace PELSALIA.AoK
{
	public sealed class LoadingStateDisplayComponent : MonoBehaviour
	{
		[SerializeField]
		private Progressbar bar;

		[SerializeField]
		private TMP_Text stateDisplay;

		[SerializeField]
		private TMP_Text versionDisplay;

		[SerializeField]
		[LocalizedString]
		private string[] textIds;

		private const string kJapaneseLanguageString = "ja";
		
		/// <summary>
		/// Steps in enum declaration order; a step's index here picks its text from textIds.
		/// </summary>
		private readonly InitializationStep[] allSteps = (InitializationStep[]) Enum.GetValues(typeof(InitializationStep));
		
		private void Awake()
		{
			LoadingService.LoadingScreenDestroy += OnLoadingScreenDestroy;

			versionDisplay.text = "Version: " + Application.version;
		}

		private void OnLoadingScreenDestroy()
		{
			Destroy(gameObject);
		}

		private void OnEnable()
		{
			LoadingService.StateChanged += OnStateChanged;
			// Draws the current state right away so a re-enabled display is not stale until the
			// next change.
			OnStateChanged(LoadingService.GetCurrentState(), string.Empty);
		}

		private void OnDisable()
		{
			LoadingService.StateChanged -= OnStateChanged;
		}

		private void OnDestroy()
		{
			LoadingService.LoadingScreenDestroy -= OnLoadingScreenDestroy;
		}

		private void OnStateChanged(InitializationStep currentStep, string addition)
		{
			// No text is shown before a step is set or when no localization is available.
			if (currentStep == InitializationStep.None ||
			    LocalizationService.Status == LocalizationService.LocalizationStatus.NoLoca)
			{
				stateDisplay.gameObject.SetActive(false);
				return;
			}
        
			// ignore japanese
			var isJapanese = LocaleService.GetLanguageCode() == kJapaneseLanguageString;
			if (isJapanese && LocalizationService.Status != LocalizationService.LocalizationStatus.CompleteLoca)
			{
				stateDisplay.gameObject.SetActive(false);
				return;
			}

			if (stateDisplay != null)
			{
				var displayText = GetFakeLoadingText(currentStep);
				stateDisplay.text = string.Format("{0} {1}", displayText, addition);
				// The cast needs stateDisplay to be a TextMeshProUGUI and throws otherwise.
				LocalizationService.DoFontReplacement((TextMeshProUGUI) stateDisplay);
				stateDisplay.gameObject.SetActive(true);
			}

			var currentStepInt = (int)currentStep;
			if (bar != null)
			{
				bar.gameObject.SetActive(true);
				// The bar receives the enum's integer value directly, so the progress scale
				// follows the numbering of InitializationStep.
				bar.SetProgress(currentStepInt);
			}
		}

		private string GetFakeLoadingText(InitializationStep currentStep)
		{
			// With no text ids configured, the enum name is shown unlocalized.
			if (textIds.Length == 0)
			{
				return currentStep.ToString();
			}

			// Stays 0 when the step is not found, which selects the first text.
			var index = 0;
			for (var i = 0; i < allSteps.Length; i++)
			{
				if (allSteps[i] == currentStep)
				{
					index = i;
					break;
				}
			}

			// Wraps so steps beyond the text count reuse texts: with 3 ids, the step at position 4
			// uses id 1.
			index = index % textIds.Length;
			return Localize.Text(textIds[index]);
		}
	}
}
