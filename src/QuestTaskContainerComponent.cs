namespace PELSALIA.AoK
{
    /// <summary>
    /// Container for tasks dynamically added to scroll container in scroll view.
    /// </summary>
    public class QuestTaskContainerComponent : ASelfManagingUIContainer<QuestTaskComponent, IQuestTask>
    {
        /// <summary>
        /// Each pooled task row is filled from its task data.
        /// </summary>
        protected override void SetupComponent(QuestTaskComponent component, IQuestTask vo)
        {
            component.Setup(vo);
        }
    }
}
