using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Image that shows a sprite from the asset bundles by its asset name.
    /// </summary>
    public class PreviewImageWidget : MonoBehaviour
    {
        [SerializeField] Image image;

        /// <summary>
        /// The sprite is loaded through the SpriteService; an empty name clears the image.
        /// </summary>
        public void Setup(string spriteName)
        {
            SpriteService.ApplySprite(spriteName, ref image);
        }

        /// <summary>
        /// Null puts the image back to its default material.
        /// </summary>
        public void ChangeMaterial(Material material)
        {
            image.material = material;
        }
    }
}
