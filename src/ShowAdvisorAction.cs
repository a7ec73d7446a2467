/*
 * Opens the advisor panel on a chosen layer with localized header and body texts, a character
 * picture and its placement. AdvisorPanel then sets the anchor, then the position, and uses Size
 * as the scale. This step sets no trigger and Exit closes nothing, so the advisor stays up until
 * something else closes it.
 */
using Core.Localization;
using PELSALIA.AoK.Generated;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class ShowAdvisorAction : ATutorialAction
    {
        [SerializeField, Tooltip("The layer where the panel should be sorted")]
        private PanelLayerType layerType;

        [SerializeField, LocalizedString, Tooltip("The text ID for the speech bubble header of the advisor")]
        private string headerTextID = null;

        [SerializeField, LocalizedString, Tooltip("The text ID for the speech bubble body of the advisor")]
        private string bodyTextID = null;

        [SerializeField, SmallCharacterName, Tooltip("The character sprite (The advisor graphic)")]
        private string characterName = null;

        [SerializeField, Tooltip("The anchor position of the advisor in the screen space")]
        private Vector2 anchoredPosition = Vector2.zero;

        [SerializeField, Tooltip("The anchor of the arrow where it is anchored in the canvas")]
        private AnchorPresets anchor;

        /// <summary>
        /// Size becomes the panel's scale; left at its default of zero, the panel is scaled down to
        /// nothing.
        /// </summary>
        [SerializeField, Tooltip("The size of the advisor")]
        private Vector3 size;

        [SerializeField, Tooltip("Has the advisor a header text?")]
        private bool headerTextVisible = true;

        protected override void Enter()
        {
            var panelIdentifier = new ScreenIdentifier(PanelType.AdvisorPanel, "Default");

            // A hidden header is sent as an empty string without a lookup, so headerTextID may
            // stay null in that case; an empty character name also hides the panel's speech arrow.
            UIService.OpenPanel(new OpenPanelVO(panelIdentifier, layerType, new AdvisorPanelProperties
            {
                AnchoredPosition = anchoredPosition,
                Anchor = anchor,
                Size = size,
                Advisor = new AdvisorTechingVO
                {
                    AdvisorPicName = characterName,
                    ContentText = Localize.Text(bodyTextID),
                    HeaderText = headerTextVisible ? Localize.Text(headerTextID) : string.Empty
                }
            }));
        }

        protected override void Exit()
        {
        }
    }
}
