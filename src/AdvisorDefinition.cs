/*
 * A Unity asset holding the advisor dialog setup used for the build menu.
 */
namespace PELSALIA.AoK
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "AdvisorDefinition", menuName = "Configurations/AdvisorDefinition")]
    public class AdvisorDefinition : ScriptableObject
    {
        public AdvisorDialogSetup BuildMenuAdvisorDialogSetup;
    }
}
