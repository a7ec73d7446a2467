namespace PELSALIA.AoK
{
	/// <summary>
	/// Tab indices of the quest dialog: the main quests first, then the event quests.
	/// </summary>
	public enum QuestDialogTabType
	{
		Quests = 0,
		Events = 1,
	}
}
