/*
 * Editor-created asset holding the SkeletonGraphic arrow prefab that TutorialArrowPanel
 * instantiates on Load.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    [CreateAssetMenu(menuName = "UI Definitions/Tutorial Panel")]
    public class TutorialPanelDefinition : ScriptableObject
    {
        [SerializeField]
        private SkeletonGraphic arrowPrefab;
        public SkeletonGraphic ArrowPrefab { get { return this.arrowPrefab; } }
    }
}
