/*
 * Plain data describing one confirmation dialog. With the defaults, it shows a close button and a
 * single centered confirm button labelled by the "confirm" text id, and both buttons close the
 * dialog when clicked.
 */
using System;
using TMPro;

namespace PELSALIA.AoK
{
    public class ConfirmationDialogProperties : IUIProperties
    {
        public const TextAlignmentOptions InfoDialogBodyTextAlignment = TextAlignmentOptions.Left;
        
        public bool IsCloseButtonVisible = true;
        public bool IsConfirmButtonVisible = true;
        public bool IsCancelButtonVisible;
        public bool IsConfirmButtonClosingDialog = true;
        public bool IsCancelButtonClosingDialog = true;
        public TextAlignmentOptions BodyTextAlignment = TextAlignmentOptions.Center;
        public string ConfirmButtonTextId = "confirm";
        public string CancelButtonTextId = "cancel";
        public string HeaderText;
        public string BodyText;
        public Action ConfirmAction;
        public Action CloseAction;
        public Action CancelAction;
        public bool IsInfoButtonVisible;
        /// <summary>
        /// These are text ids that are localized when the info dialog opens; they matter only when
        /// IsInfoButtonVisible is set.
        /// </summary>
        public string InfoDialogTitleTextId;
        public string InfoDialogBodyTextId;
    }
}
