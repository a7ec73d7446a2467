/*
 * Fades Spine skeletons from transparent to opaque as a NodeCanvas action, for a blackboard list
 * plus an optional single skeleton. Each skeleton has its alpha zeroed and its GameObject enabled,
 * then a DOTween alpha tween runs to 1 over FadeDuration. With WaitForCompletion set, the action
 * ends only after the last fade it starts has finished; otherwise every fade is fire-and-forget
 * and the action ends at once.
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
    public class FadeInSpineEffect : ActionTask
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
                // All fades share FadeDuration and start in the same call, so only the last one
                // started is awaited. With three skeletons, items 0 and 1 start unawaited; at
                // index 2 the single skeleton starts, then item 2 is awaited.
                if (WaitForCompletion && isLast)
                {
                    if (singleAnimation!= null)
                    {
                        ShowAnimation(singleAnimation);
                    }

                    await ShowAnimationAsync(animation);
                  
                }
                else
                {
                    ShowAnimation(animation);
                }


            }

            // The single animation is handled after the list unless the loop has already started
            // it, so it also works when the list is empty.
            if (singleAnimation!= null && (count == 0 || !WaitForCompletion))
            {
                if (WaitForCompletion)
                {
                    await ShowAnimationAsync(singleAnimation);
                }
                else
                {
                    ShowAnimation(singleAnimation);
                }
            }

            EndAction(true);
        }

        /// <summary>
        /// Wraps the tween in a task that completes from OnComplete, so callers can await a fade
        /// that DOTween drives frame by frame through the getter and setter on the skeleton color.
        /// </summary>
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
        async Task ShowAnimationAsync(SkeletonRenderer animation)
        {
            var skeletonColor = animation.Skeleton.GetColor();
            // Alpha is zeroed before Enable(true) so the skeleton does not appear at full opacity
            // before the tween starts.
            skeletonColor.a = 0f;
            animation.Skeleton.SetColor(skeletonColor);
          
            animation.gameObject.Enable(true);
            await SetAlphaAsync(1f, animation);
        }
        async void ShowAnimation(SkeletonRenderer animation)
        {
            await ShowAnimationAsync(animation);
        }
    }
}
