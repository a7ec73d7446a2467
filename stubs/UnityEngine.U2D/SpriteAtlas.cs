// Stand-in for Unity's SpriteAtlas and SpriteAtlasManager: an atlas is a named list of sprites; atlas requests are raised only when something calls RequestAtlas.
using System;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        [SerializeField] private string m_Tag;
        [SerializeField] private Sprite[] m_PackedSprites = new Sprite[0];

        public string tag => string.IsNullOrEmpty(m_Tag) ? name : m_Tag;
        public int spriteCount => m_PackedSprites.Length;

        public Sprite GetSprite(string name)
        {
            foreach (var s in m_PackedSprites)
                if (s != null && s.name == name) return s;
            return null;
        }

        public int GetSprites(Sprite[] sprites)
        {
            int n = Math.Min(sprites.Length, m_PackedSprites.Length);
            Array.Copy(m_PackedSprites, sprites, n);
            return n;
        }
    }

    public static class SpriteAtlasManager
    {
        public static event Action<string, Action<SpriteAtlas>> atlasRequested;
        public static event Action<SpriteAtlas> atlasRegistered;

        // Asks the game's handler for the atlas with this tag, as Unity does for a late-bound atlas.
        internal static bool RequestAtlas(string tag)
        {
            if (atlasRequested == null) return false;
            atlasRequested(tag, atlas => { if (atlas != null) atlasRegistered?.Invoke(atlas); });
            return true;
        }
    }
}
