/*
 * Scene controller for the nursery building. It registers itself with SceneInfoService while
 * enabled. A tap opens the nursery dialog with default properties, so no category is preselected
 * and the dialog starts on its first tab.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using Core.Localization;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
	public class NurseryBuildingController : OutskirtBuildingController
	{
		protected override void OnEnable()
		{
			base.OnEnable();
			SceneInfoService.Register<NurseryBuildingController>(this);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			SceneInfoService.Remove<NurseryBuildingController>();
		}

		protected override void TapBehaviour()
		{
			UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.NurseryDialogIdentifier,
				new NurseryDialogProperties(), DialogPriority.Foreground));
		}

		protected override void CheckIndicator()
		{
			// nursery does not require indicators
		}
	}
}
