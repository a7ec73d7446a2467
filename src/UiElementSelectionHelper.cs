/*
 * MonoBehaviour that holds only state: a static last mouse position, a static list of candidate
 * Graphics with a current index, and an inspector list of GameObject names.
 */
namespace PELSALIA.AoK
{
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;

    public class UiElementSelectionHelper : MonoBehaviour
    {
        private static Vector3 previousMousePosition;
        private static List<UnityEngine.UI.Graphic> previousGraphicCandidates = new List<UnityEngine.UI.Graphic>();
        private static int previousGraphicIndex;

        [SerializeField] private List<string> _ignoreGameObjectWithName = new List<string>();
    }
}
