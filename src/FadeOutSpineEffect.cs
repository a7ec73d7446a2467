/*
 * Fades Spine skeletons out as a NodeCanvas action, mirroring the fade-in action. Each skeleton in
 * a blackboard list, plus an optional single one, is tweened to alpha 0 over FadeDuration and its
 * GameObject is then disabled. With WaitForCompletion set, the action waits for the last fade it
 * starts before ending; otherwise the fades are fire-and-forget and the action ends immediately.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Spine.Unity;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Category("VFX")]
    public class FadeOutSpineEffect : ActionTask
    {
        public bool WaitForCompletion;
        public float FadeDuration;
        public BBParameter<List<SkeletonAnimation>> AnimationsToFade;
        public BBParameter<SkeletonAnimation> SingleAnimationToFade;

        protected override async void OnExecute()
        {
            var animations = AnimationsToFade.value;
            var singleAnimation = SingleAnimationToFade.value;
            var count = animations.Count;
            SkeletonAnimation animation;
            bool isLast;
            for (var i = 0; i < count; i++)
            {
                animation = animations[i];
                isLast = i == count - 1;
                if (WaitForCompletion && isLast)
                {

                    if (singleAnimation!= null)
                    {
                        HideAnimation(singleAnimation);
                        // Clearing the local marks the single skeleton as started, so the check
                        // after the loop skips it instead of fading it twice.
                        singleAnimation = null;
                    }
                    await HideAnimationAsync(animation);
                    
                }
                else
                {
                    HideAnimation(animation);
                }


            }

            // Still holds a value only when the list is empty or waiting is off.
            if (singleAnimation!= null)
            {
                if (WaitForCompletion)
                {
                    await HideAnimationAsync(singleAnimation);
                }
                else
                {
                    HideAnimation(singleAnimation);
                }
            }

            EndAction(true);
        }

        Task SetAlphaAsync(float alpha, ISkeletonComponent animation)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
           
            DOTween
                .ToAlpha(
                    () => animation.Skeleton.GetColor(),
                    c => animation.Skeleton.SetColor(c),
                    alpha,
                    FadeDuration).OnComplete(() =>
                {
                    tcs.TrySetResult(true);
                });

            return tcs.Task;
        }
        async Task HideAnimationAsync(SkeletonRenderer animation)
        {
            await SetAlphaAsync(0f, animation);
            // Disabling happens only after the tween finishes, so the skeleton stays visible while
            // its alpha drops to 0.
            animation.gameObject.Enable(false);
        }
        async void HideAnimation(SkeletonRenderer animation)
        {
            await HideAnimationAsync(animation);
        }
    }
}
