/*
 * Shows a foreground confirmation dialog with a localized header, no close button and a body
 * naming the failed command id and status code. Nothing is shown while a tutorial or teaching
 * session is active.
 */
using UnityEngine;
using PELSALIA.AoK.Generated.Protobuf;
        
namespace PELSALIA.AoK
{
    public static class ErrorDialogUtils
    {
        public static void ShowErrorDialog(int commandId, StatusCode statusCode)
        {
            if(TutorialService.IsTutorialOrTeachingActive)
                return;
            var properties = new ConfirmationDialogProperties
            {
                HeaderText              = Core.Localization.Localize.Text("alert_anErrorOccurred_title"),
                IsCloseButtonVisible    = false,
                BodyText                = string.Format("CommandId: {0} \r\nStatusType: {1}", commandId, statusCode)
            };

            // The status code text is part of the ScreenIdentifier, so different codes get
            // distinct identifiers while repeats of one code share one.
            UIService.OpenDialog(
                new OpenDialogVO(new ScreenIdentifier("ConfirmationDialog", statusCode.ToString()), properties,
                    DialogPriority.Foreground));
        }
    }
}
