/*
 * Routes log, warning and error messages to optional callbacks, and each method does nothing when
 * its callback is null. Each read of Unity builds a new instance wired to Debug.Log,
 * Debug.LogWarning and Debug.LogError.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
  public class AssetBundleLogSetup 
  {
    public static AssetBundleLogSetup Unity => new AssetBundleLogSetup
      {LogCallback = Debug.Log, WarningCallback = Debug.LogWarning, ErrorCallback = Debug.LogError};

    public System.Action<string> LogCallback;
    public System.Action<string> WarningCallback;
    public System.Action<string> ErrorCallback;

    public void Log(string message)
    {
      if (LogCallback == null) return;
      LogCallback(message);
    }

    public void Warning(string message)
    {
      if (WarningCallback == null) return;
      WarningCallback(message);
    }

    public void Error(string message)
    {
      if (ErrorCallback == null) return;
      ErrorCallback(message);
    }
  }
}
