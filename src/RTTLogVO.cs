/*
 * Round-trip time log record with event code 2011.
 */
namespace PELSALIA.AoK
{
	using System.Globalization;
	
	public class RTTLogVO : AExtLogVO
    {
        public RTTLogVO(int subErrorID, string playerId, float delay, string errorText = "")
            : base(2011, subErrorID, errorText)
        {
            AddLogValue("playerId", playerId);
            // The invariant culture keeps a dot as the decimal separator, for example 0.25 rather
            // than 0,25.
            AddLogValue("rttDelay", delay.ToString(CultureInfo.InvariantCulture));
        }
    }
}
