/*
 * An indicator that shows a named sprite and can play a DOTween wiggle of rotation and scale. The
 * icon image is disabled both when the component is taken from the pool and when it is returned.
 * StartWiggle kills any running sequence, resets the scale, then builds its steps from the
 * serialized WiggleConfiguration. Returning to the pool kills the sequence and clears the
 * rotation.
 */
using System;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class ProgressIconIndicatorComponent : AProgressIndicatorComponent
    {
        /// <summary>
        /// Static, so all icon indicators share one value. Each instance writes it in Start after
        /// the base class has applied its configured scale, and every wiggle scales relative to it.
        /// </summary>
        private static Vector3 InitialScale;

        [SerializeField]
        private Image iconImage;

        [SerializeField]
        private WiggleConfiguration Wiggle;

        private Sequence WiggleSequence;

        protected override void Start()
        {
            base.Start();
            InitialScale = transform.localScale;
        }

        public void SetIcon(string iconName)
        {
            if (!string.IsNullOrEmpty(iconName))
            {
                SpriteService.ApplySprite(iconName, ref iconImage);
            }
        }

        public override void OnGetFromPool()
        {
            base.OnGetFromPool();
            iconImage.Enable(false);
        }

        public override void OnReturnToPool()
        {
            // Kill(false) stops the tween without jumping to its end, which can leave the icon
            // mid-swing, so the rotation is reset explicitly.
            WiggleSequence?.Kill(false);
            transform.rotation = Quaternion.identity;
            base.OnReturnToPool();
            iconImage.Enable(false);
        }

        [Button]
        public void StartWiggle(int loopCount = -1)
        {
            //stop running tween
            WiggleSequence?.Kill(false);

            //first and last swing take 1/10 of the duration, the others 1/5
            var rotationDuration = Wiggle.Duration / 10;
            // With the default Duration of 1.5, rotationDuration is 0.15 s and scaleDuration is
            // 0.3 s. A Join runs alongside the step before it, so the first and last steps each
            // take 0.3 s. One loop therefore lasts 2.1 s of motion plus the 2 s Interval, 4.1 s in
            // all.
            var scaleDuration = rotationDuration * 2;

            // Resetting to the shared base scale stops a wiggle restarted mid-tween from building
            // on an already enlarged scale.
            transform.localScale = InitialScale;

            WiggleSequence = DOTween.Sequence();
            // The icon swings about z between plus and minus RotationAmplitude degrees (10 by
            // default). Its scale grows to ScaleStart times the base (2×), eases to ScaleTarget
            // (1.1×), and returns to the base during the last swing.
            WiggleSequence.Append(transform.DORotate(Vector3.forward * Wiggle.RotationAmplitude, rotationDuration).SetEase(Wiggle.Ease))
                .Join(transform.DOScale(InitialScale * Wiggle.ScaleStart, scaleDuration).SetEase(Wiggle.Ease))
                .Append(transform.DORotate(Vector3.back * Wiggle.RotationAmplitude, scaleDuration).SetEase(Wiggle.Ease))
                .Join(transform.DOScale(InitialScale * Wiggle.ScaleTarget, scaleDuration).SetEase(Wiggle.Ease))
                .Append(transform.DORotate(Vector3.forward * Wiggle.RotationAmplitude, scaleDuration).SetEase(Wiggle.Ease))
                .Append(transform.DORotate(Vector3.back * Wiggle.RotationAmplitude, scaleDuration).SetEase(Wiggle.Ease))
                .Append(transform.DORotate(Vector3.forward * Wiggle.RotationAmplitude, scaleDuration).SetEase(Wiggle.Ease))
                .Append(transform.DORotate(Vector3.back * Wiggle.RotationAmplitude, scaleDuration).SetEase(Wiggle.Ease))
                .Append(transform.DORotate(Vector3.zero, rotationDuration).SetEase(Wiggle.Ease))
                .Join(transform.DOScale(InitialScale, scaleDuration).SetEase(Wiggle.Ease))
                .AppendInterval(Wiggle.Interval)
                .SetLoops(loopCount);

            WiggleSequence.Play();
        }

        [Serializable]
        private class WiggleConfiguration
        {
            public float Interval = 2.0f;
            public float RotationAmplitude = 10f;
            public float Duration = 1.5f;
            public float ScaleStart = 2f;
            public float ScaleTarget = 1.1f;
            public Ease Ease = Ease.InOutSine;
        }
    }
}
