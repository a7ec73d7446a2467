using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Small helpers on Unity objects used throughout the UI and the farm.
    /// </summary>
    public static class UnityObjectExtensions
    {
        /// <summary>
        /// The latest sprite requested per renderer, so an older load finishing late is dropped.
        /// </summary>
        static readonly Dictionary<SpriteRenderer, IPromise<Sprite>> pendingSprites = new Dictionary<SpriteRenderer, IPromise<Sprite>>();

        public static void Enable(this GameObject gameObject, bool enable = true)
        {
            gameObject.SetActive(enable);
        }

        public static void Enable(this Behaviour behaviour, bool enable = true)
        {
            behaviour.enabled = enable;
        }

        /// <summary>
        /// Sets the sprite once it is loaded and then calls doneCallback; a failed load leaves the
        /// renderer as it is.
        /// </summary>
        public static void SetSpriteAsync(this SpriteRenderer renderer, IPromise<Sprite> spritePromise, Action doneCallback)
        {
            pendingSprites[renderer] = spritePromise;
            spritePromise.Then(sprite =>
            {
                IPromise<Sprite> latest;
                if (!pendingSprites.TryGetValue(renderer, out latest) || latest != spritePromise) return;
                pendingSprites.Remove(renderer);
                if (renderer == null) return;
                renderer.sprite = sprite;
                doneCallback.Dispatch();
            }, e =>
            {
                pendingSprites.Remove(renderer);
                GGLog.LogWarning("Could not load sprite: " + e.Message, LogMessageType.Assets);
            });
        }

        public static Vector3 Vec3ChangeZ(this Vector3 vector, float z)
        {
            return new Vector3(vector.x, vector.y, z);
        }

        /// <summary>
        /// Null gives null instead of throwing.
        /// </summary>
        public static string ToStringNullOk(this object value)
        {
            return value?.ToString();
        }

        /// <summary>
        /// The transform and all its children as an indented list of names, for log messages.
        /// </summary>
        public static string PrintHierarchy(this Transform transform)
        {
            var builder = new StringBuilder();
            AppendHierarchy(builder, transform, 0);
            return builder.ToString();
        }

        static void AppendHierarchy(StringBuilder builder, Transform transform, int level)
        {
            builder.Append('\n').Append(' ', level * 2).Append(transform.name);
            for (int i = 0; i < transform.childCount; i++)
            {
                AppendHierarchy(builder, transform.GetChild(i), level + 1);
            }
        }
    }
}
