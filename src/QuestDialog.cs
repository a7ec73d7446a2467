namespace PELSALIA.AoK
{
    /// <summary>
    /// Dialog frame of the quest window: shows its content (QuestDialogContent) and hands it the
    /// properties, whose TabIndex picks the quest category there.
    /// </summary>
    public sealed class QuestDialog : ADialogView<QuestDialogProperties>
    {
        protected override void PropertiesUpdated(QuestDialogProperties newProperties)
        {
            contentWidget.ShowCurrentContent();
            base.PropertiesUpdated(newProperties);
        }
    }
}
