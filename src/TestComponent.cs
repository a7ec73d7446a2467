/*
 * Requests a TestConfig through the serialized reference in Awake. When the load callback runs, it
 * shows the config's string in the text field and its sprite on the renderer; until then both keep
 * their scene values.
 */
using PELSALIA.AoK;
using TMPro;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class TestComponent : MonoBehaviour
    {
        [SerializeField]
        private ScriptableObjectReference config;

        [SerializeField]
        private SpriteRenderer spriteRenderer;

        [SerializeField]
        private TMP_Text text;

        private void Awake()
        {
            config.Get<TestConfig>(OnConfigLoaded);
        }

        private void OnConfigLoaded(TestConfig testConfig)
        {
            text.text = testConfig.TestString;
            spriteRenderer.sprite = testConfig.TestSprite;
        }
    }
}
