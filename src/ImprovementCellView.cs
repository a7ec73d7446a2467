/*
 * Renders several improvement entries side by side in one scroller cell, with each slot index
 * addressing the same position in parallel arrays of images, texts and buttons. ApplyDataEntry
 * fills or hides a slot and loads its icons asynchronously. It records the icon names last
 * requested per slot, so a load that finishes after the slot was given another entry is ignored. A
 * click on a slot's button raises ItemClicked with the entry shown in that slot.
 */
namespace PELSALIA.AoK
{
    using Core.Localization;
    using System;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public sealed class ImprovementCellView : AEnhancedScrollerCellView<ImprovementCellVO>
    {
        #region Fields

        /// <summary>
        /// Every array here is indexed by slot, so each must have at least as many elements as the
        /// cell has slots; the plus icon and text background arrays are the only ones checked
        /// before use.
        /// </summary>
        [Header("Fields")]
        [SerializeField]
        private Image[] selectionBorderImages;
        [SerializeField]
        private Image[] improvementBackgroundImages;
        [SerializeField]
        private Image[] improvementIconImages;
        [SerializeField]
        private Image[] plusIconImages;
        [SerializeField]
        private Image[] textFieldBackgroundImages;
        [SerializeField]
        private TMP_Text[] improvementLevelTextfields;
        [SerializeField]
        private Button[] clickAreas;

        #endregion
        public Action<ImprovementCellVO> ItemClicked;

        // Icon names last requested per slot, so loads for earlier entries can be told apart.
        private string[] pendingIconNames;
        private string[] pendingEffectIconNames;
        
        #region UnityCallbacks

        private void Awake()
        {
            for (int i = 0; i < clickAreas.Length; i++)
            {
                // Copies the loop variable so each listener captures its own slot index instead of
                // the shared loop variable.
                int index = i;
                clickAreas[i].onClick.AddListener(() => OnClick(index));
            }
        }

        private void OnEnable()
        {
            // Reapplies the entries held from the last data assignment when the view becomes
            // active again.
            if (oldDataSet != null && oldDataSet.Length > 0)
            {
                for (int i = 0; i < oldDataSet.Length; i++)
                {
                    ApplyDataEntry(oldDataSet[i], i);
                }
            }
        }

        private void OnDestroy()
        {
            for (int i = 0; i < clickAreas.Length; i++)
            {
                clickAreas[i].onClick.RemoveAllListeners();
            }
        }

        #endregion

        private void OnClick(int index)
        {
            // Empty slots cannot reach this, because SetCellVisibility disables their click area.
            ItemClicked.Dispatch(oldDataSet[index]);
        }

        protected override void ApplyDataEntry(ImprovementCellVO dataEntry, int index)
        {
            // Allocated on first use, sized by the icon image array, so slot indices beyond that
            // length would fail here.
            if (pendingIconNames == null)
            {
                pendingIconNames = new string[improvementIconImages.Length];
                pendingEffectIconNames = new string[improvementIconImages.Length];
            }

            if (dataEntry == null)
            {
                // Clearing the pending names makes any load still running for the slot's previous
                // entry fail its name check.
                pendingIconNames[index] = null;
                pendingEffectIconNames[index] = null;
                SetCellVisibility(index, false);
                return;
            }

            // The selection border is set before SetCellVisibility, which keeps the border on only
            // if it was already enabled.
            selectionBorderImages[index].enabled = dataEntry.IsSelected;
            // Shows the completed background once the level reaches the maximum, e.g. 5 of 5; 3 of
            // 5 gets the normal one.
            improvementBackgroundImages[index].sprite = dataEntry.CurrentLevel >= dataEntry.MaxLevel ? dataEntry.CompletedBackgroundSprite : dataEntry.NormalBackgroundSprite;
            improvementLevelTextfields[index].text = Localize.Text("value_proportional_value", dataEntry.CurrentLevel,dataEntry.MaxLevel);

            SetCellVisibility(index, true);

            // Stored before the requests start so the callbacks compare against the newest
            // request.
            pendingIconNames[index] = dataEntry.IconName;
            pendingEffectIconNames[index] = dataEntry.EffectIconName;
            AssetBundleService.Get<Sprite>(dataEntry.IconName).Then(
                (sprite) =>
                {
                    // Relies on the loaded sprite's name matching the requested icon name; any
                    // other name leaves the image untouched.
                    if (sprite.name == pendingIconNames[index])
                    {
                        improvementIconImages[index].sprite = sprite;
                        improvementIconImages[index].enabled = true;
                    }

                },
                (exception) =>
                {
                    // Hides the icon only if the failed request is still the slot's current one.
                    if (pendingIconNames[index] == dataEntry.IconName)
                    {
                        improvementIconImages[index].enabled = false;
                    }
                });
            // With no effect icon name, no load is made and the plus icon stays hidden.
            if (!string.IsNullOrEmpty(dataEntry.EffectIconName))
            {
                AssetBundleService.Get<Sprite>(dataEntry.EffectIconName).Then(
                (sprite) =>
                {
                    if (sprite.name == pendingEffectIconNames[index])
                    {
                        plusIconImages[index].sprite = sprite;
                        plusIconImages[index].enabled = true;
                    }

                },
                (exception) =>
                {
                    if (pendingEffectIconNames[index] == dataEntry.EffectIconName)
                    {
                        plusIconImages[index].enabled = false;
                    }
                });
            }
            else
            {
                plusIconImages[index].enabled = false;
            }
        }

        private void SetCellVisibility(int index, bool visible)
        {
            improvementLevelTextfields[index].enabled = visible;
            // Hiding always turns the border off, while showing leaves it as ApplyDataEntry set
            // it.
            selectionBorderImages[index].enabled = visible && selectionBorderImages[index].enabled;
            improvementBackgroundImages[index].enabled = visible;
            improvementIconImages[index].enabled = visible;
            if (plusIconImages != null && plusIconImages.Length > 0)
            {
                plusIconImages[index].enabled = visible;
            }
            clickAreas[index].enabled = visible;
            if (textFieldBackgroundImages.Length > 0)
            {
                textFieldBackgroundImages[index].enabled = visible;
            }
        }
    }
}
