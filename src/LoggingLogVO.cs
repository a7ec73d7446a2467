/*
 * Logging-system log record with the event code fixed at 8000.
 */
namespace PELSALIA.AoK
{
	public class LoggingLogVO : AExtLogVO
    {
        public LoggingLogVO(int subErrorID, string errorText) : base(8000, subErrorID, errorText)
        {
        }
    }
}
