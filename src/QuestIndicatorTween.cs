/*
 * Serializable settings for one quest indicator animation: a start pose, random ranges for
 * duration and delay, animation types to pick from, and per-axis strengths, plus the tween
 * currently driving it. The random getters return a new value on every read, so a caller needing
 * the same value twice must store it.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;

namespace PELSALIA.AoK
{

    [Serializable]
    public class QuestIndicatorTween
    {
        [SerializeField, Tooltip("The start position of the indicator")]
        private Vector3 startAnchorPosition;

        [SerializeField, Tooltip("The start rotation of the indicator")]
        private Vector3 startRotation;

        [SerializeField, Tooltip("The start scale of the indicator")]
        private Vector3 startScale;

        [SerializeField]
        private QuestIndicatorAnimationType[] animationTypes;

        [SerializeField, Tooltip("Set the animation duration random min value")]
        private float durationMin = 1;

        [SerializeField, Tooltip("Set the animation duration random max value")]
        private float durationMax = 1;

        [SerializeField, Tooltip("Set the animation  start delay random min value")]
        private float delayMin = 1;

        [SerializeField, Tooltip("Set the animation start duration random max value")]
        private float delayMax = 1;

        [SerializeField]
        private Vector3 positionStrength = Vector3.one;

        [SerializeField]
        private Vector3 rotationStrength = Vector3.one;

        [SerializeField]
        private Vector3 scaleStrength = Vector3.one;

        public Vector3 StartAnchorPosition
        {
            get { return startAnchorPosition; }
        }

        public Quaternion StartRotation
        {
            // The start rotation is stored as Euler angles in degrees and converted on each read.
            get { return Quaternion.Euler(startRotation); }
        }

        public Vector3 StartScale
        {
            get { return startScale; }
        }

        public Tween Tween { get; set; }

        public float Duration
        {
            // The float Random.Range includes both ends; with the defaults of 1 and 1 the value is
            // always 1.
            get { return Random.Range(durationMin, durationMax); }
        }

        public float Delay
        {
            get { return Random.Range(delayMin, delayMax); }
        }

        public QuestIndicatorAnimationType AnimationType
        {
            // The int Random.Range excludes its maximum, so every index can be picked; with an
            // empty array the lookup throws, so check IsActive first.
            get { return animationTypes[Random.Range(0, animationTypes.Length)]; }
        }

        public Vector3 PositionStrength
        {
            get { return positionStrength; }
        }

        public Vector3 RotationStrength
        {
            get { return rotationStrength; }
        }

        public Vector3 ScaleStrength
        {
            get { return scaleStrength; }
        }
        
        public bool IsActive
        {
            get { return animationTypes.Length > 0; }
        }

        public bool IsPlaying
        {
            // A null, uninitialized, paused or completed tween all count as not playing.
            get { return Tween != null && Tween.IsInitialized() && Tween.IsPlaying(); }
        }
    }
}
