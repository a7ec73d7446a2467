/*
 * Describes language settings as a Unity asset. Each languageSettingType lists languageType
 * entries, each with a name, a languageCode, a locakey and an asset name.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    using UnityEngine;
    
    
    [System.SerializableAttribute()]
    public class languageType {
        
        public string name;
        
        public string languageCode;
        
        public string locakey;
        
        public string assetName;
    }
    
    [System.SerializableAttribute()]
    public class languageSettingType : IBalancingID {
        
        public int id;
        
        public bool idSpecified;
        
        public string name;
        
        public languageType[] language;
        
        /// <summary>
        /// Returns id for IBalancingID, ignoring idSpecified.
        /// </summary>
        public int Id {
            get {
                return id;
            }
        }
    }
    
    [System.SerializableAttribute()]
    public class listLanguageSettingsType {
        
        public languageSettingType[] languageSetting;
    }
    
    [CreateAssetMenu(fileName="languageSettingsTypeSO", menuName="Xsd2So/Create languageSettingsTypeSO", order = 1)]
    public class languageSettingsTypeSO : ScriptableObject { 
        public listLanguageSettingsType list;
    }
}
