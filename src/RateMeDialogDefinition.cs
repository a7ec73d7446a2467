/*
 * An asset holding the two star sprites that RateMeDialog switches between when the rating
 * changes.
 */
using UnityEngine;



namespace PELSALIA.AoK

{

    [CreateAssetMenu(menuName = "UI Definitions/RateMeDialog")]

    public class RateMeDialogDefinition : ScriptableObject

    {

        public Sprite unselectedSprite;

        public Sprite selectedSprite;

    }

}
