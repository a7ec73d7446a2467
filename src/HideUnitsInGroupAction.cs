/*
 * Hides part of a blackboard list of world map units, chosen by index stride, then ends the action
 * without waiting for the hides to finish.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Category("AoK")]
    public class HideUnitsInGroupAction : ActionTask
    {
        public BBParameter<List<WorldMapUnitComponent>> UnitList;
        public float HideDuration;
        [Tooltip("If you enter 2, it will hide every second unit in the list, etc.")]
        public int HideFactor;

        protected override void OnExecute()
        {
            var units = UnitList.value;
            for (int i = 0; i < units.Count; i++)
            {
                // A zero factor hides nothing and avoids a modulo by zero; a factor of 2 on five
                // units hides indexes 0, 2 and 4.
                if (HideFactor != 0 && i % HideFactor == 0)
                {
                    units[i].HideUnit(HideDuration);
                }
            }
            
            EndAction(true);
        }
    }
}
