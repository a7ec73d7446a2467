/*
 * Serializable designer data for one advisor appearance: which character, how it is anchored and
 * positioned, which speech-bubble pointer shows, how long input is blocked, and its scale. All
 * values are exposed read-only through the getters below.
 */
namespace PELSALIA.AoK
{
    using System;
    using UnityEngine;

    [Serializable]
    public class AdvisorDialogSetup
    {
        [SerializeField]
        [BigCharacterName]
        [Tooltip("The character sprite (The Advisor graphic)")]
        private string characterName;

        [SerializeField]
        [Tooltip("The anchor of the arrow where it is anchored in the canvas")]
        private AnchorPresets anchor;

        [SerializeField]
        [Tooltip("The anchor position of the advisor in the screen space")]
        private Vector2 anchoredPosition;

        /// <summary>
        /// The pointer direction also picks the side the character slides in from.
        /// </summary>
        [SerializeField]
        [Tooltip("The small speech bubble arrow none will show no pointer")]
        private QuestIntroPointerDirectionType pointerDirection;

        [SerializeField]
        [Tooltip("The delay in seconds until the user can interact")]
        private float inputDelay;

        /// <summary>
        /// Defaults to Vector3.one so new entries appear at natural scale until changed.
        /// </summary>
        [SerializeField]
        [Tooltip("The size of the advisor")]
        private Vector3 size = Vector3.one;
        
        // Getter:
        public string CharacterName => characterName;
        public AnchorPresets Anchor => anchor;
        public Vector2 AnchoredPosition => anchoredPosition;
        public Vector3 Size => size;
        public QuestIntroPointerDirectionType PointerDirection => pointerDirection;
        public float InputDelay => inputDelay;
    }
}
