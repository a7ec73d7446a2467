namespace PELSALIA.AoK
{
    using System;

    /// <summary>
    /// List of the coop chat messages in the chat tab.
    /// </summary>
    [Serializable]
    public class CoopChatScrollerController : AEnhancedScrollerController<CoopChatCellView, CoopChatEntry>
    {
        /// <summary>
        /// Cells need nothing beyond their message.
        /// </summary>
        protected override void SetAdditionalDataToView(CoopChatCellView cellView)
        {
        }
    }
}
