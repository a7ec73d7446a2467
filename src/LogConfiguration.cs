/*
 * Stores an on/off flag per LogMessageType in a serializable dictionary, so it can be edited and
 * saved as a Unity asset. Types without an entry read as enabled, and SetAll writes an entry for
 * every enum value.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Serializable]
    public class LogConfiguration : ScriptableObject
	{
        [Serializable]
        public class LogConfigurationDictionary : ASerializableDictionary<LogMessageType, bool> { }

		[SerializeField] LogConfigurationDictionary logMessageTypeConfigDictionary =
			new LogConfigurationDictionary();

		public bool this[LogMessageType type]
		{
			get
			{
				if (!logMessageTypeConfigDictionary.TryGetValue(type, out bool enabled))
				{
					// always show messages by default
					return true;
				}

				return enabled;
			}

			set
			{
				logMessageTypeConfigDictionary[type] = value;
			}
		}

		public void SetAll(bool enabled)
		{
			var vals = Enum.GetValues(typeof(LogMessageType));

			foreach (LogMessageType type in vals)
			{
				logMessageTypeConfigDictionary[type] = enabled;
			}
		}
	}
}
