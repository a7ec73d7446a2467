using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Scroller cell holding a row of profile pictures; each widget is told its index in the row.
    /// </summary>
    public class ChooseProfilePictureCellView : AEnhancedScrollerCellView<ChooseProfilePictureVO>
    {
        public Action<ChooseProfilePictureVO> ItemClicked;

        [SerializeField] private SelectObjectWidget[] pictures;

        protected void Awake()
        {
            for (int i = 0; i < pictures.Length; i++)
            {
                pictures[i].Setup(i);
                pictures[i].ItemClicked += OnPictureClicked;
            }
        }

        protected void OnDestroy()
        {
            foreach (SelectObjectWidget picture in pictures)
            {
                picture.ItemClicked -= OnPictureClicked;
                picture.Destroy();
            }
        }

        protected override void ApplyDataEntry(ChooseProfilePictureVO dataEntry, int index)
        {
            // A null entry hides the slot of a partly filled last row.
            SelectObjectWidget picture = pictures[index];
            picture.SetActive(dataEntry != null);
            if (dataEntry != null)
            {
                picture.SetIcon(dataEntry.PictureAssetName);
                picture.IsLocked(dataEntry.IsLocked);
                picture.SetSelection(dataEntry.IsSelected);
            }
        }

        private void OnPictureClicked(int index)
        {
            ItemClicked?.Invoke(oldDataSet[index]);
        }
    }
}
