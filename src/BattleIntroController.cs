/*
 * Hides the battle intro canvas while the connection-lost dialog is open and shows it again when
 * that dialog closes, by listening to UIService open and close events for the component's
 * lifetime.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
  public class BattleIntroController : MonoBehaviour
  {
    [SerializeField] private GameObject IntroCanvas;
    private void Awake()
    {
      UIService.DialogOpened += OnDisconnectDuringIntro;
      UIService.DialogClosed += OnReconnectDuringIntro;
    }

    /// <summary>
    /// Unsubscribes from the static UIService events so they stop calling back into a destroyed
    /// controller.
    /// </summary>
    private void OnDestroy()
    {
      UIService.DialogOpened -= OnDisconnectDuringIntro;
      UIService.DialogClosed -= OnReconnectDuringIntro;
    }
    
    //Deaktiviere die Kampfintro wenn der Spieler während der Intro die Verbindung verliert
    private void OnDisconnectDuringIntro(ScreenIdentifier screenIdentifier)
    {
      if (screenIdentifier == Generated.ScreenIdentifierType.ConnectionLostDialogIdentifier)
      {
        IntroCanvas.SetActive(false);
      }
    }

    private void OnReconnectDuringIntro(ScreenIdentifier screenIdentifier)
    { 
      if (screenIdentifier == Generated.ScreenIdentifierType.ConnectionLostDialogIdentifier)
      {
        IntroCanvas.SetActive(true);
      }
    }
  }
}
