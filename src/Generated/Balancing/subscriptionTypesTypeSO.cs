/*
 * Unity asset type wrapping the subscription list, creatable from the editor's Create menu.
 */
using UnityEngine;

namespace PELSALIA.AoK.Generated.Balancing
{
    [CreateAssetMenu(fileName = "subscriptionTypesTypeSO", menuName = "Xsd2So/Create subscriptionTypesTypeSO", order = 1)]
    public class subscriptionTypesTypeSO : ScriptableObject
    {
        public listSubscriptionType list;
    }
}
