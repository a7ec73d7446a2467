namespace PELSALIA.AoK
{
	/// <summary>
	/// Context menu placements with explicit values 0 to 5; Middle is the default.
	/// </summary>
	public enum ContextMenuPosition
	{
		Middle = 0,
		BottomLeft = 1,
		BottomRight = 2,
		BottomMiddle = 3,
		BottomMiddleAndRight = 4,
		MiddleTop = 5,
	}
}
