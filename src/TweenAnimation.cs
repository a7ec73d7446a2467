/*
 * Serializable tween settings, a duration and a DOTween ease editable in the Inspector, plus a
 * slot for the Tween made from them. IsPlaying is true only while that tween exists, is
 * initialized and is playing. SetVariables changes duration and ease together without touching an
 * existing tween.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace PELSALIA.AoK
{
  [Serializable]
  public class TweenAnimation
  {
    [SerializeField, Tooltip("Set the animation duration")]
    private float duration = 1.0f;
    
    [SerializeField, Tooltip("Set the animation curve")]
    private Ease ease = Ease.Linear;
    
    public Tween Tween { get; set; }

    public Ease Ease
    {
      get => ease;
      set => ease = value;
    }
    
    public float Duration
    {
      get => duration;
      set => duration = value;
    }
    
    public bool IsPlaying => Tween != null && Tween.IsInitialized() && Tween.IsPlaying();

    public void SetVariables(float newDuration, Ease newEase)
    {
      this.duration = newDuration;
      this.ease = newEase;
    }
  }
}
