/*
 * Fills the inherited attributes display with one or more requirement attributes, then shows
 * either the met or the not-met mark according to the passed flag.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Attributes of one requirement with a mark that shows whether it is met.
    /// </summary>
    public class RequirementsWidget : AttributesWrapperWidget
    {
        [SerializeField] GameObject metMark;
        [SerializeField] GameObject notMetMark;

        public void Setup(AttributeDisplayVO attribute, bool requirementsMet)
        {
            // A single attribute becomes a one-element array, so both overloads share one path.
            Setup(new[] { attribute }, requirementsMet);
        }

        public void Setup(AttributeDisplayVO[] attributes, bool requirementsMet)
        {
            Setup(attributes);
            // The null checks let a prefab leave out either mark.
            if (metMark != null)
            {
                metMark.SetActive(requirementsMet);
            }

            if (notMetMark != null)
            {
                notMetMark.SetActive(!requirementsMet);
            }
        }
    }
}
