namespace PELSALIA.AoK
{
    /// <summary>
    /// Dialog frame of the quest window: shows its content (QuestDialogContent) and hands it the
    /// properties, whose TabIndex picks the quest category there. Opened without a tab (-1, as the
    /// advisor's level help does), it shows the main quests.
    /// </summary>
    public sealed class QuestDialog : ADialogView<QuestDialogProperties>
    {
        protected override void PropertiesUpdated(QuestDialogProperties newProperties)
        {
            if (newProperties.TabIndex < 0)
            {
                newProperties.TabIndex = (int)QuestDialogTabType.Quests;
            }

            contentWidget.ShowCurrentContent();
            base.PropertiesUpdated(newProperties);
        }
    }
}
