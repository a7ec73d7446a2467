using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// A/B test setup asset: one entry per test type.
    /// </summary>
    [CreateAssetMenu(fileName = "ABTestConfiguration", menuName = "Configurations/ABTestConfiguration")]
    public class ABTestConfiguration : ScriptableObject
    {
        [SerializeField] private ABTestParameters[] abTests;

        public ABTestParameters[] AbTests => abTests;
    }
}
