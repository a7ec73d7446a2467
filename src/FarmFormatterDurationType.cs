/*
 * Duration formatting styles: one exact long form and two vague forms.
 */
namespace PELSALIA.AoK
{
	public enum FarmFormatterDurationType
	{
		LongTimeExact = 0,
		LongTimeVague,
		ShortTimeVague,
	}
}
