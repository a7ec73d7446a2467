/*
 * Date and time formatting styles; Default is 0.
 */
namespace PELSALIA.AoK
{
	public enum FarmFormatterDateTimeType
	{
		Default = 0,
		LongTime,
		LongDate,
		ShortTime,
		ShortDate
	}
}
