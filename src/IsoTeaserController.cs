/*
 * A teaser building in the outskirts that cannot be used: a tap plays the interaction sound and
 * drops a "coming soon" tooltip at the renderer's center, or at the transform position when there
 * is no renderer. It joins the scene-info list while enabled, shows no indicator, and loads its
 * building only when a building type and an asset name are set.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    public class IsoTeaserController : OutskirtBuildingController {
        protected override void OnEnable() {
            base.OnEnable();
            SceneInfoService.RegisterToList(this);
        }

        protected override void OnDisable() {
            base.OnDisable();
            SceneInfoService.RemoveFromList(this);
        }

        protected override void TapBehaviour() {
            AudioService.PlayInteractionSound(InteractionSoundType.TapInteractableItem);
            TooltipService.DropTooltip(Core.Localization.Localize.Text("floatingText_comingSoon"), buildingRenderer != null ? buildingRenderer.bounds.center : transform.position, FarmSpaceType.Worldspace);
        }

        protected override void CheckIndicator() {
            
        }

        protected override void LoadBuilding(int level) {
            if(buildingType == 0 || string.IsNullOrEmpty(baseAssetName)) {
                return;
            }
            base.LoadBuilding(level);

        }
    }
}
