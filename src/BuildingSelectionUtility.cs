/*
 * Swaps selection materials on building sprites and plays a pulse that scales building transforms
 * up and then back down. Every Animate call shares one static tween slot, so a new call completes
 * any pulse still playing before it starts its own.
 */
using DG.Tweening;
using UnityEngine;
using Sequence = DG.Tweening.Sequence;

namespace PELSALIA.AoK
{
	public static class BuildingSelectionUtility
	{
		/// <summary>
		/// Holds the sequence built by the latest Animate call; after Animate it is the same object
		/// as cachedAnimatedSelectionTween.
		/// </summary>
		private static Sequence cachedTweenSequence;
		private static Tween    cachedAnimatedSelectionTween;

		public static void Select(BuildingAnimationConfiguration selectConfig, params SpriteRenderer[] spriteRenderers)
		{
			foreach (var spriteRenderer in spriteRenderers)
			{
				if (spriteRenderer == null)
				{
					continue;
				}

				spriteRenderer.sharedMaterial = selectConfig.SelectedBuildingMaterial;
			}
		}

		public static void DeSelect(BuildingAnimationConfiguration selectConfig,
			params SpriteRenderer[]                        spriteRenderers)
		{
			foreach (var spriteRenderer in spriteRenderers)
			{
				if (spriteRenderer == null)
				{
					continue;
				}

				spriteRenderer.sharedMaterial = selectConfig.NonSelectedBuildingMaterial;
			}
		}

		public static void Animate(BuildingAnimationConfiguration config, params Transform[] transforms)
		{
			cachedTweenSequence = DOTween.Sequence();

			var firstTransform = false;

			foreach (var transformToAnimate in transforms)
			{
				if (transformToAnimate == null)
				{
					continue;
				}

				// The first non-null transform is appended to start a new step and each later one
				// is joined to it, so all transforms scale up together. The second loop repeats
				// this, so the scale back to one starts only after the scale-up has ended.
				if (firstTransform == false)
				{
					cachedTweenSequence.Append(
						transformToAnimate.DOScale(config.TargetScale, config.StartDuration)
							.SetEase(config.StartEase));
					firstTransform = true;
				}
				else
				{
					cachedTweenSequence.Join(
						transformToAnimate.DOScale(config.TargetScale, config.StartDuration)
							.SetEase(config.StartEase));
				}
			}

			firstTransform = false;

			foreach (var transformToAnimate in transforms)
			{
				if (transformToAnimate == null)
				{
					continue;
				}

				if (firstTransform == false)
				{
					cachedTweenSequence.Append(
						transformToAnimate.DOScale(Vector3.one, config.EndDuration)
							.SetEase(config.EndEase));
					firstTransform = true;
				}
				else
				{
					cachedTweenSequence.Join(
						transformToAnimate.DOScale(Vector3.one, config.EndDuration)
							.SetEase(config.EndEase));
				}
			}


			if (cachedAnimatedSelectionTween != null && cachedAnimatedSelectionTween.IsPlaying())
			{
				// Kill(true) completes the previous pulse, so its transforms end at scale one
				// rather than stopping midway.
				cachedAnimatedSelectionTween.Kill(true);
			}

			cachedAnimatedSelectionTween = cachedTweenSequence;
			cachedAnimatedSelectionTween.Play();
		}
	}
}
