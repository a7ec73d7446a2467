/*
 * Keeps a local copy of the player's remote preferences and keeps it in step with the server.
 * PlayerPreferencesStorageModel stores values per platform and key.
 * PlayerPreferencesStorageService answers reads with promises, queues writes and removals, and
 * holds changes back while isCurrentlyRequesting is set. Reads made before the first response are
 * parked and resolved when UpdateStorageData installs the server's full data set, and queued
 * changes are sent as one batch after each response. A change of local player ID empties the
 * store, drops queued changes and rejects any reads still waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Use this to store small pieces of information like set settings that should be on both mobile and steam
    /// </summary>
    public static class PlayerPreferencesStorageModel
    {
        /// <summary>
        /// Outer key is the platform enum value as an int; inner key is the preference key.
        /// </summary>
        private static readonly Dictionary<int, Dictionary<string, string>> playerPreferencesDictionary = new Dictionary<int, Dictionary<string, string>>();

        /// <summary>
        /// Set once a full data set is installed and reset by ClearStorage, so reads wait again
        /// until the next response arrives.
        /// </summary>
        public static bool HasReceivedData { get; set; }

        /// <summary>
        /// Returns null when either the platform or the key is absent.
        /// </summary>
        internal static string GetValue(PlayerPreferencesPlatformType platformType, string key)
        {
            int intPlatformType = (int) platformType;
            if (playerPreferencesDictionary.TryGetValue(intPlatformType, out Dictionary<string, string> specificPlatform) && specificPlatform.TryGetValue(key, out string value))
            {
                return value;
            }

            return null;
        }

        internal static void ClearStorage()
        {
            playerPreferencesDictionary.Clear();
            HasReceivedData = false;
        }

        /// <summary>
        /// Creates the platform's dictionary on first use; writing an existing key overwrites its
        /// value.
        /// </summary>
        internal static void AddValue(PlayerPreferencesPlatformType platformType, string key, string value)
        {
            int intPlatformType = (int) platformType;
            if (!playerPreferencesDictionary.TryGetValue(intPlatformType, out Dictionary<string, string> specificPlatform))
            {
                specificPlatform = new Dictionary<string, string>();
                playerPreferencesDictionary[intPlatformType] = specificPlatform;
            }

            specificPlatform[key] = value;
        }

        internal static void PrintAll()
        {
        }
    }

    
    public static class PlayerPreferencesStorageService
    {
        /// <summary>
        /// Subscribes when the class is first used, so player ID changes before that point are not
        /// seen and lastKnownPlayerId stays 0.
        /// </summary>
        static PlayerPreferencesStorageService()
        {
            PlayerService.MyPlayerIdChanged += OnMyPlayerIdChanged;
        }

        /// <summary>
        /// One exception instance is shared by every read that is rejected before a player ID is
        /// known.
        /// </summary>
        private static readonly Exception notInitializedException = new Exception("Player not initialized");
        /// <summary>
        /// Each stored entry is counted as key length plus value length plus 15 (10 + 5) characters
        /// toward the size estimate.
        /// </summary>
        private const int kPlatformWordLength = 10;
        private const int kJsonRowExpectedLength = 5;
        /// <summary>
        /// Size estimate thresholds for the three log levels in LogCharacterLengthHealth.
        /// </summary>
        private const int kHealthLowRiskCharacterLength = 3000;
        private const int kHealthWarningCharacterLength = 6000;
        private const int kHealthCriticalCharacterLength = 12000;
        
        /// <summary>
        /// Reads waiting for the first full data set.
        /// </summary>
        private static readonly List<RequestedPromises> unresolvedPromises = new List<RequestedPromises>();
        /// <summary>
        /// Stays 0 until the first player ID change arrives; reads are rejected while it is 0.
        /// </summary>
        private static long lastKnownPlayerId;
        /// <summary>
        /// Set when a request starts and cleared in HandleResponse or HandleError; while it is set,
        /// changes stay queued.
        /// </summary>
        private static bool isCurrentlyRequesting;
        
        /// <summary>
        /// Changes not yet handed to a request; a batch clears them and a failed batch puts them
        /// back in front.
        /// </summary>
        private static readonly List<PlayerPreferencesParam> additionsNotSent = new List<PlayerPreferencesParam>();
        private static readonly List<PlayerPreferencesKeyParam> removalsNotSent = new List<PlayerPreferencesKeyParam>();
        private class RequestedPromises
        {
            internal readonly PlayerPreferencesPlatformType PlatformType;
            internal readonly string Key;
            internal readonly Promise<string> Promise;

            public RequestedPromises(PlayerPreferencesPlatformType platformType, string key, Promise<string> promise)
            {
                PlatformType = platformType;
                Key = key;
                Promise = promise;
            }
        }

        /// <summary>
        /// lastKnownPlayerId is updated and the promise list is copied and cleared before the
        /// rejections run, so a callback that reads again is parked for the new player and does not
        /// modify the list being iterated.
        /// </summary>
        private static void OnMyPlayerIdChanged(long playerId)
        {
            if (lastKnownPlayerId != playerId)
            {
                //The player has changed we need to clear our store, close open promises. And clear non sent changes
                Exception changedPlayerException = new Exception("PlayerId has changed");
                PlayerPreferencesStorageModel.ClearStorage();
                additionsNotSent.Clear();
                removalsNotSent.Clear();
                List<RequestedPromises> rejectedPromises = new List<RequestedPromises>(unresolvedPromises);
                unresolvedPromises.Clear();
                
                lastKnownPlayerId = playerId;
                foreach (RequestedPromises requestedPromise in rejectedPromises)
                {
                    requestedPromise.Promise.Reject(changedPlayerException);
                }
            }
        }
        
        /// <summary>
        /// All three public methods use the mobile platform slot only.
        /// </summary>
        public static IPromise<string> GetValueForKey(string key)
        {
            const PlayerPreferencesPlatformType platform = PlayerPreferencesPlatformType.PlatMobile;
            return GetPlatformValueForKey(platform, key);
        }

        public static void AddOrReplaceValue(string key, string value)
        {
            const PlayerPreferencesPlatformType platform = PlayerPreferencesPlatformType.PlatMobile;
            
            AddOrReplacePlatformValue(platform, key, value);
        }

        public static void RemoveValue(string key)
        {
            const PlayerPreferencesPlatformType platform = PlayerPreferencesPlatformType.PlatMobile;
            
            RemovePlatformValue(platform, key);
        }
        
        /// <summary>
        /// Replaces the store with the server's complete data set rather than merging. Example size
        /// estimate: a 5-character key and a 20-character value count 5 + 20 + 15 = 40.
        /// </summary>
        public static void UpdateStorageData(IEnumerable<PlayerPreferencesParam> completeStorageData)
        {
            //Test health is not at max
            int characterHealthCheckCount = 0;
            
            PlayerPreferencesStorageModel.ClearStorage();
            foreach (PlayerPreferencesParam simpleValue in completeStorageData)
            {
                PlayerPreferencesStorageModel.AddValue(simpleValue.Platform, simpleValue.Key, simpleValue.Value);
                characterHealthCheckCount += simpleValue.Key.Length;
                characterHealthCheckCount += simpleValue.Value.Length;
                characterHealthCheckCount += kPlatformWordLength + kJsonRowExpectedLength;
            }
            
            LogCharacterLengthHealth(characterHealthCheckCount);
            
            PlayerPreferencesStorageModel.HasReceivedData = true;

            if(unresolvedPromises.Count == 0) 
                return;
            
            // Copy and clear before resolving, so a resolve callback that reads again sees
            // HasReceivedData set and is answered at once.
            List<RequestedPromises> unresolvedPromisesCopy = new List<RequestedPromises>(unresolvedPromises);
            unresolvedPromises.Clear();
            foreach (RequestedPromises unresolvedPromise in unresolvedPromisesCopy)
            {
                // A key missing from the data resolves to null rather than rejecting.
                string valueString = PlayerPreferencesStorageModel.GetValue(unresolvedPromise.PlatformType, unresolvedPromise.Key);
                unresolvedPromise.Promise.Resolve(valueString);
            }
        }

        /// <summary>
        /// Above 12000 characters logs an error, above 6000 a warning, above 3000 a milder warning,
        /// and at 3000 or fewer nothing; for example, 7000 logs the "Warning!" message.
        /// </summary>
        private static void LogCharacterLengthHealth(int characterHealthCheckCount)
        {
            if (characterHealthCheckCount > kHealthCriticalCharacterLength)
            {
                GGLog.LogError($"Critical!! Stored {characterHealthCheckCount} characters on remote preferences", LogMessageType.Device);
            }
            else if (characterHealthCheckCount > kHealthWarningCharacterLength)
            {
                GGLog.LogWarning($"Warning! Stored {characterHealthCheckCount} characters on remote preferences", LogMessageType.Device);
            }
            else if (characterHealthCheckCount > kHealthLowRiskCharacterLength)
            {
                GGLog.LogWarning($"Stored {characterHealthCheckCount} characters on remote preferences", LogMessageType.Device);
            }
        }

        /// <summary>
        /// Each call appends a new entry, even for a key that is already queued, so duplicates
        /// travel together in the next batch.
        /// </summary>
        private static void AddOrReplacePlatformValue(PlayerPreferencesPlatformType platformType, string key, string value)
        {
            additionsNotSent.Add(new PlayerPreferencesParam()
            {
                Key = key,
                Value = value,
                Platform = platformType
            });
            
            TrySendPreferenceChanges();
        }

        private static void RemovePlatformValue(PlayerPreferencesPlatformType platformType, string key)
        {
            removalsNotSent.Add(new PlayerPreferencesKeyParam()
            {
                Key = key,
                Platform = platformType
            });
            
            TrySendPreferenceChanges();
        }

        /// <summary>
        /// Queues are copied and cleared before sending, so changes made during the request start a
        /// new batch; an empty queue is sent as null, which the server action turns into an empty
        /// list.
        /// </summary>
        private static void TrySendPreferenceChanges()
        {
            if(isCurrentlyRequesting)
                return;
            
            if(additionsNotSent.Count <= 0 && removalsNotSent.Count <= 0)
                return;

            isCurrentlyRequesting = true;
            List<PlayerPreferencesParam> addOrReplaceCopy = null;
            if (additionsNotSent.Count > 0)
            {
                addOrReplaceCopy = new List<PlayerPreferencesParam>(additionsNotSent);
                additionsNotSent.Clear();
            }

            List<PlayerPreferencesKeyParam> removalsCopy = null;
            if (removalsNotSent.Count > 0)
            {
                removalsCopy = new List<PlayerPreferencesKeyParam>(removalsNotSent);
                removalsNotSent.Clear();
            }

            // HandleError runs before the failed copies are reinserted, so changes queued during
            // the failed request may already go out in a new batch without them.
            PlayerPreferencesStorageServerAction.Send(addOrReplaceCopy, removalsCopy, HandleResponse, errorCode =>
            {
                HandleError(errorCode);
                // The failed changes go back before any newer ones and are sent with the next change.
                if (addOrReplaceCopy != null)
                {
                    additionsNotSent.InsertRange(0, addOrReplaceCopy);
                }
                if (removalsCopy != null)
                {
                    removalsNotSent.InsertRange(0, removalsCopy);
                }
            });
        }

        /// <summary>
        /// There are three outcomes: resolve at once from the store when data has arrived, reject
        /// when no player ID is known yet, or park the promise until a response arrives. Only the
        /// first parked read sends a fetch; later ones wait for that same reply.
        /// </summary>
        private static IPromise<string> GetPlatformValueForKey(PlayerPreferencesPlatformType platformType, string key)
        {
            Promise<string> promise = new Promise<string>();
            
            if (PlayerPreferencesStorageModel.HasReceivedData)
            {
                string valueString = PlayerPreferencesStorageModel.GetValue(platformType, key);
                promise.Resolve(valueString);
                return promise;
            }
            //May be not initialized yet
            if (lastKnownPlayerId == default)
            {
                promise.Reject(notInitializedException);
                return promise;
            }

            unresolvedPromises.Add(new RequestedPromises(platformType, key, promise));
            if (unresolvedPromises.Count == 1)
            {
                //Note: Since all commands are of this type we need to set our own locks
                isCurrentlyRequesting = true;
                // Sends a fetch with no changes; its response data is installed through the server
                // action, and this class's HandleResponse then clears the lock.
                PlayerPreferencesStorageServerAction.Send(HandleResponse, HandleError);
            }
            
            return promise;
        }

        /// <summary>
        /// Success callback for both fetches and change batches: it clears the lock and sends any
        /// changes queued in the meantime.
        /// </summary>
        private static void HandleResponse()
        {
            isCurrentlyRequesting = false;
            TrySendPreferenceChanges();
        }
        
        /// <summary>
        /// An error also clears the lock and sends the queue; reads still waiting are rejected.
        /// </summary>
        private static void HandleError(StatusCode errorCode)
        {
            isCurrentlyRequesting = false;
            if (unresolvedPromises.Count > 0)
            {
                // The status code goes into the message of the single exception shared by every
                // rejected read.
                Exception requestFailedException = new Exception($"Player preferences request failed: {errorCode}");
                List<RequestedPromises> failedPromises = new List<RequestedPromises>(unresolvedPromises);
                unresolvedPromises.Clear();
                foreach (RequestedPromises failedPromise in failedPromises)
                {
                    failedPromise.Promise.Reject(requestFailedException);
                }
            }
            TrySendPreferenceChanges();
        }

        public static void PrintAll()
        {
            PlayerPreferencesStorageModel.PrintAll();
        }
    }
}
