/*
 * Names anchor layouts numbered 0 to 16: a nine-point grid, three vertical and three horizontal
 * stretch modes, and full stretch.
 */
namespace PELSALIA.AoK
{
	public enum AnchorPresets
	{
		None = 0, // no anchors set
		
		/// <summary>
		/// Values 1 to 9 run row by row, top to bottom and left to right.
		/// </summary>
		TopLeft = 1,
		TopCenter = 2,
		TopRight = 3,
		
		MiddleLeft = 4,
		MiddleCenter = 5,
		MiddleRight = 6,
		
		BottomLeft = 7,
		BottonCenter = 8,
		BottomRight = 9,
		
		VertStretchLeft = 10,
		VertStretchRight = 11,
		VertStretchCenter = 12,
		
		HorStretchTop = 13,
		HorStretchMiddle = 14,
		HorStretchBottom = 15,
		
		StretchAll = 16
	}
}
