/*
 * Shows one row of the scroll list as two independent slots. Each slot's icon, label and amount
 * text come from the data entry, and a slot is hidden when none of its three values could be
 * applied.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Cell view for the <see cref="ScrollListDialog"/>
    /// </summary>
    public class ScrollListDialogScrollerCellView : AEnhancedScrollerCellView<ScrollListDialogScrollerVO>
    {
        /// <summary>
        /// Each side's holder is toggled as a whole to show or hide that slot.
        /// </summary>
        [Header("Left Item")]
        [SerializeField]
        private GameObject LeftItemHolder;
        [SerializeField]
        private Image LeftImage;
        [SerializeField]
        private TMP_Text LeftText;
        [SerializeField]
        private TMP_Text LeftAmountText;

        [Header("Right Item")]
        [SerializeField]
        private GameObject RightItemHolder;
        [SerializeField]
        private Image RightImage;
        [SerializeField]
        private TMP_Text RightText;
        [SerializeField]
        private TMP_Text RightAmountText;

        /// <summary>
        /// Sets the view with the proper data
        /// </summary>
        protected override void ApplyDataEntry(ScrollListDialogScrollerVO dataEntry, int index)
        {
            // Stays true unless at least one left-side value is non-empty and has a view to go
            // into; the left holder is then shown only if something was written.
            bool setEmptyDataResult = true;

            if (!string.IsNullOrEmpty(dataEntry.LeftIconName) && LeftImage != null)
            {
                SpriteService.ApplySprite(dataEntry.LeftIconName, ref LeftImage, true, null, null);
                setEmptyDataResult = false;
            }

            if (!string.IsNullOrEmpty(dataEntry.LeftLocalizedText) && LeftText != null)
            {
                LeftText.text = dataEntry.LeftLocalizedText;
                setEmptyDataResult = false;
            }

            if (!string.IsNullOrEmpty(dataEntry.LeftIconAmountText) && LeftAmountText != null)
            {
                LeftAmountText.text = dataEntry.LeftIconAmountText;
                setEmptyDataResult = false;
            }

            LeftItemHolder.SetActive(!setEmptyDataResult);


            // Reset so the right slot is judged on its own data. A row holding the odd final item
            // of the list has all right-side fields empty and ends with the right holder hidden.
            setEmptyDataResult = true;

            if (!string.IsNullOrEmpty(dataEntry.RightIconName) && RightImage != null)
            {
                SpriteService.ApplySprite(dataEntry.RightIconName, ref RightImage, true, null, null);
                setEmptyDataResult = false;
            }

            if (!string.IsNullOrEmpty(dataEntry.RightLocalizedText) && RightText != null)
            {
                RightText.text = dataEntry.RightLocalizedText;
                setEmptyDataResult = false;
            }

            if (!string.IsNullOrEmpty(dataEntry.RightIconAmountText) && RightAmountText != null)
            {
                RightAmountText.text = dataEntry.RightIconAmountText;
                setEmptyDataResult = false;
            }


            RightItemHolder.SetActive(!setEmptyDataResult);
        }
    }
}
