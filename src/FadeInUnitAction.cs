/*
 * Shows world map units as a NodeCanvas action through their ShowUnit and ShowUnitAsync calls, for
 * a blackboard list and an optional single unit that share FadeDuration. With WaitForCompletion
 * set, the action ends after awaiting the last list unit, or the single unit when the list is
 * empty; otherwise all calls are fire-and-forget.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Category("AoK")]
    public class FadeInUnitAction : ActionTask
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
                        singleUnit.ShowUnit(FadeDuration);
                    }

                    await unit.ShowUnitAsync(FadeDuration);
                  
                }
                else
                {
                    unit.ShowUnit(FadeDuration);
                }


            }

            // True when the loop has not already started the single unit, that is when waiting is
            // off or the list is empty.
            if (singleUnit!= null && !(WaitForCompletion && count > 0))
            {
                if (WaitForCompletion)
                {
                    await singleUnit.ShowUnitAsync(FadeDuration);
                }
                else
                {
                    singleUnit.ShowUnit(FadeDuration);
                }
            }

            EndAction(true);
        }
    }
}
