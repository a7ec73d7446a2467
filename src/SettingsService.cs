using System;
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{ 
    /// <summary>
    /// Class to control all of the game's settings
    /// </summary>
    public static class SettingsModel
    {
        private static readonly Dictionary<GameSettings, bool> currentSettings = new Dictionary<GameSettings, bool>();

        /// <summary>
        /// Event to be used when a setting has changed.
        /// </summary>
        public static event Action<GameSettings, bool> SettingChanged;

        /// <summary>
        /// This sets a certain setting to a certain value
        /// </summary>
        public static void SetSetting(GameSettings setting, bool vo)
        {
            // An existing key is overwritten and a new one added, so each setting holds exactly
            // one value.
            if (currentSettings.ContainsKey(setting))
            {
                currentSettings[setting] = vo;
            }
            else
            {
                currentSettings.Add(setting, vo);
            }
            
            // Dispatch goes out on every set, even when the value is unchanged.
            SettingChanged.Dispatch(setting, vo);
        }
        
        /// <summary>
        /// Retrieves the value of a boolean setting
        /// </summary>
        public static bool GetSetting(GameSettings setting)
        {
            // An unknown setting reads as true, matching the default of 1 used when loading.
            return !currentSettings.ContainsKey(setting) || currentSettings[setting];
        }

        /// <summary>
        /// Retrieves all settings saved in the dictionary
        /// </summary>
        public static Dictionary<GameSettings, bool> GetAllSettings()
        {
            // The live dictionary is returned, so callers can change stored settings without any
            // SettingChanged event.
            return currentSettings;
        }
    }
    
    /// <summary>
    /// Main interface to deal with settings
    /// </summary>
    public static class SettingsService
    {
        #region Service Structure

        /// <summary>
        /// Registers all event listeners.
        /// </summary>
        static SettingsService()
        {
            // The static constructor runs on first use of the class, so sleep falls back to the
            // system setting before anything else touches settings.
            SleepTimeOut = SleepTimeout.SystemSetting;
            
            // Model changes are re-raised through this service's own event, so listeners can
            // subscribe here without touching the model.
            SettingsModel.SettingChanged += OnSettingChanged;
            
            // Setting our System events
            UnityEventHook.Paused += OnPaused;
            // Settings are written on both pause and quit, since mobile apps may be killed while
            // paused without a quit event.
            UnityEventHook.Quitting += OnQuit;
        }

        #endregion

        #region Service

        /// <summary>
        /// This Event is dispatched when a settings is changed
        /// </summary>
        public static event Action<GameSettings, bool> SettingChanged;
        
        /// <summary>
        /// Initializes the SettingsService
        /// </summary>
        public static IPromise Initialize()
        {
            LoadingService.SetCurrentState(InitializationStep.Settings);
            Promise promise = new Promise();
            
            // Loading is synchronous, so the promise is already resolved when returned.
            LoadSettings();
            promise.Resolve();
            return promise;
        }

        /// <summary>
        /// This is called when the game quits
        /// </summary>
        private static void OnQuit()
        {
            SaveCurrentSettings();
        }
        
        /// <summary>
        /// This is called when the game is paused
        /// </summary>
        private static void OnPaused(float timeSinceStartup)
        {
            SaveCurrentSettings();
        }
        
        /// <summary>
        /// This method is called after the model has dispatched a setting that has changed
        /// </summary>
        private static void OnSettingChanged(GameSettings settings, bool value)
        {
            SettingChanged.Dispatch(settings, value);
        }

        /// <summary>
        /// Sets the setting on the Model
        /// </summary>
        /// <param name="setting">Setting to change</param>
        /// <param name="value">Value of the setting. TRUE or FALSE.</param>
        public static void SetSetting(GameSettings setting, bool value)
        {
            SettingsModel.SetSetting(setting, value);
        }

        /// <summary>
        /// Gets the setting from the Model
        /// </summary>
        /// <param name="setting">Setting to search for</param>
        /// <returns>The value of the given setting. TRUE or FALSE.</returns>
        public static bool GetSetting(GameSettings setting)
        {
            return SettingsModel.GetSetting(setting);
        }

        /// <summary>
        /// Update de PlayerPrefs with the new settings data.
        /// </summary>
        public static void SaveCurrentSettings()
        {
            Dictionary<GameSettings, bool> allSettings = SettingsModel.GetAllSettings();
            foreach (KeyValuePair<GameSettings, bool> setting in allSettings)
            {
                // Each setting is stored under its enum name as 1 or 0; renaming an enum member
                // loses its saved value, which then reads as the default.
                PlayerPrefs.SetInt(setting.Key.ToString(), Convert.ToInt32(setting.Value));
            }
        }


        /// <summary>
        /// Reads from the playerPrefs and loads the stored settings
        /// </summary>
        static void LoadSettings()
        {
            string[] settingsNames = Enum.GetNames(typeof(GameSettings));
            foreach (string settingsName in settingsNames)
            {
                // Every enum member is set at load, so all settings exist in the model afterwards;
                // missing keys default to 1, so true. Each set fires SettingChanged.
                SetSetting(settingsName.ToEnum<GameSettings>(), Convert.ToBoolean(PlayerPrefs.GetInt(settingsName, 1)));
            }
        }

        /// <summary>
        /// Defines the timeOut of the device's sleep mode
        /// </summary>
        static int SleepTimeOut
        {
            // Only a setter exists; the sleep timeout is written but never read here.
            set => Screen.sleepTimeout = value;
        }

        #endregion
    }
}
