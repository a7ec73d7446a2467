/*
 * Unity asset type wrapping the purchase offer group list, creatable from the editor's Create
 * menu.
 */
using UnityEngine;

namespace PELSALIA.AoK.Generated.Balancing
{
    [CreateAssetMenu(fileName = "purchaseOfferGroupsTypeSO", menuName = "Xsd2So/Create purchaseOfferGroupsTypeSO", order = 1)]
    public class purchaseOfferGroupsTypeSO : ScriptableObject
    {
        public listPurchaseOfferGroupType list;
    }
}
