namespace PELSALIA.AoK
{
	/// <summary>
	/// Leverage Android native SDK to detect language and country
	/// </summary>
	public static class AndroidExtractor
	{
		/// <summary>
		/// Setting DeviceLanguageCode also sets LocaleModel.CurrentLanguageCode.
		/// </summary>
		public static void ReadLanguage()
		{
			LocaleModel.DeviceLanguageCode = AndroidNativeSdkBridge.GetLanguage();
		}

		public static void ReadCountry()
		{
			LocaleModel.DeviceCountryCode = AndroidNativeSdkBridge.GetCountry();
		}
	}

	/// <summary>
	/// Leverage iOS plugin to detect language and country
	/// </summary>
	public static class IOSExtractor
	{
		public static void ReadLanguage()
		{
			LocaleModel.DeviceLanguageCode = IOSLanguageDetectionPlugin.GetISO639LanguageCode();
		}

		public static void ReadCountry()
		{
			LocaleModel.DeviceCountryCode = IOSLanguageDetectionPlugin.GetISO3166CountryCode();
		}
	}

	/// <summary>
	/// Leverage .NET CurrentCulture to detect language and country when playing in editor
	/// </summary>
	public static class UnityEditorExtractor
	{
		public static void ReadLanguage()
		{
			// Language comes from CurrentCulture, while ReadCountry uses CurrentUICulture. The
			// installed UI culture is used only when this gives nothing.
			var lang = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
			if (string.IsNullOrEmpty(lang))
			{
				lang = System.Globalization.CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
			}

			// "iv" is the two-letter name of the invariant culture, which is no real language.
			if (lang == "iv")
			{
				lang = "en"; // can happen for some windows languages, e.g. invariant culture...
			}

			LocaleModel.DeviceLanguageCode = lang;
		}

		public static void ReadCountry()
		{
			// The region is the part after the dash, e.g. "de-DE" gives "DE".
			var culture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
			if (string.IsNullOrEmpty(culture))
			{
				culture = System.Globalization.CultureInfo.InstalledUICulture.Name;
			}

			if (string.IsNullOrEmpty(culture))
			{
				culture = "en-US"; // fallback
			}

			var cultureSplit = culture.Split(new[] { '-' });
			// A neutral name such as "de" has no region part. The language is then reset too, so
			// the pair is always "en"/"US".
			if (cultureSplit.Length >= 2)
			{
				LocaleModel.DeviceCountryCode = cultureSplit[1];
			}
			else
			{
				GGLog.LogError($"Country region code could not be splitted, maybe detection failed. Tried: {culture} Fallback to en_US", LogMessageType.Localization);

				LocaleModel.DeviceLanguageCode = "en";
				LocaleModel.DeviceCountryCode = "US";
			}
		}
	}
}
