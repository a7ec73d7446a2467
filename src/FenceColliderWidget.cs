/*
 * Wraps a capsule collider on a rotatable parent so a fence's hit area can be shown with a given
 * size, offset and isometric angle, or switched off.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Serializable]
    public sealed class FenceColliderWidget
    {
        [SerializeField]
        private GameObject colliderGameObject;

        [SerializeField]
        private Transform parent;

        [SerializeField]
        private CapsuleCollider2D collider;

        private const float kIsoRotation = 26.5f;

        public void Show(Vector2 size, Vector2 offset, bool mirrored)
        {
            float rotation;
            if (mirrored)
            {
                // The mirrored angle is 180 minus kIsoRotation, which tilts the capsule along the
                // opposite isometric diagonal.
                rotation = 153.5f;
            }
            else
            {
                rotation = kIsoRotation;
            }

            collider.offset = offset;
            collider.size = size;
            parent.localRotation = Quaternion.Euler(0, 0, rotation);
            // Both the collider and its object are switched on here, and Hide switches both off.
            collider.enabled = true;
            colliderGameObject.SetActive(true);
        }

        public void Hide()
        {
            collider.enabled = false;
            colliderGameObject.SetActive(false);
        }
    }
}
