/*
 * Log record for Unity log messages. The base gets zero codes, so ErrorText starts with "0/0: "
 * and this constructor adds both codes itself.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    public class GenericLogVO : AExtLogVO
    {
        public GenericLogVO(LogType logType,LogMessageType messageType, string errorText) : base(0, 0, errorText)
        {
            int logTypeCode = 0;
            if (logType == LogType.Exception)
            {
                logTypeCode = 1300;
            }
            else if (logType == LogType.Error)
            {
                logTypeCode = 1200;
            }
            else if (logType == LogType.Warning)
            {
                logTypeCode = 1100;
            }

            // The event code is 1300, 1200 or 1100 for an exception, error or warning, and 0
            // otherwise; for example, Error with a message type of value 5 gives sub-error 1205.
            SubErrorID = logTypeCode + (int)messageType;
            LogData.AddField("eventId", logTypeCode);
            LogData.AddField("subErrorId", logTypeCode + (int)messageType);
        }
    }
}
