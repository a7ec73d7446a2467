using UnityEngine;

namespace PELSALIA.AoK.Generated.Balancing
{
    /// <remarks/>
    [System.Serializable()]
    public class uiElementType : IBalancingID {
        
        /// <remarks/>
        public int id;
        
        /// <remarks/>
        public bool idSpecified;
        
        /// <remarks/>
        public categoryType[] category;

        #region IBalancingID implementation
        /// <summary>
        /// Menu key, the value of UiDefinitionsType; an unset id reads as 0.
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }
        }
        #endregion
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class listUiElementType {
        
        /// <remarks/>
        public uiElementType[] uiElement;
    }

    /// <summary>
    /// Editor asset holding the menu definitions (tabs and their items).
    /// </summary>
    [CreateAssetMenu(fileName = "uiDefinitionsTypeSO", menuName = "Xsd2So/Create uiDefinitionsTypeSO", order = 1)]
    public class uiDefinitionsTypeSO : ScriptableObject
    {
        /// <summary>
        /// Null until assigned in the editor.
        /// </summary>
        public listUiElementType list;
    }
}
