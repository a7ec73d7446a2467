/*
 * Asset listing sprites to load up front; SpriteService keys them by name so that matching
 * requests skip bundle loading.
 */
namespace PELSALIA.AoK
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "SpritePreloadDefinition", menuName = "Configurations/SpritePreloadDefinition")]
    public class SpritePreloadDefinition : ScriptableObject
    {
        [SerializeField] private Sprite[] _Sprites = null;

        public Sprite[] Sprites
        {
            get { return this._Sprites; }
        }
    }
}
