/*
 * Base class for action button elements. Subclasses supply the action type, farms type, removal
 * flag and click handling; by default, two elements match when their action types are equal, and
 * the icon comes from the shared definition.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public abstract class AActionButtonElement : IActionButtonElement
    {
        public abstract ActionButtonType ActionType { get; }

        public abstract FarmsType FarmsType { get; }
        public abstract bool RemoveOnClick { get; }
        public abstract void OnClick();

        public virtual bool IsBasedOnSameData(IActionButtonElement other)
        {
            return ActionType == other.ActionType;
        }

        public virtual string GetActionIcon()
        {
            return Configurations.ActionButtonDefinition.GetIconName(ActionType);
        }
    }
}
