using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// This graphic is used to mask off raycasts for when modals are open
    /// </summary>
    public class EmptyGraphic : Graphic
    {
        /// <summary>
        /// Draws nothing but can still catch raycasts as a graphic.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
