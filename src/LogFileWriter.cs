/*
 * MonoBehaviour holding inspector settings for a log file: a folder under persistentDataPath and a
 * file name, plus a lock object, a resolved path and a logging flag.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    public class LogFileWriter : MonoBehaviour
    {
        [SerializeField, Tooltip("This folder is relative to the Application.persistentDataPath folder")] private string debugFileFolder = "logs";
		[SerializeField, Tooltip("Name of the log file, please add your custom extension (.txt, .dat, .log, etc.")] private string debugFileName = "DebugLogFile.txt";

        private readonly object fileLoggerLock = new object();
		private string debugFilePath;

		private bool IsLogging { get; set; }
	}
}
