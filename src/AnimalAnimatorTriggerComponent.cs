/*
 * Fires a Spine animation on groups of skeletons at random real-time intervals, one group per
 * firing, in round-robin order. A timer exists only while the animations setting is on and no
 * full-screen dialog is visible. RefreshTriggerTimer creates or cancels the timer whenever either
 * condition changes. Each firing calls OnSetTrigger, which triggers the current group, advances
 * the index and gives the timer a new random end time. The settings listener lives from Awake to
 * OnDestroy, while the full-screen listener and the timer live only while the component is
 * enabled.
 */
using System;
using Spine.Unity;
using UnityEngine;

namespace PELSALIA.AoK
{
  public class AnimalAnimatorTriggerComponent : MonoBehaviour
  {
    [Tooltip("Synchronizes each group of animators, one group at a time")]
    [SerializeField] private AnimationSyncronize[] animatorSyncronizes;
    
    [SerializeField] private float minRandomTime;

    [SerializeField] private float maxRandomTime;

    [SpineAnimation] [SerializeField] private string animationTrigger;
    
    private DefaultTimer timer;
    private int synchronizationTriggerIndex;

    private static bool ShouldRunTimer =>
      SettingsService.GetSetting(GameSettings.SettingsAnimations) && !UIService.FullScreenDialogVisible;
    
    public void Awake()
    {
      SettingsService.SettingChanged += OnSettingsChanged;
    }

    public void OnEnable()
    {
      UIService.FullScreenVisibleChanged += OnFullScreenVisibleChanged;
      RefreshTriggerTimer();

      UpdateTimer();
    }

    public void OnDisable()
    {
      UIService.FullScreenVisibleChanged -= OnFullScreenVisibleChanged;
      
      CancelTriggerTimer();
    }

    private void OnDestroy()
    {
      CancelTriggerTimer();
      SettingsService.SettingChanged -= OnSettingsChanged;
    }

    private void RefreshTriggerTimer()
    {
      var shouldRunTimer = ShouldRunTimer;

      // The null check stops a second timer from being created when both events arrive. The zero
      // duration is replaced at once by UpdateTimer's random end time between minRandomTime and
      // maxRandomTime.
      if (shouldRunTimer && timer == null)
      {
        timer = new DefaultTimer("Animal Animator", 0.0f, OnSetTrigger);

        UpdateTimer();
      }
      else if (!shouldRunTimer && timer != null)
      {
        CancelTriggerTimer();
      }
    }

    private void CancelTriggerTimer()
    {
      TimeService.CancelTimer(timer);
      timer = null;
    }
    
    private void OnSettingsChanged(GameSettings setting, bool value)
    {
      if (setting == GameSettings.SettingsAnimations)
      {
        RefreshTriggerTimer();
      }
    }
    
    private void OnFullScreenVisibleChanged(bool isFullScreenVisible) => RefreshTriggerTimer();

    private void OnSetTrigger()
    {
      var animatorSyncronizeCount = animatorSyncronizes.Length;

      if (animatorSyncronizeCount > 0)
      {
        animatorSyncronizes[synchronizationTriggerIndex].SetTrigger(animationTrigger);

        // The index wraps around, so with 3 groups it runs 0, 1, 2, 0, and so on.
        synchronizationTriggerIndex = (synchronizationTriggerIndex + 1) % animatorSyncronizeCount;
      }
      
      UpdateTimer();
    }

    private void UpdateTimer()
    {
      if (timer == null)
      {
        return;
      }

      timer.UpdateEndTimeStamp(TimeUtil.RealTimeSinceStartup + UnityEngine.Random.Range(minRandomTime, maxRandomTime));
    }
  }
}
