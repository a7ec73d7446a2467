/*
 * Lays out one ground tile per expansion cell of the current farm, marks each as locked,
 * unlockable or open, and shows sale indicators on unlockable tiles while an expansion discount
 * runs on the main farm. Init builds the tiles and Clear tears them down, removing indicators and
 * tap handlers; farm switches, expansion overwrites and discount starts call both in that order.
 * Single unlock or lock events update the affected tile and its neighbours in place.
 * groundsWithSaleIndicator tracks which tiles have a sale indicator so they can be deactivated
 * together.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK {
    public sealed class GroundController : MonoBehaviour {
        #region Fields & Properties

        [SerializeField]
        private GroundComponent groundComponentPrefab;
        /// <summary>
        /// Gates all sale indicators; set in Init from the active event data and farm type and
        /// changed by the discount handlers.
        /// </summary>
        private bool isExpansionDiscountRunning = false;
        /// <summary>
        /// Keyed by expansion id; Init uses Dictionary.Add, so it relies on Clear having emptied
        /// the map before a rebuild.
        /// </summary>
        private readonly Dictionary<int, GroundComponent> grounds = new Dictionary<int, GroundComponent>();
        private readonly List<GroundComponent> groundsWithSaleIndicator = new List<GroundComponent>(12);
        #endregion

        #region Unity specific

        private void Awake() {
            SceneInfoService.Register(this);
        }

        private void OnEnable() {

            Init();

            ExpansionService.ExpansionLocked += OnExpansionLocked;
            ExpansionService.ExpansionUnlocked += OnExpansionUnlocked;
            ExpansionService.ExpansionsOverwritten += OnExpansionOverwritten;
            ExpansionService.DiscountEventStarted += OnDiscountEventStarted;
            ExpansionService.DiscountEventEnded += OnDiscountEventEnded;
            FarmService.CurrentFarmSwitched += OnFarmSwitched;
        }

        private void OnDisable() {
            Clear();
            ExpansionService.ExpansionLocked -= OnExpansionLocked;
            ExpansionService.ExpansionUnlocked -= OnExpansionUnlocked;
            ExpansionService.ExpansionsOverwritten -= OnExpansionOverwritten;
            
            ExpansionService.DiscountEventStarted -= OnDiscountEventStarted;
            ExpansionService.DiscountEventEnded -= OnDiscountEventEnded;
            FarmService.CurrentFarmSwitched -= OnFarmSwitched;
        }

        private void OnDestroy() {
            SceneInfoService.Remove<GroundController>();
        }

        public void SetGridVisibility(bool isVisible)
        {
            for (var c = 0; c < grounds.Count; c++)
            {
                grounds[c].SetGridVisibility(isVisible);
            }
        }

        #endregion

        private void Init() {
            var farmData = FarmService.CurrentFarm;
            // Seeded from the player id, so the same player gets the same grass and barrel layout
            // on every rebuild.
            var rand = new System.Random((int) PlayerService.MyPlayerId % int.MaxValue);
            if(farmData == null) {
                return;
            }

            if(groundComponentPrefab == null) {
                return;
            }
            isExpansionDiscountRunning = ExpansionService.GetActiveEventData() != null && FarmService.CurrentFarmType == FarmsType.MainFarm;
            for (var y = 0; y < farmData.ExpansionY; y++) {
                for (var x = 0; x < farmData.ExpansionX; x++) {
                    var scale = new Vector3(farmData.ExpansionSizeX, farmData.ExpansionSizeY, 1);
                    // For example, with ExpansionSizeX 10 and OriginX 0, the tile at x = 2 starts
                    // at world x 20.
                    var position = new Vector3(x * scale.x + farmData.OriginX, y * scale.y + farmData.OriginY, 0);
                    var expansionId = ExpansionService.GetExpansionId(x, y);

                    var newGround = Instantiate(groundComponentPrefab);
                    grounds.Add(expansionId, newGround);
                    int grassType;
                    bool barrel;

                    // The column second from the right gets fixed grass 4 on even rows and 5 on
                    // odd rows and no barrel; it draws no random numbers, so the sequence shifts
                    // only for the other cells.
                    if (x == farmData.ExpansionX - 2)
                    {
                        grassType = (y % 2) + 4;
                        barrel = false;
                    }
                    else
                    {
                        // Next(10, 40) returns 10 to 39, so the integer division yields grass type
                        // 1, 2 or 3; a barrel appears when the second draw is odd.
                        grassType = rand.Next(10, 40) / 10;
                        barrel = rand.Next(0, 20) % 2 == 1;
                    }

                    var isLocked = !ExpansionService.IsExpansionUnlocked(farmData.IsMyPlayer, FarmService.CurrentFarmType, expansionId);
                    // Only locked tiles are asked about unlockability; open tiles are never
                    // unlockable.
                    var isUnlockable = isLocked 
                                       && ExpansionService.IsExpansionUnlockable(expansionId, farmData.IsMyPlayer, FarmService.CurrentFarmType);
                    
                    newGround.Initialize(expansionId, scale, position, isLocked, isUnlockable, grassType, barrel);

                    if (isUnlockable && isExpansionDiscountRunning)
                    {
                        IndicatorService.ShowIndicatorForSale(newGround);
                        groundsWithSaleIndicator.Add(newGround);
                    }
                    
                    // Tap handlers are added per tile here and removed in Clear before the tile is
                    // destroyed.
                    newGround.ExpansionTapped += OnGroundTapped;
                }
            }

        }

        private void Clear() {
            // Indicators are deactivated before the tiles are destroyed, while the components are
            // still valid.
            foreach (var ground in groundsWithSaleIndicator)
            {
                IndicatorService.DeactivateIndicator(ground);
            }
            groundsWithSaleIndicator.Clear();
            foreach (var ground in grounds.Values) {
                if(ground != null) {
                    ground.ExpansionTapped -= OnGroundTapped;
                    Destroy(ground.gameObject);
                }
            }

            grounds.Clear();
        }

        private static void OnGroundTapped(int expansionId) {
            FarmStateService.ExecuteLockedExpansionTapBehavior(expansionId);
        }

        private void OnExpansionUnlocked(FarmsType farmId, int expansionId) {
            if(farmId != FarmService.CurrentFarmType) {
                return;
            }
            // An unlocked tile loses its lock and any sale indicator; each still-locked neighbour
            // becomes unlockable and gets a sale indicator during a discount.
            if(grounds.TryGetValue(expansionId, out var ground)) {
                ground.SetLock(false);
                IndicatorService.DeactivateIndicator(ground);
                groundsWithSaleIndicator.Remove(ground);
                var neighbours = ExpansionService.GetExpansionNeighbours(expansionId, FarmService.CurrentFarm.IsMyPlayer, farmId);
                for (var i = 0; i < neighbours.Count; i++) {
                    if(grounds.TryGetValue(neighbours[i], out var neighbourExpansion) && neighbourExpansion.IsLocked) {
                        neighbourExpansion.SetUnlockable(true);
                        if (isExpansionDiscountRunning)
                        {
                            IndicatorService.ShowIndicatorForSale(neighbourExpansion);
                            groundsWithSaleIndicator.Add(neighbourExpansion);
                        }
                    }
                }
            }
        }

        private void OnExpansionLocked(FarmsType farmId, int expansionId) {
            if(farmId != FarmService.CurrentFarmType) {
                return;
            }

            // Locking can make the tile and its neighbours unbuyable, so each one is re-evaluated
            // through SetUnlockAndIndicator instead of being set directly.
            if(grounds.TryGetValue(expansionId, out var ground)) {
                var farmData = FarmService.CurrentFarm;
                ground.SetLock(true);
                SetUnlockAndIndicator(ground, farmData.FarmType, expansionId);

                var neighbours = ExpansionService.GetExpansionNeighbours(expansionId, farmData.IsMyPlayer, farmId);
                for (var i = 0; i < neighbours.Count; i++) {
                    if(grounds.TryGetValue(neighbours[i], out var neighbourExpansion)) {
                        SetUnlockAndIndicator(neighbourExpansion, farmData.FarmType, neighbours[i]);
                    }
                }
            }
        }

        private void SetUnlockAndIndicator(GroundComponent ground, FarmsType farmType,
                                           int expansionId) {
            var isUnlockable = ExpansionService.IsExpansionUnlockable(expansionId, FarmService.CurrentFarm.IsMyPlayer, farmType);
            ground.SetUnlockable(isUnlockable);
            // The indicator is shown only when all three hold; in any other case it is deactivated
            // and the tile is dropped from the tracking list.
            if (isUnlockable && isExpansionDiscountRunning && ground.IsLocked)
            {
                IndicatorService.ShowIndicatorForSale(ground);
                groundsWithSaleIndicator.Add(ground);
            }
            else
            {
                IndicatorService.DeactivateIndicator(ground);
                groundsWithSaleIndicator.Remove(ground);
            }
        }

        private void OnExpansionOverwritten(FarmsType farmType)
        {
            Clear();
            Init();
        }

        private void OnFarmSwitched(FarmData farmData)
        {
            // A discount counts as running only on the main farm. This flag is set before Clear
            // and Init, and Init then sets it again by the same rule.
            isExpansionDiscountRunning = ExpansionService.GetActiveEventData() != null && FarmService.CurrentFarmType == FarmsType.MainFarm;
            Clear();
            Init();
        }

        private void OnDiscountEventEnded()
        {
            // Indicators are removed without a rebuild, since the lock states of the tiles do not
            // change.
            isExpansionDiscountRunning = false;
            foreach (var ground in groundsWithSaleIndicator)
            {
                IndicatorService.DeactivateIndicator(ground);
            }
            groundsWithSaleIndicator.Clear();
        }
        private void OnDiscountEventStarted(ExpansionDiscountEventData obj)
        {
            // Init recomputes the flag from the active event data and the farm type unless it
            // returns early, so the true set here stands only in that case.
            isExpansionDiscountRunning = true;
            Clear();
            Init();
        }
    }
}
