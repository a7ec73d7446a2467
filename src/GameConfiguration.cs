/*
 * A serialized Unity asset, creatable from the Configurations menu, that holds the game version,
 * name, numeric id and command-line arguments behind read-only properties.
 */
namespace PELSALIA.AoK
{
	using System;
	using UnityEngine;

	/// <summary>
	/// General game configuration like game name etc.
	/// </summary>
	[Serializable]
	[CreateAssetMenu(fileName = "GameConfiguration", menuName = "Configurations/GameConfiguration")]
	public class GameConfiguration : ScriptableObject
	{
		//--------------------------------------------------------------------------------
		// fields
		//--------------------------------------------------------------------------------
		#region Fields

		[SerializeField] protected GameVersion version;
		[SerializeField] protected string gameName;
		/// <summary>
		/// Stored as a byte, so the id ranges from 0 to 255.
		/// </summary>
		[SerializeField] protected byte gameId;
		[SerializeField] private string commandLineArgs;

		#endregion




		//--------------------------------------------------------------------------------
		// properties
		//--------------------------------------------------------------------------------
		#region Properties

		public GameVersion Version
		{
			get
			{
				// Returns a fresh copy on each read, so a caller that changes it does not alter
				// the version stored in the asset.
				return this.version.Clone();
			}
		}

		public string GameName
		{
			get
			{
				return this.gameName;
			}
		}

		public byte GameId
		{
			get
			{
				return this.gameId;
			}
		}

	    public string CommandLineArgs
	    {
	        get
	        {
	            return this.commandLineArgs;
	        }
	    }

		#endregion
	}
}
