namespace PELSALIA.AoK
{
	using UnityEngine;

	public static class LocaleService
	{
		public static IPromise Initialize()
		{
			LoadingService.SetCurrentState(InitializationStep.Locale);

			#if UNITY_EDITOR
			return InitUnityEdtior();
			#elif UNITY_ANDROID
			return InitAndroid();
			#elif UNITY_IOS
			return InitIOS();
			#else
			// Fallback for other platforms
			return InitUnityEdtior();
			#endif
		}

		public static string GetLocaleCode()
		{
			return LocaleModel.LocaleCode;
		}

		public static string GetLanguageCode()
		{
			return LocaleModel.CurrentLanguageCode;
		}

		//--------------------------------------------------------------------------------
		//  platform init
		//--------------------------------------------------------------------------------
		private static IPromise InitUnityEdtior()
		{
			var result = new Promise();

			UnityEditorExtractor.ReadLanguage();
			UnityEditorExtractor.ReadCountry();

			LocaleModel.LocaleCode = ComposeLanguageLocaleCode();

			CheckPreferences();
			PrintCurrent();

			result.Resolve();

			return result;
		}

		private static IPromise InitAndroid()
		{
			var result = new Promise();

			AndroidExtractor.ReadLanguage();
			AndroidExtractor.ReadCountry();

			LocaleModel.LocaleCode = ComposeLanguageLocaleCode();

			CheckPreferences();
			PrintCurrent();

			result.Resolve();

			return result;
		}

		private static IPromise InitIOS()
		{
			var result = new Promise();

			IOSExtractor.ReadLanguage();
			IOSExtractor.ReadCountry();

			LocaleModel.LocaleCode = ComposeLanguageLocaleCode();

			CheckPreferences();
			PrintCurrent();

			result.Resolve();

			return result;
		}

		//--------------------------------------------------------------------------------
		//  helper
		//--------------------------------------------------------------------------------
		/// <summary>
		/// Composes the locale code of the device with a underscore:
		/// e.g: de + _ + DE = de_DE
		/// 	 en + _ + GB = en_GB
		/// </summary>
		private static string ComposeLanguageLocaleCode()
		{
			var languageCode = LocaleModel.DeviceLanguageCode;
			var countryCode = LocaleModel.DeviceCountryCode;

			return languageCode + "_" + countryCode;
		}

		/// <summary>
		/// Uses player preference as highest prio and overrides current date values.
		/// </summary>
		private static void CheckPreferences()
		{
			var prefLocale = PlayerPrefs.GetString("Locale");
			if (string.IsNullOrEmpty(prefLocale))
			{
				return;
			}

			var prefCodes = prefLocale.Split(new[] { '_' });
			if (prefCodes.Length != 2)
			{
				return;
			}

			LocaleModel.LocaleCode = prefLocale;
			LocaleModel.CurrentLanguageCode = prefCodes[0];
			LocaleModel.CurrentCountryCode = prefCodes[1];
		}

		private static void PrintCurrent()
		{
		}
	}
}
