namespace PELSALIA.AoK
{
	/// <summary>
	/// Holds all data regarding localization and the corresponding culture set
	/// </summary>
	public static class LocaleModel
	{
		/// <summary>
		/// Not changed by the device setters below. LocaleService composes it separately.
		/// </summary>
		public static string LocaleCode { get; set; }

		public static string DeviceLanguageCode
		{
			get
			{
				return LocaleModel.deviceLanguageCode;
			}

			// Also overwrites CurrentLanguageCode. Device codes must be set before any preference
			// override, as LocaleService does, or the override is lost.
			set
			{
				LocaleModel.deviceLanguageCode = value;
				LocaleModel.CurrentLanguageCode = LocaleModel.deviceLanguageCode;
			}
		}

		public static string DeviceCountryCode
		{
			get
			{
				return LocaleModel.deviceCountryCode;
			}

			// Also overwrites CurrentCountryCode, with the same ordering rule as the language.
			set
			{
				LocaleModel.deviceCountryCode = value;
				LocaleModel.CurrentCountryCode = LocaleModel.deviceCountryCode;
			}
		}

		public static string CurrentLanguageCode { get; set; }

		public static string CurrentCountryCode { get; set; }

		// these are being set in initalization of this
		private static string deviceLanguageCode;
		private static string deviceCountryCode;
	}
}
