/*
 * Loads audio asset bundles on demand and routes playback requests to the scene's AudioController,
 * gated by the music and interaction-sound flags in AudioModel. Initialize must run before the
 * playback methods, because it fetches the controller they all use and copies both settings into
 * AudioModel. Music and interaction sounds each keep a bundle name and a loaded collection in
 * AudioModel. A request that finds no collection starts an asynchronous bundle load instead of
 * playing. Turning a setting off drops its collection and unloads its bundle.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class AudioService
    {
        /// <summary> Even if Music is deactivated, AudioController stays in the scene and is loaded right at the beginning of a game </summary>
        private static AudioController audioController;

        /// <summary>
        /// The static constructor runs before the first access to any member, so settings changes
        /// are only observed once something has touched AudioService.
        /// </summary>
        static AudioService() => SettingsService.SettingChanged += OnGameSettingsChanged;

        public static IPromise Initialize()
        {
            LoadingService.SetCurrentState(InitializationStep.Audio);
            // The promise is resolved before it is returned, so anything chained on it continues
            // at once.
            Promise promise = new Promise();
            audioController = SceneInfoService.Get<AudioController>();
            AudioModel.IsMusicActive = SettingsService.GetSetting(GameSettings.SettingsMusic);
            AudioModel.IsInteractionActive = SettingsService.GetSetting(GameSettings.SettingsInteractionSound);
            promise.Resolve();
            return promise;
        }

        /// <summary> Start the Music if Music is Active, else skip </summary>
        public static void StartMusic()
        {
            // With music off nothing is loaded or played, so a disabled setting never pulls in the
            // music bundle.
            if (AudioModel.IsMusicActive == false)
            {
                return;
            }

            if (AudioModel.MusicCollection)
            {
                audioController.StartMusic();
            }
            else
            {
                // With no collection loaded yet, playback is deferred: StartMusic is handed to the
                // loader and runs only after the bundle has loaded and its clips have reached the
                // controller.
                System.Action method = audioController.StartMusic;
                LoadMusicCollection(method);
            }
        }

        private static void LoadMusicCollection(System.Action success = null)
        {
            string musicBundle = AudioModel.MusicCollectionName;
            // A null or empty name means no collection has been named, so nothing loads and
            // success is never invoked.
            if (string.IsNullOrEmpty(musicBundle))
            {
                return;
            }
            AssetBundleService.Get<ScriptableObject>(musicBundle)
                .Then(obj =>
                {
                    AudioCollection collection = obj as AudioCollection;
                    // An asset that is not an AudioCollection is logged and ignored, and
                    // MusicCollection stays empty, so the next StartMusic tries the load again.
                    if (collection == null)
                    {
                        GGLog.LogError("Can't get the correct AudioCollection", LogMessageType.Audio);
                        return;
                    }
                    // Clips reach the controller before the collection is stored and before
                    // success runs, so a deferred StartMusic already finds them.
                    audioController.SetMusicClips(collection.AudioFiles);
                    AudioModel.MusicCollection = collection;
                    success.Dispatch();
                       
                }, exception => GGLog.LogError(exception.Message, LogMessageType.Audio));
        }

        /// <summary> Stopping the Music </summary>
        public static void StopMusic() => audioController.StopMusic();


        /// <summary>  Setting the Volume Level differently </summary>
        public static void SetMusicVolume(float newVolume) => audioController.SetMusicVolume(newVolume);

        private static void LoadInteractionSounds(System.Action success = null)
        {
            string bundle = AudioModel.InteractionCollectionName;
            if (string.IsNullOrEmpty(bundle))
            {
                return;
            }
            AssetBundleService.Get<ScriptableObject>(bundle)
                .Then(obj =>
                {
                    InteractionSoundsConfiguration collection = obj as InteractionSoundsConfiguration;
                    if (collection == null)
                    {
                        GGLog.LogError("Can't get the correct AudioCollection", LogMessageType.Audio);
                        return;
                    }
                    audioController.SetInteractionSoundConfiguration(collection);
                    AudioModel.InteractionCollection = collection;
                    success.Dispatch();

                }, exception => GGLog.LogError(exception.Message, LogMessageType.Audio));
        }

        /// <summary> Accessing the audio controller to play a interaction sound.
        /// However it will do nothing if the Interactions are deactivated in the settings </summary>
        public static void PlayInteractionSound(InteractionSoundType interactionSoundType)
        {
            if (AudioModel.IsInteractionActive == false)
            {
                return;
            }

            // If the configuration is not loaded yet, this call only starts the load and the
            // requested sound is not played; later calls play once the configuration is stored.
            if (AudioModel.InteractionCollection)
            {
                audioController.PlayInteractionSound(interactionSoundType);
            }
            else
            {
                LoadInteractionSounds();
            }
        }

        public static void PlayLoopSfx(InteractionSoundType interactionSoundType, float delay = 0f, bool withFade = false)
        {
            if (AudioModel.IsInteractionActive == false)
            {
                return;
            }

            if (AudioModel.InteractionCollection)
            {
                audioController.PlayLoopSfx(interactionSoundType, delay, withFade);
            }
            else
            {
                LoadInteractionSounds();
            }
        }

        public static void StopLoopSfx(bool withFade = false) => audioController.StopLoopSfx(withFade);

        /// <summary>
        /// Each kind is handled only when its name changes: the old bundle is unloaded, the new
        /// name is stored, the collection is cleared, and the new bundle loads at once only if that
        /// kind is enabled. For example, switching music from bundle A to B while music is off
        /// unloads A and leaves B for the next StartMusic. This path passes no callback, so music
        /// is not started from here.
        /// </summary>
        public static void SetCollection(string musicCollection, string interactionCollection = "InteractionSoundsConfiguration")
        {
            // unload old collections
            if (AudioModel.MusicCollectionName != musicCollection)
            {
                UnloadBundle(AudioModel.MusicCollectionName);
                AudioModel.MusicCollectionName = musicCollection;
                AudioModel.MusicCollection = null;
                if (AudioModel.IsMusicActive)
                {
                    LoadMusicCollection();
                }
            }

            if (AudioModel.InteractionCollectionName != interactionCollection)
            {
                UnloadBundle(AudioModel.InteractionCollectionName);
                AudioModel.InteractionCollectionName = interactionCollection;
                AudioModel.InteractionCollection = null;
                if (AudioModel.IsInteractionActive)
                {
                    LoadInteractionSounds();
                }
            }
        }


        /// <summary> Callback Method for Game Settings that affects the Audio i.e.
        /// Music and Interaction</summary>
        private static void OnGameSettingsChanged(GameSettings settings, bool value)
        {
            // Only the music and interaction-sound settings are handled; any other setting returns
            // through default.
            if (value)
            {
                switch (settings)
                {
                    case GameSettings.SettingsMusic:
                        AudioModel.IsMusicActive = true;
                        StartMusic();
                        break;
                    case GameSettings.SettingsInteractionSound:
                        AudioModel.IsInteractionActive = true;
                        // Enabling interaction sounds loads their configuration right away, so a
                        // later tap can play without waiting for a load.
                        LoadInteractionSounds();
                        break;
                    default: return;
                }
            }
            else
            {
                switch (settings)
                {
                    case GameSettings.SettingsMusic:
                        AudioModel.IsMusicActive = false;
                        // Clearing the collection makes the next StartMusic reload the bundle
                        // instead of using the unloaded asset.
                        AudioModel.MusicCollection = null;
                        UnloadBundle(AudioModel.MusicCollectionName);
                        StopMusic();
                        break;
                    case GameSettings.SettingsInteractionSound:
                        AudioModel.IsInteractionActive = false;
                        AudioModel.InteractionCollection = null;
                        UnloadBundle(AudioModel.InteractionCollectionName);
                        break;
                    default: return;
                }
            }
        }

        private static void UnloadBundle(string bundleName)
        {
            if (string.IsNullOrEmpty(bundleName))
            {
                return;
            }
            AssetBundleService.UnloadBundle(bundleName);
        }
    }
}
