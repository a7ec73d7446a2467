/*
 * Unity asset type wrapping the profile picture list, creatable from the editor's Create menu.
 */
using UnityEngine;

namespace PELSALIA.AoK.Generated.Balancing
{
    [CreateAssetMenu(fileName = "profilePicturesTypeSO", menuName = "Xsd2So/Create profilePicturesTypeSO", order = 1)]
    public class profilePicturesTypeSO : ScriptableObject
    {
        public listProfilePictureType list;
    }
}
