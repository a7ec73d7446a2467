/*
 * ScriptableObject asset, created from the "UI Configs/Test Config" menu, holding a string, a
 * sprite, a game object and a sprite array.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    [CreateAssetMenu(menuName = "UI Configs/Test Config")]
    public class TestConfig : ScriptableObject
    {
        [SerializeField]
        public string TestString;

        [SerializeField]
        public Sprite TestSprite;

        [SerializeField]
        public GameObject TestGameObject;

        [SerializeField]
        public Sprite[] TestSpriteArray;
    }
}
