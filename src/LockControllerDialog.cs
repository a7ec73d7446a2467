/*
 * Retry handler that sends the app back to init and hides this dialog.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public class LockControllerDialog : MonoBehaviour
{
    public void OnRetryClicked()
    {
        AppStateService.GoToInit();
        gameObject.SetActive(false);
    }
}
}
