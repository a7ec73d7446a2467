/*
 * Runs an outskirt farm machine building. When the building loads, it looks up the buff type its
 * outskirt grants, and whenever that buff changes it shows or removes a progress indicator based
 * on the buff's remaining time. While enabled it is registered with SceneInfoService, so dialogs
 * can find it. A tap opens its context menu, whose fuel options come from the outskirt recipes for
 * its building type.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class FarmMachineController : OutskirtBuildingController, IFarmMachineContextMenuObject, IProgressData
    {
        public ProgressTime RemainingTime { get; private set; }
        private buffType currentBuffType;


        protected override void OnEnable()
        {
            base.OnEnable();
            BuffService.BuffChanged += OnBuffChanged;
            SceneInfoService.RegisterToList(this);
        }


        protected override void OnDisable()
        {
            base.OnDisable();
            BuffService.BuffChanged -= OnBuffChanged;
            SceneInfoService.RemoveFromList(this);
        }


        protected override void LoadBuilding(int level)
        {
            // The buff type id from OutskirtsModel is looked up in balancing data. Later code
            // treats a null result as a building without a buff.
            currentBuffType =
                BalancingDataService.GetBalancingData<buffType>((int)OutskirtsModel.GetBuffType(OutskirtsType, true));
            base.LoadBuilding(level);
        }


        private void OnBuffChanged(int typeId)
        {
            // Buff changes for other type ids are ignored, and nothing happens before LoadBuilding
            // has set the type.
            if (currentBuffType != null && typeId == currentBuffType.id)
            {
                CheckIndicator();
            }
        }


        protected override void CheckIndicator()
        {
            if (currentBuffType == null)
            {
                IndicatorService.DeactivateIndicator(this);
            }
            else
            {
                BuffData buffData = BuffService.GetBuffDataByTypeId(currentBuffType.id);

                // When the buff service has no data for the type, the indicator keeps whatever
                // state it had.
                if (buffData != null)
                {
                    if (buffData.RemainingTime > 0)
                    {
                        // Both constructor arguments are the current remaining time, rebuilt on
                        // each check.
                        RemainingTime = new ProgressTime(buffData.RemainingTime, buffData.RemainingTime);
                        IndicatorService.ShowIndicatorWithProgressbar(this, this, ProgressbarFillType.Empty);
                    }
                    else
                    {
                        IndicatorService.DeactivateIndicator(this);
                    }
                }
            }
        }


        public Vector2 FocusPosition => (Vector2)(transform.position + (Vector3)cameraFocusOffset);
        public override Vector3 IndicatorPosition => transform.position + (Vector3)indicatorOffset;
        public IList<ResourcesType> AllowedFuels => OutskirtsService.GetOutskirtsRecipes(buildingType);


        public int ShiftLevelDisplay => 0;


        protected override void TapBehaviour()
        {
            ContextMenuService.OpenContextMenu(this);
        }
    }
}
