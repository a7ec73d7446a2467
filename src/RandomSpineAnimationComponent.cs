/*
 * Plays one Spine animation at a time. Each run picks a random property set, a random spawn point
 * from it and a random animation name, then chains the next run from the track's Complete event.
 * The animations setting gates everything: Start reads it and subscribes to changes, the skeleton
 * object is hidden while it is off, and a change restarts the loop.
 */
using System;
using Spine.Unity;
using UnityEngine;
using PELSALIA.AoK.Generated;

namespace PELSALIA.AoK
{
  public class RandomSpineAnimationComponent : MonoBehaviour
  {
    [Serializable]
    private struct AnimProperties
    {
      [Tooltip("Can flip the animation based on the spawn points bellow?")]
      public bool flipX;
      [Tooltip("The array of spawn points to be randomized.")]
      public Transform[] spawnPoints;
    }
    
#pragma warning disable
    [SerializeField]
    [Tooltip("The Spine Animation to be animated.")]
    private SkeletonAnimation skeletonAnimation;

    [SpineAnimation(dataField = nameof(skeletonAnimation))]
    [SerializeField]
    [Tooltip("The array of animation names to be randomized.")]
    private string[] animationNames;

    [SerializeField]
    private AnimProperties[] animPropertiesArray;
#pragma warning restore
    
    /// <summary>
    /// Mirrors the animations setting; read at Init and updated on each relevant setting change.
    /// </summary>
    private bool canUseAnimation;
    
    private void Start()
    {
      Init();
      
      SettingsService.SettingChanged += OnSettingsChanged;
    }
    
    private void OnDestroy()
    {
      SettingsService.SettingChanged -= OnSettingsChanged;  
    }
    
    private void Init()
    {
      canUseAnimation = SettingsService.GetSetting(GameSettings.SettingsAnimations);

      DoAnimationLoop();
    }
    
    private void OnSettingsChanged(GameSettings gameSettings, bool isAnimationEnabled)
    {
      if (!gameSettings.Equals(GameSettings.SettingsAnimations))
      {
        return;
      }

      canUseAnimation = isAnimationEnabled;
      DoAnimationLoop();
    }

    private void DoAnimationLoop()
    {
      skeletonAnimation.gameObject.Enable(canUseAnimation);
      if (!canUseAnimation || skeletonAnimation == null || animPropertiesArray.Length <= 0)
      {
        return;
      }

      // Integer Random.Range excludes the maximum, so with 3 property sets the index is 0, 1 or 2.
      var animPropertiesData = animPropertiesArray[UnityEngine.Random.Range(0, animPropertiesArray.Length)];
      var spawnPoints = animPropertiesData.spawnPoints;
      
      if (spawnPoints.Length <= 0)
      {
        return;
      }

      skeletonAnimation.transform.position = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)].position;
      // Tracks are cleared before the name check, so with no animation names the skeleton stays
      // moved but plays nothing.
      skeletonAnimation.AnimationState.ClearTracks();

      var animationNamesLength = animationNames.Length;
      if (animationNamesLength <= 0)
      {
        return;
      }

      var animationName = animationNames[UnityEngine.Random.Range(0, animationNamesLength)];
      // A scale of -1 mirrors the skeleton horizontally; resetting to 1 otherwise keeps an earlier
      // flip from carrying over.
      skeletonAnimation.Skeleton.ScaleX = animPropertiesData.flipX ? -1 : 1;
      // Non-looping on track 0; Complete calls this method again to form the loop, and a disabled
      // setting ends it at the first check.
      var trackEntry = skeletonAnimation.AnimationState.SetAnimation(0, animationName, false);
      trackEntry.Complete += entry => DoAnimationLoop();
    }
  }
}
