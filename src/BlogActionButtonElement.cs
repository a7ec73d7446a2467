/*
 * Action entry for an unread blog, needing no farm switch, that opens the settings dialog on the
 * blog page and marks the blog read. Because RemoveOnClick is false, the service parks it after a
 * click instead of dropping it.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK {
    public class BlogActionButtonElement : AActionButtonElement {
        public override ActionButtonType ActionType {
            get { return ActionButtonType.Blog; }
        }

        public override FarmsType FarmsType {
            get { return FarmsType.None; }
        }

        public override bool RemoveOnClick {
            get { return false; }
        }

        public override void OnClick() {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.SettingsDialogIdentifier,
                new SettingsDialog.Properties() {OpenBlog = true}, DialogPriority.Foreground));
            IngameBlogService.OnBlogWasRead();
        }
    }
}
