/*
 * Log configuration whose constructor turns every message type on.
 */
namespace PELSALIA.AoK
{
	public class DefaultLogConfiguration : LogConfiguration
	{
		public DefaultLogConfiguration()
		{
			SetAll(true);
		}
	}
}
