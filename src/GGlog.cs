/*
 * Static logging front end with two outputs: time-stamped, tinted messages to the Unity console,
 * and log records passed to an external callback. The console path filters by message type through
 * a LogConfiguration that is loaded lazily from Resources, though errors always print. The
 * external path needs SplunkConnect first and honours the runtime on/off switch. CheckLogThreshold
 * and sentLogMap limit how often each sub error id is sent. ActivateUnitySplunkLog also routes
 * Unity's own warnings, errors and exceptions into the external path. The string overloads of
 * LogError and LogWarning feed only the external path.
 */
#define FORCE_LOGS

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace PELSALIA.AoK
{
    public static class GGLog
    {
        private const string NewLine = "\n";
        
        private static System.Action<AExtLogVO> sendExtLogMesssageCallback;
        
        private static LogConfiguration internalConfig;
        /// <summary>
        /// Created on first access, so Resources is not read until a message needs filtering or
        /// SetAll is called.
        /// </summary>
        private static LogConfiguration Config
        {
            get
            {
                if (internalConfig == null)
                {
                    internalConfig = GetCustomConfig();
                }
                return internalConfig;
            }
        }

        public static AssetBundleLogSetup CreateAssetBundleLogSetup(LogMessageType messageType)
        {
            // Plain messages from asset bundle handling are discarded. Warnings and errors go to
            // the matching GGLog methods with the given message type.
            return new AssetBundleLogSetup
            {
                LogCallback = (s) => { },
                WarningCallback = (s) => LogWarning(s, messageType),
                ErrorCallback = (s) => LogError(s, messageType)
            };
        }

        public static void ActivateUnitySplunkLog()
        {
            // Removing the handler before adding it keeps a single subscription, even when this is
            // called repeatedly.
            Application.logMessageReceived -= ApplicationOnLogMessageReceived;
            Application.logMessageReceived += ApplicationOnLogMessageReceived;
        }

        private static void ApplicationOnLogMessageReceived(string message, string stackTrace, LogType type)
		{
            if(sendExtLogMesssageCallback != null)
            {
                // Only warnings, errors and exceptions are forwarded; plain logs and asserts are
                // dropped. Nothing is forwarded before SplunkConnect sets the callback.
                if (type == LogType.Log || type == LogType.Assert) return;

                SplunkLog(new GenericLogVO(type, LogMessageType.Unity, "Condition: " + message + "\n\r StackTrace: " + stackTrace));
            }
		}

        public static void SplunkConnect(System.Action<AExtLogVO> callback)
        {
            sendExtLogMesssageCallback = callback;
        }

        private static bool IsMessageAllowed(LogMessageType messageType)
        {
            return Config[messageType];
        }

        /// <summary>
        /// Calls to a Conditional method are kept only where FORCE_LOGS is defined in the calling
        /// file. The define at the top covers the calls made in this file.
        /// </summary>
        [Conditional("FORCE_LOGS")]
        private static void UnityLog(LogType unityLogType, string message, LogMessageType messageType)
        {
            if (unityLogType == LogType.Error || IsMessageAllowed(messageType))
            {
                string typeString;
                bool colorTags = Application.isBatchMode == false;

                if (colorTags)
                {
                    // The tint comes from the enum value. The index is the value divided by two,
                    // so neighbouring pairs of types share a color. Sine, cosine and tangent of
                    // multiples of the index, in radians, shift each channel around 0.75.
                    // ColorToHex receives the color as a Color32, so each channel becomes a byte
                    // written as two hex digits.
                    int index = ((int)messageType) / 2;
                    Color color = new Color(
                        0.75f + Mathf.Sin(index * 30) * 0.25f,
                        0.75f + Mathf.Cos(index * 60) * 0.25f,
                        0.75f + Mathf.Tan(index * 90) * 0.25f);

                    typeString = $"<color=#{ColorToHex(color)}>[{messageType}]</color>";
                }
                else
                {
                    typeString = $"[{messageType}]";
                }

                // The prefix is local time, then the frame count in brackets, then the type tag,
                // in the form HH:mm:ss[frame][Type] followed by a space.
                string timeStamp = $"{DateTime.Now:HH:mm:ss}[{Time.frameCount}]{typeString} ";

                switch (unityLogType)
                {
                    case LogType.Error:
                        Debug.LogError(timeStamp + message + NewLine);
                        break;
                    // Asserts pass the filter but print nothing. Exceptions print only the message
                    // wrapped in a new Exception, without the prefix.
                    case LogType.Assert:
                        break;
                    case LogType.Warning:
                        Debug.LogWarning(timeStamp + message + NewLine);
                        break;
                    case LogType.Log:
                        Debug.Log(timeStamp + message + NewLine);
                        break;
                    case LogType.Exception:
                        Debug.LogException(new Exception(message));
                        break;
                    default:
                        Debug.LogException(new Exception("Unknown log type!"));
                        break;
                }
            }
        }

        private static void SplunkLog(AExtLogVO logVO)
        {
            // A missing runtime configuration counts as active, so early messages still go out. In
            // that case the callback must already be set, or this throws.
            if(Configurations.GameRuntimeConfiguration == null || Configurations.GameRuntimeConfiguration.IsSplunkActive)
            {
                if(sendExtLogMesssageCallback == null)
                    throw new Exception("GGLog Splunk functionality wasn't initialized!");
                
                if(logVO == null)
                    throw new Exception("No AExtLogVo available");

                if (CheckLogThreshold(logVO.SubErrorID, logVO.ErrorText))
                {
                    sendExtLogMesssageCallback(logVO);
                }
            }
        }

        private static readonly Dictionary<int, TrackSplunkLogObject> sentLogMap = new Dictionary<int, TrackSplunkLogObject>();

        /// <summary>
        /// Returns whether a message with this sub error id may be sent now, counting per id. The
        /// first message stores a count of 1. Each later message is allowed while the stored count
        /// is at most the threshold (default 10), and then the count goes up. So eleven messages
        /// pass and the twelfth is refused. The first refusal also sends one notice with id 8001.
        /// Refusals continue until a gap longer than the time slot (default 300 seconds) resets the
        /// count.
        /// </summary>
        private static bool CheckLogThreshold(int subErrorId, string errorText)
        {
            var newLogMessageTimeStamp = DateTime.Now;
            
            if (sentLogMap.ContainsKey(subErrorId))
            {
                var sentLogMessage = sentLogMap[subErrorId];

                var diff = newLogMessageTimeStamp - sentLogMessage.LastLogTimestamp;
                var timeSlotInSeconds = Configurations.GameRuntimeConfiguration != null ? Configurations.GameRuntimeConfiguration.LogTimeslotInSeconds : 300;
                
                if (diff.TotalSeconds > timeSlotInSeconds)
                {
                    sentLogMessage.LogAmount = 0;
                    sentLogMessage.hasReachedThreshold = false;
                }
                
                // The timestamp moves on every call, refused ones included. A reset therefore
                // needs a quiet gap after the last attempt, not after the first message.
                sentLogMessage.LastLogTimestamp = newLogMessageTimeStamp;

                var logThreshold = Configurations.GameRuntimeConfiguration != null ? Configurations.GameRuntimeConfiguration.LogThreshold : 10;
                
                if (sentLogMessage.LogAmount > logThreshold)
                {
                    if (!sentLogMessage.hasReachedThreshold)
                    {
                        var msg = "We have reached the logging threshold for subErrorId: " + subErrorId + " with errorText: " + errorText;
                        sendExtLogMesssageCallback(new LoggingLogVO(8001, msg));
                     
                        sentLogMessage.hasReachedThreshold = true;
                    }

                    return false;
                }
                
                sentLogMessage.LogAmount++;
            }
            else
            {
                sentLogMap.Add(subErrorId, new TrackSplunkLogObject(DateTime.Now, 1));
            }

            return true;
        }

        /// <summary>
        /// Returns a fresh DefaultLogConfiguration instance when Resources holds no
        /// CustomLogConfiguration asset, logging a warning. Config caches the result, so this runs
        /// once.
        /// </summary>
        private static LogConfiguration GetCustomConfig()
        {
            LogConfiguration customConfig = Resources.Load<LogConfiguration>("CustomLogConfiguration");
			if (customConfig != null)
			{
				return customConfig;
			}
			
            var logConfigInfo = new StringBuilder();
            logConfigInfo.Append("No CustomLogConfiguration found at Resources/CustomLogConfiguration");
            logConfigInfo.AppendLine("If you want to customize the GGLogs, simply create a ScriptableObject from LogConfiguration");
            Debug.LogWarning(logConfigInfo);
            return ScriptableObject.CreateInstance<DefaultLogConfiguration>();
        }

        /// <summary>
        /// Changes the cached configuration for every message type. This affects console output
        /// only, and errors print regardless.
        /// </summary>
        public static void EnableAllLogs()
        {
            Config.SetAll(true);
        }

        public static void DisableAllLogs()
        {
            Config.SetAll(false);
        }

        private static string ColorToHex(Color32 color)
        {
            string hex =
                color.r.ToString("X2") +
                color.g.ToString("X2") +
                color.b.ToString("X2");
            return hex;
        }

        [Conditional("FORCE_LOGS")]
        public static void Log(LogType unityType, string message, LogMessageType messageType)
        {
            UnityLog(unityType, message, messageType);
        }

        [Conditional("FORCE_LOGS")]
        public static void Log(LogType unityType, StringBuilder stringBuilder, LogMessageType messageType)
        {
            UnityLog(unityType, stringBuilder.ToString(), messageType);
        }

        [Conditional("FORCE_LOGS")]
        public static void Log(string message, LogMessageType messageType)
        {
            UnityLog(LogType.Log, message, messageType);
        }

        [Conditional("FORCE_LOGS")]
        public static void Log(StringBuilder message, LogMessageType messageType)
        {
            UnityLog(LogType.Log, message.ToString(), messageType);
        }

        /// <summary>
        /// The Unity log type and the message type are ignored here. The record goes straight to
        /// the external path and its threshold check.
        /// </summary>
        public static void Log(LogType unityType, AExtLogVO extLogVO, LogMessageType messageType)
		{
            SplunkLog(extLogVO);
        }

        
        public static void Log(AExtLogVO extLogVO, LogMessageType messageType)
		{
            Log(LogType.Log, extLogVO, messageType);
        }
        
        public static void LogError(string message, LogMessageType messageType)
        {
            SplunkLog(new GenericLogVO(LogType.Error, messageType, "Condition: " + message));
        }

        public static void LogError(AExtLogVO extLogVO, LogMessageType messageType)
        {
            Log(LogType.Error, extLogVO, messageType);
        }
        
        public static void LogWarning(string message, LogMessageType messageType)
        {
            SplunkLog(new GenericLogVO(LogType.Warning, messageType, "Condition: " + message));
        }

        public static void LogWarning(AExtLogVO vo, LogMessageType messageType)
        {
            Log(LogType.Warning, vo, messageType);
        }
    }

    /// <summary>
    /// Per-id counters for CheckLogThreshold. hasReachedThreshold makes sure the threshold notice
    /// goes out once per blocked run.
    /// </summary>
    public class TrackSplunkLogObject
    {
        public DateTime LastLogTimestamp;
        public int LogAmount;
        public bool hasReachedThreshold;

        public TrackSplunkLogObject(DateTime lastLogTimestamp, int logAmount)
        {
            LastLogTimestamp = lastLogTimestamp;
            LogAmount = logAmount;
        }

    }
}
