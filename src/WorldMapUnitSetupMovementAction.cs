/*
 * Behaviour-tree action that points every unit in a list, plus an optional single unit, at one
 * shared target and starts their walk cycles, then ends at once without moving them.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Category("AoK")]
    [Description("Sets movement target, animation and correct mesh for a group of units")]
    public class WorldMapUnitSetupMovementAction : ActionTask
    {
        protected override string info
        {
            get { return $"Movement setup for units"; }
        }

        public BBParameter<List<WorldMapUnitComponent>> UnitGroup;

        public BBParameter<WorldMapUnitComponent> SingleUnit;

        public BBParameter<UnityEngine.Vector3> TargetPosition;

        protected override void OnExecute()
        {
            var armyGroup = this.UnitGroup.value;
            var target = this.TargetPosition.value;
            for (int i = 0; i < armyGroup.Count; i++)
            {
                var unit = armyGroup[i];
                // The target must be set before UpdateDirection, which compares it with the unit's
                // spawn position to pick a facing; the walk starts after the facing is set.
                unit.TargetPosition = target;
                unit.UpdateDirection();
                unit.PlayWalkAnimation();
            }

            var singleUnit = this.SingleUnit.value;
            if (singleUnit != null)
            {
                singleUnit.TargetPosition = target;
                singleUnit.UpdateDirection();
                singleUnit.PlayWalkAnimation();
            }

            EndAction(true);
        }
    }
}
