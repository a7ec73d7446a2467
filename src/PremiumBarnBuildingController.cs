/*
 * Controls the premium barn in the outskirts: tapping it opens its context menu, and while it is
 * enabled it is registered with the scene info service and listens for discount event updates to
 * show or hide a sale indicator. Its subline shows a localized text at stored level 1 or below and
 * otherwise the stored level minus one; ShiftLevelDisplay also reports -1.
 */
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class PremiumBarnBuildingController : OutskirtBuildingController, IOutskirtContextMenuObject
    {
        [SerializeField, LocalizedString] private string level0Textid;

        private string     localizedText;
        private GameObject spawedAsset;

        protected override void TapBehaviour()
        {
            ContextMenuService.OpenContextMenu(this);
        }

        /// <summary>
        /// Both the subscription and the registration are undone in OnDisable, so they hold only
        /// while the object is enabled.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            OutskirtDiscountService.DiscountEventsUpdated += CheckIndicator;
            SceneInfoService.Register(this);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            OutskirtDiscountService.DiscountEventsUpdated -= CheckIndicator;
            SceneInfoService.Remove<PremiumBarnBuildingController>();
        }

        public override Vector3 IndicatorPosition => transform.position + (Vector3) indicatorOffset;
        public          Vector2 FocusPosition     => transform.position + (Vector3) cameraFocusOffset;

        /// <summary>
        /// Stored levels 0 and 1 both use the plain text form; from level 2 the level form shows
        /// the level minus one, so stored level 3 displays 2.
        /// </summary>
        public override IContextMenuNamedObjectSublineMode SublineMode
        {
            get
            {
                int level = OutskirtsModel.GetLevel(FarmService.CurrentFarm.IsMyPlayer, OutskirtsType);
                return level <= 1
                    ?
                    IContextMenuNamedObjectSublineMode.Plain
                    :
                    IContextMenuNamedObjectSublineMode.Level;
            }
        }

        public override string SublineValue
        {
            get
            {
                int level = OutskirtsModel.GetLevel(FarmService.CurrentFarm.IsMyPlayer, OutskirtsType);
                return level <= 1
                    ?
                    Localize.Text(level0Textid)
                    :
                    Localize.Number(level - 1);
            }
        }

        public int ShiftLevelDisplay => -1;

        /// <summary>
        /// Shows the sale indicator only when a discount event is active, not restricted, and its
        /// target (TargetID cast to OutskirtsType) has not reached max level; the target checked is
        /// the event's, not this building's own type.
        /// </summary>
        protected override void CheckIndicator()
        {
            if (OutskirtDiscountService.TryGetActiveEvent(out var eventData) && !OutskirtDiscountService.IsRestricted(eventData) && !OutskirtsService.HasMaxLevelReached((OutskirtsType) eventData.TargetID))
            {
                IndicatorService.ShowIndicatorForSale(this);
            }
            else
            {
                IndicatorService.DeactivateIndicator(this);
            }
        }
    }
}
