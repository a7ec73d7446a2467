/*
 * Serializable holder for a Button and the graphics that go grey with it. SetInteractable keeps
 * IsInteractable, the button's own flag and the grey material in step. A missing button is allowed
 * by SetInteractable and reported by HasButton, but Transform, the listener methods and SetActive
 * all use the button directly.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// An optional button with graphics that are greyed out while the widget is not interactable.
    /// </summary>
    [Serializable]
    public class InteractableWidget
    {
        [SerializeField] protected Button button;
        [SerializeField, Tooltip("Shown with the grey scale material while not interactable")] protected Graphic[] greyOutGraphics;

        /// <summary>
        /// The widget starts as interactable before Initialize is called.
        /// </summary>
        public bool IsInteractable { get; private set; } = true;

        public bool HasButton => button != null;

        public Transform Transform => button.transform;

        /// <summary>
        /// Without an argument this makes the widget interactable and removes the grey material.
        /// </summary>
        public virtual void Initialize(bool isActive = true)
        {
            SetInteractable(isActive);
        }

        public virtual void AddButtonClickedListener(UnityAction listener)
        {
            button.onClick.AddListener(listener);
        }

        public virtual void RemoveButtonClickedListener(UnityAction listener)
        {
            button.onClick.RemoveListener(listener);
        }

        public void SetInteractable(bool interactable)
        {
            IsInteractable = interactable;
            if (button != null)
            {
                button.interactable = interactable;
            }

            if (greyOutGraphics == null)
            {
                return;
            }

            // A null material gives each graphic back its default material. All greyed graphics
            // share the one greyscale material from the configuration.
            Material material = interactable ? null : Configurations.FarmAssetConfiguration.GreyScaleMaterial;
            for (int i = 0; i < greyOutGraphics.Length; i++)
            {
                // Empty slots in the serialized array are skipped.
                if (greyOutGraphics[i] != null)
                {
                    greyOutGraphics[i].material = material;
                }
            }
        }

        public void SetActive(bool active)
        {
            button.gameObject.SetActive(active);
        }
    }
}
