using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Dialog Properties for the <see cref="ScrollListDialog" />
    /// </summary>
    public class ScrollListDialogProperties : IUIProperties
    {
        /// <summary>
        /// The title's localized name <see cref="MeadowLocalization" />
        /// </summary>
        public string LocalizedTitle;

        /// <summary>
        /// List of Icon names <see cref="SpriteAtlasNames" />
        /// </summary>
        public IList<string> ItemIconNames;

        /// <summary>
        /// List of Label names <see cref="MeadowLocalization" />
        /// </summary>
        public IList<string> ItemLabelTexts;

        /// <summary>
        /// List of Amounts the items need
        /// </summary>
        public IList<string> ItemAmountTexts;
    }

    /// <summary>
    /// Dialog that opens a scrollable cards list, that is meant to show Icons with Text underneath
    /// </summary>
    public class ScrollListDialog : ADialogView<ScrollListDialogProperties>
    {
        [SerializeField]
        private ScrollListDialogScroller scroller;

        /// <summary>
        /// List that has the data from the dialog
        /// </summary>
        private List<ScrollListDialogScrollerVO> dataList = new List<ScrollListDialogScrollerVO>(0);

        protected override void DialogLoad()
        {
            scroller.Init();
        }
        
        protected override void PropertiesUpdated(ScrollListDialogProperties newProperties)
        {
            dataList = GenerateData(newProperties.ItemIconNames,
                                    newProperties.ItemLabelTexts,
                                    newProperties.ItemAmountTexts);

            // The second argument is passed as -1 to SetData.
            scroller.SetData(dataList, -1);
            SetTitleText(newProperties.LocalizedTitle);
        }

        /// <summary>
        /// Generates the data
        /// </summary>
        private List<ScrollListDialogScrollerVO> GenerateData(IList<string> iconNames, IList<string> labelTexts, IList<string> amountTexts)
        {
            // The field list is cleared and returned, so the same instance is reused across
            // updates rather than a new list being built.
            dataList.Clear();

            // With all three lists empty the dialog shows no rows.
            if (iconNames.Count == 0 && labelTexts.Count == 0 && amountTexts.Count == 0)
            {
                return dataList;
            }

            ScrollListDialogScrollerVO scrollListVo = null;
            // Only the icon list's count drives the loop; the label and amount lists must be at
            // least as long or indexing throws.
            int length = iconNames.Count;
            for (int i = 0; i < length; i++)
            {
                // Items are packed two per row: even indices start a new row on the left, odd
                // indices fill its right side. For five items, rows are (0,1), (2,3), (4,-).
                if (i % 2 == 0) //IsLeftItem
                {
                    scrollListVo = new ScrollListDialogScrollerVO()
                                   {
                                       LeftIconName = iconNames[i]
                                     , LeftLocalizedText = labelTexts[i]
                                     , LeftIconAmountText = amountTexts[i]
                                   };
                }
                else
                {
                    if (scrollListVo != null)
                    {
                        scrollListVo.RightIconName = iconNames[i];
                        scrollListVo.RightLocalizedText = labelTexts[i];
                        scrollListVo.RightIconAmountText = amountTexts[i];

                        // A row is added only once its right side is filled, so a lone left item
                        // is added after the loop.
                        dataList.Add(scrollListVo);
                    }
                }
            }

            // Add last item if missing
            if (length % 2 != 0)
            {
                // With an odd count the last row holds only a left item; its right fields stay
                // null, and the cell view hides that side.
                dataList.Add(scrollListVo);
            }

            return dataList;
        }
    }
}
