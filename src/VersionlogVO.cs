/*
 * Version log record with the event code fixed at 4000.
 */
namespace PELSALIA.AoK
{
	public class VersionLogVO : AExtLogVO
    {
        public VersionLogVO(int subErrorID, string errorText) : base(4000, subErrorID, errorText)
        {
        }
    }
}
