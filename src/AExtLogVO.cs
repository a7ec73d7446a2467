/*
 * Builds the form payload of one external log record. The constructor fills a WWWForm with the
 * event and sub-error codes, the error text, device and build values, and the current stack trace,
 * so each record carries its context from the moment it is created. Subclasses then append their
 * own fields, and a sender can add more through AddLogValue before posting LogData.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    public abstract class AExtLogVO
    {
        public WWWForm LogData { get; }

        public string ErrorText { get; }

        public int SubErrorID { get; protected set; }

        protected AExtLogVO(int eventId, int subErrorID, string errorText = "")
        {
            SubErrorID = subErrorID;
            // ErrorText joins the codes and the text; for example, event 3000, sub-error 12 and
            // "timeout" give "3000/12: timeout", which ToString also returns.
            ErrorText = $"{eventId}/{subErrorID}: {errorText}";
            LogData = new WWWForm();
            // Zero codes are left out of the form, so a subclass that passes 0, as GenericLogVO
            // does, can add these fields itself once.
            if (eventId != 0)
            {
                LogData.AddField("eventId", eventId);
            }
            
            if(subErrorID!=0)
            {
                LogData.AddField("subErrorId", subErrorID);
            }

            LogData.AddField("errorText", errorText);
            AddCommonValues();
        }

        private void AddCommonValues()
        {
            LogData.AddField("gameId", (int)EnvironmentModel.GameId);
            LogData.AddField("clientVersion", Application.version);
            LogData.AddField("deviceType", SystemInfo.deviceModel);
            LogData.AddField("isDebugVersion", Debug.isDebugBuild.ToString());
            LogData.AddField("cpu", SystemInfo.processorType);
            LogData.AddField("gpu", SystemInfo.graphicsDeviceName);
            LogData.AddField("gpu_mem", SystemInfo.graphicsMemorySize);
            LogData.AddField("mem_size", SystemInfo.systemMemorySize);
            LogData.AddField("os", SystemInfo.operatingSystem);
            LogData.AddField("stackTrace", Environment.StackTrace);
            LogData.AddField("platform", DeviceInfoModel.GetPlatformType().ToString());
        }

        public void AddLogValue(string key, string value)
        {
            if (value == null)
            {
                // Cannot add NULL POST value
                value = string.Empty;
            }

            LogData.AddField(key, value);
        }

        public override string ToString()
        {
            return ErrorText;
        }
    }
}
