using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Pool of tooltip components that keeps track of the active ones
    /// </summary>
    public class TooltipPool : AGenericPool<TooltipComponent>
    {
        #region Properties

        /// <summary>
        /// Created in Awake, after base.Awake has run. It holds every element handed out and not
        /// yet returned.
        /// </summary>
        public List<TooltipComponent> ActiveElements { get; private set; }

        #endregion

        #region Methods

        #region Protected Methods

        /// <summary>
        /// Awake.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            ActiveElements = new List<TooltipComponent>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Override method based on the basic GetElementFromPool, that includes the active element element for an active elements list
        /// </summary>
        /// <returns>The element from pool.</returns>
        public override TooltipComponent GetElementFromPool()
        {
            var element = base.GetElementFromPool();
            // Recorded here so overlap and uniqueness checks can see every tooltip currently
            // shown.
            ActiveElements.Add(element);

            return element;
        }

        /// <summary>
        /// Override method based on the basic ReturnToPool, that removes the active element from an active elements list
        /// </summary>
        /// <param name="element">TooltipComponent Element.</param>
        public override void ReturnToPool(TooltipComponent element)
        {
            base.ReturnToPool(element);
            // An element missing from the list leaves the list unchanged.
            ActiveElements.Remove(element);
        }

        #endregion

        #endregion
    }
}
