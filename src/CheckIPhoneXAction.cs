/*
 * Tutorial step that, on entry, stores in the IPhoneXCheck Animator bool whether the device has a
 * notch.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public class CheckIPhoneXAction : ATutorialAction
	{
		protected override void Enter()
		{
			Tutorial.SetBool(TutorialConstant.IPhoneXCheck, DeviceInfoService.DeviceHasNotch);
		}

		protected override void Exit()
		{
		}
	}
}
