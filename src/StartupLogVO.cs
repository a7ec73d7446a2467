/*
 * Startup log record with the event code fixed at 6000.
 */
namespace PELSALIA.AoK
{
	public class StartupLogVO : AExtLogVO
    {
        public StartupLogVO(int subErrorID, string errorText) : base(6000, subErrorID, errorText)
        {
        }
    }
}
