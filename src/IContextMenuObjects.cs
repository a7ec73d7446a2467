/*
 * Context menu target contracts: every target gives a focus position. Building targets add
 * building data and name details, and recipe targets add a mapping id and the recipe list. The
 * named part supplies a name text id, an activation flag and a subline value with its display
 * mode.
 */
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using static PELSALIA.AoK.IContextMenuNamedObjectSublineMode;

namespace PELSALIA.AoK
{
	public interface IContextMenuObject
	{
		Vector2 FocusPosition { get; }
	}
    public interface IContextMenuBuildingObject : IContextMenuObject, IContextMenuNamedObject
    {
        BuildingData BuildingData { get; }

    }

    public interface IContextMenuRecipeObject : IContextMenuObject
	{
		int RecipeMappingId { get; }
		/// <summary>
		/// The recipe types the target can offer, as an array.
		/// </summary>
		RecipesType[] AvailableRecipes { get; }
	}

	public interface IContextMenuNamedObject
	{
		string NameTextId { get; }
		bool IsNameActivated { get; }
		string SublineValue { get; }
		IContextMenuNamedObjectSublineMode SublineMode { get; }
	}

	/// <summary>
	/// SublineMode selects how SublineValue is presented; None is 0, so an unset mode reads as
	/// None.
	/// </summary>
	public enum IContextMenuNamedObjectSublineMode
	{
		None = 0,
		Level = 1,
		Happiness = 2,
		Plain = 3
	}
}
