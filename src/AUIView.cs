/*
 * Abstract base for a single screen. It declares the Load, Show, Hide and Unload lifecycle that
 * layers call, and carries the ScreenIdentifier assigned by the layer, the caching mode and an
 * optional definition reference. Each visibility change also enables or disables every Animator
 * found under the view.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    [RequireComponent(typeof(CanvasGroup))]
    public abstract class AUIView : AUIHideable
    {
        [HideInInspector] public ScreenIdentifier ScreenId;

        [SerializeField] CachingBehaviour caching;
        [SerializeField, ScriptableObjectReference, Tooltip("Optional scriptable object for definition like sprites and other settings which will be available inside the dialog. You have to cast it in your Dialog")]
        string definitionReference;
        [NonSerialized] public ScriptableObject Definition;

        Animator[] animators;

        public abstract void Load();

        public abstract void Show();

        public abstract void Hide();

        public abstract void Unload();

        public CachingBehaviour CachingBehaviour => caching;

        public override void SetViewVisibility(bool state)
        {
            base.SetViewVisibility(state);
            SetAnimatorsActive(state);
        }

        void SetAnimatorsActive(bool value)
        {
            // Reading Animators fills the cache on first use, and the loop then reads the field.
            // Animators added later are not included.
            for (int i = 0, count = Animators.Length; i < count; i++)
            {
                Animator anim = animators[i];
                if (anim != null)
                    anim.enabled = value;
            }
        }

        public override string ToString() => ScreenId.ToString();

        Animator[] Animators => animators ?? (animators = GetComponentsInChildren<Animator>());

        public string DefinitionReference => definitionReference;

        /// <summary>
        /// When this is true, the layer loads Definition before calling Load.
        /// </summary>
        public bool HasDefinition => !String.IsNullOrEmpty(definitionReference);
    }
}
