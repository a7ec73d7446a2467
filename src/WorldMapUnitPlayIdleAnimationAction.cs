/*
 * Behaviour-tree action that restarts idle animations on every unit in a list and on an optional
 * single unit, each with its own random start delay, then ends successfully at once.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Category("AoK")]
    [Description("Play idle animation for a group of units")]
    public class WorldMapUnitPlayIdleAnimationAction : ActionTask
    {
        protected override string info
        {
            get { return $"Plays Idle Animation"; }
        }

        public BBParameter<List<WorldMapUnitComponent>> UnitGroup;

        public BBParameter<WorldMapUnitComponent> SingleUnit;

        public bool ShouldLoop;

        public bool RandomizeFacing;

        protected override void OnExecute()
        {
            // The list is indexed without a null check, so UnitGroup needs a list value, which may
            // be empty; SingleUnit may be null.
            var armyGroup = this.UnitGroup.value;
            for (int i = 0; i < armyGroup.Count; i++)
            {
                var unit = armyGroup[i];

                unit.PlayIdleAnimation(ShouldLoop, unit.RandomAnimationOffset);

                if (RandomizeFacing)
                {
                    // With integer bounds the upper limit 2 is excluded, so this picks 0 or 1 and
                    // shows the front or the back skeleton with even odds.
                    var randBool = UnityEngine.Random.Range(0, 2) == 1;
                    unit.SetFrontBackStatus(randBool);
                }
            }

            var singleUnit = this.SingleUnit.value;
            if (singleUnit != null)
            {
                singleUnit.PlayIdleAnimation(ShouldLoop, singleUnit.RandomAnimationOffset);

                if (RandomizeFacing)
                {
                    var randBool = UnityEngine.Random.Range(0, 2) == 1;
                    singleUnit.SetFrontBackStatus(randBool);
                }
            }

            EndAction(true);
        }
    }
}
