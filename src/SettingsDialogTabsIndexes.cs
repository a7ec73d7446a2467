namespace PELSALIA.AoK
{
	/// <summary>
	/// Indices of the settings dialog's contents (its tabs), in the order of the dialog's contents
	/// array.
	/// </summary>
	public enum SettingsDialogTabsIndexes
	{
		GeneralContent = 0,
		AccountContent = 1,
		BlogContent = 2,
	}
}
