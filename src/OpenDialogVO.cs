namespace PELSALIA.AoK
{
    /// <summary>
    /// Request to open a dialog through UIService.OpenDialog; the service copies it into a
    /// DialogData for the DialogModel.
    /// </summary>
    public class OpenDialogVO
    {
        public readonly ScreenIdentifier ScreenId;
        public readonly IUIProperties Properties;
        public readonly DialogPriority Prio;
        public readonly string DefinitionOverwrite;

        public OpenDialogVO(ScreenIdentifier identifier, IUIProperties data = null, DialogPriority priority = DialogPriority.Enqueue, string definitionOverwrite = null)
        {
            ScreenId = identifier;
            Properties = data;
            Prio = priority;
            DefinitionOverwrite = definitionOverwrite;
        }

        public OpenDialogVO(ScreenIdentifier identifier, DialogPriority priority) : this(identifier, null, priority)
        {
        }
    }
}
