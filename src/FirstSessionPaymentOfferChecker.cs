/*
 * Waits for the player to reach an XP threshold, then opens a forced payment offer dialog once the
 * farm is in its default state and no other dialog is showing. Spawn creates one persistent
 * GameObject, and Update polls every five seconds. Depending on the farm state, it either
 * subscribes to FarmStateService state changes or checks dialogs directly. CheckDialogs shows the
 * offer at once or waits for UIService.AllDialogClosed. ShowDialog destroys the object, and
 * OnDestroy removes both subscriptions.
 */
using UnityEngine;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
  public class FirstSessionPaymentOfferChecker : MonoBehaviour
  {
    /// <summary>
    /// Set by Spawn and never cleared in this class, so later Spawn calls return without creating
    /// another checker.
    /// </summary>
    private static bool AlreadySpawned;
    private float passedTime;

    private const float kIntervall = 5f;

    public int xpThreshold;

    private bool alreadyWaitingForSceneSwitch;

    public static void Spawn()
    {
      if (AlreadySpawned)
      {
        return;
      }
      AlreadySpawned = true;

      var go = new GameObject("FirstSessionPaymentOfferChecker");
      var paymentChecker = go.AddComponent<FirstSessionPaymentOfferChecker>();
      paymentChecker.xpThreshold = BalancingDataService.Constants.firstSessionOfferXpThreshold;
      DontDestroyOnLoad(go);
    }

    private void Update()
    {
      passedTime += Time.deltaTime;

      if (passedTime > kIntervall)
      {
        // Subtracting instead of resetting keeps the overshoot: 5.3 accumulated seconds becomes
        // 0.3 for the next interval.
        passedTime -= kIntervall;
        if (!AlreadySpawned)
        {
          Destroy(gameObject);
          return;
        }

        if (PlayerService.MyPlayer.Xp >= xpThreshold)
        {
          if (!(FarmStateService.GetCurrentState() is DefaultFarmState))
          {
            // Prevents adding the state listener again on every five-second tick while waiting for
            // the default state.
            if (!alreadyWaitingForSceneSwitch)
            {
              FarmStateService.AddStateEnteredListener(OnStateEntered);
              alreadyWaitingForSceneSwitch = true;
            }
          }
          else
          {
            CheckDialogs();
          }
        }
      }
    }

    private void OnDestroy()
    {
      UIService.AllDialogClosed -= OnAllDialogClosed;
      FarmStateService.RemoveStateEnteredListener(OnStateEntered);
    }

    private void OnAllDialogClosed()
    {
      UIService.AllDialogClosed -= OnAllDialogClosed;
      ShowDialog();
    }

    private void OnStateEntered(FarmStateService.AFarmState previousState, FarmStateService.AFarmState nextState)
    {
      if (nextState is DefaultFarmState)
      {
        FarmStateService.RemoveStateEnteredListener(OnStateEntered);
        CheckDialogs();
      }
    }

    private void CheckDialogs()
    {
      if (UIService.IsAnyDialogVisbile())
      {
        // Removing before adding keeps a single subscription when CheckDialogs runs more than
        // once.
        UIService.AllDialogClosed -= OnAllDialogClosed;
        UIService.AllDialogClosed += OnAllDialogClosed;
      }
      else
      {
        ShowDialog();
      }
    }

    private void ShowDialog()
    {
      if (FarmPaymentService.GamePackageCount > 0)
      {
        FarmPaymentService.OpenPaymentDialog(ShopClickSource.ForcedOffer, true, DialogPriority.Enqueue, ResourcesType.None, -1);
      }

      // The object is destroyed even when there are no packages, so the offer is attempted only
      // once.
      Destroy(gameObject);
    }
  }
}
