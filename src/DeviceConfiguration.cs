using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Device settings asset: screen fallbacks and the release frame rate.
    /// </summary>
    [CreateAssetMenu(fileName = "DeviceConfiguration", menuName = "Configurations/DeviceConfiguration")]
    public class DeviceConfiguration : ScriptableObject
    {
        [SerializeField] private float fallbackDPI = 160f;
        [SerializeField] private Vector2 referenceCameraResolution = new Vector2(1334f, 750f);
        [SerializeField] private int releaseFPS = 60;

        /// <summary>
        /// Used when the system reports no screen DPI.
        /// </summary>
        public float FallbackDPI => fallbackDPI;
        public Vector2 ReferenceCameraResolution => referenceCameraResolution;
        public int ReleaseFPS => releaseFPS;
    }
}
