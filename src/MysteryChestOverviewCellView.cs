/*
 * Cell view that shows mystery chest odds entries in a fixed array of picture widgets. Awake
 * numbers each widget by its array position.
 */
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class MysteryChestOverviewCellView : AEnhancedScrollerCellView<MysteryChestOverviewVO>
    {
        [SerializeField] private SelectObjectWidget[] profilePictureImages;
        
        protected void Awake()
        {
            for (var i = 0; i < profilePictureImages.Length; i++)
            {
                profilePictureImages[i].Setup(i);
            }
        }

        protected override void ApplyDataEntry(MysteryChestOverviewVO dataEntry, int index)
        {
            // The index picks the widget directly, so it must be below the array length. A null
            // entry hides that widget instead of leaving old data visible.
            var display = profilePictureImages[index];

            if (dataEntry == null)
            {
                display.SetActive(false);
                return;
            }

            display.SetActive(true);
            display.SetIcon(dataEntry.PictureAssetName);
            display.SetAmountAsText(dataEntry.AmountText);
        }
    }
}
