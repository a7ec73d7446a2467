/*
 * Unity asset type holding the recipe list, created from the editor's Create menu.
 */
using UnityEngine;

namespace PELSALIA.AoK.Generated.Balancing
{
    [CreateAssetMenu(fileName = "recipesTypeSO", menuName = "Xsd2So/Create recipesTypeSO", order = 1)]
    public class recipesTypeSO : ScriptableObject
    {
        public listRecipeType list;
    }
}
