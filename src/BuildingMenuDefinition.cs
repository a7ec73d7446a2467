/*
 * Asset that lists, for each build menu category, the extra resources the build menu dialog shows
 * in its additional slots.
 */
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    [CreateAssetMenu(menuName = "UI Definitions/Building Dialog")]
    public class BuildingMenuDefinition : ScriptableObject
    {
        [SerializeField]
        private AdditionalCurrenciesDefinition[] AdditionalResourcesDefinitions;

        /// <summary>
        /// Returns the resource list of the first entry whose category matches, or null when none
        /// does; BuildMenuDialog treats null as a sign to hide its additional resources container.
        /// </summary>
        public ResourcesType[] GetAdditionalResources(BuildMenuCategoryType categoryType)
        {
            for (var i = 0; i < AdditionalResourcesDefinitions.Length; i++)
            {
                var item = AdditionalResourcesDefinitions[i];

                if (item.CategoryType == categoryType)
                {
                    return item.ResourcesType;
                }
            }

            return null;
        }
        
        [System.Serializable]
        private class AdditionalCurrenciesDefinition
        {
            public BuildMenuCategoryType CategoryType;
            public ResourcesType[] ResourcesType;
        }
    }
}
