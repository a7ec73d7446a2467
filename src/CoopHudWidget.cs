using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// HUD coop button with a help badge (points to collect or to send) and a chat badge.
    /// </summary>
    [Serializable]
    public class CoopHudWidget : LockableInteractableWidget
    {
        [SerializeField] GameObject helpIndicator;
        [SerializeField] GameObject chatIndicator;

        bool collectingIndicator;
        bool sendingIndicator;
        bool chatIndicatorShown;

        public bool ShowChatIndicator
        {
            get => chatIndicatorShown;
            set
            {
                chatIndicatorShown = value;
                UpdateIndicators();
            }
        }

        /// <summary>
        /// True while the help badge shows; the chat badge doesn't count.
        /// </summary>
        public bool IsIndicatorShown() => collectingIndicator || sendingIndicator;

        public void ShowIndicatorForCollecting()
        {
            collectingIndicator = true;
            UpdateIndicators();
        }

        public void HideIndicatorForCollecting()
        {
            collectingIndicator = false;
            UpdateIndicators();
        }

        public void ShowIndicatorForSending()
        {
            sendingIndicator = true;
            UpdateIndicators();
        }

        public void HideIndicatorForSending()
        {
            sendingIndicator = false;
            UpdateIndicators();
        }

        void UpdateIndicators()
        {
            if (helpIndicator != null)
            {
                helpIndicator.SetActive(IsIndicatorShown());
            }

            if (chatIndicator != null)
            {
                chatIndicator.SetActive(chatIndicatorShown);
            }
        }
    }
}
