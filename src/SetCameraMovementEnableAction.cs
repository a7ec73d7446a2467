/*
 * Locks or unlocks camera movement through the main camera, ending the action either way.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Category("AoK")]
    public class SetCameraMovementEnableAction : ActionTask
    {
        public BBParameter<bool> AllowCameraMovement;

        protected override void OnExecute()
        {
            if (CameraService.MainCamera != null)
            {
                // The flag is inverted: allowing movement sets IsRunningTutorial to false. Without
                // a main camera nothing changes.
                CameraService.MainCamera.IsRunningTutorial = !AllowCameraMovement.value;
            }
            EndAction(true);
        }
    }
}
