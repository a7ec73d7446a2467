/*
 * Gathers the static event subscriptions shared by payment dialog contents and maps them onto two
 * callbacks supplied by the owner. Payment failure or cancellation and every app focus,
 * lost-focus, pause or resume event call the buy-button callback; purchase-point event updates or
 * endings call the badge callback. AddListeners and RemoveListeners must be paired, because while
 * subscribed the static events keep this instance, and through its delegates the owner, reachable.
 */
using System;

namespace PELSALIA.AoK
{
    public class PaymentDialogListenerHelper
    {
        /// <summary>
        /// Supplied by the owner in the constructor and fixed for the helper's lifetime.
        /// </summary>
        private readonly Action enableBuyButtonAction;
        private readonly Action showPurchasePointBadgeAction;

        public PaymentDialogListenerHelper(Action enableBuyButtonAction, Action showPurchasePointBadgeAction)
        {
            this.enableBuyButtonAction = enableBuyButtonAction;
            this.showPurchasePointBadgeAction = showPurchasePointBadgeAction;
        }

        public void AddListeners()
        {
            FarmPaymentService.PaymentFailed += OnPaymentFailed;
            FarmPaymentService.PaymentCanceled += OnPaymentCanceled;

            UnityEventHook.Focused += UnityEventHookOnFocused;
            UnityEventHook.Resumed += UnityEventHookOnResumed;
            UnityEventHook.LostFocus += UnityEventHookOnLostFocus;
            UnityEventHook.Paused += UnityEventHookOnPaused;

            PurchasePointEventService.PurchasePointEventUpdated += OnPurchasePointEventUpdated;
            PurchasePointEventService.AllPurchasePointEventsUpdated += OnAllPurchasePointEventsUpdated;
            PurchasePointEventService.PurchasePointEventEnd += OnPurchasePointEventEnded;
        }

        public void RemoveListeners()
        {
            // Removes the same method groups added above; calling AddListeners twice without this
            // in between subscribes each handler twice.
            FarmPaymentService.PaymentFailed -= OnPaymentFailed;
            FarmPaymentService.PaymentCanceled -= OnPaymentCanceled;
            
            UnityEventHook.Focused -= UnityEventHookOnFocused;
            UnityEventHook.Resumed -= UnityEventHookOnResumed;
            UnityEventHook.LostFocus -= UnityEventHookOnLostFocus;
            UnityEventHook.Paused -= UnityEventHookOnPaused;
            
            PurchasePointEventService.PurchasePointEventUpdated -= OnPurchasePointEventUpdated;
            PurchasePointEventService.AllPurchasePointEventsUpdated -= OnAllPurchasePointEventsUpdated;
            PurchasePointEventService.PurchasePointEventEnd -= OnPurchasePointEventEnded;
        }

        private void OnPurchasePointEventEnded(PurchasePointEventData obj)
        {
            CallShowPurchasePointsBadgeAction();
        }
        
        private void OnAllPurchasePointEventsUpdated()
        {
            CallShowPurchasePointsBadgeAction();
        }
        
        private void OnPurchasePointEventUpdated(PurchasePointEventData obj)
        {
            CallShowPurchasePointsBadgeAction();
        }

        /// <summary>
        /// Event arguments are ignored; each app-state and payment handler below only re-enables
        /// the buy button.
        /// </summary>
        private void UnityEventHookOnPaused(float obj)
        {
            CallEnableBuyButton();
        }

        private void UnityEventHookOnLostFocus()
        {
            CallEnableBuyButton();
        }

        private void UnityEventHookOnResumed(float obj)
        {
            CallEnableBuyButton();
        }

        private void UnityEventHookOnFocused()
        {
            CallEnableBuyButton();
        }

        private void OnPaymentCanceled()
        {
            CallEnableBuyButton();
        }

        private void OnPaymentFailed()
        {
            CallEnableBuyButton();
        }

        private void CallEnableBuyButton()
        {
            this.enableBuyButtonAction.Dispatch();
        }
        
        private void CallShowPurchasePointsBadgeAction()
        {
            this.showPurchasePointBadgeAction.Dispatch();
        }
    }
}
