/*
 * Keeps Spine skeletons from moving in lockstep. At Start, each listed skeleton plays its idle
 * animation once on track 0, then queues its follow-up animation to loop after a random delay
 * between MinAnimationOffset and MaxAnimationOffset.
 */
using UnityEngine;
using Spine.Unity;

namespace PELSALIA.AoK
{
  public class SpineAnimationDesyncComponent : MonoBehaviour
  {
    [System.Serializable]
    private class SkeletonAnimationInfo
    {
      public SkeletonAnimation SkeletonAnimation;
      public AnimationReferenceAsset IdleAnimation;

      public AnimationReferenceAsset FollowUpAnimation;
    }

    [Header("References")]
    [SerializeField]
    private SkeletonAnimationInfo[] SkeletonAnimations;

    [Header("Animation Parameters")]

    [SerializeField]
    private float MinAnimationOffset;

    [SerializeField]
    private float MaxAnimationOffset;

    /// <summary>
    /// Each read draws a fresh value, so every skeleton in the loop gets its own delay.
    /// </summary>
    private float RandomAnimationOffset 
    {
	    get 
      {
		    return Random.Range(MinAnimationOffset, MaxAnimationOffset);
	    }
    }

    private void Start()
    {
      // Plays all the animations in a skeleton.
      PlayAnimation();
    }

    private void PlayAnimation()
    {      
      for(var i = 0; i < SkeletonAnimations.Length; i++)
      {
        var skeleton = SkeletonAnimations[i];
        var animationState = skeleton.SkeletonAnimation.AnimationState;
                
        animationState.SetAnimation(0, skeleton.IdleAnimation, false);
        animationState.AddAnimation(0, skeleton.FollowUpAnimation, true, RandomAnimationOffset);
      }
    }
  }
}
