/*
 * Assigns sprites to UI Images by name. A sprite comes synchronously from a preloaded set when it
 * is there; otherwise it is loaded through AssetBundleService. Init must finish before ApplySprite
 * runs, because Init builds the name-to-sprite dictionary from a SpritePreloadDefinition, or an
 * empty one if that asset fails to load. Pending loads are tracked per Image so that only the
 * newest request for an Image is applied. Clearing a sprite or assigning one synchronously drops
 * any pending request.
 */
namespace PELSALIA.AoK
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;
    using UnityEngine;
    using UnityEngine.UI;

    public static class SpriteService
    {
        private static readonly Dictionary<Image, SpriteLoadingStatus> lookup = 
            new Dictionary<Image, SpriteLoadingStatus>();

        private static readonly HashSet<string> debugMessage = new HashSet<string>();
        private static bool isInitialized = false;
        private static Promise initPromise = null;
        private static SpritePreloadDefinition spritePreloadDefinition = null;

        private static Dictionary<string, Sprite> preloadedSprites = null;

        /// <summary>
        /// Each call returns a new promise. Once initialization has started, later calls resolve
        /// theirs at once without loading the definition again.
        /// </summary>
        public static IPromise Init()
        {
            initPromise = new Promise();
            if (isInitialized)
            {
                initPromise.Resolve();
                return initPromise;
            }

            isInitialized = true;

            AssetBundleService.Get<SpritePreloadDefinition>("SpritePreloadDefinition")
                .Then(OnDefinitionLoaded, OnDefinitionLoadFailed);

            return initPromise;
        }

        private static void OnDefinitionLoadFailed(System.Exception ex)
        {
            StringBuilder message = new StringBuilder("SpritePreloadDefinition could not be loaded! Exception: ");
            message.Append(ex.Message).Append("; StackTrace: ").Append(ex.StackTrace);
            GGLog.LogWarning(message.ToString(), LogMessageType.Assets);
            // The empty dictionary keeps later lookups working, and the promise still resolves, so
            // startup continues without preloading.
            preloadedSprites = new Dictionary<string, Sprite>();
            initPromise.Resolve();
        }

        private static void OnDefinitionLoaded(SpritePreloadDefinition definition)
        {
            spritePreloadDefinition = definition;
            Sprite[] sprites = spritePreloadDefinition.Sprites;
            // Sprites are keyed by asset name. Names must be unique within the definition, because
            // Dictionary.Add throws on a duplicate key.
            preloadedSprites = new Dictionary<string, Sprite>(sprites.Length);
            for (int i = 0; i < sprites.Length; i++)
            {
                preloadedSprites.Add(sprites[i].name, sprites[i]);
            }

            initPromise.Resolve();
        }

        public static void ApplySprite(string spriteName, ref Image image, bool shouldBeEnabledAfterLoad = true,
            System.Action doneCallback = null, System.Action failCallback = null)
        {
            // An empty name clears the image and cancels any pending load for it. The async
            // callbacks only apply while the image's entry is still in the lookup.
            if (string.IsNullOrEmpty(spriteName))
            {
                image.sprite = null;
                image.Enable(shouldBeEnabledAfterLoad);
                if (lookup.ContainsKey(image))
                {
                    lookup.Remove(image);
                }

                return;
            }

            // A preloaded sprite is applied at once and doneCallback fires; only names missing
            // from the preloaded set fall through to the async path.
            if (ApplySpriteInternal(spriteName, ref image, shouldBeEnabledAfterLoad, doneCallback))
            {
                return;
            }
            
            AddDebugMessage(spriteName);
            
            IPromise<Sprite> spritePromise = AssetBundleService.Get<Sprite>(spriteName);
            SpriteLoadingStatus spriteStatus = new SpriteLoadingStatus
            {
                IsEnabled = shouldBeEnabledAfterLoad,
                Promise = spritePromise, 
                DoneCallback = doneCallback,
                FailCallback = failCallback
            };
            SetSpriteAsyncInternal(image, spriteStatus);
        }

        private static bool ApplySpriteInternal(string spriteName, ref Image image, 
            bool shouldBeEnabledAfterLoad = true,
            System.Action doneCallback = null)
        {
            if (string.IsNullOrEmpty(spriteName))
            {
                image.sprite = null;
                image.Enable(false);
                return true;
            }

            if (preloadedSprites.TryGetValue(spriteName, out Sprite sprite))
            {
                // Removing the entry makes any earlier async request for this image ignore its
                // result.
                lookup.Remove(image);
                image.sprite = sprite;
                image.Enable(shouldBeEnabledAfterLoad);
                doneCallback.Dispatch();
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Calls to this method, including evaluation of their arguments, are compiled out unless
        /// FORCE_LOGS is defined. The HashSet keeps each sprite name only once.
        /// </summary>
        [Conditional("FORCE_LOGS")]
        private static void AddDebugMessage(string spriteName)
        {
            debugMessage.Add(spriteName);
        }

        private static void SetSpriteAsyncInternal(Image image, SpriteLoadingStatus spriteStatus)
        {
            // The indexer replaces any earlier status, so a newer request for the same image
            // supersedes an older one. The image stays disabled until a load settles.
            lookup[image] = spriteStatus;
            image.Enable(false);
            spriteStatus.Promise.Then(sprite =>
                {
                    // The promise comparison drops stale results. If requests A and then B target
                    // one image and A finishes last, A's promise no longer matches B's stored one,
                    // so the image keeps B's sprite.
                    if (lookup.TryGetValue(image, out SpriteLoadingStatus status) && status.Promise == spriteStatus.Promise)
                    {
                        image.sprite = sprite;
                        image.Enable(status.IsEnabled);
                        lookup.Remove(image);
                        status.DoneCallback.Dispatch();
                    }
                },
                ex =>
                {
                    // Every failure is logged, including superseded requests, but only the current
                    // request clears the image and calls its fail callback.
                    GGLog.LogError("Can\'t load sprite " + ex, LogMessageType.Assets);
                    if (lookup.TryGetValue(image, out SpriteLoadingStatus status) && status.Promise == spriteStatus.Promise)
                    {
                        image.sprite = null;
                        image.Enable(false);
                        lookup.Remove(image);
                        status.FailCallback.Dispatch();
                    }
                });
        }

        [Conditional("FORCE_LOGS")]
        public static void PrintDebug()
        {
            StringBuilder message = new StringBuilder("Sprite which used load async because they are not preloaded:");
            int index = 0;
            foreach (string msg in debugMessage)
            {
                index++;
                message.AppendLine(msg);
                if (index == 50)
                {
                    message.Length = 0;
                }
            }
        }

        /// <summary>
        /// Record of one image's pending load: the promise used for the staleness check, plus the
        /// enable flag and callbacks applied when the load settles.
        /// </summary>
        private struct SpriteLoadingStatus
        {
            public IPromise<Sprite> Promise;
            public bool IsEnabled;
            public System.Action DoneCallback;
            public System.Action FailCallback;
        }
    }
}
