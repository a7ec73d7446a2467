/*
 * Shows a blocking overlay with a countdown while the player cannot take part in coop projects.
 * Init registers a once-per-second update and an unlock event, and both refresh the overlay. Stop
 * hides the overlay, unregisters both, and clears IsInitialized so that Init can run again.
 */
using Core.Localization;
using System;
using TMPro;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Serializable]
    public class CoopProjectsBlockController : IUpdate
    {
        [Header("Blocker")]
        [SerializeField]
        private GameObject blockOverlay = null;

        [SerializeField]
        private TMP_Text blockDurationText = null;

        public bool IsInitialized { get; private set; }

        public void Init()
        {
            // This guard prevents a second registration of the timer and event while the
            // controller is already running.
            if (IsInitialized) return;

            TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);
            // Running the refresh at once makes the overlay correct before the first timed tick.
            Update();
            CoopService.CoopProjectUnlocked += Update;
            IsInitialized = true;
        }

        public void Update()
        {
            bool isPlayerAbleToUseCoopFeature = CoopService.IsPlayerAbleToParticipateOnProjects();
            blockOverlay.SetActive(!isPlayerAbleToUseCoopFeature);
            
            // The countdown text is updated only while the overlay is visible.
            if (!isPlayerAbleToUseCoopFeature)
                blockDurationText.text = Localize.Duration(CoopService.GetSecondsUntilCoopProjectsUnlock());
        }

        public void UpdateCall()
        {
            Update();
        }

        public void Stop()
        {
            blockOverlay.SetActive(false);
            TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
            CoopService.CoopProjectUnlocked -= Update;
            IsInitialized = false;
        }
    }
}
