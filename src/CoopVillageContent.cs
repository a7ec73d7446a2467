/*
 * Shows the co-op village tab: a scrollable village picture with one widget per improvement, the
 * co-op funds, and a progress bar for the timed project XP buff. Load sizes the scroll content to
 * the background sprite and caches the buff's duration data. Show and Hide add and remove every
 * event handler and button listener as a pair. Improvement updates redraw all widgets and play a
 * celebration effect at the changed widget, while a per-second update call runs only while the
 * timed buff has time left.
 */
using PELSALIA.AoK.Generated;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class CoopVillageContent : ADialogContent<CoopMenuDialogProperties>, IUpdate
    {
        [SerializeField, Header("Village")]
        private CoopVillageDisplayWidget[] coopDisplays;
        [SerializeField]
        private Progressbar timedBuffProgressBar;
        [SerializeField]
        private RectTransform villageRootTransform;
        [SerializeField]
        private RectTransform villageViewportTransform;
        [SerializeField]
        private ScrollRect villageScrollRect;
        [SerializeField]
        private Image villageBackgroundImage;
        [SerializeField, Header("Donate")]
        private Button donateButton;
        [SerializeField]
        private TMP_Text fundsDisplay;
        [SerializeField]
        private ParticleSystem upgradeCelebrationParticleSystem;

        /// <summary>
        /// Collected once in Load, including inactive children, so they can be stopped and
        /// restarted together.
        /// </summary>
        private ParticleSystem[] childCelebrationParticleSystems;
        /// <summary>
        /// Viewport height used for the last layout, so Show recomputes sizes only when it has
        /// changed.
        /// </summary>
        private float lastViewportHeight = 0;
        /// <summary>
        /// Null when no timed project XP buff is running; refreshed whenever properties,
        /// improvements or buffs change.
        /// </summary>
        private BuffData timedProjectXpBuffData;
        /// <summary>
        /// Its duration is the full length used as the progress bar's maximum.
        /// </summary>
        private buffDurationType timedProjectXpBuffDurationData;

        public override void Load()
        {
            SetupScrollRect();
            var projectXpBuffData = BalancingDataService.GetBalancingData<coopImprovementType>(1); //Project XP buff hard coded as no other source available
            // Only the first duration entry is used.
            timedProjectXpBuffDurationData = projectXpBuffData.buffDuration[0];
            childCelebrationParticleSystems = upgradeCelebrationParticleSystem.GetComponentsInChildren<ParticleSystem>(true);
        }

        public override void Show()
        {
            // The approximate comparison keeps float noise from forcing a re-layout on every show.
            if (!Mathf.Approximately(lastViewportHeight, villageViewportTransform.rect.height))
            {
                SetupScrollRect();
            }
            donateButton.onClick.AddListener(OnDonateButtonClicked);
            foreach (var display in coopDisplays)
            {
                display.ImprovementClicked += OnImprovementClicked;
                display.ActivateButtonListener();
            }
            CoopInventoryService.AddResourceChangeListener(ResourcesType.CoopFunds, UpdateFunds);
            CoopService.ImprovementUpdated += OnImprovementUpdated;
            BuffService.BuffChanged += OnBuffChanged;
            // The celebration object is active only while the tab is shown; Hide stops it and
            // deactivates it again.
            upgradeCelebrationParticleSystem.gameObject.SetActive(true);
        }

        public override void Hide()
        {
            CoopInventoryService.RemoveResourceChangeListener(ResourcesType.CoopFunds, UpdateFunds);
            donateButton.onClick.RemoveListener(OnDonateButtonClicked);
            foreach (var display in coopDisplays)
            {
                display.ImprovementClicked -= OnImprovementClicked;
                display.DeactivateButtonListener();
            }
            CoopService.ImprovementUpdated -= OnImprovementUpdated;
            BuffService.BuffChanged -= OnBuffChanged;
            StopCelebrationParticles();
            upgradeCelebrationParticleSystem.gameObject.SetActive(false);
        }

        public override void Unload()
        {

        }

        /// <summary>
        /// All three refreshes read current service state; the properties themselves are not used.
        /// </summary>
        protected override void PropertiesUpdated(CoopMenuDialogProperties newProperties)
        {
            var coopId = CoopService.MyCoopId;
            var funds = CoopInventoryService.GetValue(ResourcesType.CoopFunds);
            timedProjectXpBuffData = BuffProvider.GetProjectXpTimedBuffData();
            UpdateFunds(funds);
            UpdateImprovementDisplays(coopId);
            UpdateProgressBarVisibility();
        }

        public void UpdateCall()
        {
            UpdateRemainingBuffTime();
        }

        private static void OnDonateButtonClicked()
        {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.DonateCoopFundsDialogIdentifier, DialogPriority.Foreground));
        }

        private void UpdateProgressBarVisibility()
        {
            // Removing first means at most one per-second registration exists no matter how often
            // this runs; it is added back only while the buff still has time left.
            TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
            if (timedProjectXpBuffData == null)
            {
                timedBuffProgressBar.gameObject.SetActive(false);
            }
            else if (timedProjectXpBuffData.RemainingTime <= 0f)
            {
                timedBuffProgressBar.gameObject.SetActive(false);
            }
            else
            {
                TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);
                timedBuffProgressBar.gameObject.SetActive(true);
                UpdateRemainingBuffTime();
            }
        }

        private void UpdateRemainingBuffTime()
        {
            // Once the buff runs out, this hands over to UpdateProgressBarVisibility, which hides
            // the bar and drops the per-second call; that method only calls back here when time
            // remains.
            if (timedProjectXpBuffData != null && timedProjectXpBuffData.RemainingTime > 0f)
            {
                timedBuffProgressBar.SetProgress(timedProjectXpBuffData.RemainingTime, timedProjectXpBuffDurationData.duration);
            }
            else
            {
                UpdateProgressBarVisibility();
            }
        }

        private void UpdateImprovementDisplays(long coopId)
        {
            foreach (var display in coopDisplays)
            {
                var improvmentLevel = CoopService.GetImprovementLevel(coopId, display.ImprovementId);
                var balancingData = BalancingDataService.GetBalancingData<coopImprovementType>(display.ImprovementId);
                // Levels are indexed by level number, so level 2 reads level[2]. A specified
                // visualLevel overrides the level for the graphic: with graphic "well" and
                // visualLevel 1, the prefab name is "well1" even at level 2.
                var coopLevel = balancingData.level[improvmentLevel];
                var visualLevel = coopLevel.visualLevelSpecified ? coopLevel.visualLevel : coopLevel.level;
                var prefabName = balancingData.graphic + visualLevel;
                display.UpdateDisplay(prefabName, improvmentLevel);
            }
        }

        private void UpdateFunds(long funds)
        {
            // The funds text is optional; without it this handler does nothing.
            if (fundsDisplay != null)
            {
                fundsDisplay.text = Localize.Number(funds);
            }
        }

        private static void OnImprovementClicked(int improvementId)
        {
            var balancingData = BalancingDataService.GetBalancingData<coopImprovementType>(improvementId);
            // Improvements with at least one buff duration open the activation dialog; all others
            // open the buy dialog.
            if (balancingData.buffDuration != null && balancingData.buffDuration.Length > 0)
            {
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ActivateCoopImprovementDialogIdentifier, new ActivateCoopImprovementDialogProperties(improvementId), DialogPriority.Foreground));
            }
            else
            {
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.BuyCoopImprovementDialogIdentifier, new BuyCoopImprovementDialogProperties(improvementId), DialogPriority.Foreground));
            }
        }

        private CoopVillageDisplayWidget GetImprovementWidget(int improvementId)
        {
            foreach (var display in coopDisplays)
            {
                if (display.ImprovementId == improvementId)
                {
                    return display;
                }
            }
            // Null when no widget shows the improvement, in which case no celebration plays.
            return null;
        }

        private void OnImprovementUpdated(long coopId, int improvementId, int improvementLevel)
        {
            timedProjectXpBuffData = BuffProvider.GetProjectXpTimedBuffData();
            // The event's coopId is passed on, so the widgets show that co-op's levels.
            UpdateImprovementDisplays(coopId);
            UpdateProgressBarVisibility();
            var improvementDisplay = GetImprovementWidget(improvementId);
            if (improvementDisplay != null)
            {
                upgradeCelebrationParticleSystem.transform.position = improvementDisplay.Position;
                // Stopping first restarts the effect even if a previous celebration is still
                // playing.
                StopCelebrationParticles();
                PlayCelebrationParticles();
            }            
        }

        private void OnBuffChanged(int i)
        {
            timedProjectXpBuffData = BuffProvider.GetProjectXpTimedBuffData();
            UpdateProgressBarVisibility();
        }

        private void StopCelebrationParticles()
        {
            upgradeCelebrationParticleSystem.Stop(false);
            foreach (var ps in childCelebrationParticleSystems)
            {
                ps.Stop(false);
            }
        }

        private void PlayCelebrationParticles()
        {
            upgradeCelebrationParticleSystem.Play(false);
            foreach (var ps in childCelebrationParticleSystems)
            {
                ps.Play(false);
            }
        }

        private void SetupScrollRect()
        {
            //prepare village scroll
            var viewport = villageViewportTransform.rect;
            lastViewportHeight = viewport.height;
            Sprite sprite = villageBackgroundImage.sprite;
            var size = sprite.bounds.size;
            float pixelsPerUnit = sprite.pixelsPerUnit;
            // Scale that fits the background sprite's pixel height to the viewport. Example: a
            // viewport 1000 high and a sprite 20 units high at 100 pixels per unit give a ratio of
            // 0.5.
            var ratio = viewport.height / (size.y * pixelsPerUnit);
            var height = viewport.height;
            var tempW = size.x * pixelsPerUnit * ratio;
            // Continuing the example, a sprite 40 units wide becomes 2000 wide; a wider viewport
            // is used instead, so the content never ends short of the viewport.
            var width = viewport.width > tempW ? viewport.width : tempW;
            var sizeDelta = villageRootTransform.sizeDelta;
            sizeDelta.y = height;
            sizeDelta.x = width;
            villageRootTransform.sizeDelta = sizeDelta;
            // The horizontal scroll starts 40 percent of the way across.
            villageScrollRect.horizontalNormalizedPosition = 0.4f;
            foreach (var display in coopDisplays)
            {
                // Widgets are scaled and repositioned by the same ratio so they stay aligned with
                // the background.
                display.AdjustByRatio(ratio);
            }
        }
    }
}
