/*
 * Hides world map units as a NodeCanvas action through their HideUnit and HideUnitAsync calls, for
 * a blackboard list and an optional single unit that share FadeDuration. With WaitForCompletion
 * set, it ends after awaiting the last list unit, or the single unit if the list is empty;
 * otherwise every call is fire-and-forget.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Category("AoK")]
    public class FadeOutUnitAction : ActionTask
    {
        public bool WaitForCompletion;
        public float FadeDuration;
        public BBParameter<List<WorldMapUnitComponent>> UnitsToFade;
        public BBParameter<WorldMapUnitComponent> SingleUnitToFade;

        protected override async void OnExecute()
        {
            var units = UnitsToFade.value;
            var singleUnit = SingleUnitToFade.value;
            var count = units.Count;
            WorldMapUnitComponent unit;
            bool isLast;
            for (var i = 0; i < count; i++)
            {
                unit = units[i];
                isLast = i == count - 1;
                if (WaitForCompletion && isLast)
                {

                    if (singleUnit!= null)
                    {
                        singleUnit.HideUnit(FadeDuration);
                        // Nulling the local stops the block after the loop from hiding the single
                        // unit a second time.
                        singleUnit = null;
                    }
                    await unit.HideUnitAsync(FadeDuration);
                    
                }
                else
                {
                    unit.HideUnit(FadeDuration);
                }


            }

            if (singleUnit!= null)
            {
                if (WaitForCompletion)
                {
                    await singleUnit.HideUnitAsync(FadeDuration);
                }
                else
                {
                    singleUnit.HideUnit(FadeDuration);
                }
            }

            EndAction(true);
        }
    }
}
