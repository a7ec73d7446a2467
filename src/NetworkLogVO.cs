/*
 * Network log record with event code 2000; one constructor also adds the server IP and port.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public class NetworkLogVO : AExtLogVO
    {
        public NetworkLogVO(int subErrorID, string errorText, string serverIP, int serverPort) : base(2000, subErrorID,errorText)
        {
            // A null IP is sent as an empty string.
            AddLogValue("serverIP", serverIP);
            LogData.AddField("serverPort", serverPort);
        }

        public NetworkLogVO(int subErrorID, string errorText) : base(2000, subErrorID, errorText)
        {
        }
    }
}
