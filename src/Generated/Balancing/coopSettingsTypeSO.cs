/*
 * Describes coop settings as a Unity asset. Each coopSettingType has one cost, an array of roles
 * and an array of languages. Each role's permissions are an array of coopPermissionListType
 * wrappers, one permission value each.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    using UnityEngine;
    
    
    /// <summary>
    /// Wraps a single coopPermissionType with its flag, so a role holds its permissions as an array
    /// of these.
    /// </summary>
    [System.SerializableAttribute()]
    public class coopPermissionListType {
        
        public coopPermissionType permissionFor;
        
        public bool permissionForSpecified;
    }
    
    /// <summary>
    /// Has the same name and languageCode pair as languageType, without locakey or assetName.
    /// </summary>
    [System.SerializableAttribute()]
    public class coopLanguageType {
        
        public string name;
        
        public string languageCode;
    }
    
    [System.SerializableAttribute()]
    public class coopRoleType {
        
        public int roleId;
        
        public bool roleIdSpecified;
        
        public string name;
        
        public coopPermissionListType[] coopPermission;
    }
    
    [System.SerializableAttribute()]
    public class coopSettingType : IBalancingID {
        
        public int id;
        
        public bool idSpecified;
        
        public string name;
        
        public costType cost;
        
        public coopRoleType[] coopRole;
        
        public coopLanguageType[] coopLanguage;
        
        /// <summary>
        /// Returns id for IBalancingID, set or not.
        /// </summary>
        public int Id {
            get {
                return id;
            }
        }
    }
    
    [System.SerializableAttribute()]
    public class listCoopSettingsType {
        
        public coopSettingType[] coopSetting;
    }
    
    [CreateAssetMenu(fileName="coopSettingsTypeSO", menuName="Xsd2So/Create coopSettingsTypeSO", order = 1)]
    public class coopSettingsTypeSO : ScriptableObject { 
        public listCoopSettingsType list;
    }
}
