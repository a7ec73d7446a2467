/*
 * Starts a named Spine animation on track 0 whenever the object is enabled, delaying it by a fresh
 * random offset between the min and max fields.
 */
using JetBrains.Annotations;
using UnityEngine;
using Spine.Unity;

namespace PELSALIA.AoK
{
  public class RandomSpineAnimationOffsetComponent : MonoBehaviour
  {
    [SerializeField, NotNull]
    private SkeletonAnimation SkeletonAnimation;
    [SerializeField, NotNull]
    private string AnimationName;
    [SerializeField]
    private bool LoopAnimation;
    [SerializeField]
    private float AnimationOffsetMin;
    [SerializeField]
    private float AnimationOffsetMax;
    /// <summary>
    /// Float Random.Range includes both ends, so with min 0 and max 2 the delay is any value from 0
    /// to 2.
    /// </summary>
    private float RandomAnimationOffset
    {
      get
      {
        return Random.Range(AnimationOffsetMin, AnimationOffsetMax);
      }
    }
    /// <summary>
    /// Awake runs before the first OnEnable, so the animation state exists when OnEnable sets the
    /// animation.
    /// </summary>
    private void Awake()
    {
      SkeletonAnimation.Initialize(false);
    }
    private void OnEnable()
    {
      SkeletonAnimation.state.SetAnimation(0, AnimationName, LoopAnimation).Delay =
        RandomAnimationOffset;
    }
  }
}
