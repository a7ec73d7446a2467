/*
 * Unity asset type holding the purchase offer characteristic list, created from the editor's
 * Create menu.
 */
using UnityEngine;

namespace PELSALIA.AoK.Generated.Balancing
{
    [CreateAssetMenu(fileName = "purchaseOfferCharacteristicsTypeSO", menuName = "Xsd2So/Create purchaseOfferCharacteristicsTypeSO", order = 1)]
    public class purchaseOfferCharacteristicsTypeSO : ScriptableObject
    {
        public listPurchaseOfferCharacteristicType list;
    }
}
