/*
 * Carries the advisor data plus the anchor preset, anchored position and scale that AdvisorPanel
 * applies in that order.
 */
using PELSALIA.AoK.Generated;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class AdvisorPanelProperties : IUIProperties
    {
        public AdvisorTechingVO Advisor;

        public Vector3 AnchoredPosition;

        public Vector3 Size;

        public AnchorPresets Anchor;
    }
}
