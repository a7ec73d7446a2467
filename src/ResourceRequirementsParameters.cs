/*
 * Immutable bundle of inputs for ResourceCheckerService.CheckResourceRequirements: costs, the
 * inventory to check against, dialog flags, callbacks, a dialog id and a multiplier. The public
 * constructors set both dialog flags, no callbacks, a null id (which the checker turns into
 * "Default") and multiplier 1. Each With method returns a copy with one field replaced, so calls
 * can be chained while the original stays unchanged.
 */
using PELSALIA.AoK.Generated.Balancing;
using System.Collections.Generic;

namespace PELSALIA.AoK {
    /// <summary>
    /// A default-constructed value leaves Costs and InventoryProvider null, no dialog flags set and
    /// Multiplier 0, so build values through a public constructor.
    /// </summary>
    public struct ResourceRequirementsParameters {
        internal readonly IList<costType> Costs;
        internal readonly IInventoryProvider InventoryProvider;
        internal readonly ResourceCheckDialogDisplay DialogDisplay;
        internal readonly System.Action SuccessCallback;
        internal readonly System.Action CancelCallback;
        internal readonly string UniqueId;
        /// <summary>
        /// Scales every cost amount in the check; 1 leaves costs unchanged.
        /// </summary>
        internal readonly int Multiplier;

        public ResourceRequirementsParameters(IList<costType> costs, IInventoryProvider inventoryProvider) {
            this.Costs = costs;
            this.InventoryProvider = inventoryProvider;
            this.DialogDisplay = ResourceCheckDialogDisplay.ShowConfirmGoldDialog | ResourceCheckDialogDisplay.ShowMissingResourcesDialog;
            this.SuccessCallback = null;
            this.CancelCallback = null;
            this.UniqueId = null;
            this.Multiplier = 1;
        }

        /// <summary>
        /// Wraps one cost in a one-element array. A null cost is then skipped by the checker, which
        /// reports nothing missing.
        /// </summary>
        public ResourceRequirementsParameters(costType cost, IInventoryProvider inventoryProvider) {
            this.Costs = new costType[]{ cost };
            this.InventoryProvider = inventoryProvider;
            this.DialogDisplay = ResourceCheckDialogDisplay.ShowConfirmGoldDialog | ResourceCheckDialogDisplay.ShowMissingResourcesDialog;
            this.SuccessCallback = null;
            this.CancelCallback = null;
            this.UniqueId = null;
            this.Multiplier = 1;
        }

        /// <summary>
        /// Builds a single cost and sets both Specified flags, because the checker skips entries
        /// that lack either one.
        /// </summary>
        public ResourceRequirementsParameters(int resourceId, int amount, IInventoryProvider inventoryProvider) {
            this.Costs = new costType[]{ new costType{
                amountSpecified = true,
                amount = amount,
                resourceIdSpecified = true,
                resourceId = resourceId
            } };
            this.InventoryProvider = inventoryProvider;
            this.DialogDisplay = ResourceCheckDialogDisplay.ShowConfirmGoldDialog | ResourceCheckDialogDisplay.ShowMissingResourcesDialog;
            this.SuccessCallback = null;
            this.CancelCallback = null;
            this.UniqueId = null;
            this.Multiplier = 1;
        }

        /// <summary>
        /// Private full constructor that every With method uses to copy all fields.
        /// </summary>
        ResourceRequirementsParameters(IList<costType> costs, IInventoryProvider inventoryProvider, ResourceCheckDialogDisplay dialogDisplay, System.Action successCallback, System.Action cancelCallback, string uniqueId, int multiplier) {
            this.Costs = costs;
            this.InventoryProvider = inventoryProvider;
            this.DialogDisplay = dialogDisplay;
            this.SuccessCallback = successCallback;
            this.CancelCallback = cancelCallback;
            this.UniqueId = uniqueId;
            this.Multiplier = multiplier;
        }

        /// <summary>
        /// Replaces both dialog flags at once. A value without ShowMissingResourcesDialog makes a
        /// shortfall return without any dialog.
        /// </summary>
        public ResourceRequirementsParameters WithDisplayDialog(ResourceCheckDialogDisplay dialogDisplay) {
            return new ResourceRequirementsParameters(this.Costs, this.InventoryProvider, dialogDisplay, this.SuccessCallback, this.CancelCallback, this.UniqueId, this.Multiplier);
        }

        public ResourceRequirementsParameters WithSuccessCallback(System.Action successCallback) {
            return new ResourceRequirementsParameters(this.Costs, this.InventoryProvider, this.DialogDisplay, successCallback, this.CancelCallback, this.UniqueId, this.Multiplier);
        }

        public ResourceRequirementsParameters WithCancelCallback(System.Action cancelCallback) {
            return new ResourceRequirementsParameters(this.Costs, this.InventoryProvider, this.DialogDisplay, this.SuccessCallback, cancelCallback, this.UniqueId, this.Multiplier);
        }

        public ResourceRequirementsParameters WithUniqueId(string uniqueId) {
            return new ResourceRequirementsParameters(this.Costs, this.InventoryProvider, this.DialogDisplay, this.SuccessCallback, this.CancelCallback, uniqueId, this.Multiplier);
        }

        /// <summary>
        /// Example: amount 4 with WithMultiplier(3) requires 12 of that resource.
        /// </summary>
        public ResourceRequirementsParameters WithMultiplier(int multiplier) {
            return new ResourceRequirementsParameters(this.Costs, this.InventoryProvider, this.DialogDisplay, this.SuccessCallback, this.CancelCallback, this.UniqueId, multiplier);
        }
    }
}
