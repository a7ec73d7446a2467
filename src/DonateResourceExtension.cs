/*
 * Opens the donate dialog for a donate-resource task, passing the resource (cast to
 * ResourcesType), icon name, and target and current amounts; null is ignored.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public static class DonateResourceExtension
    {
        public static void ShowMe(this DonateResourceTask task)
        {
            if (task == null)
            {
                return;
            }

            UIService.OpenDialog(new OpenDialogVO(Generated.ScreenIdentifierType.DonateDialogIdentifier, new DonateDialogProperties((ResourcesType)task.ResourceId, task.ResourceSpriteName, task.TargetAmount, task.CurrentAmount)));
        }
    }
}
