/*
 * Serializable, inspector-configured part of the village view for one improvement. It shows the
 * level number, loads and spawns the improvement's prefab under its own RectTransform, forwards
 * button clicks as an event carrying the improvement id, and rescales itself to the village
 * layout. The owner must call ActivateButtonListener and DeactivateButtonListener in pairs, or
 * clicks get duplicate handlers.
 */
using System;
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    [Serializable]
    public class CoopVillageDisplayWidget
    {
        public event Action<int> ImprovementClicked;

        public int ImprovementId
        {
            get { return improvementId; }
        }
        [SerializeField]
        private int improvementId;

        [SerializeField]
        private TMP_Text levelDisplay;

        [SerializeField]
        private RectTransform transform;

        [SerializeField]
        private Button button;

        public Vector2 Position => transform.position;

        /// <summary>
        /// Name of the most recently requested prefab; load results are matched against it.
        /// </summary>
        private string currentAssetName;
        private GameObject spawnedItem;
        private Vector2 originalPosition;
        private Vector3 originalScale;

        public void ActivateButtonListener()
        {
            button.onClick.AddListener(OnButtonClicked);
        }

        public void DeactivateButtonListener()
        {
            button.onClick.RemoveListener(OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            ImprovementClicked.Dispatch(improvementId);
        }

        public void UpdateDisplay(string graphicsName, int improvementLevel)
        {
            levelDisplay.text = Localize.Number(improvementLevel);

            // The level text is always refreshed, but an unchanged asset name skips reloading.
            if (currentAssetName == graphicsName)
            {
                return;
            }

            currentAssetName = graphicsName;

            AssetBundleService.Get<GameObject>(graphicsName).Then(
                OnPrefabLoaded,
                OnPrefabFailed);
        }

        private void OnPrefabFailed(Exception ex)
        {
            GGLog.LogError("Could not load coop village prefab: " + currentAssetName + " with inner exception: " + ex, LogMessageType.CoopVillage);
        }

        private void OnPrefabLoaded(GameObject prefab)
        {
            // A result whose name no longer matches the latest request is discarded, so a slow
            // earlier load cannot replace a newer graphic.
            if (prefab == null || prefab.name != currentAssetName)
            {
                return;
            }

            if (spawnedItem != null)
            {
                UnityEngine.Object.Destroy(spawnedItem);
            }

            spawnedItem = UnityEngine.Object.Instantiate(prefab, transform, false);
        }

        public void AdjustByRatio(float ratio)
        {
            // The originals are captured once, so each call scales from them rather than from the
            // last result: position (100, 50) with ratio 0.5 gives (50, 25), and a later ratio of
            // 0.8 gives (80, 40), not (40, 20).
            if (originalPosition == Vector2.zero)
            {
                //Adjust only on first change
                originalPosition = transform.anchoredPosition;
            }

            if (originalScale == Vector3.zero)
            {
                //Adjust only on first change
                originalScale = transform.localScale;
            }

            transform.anchoredPosition = new Vector2(originalPosition.x * ratio, originalPosition.y * ratio);
            transform.localScale = new Vector3(originalScale.x * ratio, originalScale.y * ratio, originalScale.z * ratio);
        }
    }
}
