/*
 * Unity asset type holding the purchase offer shift level list, created from the editor's Create
 * menu.
 */
using UnityEngine;

namespace PELSALIA.AoK.Generated.Balancing
{
    [CreateAssetMenu(fileName = "purchaseOfferShiftlevelsTypeSO", menuName = "Xsd2So/Create purchaseOfferShiftlevelsTypeSO", order = 1)]
    public class purchaseOfferShiftlevelsTypeSO : ScriptableObject
    {
        public listPurchaseOfferShiftlevelType list;
    }
}
