using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary> Component on a loaded AOK-Scene </summary>
    public class BackButtonController : MonoBehaviour
    {
        /// <summary>
        /// Polls every frame, since the key press is only visible through Input in the frame it
        /// happens.
        /// </summary>
        public void Update()
        {
            if (BackButtonService.IsBackButtonPressed() == false)
            {
                return;
            }
            BackButtonService.UpdateButton();
        }
    }
}
