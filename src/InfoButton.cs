/*
 * A Button that also raises Enter when pressed and Exit when released, after the base button has
 * handled the event.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class InfoButton : Button
    {
        public event Action Enter;
        public event Action Exit;

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);

            // A non-interactable button still gets base handling but raises neither event.
            if (interactable)
            {
                Exit.Dispatch();
            }
        }
            
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);

            if (interactable)
            {
                Enter.Dispatch();
            }
        }
        
    }
}
