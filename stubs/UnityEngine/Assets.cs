// Stand-in for Unity's asset objects Sprite, Texture/Texture2D, Material, Shader, AudioClip, Font, RuntimeAnimatorController: data only, nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField] protected int m_Width;
        [SerializeField] protected int m_Height;

        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public sealed class Texture2D : Texture
    {
        internal Texture2D() { }
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }

        // Reads the size from PNG or JPEG data; the pixels themselves are not kept.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                m_Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                m_Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    byte marker = data[i + 1];
                    int len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        m_Height = (data[i + 5] << 8) | data[i + 6];
                        m_Width = (data[i + 7] << 8) | data[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public sealed class Sprite : Object
    {
        [SerializeField] private Texture2D m_Texture;
        [SerializeField] private Rect m_Rect;
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private float m_PixelsPerUnit = 100f;

        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Rect textureRect => m_Rect;
        // The pivot in pixels from the rect's bottom-left corner, as Unity gives it.
        public Vector2 pivot => new Vector2(m_Pivot.x * m_Rect.width, m_Pivot.y * m_Rect.height);
        public float pixelsPerUnit => m_PixelsPerUnit;

        public Bounds bounds
        {
            get
            {
                Vector2 size = m_Rect.size / m_PixelsPerUnit;
                Vector2 center = (m_Rect.size * 0.5f - pivot) / m_PixelsPerUnit;
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot, m_PixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
                return id;
            }
        }

        /// <summary>
        /// Every name gives a new Shader here, and each call creates a fresh object, while Unity
        /// returns null for an unknown shader and returns the same shader object on repeated calls.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    // Keeps the property values set on it, keyed by Shader.PropertyToID.
    public class Material : Object
    {
        [SerializeField] private Shader m_Shader;
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
        private readonly Dictionary<int, Texture> m_Textures = new Dictionary<int, Texture>();
        private static readonly int ColorId = Shader.PropertyToID("_Color"), MainTexId = Shader.PropertyToID("_MainTex");

        internal Material() { }
        public Material(Shader shader) { m_Shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            foreach (var kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
            foreach (var kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
            foreach (var kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
        }

        public Shader shader { get => m_Shader; set => m_Shader = value; }
        public Color color { get => GetColor(ColorId); set => SetColor(ColorId, value); }
        public Texture mainTexture { get => GetTexture(MainTexId); set => SetTexture(MainTexId, value); }

        public float GetFloat(int id) => m_Floats.TryGetValue(id, out var v) ? v : 0f;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public void SetFloat(int id, float value) => m_Floats[id] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public Color GetColor(int id) => m_Colors.TryGetValue(id, out var v) ? v : Color.white;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public void SetColor(int id, Color value) => m_Colors[id] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public Texture GetTexture(int id) => m_Textures.TryGetValue(id, out var v) ? v : null;
        public void SetTexture(int id, Texture value) => m_Textures[id] = value;
        /// <summary>
        /// HasProperty is true here only for a property that has been set on this material, while
        /// Unity answers from the properties the shader declares, whether or not they were set.
        /// </summary>
        public bool HasProperty(int id) => m_Floats.ContainsKey(id) || m_Colors.ContainsKey(id) || m_Textures.ContainsKey(id);
        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
    }

    public sealed class AudioClip : Object
    {
        [SerializeField] private float m_Length;
        public float length => m_Length;
    }

    public sealed class Font : Object { }

    /// <summary>
    /// An animator controller asset. Its state machine is data here (Unity builds it in the editor):
    /// the states, the first being the default one, each with its behaviours and transitions, and
    /// the transitions from any state.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        [SerializeField] internal AnimatorStateData[] states = new AnimatorStateData[0];
        [SerializeField] internal AnimatorTransitionData[] anyStateTransitions = new AnimatorTransitionData[0];
    }

    [System.Serializable]
    internal class AnimatorStateData
    {
        public string name;
        public StateMachineBehaviour[] behaviours = new StateMachineBehaviour[0];
        public AnimatorTransitionData[] transitions = new AnimatorTransitionData[0];
    }

    /// <summary>Goes to the destination state once all conditions hold (none: on the next frame).</summary>
    [System.Serializable]
    internal class AnimatorTransitionData
    {
        public string destination;
        public AnimatorConditionData[] conditions = new AnimatorConditionData[0];
    }

    /// <summary>mode: If / IfNot (bool or trigger), Greater, Less, Equals, NotEqual (number against threshold).</summary>
    [System.Serializable]
    internal class AnimatorConditionData
    {
        public string mode = "If";
        public string parameter;
        public float threshold;
    }
}
