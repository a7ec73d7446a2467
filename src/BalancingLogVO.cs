/*
 * Balancing log record with the event code fixed at 7000.
 */
namespace PELSALIA.AoK
{
	public class BalancingLogVO : AExtLogVO
    {
        public BalancingLogVO(int subErrorID, string errorText) : base(7000, subErrorID, errorText)
        {
        }
    }
}
