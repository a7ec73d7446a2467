using System;
using UnityEngine;
using UnityEngine.Events;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Button of a feature that unlocks with the player level. While the feature is restricted the
    /// lock icon shows and a click only drops the unlock level as tooltip instead of reaching the
    /// listeners.
    /// </summary>
    [Serializable]
    public class LockableInteractableWidget : InteractableWidget
    {
        /// <summary>
        /// The restriction level that stands for a feature that is not planned yet.
        /// </summary>
        const int ComingSoonLevel = 9999;

        [SerializeField] protected RestrictedFeature restrictedFeature;
        [SerializeField] protected GameObject lockIcon;

        UnityAction listeners;

        bool IsLocked => restrictedFeature != RestrictedFeature.None && FeatureRestrictionService.IsFeatureRestricted(restrictedFeature);

        /// <summary>
        /// Can be called again; the click and restriction handlers are only added once.
        /// </summary>
        public override void Initialize(bool isActive = true)
        {
            base.Initialize(isActive);
            button.onClick.RemoveListener(OnButtonClicked);
            button.onClick.AddListener(OnButtonClicked);
            FeatureRestrictionService.FeatureRestrictionChanged -= OnFeatureRestrictionChanged;
            FeatureRestrictionService.FeatureRestrictionChanged += OnFeatureRestrictionChanged;
            UpdateLockIcon();
        }

        public override void AddButtonClickedListener(UnityAction listener)
        {
            listeners += listener;
        }

        public override void RemoveButtonClickedListener(UnityAction listener)
        {
            listeners -= listener;
        }

        void OnButtonClicked()
        {
            if (IsLocked)
            {
                int level = FeatureRestrictionService.GetRestrictionLevel(restrictedFeature);
                string text = level == ComingSoonLevel
                    ? Core.Localization.Localize.Text("floatingText_comingSoon")
                    : Core.Localization.Localize.Text("floatingText_levelCap", level);
                TooltipService.DropTooltip(text, Transform.position, FarmSpaceType.Screenspace);
                return;
            }

            listeners?.Invoke();
        }

        void OnFeatureRestrictionChanged(RestrictedFeature feature, bool isRestricted)
        {
            if (feature == restrictedFeature)
            {
                UpdateLockIcon();
            }
        }

        void UpdateLockIcon()
        {
            if (lockIcon != null)
            {
                lockIcon.SetActive(IsLocked);
            }
        }
    }
}
