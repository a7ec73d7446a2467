/*
 * Caches the hashes of two Animator parameter names once, so callers can set those parameters
 * without hashing strings each time.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public static class QuestIntroType
    {
        public static readonly int QuestID = UnityEngine.Animator.StringToHash("Quest ID");
        public static readonly int Step = UnityEngine.Animator.StringToHash("Next Step");
    }
}
