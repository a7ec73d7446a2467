/*
 * Plays a skeleton's idle, production or complete animations according to a ProductionState,
 * choosing each clip at random or in order from the matching list. A new state takes effect at
 * once only when track 0 is empty, finished or looping. Otherwise the running one-shot clip ends
 * first, and its Complete handler picks a clip for the latest state. A list of one clip loops that
 * clip, while longer lists play each clip once and chain through OnAnimationComplete.
 */
using JetBrains.Annotations;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace PELSALIA.AoK
{
  [System.Serializable]
  public class SpineProductionAnimation
	{
    [SerializeField, NotNull] private SkeletonAnimation Skeleton;
    [SerializeField, SpineAnimation] private string[] IdleAnimations;
    [SerializeField, SpineAnimation] private string[] ProductionAnimations;
    [SerializeField, SpineAnimation] private string[] CompleteAnimations;
    [SerializeField] private bool IsRandom = true;
    
    private int Index;
    private ProductionState CurrentState;
    
    public void SetProductionState(ProductionState production)
    {
      // Repeating the current state is ignored, so a looping clip is not restarted.
      if (CurrentState == production) return;

      TrackEntry track = Skeleton.AnimationState.GetCurrent(0);
      if (track == null || track.IsComplete || track.Loop)
      {
        PlayNextAnimation(production);
      }

      CurrentState = production;
    }

    private void PlayNextAnimation(ProductionState production)
    {
      string nextAnimationName;
      bool loop;

      switch (production)
      {
        case ProductionState.None:
          nextAnimationName = NextAnimationStep(IdleAnimations);
          loop = IdleAnimations.Length <= 1;
          break;
        case ProductionState.Done:
          nextAnimationName = NextAnimationStep(CompleteAnimations);
          loop = CompleteAnimations.Length <= 1;
          break;
        default:
          nextAnimationName = NextAnimationStep(ProductionAnimations);
          loop = ProductionAnimations.Length <= 1;
          break;
      }
      
      // An empty list yields no name. Turning off looping on the current entry then lets it end
      // instead of repeating.
      if(!string.IsNullOrEmpty(nextAnimationName))
        PlayAnimation(nextAnimationName, loop);
      else
      {
        TrackEntry track = Skeleton.AnimationState.GetCurrent(0);
        if (track != null)
        {
          track.Loop = false;
        }
      }

    }

    private void PlayAnimation(string animationName, bool loop)
    {
      // Removing the handler before adding it keeps at most one subscription, so each Complete
      // event leads to one PlayNextAnimation call.
      Skeleton.AnimationState.Complete -= OnAnimationComplete;
      if (!loop)
      {
        Skeleton.AnimationState.Complete += OnAnimationComplete;
      }
      
      Skeleton.AnimationState.SetAnimation(0, animationName, loop);
    }
    
    private string NextAnimationStep(IReadOnlyList<string> animations)
    {
      if (IsRandom)
      {
        // The integer Range excludes its maximum, so Index is in 0..Count-1. On an empty list it
        // is 0, and the check below returns null. In order mode, Index 2 of 3 wraps back to 0.
        Index = UnityEngine.Random.Range(0, animations.Count);
      }
      else
      {
        if (Index < animations.Count - 1)
        {
          ++Index;
        }
        else
        {
          Index = 0;
        }
      }
      return Index < animations.Count ? animations[Index] : null;
    }
    
    private void OnAnimationComplete(TrackEntry trackEntry)
    {
      PlayNextAnimation(CurrentState);
    }

    public void Pause(bool pause)
    {
      if (Skeleton != null)
      {
        Skeleton.Enable(!pause);
      }
    }
  }  
}
