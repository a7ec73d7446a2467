/*
 * Settings for opening the upgrade dialog: a null InfoButtonPressed hides the info button, and
 * ShiftLevelDisplay only offsets the stage numbers shown.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public class UpgradeOutskirtBuildingDialogProperties : IUIProperties
	{
		public OutskirtsType OutskirtType;

		public ScreenIdentifier CloseOnUpgradeScreenIdentifier;

		public Action InfoButtonPressed;

		public int ShiftLevelDisplay;
	}
}
