/*
 * Holds version numbers as public serializable fields and formats them as strings; Clone gives an
 * independent copy.
 */
namespace PELSALIA.AoK
{
	using System;

	/// <summary>
	/// Version informations
	/// Follows the following version policy:
	/// Major.Minor.Build-Addition
	/// </summary>
	[Serializable]
	public class GameVersion
	{
		//--------------------------------------------------------------------------------
		// fields
		//--------------------------------------------------------------------------------
		#region Fields

		public int Major;
		public int Minor;
		public int Build;
		public string Addition;

		#endregion




		//--------------------------------------------------------------------------------
		// properties
		//--------------------------------------------------------------------------------
		#region Properties

		public string ShortVersion
		{
			get
			{
				// Build is left out: Major 1, Minor 4, Build 27 and Addition "rc" give "1.4-rc",
				// and they give "1.4" when Addition is null or empty.
				return string.IsNullOrEmpty(this.Addition)
					? $"{this.Major}.{this.Minor}"
					: $"{this.Major}.{this.Minor}-{this.Addition}";
			}
		}

		public string CompleteVersion
		{
			get
			{
				// The same example gives "1.4.27-rc", or "1.4.27" without an addition.
				return string.IsNullOrEmpty(this.Addition)
					? $"{this.Major}.{this.Minor}.{this.Build}"
					: $"{this.Major}.{this.Minor}.{this.Build}-{this.Addition}";
			}
		}

		public string CompleteVersionForBundleIdentifier
		{
			get
			{
				// Produces the same string as CompleteVersion.
				return string.IsNullOrEmpty(this.Addition)
				    ? $"{this.Major}.{this.Minor}.{this.Build}"
				    : $"{this.Major}.{this.Minor}.{this.Build}-{this.Addition}";
			}
		}

		#endregion




		//--------------------------------------------------------------------------------
		// main methods
		//--------------------------------------------------------------------------------
		#region General Methods

		public GameVersion Clone()
		{
			// Copies each field; the Addition string is shared, but strings are immutable, so the
			// two objects change independently.
			return new GameVersion
			{
				Major = this.Major,
				Minor = this.Minor,
				Build = this.Build,
				Addition = this.Addition
			};
		}

		#endregion
	}
}
