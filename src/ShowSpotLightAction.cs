/*
 * Sends an overlay color and a set of spotlight masks through TutorialService.UpdateSpotlight,
 * which TutorialController forwards to its SpotlightController.
 */
using PELSALIA.AoK.Generated;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class ShowSpotLightAction : ATutorialAction
    {
        /// <summary>
        /// The default Color.clear leaves the overlay fully transparent.
        /// </summary>
        [SerializeField, Tooltip("The color of the overlay (grey out screen)")]
        private Color color = Color.clear;

        [SerializeField, Tooltip("The Spotlights to show")]
        private SpotLightWidget[] masks = null;

        protected override void Enter()
        {
            TutorialService.UpdateSpotlight(new SpotlightPanelProperties
            {
                Color = color,
                Masks = masks
            });
        }

        protected override void Exit()
        {
        }
    }
}
