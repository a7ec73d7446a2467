/*
 * A serializable group of Spine skeletons that are restarted together so they play the same
 * animation in step.
 */
using System;
using Spine.Unity;
using UnityEngine;

namespace PELSALIA.AoK
{
  [Serializable]
  public class AnimationSyncronize
  {
    [SerializeField] private SkeletonAnimation[] skeletonAnimations;
    
    /// <summary>
    /// Set the proper animation for all skeleton animations.
    /// </summary>
    public void SetTrigger(string animationName)
    {
      // A null array does nothing. Clearing the tracks first makes each skeleton start the named
      // animation from its beginning on track 0, played once without looping.
      if (skeletonAnimations == null) return;
      for (var i = 0; i < skeletonAnimations.Length; i++)
      {
        var skeleton = skeletonAnimations[i];
        skeleton.AnimationState.ClearTracks();
        skeleton.AnimationState.SetAnimation(0, animationName, false);                
      }
    }
  }
}
