/*
 * Describes coop levels as a Unity asset. Each cooplevelType pairs a level with the coop xp it
 * needs and the projects it unlocks. Each project is named by coopProjectId inside a
 * coopLvlUnlockedItemsType wrapper.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    using UnityEngine;
    
    
    [System.SerializableAttribute()]
    public class unlockedProjectType {
        
        public int coopProjectId;
        
        public bool coopProjectIdSpecified;
    }
    
    [System.SerializableAttribute()]
    public class coopLvlUnlockedItemsType {
        
        public unlockedProjectType[] unlockedProject;
    }
    
    [System.SerializableAttribute()]
    public class cooplevelType : IBalancingID {
        
        public int id;
        
        public bool idSpecified;
        
        public string name;
        
        public int level;
        
        public bool levelSpecified;
        
        /// <summary>
        /// A long, unlike the int xp values elsewhere, so values above int's 2,147,483,647 fit.
        /// </summary>
        public long requiredCoopXp;
        
        public bool requiredCoopXpSpecified;
        
        public coopLvlUnlockedItemsType unlockedItems;
        
        /// <summary>
        /// Returns id for IBalancingID.
        /// </summary>
        public int Id {
            get {
                return id;
            }
        }
    }
    
    [System.SerializableAttribute()]
    public class listCooplevelType {
        
        public cooplevelType[] cooplevel;
    }
    
    [CreateAssetMenu(fileName="cooplevelsTypeSO", menuName="Xsd2So/Create cooplevelsTypeSO", order = 1)]
    public class cooplevelsTypeSO : ScriptableObject { 
        public listCooplevelType list;
    }
}
