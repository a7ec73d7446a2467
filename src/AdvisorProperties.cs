/*
 * Per-show settings handed to AdvisorDialog. The dialog applies them on each update and keeps them
 * for later click handling.
 */
namespace PELSALIA.AoK
{
    using System;
    using UnityEngine;

    public class AdvisorProperties : IUIProperties
    {
        public Action ConfirmAction; // If null, Click will just close the dialog.
        /// <summary>
        /// None hides the show-me button.
        /// </summary>
        public AdvisorShowMeType ShowMeType;
        public Vector3 AnchoredPosition;
        public Vector3 Size;
        public AnchorPresets Anchor;
        public AdvisorTechingVO Advisor;
        public QuestIntroPointerDirectionType PointerDirection;
        public float InputDelay;
        public bool IsContinueTextVisible;
    }
}
